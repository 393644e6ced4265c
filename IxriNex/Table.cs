/*
 * Looks up, checks, names and creates geodatabase tables by path. Lookups use
 * WorkSpace.GetWorkPathByDataPath to split a path into a workspace path and a name, confirm that
 * the workspace exists, then scan its datasets for a table or feature class whose name equals the
 * file name without extension. Creation opens the workspace through WorkSpace.CreateWorkspace and
 * refuses paths inside a dataset. It then deletes whatever already sits at the target path with
 * DataSet.DeleteGeoData and creates the table with either no fields or the fields of a template
 * table. The workspace is released before the new table is handed back.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using System;
using System.Linq;
using System.Windows.Forms;

namespace IxriNex
{
    public class Table
    {
        /// <summary>
        /// Resolves one path to an ITable and reports the parsed workspace type through type; on
        /// any exception the type becomes UnKnow and the result is null.
        /// </summary>
        public static ITable GetTableByPath(string tablePath, out WorkSpace.WorkSpaceType type)
        {
            try
            {
                string workspaceNamePath = WorkSpace.GetWorkPathByDataPath(tablePath, out string datasetName, out string tableName, out type);
                if (!WorkSpace.CheckIsExistWorkSpace(workspaceNamePath))
                {
                    return null;
                }
                foreach (IDataset pDataset in DataSet.DatasetsLoop(workspaceNamePath))
                {
                    // Feature classes are accepted as well as plain tables, since a feature class
                    // can also be used as an ITable; raster and other dataset types are skipped.
                    if (pDataset.Type == esriDatasetType.esriDTTable || pDataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        // The match is exact and case-sensitive on the name with its extension
                        // removed, so parcels.dbf finds a dataset named parcels.
                        if (pDataset.Name == System.IO.Path.GetFileNameWithoutExtension(tableName))
                        {
                            // Returning inside the foreach disposes the dataset enumerator; the
                            // returned table is the caller's to release, as CopyRows and
                            // CheckIsExistTable do.
                            return pDataset as ITable;
                        }
                    }
                    // Datasets that do not match are released as soon as they are passed over.
                    if (pDataset != null && System.Runtime.InteropServices.Marshal.IsComObject(pDataset)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pDataset);
                }
                return null;
            }
            catch
            {
                type = WorkSpace.WorkSpaceType.UnKnow;
                return null;
            }
        }
        /// <summary>
        /// Same lookup as the overload above, but without reporting the workspace type; an
        /// exception gives null.
        /// </summary>
        public static ITable GetTableByPath(string tablePath)
        {
            try
            {
                string workspaceNamePath = WorkSpace.GetWorkPathByDataPath(tablePath, out string datasetName, out string tableName, out WorkSpace.WorkSpaceType _);
                if (!WorkSpace.CheckIsExistWorkSpace(workspaceNamePath))
                {
                    return null;
                }
                foreach (IDataset pDataset in DataSet.DatasetsLoop(workspaceNamePath))
                {
                    if (pDataset.Type == esriDatasetType.esriDTTable || pDataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        if (pDataset.Name == System.IO.Path.GetFileNameWithoutExtension(tableName))
                        {
                            return pDataset as ITable;
                        }
                    }
                    if (pDataset != null && System.Runtime.InteropServices.Marshal.IsComObject(pDataset)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pDataset);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 判断是否存在表
        /// </summary>
        /// <param name="datapath"></param>
        /// <returns></returns>
        public static bool CheckIsExistTable(string datapath)
        {
            // Every ';'-separated path must resolve to a table; a string holding only separators
            // yields no paths and returns true.
            if (string.IsNullOrEmpty(datapath)) return false;
            foreach (string path in datapath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList())
            {
                ITable pTable = GetTableByPath(path);
                // isExist is taken before the release so that releasing the reference cannot
                // change the answer.
                bool isExist = pTable != null;
                // A missing table is null and is not released, so it reaches the isExist check.
                try
                {
                    // A failure while releasing is swallowed so it cannot change the existence
                    // result.
                    if (pTable != null && System.Runtime.InteropServices.Marshal.IsComObject(pTable)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pTable);
                }
                catch
                {
                }
                if (!isExist)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 返回表名
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string GetTableName(ITable table)
        {
            // A null table gives an empty string; otherwise the name comes from the IDataset view
            // of the same object.
            if (table != null)
            {
                return (table as IDataset).Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// 创建表--生成空表
        /// </summary>
        /// <param name="tablePath"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static ITable CreatEmptyTable(string tablePath, out string msg)
        {
            // workspace is declared outside the try so the catch can release it if creation throws
            // part way through.
            IFeatureWorkspace workspace = null;
            try
            {
                string workspaceNamePath = WorkSpace.GetWorkPathByDataPath(tablePath, out string datasetName, out string tableName, out WorkSpace.WorkSpaceType _);
                // On failure, CreateWorkspace's own message is what the caller receives in msg.
                if (!WorkSpace.CreateWorkspace(workspaceNamePath, out msg, out workspace))
                {
                    return null;
                }
                // The dataset-path check comes before the existing data is deleted, so an invalid
                // dataset path leaves the old data in place.
                if (!string.IsNullOrEmpty(datasetName))
                {
                    msg = "创建表失败：无法在数据集中创建表。请指定非数据集的路径";
                    if (workspace != null && System.Runtime.InteropServices.Marshal.IsComObject(workspace)) System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                    return null;
                }
                // DeleteGeoData removes anything already stored under tablePath before the new
                // table is made under that name; its message is passed back if it fails.
                if (!DataSet.DeleteGeoData(tablePath, out msg))
                {
                    if (workspace != null && System.Runtime.InteropServices.Marshal.IsComObject(workspace)) System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                    return null;
                }
                // The table is created with an empty FieldsClass, no class or extension
                // identifiers and an empty configuration keyword.
                ITable pTable = workspace.CreateTable(tableName, new FieldsClass(), null, null, "");
                // The workspace is released before the null check, so the success and failure
                // results below both give it up exactly once.
                if (workspace != null && System.Runtime.InteropServices.Marshal.IsComObject(workspace)) System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                if (pTable != null)
                {
                    msg = "创建表成功";
                }
                else
                {
                    msg = "创建表失败：生成的表为空";
                }
                return pTable;
            }
            catch (Exception ex)
            {
                msg = "创建表失败：" + ex.Message + "\r\n" + ex.StackTrace;
                if (workspace != null && System.Runtime.InteropServices.Marshal.IsComObject(workspace)) System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                return null;
            }
        }

        /// <summary>
        /// 创建表--生成模板表字段的空表
        /// </summary>
        /// <param name="fromTablePaths"></param>
        /// <param name="toTablePath"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static ITable CreatEmptyTable(string fromTablePaths, string toTablePath, out string msg)
        {
            try
            {
                // Only the first ';'-separated path serves as the template, and any further paths
                // are ignored. If the string holds only separators, firstPath is null and the
                // template check below fails.
                string firstPath = fromTablePaths.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().FirstOrDefault();
                if (!CheckIsExistTable(firstPath))
                {
                    msg = "创建表失败：未找到模板表";
                    return null;
                }
                ITable fromTable = GetTableByPath(firstPath);
                // The template's Fields object is passed straight to the private overload, and the
                // template table is released only after the target has been created.
                ITable toTable = CreatEmptyTable(toTablePath, fromTable.Fields, out msg);
                if (fromTable != null && System.Runtime.InteropServices.Marshal.IsComObject(fromTable)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fromTable);
                return toTable;
            }
            catch (Exception ex)
            {
                // A null fromTablePaths throws inside Split and is reported here with the stack
                // trace.
                msg = "创建表失败：" + ex.Message + "\r\n" + ex.StackTrace;
                return null;
            }

        }

        /// <summary>
        /// 创建表--生成空表
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="tablePath"></param>
        /// <returns></returns>
        private static ITable CreatEmptyTable(string tablePath, IFields fields, out string msg)
        {
            // Follows the same steps as the public single-path overload, differing only in the
            // fields handed to CreateTable.
            IFeatureWorkspace workspace = null;
            try
            {
                string workspaceNamePath = WorkSpace.GetWorkPathByDataPath(tablePath, out string datasetName, out string tableName, out WorkSpace.WorkSpaceType _);
                if (!WorkSpace.CreateWorkspace(workspaceNamePath, out msg, out workspace))
                {
                    return null;
                }
                if (!string.IsNullOrEmpty(datasetName))
                {
                    msg = "创建表失败：无法在数据集中创建表。请指定非数据集的路径";
                    if (workspace != null && System.Runtime.InteropServices.Marshal.IsComObject(workspace)) System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                    return null;
                }
                if (!DataSet.DeleteGeoData(tablePath, out msg))
                {
                    if (workspace != null && System.Runtime.InteropServices.Marshal.IsComObject(workspace)) System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                    return null;
                }
                // fields comes from the template table, so the new table is created with the
                // template's columns.
                ITable pTable = workspace.CreateTable(tableName, fields, null, null, "");
                if (workspace != null && System.Runtime.InteropServices.Marshal.IsComObject(workspace)) System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                if (pTable != null)
                {
                    msg = "创建表成功";
                }
                else
                {
                    msg = "创建表失败：生成的表为空";
                }
                return pTable;
            }
            catch (Exception ex)
            {
                msg = "创建表失败：" + ex.Message + "\r\n" + ex.StackTrace;
                if (workspace != null && System.Runtime.InteropServices.Marshal.IsComObject(workspace)) System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                return null;
            }
        }
    }
}
