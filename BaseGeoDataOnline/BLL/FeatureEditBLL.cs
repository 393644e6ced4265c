using ESRI.ArcGIS.Geodatabase;
using System;

namespace BaseGeoDataOnline.BLL
{
    /// <summary>
    /// 图层编辑操作
    /// </summary>
    class FeatureEditBLL
    {
        /// <summary>
        /// 开始编辑
        /// </summary>
        /// <param name="featureClass"></param>
        public static void StartEdit(IFeatureClass featureClass)
        {
            try
            {
                // Editing is started at workspace level with undo/redo enabled. One edit operation
                // is opened right away, and EndEdit must close it before stopping editing.
                var featureWorkspace = (IWorkspaceEdit)((IDataset)featureClass).Workspace;
                featureWorkspace.StartEditing(true);
                featureWorkspace.StartEditOperation();
            }
            catch
            {
                // The underlying error is discarded and replaced with a generic message.
                throw new Exception($"图层开始编辑失败！");
            }
        }
        /// <summary>
        ///  开始编辑
        /// </summary>
        /// <param name="table"></param>
        public static void StartEdit(ITable table)
        {
            try
            {
                var featureWorkspace = (IWorkspaceEdit)((IDataset)table).Workspace;
                featureWorkspace.StartEditing(true);
                featureWorkspace.StartEditOperation();
            }
            catch
            {
                throw new Exception($"图层开始编辑失败！");
            }
        }

        /// <summary>
        /// 结束编辑
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="save"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool EndEdit(IFeatureClass featureClass, bool save, out string msg)
        {
            try
            {
                var featureWorkspace = (IWorkspaceEdit)((IDataset)featureClass).Workspace;
                // The edit operation, if still open, must be stopped before StopEditing.
                // StopEditing(save) either commits or discards all edits made in the session.
                if ((featureWorkspace as IWorkspaceEdit2)?.IsInEditOperation != false) featureWorkspace.StopEditOperation();
                featureWorkspace.StopEditing(save);
                if (save)
                {
                    msg = "保存编辑成功";
                }
                else
                {
                    msg = "停止编辑成功";
                }
                return true;
            }
            catch (Exception e)
            {
                if (save)
                {
                    // When a save fails, the session is stopped without saving so that it does not
                    // stay open; an operation already stopped is not stopped again. That call's own
                    // message is then overwritten by the save-failure text.
                    EndEdit(featureClass, false, out msg);
                    msg = "保存编辑失败：" + e.Message;
                    return false;
                }
                else
                {
                    msg = "停止编辑失败：" + e.Message;
                    return false;
                }

            }
        }
        /// <summary>
        /// 结束编辑
        /// </summary>
        /// <param name="table"></param>
        /// <param name="save"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool EndEdit(ITable table, bool save, out string msg)
        {
            try
            {
                // The table overload mirrors the feature-class version and follows the same order
                // and failure handling.
                var featureWorkspace = (IWorkspaceEdit)((IDataset)table).Workspace;
                if ((featureWorkspace as IWorkspaceEdit2)?.IsInEditOperation != false) featureWorkspace.StopEditOperation();
                featureWorkspace.StopEditing(save);
                if (save)
                {
                    msg = "保存编辑成功";
                }
                else
                {
                    msg = "停止编辑成功";
                }
                return true;
            }
            catch (Exception e)
            {
                if (save)
                {
                    EndEdit(table, false, out msg);
                    msg = "保存编辑失败：" + e.Message;
                    return false;
                }
                else
                {
                    msg = "停止编辑失败：" + e.Message;
                    return false;
                }

            }
        }
    }
}
