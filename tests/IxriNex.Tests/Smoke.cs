using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex;
using Xunit;

public class Smoke
{
    [Fact]
    public void Works()
    {
        string dir = Path.Combine(Path.GetTempPath(), "smoke" + System.Guid.NewGuid().ToString("N"));
        var sr = new SpatialReferenceEnvironmentClass().CreateGeographicCoordinateSystem(4326);
        var fc = FeatureClass.CreatEmptyFeatureClass(dir + "\\a.gdb\\roads", sr, esriGeometryType.esriGeometryPolygon, out string msg);
        Assert.True(fc != null, msg);
        var f = fc.CreateFeature();
        var poly = Geometry_().IxriNexPolygon();
        f.Shape = poly; f.Store();
        Assert.Equal(1, FeatureClass.RecordCount(dir + "\\a.gdb\\roads", null));
        Assert.Equal(100, IxriNex.Geometry.Polygon.GetFeatureArea((IPolygon)fc.GetFeature(f.OID).Shape), 6);
        var shp = FeatureClass.CreatEmptyFeatureClass(dir + "\\a.gdb\\roads", dir + "\\s\\copy.shp", out msg);
        Assert.True(shp != null, msg);
        Assert.True(Feature.CopyFeatures(dir + "\\a.gdb\\roads", dir + "\\s\\copy.shp", new Field.SimpleFieldMappings(), out msg), msg);
        Assert.True(File.Exists(Path.Combine(dir, "s", "copy.shp")));
        Assert.Equal(1, TableAndFeatureClass.RecordCount(dir + "\\s\\copy.shp"));
    }
    static Smoke Geometry_() => new Smoke();
    IPolygon IxriNexPolygon()
    {
        IPointCollection pc = new MultipointClass();
        foreach (var (x, y) in new[] { (0.0, 0.0), (0.0, 10.0), (10.0, 10.0), (10.0, 0.0) }) { var p = new PointClass(); p.PutCoords(x, y); pc.AddPoint(p); }
        return IxriNex.Geometry.Polygon.CreatPolygonByPoints(pc);
    }
}
