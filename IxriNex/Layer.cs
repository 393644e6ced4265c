/*
 * Finds, adds, removes and rewires layers in an ArcObjects map. Lookups first flatten the layer
 * tree depth-first through private recursive helpers that descend into group layers and return
 * only their leaf layers. Indexes and name matches therefore refer to that flat list rather than
 * to top-level positions. Add methods wrap a feature class in a new feature layer named after its
 * alias, and path methods convert between a feature layer and the path of its data. Many methods
 * catch exceptions and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace IxriNex
{
    public class Layer
    {
        #region 获取图层
        /// <summary>
        /// 获取获取地图所有图层名以及其所在组别的名称（无层级关系和组结构）
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static List<string> GetMapLayersName(IMap map)
        {
            // Each leaf layer gives one entry starting with '//' followed by its group names, e.g.
            // Roads in group Base inside group Maps gives "//Maps//Base//Roads", and a top-level
            // Rivers gives "//Rivers".
            List<string> layerNames = new List<string>();
            // The top-level layer count is taken once before the loop.
            for (int layerCount = map.LayerCount, i = 0; i < layerCount; i++)
            {
                ILayer pLayer = map.get_Layer(i);
                layerNames.AddRange(GetMapGroupLayersName(pLayer));
            }
            return layerNames;
        }

        /// <summary>
        /// 获取获取地图组所有图层名以及其所在组别的名称（无层级关系和组结构）
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        private static List<string> GetMapGroupLayersName(ILayer layer, string groupName = "")
        {
            List<string> layerNames = new List<string>();
            // A group layer adds its name to the prefix and produces no entry of its own, so an
            // empty group contributes nothing.
            if (layer is IGroupLayer)
            {
                // groupName is this call's own copy, so the longer prefix reaches only this
                // group's children, not its siblings.
                groupName = groupName + "//" + layer.Name;
                ICompositeLayer pCompositeLayer = (ICompositeLayer)layer;
                for (int j = 0; j < pCompositeLayer.Count; j++)
                {
                    ILayer childLayer = pCompositeLayer.get_Layer(j);
                    layerNames.AddRange(GetMapGroupLayersName(childLayer, groupName));
                }
            }
            else
            { 
                layerNames.Add(groupName + "//" + layer.Name); 
            }
            return layerNames;
        }


        /// <summary>
        /// 获取获取地图所有图层（无层级关系和组结构）
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static List<ILayer> GetMapLayers(IMap map)
        {
            List<ILayer> layers = new List<ILayer>();
            // The result follows the map's top-level index order, with each group's children
            // expanded in place.
            for (int layerCount = map.LayerCount, i = 0; i < layerCount; i++)
            {
                ILayer pLayer = map.get_Layer(i);
                layers.AddRange(GetMapGroupLayers(pLayer));
            }
            return layers;
        }

        /// <summary>
        /// 获取获取地图组所有图层（无层级关系和组结构）
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        private static List<ILayer> GetMapGroupLayers(ILayer layer)
        {
            List<ILayer> layers = new List<ILayer>();
            // Group layers never appear in the result, only their descendant leaves.
            if (layer is IGroupLayer)
            {
                ICompositeLayer pCompositeLayer = (ICompositeLayer)layer;
                for (int j = 0; j < pCompositeLayer.Count; j++)
                {
                    ILayer childLayer = pCompositeLayer.get_Layer(j);
                    layers.AddRange(GetMapGroupLayers(childLayer));
                }
            }
            else
            {  layers.Add(layer); }
            return layers;
        }


        /// <summary>
        /// 地图内根据编号获取图层
        /// </summary>
        /// <param name="map"></param>
        /// <param name="index"></param>
        /// <returns>layer out值</returns>
        public static bool GetMapLayer(IMap map, int index, out ILayer layer)
        {
            try
            {
                // index counts flattened leaf layers, so with a two-layer group at the top, index
                // 1 is the group's second child; an out-of-range index is caught and gives false.
                layer = GetMapLayers(map)[index];
                return true;
            }
            catch
            {
                layer = null;
                return false;
            }
        }

        /// <summary>
        /// 地图内根据名称获取图层，同名图层可获取多个
        /// </summary>
        /// <param name="map"></param>
        /// <param name="layerName">图层名称</param>
        /// <returns>符合条件的layers</returns>
        public static bool GetMapLayer(IMap map, string layerName, out List<ILayer> layers)
        {
            try
            {
                layers = new List<ILayer>();
                List<ILayer> alllayers = GetMapLayers(map);
                // Name comparison is exact and case-sensitive, and every layer with that name is
                // collected.
                foreach (ILayer layer in alllayers)
                { if (layer.Name == layerName) { layers.Add(layer); } }
                // layers is an empty list, not null, when nothing matched; it is null only after
                // an exception.
                return layers.Count > 0;
            }
            catch
            {
                layers = null;
                return false;
            }
        }


        /// <summary>
        /// 地图文档内根据名称获取图层，同名图层可获取多个
        /// </summary>
        /// <param name="mapDocument"></param>
        /// <param name="layerName">图层名称</param>
        /// <returns></returns>
        public static bool GetMapLayer(IMapDocument mapDocument, string layerName, out List<ILayer> layers)
        {
            try
            {
                layers = new List<ILayer>();
                int mapCount = mapDocument.MapCount;
                // Every map in the document is searched, and all matches go into one list.
                for (int i = 0; i < mapCount; i++)
                {
                    IMap map = mapDocument.get_Map(i);
                    List<ILayer> alllayers = GetMapLayers(map);
                    foreach (ILayer layer in alllayers)
                    { if (layer.Name == layerName) { layers.Add(layer); } }
                }

                return layers.Count > 0;
            }
            catch
            {
                layers = null;
                return false;
            }
        }
        #endregion

        #region 添加图层
        /// <summary>
        /// 将要素加载到地图图层
        /// </summary>
        /// <param name="map"></param>
        /// <param name="pfc"></param>
        /// <param name="visible"></param>
        /// <returns></returns>
        public static bool AddMapLayer(IMap map, IFeatureClass pfc, bool visible = true)
        {
            try
            {
                IFeatureLayer pFeatLyr = new FeatureLayerClass();
                pFeatLyr.FeatureClass = pfc;
                // The layer takes the feature class alias, not the dataset name.
                pFeatLyr.Name = pfc.AliasName;
                pFeatLyr.Visible = visible;
                map.AddLayer(pFeatLyr);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// 加载到地图图层并输出图层
        /// </summary>
        /// <param name="map"></param>
        /// <param name="pfc"></param>
        /// <param name="layer"></param>
        /// <param name="visible"></param>
        /// <returns></returns>
        public static bool AddMapLayer(IMap map, IFeatureClass pfc, out IFeatureLayer layer, bool visible = true)
        {
            try
            {
                // layer is assigned before AddLayer; on failure the catch resets it to null.
                layer = new FeatureLayerClass();
                layer.FeatureClass = pfc;
                layer.Name = pfc.AliasName;
                layer.Visible = visible;
                map.AddLayer(layer);
                return true;
            }
            catch
            {
                layer = null;
                return false;
            }
        }

        /// <summary>
        /// 将路径列表作为图层加载到地图图层
        /// </summary>
        /// <param name="map"></param>
        /// <param name="dataPath"></param>
        /// <param name="msg"></param>
        public static bool AddMapLayer(IMap map, string dataPath, out string msg)
        {
            try
            {
                if (string.IsNullOrEmpty(dataPath)) { msg = "无法加载到图层，数据路径为空";return false; }

                bool ok = true;
                List<string> msgs = new List<string>();
                List<string> dataPathList = dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
                // Paths are walked from last to first, so the first path is added to the map last;
                // messages are inserted at the front to keep them in input order.
                for (int i = dataPathList.Count - 1; i > -1; i--)
                {
                    string layerPath = dataPathList[i];
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(layerPath);
                    // A path that is not a feature class is recorded and skipped; the remaining
                    // paths still load, and the result becomes false.
                    if (!FeatureClass.CheckIsExistFeatureClass(layerPath))
                    {
                        msgs.Insert(0, "无法加载" + fileName + "，其并非要素类");
                        ok = false;
                        continue;
                    }
                    IFeatureClass pfc = FeatureClass.GetFeatureClassByPath(layerPath);
                    IFeatureLayer pFeatLyr = new FeatureLayerClass();
                    pFeatLyr.FeatureClass = pfc;
                    pFeatLyr.Name = pfc.AliasName;
                    map.AddLayer(pFeatLyr);
                }
                // msg is empty when every path loaded.
                msg = string.Join("\r\n",msgs);
                return ok;
            }
            catch (Exception e) { msg = "无法加载到图层:" + e.Message; return false; }


        }

        #endregion
        #region 删除图层
        /// <summary>
        /// 地图内根据编号移除图层
        /// </summary>
        /// <param name="map"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool RemoveMapLayer(IMap map, int index)
        {
            try
            {
                ILayer layer;
                // The index is resolved through the flattened list, so it can name a layer nested
                // inside a group.
                if (!GetMapLayer(map, index, out layer)) { return false; }
                return RemoveMapLayer(map, layer);
            }
            catch { return false; }

        }

        /// <summary>
        /// 地图内根据图层移除图层
        /// </summary>
        /// <param name="map"></param>
        /// <param name="layer"></param>
        /// <returns></returns>
        public static bool RemoveMapLayer(IMap map, ILayer layer)
        {
            try
            {
                // Any exception from DeleteLayer is turned into false.
                map.DeleteLayer(layer);
                return true;
            }
            catch { return false; }

        }
        #endregion
        #region 图层属性
        #region 数据路径
        /// <summary>
        /// 获取图层所加载的数据的路径，如为gdb数据返回gdb内部分类路径
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static bool GetLayerPath(ILayer layer, out string fullPath)
        {
            // Only a feature layer with a feature class gives a path; anything else gives false
            // and an empty string.
            IFeatureLayer pFea = layer as IFeatureLayer;
            if (pFea != null)
            {
                IFeatureClass pFeaCla = pFea.FeatureClass;
                if (pFeaCla != null)
                {
                    IDataset pData = (IDataset)pFeaCla;
                    IFeatureDataset pFDataSet = pFeaCla.FeatureDataset;
                    // The path joins the workspace path, the feature dataset if there is one, and
                    // the class name, e.g. class Roads in dataset Transport of X.gdb gives
                    // "X.gdb\Transport\Roads".
                    if (pFDataSet != null) { fullPath = pData.Workspace.PathName + "\\" + pFDataSet.Name + "\\" + pData.Name; }
                    else { fullPath = pData.Workspace.PathName + "\\" + pData.Name; }
                    return true;
                }

            }
            fullPath = string.Empty;
            return false;
        }

        /// <summary>
        /// 设置图层对应路径的数据
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static bool SetLayerPath(ILayer layer, string fullPath)
        {
            // Layers that are not feature layers are left unchanged and still count as success.
            IFeatureLayer pFea = layer as IFeatureLayer;
            if (pFea != null)
            {
                IFeatureClass featureClass = FeatureClass.GetFeatureClassByPath(fullPath);
                if (featureClass == null) { return false; }
                pFea.FeatureClass = featureClass;
            }
            return true;
        }

        /// <summary>
        /// 设置图层列表对应路径的数据
        /// </summary>
        /// <param name="layers"></param>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static bool SetLayerPath(List<ILayer> layers, string fullPath)
        {
            foreach (var layer in layers)
            {
                // Stops at the first layer whose path cannot be opened; layers handled before it
                // keep their new source.
                if (!SetLayerPath(layer, fullPath)) { return false; }
            }
            return true;
        }
        #endregion

        #region 定义查询设置
        /// <summary>
        /// 设置图层定义查询
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="definitionQuery"></param>
        public static void SetLayerDefinitionQuery(ILayer layer, string definitionQuery)
        {
            //获取到该图层以及图层定义
            if (layer == null || definitionQuery == null) { return; }
            // Non-feature layers are skipped without error; an empty definitionQuery is still
            // written through.
            IFeatureLayerDefinition pflyrDef = layer as IFeatureLayerDefinition;
            if (pflyrDef == null) { return; }
            //设置图层定义查询
            pflyrDef.DefinitionExpression = definitionQuery;
        }
        #endregion
        #endregion
    }
}
