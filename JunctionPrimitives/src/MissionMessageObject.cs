/*
 * Holds five paragraph objects that together make up a mission message, exposed through plain
 * get/set properties, and merges the words of all five into a single list for settlement
 * conversations.
 */
using System.Collections.Generic;

namespace Junction.Primitives
{
    
    public class MissionMessageObject
    {
        private ParagraphObject _MessageTo;
        private ParagraphObject _MessageFrom;
        private ParagraphObject _Message;
        private ParagraphObject _MessageSuccess;
        private ParagraphObject _MessageartifactAwarded;

        public ParagraphObject MessageTo
        {
            get { return _MessageTo; }
            set { _MessageTo = value; }
        }

        public ParagraphObject MessageFrom
        {
            get { return _MessageFrom; }
            set { _MessageFrom = value; }
        }

        public ParagraphObject Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        public ParagraphObject MessageSuccess
        {
            get { return _MessageSuccess; }
            set { _MessageSuccess = value; }
        }

        public ParagraphObject MessageartifactAwarded
        {
            get { return _MessageartifactAwarded; }
            set { _MessageartifactAwarded = value; }
        }

        #region For Settlement Conversations

        /// <summary>
        /// Builds a fresh list and passes it by reference to Utils.AddWords once per paragraph, in
        /// the order From, To, Message, Success, artifact awarded. All five paragraphs must be set
        /// before calling, because each one is dereferenced to call Words() and a null one throws
        /// NullReferenceException.
        /// </summary>
        public List<string> WordList()
        {
            List<string> Words = new List<string>();
            Utils.AddWords(ref Words, _MessageFrom.Words());
            Utils.AddWords(ref Words, _MessageTo.Words());
            Utils.AddWords(ref Words, _Message.Words());
            Utils.AddWords(ref Words, _MessageSuccess.Words());
            Utils.AddWords(ref Words, _MessageartifactAwarded.Words());

            return Words;
        }

        #endregion
    }
}
