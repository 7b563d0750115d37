/*
 * Builds a window whose only control is a ColListBox and fills it with thirty rows in one bulk
 * pass. It logs selection changes, finished edits and other dialog keys to the console.
 * Double-clicking turns on in-place editing for the selected row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ColList;

namespace ColListDemo {
    /// <summary>
    /// A form with one ColListBox: double-click a row to rename it.
    /// </summary>
    static class Program {
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = "ColListDemo";
            form.Size = new Size(320, 300);
            ColListBox list = new ColListBox();
            list.Dock = DockStyle.Fill;
            // Editing must be allowed first, or setting EditState to true is ignored.
            list.itemeditenabled = true;
            form.Controls.Add(list);

            // A 12 by 12 green dot, shared by every row that shows an icon.
            Bitmap icon = new Bitmap(12, 12);
            using (Graphics g = Graphics.FromImage(icon)) {
                g.FillEllipse(Brushes.SeaGreen, 1, 1, 10, 10);
            }
            // One bulk pass: nothing is redrawn until Itemschonghui is true again.
            list.Itemschonghui = false;
            for (int i = 0; i < 30; i++) {
                ColListBoxItem item = new ColListBoxItem();
                item.Text = "Row " + i;
                // Rows 0, 5, 10, 15, 20 and 25 get the icon.
                if (i % 5 == 0) item.img = icon;
                // Rows 3, 10, 17 and 24 get dark red text on white, so row 10 has both the icon
                // and the colours.
                if (i % 7 == 3) item.itemcolor = new ColListBoxItemColor(Color.DarkRed, Color.White);
                list.Items_Add(item);
            }
            list.Itemschonghui = true;

            list.ItemDoubleClick += (s, e) => list.EditState = true;
            list.ItemSelectChang += (s, e) => Console.WriteLine("selected " + list.SelectItemindex);
            list.ItemEditEnd += (s, e) => Console.WriteLine("edited " + e.itemindex + ": " + e.oldtext + " -> " + e.newtext);
            list.DialogKeyPress += (s, e) => Console.WriteLine("key " + e.KeyCode);
            Application.Run(form);
        }
    }
}
