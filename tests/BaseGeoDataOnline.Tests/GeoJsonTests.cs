using System.IO;
using System.Linq;
using BaseGeoDataOnline.BLL;
using BaseGeoDataOnline.Helper;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Support;

public class GeoJsonTests
{
    public const string Gk117Prj = "PROJCS[\"CGCS2000_3_Degree_GK_CM_117E\",GEOGCS[\"GCS_China_Geodetic_Coordinate_System_2000\",DATUM[\"D_China_2000\",SPHEROID[\"CGCS2000\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Gauss_Kruger\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",117.0],PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";

    /// <summary>The spatial reference of a shapefile whose .prj is Gauss-Krüger, zone CM 117°E, on CGCS2000.</summary>
    public static ISpatialReference Gk117(TempDir t)
    {
        File.WriteAllText(t.Path + "/gk.prj", Gk117Prj);
        var point = new NetTopologySuite.Features.Feature(new NetTopologySuite.Geometries.Point(500000, 4000000), new NetTopologySuite.Features.AttributesTable { { "NAME", "x" } });
        NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(new[] { point }, t.Path + "/gk.shp", Gk117Prj);
        return ((IGeoDataset)GeoWorkBLL.GetFeatureClassByPath(t["gk.shp"])).SpatialReference;
    }

    [Fact]
    public void Wgs84AndBd09ConvertBothWays()
    {
        var bd = TransProjectHelper2.Wgs84_To_bd09(new Position(39.9087, 116.3975));
        // In Beijing BD-09 lies about 0.0127° east and 0.0074° north of WGS84.
        Assert.InRange(bd.Longitude - 116.3975, 0.0120, 0.0135);
        Assert.InRange(bd.Latitude - 39.9087, 0.0065, 0.0080);
        var back = TransProjectHelper2.Bd09_To_Wgs84(bd);
        Assert.Equal(116.3975, back.Longitude, 5);
        Assert.Equal(39.9087, back.Latitude, 5);
        var abroad = TransProjectHelper2.Bd09_To_Wgs84(TransProjectHelper2.Wgs84_To_bd09(new Position(48.85, 2.35)));
        Assert.Equal((48.85, 2.35), (System.Math.Round(abroad.Latitude, 5), System.Math.Round(abroad.Longitude, 5)));
    }

    [Fact]
    public void ProjectedCoordinatesConvertToAndFromGeographicOnes()
    {
        using (var t = new TempDir())
        {
            var gk = Gk117(t);
            var onMeridian = TransProjectHelper2.ProjectedToGeographic(gk, new Position(4000000, 500000));
            Assert.Equal(117, onMeridian.Longitude, 9);
            Assert.InRange(onMeridian.Latitude, 36.1, 36.2);
            var degreeEast = TransProjectHelper2.GeographicToProjected(Gcs(4326), gk, new Position(0, 118));
            Assert.InRange(degreeEast.Longitude, 611319, 611330);
            Assert.Equal(0, degreeEast.Latitude, 6);
            var back = TransProjectHelper2.GeographicToProjected(Gcs(4326), gk, onMeridian);
            Assert.Equal((500000d, 4000000d), (System.Math.Round(back.Longitude, 3), System.Math.Round(back.Latitude, 3)));
            var same = new Position(39, 116);
            Assert.Same(same, TransProjectHelper2.ProjectedToGeographic(Gcs(4490), same));
            Assert.Same(same, TransProjectHelper2.ProjectedToGeographic(null, same));
        }
    }

    [Fact]
    public void ShapesBecomeGeoJsonInBd09()
    {
        using (var t = new TempDir())
        {
            var fc = FeatureClass(t["g.gdb\\zones"], esriGeometryType.esriGeometryPolygon, Gcs(4326), "NAME");
            var polygon = Ring((116, 39), (116, 40), (117, 40), (117, 39), (116, 39));
            ((IGeometryCollection)polygon).AddGeometry(Ring((116.2, 39.2), (116.4, 39.2), (116.4, 39.4), (116.2, 39.4), (116.2, 39.2)), System.Type.Missing, System.Type.Missing);
            ((IGeometryCollection)polygon).AddGeometry(Ring((118, 39), (118, 40), (119, 40), (118, 39)), System.Type.Missing, System.Type.Missing);
            int id = Add(fc, polygon, ("NAME", "z"));
            var json = JObject.Parse(JsonConvert.SerializeObject(FCtoGeoJsonBLL.CreateJsonFeature(fc.GetFeature(id), fc.FindField("NAME"))));
            Assert.Equal(("Feature", "z", "MultiPolygon"), ((string)json["type"], (string)json["properties"]["name"], (string)json["geometry"]["type"]));
            var first = json["geometry"]["coordinates"][0];
            Assert.Equal((2, 5), (first.Count(), first[0].Count()));
            Assert.InRange((double)first[0][0][0], 116.005, 116.02);
            Assert.Equal((double)first[0][0][0], (double)first[0][4][0]);

            var line = (IPointCollection)new PolylineClass();
            foreach (var p in new[] { Pt(116, 39), Pt(116.5, 39.5), Pt(117, 39) }) line.AddPoint(p);
            ((IGeometry)line).SpatialReference = Gcs(4326);
            var lineJson = JObject.Parse(JsonConvert.SerializeObject(FCtoGeoJsonBLL.CreateGeometryObjectFromEsriGeometry((IGeometry)line)));
            Assert.Equal(("LineString", 3), ((string)lineJson["type"], lineJson["coordinates"].Count()));
            ((IGeometryCollection)line).AddGeometry(Polyline(Pt(120, 30), Pt(121, 31)), System.Type.Missing, System.Type.Missing);
            Assert.Equal("MultiLineString", (string)JObject.Parse(JsonConvert.SerializeObject(FCtoGeoJsonBLL.CreateGeometryObjectFromEsriGeometry((IGeometry)line)))["type"]);

            IPointCollection points = new MultipointClass();
            points.AddPoint(Pt(116, 39));
            Assert.IsType<GeoJSON.Net.Geometry.Point>(FCtoGeoJsonBLL.CreateGeometryObjectFromEsriGeometry((IGeometry)points));
            points.AddPoint(Pt(117, 39));
            Assert.IsType<MultiPoint>(FCtoGeoJsonBLL.CreateGeometryObjectFromEsriGeometry((IGeometry)points));
        }
    }

    static IGeometry Polyline(params IPoint[] points)
    {
        var line = (IPointCollection)new PolylineClass();
        foreach (var p in points) line.AddPoint(p);
        return (IGeometry)line;
    }
}
