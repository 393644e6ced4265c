/*
 * Wraps the program's modal pickers and input boxes into static methods. Each method opens one
 * dialog, waits for it to close, and returns the result through out or ref parameters plus a bool
 * for success. The geodata pickers build an ArcGIS catalog dialog with a filter for the wanted
 * data kind and read back the full catalog name of the chosen object; the file and folder pickers
 * do the same with Windows Forms dialogs. The value, option, number and text helpers fill public
 * fields of the program's own forms, show them, then read those fields back. No state is kept
 * between calls.
 */
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Forms;
using IxriNex.VIew;


namespace IxriNex
{
    public class Control
    {
        /// <summary>
        /// 敞开窗体
        /// </summary>
        public enum ControlOption
        {
            /// <summary>
            /// Three-way setting with values Yes, No and Ask.
            /// </summary>
            Yes,
            No,
            Ask
        }

        #region 选择数据
        /// <summary>
        /// 选择表或者要素类
        /// </summary>
        /// <param name="selectPath"></param>
        /// <param name="title"></param>
        /// <param name="hwnd"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool SelectTableOrFC(out string selectPath, string title = "请选择数据", int hwnd = 0,
            TableAndFeatureClass.DataType type = TableAndFeatureClass.DataType.TableOrFeatureClass)
        {
            // The filter is added through the dialog's filter collection, so only the one kind
            // chosen by type is offered; any type value not listed falls back to tables and
            // feature classes.
            IGxDialog gxDialog = new GxDialogClass();
            //设置弹出窗体的可选数据类型
            IGxObjectFilterCollection filter = gxDialog as IGxObjectFilterCollection;
            switch (type)
            {
                case TableAndFeatureClass.DataType.TableOrFeatureClass:
                    filter.AddFilter(new GxFilterTablesAndFeatureClassesClass(), false);
                    break;
                case TableAndFeatureClass.DataType.FeatureClass:
                    filter.AddFilter(new GxFilterFeatureClassesClass(), false);
                    break;
                case TableAndFeatureClass.DataType.Table:
                    filter.AddFilter(new GxFilterTablesClass(), false);
                    break;
                default:
                    filter.AddFilter(new GxFilterTablesAndFeatureClassesClass(), false);
                    break;
            }
            // With multi-select off the user can pick at most one object, which matches reading a
            // single FullName below.
            gxDialog.AllowMultiSelect = false;//关闭多选
            gxDialog.Title = title;
            // hwnd is the parent window handle, and the default 0 passes no owner. DoModalOpen
            // blocks until the dialog closes, and gxObjects can come back null when nothing was
            // chosen.
            gxDialog.DoModalOpen(hwnd, out IEnumGxObject gxObjects);
            if (gxObjects != null)
            {
                gxObjects.Reset();
                IGxObject pGObj = gxObjects.Next();
                // The loop body returns on its first pass, so it acts as a single check that only
                // the first object's FullName is used. Every exit path assigns selectPath, as an
                // out parameter requires.
                while (pGObj != null)
                {
                    selectPath = pGObj.FullName;
                    return true;
                }
            }
            // Reached on cancel or an empty selection; callers test the bool, and the path is then
            // empty.
            selectPath = string.Empty;
            return false;
        }

        /// <summary>
        /// 选择栅格数据
        /// </summary>
        /// <param name="selectPath"></param>
        /// <param name="title"></param>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        public static bool SelectRaster(out string selectPath, string title = "请选择数据", int hwnd = 0)
        {
            GxDialogClass gxDialog = new GxDialogClass();
            //设置弹出窗体的可选数据类型
            IGxObjectFilterCollection filter = gxDialog as IGxObjectFilterCollection;
            // Same flow as SelectTableOrFC, but only raster datasets are offered, and there is no
            // type switch.
            filter.AddFilter(new GxFilterRasterDatasetsClass(), false);
            gxDialog.AllowMultiSelect = false;//关闭多选
            gxDialog.Title = title;
            gxDialog.DoModalOpen(hwnd, out IEnumGxObject gxObjects);
            if (gxObjects != null)
            {
                gxObjects.Reset();
                IGxObject pGObj = gxObjects.Next();
                while (pGObj != null)
                {
                    selectPath = pGObj.FullName;
                    return true;
                }
            }
            selectPath = string.Empty;
            return false;
        }

