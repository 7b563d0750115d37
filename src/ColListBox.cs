/*
 * Draws a scrollable list of ColListBoxItem rows into an off-screen bitmap, then copies that
 * bitmap inside a border onto the control. Most mutators and property setters first call
 * RefvScrollBar, which sizes the bitmap and the vertical scroll bar from item count times row
 * height. They then call Refshow, which lays out each visible row's index column, image and text,
 * fills the selection or hover highlight, and calls the paint handler. Mouse, wheel and arrow-key
 * input turn a y position or a step into SelectItemindex or the scroll value and raise the item
 * events. A TextBox laid over the selected row edits its text and commits on Enter, on focus loss
 * or on a selection change.
 */
using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;

namespace ColList {
    /// <summary>
    /// 带有颜色的选择框
    /// </summary>
    public class ColListBox : UserControl {
        /// <summary>
        /// Raised from ProcessDialogKey for every dialog key except Up and Down.
        /// </summary>
        public event KeyEventHandler DialogKeyPress;
        /// <summary>
        /// Raised with a null sender and null arguments, and only when SelectItemindex actually
        /// changes value.
        /// </summary>
        public event EventHandler ItemSelectChang;
        /// <summary>
        /// The sender is the boxed selected index after the click has been mapped to a row, not the
        /// control.
        /// </summary>
        public event MouseEventHandler ItemMouseDown;
        /// <summary>
        /// The sender is the boxed current selected index; this is raised on every mouse up, even
        /// on an empty list.
        /// </summary>
        public event MouseEventHandler ItemMouseUP;
        /// <summary>
        /// The sender is the selected ColListBoxItem; this is raised only while a valid row is
        /// selected.
        /// </summary>
        public event EventHandler ItemDoubleClick;
        /// <summary>
        /// The sender is the hovered item; when raised from Refshow the event arguments are null.
        /// </summary>
        public event EventHandler ItemMouseMove;
        /// <summary>
        /// The sender is null when the pointer moves off the rows, and is the control when the
        /// pointer leaves the control.
        /// </summary>
        public event EventHandler ItemMouseLeave;
        /// <summary>
        /// The sender is the selected index; this is raised only when the committed text differs
        /// from the old text.
        /// </summary>
        public event ColListBoxItemEditEventHandler ItemEditEnd;

        /// <summary>
        /// ColListBox_Resize pins it to the right edge inside the border; it is visible only while
        /// the rows are taller than the bitmap.
        /// </summary>
        private DevComponents.DotNetBar.VScrollBarAdv vScrollBar1;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The scroll bar position and size set here are replaced by ColListBox_Resize, which
        /// places it from the border width.
        /// </summary>
        private void InitializeComponent() {
            this.vScrollBar1 = new DevComponents.DotNetBar.VScrollBarAdv();
            this.SuspendLayout();
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Location = new System.Drawing.Point(284, 40);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(20, 143);
            this.vScrollBar1.TabIndex = 1;
            // 
            // ColListBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.vScrollBar1);
            this.Name = "ColListBox";
            this.Size = new System.Drawing.Size(307, 244);
            this.Load += new System.EventHandler(this.ColListBox_Load);
            this.DoubleClick += new System.EventHandler(this.OnItem_DoubleClick);
            this.MouseLeave += new System.EventHandler(this.ColListBox_MouseLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ColListBox_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ColListBox_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColListBox_MouseDown);
            this.Resize += new System.EventHandler(this.ColListBox_Resize);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ColListBox_MouseUp);
            this.EnabledChanged += new System.EventHandler(this.ColListBox_EnabledChanged);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 测量字符串长度
        /// </summary>
        private StringFormat measureStringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();

        /// <summary>
        /// 编辑框
        /// </summary>
        private TextBox edittextbox = null;

        /// <summary>
        /// Items returns this list itself, so calling Items.Add directly skips the scroll-bar
        /// rebuild and redraw that the Items_ methods perform.
        /// </summary>
        List<ColListBoxItem> thisitems = new List<ColListBoxItem>();

        /// <summary>
        /// 当前选择的列表项
        /// </summary>
        private int itemindex = -1;

        /// <summary>
        /// 移动中的表项
        /// </summary>
        private int moveindex = -1;

        /// <summary>
        /// Row height in pixels; Refshow and the mouse hit tests divide by it, so it must stay
        /// above zero.
        /// </summary>
        private int thisitemheight = 18;
        /// <summary>
        /// 列表项高度
        /// </summary>
        public int Itemheight {
            get { return thisitemheight; }
            // The total scroll range is count times height, so the scroll bar is rebuilt before
            // the redraw.
            set {
                thisitemheight = value;
                RefvScrollBar();
                Refshow();
            }
        }
        /// <summary>
        /// Refshow builds a new Font from the control's font family at this size on every redraw.
        /// </summary>
        private float thisitemfontsize = 9;
        /// <summary>
        /// 列表项字体大小
        /// </summary>
        public float Itemfontsize {
            get { return thisitemfontsize; }
            set {
                thisitemfontsize = value;
                RefvScrollBar();
                Refshow();
            }
        }

