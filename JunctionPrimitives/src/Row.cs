/*
 * Holds one row's cells in a list that starts empty; HelpObject.WordList reads each cell's
 * Content.
 */
using System.Collections.Generic;

namespace Junction.Primitives
{
    public class Row
    {

        public List<Cell> Cells
        {
            get {return _Cells;}
            set {_Cells = value;}
        }

        private List<Cell> _Cells = new List<Cell>();
    }
}
