/*
 * Finds and deletes geodata given a data path by scanning the workspace that holds it.
 * WorkSpace.GetWorkPathByDataPath splits the path into a workspace path and a data name.
 * DatasetsLoop lazily enumerates the workspace's datasets, expanding container datasets one level
 * deep, and GetDataSetByPath returns the first one whose name matches. COM references are released
 * as the scan moves on, and the matched dataset is handed to the caller unreleased.
 */
using ESRI.ArcGIS.Geodatabase;
using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.InteropServices;


namespace IxriNex
{
    public class DataSet
    {
        /// <summary>
        /// 删除地理数据
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="msg"></param>
        public static bool DeleteGeoData(string dataPath, out string msg)
        {
            // Data that cannot be found counts as success. False is returned only when a step
            // throws, with the message and stack trace in msg.
            try
            {
                IDataset dataset = GetDataSetByPath(dataPath);
                if (dataset == null)
                {
                    msg = "找不到数据，无需删除";
                    return true;
                }
                dataset.Delete();
                msg = "已删除数据";
                return true;
            }
            catch (Exception ex)
            {
                msg = "删除数据失败：" + ex.Message+"\r\n"+ex.StackTrace;
                return false;
            }
        }

        /// <summary>
        /// 通过数据路径获取数据
        /// </summary>
        /// <param name="datapath"></param>
        /// <returns></returns>
        public static IDataset GetDataSetByPath(string datapath)
        {
            try
            {
                string path = WorkSpace.GetWorkPathByDataPath(datapath, out _, out string dataName, out WorkSpace.WorkSpaceType _);
                // When the workspace does not exist the data cannot either, so null is returned
                // before anything is opened.
                if (!WorkSpace.CheckIsExistWorkSpace(path))
                {
                    return null;
                }
                foreach (IDataset dataset in DatasetsLoop(path))
                {
                    // Names are compared without the extension, e.g. C:\data\roads.shp matches a
                    // dataset named roads. The comparison is case-sensitive, and the first match
                    // wins.
                    if (dataset.Name == Path.GetFileNameWithoutExtension(dataName))
                    {
                        // Returning from inside the foreach disposes the iterator, which runs
                        // DatasetsLoop's finally blocks. These release its enumerator and
                        // workspace, and the enclosing container if the match was a subset.
                        return dataset;
                    }
                    // Each non-matching dataset is released at once, so the scan does not hold
                    // every COM object of the workspace.
                    if (dataset != null && Marshal.IsComObject(dataset)) Marshal.ReleaseComObject(dataset);
                }
                return null;
            }
            catch
            {
                // An error while opening or scanning is passed on, so it is not taken for missing
                // data.
                throw;
            }
        }



        /// <summary>
        /// 遍历数据集
        /// </summary>
        /// <param name="workSpacePath"></param>
        /// <returns></returns>
        public static IEnumerable<IDataset> DatasetsLoop(string workSpacePath)
        {
            // As an iterator, the body runs only on the first MoveNext. The workspace is opened
            // then and released only when enumeration ends or is disposed.
            IWorkspace workspace = null;
            IEnumDataset enumerator = null;
            try
            {
                workspace = WorkSpace.GetWorkspaceByPath(workSpacePath);
                enumerator = workspace.Datasets[esriDatasetType.esriDTAny];
                enumerator.Reset();
                IDataset dataset;
                while ((dataset = enumerator.Next()) != null)
                {
                    // Containers are not yielded themselves; their direct subsets are, one level
                    // deep, and the container is released once its subsets are done.
                    if (dataset.Type == esriDatasetType.esriDTContainer)
                    {
                        IEnumDataset subsets = null;
                        try
                        {
                            subsets = dataset.Subsets;
                            subsets.Reset();
                            IDataset subset;
                            while ((subset = subsets.Next()) != null)
                            {
                                yield return subset;
                            }
                        }
                        finally
                        {
                            if (subsets != null && Marshal.IsComObject(subsets))
                            {
                                Marshal.ReleaseComObject(subsets);
                            }
                            if (Marshal.IsComObject(dataset))
                            {
                                Marshal.ReleaseComObject(dataset);
                            }
                        }
                    }
                    else
                    {
                        // Non-container datasets are yielded as they are, and this loop does not
                        // release them.
                        yield return dataset;
                    }
                }
            }
            finally
            {
                if (enumerator != null && Marshal.IsComObject(enumerator))
                {
                    Marshal.ReleaseComObject(enumerator);
                }
                if (workspace != null && Marshal.IsComObject(workspace))
                {
                    Marshal.ReleaseComObject(workspace);
                }
            }
        }
    }
}
