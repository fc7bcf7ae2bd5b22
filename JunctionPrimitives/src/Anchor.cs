/*
 * Holds a caption and a help key for one anchor, both starting empty; HelpObject.WordList reads
 * each anchor's Caption.
 */
namespace Junction.Primitives
{
    public class Anchor
    {

        private string _Caption = string.Empty;

        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }



        private string _HelpKey = string.Empty;

        public string HelpKey
        {
            get { return _HelpKey; }
            set { _HelpKey = value; }
        }


    }
}
