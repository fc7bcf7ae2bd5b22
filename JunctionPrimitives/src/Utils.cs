/*
 * Splits text into words and appends each one not already present to a shared list, which keeps
 * first-seen order across calls.
 */
using System.Collections.Generic;

namespace Junction.Primitives
{
    public static class Utils
    {
        public static void AddWords(ref List<string> wds, string ct)
        {
            string atom = string.Empty;
            for (int i = 0; i < ct.Length; i++)
            {
                // Letters, digits, braces, apostrophes and hyphens form words, and any other
                // character ends one; so "it's" stays whole and "a,b" gives two words.
                if (char.IsLetterOrDigit(ct, i) || ct[i] == '{' || ct[i] == '}' || ct[i] == '\'' || ct[i] == '-')
                {
                    atom = atom + ct[i];
                }
                else
                {
                    if (atom != string.Empty)
                    {
                        // Matching is case-sensitive, so "The" and "the" are both kept.
                        if (!wds.Contains(atom))
                        {
                            wds.Add(atom);
                        }

                        atom = string.Empty;
                    }
                }
            }

            if (atom != string.Empty && !wds.Contains(atom))
            {
                wds.Add(atom);
            }
        }
    }
}