        /// <summary>
        /// While false, scroll bar ValueChanged events do not trigger Refshow; it is cleared around
        /// programmatic Value changes in CheckVsValue and RefvScrollBar.
        /// </summary>
        bool vschangref = false;

        /// <summary>
        /// While false, RefvScrollBar, Refshow and CheckVsValue return at once, so many changes can
        /// be made and then drawn once.
        /// </summary>
        bool ischonghui = true;
        public bool Itemschonghui {
            get { return ischonghui; }
            set {
                // Setting it back to true rebuilds the bitmap and scroll range and redraws,
                // picking up every change made while it was false.
                ischonghui = value;
                RefvScrollBar();
                Refshow();
            }
        }

        /// <summary>
        /// Text color for rows whose itemcolor is null.
        /// </summary>
        System.Drawing.Color thisitemfontcolor_defaut = Color.Black;
        public Color itemfontcolor_defaut {
            get { return thisitemfontcolor_defaut; }
            set { thisitemfontcolor_defaut = value; }
        }

        System.Drawing.Color thisitemfontcolor_select = Color.White;
        public Color itemfontcolor_select {
            get { return thisitemfontcolor_select; }
            set { thisitemfontcolor_select = value; }
        }

        System.Drawing.Color thisitembackcolor_select = Color.Blue;
        public Color itembackcolor_select {
            get { return thisitembackcolor_select; }
            set { thisitembackcolor_select = value; }
        }

        System.Drawing.Color thisitembordercolor_select = Color.Blue;
        public Color itembordercolor_select {
            get { return thisitembordercolor_select; }
            set { thisitembordercolor_select = value; }
        }

        /// <summary>
        /// Top and bottom colors of the vertical gradient behind the hovered row; only the top
        /// color has a property.
        /// </summary>
        System.Drawing.Color thisitemmovebackcolor1 = Color.FromArgb(252, 235, 154);
        System.Drawing.Color thisitemmovebackcolor2 = Color.FromArgb(245, 208, 80);
        public Color itemmovebackcolor1 {
            get { return thisitemmovebackcolor1; }
            set { thisitemmovebackcolor1 = value; }
        }

        System.Drawing.Color thisitembordercolor_move = Color.FromArgb(228, 156, 5);
        public Color itembordercolor_move {
            get { return thisitembordercolor_move; }
            set { thisitembordercolor_move = value; }
        }

        /// <summary>
        /// When false, hover tracking is off: moveindex stays -1 and mouse moves do not redraw.
        /// </summary>
        bool thisitemmovestate = true;
        public bool itemmovestate {
            get { return thisitemmovestate; }
            set { thisitemmovestate = value; }
        }

        /// <summary>
        /// With 0 the highlight starts at the image column; with any other value it starts at the
        /// text column and leaves the image outside.
        /// </summary>
        byte thisimglayout = 0;
        /// <summary>
        /// 图标排列方式 0为左对齐 1为右对齐
        /// </summary>
        public byte imglayout {
            get { return thisimglayout; }
            set { thisimglayout = value; }
        }

        /// <summary>
        /// The minimum index column width; 0 hides the numbers. A row widens the column to the text
        /// width plus 4 when the number measures more than this minus 4.
        /// </summary>
        int thisidwidth = 5;
        /// <summary>
        /// 列表项序号区宽度 低于5时显示效果变差
        /// </summary>
        public int idwidth {
            get { return thisidwidth; }
            set { thisidwidth = value; }
        }

        /// <summary>
        /// itemedit does nothing unless this is true.
        /// </summary>
        bool thisitemeditenabled = false;
        public bool itemeditenabled {
            get { return thisitemeditenabled; }
            set { thisitemeditenabled = value; }
        }

        System.Drawing.Color thislistbordercolor = Color.FromArgb(51, 153, 255);
        public Color listbordercolor {
            get { return thislistbordercolor; }
            set { thislistbordercolor = value; }
        }

        /// <summary>
        /// The bitmap is inset by this amount on every side, and mouse y values are shifted by it
        /// before hit testing.
        /// </summary>
        int thislistborderwidth = 1;
        public int listborderwidth {
            get { return thislistborderwidth; }
            set { thislistborderwidth = value; }
        }

        /// <summary>
        /// Off-screen buffer the size of the control minus the borders, and minus the scroll bar
        /// when it is shown; RefvScrollBar recreates it, Refshow draws it, and Paint copies it.
        /// </summary>
        Bitmap thisbm;
        /// <summary>
        /// Paint copies nothing while this is true, which covers the time before the first Refshow
        /// finishes and each redraw in progress.
        /// </summary>
        bool bmplock = true;//下面判断行被占用

        public ColListBox() {
            InitializeComponent();
            thisg = this.CreateGraphics();
            // The scroll bar stays hidden until RefvScrollBar finds that the rows overflow.
            this.vScrollBar1.Visible = false;
        }
        Graphics thisg;

