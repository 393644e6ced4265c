/*
 * Checks, counts and lists tables and feature classes addressed by ';'-separated paths.
 * CheckIsExistData and RecordCount split the input and open each path in turn through
 * FeatureClass.GetFeatureClassByPath or Table.GetTableByPath, use it, then release the COM object
 * before moving to the next path. In both, one path that cannot be opened fails the whole call,
 * with false or -1. GetWorkSpaceData walks the datasets of one workspace through
 * DataSet.DatasetsLoop and maps each dataset name to a full path, choosing which dataset kinds to
 * include by the DataType value.
 */
using ESRI.ArcGIS.Geodatabase;
using System.Collections.Generic;
using System.Linq;

namespace IxriNex
{
    /// <summary>
    /// Helpers that treat a path as either a feature class or a table.
    /// </summary>
    public class TableAndFeatureClass
    {
        /// <summary>
        /// 判断是否存在要素类或表
        /// </summary>
        /// <param name="dataPath"></param>
        /// <returns></returns>
        public static bool CheckIsExistData(string dataPath)
        {
            // A null or empty input gives false, but an input made only of ';' separators splits
            // into no paths, skips the loop and returns true.
            if (string.IsNullOrEmpty(dataPath)) return false;
            foreach (string path in dataPath.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries).ToList())
            {
                // A feature class is tried first, then a plain table. Each path must resolve to
                // one of the two.
                var featureClass = FeatureClass.GetFeatureClassByPath(path);
                // The feature class is opened only to prove the path exists, so it is released at
                // once and not returned.
                if (featureClass != null)
                {
                    if (featureClass != null && System.Runtime.InteropServices.Marshal.IsComObject(featureClass)) System.Runtime.InteropServices.Marshal.ReleaseComObject(featureClass);
                }
                else
                {
                    // The table lookup runs only when no feature class was found. A null here
                    // returns false at once, so any later paths are never examined.
                    var table = Table.GetTableByPath(path);
                    if (table == null)
                    {
                        return false;
                    }
                    if (table != null && System.Runtime.InteropServices.Marshal.IsComObject(table)) System.Runtime.InteropServices.Marshal.ReleaseComObject(table);
                }
            }
            return true;
        }

        /// <summary>
        /// 返回记录数
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns></returns>
        public static int RecordCount(string dataPath, string whereClause = "")
        {
            // -1 marks a failure and can be told apart from a real count of 0.
            if (string.IsNullOrEmpty(dataPath)) return -1;
            IQueryFilter pQueryFilter = null;
            try
            {
                // One filter is shared by every path. The where clause must therefore be valid for
                // each table.
                pQueryFilter = new QueryFilterClass
                {
                    WhereClause = whereClause
                };
                List<string> dataPaths = dataPath.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
                int count = 0;
                // Counts are summed over all paths. For example, "a.dbf;b.dbf" with 3 and 5
                // matching rows gives 8.
                foreach (string path in dataPaths)
                {
                    ITable pTable = null;
                    try
                    {
                        pTable = Table.GetTableByPath(path);
                        if (pTable == null)
                        {
                            // One path that cannot be opened discards the counts already summed
                            // and returns -1. The inner finally still runs on this return.
                            return -1;
                        }
                        count += pTable.RowCount(pQueryFilter);
                    }
                    finally
                    {
                        if (pTable != null && System.Runtime.InteropServices.Marshal.IsComObject(pTable))
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(pTable);
                        }
                    }
                }
                return count;
            }
            catch
            {
                // The inner try has no catch, so an error from any path, such as a where clause
                // naming an unknown field, reaches this point and gives -1.
                return -1;
            }
            finally
            {
                if (pQueryFilter != null && System.Runtime.InteropServices.Marshal.IsComObject(pQueryFilter))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pQueryFilter);
                }
            }
        }

        /// <summary>
        /// 获取file工作空间里的shp要素类或dbf表
        /// type=2要素类，type=1表，type=0要素类及表都返回
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetWorkSpaceData(string workSpacePath, DataType type)
        {
            // A missing workspace returns null, while an existing workspace with no matching
            // datasets returns an empty dictionary.
            if (!WorkSpace.CheckIsExistWorkSpace(workSpacePath))
            {
                return null;
            }
            // Only a File workspace gets ".shp" or ".dbf" added to its paths. Other workspace
            // types use the bare dataset name.
            WorkSpace.WorkSpaceType workspacetype = WorkSpace.GetWorkspaceType(workSpacePath);
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (IDataset pDataset in DataSet.DatasetsLoop(workSpacePath))
            {
                try
                {
                    var datasetName = pDataset.Name;
                    // For example, workspace "work" and dataset "roads" give "work\roads", then
                    // "work\roads.shp" for a feature class in a File workspace.
                    var path = workSpacePath + @"\" + datasetName;
                    if (type == DataType.FeatureClass && pDataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        path += (workspacetype == WorkSpace.WorkSpaceType.File ? ".shp" : "");
                        // Dictionary.Add throws on a duplicate name, for example a table and a
                        // feature class with the same name in TableOrFeatureClass mode.
                        result.Add(datasetName, path);
                    }
                    if (type == DataType.Table && pDataset.Type == esriDatasetType.esriDTTable)
                    {
                        path += (workspacetype == WorkSpace.WorkSpaceType.File ? ".dbf" : "");
                        result.Add(datasetName, path);
                    }
                    // In this mode both branches are tested, and dataset types other than feature
                    // class and table are skipped.
                    if (type == DataType.TableOrFeatureClass)
                    {
                        if (pDataset.Type == esriDatasetType.esriDTFeatureClass)
                        {
                            path += (workspacetype == WorkSpace.WorkSpaceType.File ? ".shp" : "");
                            result.Add(datasetName, path);
                        }
                        if (pDataset.Type == esriDatasetType.esriDTTable)
                        {
                            path += (workspacetype == WorkSpace.WorkSpaceType.File ? ".dbf" : "");
                            result.Add(datasetName, path);
                        }
                    }
                }
                finally
                {
                    // Every dataset is released even when Add throws, because of the finally
                    // block.
                    if (pDataset != null && System.Runtime.InteropServices.Marshal.IsComObject(pDataset))
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(pDataset);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The numeric values 0, 1 and 2 are the ones listed in the GetWorkSpaceData summary.
        /// </summary>
        public enum DataType
        {
            TableOrFeatureClass = 0,
            Table = 1,
            FeatureClass = 2,
        }
    }
}
