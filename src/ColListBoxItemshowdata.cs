/*
 * Plain integer slots for one row's layout: positions, a width, a fill height.
 */
namespace ColList
{
    public struct ColListBoxItemshowdata
    {
        public int IdX;
        public int IdWidth;
        public int ImageX;
        public int fontdx;
        public int posy;
        public int backfilldx; //交错填充高度
    }
}
