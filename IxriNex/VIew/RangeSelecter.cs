using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IxriNex.VIew
{
    public partial class RangeSelecter : Form
    {
        public RangeSelecter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The range as "from~to"; it preselects the two ends and comes back with the chosen ones.
        /// </summary>
        public string setText { get; set; }
        public List<string> sortUniqueValues { get; set; }
        public bool confirm { get; set; }

        private void RangeSelecter_Load(object sender, EventArgs e)
        {
            comboBox1.Items.AddRange(sortUniqueValues.ToArray());
            comboBox2.Items.AddRange(sortUniqueValues.ToArray());
            string[] ends = (setText ?? "").Split('~');
            comboBox1.SelectedIndex = sortUniqueValues.IndexOf(ends[0]);
            comboBox2.SelectedIndex = ends.Length > 1 ? sortUniqueValues.IndexOf(ends[1]) : -1;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The values are in ascending order, so the lower end must not come after the upper.
            if (comboBox1.SelectedIndex < 0 || comboBox2.SelectedIndex < comboBox1.SelectedIndex)
            {
                MessageBox.Show("请选择有效的起止值！");
                return;
            }
            setText = comboBox1.SelectedItem + "~" + comboBox2.SelectedItem;
            confirm = true;
            Close();
        }
    }
}
