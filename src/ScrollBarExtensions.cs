/*
 * Reads a VScrollBarAdv's Value through reflection, looking the property up on the ScrollBarAdv
 * type, into a local integer.
 */
using System;
using System.Reflection;

namespace ColList {
    public static partial class ScrollBarExtensions {
        public static void getscrollbarvalue(DevComponents.DotNetBar.VScrollBarAdv scroll) {
            Type t = typeof(DevComponents.DotNetBar.ScrollBarAdv);
            PropertyInfo am;
            am = t.GetProperty("Value");
            int aa = (int)am.GetValue(scroll, null);
        }

    }
}
