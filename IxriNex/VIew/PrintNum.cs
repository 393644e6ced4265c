using System;
using System.Windows.Forms;

namespace IxriNex.VIew
{
    public partial class PrintNum : Form
    {
        public PrintNum()
        {
            InitializeComponent();
        }

        public string title { get; set; }
        public decimal num { get; set; }
        public decimal min { get; set; }
        public decimal max { get; set; }
        public decimal increment { get; set; }
        public bool confirm { get; set; }

        private void PrintNum_Load(object sender, EventArgs e)
        {
            this.Text = title;
            // The bounds are set before the value, which is kept inside them.
            numericUpDown1.Minimum = min;
            numericUpDown1.Maximum = max;
            numericUpDown1.Increment = increment;
            numericUpDown1.Value = Math.Max(min, Math.Min(max, num));
        }

        private void button1_Click(object sender, EventArgs e)
        {
            num = numericUpDown1.Value;
            confirm = true;
            Close();
        }
    }
}
