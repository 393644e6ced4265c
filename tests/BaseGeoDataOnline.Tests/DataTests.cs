/*
 * xUnit tests of the add-in's data layer, each building its own geodatabase or shapefile data in a
 * TempDir with helpers such as FeatureClass, Shapefile and Add. The first two exercise GeoWorkBLL:
 * which spatial references a layer may have, and creating a point class with fields and a row. The
 * last two exercise MapDataLoader: paging records into GeoJSON with label layers, loading
 * reference layers and an ArcMap selection, and refusing loads once the MapLoadCost budget is
 * spent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BaseGeoDataOnline.BLL;
using BaseGeoDataOnline.DTO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Newtonsoft.Json.Linq;
using Xunit;
using static Support;
using static Data;

public class DataTests
{
    /// <summary>
    /// A Beijing 1954 geographic system, neither WGS 84 nor CGCS2000, so it must be refused.
    /// </summary>
    const string Beijing1954 = "GEOGCS[\"GCS_Beijing_1954\",DATUM[\"D_Beijing_1954\",SPHEROID[\"Krasovsky_1940\",6378245.0,298.3]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";

    [Fact]
    public void LayersMustBeBasedOnWgs84OrCgcs2000()
    {
        using (var t = new TempDir())
        {
            FeatureClass(t["g.gdb\\wgs"], esriGeometryType.esriGeometryPoint, Gcs(4326));
            Shapefile(t.Path + "/s/old.shp", Beijing1954, (NtsPt(116, 39), new { NAME = "x" }));
            Assert.True(GeoWorkBLL.GetSpatialReference(t["g.gdb\\wgs"], out ISpatialReference sr));
            // Even when refusing, the call still returns the layer's spatial reference through sr.
            Assert.False(GeoWorkBLL.GetSpatialReference(t["s\\old.shp"], out sr));
            Assert.NotNull(sr);
        }
    }

    [Fact]
    public void ANewPointClassGetsItsFieldsAndPoints()
    {
        using (var t = new TempDir())
        {
            IxriNex.WorkSpace.CreateWorkspace(t["out.gdb"], out string msg, out _);
            var fc = GeoWorkBLL.CreatFeatureClass(t["out.gdb\\places"], GeoWorkBLL.CreatSpatialReference(4490), esriGeometryType.esriGeometryPoint, out msg);
            Assert.True(fc != null, msg);
            Assert.Equal(4490, ((IGeoDataset)fc).SpatialReference.FactoryCode);
            // A null field gives -1; a good field returns its index, used below as 序号 and with
            // get_Value.
            Assert.Equal(-1, GeoWorkBLL.AddField(null, fc, out msg));
            int name = GeoWorkBLL.AddField(GeoWorkBLL.CreateField(GeoWorkBLL.BuildFieldParam("名称", esriFieldType.esriFieldTypeString, 20)), fc, out msg);
            int count = GeoWorkBLL.AddField(GeoWorkBLL.CreateField(GeoWorkBLL.BuildFieldParam("数量", esriFieldType.esriFieldTypeInteger, 0, false)), fc, out msg);
            // Index 99 matches no field, yet the insert still succeeds; the DBNull for 数量 reads
            // back as 0.
            Assert.True(GeoWorkBLL.AddPointFeature(fc, new List<FieldAndValueDto> { new FieldAndValueDto { 序号 = name, 字段值 = "甲" }, new FieldAndValueDto { 序号 = count, 字段值 = DBNull.Value }, new FieldAndValueDto { 序号 = 99, 字段值 = "x" } },
                116.4, 39.9, out msg, out IFeature feature), msg);
            var stored = fc.GetFeature(feature.OID);
            Assert.Equal(("甲", 0), ((string)stored.get_Value(name), (int)stored.get_Value(count)));
            Assert.Equal(116.4, ((IPoint)stored.Shape).X);
            Assert.Equal(new[] { "名称" }, GeoWorkBLL.GetEditableStringFieldByData(t["out.gdb\\places"]));
            // Text that is not an integer makes the insert fail.
            Assert.False(GeoWorkBLL.AddPointFeature(fc, new List<FieldAndValueDto> { new FieldAndValueDto { 序号 = count, 字段值 = "many" } }, 1, 1, out msg, out feature));
            Assert.StartsWith("新增记录失败", msg);
            // A class that already exists is not replaced: null comes back with a message.
            Assert.Null(GeoWorkBLL.CreatFeatureClass(t["out.gdb\\places"], null, esriGeometryType.esriGeometryPoint, out msg));
            Assert.Equal("目标数据已存在。为保护原数据，请使用新的名称。", msg);
            // With no spatial reference, the class gets an unknown coordinate system.
            var loose = GeoWorkBLL.CreatFeatureClass(t["out.gdb\\loose"], null, esriGeometryType.esriGeometryPoint, out msg);
            Assert.IsAssignableFrom<IUnknownCoordinateSystem>(((IGeoDataset)loose).SpatialReference);
        }
    }

    [Fact]
    public async Task RecordPagesComeNewestFirstWithTheirGeoJsonAndLabels()
    {
        using (var t = new TempDir())
        {
            var fc = FeatureClass(t["g.gdb\\rec"], esriGeometryType.esriGeometryPoint, Gcs(4326), "NAME", "NOTE");
            for (int i = 1; i <= 3; i++) Add(fc, Pt(116 + i, 39), ("NAME", "n" + i));
            var ids = await MapDataLoader.RecordIdsAsync(t["g.gdb\\rec"]);
            // The three rows have OIDs 1 to 3, listed newest first.
            Assert.Equal(new[] { 3, 2, 1 }, ids);
            var page = await MapDataLoader.RecordPageAsync(t["g.gdb\\rec"], "NAME", ids, 1, new MapLoadCost());
            Assert.Equal(new[] { "n3", "n2", "n1" }, page.Records.Select(r => r.名称));
            Assert.Equal(("point", 3), (page.DrawingType, page.Cost.Features));
            var label = page.LabelLayers.Single();
            // A record layer's label layer has the fixed id "record" and is enabled, offering
            // every attribute field but selecting only NAME.
            Assert.Equal(("record", true, true), (label.Id, label.IsRecord, label.Enabled));
            Assert.Equal(new[] { "NAME", "NOTE" }, label.Fields);
            Assert.Equal(new[] { "NAME" }, label.SelectedFields);
            // Properties carry the label layer id, the OID as __id, attribute values under
            // __fields and the label value as name.
            var feature = JObject.Parse(page.Json)["features"][0];
            Assert.Equal("record", (string)feature["properties"]["__labelLayer"]);
            Assert.Equal(3, (int)feature["properties"]["__id"]);
            Assert.Equal("n3", (string)feature["properties"]["__fields"]["NAME"]);
            Assert.Equal("n3", (string)feature["properties"]["name"]);
            // The newest feature was added at x = 116 + 3 = 119; its longitude is expected between
            // 119.01 and 119.02.
            Assert.InRange((double)feature["geometry"]["coordinates"][0], 119.01, 119.02);
            // Cost.Bytes is the JSON's UTF-8 byte count.
            Assert.Equal(Encoding(page.Json), page.Cost.Bytes);
            Assert.Empty((await MapDataLoader.RecordPageAsync(t["g.gdb\\rec"], "NAME", ids, 2, new MapLoadCost())).Records);
        }
    }

    static int Encoding(string json) => System.Text.Encoding.UTF8.GetByteCount(json);

    [Fact]
    public async Task ReferenceLayersAndTheArcMapSelectionLoadUnderTheBudget()
    {
        using (var t = new TempDir())
        {
            var roads = FeatureClass(t["g.gdb\\roads"], esriGeometryType.esriGeometryPolyline, Gcs(4490), "KIND");
            IPointCollection line = new PolylineClass();
            line.AddPoint(Pt(116, 39));
            line.AddPoint(Pt(116.1, 39.1));
            Add(roads, (IGeometry)line, ("KIND", "main"));
            // Loaded with null and false, the class gives no records, a disabled label layer with
            // a 32-hex-digit id, and a single-part polyline that counts as a complex feature and
            // becomes a LineString.
            var reference = await MapDataLoader.FromClassAsync(t["g.gdb\\roads"], null, false, new MapLoadCost());
            Assert.Equal(("polyline", 1, 1), (reference.DrawingType, reference.Cost.Features, reference.Cost.ComplexFeatures));
            Assert.Empty(reference.Records);
            var label = reference.LabelLayers.Single();
            Assert.Matches("^[0-9a-f]{32}$", label.Id);
            Assert.False(label.Enabled);
            Assert.Equal("LineString", (string)JObject.Parse(reference.Json)["features"][0]["geometry"]["type"]);

            var wells = FeatureClass(t["g.gdb\\wells"], esriGeometryType.esriGeometryPoint, Gcs(4326), "NAME");
            int a = Add(wells, Pt(116, 39), ("NAME", "a"));
            Add(wells, Pt(117, 39), ("NAME", "b"));
            var map = new MapClass();
            // One well and one road are selected: two features and one label layer per selected
            // layer, with the well first.
            map.SelectFeatures(new FeatureLayerClass { FeatureClass = wells }, a);
            map.SelectFeatures(new FeatureLayerClass { FeatureClass = roads }, 1);
            var selected = await MapDataLoader.FromSelectionAsync(map.FeatureSelection, map.SelectionCount, new MapLoadCost());
            Assert.Equal(2, selected.Cost.Features);
            Assert.Equal(2, selected.LabelLayers.Count);
            Assert.Equal("a", (string)JObject.Parse(selected.Json)["features"][0]["properties"]["__fields"]["NAME"]);

            // A cost already at MaxFeatures refuses even this two-point class.
            var full = new MapLoadCost { Features = MapLoadPolicy.MaxFeatures };
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => MapDataLoader.FromClassAsync(t["g.gdb\\wells"], null, false, full));
            Assert.StartsWith("数据超过安全显示预算", error.Message);
            await Assert.ThrowsAsync<InvalidOperationException>(() => MapDataLoader.FromSelectionAsync(new SelectionLikeNothing(), 1, new MapLoadCost()));
        }
    }

    /// <summary>
    /// An ISelection with no members, which FromSelectionAsync must reject.
    /// </summary>
    sealed class SelectionLikeNothing : ISelection { }
}