        /// <summary>
        /// Up and Down move the selection by one row; the method returns false without calling the
        /// base implementation for any key.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keydata) {
            if (keydata == Keys.Down) { ItemselectDown(); }
            else if (keydata == Keys.Up) { ItemselectUp(); }
            else { if (DialogKeyPress != null) DialogKeyPress(this, new KeyEventArgs(keydata)); }
            return false;
        }

        public void ItemselectDown() {
            // Stops at the last item; the SelectItemindex setter scrolls the row into view and
            // raises ItemSelectChang.
            if (SelectItemindex < Items.Count - 1)
                SelectItemindex++;
        }

        public void ItemselectUp() {
            // Stops at 0; with no selection (-1) nothing happens.
            if (SelectItemindex > 0)
                SelectItemindex--;
        }

        public void ScrollDown() {
            if (vScrollBar1.Visible) {
                // Maximum minus LargeChange is the highest value the bar reaches. For example,
                // with Maximum 400, LargeChange 100, Value 290 and height 18, 308 is not below
                // 300, so the value becomes 300.
                int max = vScrollBar1.Maximum - vScrollBar1.LargeChange;
                if (vScrollBar1.Value + Itemheight < max) {//这里因为vScrollBar最大值是滚动的总数
                    vScrollBar1.Value = vScrollBar1.Value + Itemheight;
                } else {
                    vScrollBar1.Value = max;
                }
            }
        }

        public void ScrollUp() {
            if (vScrollBar1.Visible) {
                // Steps up one row height and clamps at 0; the ValueChanged handler then redraws.
                if ((vScrollBar1.Value - Itemheight) > 0) {
                    vScrollBar1.Value = vScrollBar1.Value - Itemheight;
                } else {
                    vScrollBar1.Value = 0;
                }
            }
        }

        public bool EditState {
            get {
                // True only while an edit box exists and is visible.
                if (edittextbox != null && edittextbox.Visible) {
                    return true;
                } else {
                    return false;
                }
            }
            set {
                // Assigning the current state does nothing, so an open editor is not reopened or
                // committed twice.
                if (value == EditState) return;
                if (value == true) {
                    // itemedit opens the editor only when itemeditenabled is true and a row is
                    // selected; assigning false commits the text.
                    itemedit();
                } else {
                    textboxeditend();
                }
            }
        }

        public void CheckVsValue() {
            if (!ischonghui || Width < 5) return;
            vschangref = false; //这个过程只改变vsbar的值 所以要阻止其执行vsbar的相关方法
            // Scrolls just enough to show the whole selected row. With height 18, bitmap height
            // 100 and Value 0, selecting 6 gives endy 126 and Value 26; then selecting 1 gives
            // starty 18 < 26, so Value becomes 18.
            if (Items.Count > 0 && SelectItemindex > -1 && SelectItemindex < Items.Count) {
                int starty = SelectItemindex * Itemheight;
                int endy = starty + Itemheight;
                if (endy > vScrollBar1.Value + thisbm.Height) {
                    vScrollBar1.Value = endy - thisbm.Height;
                } else if (starty < vScrollBar1.Value) {
                    vScrollBar1.Value = starty;
                }
            }
            // Re-enables redraw on ValueChanged; the caller (the SelectItemindex setter) calls
            // Refshow next.
            vschangref = true;
        }

        public void SendEnter() {

        }

        public void Items_Add(ColListBoxItem item) {
            // Appends the item, rebuilds the scroll range and redraws; the selection is unchanged.
            Items.Add(item);
            RefvScrollBar();
            Refshow();
        }

        public void Items_Clear() {
            // Commits any open edit while the selected index is still valid, then resets the
            // selection directly, so ItemSelectChang is not raised.
            textboxeditend();
            itemindex = -1;
            Items.Clear();
            RefvScrollBar();
            Refshow();
        }

        public void Items_Insert(int index, ColListBoxItem item) {
            // Accepts only positions of existing items, so inserting at Count (the end) is
            // ignored. The selected index is not shifted, so the highlight stays on the same
            // position.
            if (index > -1 && index < Items.Count) {
                Items.Insert(index, item);
                RefvScrollBar();
                Refshow();
            }
        }
        public void Items_Remove(int index) {
            // Out-of-range indexes are ignored; RefvScrollBar moves the selection back to the last
            // item if it now lies past the end.
            if (index > -1 && index < Items.Count) {
                Items.RemoveAt(index);
                RefvScrollBar();
                Refshow();
            }
        }
        /// <summary>
        /// 返回滚动条实际滚动的值
        /// </summary>
        public int ScrollValue {
            // The pixel offset of the first visible content line; it is only applied while the
            // scroll bar is visible.
            get { return vScrollBar1.Value; }
        }
        /// <summary>
        /// 返回item对象
        /// </summary>
        public List<ColListBoxItem> Items {
            get { return thisitems; }
        }

