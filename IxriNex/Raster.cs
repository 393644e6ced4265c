/*
 * Looks up a raster by path. WorkSpace.GetWorkPathByDataPath splits the path into a workspace path
 * and a raster name, and the workspace must exist. DataSet.DatasetsLoop then walks its datasets
 * until a raster dataset whose name equals the file name without extension turns up, and that
 * dataset becomes a default raster. A missing workspace, an unmatched name or a thrown exception
 * yields null. The IRaster2 variants cast the result of the same lookup, and the existence and
 * pixel-type helpers call the lookup and release the raster they get back.
 */
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.IO;
using System.Linq;

namespace IxriNex
{
    public class Raster
    {
        /// <summary>
        /// 返回栅格数据；type参数返回数据类型
        /// </summary>
        /// <param name="rasterPath"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IRaster GetRasterByPath(string rasterPath, out WorkSpace.WorkSpaceType type)
        {
            try
            {
                // The out type is filled here, before any lookup, so a missing workspace or an
                // unmatched name still reports the parsed workspace type; only the catch
                // overwrites it with UnKnow.
                string workspaceNamePath = WorkSpace.GetWorkPathByDataPath(rasterPath, out string rasterDatasetName, out string rasterName, out type);
                if (!WorkSpace.CheckIsExistWorkSpace(workspaceNamePath))
                {
                    return null;
                }
                foreach (IDataset pDataset in DataSet.DatasetsLoop(workspaceNamePath))
                {
                    if (pDataset.Type == esriDatasetType.esriDTRasterDataset)
                    {
                        // The comparison is exact and case-sensitive against the name with its
                        // extension stripped, so a path ending in dem.tif matches a dataset named
                        // dem but not one named DEM.
                        if (pDataset.Name == Path.GetFileNameWithoutExtension(rasterName))
                        {
                            IRasterDataset pRasterDataset = pDataset as IRasterDataset;
                            // Returning here leaves the loop, and foreach disposes the dataset
                            // enumerator on the way out.
                            return pRasterDataset.CreateDefaultRaster();
                        }
                    }
                    // Datasets that do not match are released as soon as they are passed over, so
                    // references do not pile up while the loop walks the whole workspace.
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
        /// 返回栅格数据；type参数返回数据类型
        /// </summary>
        /// <param name="rasterPath"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IRaster2 GetRaster2ByPath(string rasterPath, out WorkSpace.WorkSpaceType type)
        {
            // Casting a null result to IRaster2 gives null, so a failed lookup comes back as null
            // here too.
            return (IRaster2)GetRasterByPath(rasterPath, out type);
        }

        /// <summary>
        /// 返回栅格数据
        /// </summary>
        /// <param name="rasterPath"></param>
        /// <returns></returns>
        public static IRaster GetRasterByPath(string rasterPath)
        {
            try
            {
                // Same lookup as the overload above, but the workspace type is discarded and an
                // exception simply gives null.
                string workspaceNamePath = WorkSpace.GetWorkPathByDataPath(rasterPath, out string rasterDatasetName, out string rasterName, out WorkSpace.WorkSpaceType _);
                if (!WorkSpace.CheckIsExistWorkSpace(workspaceNamePath))
                {
                    return null;
                }
                foreach (IDataset pDataset in DataSet.DatasetsLoop(workspaceNamePath))
                {
                    if (pDataset.Type == esriDatasetType.esriDTRasterDataset)
                    {
                        if (pDataset.Name == Path.GetFileNameWithoutExtension(rasterName))
                        {
                            IRasterDataset pRasterDataset = pDataset as IRasterDataset;
                            return pRasterDataset.CreateDefaultRaster();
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
        /// 返回栅格数据
        /// </summary>
        /// <param name="rasterPath"></param>
        /// <returns></returns>
        public static IRaster2 GetRaster2ByPath(string rasterPath)
        {
            return (IRaster2)GetRasterByPath(rasterPath);
        }

        /// <summary>
        /// 判断是否存在栅格
        /// </summary>
        /// <param name="dataPath"></param>
        /// <returns></returns>
        public static bool CheckIsExistRaster(string dataPath)
        {
            // Paths are separated by ';' and every one must resolve to a raster; a string holding
            // only separators yields no paths and returns true.
            if (string.IsNullOrEmpty(dataPath)) return false;
            foreach (string path in dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList())
            {
                IRaster pRaster = GetRasterByPath(path);
                if (pRaster != null)
                {
                    // Only existence matters, so each raster found is released straight away.
                    if (pRaster != null && System.Runtime.InteropServices.Marshal.IsComObject(pRaster)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pRaster);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取像元类型
        /// </summary>
        /// <param name="rasterPath"></param>
        /// <returns></returns>
        public static rstPixelType GetRasterGeoType(string rasterPath)
        {
            IRaster pRaster = GetRasterByPath(rasterPath);
            // The pixel type is read through the IRasterProps view of the same raster, and it is
            // read before the raster is released because it is a plain enum value.
            rstPixelType pixelType = (pRaster as IRasterProps).PixelType;
            if (pRaster != null && System.Runtime.InteropServices.Marshal.IsComObject(pRaster)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pRaster);
            return pixelType;
        }
    }
}
