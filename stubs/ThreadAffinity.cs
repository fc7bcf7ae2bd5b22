// Stand-in for Thread.SetProcessorAffinity of the Xbox 360's .NET Compact Framework, which pins
// the calling thread to one of that console's hardware threads. Desktop .NET has no such call and
// leaves thread placement to the operating system, so this does nothing and never throws.
namespace System.Threading
{
	public static class ThreadAffinity
	{
		public static void SetProcessorAffinity(this Thread thread, int processorAffinity)
		{
		}
	}
}