        /// <summary>
        /// 返回或设置选择的item序号
        /// </summary>
        public int SelectItemindex {
            get { return itemindex; }
            set {
                // Any open edit is committed to the old row before the index changes.
                textboxeditend();
                int oldindex = itemindex;
                // Values from -1 to Count-1 are accepted and anything else is ignored. Assigning
                // the current value still scrolls and redraws but raises no event.
                if (value >= -1 && value < Items.Count) {
                    itemindex = value;
                    CheckVsValue();
                    Refshow();
                    if (ItemSelectChang != null && oldindex != itemindex)  //当有事件方法时 当选择的行没有改变时不调用该事件
                        ItemSelectChang(null, null);
                } else {
                    return;
                }
            }
        }
        /// <summary>
        /// When true, each item's Text is drawn as the output of gethextoascii instead of as is.
        /// </summary>
        bool hextoascii = false;
        /// <summary>
        /// 扫描数据可以转化的ascii
        /// </summary>
        public bool ShowHextToAscii {
            get { return hextoascii; }
            set {
                hextoascii = value;
                Refshow();
            }
        }

        /// <summary>
        /// gethextoascii reads index 0 and 1 as a lead-byte range and index 2 and 3 as a min/max
        /// range; when index 0 is 0, only min/max apply, to single bytes.
        /// </summary>
        byte[] tostrzimo = new byte[4] { 0, 0, 0, 0 };
        /// <summary>
        /// 开始值 + 下一个字符 + 最小 + 最大
        /// </summary>
        public byte[] AsciiToStrzimo {
            get { return tostrzimo; }
            set { tostrzimo = value; Refshow(); }
        }

        Encoding tostrencode = Encoding.Default;
        /// <summary>
        /// 编解码器
        /// </summary>
        public Encoding AsciiToStrEncoding {
            set { tostrencode = value; Refshow(); }
            get { return tostrencode; }
        }

        /// <summary>
        /// Splits on spaces and reads each token as one hex byte, then appends the decoded text or
        /// a backslash-x escape. For example, with the array {0x81, 0xFE, 0x40, 0xFE}, "41 B0 A1
        /// 07" gives "A", then B0 A1 decoded as a pair, then "\x07".
        /// </summary>
        string gethextoascii(string text) {
            byte begin1 = tostrzimo[0];
            byte begin2 = tostrzimo[1];
            byte min = tostrzimo[2];
            byte max = tostrzimo[3];
            string itemtext = "";
            byte[] ascii = new byte[2];
            string[] texts = text.Split(new char[] { ' ' });
            for (int u = 0; u < texts.Length; u++) {
                // Tokens not exactly two characters long, such as the empty ones that double
                // spaces produce, are dropped without output.
                if (texts[u].Length == 2) {
                    // Convert.ToInt32 with base 16 throws FormatException on a two-character token
                    // that is not hex.
                    ascii[0] = Convert.ToByte(Convert.ToInt32(texts[u], 16));
                    // Two-byte mode: printable bytes 32 to 126 decode alone, and a byte in the
                    // lead range followed by a token in min..max decodes as a pair.
                    if (begin1 > 0) {
                        if (ascii[0] >= 32 & ascii[0] <= 126) {
                            itemtext += tostrencode.GetString(ascii, 0, 1);
                        } else if (u < texts.Length - 1 && texts[u + 1].Length == 2 && ascii[0] >= begin1 & ascii[0] <= begin2) {
                            ascii[1] = Convert.ToByte(Convert.ToInt32(texts[u + 1], 16));
                            if (ascii[1] >= min && ascii[1] <= max) {
                                itemtext += tostrencode.GetString(ascii, 0, 2);
                                // Skips the second token, which was consumed as part of the pair.
                                u++;
                            } else {
                                itemtext += "\\x" + texts[u];
                            }
                        } else {
                            itemtext += "\\x" + texts[u];
                        }
                    } else {
                        // Single-byte mode: bytes inside min..max decode, and all others are
                        // escaped.
                        if (ascii[0] >= min && ascii[0] <= max) {
                            itemtext += tostrencode.GetString(ascii, 0, 1);
                        } else {
                            itemtext += "\\x" + texts[u];
                        }
                    }
                }
            }
            return itemtext;
        }

        /// <summary>
        /// 获得字符串长度
        /// </summary>
        /// <param name="g">接收绘图表面对象</param>
        /// <param name="word">字符串</param>
        /// <param name="font">字体</param>
        /// <returns></returns>
        private int getstrwidth(Graphics g, string word, Font font) {
            float h_width = 0;
            // An empty string gives 0 without measuring.
            if (word == "") return 0;
            // The very wide layout rectangle, together with NoWrap, keeps the text on one line so
            // that the right edge of the region is its full width.
            RectangleF layoutRect = new RectangleF(0, 0, 32768, 1000);
            CharacterRange[] characterRanges = new CharacterRange[1] { new CharacterRange(0, word.Length) };
            Region[] regions = new Region[1];
            measureStringFormat.SetMeasurableCharacterRanges(characterRanges);
            regions = g.MeasureCharacterRanges(word, font, layoutRect, measureStringFormat);
            // The right edge of the measured range's bounds, truncated to an int, is the width.
            h_width = regions[0].GetBounds(g).Right;
            regions[0].Dispose();
            return (int)h_width;
        }

