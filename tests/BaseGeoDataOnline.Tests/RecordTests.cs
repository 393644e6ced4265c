/*
 * Checks how RecordRepository turns the map page's lng/lat vertices into geometries in a layer's
 * spatial reference and refuses bad drawings with specific messages. It also checks validating,
 * updating and deleting attributes inside and outside ArcMap's edit session. Failures surface as
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using BaseGeoDataOnline.BLL;
using BaseGeoDataOnline.DTO;
using BaseGeoDataOnline.Helper;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;
using static Support;
using static Data;

public class RecordTests
{
    static string Json(params (double lng, double lat)[] vertices) =>
        Newtonsoft.Json.JsonConvert.SerializeObject(Array.ConvertAll(vertices, v => new { v.lng, v.lat }));

    [Fact]
    public void DrawnShapesBecomeGeometriesInTheLayersSystem()
    {
        using (var t = new TempDir())
        {
            // The search-result path sends its point as the panel's lng/lat pairs.
            string pairs = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new BaseGeoDataOnline.PUBLIC.LngLat<double, double>(116.41, 39.92), new BaseGeoDataOnline.PUBLIC.LngLat<double, double>(0, 0) });
            var point = (IPoint)RecordRepository.BuildGeometry("point", pairs, Gcs(4326));
            // GeoJSON.Net's Position takes latitude first. The expected X and Y are the first pair
            // converted from BD-09 to WGS84, so BuildGeometry converts before it stores the point.
            var wgs = TransProjectHelper.Bd09_To_Wgs84(new GeoJSON.Net.Geometry.Position(39.92, 116.41));
            Assert.Equal((wgs.Longitude, wgs.Latitude), (point.X, point.Y));
            Assert.Equal(4326, point.SpatialReference.FactoryCode);

            // Drawn counterclockwise with a closing vertex: the ring is closed once and turned exterior.
            var polygon = RecordRepository.BuildGeometry("polygon", Json((116, 39), (116.1, 39), (116.1, 39.1), (116, 39.1), (116, 39)), Gcs(4326));
            // Five points means the drawn closing vertex is kept and no extra one is added.
            Assert.Equal(5, ((IPointCollection)polygon).PointCount);
            Assert.True(((IArea)polygon).Area > 0);

            // The repeated first vertex is dropped, which leaves two points. On the 117°E
            // Gauss-Krüger layer, BD-09 to WGS84 moves x west of 500000 into 498500–499500. 0.01°
            // of longitude at 36°N is about 111.3 km × cos 36° × 0.01 ≈ 900 m.
            var line = (IPolyline)RecordRepository.BuildGeometry("polyline", Json((117, 36), (117, 36), (117.01, 36)), GeoJsonTests.Gk117(t));
            Assert.Equal(2, ((IPointCollection)line).PointCount);
            Assert.InRange(((IPointCollection)line).get_Point(0).X, 498500, 499500);
            Assert.InRange(line.Length, 890, 910);
        }
    }

    /// <summary>
    /// The cases are an unknown type, a line with one vertex, longitude 200, a line of two equal
    /// points, a polygon whose closing vertex leaves two distinct points, and a bow-tie ring.
    /// </summary>
    [Theory]
    [InlineData("circle", "[{\"lng\":1,\"lat\":1}]", "不支持的绘制类型。")]
    [InlineData("polyline", "[{\"lng\":116,\"lat\":39}]", "绘制顶点不足。")]
    [InlineData("point", "[{\"lng\":200,\"lat\":39}]", "无效的绘制坐标。")]
    [InlineData("polyline", "[{\"lng\":116,\"lat\":39},{\"lng\":116,\"lat\":39}]", "折线至少需要两个不同的点。")]
    [InlineData("polygon", "[{\"lng\":116,\"lat\":39},{\"lng\":116.1,\"lat\":39},{\"lng\":116,\"lat\":39}]", "多边形至少需要三个不同的点。")]
    [InlineData("polygon", "[{\"lng\":116,\"lat\":39},{\"lng\":116.1,\"lat\":39.1},{\"lng\":116.1,\"lat\":39},{\"lng\":116,\"lat\":39.1}]", "多边形轮廓不能自交或自接触，请重新绘制。")]
    public void BadDrawingsAreRefused(string type, string json, string message)
    {
        var error = Assert.Throws<InvalidOperationException>(() => RecordRepository.BuildGeometry(type, json, Gcs(4326)));
        Assert.Equal(message, error.Message);
    }

    [Fact]
    public void AttributesAreValidatedAndUpdatedInTheirOwnEditSession()
    {
        using (var t = new TempDir())
        {
            string path = t["g.gdb\\rec"];
            var fc = FeatureClass(path, esriGeometryType.esriGeometryPoint, Gcs(4326), "NAME");
            var population = GeoWorkBLL.CreateField(GeoWorkBLL.BuildFieldParam("POP", esriFieldType.esriFieldTypeInteger, 0));
            GeoWorkBLL.AddField(population, fc, out _);
            int id = Add(fc, Pt(116, 39), ("NAME", "old"));
            var rows = new List<FieldAndValueDto> { new FieldAndValueDto { 字段名称 = "NAME", 字段值 = "new" }, new FieldAndValueDto { 字段名称 = "POP", 字段值 = "12" }, new FieldAndValueDto { 字段名称 = "OBJECTID", 字段值 = "x", IsReadOnly = true } };
            // The read-only OBJECTID row passes with a non-numeric value. POP must parse as an
            // integer, and NAME must fit the length of 5 set in Support.
            RecordRepository.ValidateFields(path, rows);
            Assert.Contains("字段“POP”的值无效", Assert.Throws<InvalidOperationException>(() => RecordRepository.ValidateFields(path, new List<FieldAndValueDto> { new FieldAndValueDto { 字段名称 = "POP", 字段值 = "many" } })).Message);
            Assert.Contains("文本长度超过 5", Assert.Throws<InvalidOperationException>(() => RecordRepository.ValidateFields(path, new List<FieldAndValueDto> { new FieldAndValueDto { 字段名称 = "NAME", 字段值 = "toolong" } })).Message);

            // With no session open, the update edits on its own and leaves the workspace not
            // editing.
            RecordRepository.UpdateAttributes(path, id, rows);
            var feature = fc.GetFeature(id);
            Assert.Equal(("new", 12), ((string)feature.get_Value(fc.FindField("NAME")), (int)feature.get_Value(fc.FindField("POP"))));
            var workspace = (IWorkspaceEdit)((IDataset)fc).Workspace;
            Assert.False(workspace.IsBeingEdited());

            // ArcMap's own edit session is used and left open; an open edit operation is refused.
            workspace.StartEditing(false);
            // StartEditing(false) opens a session without undo, and the update joins it and leaves
            // it open. StopEditing(false) below discards the draft, so NAME reads "new" again.
            RecordRepository.UpdateAttributes(path, id, new List<FieldAndValueDto> { new FieldAndValueDto { 字段名称 = "NAME", 字段值 = "draft" } });
            Assert.True(workspace.IsBeingEdited());
            workspace.StartEditOperation();
            var busy = Assert.Throws<InvalidOperationException>(() => RecordRepository.Delete(path, id));
            Assert.Equal("ArcMap 正在进行编辑操作，请先完成后再试。", busy.Message);
            workspace.StopEditOperation();
            workspace.StopEditing(false);
            Assert.Equal("new", fc.GetFeature(id).get_Value(fc.FindField("NAME")));

            // Deleting a missing object id throws, and deleting the real one leaves the class
            // empty.
            Assert.ThrowsAny<Exception>(() => RecordRepository.Delete(path, 99));
            RecordRepository.Delete(path, id);
            Assert.Equal(0, fc.FeatureCount(null));
        }
    }
}
