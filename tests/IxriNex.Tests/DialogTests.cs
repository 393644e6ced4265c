/*
 * Drives each Control dialog helper end to end. A WhenShown handler is registered first, picking
 * the window by its title or by its form type, and then the Control call opens that dialog. The
 * handler fills in the dialog's controls and accepts, cancels or closes it. The assertions check
 * the accepted values and also what the out parameters hold after a cancel or close. Find,
 * TypeAndAccept and Press reach child controls through All, so they work on any form that has a
 * control of the wanted kind.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxriNex;
using IxriNex.VIew;
using Xunit;
using static Data;
using Control = IxriNex.Control;

public class DialogTests
{
    /// <summary>
    /// Returns the first control of type T under the form. First throws when there is none, which
    /// fails the test instead of typing into the wrong control.
    /// </summary>
    static T Find<T>(System.Windows.Forms.Control form) where T : System.Windows.Forms.Control => All(form).OfType<T>().First();
    static void TypeAndAccept(Form form, string text) { Find<TextBox>(form).Text = text; Accept(form); }
    /// <summary>
    /// Finds the button by its visible caption, so a renamed caption makes First throw.
    /// </summary>
    static void Press(Form form, string text) => All(form).OfType<Button>().First(b => b.Text == text).PerformClick();

    [Fact]
    public void ExistingDataIsPickedInTheCatalogDialog()
    {
        // The handler is registered before SelectTableOrFC opens the dialog that it drives.
        WhenShown(f => f.Text == "选择要素类", f => TypeAndAccept(f, "D:\\data\\a.gdb\\roads"));
        Assert.True(Control.SelectTableOrFC(out string path, "选择要素类", 0, TableAndFeatureClass.DataType.FeatureClass));
        Assert.Equal("D:\\data\\a.gdb\\roads", path);
        // Clicking the form's CancelButton stands in for a user cancel: the call returns false and
        // sets path to the empty string.
        WhenShown(f => f.Text == "选择要素类", f => ((Button)f.CancelButton).PerformClick());
        Assert.False(Control.SelectTableOrFC(out path, "选择要素类"));
        Assert.Equal("", path);
    }

    [Fact]
    public void ASaveLocationGetsTheShapefileExtensionInAFolder()
    {
        using (var t = new TempDir())
        {
            // The default name "roads" passed to the call must already be filled into the text box
            // before the typed full path replaces it.
            WhenShown(f => f.Text == "保存", f => { Assert.Equal("roads", Find<TextBox>(f).Text); TypeAndAccept(f, t["out\\roads"]); });
            Assert.True(Control.SelectTableOrFCSaveLocation(out string path, "保存", 0, "roads"));
            // A location typed inside a plain folder comes back with .shp appended, so out\roads
            // becomes out\roads.shp.
            Assert.Equal(t.Local("out") + "\\roads.shp", path);
            WhenShown(f => f.Text == "保存", f => TypeAndAccept(f, t["out\\lookup"]));
            // With the Table data type the same folder rule appends .dbf instead of .shp.
            Assert.True(Control.SelectTableOrFCSaveLocation(out path, "保存", 0, "", TableAndFeatureClass.DataType.Table));
            Assert.EndsWith("\\lookup.dbf", path);
            WhenShown(f => f.Text == "保存", f => TypeAndAccept(f, t["r.gdb\\roads"]));
            Assert.True(Control.SelectTableOrFCSaveLocation(out path, "保存"));
            // Inside a .gdb folder the name comes back with no extension.
            Assert.Equal(t.Local("r.gdb") + "\\roads", path);
        }
    }

    [Fact]
    public void FilesAndFoldersArePickedInTheStandardDialogs()
    {
        using (var t = new TempDir())
        {
            File.WriteAllText(t.Local("a.txt"), "a");
            void TypeFileName(Form f, string name)
            {
                // The file dialogs also hold drop-down-list combo boxes, so the file-name box is
                // the one whose style allows typing.
                All(f).OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = name;
                Accept(f);
            }
            WhenShown(f => f.Text == "打开", f => TypeFileName(f, t.Local("a.txt")));
            Assert.True(Control.SelectFile(out string path, "打开"));
            Assert.Equal(t.Local("a.txt"), path);
            WhenShown(f => f.Text == "另存为", f => TypeFileName(f, t.Local("b.txt")));
            Assert.True(Control.SelectFileSaveLocation(out path, "另存为"));
            Assert.Equal(t.Local("b.txt"), path);
            // The folder dialog is matched by any non-empty title, and accepting its first tree
            // node is expected to give a path ending in Desktop.
            WhenShown(f => f.Text != "", f =>
            {
                var tree = Find<TreeView>(f);
                tree.SelectedNode = tree.Nodes[0];
                Accept(f);
            });
            Assert.True(Control.SelectDir(out path, "选择文件夹"));
            Assert.EndsWith("Desktop", path);
        }
    }

    [Fact]
    public void OneValueIsPickedFromAFilteredList()
    {
        var values = new List<string> { "apple", "banana", "cherry" };
        WhenShown<Select>(f =>
        {
            Assert.Equal("挑选", f.Text);
            var list = Find<ListBox>(f);
            // The filter "AN" leaves only "banana", so letter case is ignored, and apple and
            // cherry drop out.
            Assert.Equal(new[] { "banana" }, list.Items.Cast<string>());
            list.SelectedIndex = 0;
            Accept(f);
        });
        Assert.True(Control.SelectValue(values, out string value, out int index, true, "挑选", "AN"));
        // The index refers to the full list (1), not to banana's position 0 in the filtered list
        // box.
        Assert.Equal(("banana", 1), (value, index));
        WhenShown<Select>(f => f.Close());
        Assert.False(Control.SelectValue(values, out value, out index));
        // A closed dialog gives false and an index of -1.
        Assert.Equal(-1, index);
        // No handler is registered here, so a one-item list is expected to return its item at
        // index 0 without any input.
        Assert.True(Control.SelectValue(new List<string> { "only" }, out value, out index));
        Assert.Equal(("only", 0), (value, index));
        // An empty list shows a message box instead of the picker, and closing it leaves the
        // result false.
        WhenShown(IsMessageBox, f => f.Close());
        Assert.False(Control.SelectValue(new List<string>(), out value, out index));
    }

    [Fact]
    public void SeveralValuesArePickedAndLockedOnesStayOut()
    {
        WhenShown<MultiSelecter>(f =>
        {
            var list = Find<CheckedListBox>(f);
            // Checking c (index 2) does not put it in the result because c is passed as locked,
            // while b is passed as preselected and counts without being checked here.
            list.SetItemChecked(3, true);
            list.SetItemChecked(2, true);
            Press(f, "确定");
        });
        Assert.True(Control.SelectMultiValue(new List<string> { "a", "b", "c", "d" }, out List<string> chosen, out List<int> indexes, "多选",
            new List<string> { "b" }, new List<string> { "c" }));
        // b comes from the preselection and d from the check, at indexes 1 and 3; c stays out
        // because it is locked.
        Assert.Equal(new[] { "b", "d" }, chosen);
        Assert.Equal(new[] { 1, 3 }, indexes);
        WhenShown<MultiSelecter>(f => f.Close());
        // A null list gives false and leaves indexes null.
        Assert.False(Control.SelectMultiValue(null, out chosen, out indexes));
        Assert.Null(indexes);
    }

    [Fact]
    public void ARangeIsPickedBetweenTwoValues()
    {
        var values = new List<string> { "1", "2", "3", "4" };
        WhenShown<RangeSelecter>(f =>
        {
            var ends = All(f).OfType<ComboBox>().ToList();
            // The range text "2~3" pre-selects 2 and 3 in the two combo boxes.
            Assert.Equal(("2", "3"), ((string)ends[0].SelectedItem, (string)ends[1].SelectedItem));
            ends[1].SelectedItem = "1";
            // An end of 1 is below the start of 2, so accepting shows a message box. The nested
            // handler closes it, and the form stays visible for another choice.
            WhenShown(IsMessageBox, m => m.Close());
            Accept(f);
            Assert.True(f.Visible);
            ends[1].SelectedItem = "4";
            Accept(f);
        });
        Assert.True(Control.SelectRangeValue("2~3", values, out string range));
        // The result joins start and end with ~.
        Assert.Equal("2~4", range);
    }

    [Fact]
    public void FieldsAreMatchedAndRequiredOnesMustBeChosen()
    {
        // A mapping made from an empty path gets its target names, NAME and CODE, set by hand.
        var mapping = Field.CreatFieldMappingByFeatureClass("");
        mapping.FieldNames = new[] { "NAME", "CODE" }.Select(n => new Field.SimpleFieldMapping.FieldName { ToFieldName = n }).ToList();
        WhenShown<FieldMatch>(f =>
        {
            // The list {false, true} marks CODE as required. With CODE left unmatched, pressing OK
            // shows a message box, and the dialog must then be closed to end the call.
            WhenShown(IsMessageBox, m => m.Close());
            Press(f, "确定");
            f.Close();
        });
        Assert.False(Control.MatchFields(ref mapping, new List<string> { "NAME", "TYPE" }, false, new List<bool> { false, true }));
        // NAME is matched to the source field of the same name, while CODE stays null.
        Assert.Equal(new[] { "NAME", null }, mapping.FieldNames.Select(n => n.FromFieldName));
        mapping.FieldNames.RemoveAt(1);
        // With CODE removed and no handler registered, the call is expected to succeed without
        // interaction.
        Assert.True(Control.MatchFields(ref mapping, new List<string> { "TYPE", "NAME" }, true));
    }

    [Fact]
    public void AnOptionANumberAndATextAreAskedFor()
    {
        WhenShown<Options>(f => All(f).OfType<Button>().First(b => b.Text == "乙").PerformClick());
        Assert.True(Control.OptionSelect(new List<string> { "甲", "乙" }, out string option, out int index));
        // The clicked caption and its index in the option list come back together.
        Assert.Equal(("乙", 1), (option, index));
        WhenShown<Options>(f => f.Close());
        Assert.False(Control.OptionSelect(new List<string> { "甲" }, out option, out index));
        // Closing the dialog gives null and -1.
        Assert.Equal((null, -1), (option, index));

        WhenShown<PrintNum>(f =>
        {
            var box = Find<NumericUpDown>(f);
            // The box opens at 10, not at the 50 passed as the starting value.
            Assert.Equal(10m, box.Value);
            box.Value = 7.5m;
            Accept(f);
        });
        Assert.True(Control.PrintNum(50, out decimal number, "数值", 0, 10, 0.5m));
        Assert.Equal(7.5m, number);
        WhenShown<PrintNum>(f => f.Close());
        Assert.False(Control.PrintNum(3, out number));
        // A closed dialog leaves number at the starting value 3.
        Assert.Equal(3m, number);

        WhenShown<PrintText>(f => TypeAndAccept(f, "新文本"));
        Assert.True(Control.PrintText("旧文本", out string text));
        Assert.Equal("新文本", text);
        // Called with a null first argument only to show that it returns without throwing.
        Control.PrintRunText(null, "ignored");
    }
}
