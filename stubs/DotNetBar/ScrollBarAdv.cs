// Stand-in for the scroll bars of DevComponents DotNetBar, a commercial control library that no
// package registry serves. It holds only the members ColList calls: each bar hands on to a
// Windows Forms scroll bar docked inside it, so dragging or clicking it scrolls the list.
using System;
using System.Windows.Forms;

namespace DevComponents.DotNetBar {
    public class ScrollBarAdv : Control {
        readonly System.Windows.Forms.ScrollBar bar;
        public event EventHandler ValueChanged;

        protected ScrollBarAdv(System.Windows.Forms.ScrollBar inner) {
            bar = inner;
            bar.Dock = DockStyle.Fill;
            bar.ValueChanged += (s, e) => { if (ValueChanged != null) ValueChanged(this, e); };
            bar.GotFocus += (s, e) => OnGotFocus(e);
            Controls.Add(bar);
        }

        public int Minimum { get { return bar.Minimum; } set { bar.Minimum = value; } }
        public int Maximum { get { return bar.Maximum; } set { bar.Maximum = value; } }
        public int Value { get { return bar.Value; } set { bar.Value = value; } }
        public int LargeChange { get { return bar.LargeChange; } set { bar.LargeChange = value; } }
        public int SmallChange { get { return bar.SmallChange; } set { bar.SmallChange = value; } }
    }

    public class VScrollBarAdv : ScrollBarAdv {
        public VScrollBarAdv() : base(new VScrollBar()) { }
    }
}

namespace DevComponents.DotNetBar.ScrollBar {
    public class HScrollBarAdv : ScrollBarAdv {
        public HScrollBarAdv() : base(new HScrollBar()) { }
    }
}
