/*
 * Per-item text color that ColListBox uses in place of its own default.
 */
using System.Drawing;
namespace ColList {
    public partial class ColListBoxItemColor {
        public Color FontColor_defaut = Color.Black;
    }
}