        private void ColListBox_Load(object sender, EventArgs e) {
            // These handlers are attached at Load; the format flags below are also set here, so
            // any measurement made before Load uses the unmodified GenericTypographic clone.
            vScrollBar1.ValueChanged += new EventHandler(vScrollBar_ValueChanged);
            vScrollBar1.GotFocus += new EventHandler(vScrollBar_GotFocus);
            this.MouseWheel += new MouseEventHandler(This_MouseWheel);

            measureStringFormat.LineAlignment = StringAlignment.Near;
            measureStringFormat.FormatFlags = StringFormatFlags.FitBlackBox |
                                              StringFormatFlags.MeasureTrailingSpaces |
                                              StringFormatFlags.NoWrap |
                                              StringFormatFlags.NoClip;
        }

        private void vScrollBar_GotFocus(object sender, EventArgs e) {
            // Hands focus back to the list whenever the scroll bar receives it.
            this.Focus();
        }

        private void This_MouseWheel(object sender, MouseEventArgs e) {
            // Each wheel event scrolls exactly one row, whatever the size of Delta; positive Delta
            // scrolls up.
            if (e.Delta > 0) {
                ScrollUp();
            } else if (e.Delta < 0) {
                ScrollDown();
            }
        }

        /// <summary>
        /// 刷新滚动条和列表层
        /// </summary>
        private void RefvScrollBar() {
            // Returns before any change (including the selection clamp at the end) while redraw is
            // off, while the control is under 5 px wide, or when the borders leave no height.
            if (!ischonghui || Width < 5 || Height <= thislistborderwidth * 2) return;
            if (thisbm != null) thisbm.Dispose();
            // The first bitmap spans the full inner width; it is replaced by a narrower one below
            // if the scroll bar turns out to be needed.
            thisbm = new Bitmap(this.Width - thislistborderwidth * 2, this.Height - thislistborderwidth * 2);
            // For example, 13 rows of 18 px (234) fit a 242 px bitmap, so the bar is hidden; its
            // Value is left as is, and Refshow and the hit tests treat the offset as 0 while it is
            // hidden.
            if (Items.Count == 0 || (Items.Count * thisitemheight) <= thisbm.Height) {
                vScrollBar1.Visible = false;
            } else {
                // Stops the Value changes below from each triggering a redraw through
                // ValueChanged.
                vschangref = false;
                if (!vScrollBar1.Visible)
                    vScrollBar1.Visible = true;

                // Passes the content height that does not fit: for example, 20 rows of 18 px
                // against a 242 px bitmap gives 118.
                ScrollBarExtensions.setscrollbarnum(vScrollBar1, Items.Count * thisitemheight - thisbm.Height, 1800);

                vScrollBar1.SmallChange = thisitemheight;
                if (vScrollBar1.Value < vScrollBar1.Minimum)
                    vScrollBar1.Value = vScrollBar1.Minimum;
                // After the range shrinks, the offset is pulled back to the highest value the bar
                // can reach.
                if (vScrollBar1.Value > vScrollBar1.Maximum - vScrollBar1.LargeChange)
                    vScrollBar1.Value = vScrollBar1.Maximum - vScrollBar1.LargeChange;

                if (thisbm != null) thisbm.Dispose();
                // Recreates the bitmap so that the rows end at the scroll bar's left edge instead
                // of running under it.
                thisbm = new Bitmap(vScrollBar1.Left - (thislistborderwidth), this.Height - thislistborderwidth * 2);

                vScrollBar1.Refresh();

                vschangref = true;
            }
            // After removals this moves the selection to the last item, or to -1 when the list is
            // empty, through the setter, which raises ItemSelectChang.
            if (SelectItemindex >= Items.Count)
                SelectItemindex = Items.Count - 1;
        }

        /// <summary>
        /// 获得指定行数据
        /// </summary>
        /// <param name="index">序号</param>
        /// <returns></returns>
        public ColListBoxItem GetItem(int index) {
            // An out-of-range index returns a new empty item that is not in the list, so changes
            // to it do not reach the control.
            if (index >= 0 && index < Items.Count)
                return Items[index];
            else {
                ColListBoxItem item = new ColListBoxItem();
                item.Text = "";
                item.obj = null;
                return item;
            }
        }

