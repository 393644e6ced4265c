/*
 * Tests how IxriNex describes, counts and creates datasets. Paths point into a file geodatabase or
 * a shapefile folder, a middle segment names a feature dataset, and several paths can be joined
 * with ';'. Depending on the method, a missing path in a list is skipped or fails the whole list.
 */
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex;
using Xunit;
using static Data;

public class CreateTests
{
    [Fact]
    public void DatasetsAreDescribed()
    {
        using (var t = new TempDir())
        {
            var parcels = NewFeatureClass(t["g.gdb\\parcels"], esriGeometryType.esriGeometryPolygon);
            Shapefile(t.Local("s", "wells.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "w" }));
            // An ASCII grid written inside the .gdb folder is read as a raster, and its integer
            // cells 1 and 2 are expected to give PT_LONG.
            File.WriteAllText(t.Local("g.gdb", "dem.asc"), "ncols 2\nnrows 1\nxllcorner 0\nyllcorner 0\ncellsize 1\n1 2\n");
            Assert.Equal("parcels", FeatureClass.GetFeatureClassName(parcels));
            // A null class gives an empty name rather than an exception.
            Assert.Equal("", FeatureClass.GetFeatureClassName(null));
            Assert.Equal("parcels", Table.GetTableName(Table.GetTableByPath(t["g.gdb\\parcels"])));
            // The missing shapefile in the middle is skipped, so three paths give two types.
            Assert.Equal(new[] { esriGeometryType.esriGeometryPolygon, esriGeometryType.esriGeometryPoint },
                FeatureClass.GetFeatureClassGeoType(t["g.gdb\\parcels"] + ";" + t["missing.shp"] + ";" + t["s\\wells.shp"]).ToArray());
            // File geodatabase polygons name their geometry field Shape and their area field
            // Shape_Area.
            Assert.Equal("Shape", Field.GetShapeFieldName(t["g.gdb\\parcels"]));
            Assert.Equal("Shape_Area", Field.GetShapeAreaFieldName(t["g.gdb\\parcels"]));
            Assert.Equal(rstPixelType.PT_LONG, Raster.GetRasterGeoType(t["g.gdb\\dem"]));
        }
    }

    [Fact]
    public void RecordsAreCountedOverAListWithFilters()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "x" }), (NtsPt(5, 5), new { NAME = "y" }));
            Shapefile(t.Local("b.shp"), Wgs84Prj, (NtsPt(1.5, 1.5), new { NAME = "x" }));
            string both = t["a.shp"] + ";" + t["b.shp"];
            Assert.Equal(3, FeatureClass.RecordCount(both, null));
            // The 0–2 box holds (1,1) from a.shp and (1.5,1.5) from b.shp, but not (5,5).
            Assert.Equal(2, FeatureClass.RecordCount(both, WhereClause.CreatSpatialFilter(Rect(0, 0, 2, 2), esriSpatialRelEnum.esriSpatialRelIntersects)));
            // One missing path makes the whole count -1, and a where clause naming a nonexistent
            // field does the same.
            Assert.Equal(-1, FeatureClass.RecordCount(both + ";" + t["c.shp"], null));
            Assert.Equal(2, TableAndFeatureClass.RecordCount(both, "NAME = 'x'"));
            Assert.Equal(-1, TableAndFeatureClass.RecordCount(both, "NOFIELD = 'x'"));
        }
    }

    [Fact]
    public void SpatialReferencesAreReadAndProjectedOnesRecognised()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("geo.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "x" }));
            Shapefile(t.Local("gk.shp"), Cgcs2000Gk117Prj, (NtsPt(500000, 4000000), new { NAME = "x" }));
            var list = SpatialReference.GetSpatialReference(t["geo.shp"] + ";" + t["gk.shp"]);
            Assert.Equal(4326, list[0].FactoryCode);
            // The Gauss-Krüger reference is projected, so its geographic base is reached through
            // IProjectedCoordinateSystem.
            Assert.Equal(4490, ((IProjectedCoordinateSystem)list[1]).GeographicCoordinateSystem.FactoryCode);
            Assert.True(SpatialReference.IsSrProject(t["gk.shp"]));
            // IsSrProject is true only when every path exists and is projected. A mixed list, a
            // missing path or an empty string all give false.
            Assert.False(SpatialReference.IsSrProject(t["geo.shp"] + ";" + t["gk.shp"]));
            Assert.False(SpatialReference.IsSrProject(t["gk.shp"] + ";" + t["none.shp"]));
            Assert.False(SpatialReference.IsSrProject(""));
            Assert.Null(SpatialReference.GetSpatialReference(""));
        }
    }

    [Fact]
    public void FeatureClassesAreCreatedInDatasetsFromTemplatesAndAsAnnotation()
    {
        using (var t = new TempDir())
        {
            // The FD segment creates a feature dataset with the given reference, and the class is
            // created inside it.
            var fc = FeatureClass.CreatEmptyFeatureClass(t["g.gdb\\FD\\parcels"], Wgs84, esriGeometryType.esriGeometryPolygon, out string msg);
            Assert.Equal("创建要素类成功", msg);
            Assert.Equal("FD", fc.FeatureDataset.Name);
            Assert.Equal(4326, ((IGeoDataset)fc.FeatureDataset).SpatialReference.FactoryCode);

            Shapefile(t.Local("s", "wells.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "w", DEPTH = 12.5 }));
            // Copying from a template keeps the geometry type and fields but no features, and
            // creates FD2 along the way.
            var copy = FeatureClass.CreatEmptyFeatureClass(t["s\\wells.shp"], t["g.gdb\\FD2\\wells"], out msg);
            Assert.True(copy != null, msg);
            Assert.Equal("FD2", copy.FeatureDataset.Name);
            Assert.Equal(esriGeometryType.esriGeometryPoint, copy.ShapeType);
            Assert.True(copy.FindField("NAME") >= 0 && copy.FindField("DEPTH") >= 0);
            Assert.Equal(0, copy.FeatureCount(null));
            Assert.Null(FeatureClass.CreatEmptyFeatureClass(t["s\\none.shp"], t["g.gdb\\x"], out msg));
            Assert.Equal("创建要素类失败：未找到模板要素类", msg);

            var anno = FeatureClass.CreatEmptyFeatureClass(t["g.gdb\\FD\\labels"], Wgs84, esriGeometryType.esriGeometryPolygon, out msg,
                esriFeatureType.esriFTAnnotation, 2000, (esriUnits)9);
            Assert.True(anno != null, msg);
            // The annotation class gets its geometry field named SHAPE.
            Assert.Equal("SHAPE", anno.ShapeFieldName);
            // It is reopened by path without the FD segment and keeps the reference scale 2000 and
            // the units given at creation.
            FeatureClass.GetAnnotationReferenceScaleAndUnits(FeatureClass.GetFeatureClassByPath(t["g.gdb\\labels"]), out double scale, out esriUnits units);
            Assert.Equal((2000d, (esriUnits)9), (scale, units));
            // An annotation copy keeps the template's reference scale, while a point shapefile is
            // refused as an annotation template.
            var annoCopy = FeatureClass.CreatEmptyFeatureClass(t["g.gdb\\labels"], t["g.gdb\\labels2"], out msg, esriFeatureType.esriFTAnnotation);
            FeatureClass.GetAnnotationReferenceScaleAndUnits(annoCopy, out scale, out units);
            Assert.Equal(2000d, scale);
            Assert.Null(FeatureClass.CreatEmptyFeatureClass(t["s\\wells.shp"], t["g.gdb\\labels3"], out msg, esriFeatureType.esriFTAnnotation));
            Assert.Contains("not an annotation class", msg);
        }
    }

    [Fact]
    public void TablesAreCreatedEmptyOrFromATemplateButNotInADataset()
    {
        using (var t = new TempDir())
        {
            var table = Table.CreatEmptyTable(t["g.gdb\\t"], out string msg);
            Assert.Equal("创建表成功", msg);
            Field.AddField(table, new Field.FieldParamDto { 字段名称 = "CODE", 字段别名 = "代码", 字段类型 = esriFieldType.esriFieldTypeString, 字段长度 = 8, 允许为空 = true }, out msg);
            var copy = Table.CreatEmptyTable(t["g.gdb\\t"], t["g.gdb\\t2"], out msg);
            Assert.True(copy != null, msg);
            Assert.True(copy.FindField("CODE") >= 0);
            // A table cannot go into a feature dataset, whether it is created empty or from a
            // template.
            Assert.Null(Table.CreatEmptyTable(t["g.gdb\\FD\\t2"], out msg));
            Assert.Equal("创建表失败：无法在数据集中创建表。请指定非数据集的路径", msg);
            Assert.Null(Table.CreatEmptyTable(t["g.gdb\\t"], t["g.gdb\\FD\\t2"], out msg));
            // The refused copy to FD\t2 leaves the earlier root-level t2 in place.
            Assert.True(Table.CheckIsExistTable(t["g.gdb\\t2"]));
            Assert.Null(Table.CreatEmptyTable(t["g.gdb\\none"], t["g.gdb\\t4"], out msg));
            Assert.Equal("创建表失败：未找到模板表", msg);
        }
    }
}
