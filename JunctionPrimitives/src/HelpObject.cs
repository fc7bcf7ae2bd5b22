/*
 * Describes one help entry with a key, a title, a type from a fixed set, rows of cells and a list
 * of anchors. WordList gathers its text by feeding the title, each cell's Content and each
 * anchor's Caption into Utils.AddWords, which receives the growing list by reference.
 */
using System;
using System.Collections.Generic;

namespace Junction.Primitives
{
    public class HelpObject
    {

        public enum HelpObjectTypeEnum
        {
            Default = 0,
            EqEnergy,
            EqShield,
            EqPitch,
            EqSpin,
            EqSpeed,
            EqLaser,
            EqLaserTemp,
            MarketItem,
            Ship,
            Mercenary
        }


        /// <summary>
        /// Unset, it is Default, the enum's zero value.
        /// </summary>
        private HelpObjectTypeEnum _HelpObjectType;

        /// <summary>
        /// The order is title, then cells row by row, then anchor captions; a cell's Model and
        /// ImageKey are not read.
        /// </summary>
        public List<String> WordList()
        {
            List<String> ret = new List<string>();
            Utils.AddWords(ref ret, _Title);
            foreach (Row row in Rows)
            {
                foreach (Cell cell in row.Cells)
                {
                    Utils.AddWords(ref ret , cell.Content);
                }
            }

            foreach (Anchor anchor in Anchors)
            {
                Utils.AddWords(ref ret, anchor.Caption);
            }


            return ret;
        }

        private string _HelpKey = string.Empty;

        public string HelpKey
        {
            get {return _HelpKey;}
            set {_HelpKey = value;}
        }

        private string _Title = string.Empty;

        public string Title
        {
            get {return _Title;}
            set {_Title = value;}
        }

        public HelpObjectTypeEnum HelpObjectType
        {
            get { return _HelpObjectType; }
            set { _HelpObjectType = value; }
        }

        /// <summary>
        /// Both lists start empty, and the setters replace them with whatever list is given.
        /// </summary>
        private List<Row> _Rows = new List<Row>();

        public List<Row> Rows
        {
            get {return _Rows;}
            set {_Rows = value;}
        }

        private List<Anchor> _Anchors = new List<Anchor>();

        public List<Anchor> Anchors
        {
            get { return _Anchors; }
            set { _Anchors = value; }
        }

    }
}
