/*
 * Sets the range of DotNetBar horizontal and vertical scroll bars from a count num, capped at
 * maxscrollvalue. Maximum is chosen so that LargeChange, which is Maximum minus num, depends on
 * num; both overloads use the same arithmetic.
 */
namespace ColList
{
         public static partial class ScrollBarExtensions
         {
             public static void setscrollbarnum(this DevComponents.DotNetBar.ScrollBar.HScrollBarAdv bar, int num, int maxscrollvalue)
             {
                 // k scales num into a band of about 0 to 90; for example, a maxscrollvalue of 900
                 // gives a k of 10.
                 int k = maxscrollvalue / 90;
                 int max = 0, Largechang = 0;
                 bar.Minimum = 0;
                 if (num == 0)
                 {
                     max = 10;
                     Largechang = 11;
                 }
                 else
                 {
                     int xx = num;
                     if (xx > maxscrollvalue) xx = maxscrollvalue;
                     // The denominator works out to 5 + xx/k; for example, num 100 with k 10 gives
                     // 10000/15 = 666, so LargeChange becomes 566.
                     max = num * 100 / (100 - (95 - xx / k));
                     Largechang = max - num;
                 }
                 bar.Maximum = max;
                 bar.LargeChange = Largechang;
                 bar.SmallChange = 1;
             }

             public static void setscrollbarnum(this DevComponents.DotNetBar.VScrollBarAdv bar, int num, int maxscrollvalue)
             {
                 int k = maxscrollvalue / 90;

                 int max = 0, Largechang = 0;
                 bar.Minimum = 0;
                 if (num == 0)
                 {
                     // When num is zero, the same fixed values as the horizontal bar apply, so
                     // LargeChange is set above Maximum.
                     max = 10;
                     Largechang = 11;
                 }
                 else
                 {
                     int xx = num;
                     if (xx > maxscrollvalue) xx = maxscrollvalue;
                     max = num * 100 / (100 - (95 - xx / k));
                     Largechang = max - num;
                 }
                 bar.Maximum = max;
                 bar.LargeChange = Largechang;
                 bar.SmallChange = 1;
             }
         }


}
