using System;
using System.Reflection;
using System.Windows.Forms;

namespace ColList {
    public class ScrollBarExtensions {
        /// <summary>
        /// Sets NaturalMaximum and Maximum on ScrollBarAdv by property name. For positive onemove,
        /// Maximum comes out as the smaller of vmax and onemove*100, never below 0. For example,
        /// vmax 118 and onemove 1800 give 118.
        /// </summary>
        public static void setscrollbarnum(DevComponents.DotNetBar.VScrollBarAdv scroll, int vmax, int onemove) {
            Type t = typeof(DevComponents.DotNetBar.ScrollBarAdv);
            PropertyInfo am, am2;
            am = t.GetProperty("NaturalMaximum");
            am2 = t.GetProperty("Maximum");
            am.SetValue(scroll, (object)vmax, null);
            int maxvalue = onemove * 400;
            int maxmum;
            if (onemove * 100 > vmax) {
                maxmum = vmax;
                if (maxmum > maxvalue) {
                    maxmum = maxmum - maxvalue;
                }
            } else {
                maxmum = onemove * 100;
                if (onemove * 100 > maxvalue) {
                    maxmum = maxmum - maxvalue;
                }
            }
            if (maxmum < 0) maxmum = 0;
            am2.SetValue(scroll, maxmum, null);
        }
        public static void getscrollbarvalue(DevComponents.DotNetBar.VScrollBarAdv scroll) {
            Type t = typeof(DevComponents.DotNetBar.ScrollBarAdv);
            PropertyInfo am;
            am = t.GetProperty("Value");
            int aa = (int)am.GetValue(scroll, null);
        }

    }
}
