/*
 * Lets the user edit a piece of text. Callers set title, text and singleLine before showing the
 * form, then read text and confirm after it closes; button1 is the only path that writes text back
 * and sets confirm to true.
 */
using System;
using System.Windows.Forms;

namespace IxriNex.VIew
{
    public partial class PrintText : Form
    {
        public PrintText()
        {
            InitializeComponent();
        }

        public string title { get; set; }
        public string text { get; set; }
        public bool confirm { get; set; }
        /// <summary>
        /// A single-line box accepts with Enter; otherwise the box takes several lines.
        /// </summary>
        public bool singleLine { get; set; } = true;

        private void PrintText_Load(object sender, EventArgs e)
        {
            this.Text = title;
            textBox1.Multiline = !singleLine;
            if (!singleLine)
            {
                textBox1.Dock = DockStyle.Fill;
                textBox1.ScrollBars = ScrollBars.Vertical;
                // With no accept button, Enter starts a new line in the multi-line box instead of
                // closing the dialog.
                this.AcceptButton = null;
                this.Height += 120;
            }
            textBox1.Text = text;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            text = textBox1.Text;
            confirm = true;
            Close();
        }
    }
}
