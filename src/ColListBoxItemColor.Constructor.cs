/*
 * Pairs a text colour with a back colour for one list row, taken in that order.
 */
using System.Drawing;

namespace ColList
{
    public partial class ColListBoxItemColor
    {
        public Color BackColor_defaut;

        public ColListBoxItemColor(Color thisFontColor_defaut, Color thisBackColor_defaut)
        {
            FontColor_defaut = thisFontColor_defaut;
            BackColor_defaut = thisBackColor_defaut;
        }
    }
}
