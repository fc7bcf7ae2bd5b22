/*
 * Holds planet description text grouped into typed sentences and flattens it into one word list.
 * Each PlanetDescriptionPipelineSentence carries a SentenceTypeEnum category, a depth value and a
 * list of strings, and PlanetDescriptionPipelineObject keeps these sentences in order.
 */
using System.Collections.Generic;

namespace Junction.Primitives
{
    public class PlanetDescriptionPipelineSentence
    {
        public enum SentenceTypeEnum 
        {
            Default,
            PopulationHigh, PopulationLow,
            AgricultureHigh, AgricultureLow,
            SocialStateHigh, SocialStateLow,
            TechLevelHigh, TechLevelLow,
            IndustryHigh, IndustryLow,
            PlanetSizeHigh, PlanetSizeLow,
            NaturalResourceHigh, NaturalResourceLow,
            WealthHigh, WealthLow,
            IsGaseous,
            IsSparse
        }

        SentenceTypeEnum _SentenceType;
        public SentenceTypeEnum SentenceType
        {
            get { return _SentenceType; }
            set { _SentenceType = value; }
        }

        int _SentenceDepth;
        public int SentenceDepth
        {
            get { return _SentenceDepth; }
            set {_SentenceDepth = value; }
        }

        /// <summary>
        /// Has no initial value, so it must be set before WordList reads it.
        /// </summary>
        List<string> _Sentence;
        public List<string> Sentence
        {
            get { return _Sentence; }
            set { _Sentence = value; }
        }
    }
    public class PlanetDescriptionPipelineObject
    {
        /// <summary>
        /// Has no initial value, so it must be set before WordList runs.
        /// </summary>
        List<PlanetDescriptionPipelineSentence> _List;
        public List<PlanetDescriptionPipelineSentence> List
        {
            get { return _List; }
            set { _List = value;}
        }

        /// <summary>
        /// Visits the sentences in list order and each of their strings in turn, passing the
        /// growing list to Utils.AddWords by reference; that call decides how each string adds
        /// words.
        /// </summary>
        public List<string> WordList()
        {
            List<string> words = new List<string>();
            foreach (PlanetDescriptionPipelineSentence s in _List)
            {
                foreach (string w in s.Sentence)
                {
                    Utils.AddWords(ref words, w);
                }
            }
            return words;
        }
    }
}
