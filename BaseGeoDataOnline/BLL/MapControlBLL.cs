/*
 * Reads and changes the layer list of the active ArcMap document's focus map. Group layers are
 * walked recursively, so callers get a flat list of leaf layers, either as ILayer objects or as
 * name paths joined with "//". GetMapLayer indexes into that flattened order. GetLayerPath builds
 * a file path from a feature layer's workspace. The two AddMapLayer overloads wrap a feature class
 * in a new FeatureLayer, add it to the focus map and report success through an out message instead
 * of throwing.
 */
using System;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ArcMapUI;
using System.Collections.Generic;

namespace BaseGeoDataOnline.BLL
{
    /// <summary>
    /// 获取地图控件信息
    /// </summary>
    public class MapControlBLL
    {
        #region TOC

        /// <summary>
        /// 选中的要素
        /// </summary>
        /// <param name="selectionCount"></param>
        /// <returns></returns>
        public static ISelection GetMapSelection(out int selectionCount)
        {
            // The selection is taken from the focus map, the active data frame, not from every map
            // in the document.
            IMxDocument doc = (IMxDocument)ArcMap.Application.Document;

            IMap map = doc.FocusMap;

            ISelection selection = map.FeatureSelection;

            selectionCount = map.SelectionCount;

            return selection;
        }

        /// <summary>
        /// 获取图层集合
        /// </summary>
        /// <returns></returns>
        public static List<ILayer> GetMapLayers()
        {
            List<ILayer> layers = new List<ILayer>();

            IMap map = ArcMap.Document.FocusMap;

            int layercount = map.LayerCount;

            // Only top-level layers are enumerated here; nested layers come from
            // GetMapGroupLayers, so the result is in depth-first order.
            for (int j = 0; j < layercount; j++)
            {
                //获取图层
                ILayer ipLayer = map.get_Layer(j);

                layers.AddRange(GetMapGroupLayers(ipLayer));
            }

            return layers;
        }

        /// <summary>
        /// Returns the layer itself when it is not a group, or every non-group descendant when it
        /// is; group layers themselves never appear in the output.
        /// </summary>
        private static List<ILayer> GetMapGroupLayers(ILayer layer)
        {
            List<ILayer> layers = new List<ILayer>();

            if (layer is IGroupLayer)//图层为群组
            {
                ICompositeLayer compLayer = (ICompositeLayer)layer;

                for (int i = 0; i < compLayer.Count; i++)
                {
                    //提取单个图层
                    ILayer childLayer = compLayer.get_Layer(i);

                    layers.AddRange(GetMapGroupLayers(childLayer));
                }
            }
            else
            {
                layers.Add(layer);
            }

            return layers;
        }

        /// <summary>
        /// 获取图层
        /// </summary>
        /// <param name="index"></param>
        /// <param name="layer"></param>
        public static bool GetMapLayer(int index, out ILayer layer)
        {
            try
            {
                // The index counts leaf layers in the flattened list, not top-level positions; an
                // out-of-range index, or any other exception, gives false with a null layer.
                layer = GetMapLayers()[index];

                return true;
            }
            catch
            {
                layer = null;

                return false;
            }
        }

        public static bool GetLayerPath(ILayer layer, out string fullPath)
        {
            IFeatureLayer pFeatureLayer = layer as IFeatureLayer;

            // Non-feature layers and feature layers without a feature class give false and an
            // empty path.
            if (pFeatureLayer != null && pFeatureLayer.FeatureClass != null)
            {
                IDataset dataset = (IDataset)pFeatureLayer.FeatureClass;

                string extension = Path.GetExtension(dataset.Workspace.PathName);

                // File and personal geodatabases hold the class inside the workspace path; any
                // other workspace is treated as a shapefile folder, so C:\data\a.gdb with Roads
                // gives C:\data\a.gdb\Roads, while C:\data with Roads gives C:\data\Roads.shp.
                if (extension.ToLower() == ".gdb" || extension.ToLower() == ".mdb")
                {
                    fullPath = dataset.Workspace.PathName + "\\" + dataset.Name;
                }
                else
                {
                    fullPath = dataset.Workspace.PathName + "\\" + dataset.Name + ".shp";
                }

                return true;
            }

            fullPath = string.Empty;

            return false;
        }

        /// <summary>
        /// 向Arcmap中添加图层
        /// </summary>
        /// <param name="fcpath"></param>
        /// <param name="msg"></param>
        public static bool AddMapLayer(string fcpath, out string msg)
        {
            try
            {
                IMap currentMap = ArcMap.Document.FocusMap;

                IFeatureLayer featureLayer = new FeatureLayer() as IFeatureLayer;

                // The feature class is opened from the path, and its alias becomes the layer name.
                var fc = GeoWorkBLL.GetFeatureClassByPath(fcpath);

                featureLayer.FeatureClass = fc;

                featureLayer.Name = fc.AliasName;

                currentMap.AddLayer(featureLayer);

                msg = "加载图层成功";

                return true;
            }
            catch (Exception ex)
            {
                // The failure message carries the exception text followed by its stack trace.
                msg = "加载图层失败：" + ex.Message + "\r\n" + ex.StackTrace;

                return false;
            }
        }

        /// <summary>
        /// Same as the path overload, but uses a feature class the caller has already opened.
        /// </summary>
        public static bool AddMapLayer(IFeatureClass pfc, out string msg)
        {
            try
            {
                IMap currentMap = ArcMap.Document.FocusMap;

                IFeatureLayer featureLayer = new FeatureLayer() as IFeatureLayer;

                featureLayer.FeatureClass = pfc;

                featureLayer.Name = pfc.AliasName;

                currentMap.AddLayer(featureLayer);

                msg = "加载图层成功";

                return true;
            }
            catch (Exception ex)
            {
                msg = "加载图层失败：" + ex.Message + "\r\n" + ex.StackTrace;

                return false;
            }
        }

        public static List<string> GetMapLayersName()
        {
            List<string> layers = new List<string>();

            IMap map = ArcMap.Document.FocusMap;

            int layercount = map.LayerCount;

            for (int j = 0; j < layercount; j++)
            {
                //获取图层
                ILayer ipLayer = map.get_Layer(j);

                layers.AddRange(GetMapGroupLayersName(ipLayer));
            }

            return layers;
        }

        /// <summary>
        /// groupName collects the enclosing group names, each prefixed with "//"; Roads inside
        /// group Base inside group City yields //City//Base//Roads, and a top-level Rivers yields
        /// //Rivers.
        /// </summary>
        private static List<string> GetMapGroupLayersName(ILayer layer, string groupName = "")
        {
            List<string> layers = new List<string>();

            if (layer is IGroupLayer)//图层为群组
            {
                groupName += "//" + layer.Name;

                ICompositeLayer compLayer = (ICompositeLayer)layer;

                for (int i = 0; i < compLayer.Count; i++)
                {
                    //提取单个图层
                    ILayer childLayer = compLayer.get_Layer(i);

                    layers.AddRange(GetMapGroupLayersName(childLayer, groupName));
                }
            }
            else
            {
                layers.Add(groupName + "//" + layer.Name);
            }

            return layers;
        }

        #endregion

    }
}