        /// <summary>
        /// 刷新整个列表(注意！要执行它必须要先执行RefvScrollBar()方法，否则滚动条以及控件大小改变不会执行该方法画出控件!)
        /// </summary>
        public void Refshow() {
            // Returns while redraw is off or before RefvScrollBar has made a bitmap at least 5 by
            // 5 px.
            if (!ischonghui || thisbm == null || thisbm.Width < 5 || thisbm.Height < 5) return;
            // Keeps Paint from copying the bitmap while it is only half drawn.
            bmplock = true;
            string itemtext = "";
            SolidBrush fontbrush;
            Font font = new Font(this.Font.FontFamily, thisitemfontsize);
            SolidBrush backbrush = new SolidBrush(this.BackColor);

            Graphics front = Graphics.FromImage(thisbm);
            front.Clear(this.BackColor);

            int start;
            int v;

            // For example, with Value 40 and height 18, drawing starts at row 2 with v = -4, so
            // that row is cut 4 px above the top.
            if (vScrollBar1.Visible) {
                start = vScrollBar1.Value / thisitemheight;//这里获得滚动条显示的起始行数
                v = vScrollBar1.Value % thisitemheight * -1;//这里获得滚动条显示的起始行行数数据滚动的值
            } else {
                start = 0;
                v = 0;
            }
            int scrolly = vScrollBar1.Visible ? vScrollBar1.Value - vScrollBar1.Minimum : 0;

            moveindex = -1;
            // Hover is recomputed from the last mouse position, so scrolling with a still mouse
            // updates it; a Y of 0 (set on mouse leave) means no hover.
            if (thisitemmovestate && Items.Count > 0 && movepos.Y > 0) {
                // The border is subtracted because the bitmap starts inside it.
                int pointy = movepos.Y + scrolly - thislistborderwidth;
                moveindex = pointy / thisitemheight;
                if (moveindex < 0) moveindex = -1;
            }
            // moveindex can point past the last row, so the event is raised only for a real item;
            // it is raised with null arguments on every redraw while a row is hovered.
            if (moveindex > -1 && moveindex < Items.Count) {
                if (ItemMouseMove != null)
                    ItemMouseMove(Items[moveindex], null);
            }

            //画序号
            if (thisidwidth > 0) {
                front.FillRectangle(backbrush, 0, v, thisidwidth, thisbm.Height);
            }

            // Stops once a row's top passes the bitmap bottom. Each drawn row stores its offsets
            // in itemshowdata, which itemedit later uses to place the edit box.
            for (int u = start; u < Items.Count && v < thisbm.Height; u++) {
                Items[u].itemshowdata.posy = v;
                Items[u].itemshowdata.iddx = 0;
                Items[u].itemshowdata.idw = 0;
                if (thisidwidth > 0) {//序号显示大于0
                    // For example, with thisidwidth 5, the number "12" measuring 14 px is more
                    // than 1, so the index column becomes 18 px for that row.
                    int idw = getstrwidth(front, u.ToString(), font);
                    if (idw > thisidwidth - 4) {
                        Items[u].itemshowdata.idw = idw + 4;
                    } else {
                        Items[u].itemshowdata.idw = thisidwidth;
                    }
                }
                // The image starts 2 px after the index column and the text 1 px after the image,
                // or at the image position when there is none.
                Items[u].itemshowdata.imgdx = Items[u].itemshowdata.iddx + Items[u].itemshowdata.idw + 2;
                if (Items[u].img != null) {
                    Items[u].itemshowdata.fontdx = Items[u].itemshowdata.imgdx + Items[u].img.Width + 1;
                } else {
                    Items[u].itemshowdata.fontdx = Items[u].itemshowdata.imgdx;
                }
                if (thisimglayout == 0) {
                    Items[u].itemshowdata.backfilldx = Items[u].itemshowdata.imgdx - 1;
                } else {
                    Items[u].itemshowdata.backfilldx = Items[u].itemshowdata.fontdx - 1;
                }

                if (Items[u].itemshowdata.idw > 0) {//show itemid
                    front.FillRectangle(backbrush, Items[u].itemshowdata.iddx, v, Items[u].itemshowdata.idw, thisitemheight);
                    front.DrawString(u.ToString(), font, Brushes.Gray, new PointF(Items[u].itemshowdata.iddx, v + (Itemheight - font.Height) / 2));
                }

                // When the selected row is also hovered, the selection style is used.
                if (u == SelectItemindex) {
                    // The highlight leaves a 1 px gap above and below, and its outline is 1 px
                    // narrower than the fill so that it stays inside the bitmap.
                    Rectangle backfillrectrem = new Rectangle(Items[u].itemshowdata.backfilldx, v + 1, thisbm.Width - Items[u].itemshowdata.backfilldx - 1, thisitemheight - 2);
                    SolidBrush backfill = new SolidBrush(thisitembackcolor_select);
                    front.FillRectangle(backfill, backfillrectrem);
                    backfill.Dispose();
                    using (Pen pen = new Pen(thisitembordercolor_select, 1)) front.DrawRectangle(pen, Items[u].itemshowdata.backfilldx, v + 1, thisbm.Width - Items[u].itemshowdata.backfilldx - 2, thisitemheight - 2);
                    fontbrush = new SolidBrush(thisitemfontcolor_select);
                } else if (u == moveindex) {
                    Rectangle backfillrectrem = new Rectangle(Items[u].itemshowdata.backfilldx, v + 1, thisbm.Width - Items[u].itemshowdata.backfilldx - 1, thisitemheight - 2);
                    LinearGradientBrush backfill = new LinearGradientBrush(backfillrectrem, thisitemmovebackcolor1, thisitemmovebackcolor2, LinearGradientMode.Vertical); front.FillRectangle(backfill, backfillrectrem); backfill.Dispose();
                    using (Pen pen = new Pen(thisitembordercolor_move, 1)) front.DrawRectangle(pen, Items[u].itemshowdata.backfilldx, v + 1, thisbm.Width - Items[u].itemshowdata.backfilldx - 2, thisitemheight - 2);
                    fontbrush = new SolidBrush(Items[u].itemcolor == null ? thisitemfontcolor_defaut : Items[u].itemcolor.FontColor_defaut);
                } else {
                    front.FillRectangle(backbrush, Items[u].itemshowdata.backfilldx, v + 1, thisbm.Width - Items[u].itemshowdata.backfilldx - 1, thisitemheight - 2);
                    fontbrush = new SolidBrush(Items[u].itemcolor == null ? thisitemfontcolor_defaut : Items[u].itemcolor.FontColor_defaut);
                }
                // A disabled control draws all text in gray, replacing the brush chosen above.
                if (Enabled == false) {
                    fontbrush.Dispose();
                    fontbrush = new SolidBrush(Color.Gray);
                }

                if (hextoascii) {
                    itemtext = gethextoascii(Items[u].Text);
                } else {
                    itemtext = Items[u].Text;
                }
                // The text is centered vertically: a height of 18 and a font height of 12 give an
                // offset of 3.
                front.DrawString(itemtext, font, fontbrush, new PointF(Items[u].itemshowdata.fontdx, v + (Itemheight - font.Height) / 2));
                fontbrush.Dispose();

                if (Items[u].img != null) {
                    // The image is drawn normally only when imgen is 1 and the control is enabled;
                    // otherwise it is drawn grayed.
                    if (Items[u].imgen == 1 && Enabled == true) {
                        front.DrawImage(Items[u].img, Items[u].itemshowdata.imgdx, v + (thisitemheight - Items[u].img.Height) / 2);
                    } else {
                        ControlPaint.DrawImageDisabled(front, Items[u].img, Items[u].itemshowdata.imgdx, v + (thisitemheight - Items[u].img.Height) / 2, Color.White);
                    }
                }
                v = v + thisitemheight;

            }
            backbrush.Dispose();
            font.Dispose();
            front.Dispose();
            bmplock = false;
            // Calls the paint handler directly so that the new bitmap appears at once rather than
            // on the next paint message.
            ColListBox_Paint(null, null);
        }

