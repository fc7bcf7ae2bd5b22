/*
 * Builds paragraphs as ordered lists of SentencePicker entries, each holding one or more
 * alternative strings. AddSentence appends a new picker, Words joins every alternative of every
 * picker into one string, and Clone copies the structure so the copy's lists can change on their
 * own.
 */
using System.Collections.Generic;

namespace Junction.Primitives
{
    public class SentencePicker
    {
        //
        //  one or more options for this sentence/adjective/part
        //
        private List<string> _List = new List<string>();

        public List<string> List
        {
            get { return _List; }
            set { _List = value; }
        }

        //
        //  Utils'
        //
        public SentencePicker Clone()
        {
            // Strings are immutable, so only the list itself needs a new copy.
            SentencePicker sp = new SentencePicker();
            foreach (string s in List)
            {
                sp.List.Add(s);
            }
            return sp;
        }
    }

    public class ParagraphObject
    {
        private List<SentencePicker> _List = new List<SentencePicker>();
        public List<SentencePicker> List
        {
            get { return _List; }
            set { _List = value; }
        }

        //
        //  Utils
        //
        public string Words()
        {
            // Joins all alternatives rather than one per picker, each followed by a space: pickers
            // ["a","b"] and ["c"] give "a b c ", and an empty paragraph gives an empty string.
            string rets = string.Empty;
            foreach (SentencePicker sp in _List)
            {
                foreach (string s in sp.List)
                {
                    rets = rets + s + " ";
                }
            }
            return rets;
        }
        public void AddSentence(string s)
        {
            SentencePicker p = new SentencePicker();
            p.List.Add(s);
            this.List.Add(p);
        }
        /// <summary>
        /// A call with one string binds to the single-string overload, and a call with no strings
        /// adds a picker with an empty list.
        /// </summary>
        public void AddSentence(params string[] s)
        {

            SentencePicker p = new SentencePicker();
            for (int i = 0; i < s.Length; i++)
            {
                p.List.Add(s[i]);

            }
            this.List.Add(p);
        }
        public ParagraphObject Clone()
        {
            ParagraphObject po = new ParagraphObject();
            SentencePicker pick;
            foreach (SentencePicker p in this.List)
            {
                pick = p.Clone();
                po.List.Add(pick);
            }
            return po;
        }
    }
}
