/*
 * Shows the values of UniqueValue as a checklist for picking several of them. On load, values in
 * notchoosevalue are set to the indeterminate state, which the ItemCheck handler then locks, and
 * values in choosevalue are checked. OK replaces choosevalue with the checked values that are not
 * indeterminate, fills selectIndex with their positions in UniqueValue, and sets confirm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace IxriNex.VIew
{
    public partial class MultiSelecter : Form
    {
        public MultiSelecter()
        {
            InitializeComponent();
        }

        public bool confirm { get; set; }
        public List<string> UniqueValue { get; set; }
        public List<int> selectIndex { get; set; }
        /// <summary>
        /// Must be non-null before load, as must notchoosevalue, since both are copied with
        /// AddRange.
        /// </summary>
        public List<string> choosevalue { get; set; }
        public List<string> notchoosevalue { get; set; }
        public string title { get; set; }

        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            //处于第三种状态的项不允许更改
            if (e.CurrentValue == CheckState.Indeterminate)
            {
                e.NewValue = CheckState.Indeterminate;
            }
        }

        private void MultiSelecter_Load(object sender, EventArgs e)
        {
            this.Text = title;
            List<string> _choosevalue = new List<string>();
            _choosevalue.AddRange(choosevalue);
            List<string> _notchoosevalue = new List<string>();
            _notchoosevalue.AddRange(notchoosevalue);
            foreach (string item in UniqueValue)
            {
                checkedListBox1.Items.Add(item);
            }
            for (int i = 0; i < UniqueValue.Count(); i++)
            {
                this.checkedListBox1.SetItemChecked(i, false);
                if (_notchoosevalue.Contains(UniqueValue[i]))
                {
                    this.checkedListBox1.SetItemCheckState(i, CheckState.Indeterminate);
                }
                // A value in both lists stays indeterminate, because SetItemChecked raises
                // ItemCheck and the handler keeps the indeterminate state.
                if (_choosevalue.Contains(UniqueValue[i]))
                {
                    this.checkedListBox1.SetItemChecked(i, true);
                }


            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            selectIndex = new List<int>();
            List<string> _choosevalue = new List<string>();
            for (int i = 0; i < UniqueValue.Count(); i++)
            {
                if (this.checkedListBox1.GetItemChecked(i))
                {
                    // GetItemChecked also reports indeterminate items as checked, so they are
                    // filtered out here.
                    if (!this.checkedListBox1.GetItemCheckState(i).Equals(CheckState.Indeterminate))
                    {
                        _choosevalue.Add(checkedListBox1.Items[i].ToString());
                        selectIndex.Add(i);
                    }


                }
            }
            choosevalue = _choosevalue;
            confirm = true;
            Close();
        }
    }
}