        /// <summary>
        /// 选择工作空间
        /// </summary>
        /// <param name="selectPath"></param>
        /// <param name="title"></param>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        public static bool SelectWorkSpace(out string selectPath, string title = "请选择工作空间", int hwnd = 0)
        {
            GxDialogClass gxDialog = new GxDialogClass();
            //设置弹出窗体的可选数据类型
            IGxObjectFilterCollection filter = gxDialog as IGxObjectFilterCollection;
            // Only workspaces are offered, so the returned FullName is the workspace path itself
            // rather than a dataset inside it.
            filter.AddFilter(new GxFilterWorkspacesClass(), false);
            gxDialog.AllowMultiSelect = false;//关闭多选
            gxDialog.Title = title;
            gxDialog.DoModalOpen(hwnd, out IEnumGxObject gxObjects);
            if (gxObjects != null)
            {
                gxObjects.Reset();
                IGxObject pGObj = gxObjects.Next();
                while (pGObj != null)
                {
                    selectPath = pGObj.FullName;
                    return true;
                }
            }
            selectPath = string.Empty;
            return false;
        }

        /// <summary>
        /// 选择表或者要素类的保存位置
        /// </summary>
        /// <param name="selectPath"></param>
        /// <param name="title"></param>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        public static bool SelectTableOrFCSaveLocation(out string selectPath, string title = "请选择数据保存位置", int hwnd = 0, string defaultSaveName = "", TableAndFeatureClass.DataType type = TableAndFeatureClass.DataType.FeatureClass)
        {
            // Save dialogs take a single ObjectFilter instead of the filter collection used by the
            // open pickers; the type switch picks it the same way, with unknown values falling
            // back to tables and feature classes.
            IGxDialog gxDialog = new GxDialogClass();
            gxDialog.Title = title;
            //设置弹出窗体的可选数据类型
            switch (type)
            {
                case TableAndFeatureClass.DataType.TableOrFeatureClass:
                    gxDialog.ObjectFilter = new GxFilterTablesAndFeatureClassesClass();
                    break;
                case TableAndFeatureClass.DataType.FeatureClass:
                    gxDialog.ObjectFilter = new GxFilterFeatureClassesClass();
                    break;
                case TableAndFeatureClass.DataType.Table:
                    gxDialog.ObjectFilter = new GxFilterTablesClass();
                    break;
                default:
                    gxDialog.ObjectFilter = new GxFilterTablesAndFeatureClassesClass();
                    break;
            }
            // Prefills the name box; the default empty string leaves it blank.
            gxDialog.Name = defaultSaveName;
            if (gxDialog.DoModalSave(hwnd))
            {
                // The chosen location and the typed name are joined with a backslash into a full
                // data path, e.g. location C:\data and name roads give C:\data\roads.
                string path = gxDialog.FinalLocation.FullName + "\\" + gxDialog.Name;
                // Only the workspace kind is used here; it decides whether a file extension must
                // be appended.
                WorkSpace.GetWorkPathByDataPath(path, out _, out _, out WorkSpace.WorkSpaceType workspaceType);
                switch (workspaceType)
                {
                    // In a file workspace a table is written as a .dbf file and a feature class as
                    // a .shp file, so the extension is added when the name lacks it: C:\data\roads
                    // becomes C:\data\roads.shp for a feature class. The EndsWith check is
                    // case-sensitive. Other data kinds, and all other workspace types such as a
                    // geodatabase, keep the joined path unchanged.
                    case WorkSpace.WorkSpaceType.File:
                        switch (type)
                        {
                            case TableAndFeatureClass.DataType.Table:
                                if (!gxDialog.Name.EndsWith(".dbf"))
                                {
                                    selectPath = path + ".dbf";
                                }
                                else
                                {
                                    selectPath = path;
                                }
                                break;
                            case TableAndFeatureClass.DataType.FeatureClass:
                                if (!gxDialog.Name.EndsWith(".shp"))
                                {
                                    selectPath = path + ".shp";
                                }
                                else
                                {
                                    selectPath = path;
                                }
                                break;
                            default:
                                selectPath = path;
                                break;
                        }
                        break;
                    default:
                        selectPath = path;
                        break;
                }
                return true;
            }
            selectPath = string.Empty;
            return false;
        }

        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="title"></param>
        /// <param name="Filter"></param>
        /// <returns></returns>
        public static bool SelectFile(out string path, string title = "请选择文件数据位置", string Filter = "(*.*)|*.*", bool multiSelect = false)
        {
            // path is set first so that a cancelled dialog returns an empty string.
            path = "";
            OpenFileDialog openFiledialog = new OpenFileDialog();
            openFiledialog.Filter = Filter;
            openFiledialog.Title = title;
            openFiledialog.Multiselect = multiSelect;
            if (openFiledialog.ShowDialog() == DialogResult.OK)
            {
                if (!multiSelect)
                {
                    path = openFiledialog.FileName;
                }
                else
                {
                    // With multi-select the chosen files are joined by semicolons, e.g.
                    // "C:\x\a.txt;C:\x\b.txt", so the caller must split on ';' to get them back.
                    path = string.Join(";", openFiledialog.FileNames);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 选择保存文件的位置
        /// </summary>
        /// <param name="path"></param>
        /// <param name="title"></param>
        /// <param name="Filter"></param>
        /// <returns></returns>
        public static bool SelectFileSaveLocation(out string path, string title = "请选择文件数据保存位置", string Filter = "(*.*)|*.*")
        {
            SaveFileDialog openFiledialog = new SaveFileDialog();
            // Choosing an existing file brings no overwrite prompt; what happens to that file is
            // left to the caller.
            openFiledialog.OverwritePrompt = false;
            openFiledialog.Title = title;
            openFiledialog.Filter = Filter;
            path = "";
            if (openFiledialog.ShowDialog() == DialogResult.OK)
            {
                path = openFiledialog.FileName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 选择文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static bool SelectDir(out string path, string title = "请选择文件夹位置")
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = title;
            path = "";
            // SelectedPath is read only after OK; otherwise path stays empty and false is
            // returned.
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                path = folderBrowserDialog.SelectedPath;
                return true;
            }
            return false;
        }

        #endregion

        #region 值选择

        /// <summary>
        /// 用于让用户选择值
        /// </summary>
        /// <param name="values"></param>
        /// <param name="value"></param>
        /// <param name="Index"></param>
        /// <param name="quick">是否快速选择</param>
        /// <param name="title"></param>
        /// <param name="searchtext"></param>
        /// <returns></returns>
        public static bool SelectValue(List<string> values, out string value, out int Index, bool quick = true, string title = "选择值", string searchtext = "")
        {
            // An empty list is reported to the user in a message box and returns false with Index
            // -1, without opening the picker.
            if (values.Count == 0)
            {
                value = "";
                Index = -1;
                MessageBox.Show("当前选择列表中不包含任何值。");
                return false;
            }
            // With quick on, a single candidate is taken at once without showing a dialog, with
            // index 0.
            if (quick && values.Count == 1)
            {
                value = values[0];
                Index = 0;
                return true;
            }
            // The dialog's list, searchtext and title fields are filled before it is shown, and
            // its select and Index fields hold the choice afterwards.
            Select select = new Select() { list = values, searchtext = searchtext, title = title };
            select.ShowDialog();
            value = select.select;
            Index = select.Index;
            // Success means a non-empty chosen value rather than a confirm flag, so picking an
            // empty string from the list reports false.
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// 多值选择器
        /// </summary>
        /// <param name="allValues"></param>
        /// <param name="select"></param>
        /// <param name="title"></param>
        /// <param name="chooseValues"></param>
        /// <param name="notChooseValues"></param>
        /// <returns></returns>
        public static bool SelectMultiValue(List<string> allValues, out List<string> select, out List<int> selectIndex, string title = "选择值", List<string> chooseValues = null, List<string> notChooseValues = null)
        {
            // Null arguments are replaced by empty lists so the dialog always receives list
            // instances.
            if (allValues == null)
            {
                allValues = new List<string>();
            }
            if (chooseValues == null)
            {
                chooseValues = new List<string>();
            }
            if (notChooseValues == null)
            {
                notChooseValues = new List<string>();
            }
            MultiSelecter multiSelecter = new MultiSelecter() { UniqueValue = allValues, choosevalue = chooseValues, notchoosevalue = notChooseValues, title = title };
            multiSelecter.ShowDialog();
            // selectIndex and select are read back whether or not the user confirmed; only the
            // returned confirm flag tells a real choice from a cancel.
            selectIndex = multiSelecter.selectIndex;
            select = multiSelecter.choosevalue;
            return multiSelecter.confirm;
        }

        /// <summary>
        /// 范围选择器
        /// </summary>
        /// <param name="setText"></param>
        /// <param name="sortUniqueValues">升序列表</param>
        /// <param name="newSetText"></param>
        /// <returns></returns>
        public static bool SelectRangeValue(string setText, List<string> sortUniqueValues, out string newSetText)
        {
            // sortUniqueValues is expected in ascending order, per its parameter comment. setText
            // carries the current range into the dialog, and the edited range comes back in the
            // same field.
            RangeSelecter multiSelecter = new RangeSelecter() { setText = setText, sortUniqueValues = sortUniqueValues };
            multiSelecter.ShowDialog();
            // Assigned even on cancel, so callers should use newSetText only when the result is
            // true.
            newSetText = multiSelecter.setText;
            return multiSelecter.confirm;
        }

        /// <summary>
        /// 字段匹配
        /// </summary>
        /// <param name="fieldNamesMappings"></param>
        /// <param name="optionSourceFields"></param>
        /// <param name="quick">快速匹配</param>
        /// <param name="mustSelects">必须选择</param>
        /// <returns></returns>
        public static bool MatchFields(ref Field.SimpleFieldMappings fieldNamesMappings, List<string> optionSourceFields, bool quick = false, List<bool> mustSelects = null)
        {
            // Only the mapping's FieldNames pass through the dialog, and they are written back
            // whether or not the user confirmed. quick and mustSelects are handed to the dialog
            // unchanged.
            FieldMatch fieldMatch = new FieldMatch() { fieldNamesMapping = fieldNamesMappings.FieldNames, optionSourceFields = optionSourceFields, mustSelects = mustSelects, quick = quick };
            fieldMatch.ShowDialog();
            fieldNamesMappings.FieldNames = fieldMatch.fieldNamesMapping;
            return fieldMatch.confirm;
        }


        #endregion

        #region 选择和打印


        /// <summary>
        /// 选择器
        /// </summary>
        /// <param name="options"></param>
        /// <param name="select"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static bool OptionSelect(List<string> options, out string select, out int selectIndex, string title = "请选择")
        {
            Options option = new Options() { options = options, title = title };
            option.ShowDialog();
            select = option.selectedOption;
            // The index is looked up in the caller's list, so it is -1 when the chosen text is not
            // in it. When an option text appears twice, it is the first position.
            selectIndex = options.IndexOf(select);
            return option.confirm;
        }

        /// <summary>
        /// 数值窗体
        /// </summary>
        /// <param name="num"></param>
        /// <param name="outNum"></param>
        /// <param name="title"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="increment"></param>
        /// <returns></returns>
        public static bool PrintNum(decimal num, out decimal outNum, string title = "请输入数值", decimal min = 0, decimal max = 100, decimal increment = 1)
        {
            // num seeds the input, and min, max and increment set its range and step; the defaults
            // allow 0 to 100 in steps of 1.
            PrintNum printNum = new PrintNum() { title = title, num = num, max = max, min = min, increment = increment };
            printNum.ShowDialog();
            outNum = printNum.num;
            return printNum.confirm;
        }

        public static bool PrintText(string text, out string outText, string title = "请输入文本")
        {
            // confirm starts false, so the result stays false unless the dialog sets it.
            PrintText printNum = new PrintText() { title = title, text = text, confirm = false };
            printNum.ShowDialog();
            outText = printNum.text;
            return printNum.confirm;
        }
        /// <summary>
        /// Shows a progress message in a text box; a null box makes the call a no-op, so callers
        /// may pass none.
        /// </summary>
        public static void PrintRunText(TextBox runText, string msg)
        {
            if (runText == null)
            {
                return;
            }
            runText.Text = msg;
            // Refresh repaints the box at once, so the message shows even while the calling thread
            // is busy with long work and not processing window messages.
            runText.Refresh();
        }


        #endregion
    }
}
