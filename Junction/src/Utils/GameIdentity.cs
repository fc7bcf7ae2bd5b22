using System.Reflection;

namespace Utils
{

    /// <summary>
    /// These are pulled from the Assembly AssemblyInfo.cs file, under the Properties directory of the project.
    /// </summary>
    public class GameIdentity
    {
        private string _TitleShort;
        private string _TitleFull;
        private string _Version;
        private string _Company;
        private string _Copyright;

        public string TitleShort { get { return _TitleShort; } }
        public string TitleFull { get { return _TitleFull; } }
        public string Version { get { return _Version; } }
        public string Company { get { return _Company; } }
        public string Copyright { get { return _Copyright; } }

        /// <summary>
        /// Returns the same value as TitleFull.
        /// </summary>
        public string WindowTitle { get { return _TitleFull; } }

        public GameIdentity(Assembly aAssembly)
        {
            // Each lookup returns null when the assembly lacks that attribute, and the reads below
            // would then throw, so all three attributes must be present.
            AssemblyTitleAttribute aName = (AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(aAssembly, typeof(AssemblyTitleAttribute));
            AssemblyCompanyAttribute aBrand = (AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(aAssembly, typeof(AssemblyCompanyAttribute));
            AssemblyCopyrightAttribute aCopyright = (AssemblyCopyrightAttribute)System.Attribute.GetCustomAttribute(aAssembly, typeof(AssemblyCopyrightAttribute));

            _TitleFull = aName.Title;
            // The short title is the assembly's simple name, not its title attribute.
            _TitleShort = aAssembly.GetName().Name;
            _Version = aAssembly.GetName().Version.ToString();
            _Copyright = aCopyright.Copyright;
            _Company = aBrand.Company;
        }
    }
}
