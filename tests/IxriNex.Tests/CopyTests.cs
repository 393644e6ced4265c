/*
 * Tests how IxriNex iterates, empties and copies feature classes and tables. Several sources can
 * be given as one string of paths joined by ';', and fields are mapped by pairs of target and
 * source names. Copies report a bool plus an out message that names the failing source.
 */
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex;
using Xunit;
using static Data;

public class CopyTests
{
    /// <summary>
    /// Each pair is (target field, source field), and a target may appear with several sources.
    /// </summary>
    static Field.SimpleFieldMappings Mapping(params (string to, string from)[] pairs) => new Field.SimpleFieldMappings
    {
        FieldNames = pairs.Select(p => new Field.SimpleFieldMapping.FieldName { ToFieldName = p.to, FromFieldName = p.from }).ToList()
    };

    [Fact]
    public void FeaturesAndRowsAreIteratedOverListsWithWhereClauses()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "x" }), (NtsPt(2, 2), new { NAME = "y" }));
            Shapefile(t.Local("b.shp"), Wgs84Prj, (NtsPt(3, 3), new { NAME = "x" }));
            // The where clause applies to each class in turn, giving x = 1 from a.shp and x = 3
            // from b.shp.
            var xs = Feature.FeaturesLoop(t["a.shp"] + ";" + t["b.shp"], false, "NAME = 'x'").Select(f => ((IPoint)f.Shape).X).ToList();
            Assert.Equal(new[] { 1d, 3d }, xs);
            // Only the point at (2,2) falls in the 1.5–2.5 box.
            var inBox = Feature.FeaturesLoop(t["a.shp"], WhereClause.CreatSpatialFilter(Rect(1.5, 1.5, 2.5, 2.5), esriSpatialRelEnum.esriSpatialRelIntersects), false).Single();
            Assert.Equal("y", FieldValue.GetStringValue(inBox, "NAME"));
            // Without a filter, the rows of a.shp come first and then those of b.shp.
            Assert.Equal(new[] { "x", "y", "x" }, Row.RowsLoop(t["a.shp"] + ";" + t["b.shp"]).Select(r => FieldValue.GetStringValue(r, "NAME")).ToList());
        }
    }

    [Fact]
    public void FeatureClassesAndTablesAreEmptied()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "x" }), (NtsPt(2, 2), new { NAME = "y" }));
            var box = new System.Windows.Forms.TextBox();
            Assert.True(Feature.DeleteFeatures(FeatureClass.GetFeatureClassByPath(t["a.shp"]), out string msg, box));
            // Progress text goes to the optional text box. A second call on the emptied class
            // still succeeds, with a different message, while null is refused; the table calls
            // follow the same pattern.
            Assert.Equal(("清空完成", "删除要素：0/2"), (msg, box.Text));
            Assert.Equal(0, ShapefileCountOnDisk(t.Local("a.shp")));
            Assert.True(Feature.DeleteFeatures(FeatureClass.GetFeatureClassByPath(t["a.shp"]), out msg));
            Assert.Equal("要素类无原数据", msg);
            Assert.False(Feature.DeleteFeatures(null, out msg));

            var table = NewTable(t["g.gdb\\t"], ("V", esriFieldType.esriFieldTypeInteger));
            AddRow(table, ("V", 1));
            Assert.True(Row.DeleteRows(table, out msg));
            Assert.Equal(0, table.RowCount(null));
            Assert.True(Row.DeleteRows(table, out msg));
            Assert.Equal("表无原记录", msg);
        }
    }

    [Fact]
    public void FeaturesAreCopiedWithAMappingAndAFailedSourceIsNotSaved()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "x", CODE = "7" }), (NtsPt(2, 2), new { NAME = "y", CODE = "8" }));
            Shapefile(t.Local("bad.shp"), Wgs84Prj, (NtsPt(3, 3), new { NAME = "z", CODE = "seven" }));
            var target = NewFeatureClass(t["g.gdb\\t"], esriGeometryType.esriGeometryPoint, ("TITLE", esriFieldType.esriFieldTypeString), ("NUM", esriFieldType.esriFieldTypeInteger));
            Add(target, Pt(9, 9), ("TITLE", "old"));
            // NUM is fed from CODE and from MISSING, a field that a.shp lacks. The missing source
            // does not fail the copy, and CODE's text 7 and 8 land in the integer field.
            var mapping = Mapping(("TITLE", "NAME"), ("NUM", "CODE"), ("NUM", "MISSING"));
            Assert.True(Feature.CopyFeatures(t["a.shp"], t["g.gdb\\t"], mapping, out string msg), msg);
            // The old feature is gone, so by default the target is emptied before copying.
            Assert.Equal(new[] { "x", "y" }, FieldValue.GetAllValue(t["g.gdb\\t"], "TITLE"));
            Assert.Equal(new[] { "7", "8" }, FieldValue.GetAllValue(t["g.gdb\\t"], "NUM"));

            // With the last argument false, the target is kept. a.shp adds 2 features, and bad.shp
            // fails on converting "seven" to an integer and saves none, so the count is 2 + 2 = 4.
            Assert.False(Feature.CopyFeatures(t["a.shp"] + ";" + t["bad.shp"], t["g.gdb\\t"], mapping, out msg, false));
            Assert.StartsWith("bad：字段值导入失败", msg);
            Assert.Contains("在源要素类[bad]", msg);
            Assert.Equal(4, FeatureClass.RecordCount(t["g.gdb\\t"], null));
            Assert.False(Feature.CopyFeatures(t["none.shp"], t["g.gdb\\t"], mapping, out msg));
            Assert.Equal("复制要素记录失败：有源要素类路径不存在", msg);
            Assert.False(Feature.CopyFeatures(t["a.shp"], t["g.gdb\\none"], mapping, out msg));
            Assert.Equal("复制要素记录失败：目标要素类路径不存在", msg);
        }
    }

    [Fact]
    public void PolygonCentroidsAreCopiedAsPoints()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("lots.shp"), Wgs84Prj, (NtsRect(0, 0, 4, 2), new { NAME = "a" }));
            NewFeatureClass(t["g.gdb\\centres"], esriGeometryType.esriGeometryPoint, ("NAME", esriFieldType.esriFieldTypeString));
            Assert.True(Feature.CopyCenterFeatures(t["lots.shp"], t["g.gdb\\centres"], Mapping(("NAME", "NAME")), out string msg), msg);
            var centre = (IPoint)Feature.FeaturesLoop(t["g.gdb\\centres"], false).Single().Shape;
            // The centroid of the 4 by 2 rectangle starting at (0,0) is (2,1).
            Assert.Equal((2d, 1d), (centre.X, centre.Y));
        }
    }

    [Fact]
    public void RowsAreCopiedAndAFailedSourceKeepsNoPartialRows()
    {
        using (var t = new TempDir())
        {
            var source = NewTable(t["g.gdb\\src"], ("NAME", esriFieldType.esriFieldTypeString));
            AddRow(source, ("NAME", "1"));
            AddRow(source, ("NAME", "2"));
            AddRow(source, ("NAME", "x"));
            var target = NewTable(t["g.gdb\\dst"], ("V", esriFieldType.esriFieldTypeInteger));
            // "x" cannot become an integer, and the rows 1 and 2 read before it are not kept
            // either, so the target stays at 0.
            Assert.False(Row.CopyRows(t["g.gdb\\src"], t["g.gdb\\dst"], Mapping(("V", "NAME")), out string msg));
            Assert.StartsWith("src：字段值导入失败", msg);
            Assert.Equal(0, target.RowCount(null));
            // The where clause skips "x", so only 1 and 2 are copied.
            Assert.True(Row.CopyRows(t["g.gdb\\src"], t["g.gdb\\dst"], Mapping(("V", "NAME")), out msg, true, "NAME <> 'x'"), msg);
            Assert.Equal(new[] { "1", "2" }, FieldValue.GetAllValue(t["g.gdb\\dst"], "V"));
            Assert.False(Row.CopyRows(t["g.gdb\\none"], t["g.gdb\\dst"], Mapping(), out msg));
            Assert.Equal("复制表记录失败：有源表路径不存在", msg);
        }
    }
}
