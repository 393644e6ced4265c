/*
 * Writes the located search results to a new point feature class at a location the user picks,
 * then offers to add it to the map. Unlocated rows are skipped after a confirmation, and five
 * attribute fields are added. Every row is then inserted inside an edit session that is saved at
 * the end. If anything throws, the finally block discards an open session and releases the feature
 * class COM object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using BaseGeoDataOnline.DTO;
using BaseGeoDataOnline.Helper;
using BaseGeoDataOnline.UI;

namespace BaseGeoDataOnline.BLL
{
    public static class SearchResultExporter
    {
        public static void Export(IWin32Window owner, List<ShowPoiDto> results)
        {
            // Rows without a location have no usable coordinates, so they are dropped before any
            // feature class is created.
            var locatedResults = results.Where(r => r.HasLocation).ToList();
            if (locatedResults.Count == 0) { DialogChrome.Notify("当前没有可导出的匹配地点。", "导出搜索结果"); return; }
            if (locatedResults.Count < results.Count && !DialogChrome.Confirm("未匹配的地址没有可用坐标，将跳过这些地址。继续导出 " + locatedResults.Count + " 个地点？", "导出搜索结果")) return;
            string fcPath;
            if (!ControlHelper.ChooseFCSaveLocation(DialogChrome.OwnerHandle().ToInt32(), "要素类", "保存搜索结果", "搜索结果", out fcPath)) return;
            string msg;
            var fc = GeoWorkBLL.CreatFeatureClass(fcPath, GeoWorkBLL.CreatSpatialReference(4490), ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint, out msg);
            if (fc == null) throw new InvalidOperationException(msg);
            bool editing = false;
            try
            {
                foreach (string name in new[] { "原始地址", "名称", "地址" })
                {
                    var field = GeoWorkBLL.CreateField(GeoWorkBLL.BuildFieldParam(name, ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeString, 255, true, 15, 2, ""));
                    // Each field COM object is released right after it is added, whether AddField
                    // succeeds or throws.
                    try { if (GeoWorkBLL.AddField(field, fc, out msg) == -1) throw new InvalidOperationException(msg); }
                    finally { if (field != null && System.Runtime.InteropServices.Marshal.IsComObject(field)) System.Runtime.InteropServices.Marshal.ReleaseComObject(field); }
                }
                foreach (string name in new[] { "x坐标", "y坐标" })
                {
                    var field = GeoWorkBLL.CreateField(GeoWorkBLL.BuildFieldParam(name, ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeDouble, 0, true, 15, 9, ""));
                    try { if (GeoWorkBLL.AddField(field, fc, out msg) == -1) throw new InvalidOperationException(msg); }
                    finally { if (field != null && System.Runtime.InteropServices.Marshal.IsComObject(field)) System.Runtime.InteropServices.Marshal.ReleaseComObject(field); }
                }
                // editing is set only after StartEdit returns, so the finally block ends a session
                // only when one was started.
                IxriNex.WorkSpace.StartEdit(fcPath); editing = true;
                foreach (var result in locatedResults)
                {
                    // Values are matched to fields by the index from FindField; the x and y fields
                    // keep the coordinates as found, while the geometry uses the converted ones.
                    var record = new List<FieldAndValueDto> { new FieldAndValueDto { 序号 = fc.FindField("原始地址"), 字段值 = result.原始地址 ?? "" }, new FieldAndValueDto { 序号 = fc.FindField("名称"), 字段值 = result.名称 ?? "" }, new FieldAndValueDto { 序号 = fc.FindField("地址"), 字段值 = result.地址 ?? "" }, new FieldAndValueDto { 序号 = fc.FindField("x坐标"), 字段值 = result.x坐标 }, new FieldAndValueDto { 序号 = fc.FindField("y坐标"), 字段值 = result.y坐标 } };
                    // Position takes latitude first, so y goes before x; the returned longitude
                    // and latitude place the point geometry.
                    var wgs84 = Helper.TransProjectHelper.Bd09_To_Wgs84(new GeoJSON.Net.Geometry.Position(result.y坐标, result.x坐标));
                    ESRI.ArcGIS.Geodatabase.IFeature feature;
                    if (!GeoWorkBLL.AddPointFeature(fc, record, wgs84.Longitude, wgs84.Latitude, out msg, out feature)) throw new InvalidOperationException(msg);
                    if (feature != null && System.Runtime.InteropServices.Marshal.IsComObject(feature)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feature);
                }
                // editing is cleared before the save result is checked, so a failed save is not
                // ended a second time by the finally block.
                bool saved = IxriNex.WorkSpace.EndEdit(fcPath, out msg, true);
                editing = false;
                if (!saved) throw new InvalidOperationException(msg);
                // The map layer is added only after the edits are saved; declining leaves the
                // feature class unloaded.
                if (DialogChrome.Confirm("已导出 " + locatedResults.Count + " 个地点。是否加入 ArcMap？", "导出搜索结果")) if (!MapControlBLL.AddMapLayer(fc, out msg)) throw new InvalidOperationException(msg);
            }
            finally { if (editing) { IxriNex.WorkSpace.EndEdit(fcPath, out msg, false); } if (fc != null && System.Runtime.InteropServices.Marshal.IsComObject(fc)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fc); }
        }
    }
}
