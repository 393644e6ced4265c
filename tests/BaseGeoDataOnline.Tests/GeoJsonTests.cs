/*
 * Converts ArcObjects features and geometries to GeoJSON.Net objects and checks that their
 * coordinates come out in BD-09. Results are serialized with Json.NET and parsed back to JObject,
 * so the assertions read the JSON as it would be sent. Gk117 builds a Gauss-Krüger reference from
 * a throwaway shapefile, and RecordTests reuses it.
 */
using System.Linq;
using BaseGeoDataOnline.BLL;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Support;
using static Data;

public class GeoJsonTests
{
    /// <summary>The spatial reference of a shapefile whose .prj is Gauss-Krüger, zone CM 117°E, on CGCS2000.</summary>
    public static ISpatialReference Gk117(TempDir t)
    {
        // The single feature is there only so the shapefile, and with it its .prj, gets written;
        // the reference is then read back through the add-in's own loader.
        Shapefile(t.Path + "/gk.shp", Cgcs2000Gk117Prj, (NtsPt(500000, 4000000), new { NAME = "x" }));
        return ((IGeoDataset)GeoWorkBLL.GetFeatureClassByPath(t["gk.shp"])).SpatialReference;
    }

    [Fact]
    public void ShapesBecomeGeoJsonInBd09()
    {
        using (var t = new TempDir())
        {
            var fc = FeatureClass(t["g.gdb\\zones"], esriGeometryType.esriGeometryPolygon, Gcs(4326), "NAME");
            // The second ring lies inside the first and becomes its hole, while the third lies
            // apart from both. The result must therefore be a MultiPolygon whose first polygon has
            // two rings of five positions each.
            var polygon = Ring((116, 39), (116, 40), (117, 40), (117, 39), (116, 39));
            ((IGeometryCollection)polygon).AddGeometry(Ring((116.2, 39.2), (116.4, 39.2), (116.4, 39.4), (116.2, 39.4), (116.2, 39.2)), System.Type.Missing, System.Type.Missing);
            ((IGeometryCollection)polygon).AddGeometry(Ring((118, 39), (118, 40), (119, 40), (118, 39)), System.Type.Missing, System.Type.Missing);
            int id = Add(fc, polygon, ("NAME", "z"));
            var json = JObject.Parse(JsonConvert.SerializeObject(FCtoGeoJsonBLL.CreateJsonFeature(fc.GetFeature(id), fc.FindField("NAME"))));
            Assert.Equal(("Feature", "z", "MultiPolygon"), ((string)json["type"], (string)json["properties"]["name"], (string)json["geometry"]["type"]));
            var first = json["geometry"]["coordinates"][0];
            Assert.Equal((2, 5), (first.Count(), first[0].Count()));
            // This vertex lies at 116°E before conversion, and the BD-09 offset must move it 0.005
            // to 0.02 degrees east without opening the ring.
            Assert.InRange((double)first[0][0][0], 116.005, 116.02);
            Assert.Equal((double)first[0][0][0], (double)first[0][4][0]);

            var line = (IPointCollection)new PolylineClass();
            foreach (var p in new[] { Pt(116, 39), Pt(116.5, 39.5), Pt(117, 39) }) line.AddPoint(p);
            ((IGeometry)line).SpatialReference = Gcs(4326);
            // One path gives a LineString, and adding a second path turns the same polyline into a
            // MultiLineString.
            var lineJson = JObject.Parse(JsonConvert.SerializeObject(FCtoGeoJsonBLL.CreateGeometryObjectFromEsriGeometry((IGeometry)line)));
            Assert.Equal(("LineString", 3), ((string)lineJson["type"], lineJson["coordinates"].Count()));
            ((IGeometryCollection)line).AddGeometry(Polyline(Pt(120, 30), Pt(121, 31)), System.Type.Missing, System.Type.Missing);
            Assert.Equal("MultiLineString", (string)JObject.Parse(JsonConvert.SerializeObject(FCtoGeoJsonBLL.CreateGeometryObjectFromEsriGeometry((IGeometry)line)))["type"]);

            IPointCollection points = new MultipointClass();
            points.AddPoint(Pt(116, 39));
            // A multipoint with a single point collapses to a GeoJSON Point.
            Assert.IsType<GeoJSON.Net.Geometry.Point>(FCtoGeoJsonBLL.CreateGeometryObjectFromEsriGeometry((IGeometry)points));
            points.AddPoint(Pt(117, 39));
            Assert.IsType<MultiPoint>(FCtoGeoJsonBLL.CreateGeometryObjectFromEsriGeometry((IGeometry)points));

            // A projected layer's point is taken to its geographic system first: on the CM 117°E meridian at about 36.1°N.
            var gk = Pt(500000, 4000000);
            gk.SpatialReference = Gk117(t);
            var bd = ((GeoJSON.Net.Geometry.Point)FCtoGeoJsonBLL.CreateGeometryObjectFromEsriGeometry(gk)).Coordinates;
            // Subtracting 117 isolates the BD-09 shift in longitude.
            Assert.InRange(bd.Longitude - 117, 0.005, 0.02);
            Assert.InRange(bd.Latitude, 36.1, 36.2);
        }
    }

    /// <summary>
    /// Builds one path that has no spatial reference.
    /// </summary>
    static IGeometry Polyline(params IPoint[] points)
    {
        var line = (IPointCollection)new PolylineClass();
        foreach (var p in points) line.AddPoint(p);
        return (IGeometry)line;
    }
}