        private void vScrollBar_ValueChanged(object sender, EventArgs e) {
            // Redraws only when the user moves the bar, since vschangref is false during
            // programmatic changes.
            if (vschangref) {
                if (Items.Count > 0 && vScrollBar1.Visible) {
                    Refshow();
                }
            }
        }

        private void ColListBox_MouseDown(object sender, MouseEventArgs e) {
            int scrolly = vScrollBar1.Visible ? vScrollBar1.Value - vScrollBar1.Minimum : 0;
            if (Items.Count > 0) {
                // For example, with y 30, border 1 and offset 40, the click maps to row 69 / 18 =
                // 3. An index past the end is ignored by the setter, but ItemMouseDown still fires
                // with the unchanged selection.
                int pointy = e.Y + scrolly - thislistborderwidth;
                SelectItemindex = pointy / thisitemheight;
                if (ItemMouseDown != null) ItemMouseDown(itemindex, e);
            }
        }

        private void ColListBox_MouseUp(object sender, MouseEventArgs e) {
            if (ItemMouseUP != null) ItemMouseUP(itemindex, e);
        }

        private void OnItem_DoubleClick(object sender, EventArgs e) {
            if (ItemDoubleClick != null) {
                if (SelectItemindex > -1 && SelectItemindex < Items.Count) ItemDoubleClick(Items[SelectItemindex], e);
            }
        }

        private void itemedit() {
            // Commits any editor already open, then lays a TextBox over the selected row at the
            // backfilldx and posy recorded by the last Refshow, with all its text selected and
            // focused.
            if (thisitemeditenabled) {
                textboxeditend();
                if (SelectItemindex > -1) {
                    edittextbox = new TextBox();
                    edittextbox.Text = thisitems[SelectItemindex].Text;
                    edittextbox.Size = new Size(thisbm.Width - thisitems[SelectItemindex].itemshowdata.backfilldx - 1, Itemheight);
                    edittextbox.Location = new System.Drawing.Point(thisitems[SelectItemindex].itemshowdata.backfilldx, thisitems[SelectItemindex].itemshowdata.posy);
                    this.Controls.Add(edittextbox);
                    edittextbox.Visible = true;
                    edittextbox.SelectionStart = 0;
                    edittextbox.SelectionLength = edittextbox.Text.Length;
                    edittextbox.Focus();
                    // The handlers are attached after Focus, so the focus change above does not
                    // reach textboxlostfouce.
                    edittextbox.KeyPress += new KeyPressEventHandler(textboxkeypress);
                    edittextbox.LostFocus += new EventHandler(textboxlostfouce);
                }
            }

        }

