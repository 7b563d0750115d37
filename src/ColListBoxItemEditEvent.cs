/*
 * Event data and delegate for ItemEditEnd: the edited row's index and its text before and after.
 */
using System;


namespace ColList
{
    public class ColListBoxItemEditEventArgs : EventArgs
    {
        public string oldtext = "";
        public string newtext = "";
        public int itemindex = 0;
    }
    public delegate void ColListBoxItemEditEventHandler(object sender, ColListBoxItemEditEventArgs e);
}
