/*
 * Shows one button per string in options and returns the clicked text in selectedOption with
 * confirm set; the caller sets title and options before showing it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace IxriNex.VIew
{
    public partial class Options : Form
    {
        public Options()
        {
            InitializeComponent();
        }

        public string title { get; set; }
        public string selectedOption { get; set; }
        public List<string> options { get; set; }
        public bool confirm { get; set; }

        private void InitializeButtons(List<string> options)
        {
            // Top-docked controls added later end up higher, so adding from last to first shows
            // the buttons in list order. The form grows 30 per button, for example by 90 for three
            // options.
            for (int i = options.Count - 1; i > -1; i--)
            {
                string option = options[i];
                this.Height += 30;
                Button button = new Button();
                button.Height = 30;
                button.Text = option;
                button.Dock = DockStyle.Top;
                button.Font = new Font("微软雅黑", 10, FontStyle.Bold);
                button.Click += OptionButton_Click;
                this.Controls.Add(button);
            }
        }

        private void OptionButton_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                selectedOption = button.Text;
                confirm = true; 
                this.Close();
            }
         
        }

        private void Options_Load(object sender, EventArgs e)
        {
            this.Text = title;
            InitializeButtons(options);
        }
    }
}