        private void textboxlostfouce(object sender, EventArgs e) {
            // Losing focus commits the edit, the same as Enter.
            textboxeditend();
        }

        private void textboxkeypress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == '\r') { //回车结束编辑
                textboxeditend();
            } else if (e.KeyChar == (char)Keys.Escape) {
                if (edittextbox != null) {
                    edittextbox.KeyPress -= new KeyPressEventHandler(textboxkeypress);
                    edittextbox.LostFocus -= new EventHandler(textboxlostfouce);
                    this.Controls.Remove(edittextbox);
                    edittextbox.Dispose();
                    edittextbox = null;
                    this.Refresh();
                }
            }
        }

        private void textboxeditend() {
            // Does nothing without an open editor or a selected row.
            if (edittextbox != null && SelectItemindex != -1) {
                // The handlers are removed before the box is taken out of the controls, so a
                // LostFocus raised during removal does not run this method again.
                edittextbox.KeyPress -= new KeyPressEventHandler(textboxkeypress);
                edittextbox.LostFocus -= new EventHandler(textboxlostfouce);
                string newitemtext = edittextbox.Text;
                string olditemtext = thisitems[SelectItemindex].Text;
                thisitems[SelectItemindex].Text = newitemtext;
                this.Controls.Remove(edittextbox);
                edittextbox.Dispose();
                edittextbox = null;
                ColListBoxItemEditEventArgs eventargs = new ColListBoxItemEditEventArgs() { oldtext = olditemtext, newtext = newitemtext, itemindex = SelectItemindex };
                // The event fires only on a real change, and the text has already been stored in
                // the item by then.
                if (ItemEditEnd != null && eventargs.newtext!=eventargs.oldtext) ItemEditEnd(itemindex, eventargs);
                Refshow();
            }
        }

        private void ColListBox_Resize(object sender, EventArgs e) {
            try {
                // Pins the scroll bar to the right edge inside the border at the full inner height
                // before the bitmap width is derived from its Left.
                this.vScrollBar1.Left = this.Width - vScrollBar1.Width - thislistborderwidth;
                this.vScrollBar1.Top = thislistborderwidth;
                this.vScrollBar1.Height = this.Height - thislistborderwidth * 2;
                RefvScrollBar();
                Refshow();
            } catch {
            }
        }

        /// <summary>
        /// The last mouse position in control coordinates; it is reset to (0,0) on leave, which
        /// Refshow reads as no hover.
        /// </summary>
        System.Drawing.Point movepos;
        private void ColListBox_MouseLeave(object sender, EventArgs e) {
            movepos.X = 0;
            movepos.Y = 0;
            moveindex = -1;
            if (ItemMouseLeave != null) ItemMouseLeave(sender, e);
            // Redraws only when hover tracking is on, to clear the hover highlight.
            if (thisitemmovestate) Refshow();
        }

        private void ColListBox_MouseMove(object sender, MouseEventArgs e) {
            int pointindex = -1;
            movepos.X = e.X;
            movepos.Y = e.Y;
            int scrolly = vScrollBar1.Visible ? vScrollBar1.Value - vScrollBar1.Minimum : 0;
            // y is mapped to a row the same way as in MouseDown, and the control redraws only when
            // the hovered row changes, when Refshow raises ItemMouseMove as well.
            if (thisitemmovestate && Items.Count > 0 && e.Y > 0) {
                int pointy = movepos.Y + scrolly - thislistborderwidth;
                pointindex = pointy / thisitemheight;
                if (pointindex < 0) pointindex = -1;
                if (pointindex != moveindex && pointindex < Items.Count) {
                    moveindex = pointindex;
                    Refshow();
                }
            }
            // The hover events fire on every move: leave with a null sender off the rows,
            // otherwise move with the hovered item.
            if (pointindex == -1 || pointindex >= Items.Count) {
                if (ItemMouseLeave != null) ItemMouseLeave(null, e);
            } else {
                if (ItemMouseMove != null) ItemMouseMove(Items[pointindex], e);
            }
        }

        /// <summary>
        /// Ignores its arguments and draws through its own Graphics, so Refshow can call it with
        /// nulls.
        /// </summary>
        private void ColListBox_Paint(object sender, PaintEventArgs e) {
            try {
                if (!bmplock && thisbm != null) {
                    using (Graphics g = this.CreateGraphics())
                    using (Pen pen = new Pen(thislistbordercolor, thislistborderwidth)) {
                        // The pen is centered on the rectangle path, so offsetting by half the
                        // width keeps the stroke inside the control; with a width of 2 the
                        // rectangle is drawn at (1,1), 2 px smaller.
                        g.DrawRectangle(pen, thislistborderwidth / 2, thislistborderwidth / 2, this.Width - thislistborderwidth, this.Height - thislistborderwidth);
                        g.DrawImage(thisbm, thislistborderwidth, thislistborderwidth);
                    }
                }
            } catch {
            }
        }

        private void ColListBox_EnabledChanged(object sender, EventArgs e) {
            // Redraws so that text and images switch between the normal and the gray rendering.
            Refshow();
        }

    }
}
