/*
 * Lets the user give each target field in a caller-supplied mapping list a source field chosen
 * from a list of options. On load, each target whose name also appears among the options gets that
 * same name as its source. If every target matches and quick is set, the dialog confirms and
 * closes at once. Otherwise the list is bound to the grid and required rows are tinted. A
 * double-click then picks a source, and a right-click on the source column offers to clear it. The
 * caller reads confirm and the FromFieldName values written into its own list elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static IxriNex.Field;

namespace IxriNex.VIew
{
    public partial class FieldMatch : Form
    {
        public FieldMatch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Element i backs grid row i, and the handlers index this list with the grid's row index.
        /// </summary>
        public List<SimpleFieldMapping.FieldName> fieldNamesMapping { get; set; }
        public List<string> optionSourceFields { get; set; }
        /// <summary>
        /// Parallel to fieldNamesMapping; true marks a row that must get a source before OK is
        /// accepted.
        /// </summary>
        public List<bool> mustSelects { get; set; }
        /// <summary>
        /// When true and every target name is found among the options, the dialog confirms and
        /// closes during load with no user input.
        /// </summary>
        public bool quick { get; set; }
        public bool confirm { get; set; }

        private void dataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (dataGridView.SelectedCells.Count == 0)
            {
                return;
            }
            // The row comes from the selected cell, and its target name is passed to SelectValue;
            // if SelectValue returns false, the row keeps its current source.
            int rowIndex = dataGridView.SelectedCells[0].RowIndex;
            if (rowIndex < 0)
            {
                return;
            }
            string desField = fieldNamesMapping[rowIndex].ToFieldName;
            string fromField;
            int selectindex;

            if (!IxriNex.Control.SelectValue(optionSourceFields, out fromField, out selectindex, true,"选择值",desField))
            {
                return;
            }
            fieldNamesMapping[rowIndex].FromFieldName = fromField;
            dataGridView.Refresh();
        }

        private void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Selecting the right-clicked cell first makes the clear item, which reads the first
            // selected cell, act on this row.
            if (e.RowIndex > -1 && e.ColumnIndex == 1 && e.Button == MouseButtons.Right)
            {
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected = true;
                this.contextMenuStrip1.Show(MousePosition);
            }
        }

        private void FieldMatch_Load(object sender, EventArgs e)
        {
            int count = fieldNamesMapping.Count;
            bool quickChoosenable = true;
            // Matching is exact and case-sensitive: with targets A and B and options A and C, A is
            // mapped to A, B keeps its current source, and the quick close is ruled out.
            for (int i = 0; i < count; i++)
            {
                string desFieldName = fieldNamesMapping[i].ToFieldName;
                if (!optionSourceFields.Contains(desFieldName))
                {
                    quickChoosenable = false;
                    continue;
                }
                fieldNamesMapping[i].FromFieldName = desFieldName;
            }
            if (quickChoosenable && quick)
            {
                confirm = true;
                Close();
            }

            if (mustSelects==null)
            {
                mustSelects = new List<bool>();
            }
            // Pads the flags to one per row; for example, 3 rows with flags [true] become [true,
            // false, false].
            for (int i = mustSelects.Count; i < count; i++)
            {
                mustSelects.Add(false);
            }

            this.dataGridView.DataSource = fieldNamesMapping;
            this.dataGridView.Columns[0].HeaderText = "目标字段";
            this.dataGridView.Columns[0].Width = 200;
            this.dataGridView.Columns[1].HeaderText = "源字段";
            this.dataGridView.Columns[1].Width = 200;

            int rowcount = dataGridView.Rows.Count;  

            for (int i = 0; i < rowcount; i++)
            {  
                if (mustSelects[i]) 
                {  
                    dataGridView.Rows[i].DefaultCellStyle.BackColor = Color.LightPink;
                }                 
            }

            this.dataGridView.Refresh();
        }

        private void 清除选择字段ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count == 0)
            {
                return;
            }
            int rowIndex = dataGridView.SelectedCells[0].RowIndex;
            // An empty string counts as unselected in the OK check.
            fieldNamesMapping[rowIndex].FromFieldName = "";
            dataGridView.Refresh();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            int count = fieldNamesMapping.Count;
            bool choosenable = true;
            for (int i = 0; i < count; i++)
            {
                // Any required row with a null or empty source blocks closing, and confirm stays
                // false.
                if (mustSelects[i])
                {
                    if (string.IsNullOrEmpty(fieldNamesMapping[i].FromFieldName))
                    {
                        choosenable = false;
                    }
                }
            }
            if (!choosenable)
            {
                MessageBox.Show("未选择所有必选字段！请先选择完成");
                return;
            }
            confirm = true;
            Close();
        }
    }
}
