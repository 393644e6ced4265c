/*
 * Builds SQL where clauses and spatial filters with the WhereClause helpers. The tests check both
 * the exact clause text and the rows each clause selects in a small point feature class and in a
 * shapefile.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex;
using Xunit;
using static Data;

public class QueryTests
{
    [Fact]
    public void WhereClausesAreBuiltByFieldTypeAndSelectTheRows()
    {
        using (var t = new TempDir())
        {
            // The three rows are O'Neil with 5, Oslo with 7, and a row with a null NAME and 9.
            var fc = NewFeatureClass(t["g.gdb\\p"], esriGeometryType.esriGeometryPoint, ("NAME", esriFieldType.esriFieldTypeString), ("POP", esriFieldType.esriFieldTypeInteger));
            Add(fc, Pt(1, 1), ("NAME", "O'Neil"), ("POP", 5));
            Add(fc, Pt(1, 1), ("NAME", "Oslo"), ("POP", 7));
            Add(fc, Pt(1, 1), ("POP", 9));
            string path = t["g.gdb\\p"];
            // The embedded quote is doubled so the string literal stays valid.
            Assert.Equal("NAME = 'O''Neil'", WhereClause.GetWhereClause("NAME", "O'Neil"));
            Assert.Equal("NAME like '%Os%'", WhereClause.GetWhereClause("NAME", "Os", "like", esriFieldType.esriFieldTypeString));
            Assert.Equal("POP > 6", WhereClause.GetWhereClause("POP", "6", ">", esriFieldType.esriFieldTypeInteger));
            // A geometry field yields an empty clause instead of a comparison.
            Assert.Equal("", WhereClause.GetWhereClause("SHAPE", "x", "=", esriFieldType.esriFieldTypeGeometry));
            // This overload reads the field type from the data at path. POP is an integer, so 5 is
            // written without quotes.
            Assert.Equal("POP = 5", WhereClause.GetWhereClause("POP", path, new List<string> { "5" }));
            Assert.Equal("NAME <> 'a' AND NAME <> 'b'", WhereClause.GetWhereClause("NAME", new List<string> { "a", "b" }, "<>"));
            string either = WhereClause.GetWhereClause("NAME", new List<string> { "O'Neil", "Oslo" });
            // Two rows match, so a value list with no operator accepts either value.
            Assert.Equal(2, TableAndFeatureClass.RecordCount(path, either));
            // The parentheses keep the list together before AND is applied. Only Oslo matches,
            // since 7 > 6.
            Assert.Equal(1, TableAndFeatureClass.RecordCount(path, WhereClause.CombineWhereClause("(" + either + ")", WhereClause.GetWhereClause("POP", "6", ">", esriFieldType.esriFieldTypeInteger))));
            // Only the third row has a null NAME.
            Assert.Equal(1, TableAndFeatureClass.RecordCount(path, WhereClause.GetNullWhereClause("NAME")));
            // Empty names in the list are skipped.
            Assert.Equal("NAME IS NOT NULL AND POP IS NOT NULL", WhereClause.GetNotNullWhereClause(new List<string> { "NAME", "", "POP" }));
            Assert.Equal("a", WhereClause.CombineWhereClause("a", ""));
            // Each distinct value gives one equality clause, in the order shown. An unknown field
            // gives null.
            Assert.Equal(new[] { "NAME = 'O''Neil'", "NAME = 'Oslo'" }, WhereClause.GetWhereClauseList(path, "NAME"));
            Assert.Equal(new[] { "POP = 5", "POP = 7", "POP = 9" }, WhereClause.GetWhereClauseList(path, "POP"));
            Assert.Null(WhereClause.GetWhereClauseList(path, "NONE"));
        }
    }

    [Fact]
    public void SpatialFiltersCombineARelationWithAWhereClause()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "in" }), (NtsPt(1.5, 1.5), new { NAME = "other" }), (NtsPt(8, 8), new { NAME = "in" }));
            // The square from 0,0 to 2,2 holds the points at 1,1 and 1.5,1.5. The where clause
            // drops "other", and the point at 8,8 lies outside, which leaves a count of 1.
            var filter = WhereClause.CreatSpatialFilter(Rect(0, 0, 2, 2), esriSpatialRelEnum.esriSpatialRelIntersects, "NAME = 'in'");
            Assert.Equal(1, FeatureClass.RecordCount(t["a.shp"], filter));
        }
    }
}
