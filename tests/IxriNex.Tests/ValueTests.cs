/*
 * Reads and writes attribute values by field name or index, then gathers unique values, all
 * values, the first matching value, null checks and sums over one or more semicolon-separated
 * datasets. The tests use a feature class made through the library and shapefiles written with
 * NetTopologySuite. Each test checks the converted results and the null result or '#'-prefixed
 * message returned when fields, records or data are missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex;
using Xunit;
using static Data;

public class ValueTests
{
    [Fact]
    public void ValuesAreReadAndWrittenByNameOrIndex()
    {
        using (var t = new TempDir())
        {
            var fc = NewFeatureClass(t["g.gdb\\p"], esriGeometryType.esriGeometryPoint, ("NAME", esriFieldType.esriFieldTypeString), ("V", esriFieldType.esriFieldTypeDouble));
            // Only NAME is set, to a numeric-looking string, so V stays null.
            int oid = Add(fc, Pt(1, 1), ("NAME", "12.5"));
            var feature = fc.GetFeature(oid);
            Assert.Equal("12.5", FieldValue.GetValue(feature, "NAME"));
            // The string "12.5" is parsed into a double.
            Assert.Equal(12.5, FieldValue.GetDoubleValue(feature, "NAME"));
            // Both the name and index overloads return null for a null field.
            Assert.Null(FieldValue.GetStringValue(feature, "V"));
            Assert.Null(FieldValue.GetDoubleValue(feature, fc.FindField("V")));
            // The string "3" is converted for the double field, and the stored value reads back as
            // 3.0.
            FieldValue.SetValue(feature, fc.FindField("V"), "3");
            Feature.UpDateFeatureShape(feature, Pt(5, 6));
            // A single Store saves both the new value and the shape moved to 5,6.
            feature.Store();
            var stored = fc.GetFeature(oid);
            Assert.Equal(3d, FieldValue.GetValue(stored, "V"));
            Assert.Equal(5d, ((IPoint)stored.Shape).X);
            FieldValue.SetValue(feature, "NAME", "abc");
            // Text that is not a number gives null instead of an exception, but writing that text
            // into the double field throws.
            Assert.Null(FieldValue.GetDoubleValue(feature, "NAME"));
            Assert.ThrowsAny<Exception>(() => FieldValue.SetValue(feature, "V", "abc"));
            var row = Row.RowsLoop(t["g.gdb\\p"], false).Single();
            Assert.Equal("12.5", FieldValue.GetStringValue(row, "NAME"));
        }
    }

    [Fact]
    public void UniqueAndAllValuesAreGatheredOverAList()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { KIND = "road" }), (NtsPt(1, 1), new { KIND = "lake" }), (NtsPt(1, 1), new { KIND = "road" }));
            Shapefile(t.Local("b.shp"), Wgs84Prj, (NtsPt(1, 1), new { KIND = "hill" }), (NtsPt(1, 1), new { KIND = "road" }));
            string both = t["a.shp"] + ";" + t["b.shp"];
            // Duplicates across the files appear once. a gives lake and road, and b adds only
            // hill.
            Assert.Equal(new[] { "lake", "road", "hill" }, FieldValue.GetUniqueValue(both, "KIND"));
            Assert.Equal(new[] { "road" }, FieldValue.GetUniqueValue(both, "KIND", "KIND like '%oa%'"));
            // A where clause that cannot run gives null.
            Assert.Null(FieldValue.GetUniqueValue(both, "KIND", "KIND = "));
            // If any file in the list is missing, the whole result is null.
            Assert.Null(FieldValue.GetUniqueValue(both + ";" + t["c.shp"], "KIND"));
            // All values keep duplicates, with a's rows before b's.
            Assert.Equal(new[] { "road", "lake", "road", "hill", "road" }, FieldValue.GetAllValue(both, "KIND"));
            Assert.Null(FieldValue.GetAllValue(both, "NONE"));
        }
    }

    [Fact]
    public void TheFirstValueWithinTheLengthRangeIsFound()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "a" }), (NtsPt(1, 1), new { NAME = "abcd" }), (NtsPt(1, 1), new { NAME = "abc" }));
            // The length bounds are inclusive. "a" has length 1 and "abcd" has 4, so both are
            // skipped and "abc" with length 3 is returned.
            Assert.True(FieldValue.GetFirstRecordValue(t["a.shp"], "NAME", out string value, 2, 3));
            Assert.Equal("abc", value);
            // Each failure case returns false with its own '#'-prefixed message: no value in
            // range, unknown field, a filter that selects nothing, and missing data.
            Assert.False(FieldValue.GetFirstRecordValue(t["a.shp"], "NAME", out value, 5));
            Assert.Equal("#找不到符合条件的数据记录", value);
            Assert.False(FieldValue.GetFirstRecordValue(t["a.shp"], "NONE", out value));
            Assert.Equal("#未找到字段", value);
            Assert.False(FieldValue.GetFirstRecordValue(t["a.shp"], "NAME", out value, 0, 9, "NAME = 'z'"));
            Assert.Equal("#数据无记录", value);
            Assert.False(FieldValue.GetFirstRecordValue(t["x.shp"], "NAME", out value));
            Assert.Equal("#找不到属性表", value);
        }
    }

    [Fact]
    public void NullValuesAreReportedPerField()
    {
        using (var t = new TempDir())
        {
            var fc = NewFeatureClass(t["g.gdb\\p"], esriGeometryType.esriGeometryPoint, ("A", esriFieldType.esriFieldTypeString), ("B", esriFieldType.esriFieldTypeString));
            Add(fc, Pt(1, 1), ("A", "x"));
            // The only row has B null, so the check fails and the message lists B.
            Assert.False(FieldValue.CheckFieldValueNull(t["g.gdb\\p"], new List<string> { "A", "B" }, out string msg));
            Assert.Equal("在要素类p中以下字段存在空值：\r\nB", msg);
            // The single-name overload returns true because A has a value.
            Assert.True(FieldValue.CheckFieldValueNull(t["g.gdb\\p"], "A"));
            // An unknown field fails with a message naming both the class and the field.
            Assert.False(FieldValue.CheckFieldValueNull(t["g.gdb\\p"], new List<string> { "NONE" }, out msg));
            Assert.Equal("检查要素类p的字段NONE空值失败：数据不存在或查询语句执行失败", msg);
        }
    }

    [Fact]
    public void NumericFieldsAreSummedOverAList()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { POP = 10.5 }), (NtsPt(1, 1), new { POP = 2.0 }));
            Shapefile(t.Local("b.shp"), Wgs84Prj, (NtsPt(1, 1), new { POP = 4.0 }));
            // Sum over both files: 10.5 + 2.0 + 4.0 = 16.5.
            Assert.Equal(16.5, FieldValue.FieldValueSum(t["a.shp"] + ";" + t["b.shp"], "POP"));
            // With POP > 3, the 2.0 row drops out: 10.5 + 4.0 = 14.5.
            Assert.Equal(14.5, FieldValue.FieldValueSum(t["a.shp"] + ";" + t["b.shp"], "POP", "POP > 3"));
            // An unknown field or a missing file gives null instead of 0.
            Assert.Null(FieldValue.FieldValueSum(t["a.shp"], "NONE"));
            Assert.Null(FieldValue.FieldValueSum(t["c.shp"], "POP"));
        }
    }
}
