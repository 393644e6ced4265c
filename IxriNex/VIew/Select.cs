/*
 * Lets the user pick one value from a list, narrowed by a search text. Load puts searchtext in
 * textBox1 and fills listBox1 with the entries of list that contain it. Each later edit of the box
 * filters again. Pressing the button or double-clicking an entry stores the value in select and
 * its position in list in Index, then closes. If the form closes any other way, Index stays -1.
 * Callers must set list before showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace IxriNex.VIew
{
    public partial class Select : Form
    {
        public Select()
        {
            InitializeComponent();
        }

        public List<string> list { get; set; }
        public string searchtext { get; set; }
        public string title { get; set; }
        public string select { get; set; }
        public int Index { get; set; } = -1;

        private void Select_Load(object sender, EventArgs e)
        {
            this.Text = title;
            textBox1.Text = searchtext ?? "";
            // Assigning an empty text to an empty box raises no TextChanged event, so without this
            // call the list would start blank.
            FilterValues();
        }

        /// <summary>
        /// Shows the values that contain the typed text, ignoring case, in the order of list.
        /// </summary>
        private void FilterValues()
        {
            listBox1.Items.Clear();
            foreach (string value in list.Where(v => v.IndexOf(textBox1.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
            {
                listBox1.Items.Add(value);
            }
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            FilterValues();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Nothing chosen keeps the dialog open; closing it leaves select empty.
            if (listBox1.SelectedItem == null)
            {
                return;
            }
            select = listBox1.SelectedItem.ToString();
            // IndexOf gives the first match, so if list holds the same value twice, Index is that
            // value's first position.
            Index = list.IndexOf(select);
            Close();
        }

        private void listBox1_DoubleClick(object sender, EventArgs e)
        {
            button1_Click(sender, e);
        }
    }
}
