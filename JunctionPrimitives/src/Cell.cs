/*
 * Holds the settings for one cell of a help row: its kind, text content, model and image keys,
 * colors and a width. Every field has a default, so a new cell is a label with empty strings,
 * green foreground, transparent background and width 1.0.
 */
using Microsoft.Xna.Framework;

namespace Junction.Primitives
{
    public class Cell
    {
        public enum EnumCellType
        {
            Label = 0,
            Image,
            Viewport

        }


        /// <summary>
        /// Defaults to Label because Label is declared as 0.
        /// </summary>
        private EnumCellType _Type;

        public EnumCellType CellType
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// This is the only cell text that HelpObject.WordList reads.
        /// </summary>
        private string _Content = string.Empty;

        public string Content
        {
            get { return _Content; }
            set { _Content = value; }
        }

        private string _Model = string.Empty;

        public string Model
        {
            get { return _Model; }
            set { _Model = value; }
        }
		

        private string _ImageKey = string.Empty;

        public string ImageKey
        {
            get { return _ImageKey; }
            set { _ImageKey = value; }
        }

        private Color _ForeColor = Color.Green;

        public Color ForeColor
        {
            get { return _ForeColor; }
            set { _ForeColor = value; }
        }

        private Color _BackColor= Color.Transparent;

        public Color BackColor
        {
            get { return _BackColor; }
            set { _BackColor = value; }
        }

        private float _Width = 1.0f;

        public float Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

	

    }
}
