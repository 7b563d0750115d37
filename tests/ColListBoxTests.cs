/*
 * Drives ColListBox through the protected handlers Windows Forms would call. Results are checked
 * through public members, raised events and the pixels of the bitmap the list draws into. Each
 * test gets a new form and list from the constructor, and Dispose closes the form. Fill adds rows
 * in one bulk pass, and Any, Dark, Red and Lime turn pixel reads into yes or no checks. Press and
 * the OnLostFocus call work the edit box without real input. Rows are 18 pixels high, and most
 * expected positions and scroll values derive from that.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ColList;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.ScrollBar;
using Xunit;

/// <summary>
/// Each test puts a ColListBox on a shown form, as a program would. 200x100 leaves 98 pixels
/// inside the border: five rows of 18 fit, a sixth needs the bar.
/// </summary>
public class ColListBoxTests : IDisposable {
    /// <summary>
    /// Exists only to reach the protected input handlers; pointer events all land at x 60, so tests
    /// choose just the y.
    /// </summary>
    class TestList : ColListBox {
        public void Key(Keys key) { ProcessDialogKey(key); }
        public void ClickAt(int y) {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 60, y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 60, y, 0));
        }
        public void Hover(int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, 60, y, 0)); }
        public void PointerLeaves() { OnMouseLeave(EventArgs.Empty); }
        public void Wheel(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 60, 10, delta)); }
        public void DoubleClicked() { OnDoubleClick(EventArgs.Empty); }
    }

    readonly Form form = new Form();
    readonly TestList list = new TestList();

    public ColListBoxTests() {
        list.Size = new Size(200, 100);
        form.Controls.Add(list);
        form.Show();
    }

    public void Dispose() { form.Dispose(); }

    /// <summary>
    /// Itemschonghui goes off before the adds and on after them, so the list lays out once for the
    /// whole batch.
    /// </summary>
    void Fill(int count) {
        list.Itemschonghui = false;
        for (int i = 0; i < count; i++) list.Items_Add(new ColListBoxItem { Text = "row" + i });
        list.Itemschonghui = true;
    }

    /// <summary>
    /// Single throws unless the list holds exactly one vertical bar, so each use checks that too.
    /// </summary>
    Control Bar { get { return list.Controls.OfType<VScrollBarAdv>().Single(); } }

    /// <summary>
    /// Reads the private thisbm field, the bitmap the list paints into, so drawn pixels can be
    /// checked without the screen.
    /// </summary>
    Bitmap Shown() {
        return (Bitmap)typeof(ColListBox).GetField("thisbm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
    }

    // True when a pixel of row's band, from x to x + width, passes the test.
    bool Any(int row, int x, int width, Func<Color, bool> test) {
        // The band skips each row's first and last pixel line: row 2 checks y 37 to 52.
        Bitmap bm = Shown();
        for (int px = x; px < x + width; px++)
            for (int py = row * 18 + 1; py < row * 18 + 17; py++)
                if (test(bm.GetPixel(px, py))) return true;
        return false;
    }

    /// <summary>
    /// Near-black in every channel, as default text is.
    /// </summary>
    static bool Dark(Color c) { return c.R < 60 && c.G < 60 && c.B < 60; }
    /// <summary>
    /// Strong red with little green or blue, as in the item colour Color.Red.
    /// </summary>
    static bool Red(Color c) { return c.R > 100 && c.G < 60 && c.B < 60; }
    /// <summary>
    /// Exact ARGB match, since the test icon is filled with pure Lime.
    /// </summary>
    static bool Lime(Color c) { return c.ToArgb() == Color.Lime.ToArgb(); }

    /// <summary>
    /// Invokes the protected OnKeyPress, so the edit box's KeyPress handlers see the key as if it
    /// were typed.
    /// </summary>
    static void Press(TextBox box, char key) {
        typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(box, new object[] { new KeyPressEventArgs(key) });
    }

    TextBox EditBox { get { return list.Controls.OfType<TextBox>().Single(); } }

    [Fact]
    public void FillsTheList() {
        list.Itemschonghui = false;
        for (int i = 0; i < 6; i++) list.Items_Add(new ColListBoxItem { Text = "row" + i });
        // Six rows need 108 pixels, more than the 98 inside the border, yet the bar only shows
        // once Itemschonghui is back on.
        Assert.False(Bar.Visible);
        list.Itemschonghui = true;
        Assert.True(Bar.Visible);

        // Inserting at index Count appends; removing index 0 then drops row0.
        list.Items_Insert(1, new ColListBoxItem { Text = "in" });
        list.Items_Insert(list.Items.Count, new ColListBoxItem { Text = "end" });
        list.Items_Remove(0);
        Assert.Equal(new[] { "in", "row1", "row2", "row3", "row4", "row5" }, list.Items.Select(i => i.Text));
        Assert.Same(list.Items[2], list.GetItem(2));
        // Index 6 equals Count, so GetItem hands back a blank item outside the list instead of
        // throwing.
        ColListBoxItem blank = list.GetItem(6);
        Assert.Equal("", blank.Text);
        Assert.DoesNotContain(blank, list.Items);

        // Items_Clear writes an open edit back to its row first.
        ColListBoxItem first = list.Items[0];
        list.itemeditenabled = true;
        list.SelectItemindex = 0;
        list.EditState = true;
        EditBox.Text = "kept";
        list.Items_Clear();
        Assert.Equal("kept", first.Text);
        Assert.Empty(list.Items);
        // Clearing also resets the selection to -1 and hides the bar.
        Assert.Equal(-1, list.SelectItemindex);
        Assert.False(Bar.Visible);
    }

    [Fact]
    public void DrawsRows() {
        Bitmap icon = new Bitmap(8, 8);
        using (Graphics g = Graphics.FromImage(icon)) g.Clear(Color.Lime);
        list.Items_Add(new ColListBoxItem { Text = "plain" });
        list.Items_Add(new ColListBoxItem { Text = "red", itemcolor = new ColListBoxItemColor(Color.Red, Color.White) });
        list.Items_Add(new ColListBoxItem { Text = "icon", img = icon });
        list.Items_Add(new ColListBoxItem { Text = "off", img = icon, imgen = 0 });
        list.Items_Add(new ColListBoxItem { Text = "chosen" });
        list.SelectItemindex = 4;
        // The layout fields are read once after the adds and reused below as column width, text
        // start and icon position.
        ColListBoxItem.ItemShowData row0 = list.Items[0].itemshowdata, row2 = list.Items[2].itemshowdata;

        // The number column is grey, the text black or the item's own colour.
        Assert.True(Any(0, 0, row0.idw, c => c.R < 200 && c.R == c.G && c.G == c.B));
        // No near-black pixel there, so the grey comes from the number column and not from text.
        Assert.False(Any(0, 0, row0.idw, Dark));
        Assert.True(Any(0, row0.fontdx, 40, Dark));
        Assert.True(Any(1, row0.fontdx, 40, Red));
        // Samples the middle of the 8-pixel icon at y 2 * 18 + 9 = 45: lime in row 2, none in row
        // 3, where imgen is 0.
        Assert.True(Lime(Shown().GetPixel(row2.imgdx + 4, 2 * 18 + 9)));
        Assert.False(Lime(Shown().GetPixel(list.Items[3].itemshowdata.imgdx + 4, 3 * 18 + 9)));
        // The selected row: blue behind white text.
        Assert.Equal(Color.Blue.ToArgb(), Shown().GetPixel(150, 4 * 18 + 9).ToArgb());
        // White text shows as high red and green.
        Assert.True(Any(4, list.Items[4].itemshowdata.fontdx, 40, c => c.R > 200 && c.G > 200));
        // Squeezed to its border, the list keeps its rows and lays them out again when it grows.
        list.Height = 2;
        // Added while only 2 pixels high; back at 100, six rows need 108 pixels, so the bar shows.
        list.Items_Add(new ColListBoxItem { Text = "more" });
        list.Height = 100;
        Assert.True(Bar.Visible);

        list.Enabled = false;
        // Disabled, the list draws no dark text, no red and no icon.
        Assert.False(Any(0, row0.fontdx, 40, Dark));
        Assert.False(Any(1, row0.fontdx, 40, Red));
        Assert.False(Lime(Shown().GetPixel(row2.imgdx + 4, 2 * 18 + 9)));
    }

    [Fact]
    public void SelectsByIndexKeysAndClicks() {
        Fill(10);
        int changes = 0;
        list.ItemSelectChang += (s, e) => changes++;
        // Repeating 3 changes nothing; 10 is past the last index 9 and -2 is below 0, so both are
        // ignored and just one ItemSelectChang is raised.
        list.SelectItemindex = 3;
        list.SelectItemindex = 3;
        list.SelectItemindex = 10;
        list.SelectItemindex = -2;
        Assert.Equal(3, list.SelectItemindex);
        Assert.Equal(1, changes);

        Keys other = Keys.None;
        list.DialogKeyPress += (s, e) => other = e.KeyCode;
        // Down moves to 4, the two Ups to 2; A moves nothing and goes out through DialogKeyPress.
        list.Key(Keys.Down);
        list.Key(Keys.Up);
        list.Key(Keys.Up);
        list.Key(Keys.A);
        Assert.Equal(2, list.SelectItemindex);
        Assert.Equal(Keys.A, other);
        object down = null, up = null;
        list.ItemMouseDown += (s, e) => down = s;
        list.ItemMouseUP += (s, e) => up = s;
        // At no scroll, y 40 gives (40 - 1) / 18 = row 2, which is already selected; the mouse
        // events pass the row index as sender.
        list.ClickAt(40);
        Assert.Equal(2, list.SelectItemindex);
        Assert.Equal(2, down);
        Assert.Equal(2, up);
        list.SelectItemindex = 9;
        // ItemselectDown stays on the last row; with nothing selected, ItemselectUp leaves -1.
        list.ItemselectDown();
        Assert.Equal(9, list.SelectItemindex);
        list.SelectItemindex = -1;
        list.ItemselectUp();
        Assert.Equal(-1, list.SelectItemindex);
    }

    [Fact]
    public void ScrollsOneRowAndStopsAtTheEnds() {
        // Five rows take 90 of the 98 pixels, so no bar; fifteen more make twenty.
        Fill(5);
        Assert.False(Bar.Visible);
        Fill(15);
        Assert.True(Bar.Visible);
        // 20 rows of 18 in 98 pixels scroll 262 pixels.
        list.ScrollUp();
        // Scrolling up at the top does nothing; each step down is one row, after which row 1 sits
        // at y 0.
        Assert.Equal(0, list.ScrollValue);
        list.ScrollDown();
        Assert.Equal(18, list.ScrollValue);
        Assert.Equal(0, list.Items[1].itemshowdata.posy);
        // A wheel delta of -120 moves one row down, and +120 one row back.
        list.Wheel(-120);
        Assert.Equal(36, list.ScrollValue);
        list.Wheel(120);
        Assert.Equal(18, list.ScrollValue);
        // A click counts the rows scrolled away: (40 + 18 - 1) / 18 is row 3.
        list.ClickAt(40);
        Assert.Equal(3, list.SelectItemindex);
        // Twenty more steps would pass the end, so the value stops at 262.
        for (int i = 0; i < 20; i++) list.ScrollDown();
        Assert.Equal(262, list.ScrollValue);

        // The selected row is scrolled into view.
        list.SelectItemindex = 0;
        Assert.Equal(0, list.ScrollValue);
        list.SelectItemindex = 19;
        Assert.Equal(262, list.ScrollValue);
        // Removing rows pulls the selection and the bar back inside the list.
        for (int i = 0; i < 10; i++) list.Items_Remove(list.Items.Count - 1);
        Assert.Equal(9, list.SelectItemindex);
        Assert.Equal(82, list.ScrollValue);
    }

    [Fact]
    public void HighlightsTheRowUnderThePointer() {
        Fill(3);
        // left starts non-null, so the check below shows that ItemMouseLeave set it to null.
        object moved = null, left = "none";
        list.ItemMouseMove += (s, e) => moved = s;
        list.ItemMouseLeave += (s, e) => left = s;
        // y 40 is row 2; its sender is the item itself, and its band takes the hover colour
        // checked next.
        list.Hover(40);
        Assert.Same(list.Items[2], moved);
        Color back = Shown().GetPixel(150, 2 * 18 + 9);
        Assert.True(back.R > 200 && back.G > 150 && back.B < 200);
        // Below the last row is no row at all.
        list.Hover(80);
        Assert.Null(left);
        // Leaving the control raises ItemMouseLeave with a non-null sender and redraws row 2
        // white.
        list.PointerLeaves();
        Assert.NotNull(left);
        Assert.Equal(Color.White.ToArgb(), Shown().GetPixel(150, 2 * 18 + 9).ToArgb());
        // Selection wins over the hover colour.
        list.SelectItemindex = 1;
        list.Hover(20);
        Assert.Equal(Color.Blue.ToArgb(), Shown().GetPixel(150, 18 + 9).ToArgb());
    }

    [Fact]
    public void DoubleClickPassesTheSelectedItem() {
        Fill(3);
        object clicked = null;
        list.ItemDoubleClick += (s, e) => clicked = s;
        // With nothing selected, clicked stays null; once row 1 is selected, the sender is that
        // item and not its index.
        list.DoubleClicked();
        Assert.Null(clicked);
        list.SelectItemindex = 1;
        list.DoubleClicked();
        Assert.Same(list.Items[1], clicked);
    }

    [Fact]
    public void EditsARowInPlace() {
        Fill(3);
        list.SelectItemindex = 1;
        // itemeditenabled is still false, so the request is ignored.
        list.EditState = true;
        Assert.False(list.EditState);
        list.itemeditenabled = true;
        object sender = null;
        ColListBoxItemEditEventArgs ended = null;
        list.ItemEditEnd += (s, e) => { sender = s; ended = e; };

        // The box opens with the row's text at the row's top; row 1 at no scroll is y 18.
        list.EditState = true;
        Assert.True(list.EditState);
        Assert.Equal("row1", EditBox.Text);
        Assert.Equal(18, EditBox.Top);
        EditBox.Text = "new";
        // Enter commits: the row takes the text, and ItemEditEnd passes index 1 as sender along
        // with the old and new text.
        Press(EditBox, '\r');
        Assert.False(list.EditState);
        Assert.Equal("new", list.Items[1].Text);
        Assert.Equal(1, sender);
        Assert.Equal(new object[] { 1, "row1", "new" }, new object[] { ended.itemindex, ended.oldtext, ended.newtext });

        // Escape drops the edit; unchanged text raises nothing.
        ended = null;
        list.EditState = true;
        EditBox.Text = "dropped";
        Press(EditBox, (char)Keys.Escape);
        Assert.False(list.EditState);
        // Reopening shows the stored text, so Enter without typing commits unchanged text.
        list.EditState = true;
        Press(EditBox, '\r');
        Assert.Equal("new", list.Items[1].Text);
        Assert.Null(ended);

        // A new selection, or losing the focus, writes the text back too.
        list.EditState = true;
        EditBox.Text = "moved";
        // Moving the selection to row 2 first commits the open edit to row 1.
        list.SelectItemindex = 2;
        Assert.Equal("moved", list.Items[1].Text);
        Assert.Equal(1, ended.itemindex);
        // This edit opens on row 2, the new selection, so losing the focus commits there.
        list.EditState = true;
        EditBox.Text = "lost";
        typeof(Control).GetMethod("OnLostFocus", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(EditBox, new object[] { EventArgs.Empty });
        Assert.False(list.EditState);
        Assert.Equal("lost", list.Items[2].Text);
    }

    [Fact]
    public void ShowsHexRowsAsText() {
        list.Items_Add(new ColListBoxItem { Text = "41 42 FF" });
        // The zero lead pair picks single-byte mode, with 0x20 to 0x7E as the kept range.
        list.AsciiToStrzimo = new byte[] { 0, 0, 0x20, 0x7E };
        list.ShowHextToAscii = true;
        // Clone keeps a copy of the hex rendering before the list is redrawn.
        Bitmap hex = (Bitmap)Shown().Clone();
        list.ShowHextToAscii = false;
        // 41 and 42 are in range, and FF is outside it and stays as \xFF, so the plain text must
        // draw the first 18 pixel lines identically.
        list.Items[0].Text = @"AB\xFF";
        list.Refshow();
        Bitmap plain = Shown();
        for (int x = 0; x < plain.Width; x++)
            for (int y = 0; y < 18; y++)
                Assert.Equal(plain.GetPixel(x, y), hex.GetPixel(x, y));
    }

    [Fact]
    public void DecodesHexBytesByTheLeadRange() {
        // gethextoascii is private, so it is called through reflection.
        MethodInfo decode = typeof(ColListBox).GetMethod("gethextoascii", BindingFlags.NonPublic | BindingFlags.Instance);
        Func<string, string> hex = text => (string)decode.Invoke(list, new object[] { text });
        list.AsciiToStrEncoding = Encoding.GetEncoding("GB2312");
        list.AsciiToStrzimo = new byte[] { 0x81, 0xFE, 0x40, 0xFE };
        // C4 lies in the lead range 81 to FE and E3 in the trail range 40 to FE, so the pair
        // decodes to one character.
        Assert.Equal("你", hex("C4 E3"));
        // Printable bytes pass alone; a lead byte without a trail byte stays hex.
        Assert.Equal(@"a\xC4 \x80\xC4", hex("61 C4 20 80 C4"));
        // Above, 20 is under the trail range, so the first C4 stays hex, and 80 is under the lead
        // range. Here the C4 before the doubled space stays unpaired even though 61 is in the
        // trail range, and the three-digit 414 is skipped.
        Assert.Equal(@"\xC4a\xC4", hex("C4  61 C4 414"));
        // Single-byte mode keeps only min..max; tokens that are not two digits are skipped.
        list.AsciiToStrzimo = new byte[] { 0, 0, 0x30, 0x39 };
        // 31 is inside 30 to 39; 4 has one digit and 414 three, so both are skipped; 41 is outside
        // the range and stays hex.
        Assert.Equal(@"1\x41", hex("31 4 41 414"));
    }

    [Fact]
    public void SetsTheScrollRange() {
        VScrollBarAdv v = new VScrollBarAdv();
        HScrollBarAdv h = new HScrollBarAdv();
        // setscrollbarnum works on a bar alone, with no list around it.
        v.setscrollbarnum(0, 900);
        h.setscrollbarnum(300, 900);
        // Both kinds give the same numbers for the same arguments: 0 gives 10 and 11, and 300
        // gives 857 - 557 = 300.
        Assert.Equal(new[] { 10, 11, 857, 557 }, new[] { v.Maximum, v.LargeChange, h.Maximum, h.LargeChange });
        v.setscrollbarnum(300, 900);
        h.setscrollbarnum(0, 900);
        Assert.Equal(new[] { 857, 557, 10, 11 }, new[] { v.Maximum, v.LargeChange, h.Maximum, h.LargeChange });
        // Past maxscrollvalue the thumb stops shrinking.
        v.setscrollbarnum(1900, 900);
        // Maximum - LargeChange still equals the first argument, 1900.
        Assert.Equal(1900, v.Maximum - v.LargeChange);
    }
}
