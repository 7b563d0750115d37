/*
 * Holds one ColListBox row: text, optional image and color, a user object, and the layout offsets
 * that ColListBox.Refshow writes on each redraw.
 */
using System;
using System.Drawing;
namespace ColList {
    public class ColListBoxItem {
        [Serializable]
        public struct ItemShowData {
            public int posy;
            public int idw;
            public int iddx;
            public int imgdx;
            public int fontdx;
            public int backfilldx;
        }
        public ItemShowData itemshowdata = new ItemShowData();
        public ColListBoxItemColor itemcolor = null;
        public string Text = "";
        public byte imgen = 1;
        public Object obj = null;
        public Image img = null;
    }
}
