/*
 * Wraps ArcGIS catalog dialogs and the application's own dialogs as static helpers that return
 * whether the user confirmed, handing results back through out parameters. There are open and save
 * pickers for feature classes and tables, a list chooser, a text prompt and a direct status-text
 * setter. CreatRecordFc chains them: a geometry choice goes through OptionSelect and SelectValue,
 * ChooseFCSaveLocation supplies the path, and GeoWorkBLL builds the feature class with one string
 * field. It then records the path and field name in the shared Params statics. SyncTextBox is a
 * TextBox that raises a Scroll event after it handles a vertical-scroll message.
 */
using BaseGeoDataOnline.BLL;
using BaseGeoDataOnline.Helper;
using BaseGeoDataOnline.PUBLIC;
using BaseGeoDataOnline.Properties;
using BaseGeoDataOnline.View;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex.VIew;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BaseGeoDataOnline.Helper
{
    public class ControlHelper
    {
        /// <summary>
        /// Scroll is raised only for WM_VSCROLL; every other message goes through base handling
        /// unchanged and raises nothing.
        /// </summary>
        public class SyncTextBox : TextBox
        {
            /// <summary>
            /// 0x115 is WM_VSCROLL.
            /// </summary>
            private const int WM_VSCROLL = 0x115; // 垂直滚动消息标识
            public event EventHandler Scroll; // 声明滚动事件
            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                // Base processing runs first, so handlers see the new scroll position.
                base.WndProc(ref m);
                // 捕获垂直滚动消息
                if (m.Msg == WM_VSCROLL)
                {
                    OnScroll(EventArgs.Empty); // 触发滚动事件
                }
            }
            /// <summary>
            /// Virtual so a subclass can add behaviour; the null-conditional call means nothing
            /// happens when no handler is attached.
            /// </summary>
            protected virtual void OnScroll(EventArgs e)
            {
                Scroll?.Invoke(this, e); // 调用滚动事件
            }
        }

        /// <summary>
        /// 选择要素类
        /// </summary>
        /// <param name="path">要素类路径(out)</param>
        /// <returns>是否选中</returns>
        public static bool SelectTableOrFC(int hwnd, string title, out string path, string type = "要素类或表")
        {
            GxDialogClass pGXDialog = new GxDialogClass();

            // The same dialog object is used as a filter collection, so the filters added here
            // apply to the DoModalOpen call below.
            IGxObjectFilterCollection pGXFilterCollection = pGXDialog as IGxObjectFilterCollection;
            // An unrecognised type adds no filter.
            if (type == "要素类或表") pGXFilterCollection.AddFilter(new GxFilterTablesAndFeatureClassesClass(), false);
            if (type == "要素类") pGXFilterCollection.AddFilter(new GxFilterFeatureClassesClass(), false);
            if (type == "表") pGXFilterCollection.AddFilter(new GxFilterTablesClass(), false);
            pGXDialog.AllowMultiSelect = false;
            pGXDialog.Title = title;
            IEnumGxObject pEnumGxObjet;

            // A null enumeration is treated below as no selection, the same as an empty one.
            pGXDialog.DoModalOpen(hwnd, out pEnumGxObjet);

            if (pEnumGxObjet != null)
            {
                pEnumGxObjet.Reset();
                IGxObject pData = pEnumGxObjet.Next();
                // The loop returns on its first pass, so it acts as an if: only the first chosen
                // object's FullName is used, which matches AllowMultiSelect being off.
                while (pData != null)
                {
                    path = pData.FullName;
                    pData = pEnumGxObjet.Next();
                    return true;
                }
            }
            // On no selection, path is an empty string, whereas ChooseFCSaveLocation leaves null
            // in that case.
            path = "";
            return false;
        }

        /// <summary>
        /// 快速新建保存记录的要素类
        /// </summary>
        public static bool CreatRecordFc(esriGeometryType geoType = esriGeometryType.esriGeometryNull)
        {
            // esriGeometryNull, the default, means the caller did not choose a type, so the user
            // is asked for one.
            if (geoType == esriGeometryType.esriGeometryNull)
            {
                var options = new List<string> {
                "点要素类","线要素类","面要素类"
                };
                // With three options, SelectValue always shows the choice dialog; cancelling it
                // ends the method with false before any save dialog appears.
                if (OptionSelect("模板要素类类型", options, out string option))
                {
                    switch (option)
                    {
                        case "点要素类": geoType = esriGeometryType.esriGeometryPoint; break;
                        case "线要素类": geoType = esriGeometryType.esriGeometryPolyline; break;
                        case "面要素类": geoType = esriGeometryType.esriGeometryPolygon; break;
                        default: return false;
                    }
                }
                else return false;
            }

            // Window handle 0 and an empty default name are passed; a cancel or an error in the
            // save dialog returns false with nothing created.
            if (!ChooseFCSaveLocation(0, "要素类", "记录要素类保存位置", "", out string path))
                return false;
            var spatialReference = GeoWorkBLL.CreatSpatialReference(4490);
            // A null result signals failure, and msg then holds the text shown to the user.
            var pFeatureClass = GeoWorkBLL.CreatFeatureClass(path, spatialReference, geoType, out string msg);
            if (pFeatureClass is null)
            {
                MessageBox.Show(msg);
                return false;
            }
            // Builds a nullable string field of length 255 named "名称", the same name stored in
            // Params.fieldName below.
            var param = GeoWorkBLL.BuildFieldParam("名称", esriFieldType.esriFieldTypeString, 255, nullable: true, aliasName: "");
            // AddField reports failure as -1; the COM reference is released before returning so it
            // is not held after the error.
            if (GeoWorkBLL.AddField(GeoWorkBLL.CreateField(param), pFeatureClass, out msg) == -1)
            {
                MessageBox.Show(msg);
                if (pFeatureClass != null && Marshal.IsComObject(pFeatureClass)) Marshal.ReleaseComObject(pFeatureClass);
                return false;
            }
            // Only the COM reference is released here; the feature class remains at path, which is
            // all the method keeps.
            if (pFeatureClass != null && Marshal.IsComObject(pFeatureClass)) Marshal.ReleaseComObject(pFeatureClass);

            // Params is updated only after creation and the field addition both succeed, so a
            // failed run leaves the earlier values in place.
            Params.featurePath = path;
            Params.fieldName = "名称";
            MessageBox.Show("已创建记录要素类！");
            return true;
        }

        /// <summary>
        /// 选择某个值
        /// </summary>
        /// <returns>是否选择了要素</returns>
        public static bool SelectValue(string title, string searchtext, List<string> values, out string value, out int Index)
        {
            // An empty list shows a message and returns Index -1 with an empty value, without
            // opening any dialog.
            if (values.Count == 0)
            {
                value = "";
                Index = -1;
                MessageBox.Show("选择列表中不包含任何值。");
                return false;
            }
            else if (values.Count == 1)
            {
                // A single value is picked automatically and counts as confirmed, so the user sees
                // no dialog.
                value = values[0];
                Index = 0;
                return true;
            }
            else
            {
                var dialog = new BaseGeoDataOnline.UI.ChoiceDialog(title, searchtext, values);
                // value and Index are read even when the dialog is cancelled, so they hold
                // whatever the dialog had selected; callers should check the returned bool.
                var ok = dialog.ShowDialog() == true;
                value = dialog.SelectedValue;
                Index = dialog.SelectedIndex;
                return ok;
            }
        }

        public static bool OptionSelect(string title, List<string> options, out string select)
        {
            // Fixes the search label to "类型" and discards the index, keeping only the chosen text.
            return SelectValue(title, "类型", options, out select, out _);
        }

        /// <summary>
        /// 保存路径选择器
        /// </summary>
        /// <param name="hwnd">窗口句柄</param>
        /// <param name="type">要素类、表，其余为要素类或表</param>
        /// <param name="title">标题</param>
        /// <param name="path">路径</param>
        /// <returns>是否选中</returns>
        public static bool ChooseFCSaveLocation(int hwnd, string type, string title, string defaultSaveName, out string path)
        {
            // Set first so path stays null on cancel and on any exception.
            path = null;
            try
            {
                IGxDialog pXstudiosaveDialog = new GxDialogClass();
                pXstudiosaveDialog.Title = title;
                IGxObjectFilter pFilter;
                if (type == "要素类")
                {
                    pFilter = new GxFilterFeatureClassesClass();

                }
                else if (type == "表")
                {
                    pFilter = new GxFilterTablesClass();
                }
                else
                {
                    pFilter = new GxFilterTablesAndFeatureClassesClass();
                }
                pXstudiosaveDialog.ObjectFilter = pFilter;
                pXstudiosaveDialog.Name = defaultSaveName;
                if (pXstudiosaveDialog.DoModalSave(hwnd))
                {
                    // FinalLocation is the container chosen in the dialog, and Name is the text
                    // the user typed.
                    string location = pXstudiosaveDialog.FinalLocation.FullName;
                    string extension = System.IO.Path.GetExtension(location);
                    // Compared in lower case, so "X.GDB" also counts as a geodatabase.
                    if (extension.ToLower() == ".gdb" || extension.ToLower() == ".mdb")
                    {
                        path = location + "\\" + pXstudiosaveDialog.Name;
                    }
                    else
                    {
                        // In a plain folder an extension is added when missing, e.g. "D:\data" and
                        // "roads" give "D:\data\roads.shp", while "roads.shp" is joined as is.
                        if (type == "要素类")
                        {
                            if (!pXstudiosaveDialog.Name.EndsWith(".shp"))
                            {
                                path = location + "\\" + pXstudiosaveDialog.Name + ".shp";
                            }
                            else
                            {
                                path = location + "\\" + pXstudiosaveDialog.Name;
                            }
                        }
                        else if (type == "表")
                        {
                            // Same rule for tables: "D:\data" and "log" give "D:\data\log.dbf".
                            if (!pXstudiosaveDialog.Name.EndsWith(".dbf"))
                            {
                                path = location + "\\" + pXstudiosaveDialog.Name + ".dbf";
                            }
                            else
                            {
                                path = location + "\\" + pXstudiosaveDialog.Name;
                            }

                        }
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any error from the dialog or the path building is shown to the user and reported
                // as no selection, with path still null.
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// outText is whatever the dialog leaves in text, even when the user did not confirm; the
        /// return value tells whether they did.
        /// </summary>
        public static bool PrintText(string title, string text, out string outText, bool singleLine = true)
        {
            // confirm starts false, so closing the dialog without confirming returns false.
            PrintText printText = new PrintText
            {
                title = title,
                text = text,
                confirm = false,
                singleLine = singleLine
            };
            printText.ShowDialog();
            outText = printText.text;
            return printText.confirm;
        }

        /// <summary>
        /// Replaces the whole text rather than appending, so only the latest message stays visible.
        /// </summary>
        public static void PrintRunText(TextBox runText, string msg)
        {
            runText.Text = msg;
            // Refresh repaints at once, so the message shows even while the UI thread stays busy.
            runText.Refresh();
        }
    }
}
