using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using System.Runtime.InteropServices;

namespace IxriNex
{
    /// <summary>
    /// Reads spatial references from feature classes, datasets or ';'-separated paths.
    /// </summary>
    public class SpatialReference
    {
        /// <summary>
        /// 获取要素类空间参考
        /// </summary>
        /// <param name="pFeatureClass"></param>
        /// <returns></returns>
        public static ISpatialReference GetSpatialReference(IFeatureClass pFeatureClass)
        {
            try
            {
                // A feature class is passed on as an IDataset. Anything that is not an
                // IGeoDataset, such as a plain table, yields null.
                return GetSpatialReference(pFeatureClass as IDataset);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取要素类空间参考
        /// </summary>
        /// <param name="dataset"></param>
        /// <returns></returns>
        public static ISpatialReference GetSpatialReference(IDataset dataset)
        {
            try
            {
                IGeoDataset pGeoDataset = dataset as IGeoDataset;
                if (pGeoDataset != null)
                {
                    return pGeoDataset.SpatialReference;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取空间参考信息列表
        /// </summary>
        /// <param name="dataPath"></param>
        /// <returns></returns>
        public static List<ISpatialReference> GetSpatialReference(string dataPath)
        {
            // Null or empty input returns null, not an empty list. The list keeps one entry per
            // path, in order, and an entry may be null.
            List<ISpatialReference> list = new List<ISpatialReference>();
            if (string.IsNullOrEmpty(dataPath))
            {
                return null;
            }
            List<string> pathList = dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (string path in pathList)
            {
                IDataset pDataset = DataSet.GetDataSetByPath(path);
                var pspatial = GetSpatialReference(pDataset);
                list.Add(pspatial);
                // If a path does not resolve, pDataset is null and its entry in the list is null.
                if (pDataset != null && System.Runtime.InteropServices.Marshal.IsComObject(pDataset)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pDataset);
            }
            return list;
        }

        /// <summary>
        /// 根据要素数据集判断是否是投影空间参考
        /// 如果是投影坐标系返回true，否则返回false
        /// </summary>
        /// <param name="dataPath"></param>
        /// <returns></returns>
        public static bool IsSrProject(string dataPath)
        {
            // Returns true only when every path has a projected coordinate system; an unknown
            // reference counts as not projected, and so does an empty dataPath.
            if (string.IsNullOrEmpty(dataPath)) return false;
            foreach (ISpatialReference pSR in GetSpatialReference(dataPath))
            {
                if (pSR == null)
                {
                    return false;
                }
                else if (!(pSR is IProjectedCoordinateSystem))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
