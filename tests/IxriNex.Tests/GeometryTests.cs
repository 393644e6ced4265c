/*
 * Tests the geometry helpers on ArcObjects geometries built in code, and on feature classes and a
 * raster written into a temporary folder. Points turns coordinate pairs into a multipoint
 * collection, which the polygon and polyline builders use. The tests cover construction, measures
 * and spatial relations of single shapes, and buffering. They also cover nearest-feature lookups
 * with optional filters, overlap areas summed per value with the uncovered remainder, and raster
 * cell sampling at points and under a polygon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex;
using IxriNex.Geometry;
using Xunit;
using static Data;

public class GeometryTests
{
    /// <summary>
    /// Called with no pairs, it gives an empty collection, which is used to show that building a
    /// polygon from no points throws.
    /// </summary>
    static IPointCollection Points(params (double x, double y)[] xy)
    {
        IPointCollection points = new MultipointClass();
        foreach (var (x, y) in xy) points.AddPoint(Pt(x, y));
        return points;
    }

    [Fact]
    public void GeometriesAreBuiltFromPoints()
    {
        var square = Polygon.CreatPolygonByPoints(Points((0, 0), (0, 10), (10, 10), (10, 0)));
        // Four corners come back as five points, because the ring is closed by repeating the first
        // point.
        Assert.Equal(5, IxriNex.Geometry.Point.PointCount(square));
        // The vertex order sets the sign: (0,0),(0,10),(10,10),(10,0) gives +100, and the reverse
        // order below gives -100.
        Assert.Equal(100, Polygon.GetFeatureArea(square), 9);
        Assert.Equal(-100, Polygon.GetFeatureArea(Polygon.CreatPolygonByPoints(Points((0, 0), (10, 0), (10, 10), (0, 10), (0, 0)))), 9);
        // The polyline has two legs of 10 each, so its length is 20.
        Assert.Equal(20, Polyline.CreatPolylineByPoints(Points((0, 0), (0, 10), (10, 10))).Length, 9);
        ILine line = new LineClass();
        line.PutCoords(Pt(0, 0), Pt(3, 4));
        var polyline = Polyline.LineToPolyline(line);
        Assert.Equal(5, polyline.Length, 9);
        // The single segment becomes a two-point polyline of length 5.
        Assert.Equal(2, IxriNex.Geometry.Point.GetPoints(polyline).PointCount);
        Assert.ThrowsAny<Exception>(() => Polygon.CreatPolygonByPoints(Points()));
    }

    [Fact]
    public void PointsAndLinesAreConstructed()
    {
        var between = IxriNex.Geometry.Point.GetPointBetween2PointsByDistance(Pt(0, 0), Pt(10, 0), 4);
        // The point lies 4 along the line from the first point.
        Assert.Equal((4d, 0d), (between.X, between.Y));
        ILine line = new LineClass();
        line.PutCoords(Pt(0, 0), Pt(3, 4));
        var longer = Polyline.ExtendLine(line, 5);
        // Both ends move out by 5 along the 3-4-5 direction, which is (3,4) each way, so (0,0)
        // becomes (-3,-4) and (3,4) becomes (6,8).
        Assert.Equal((-3, -4, 6, 8), (Math.Round(longer.FromPoint.X, 9), Math.Round(longer.FromPoint.Y, 9), Math.Round(longer.ToPoint.X, 9), Math.Round(longer.ToPoint.Y, 9)));
        var across = Polyline.CreatePerpendicularBisector(Pt(0, 0), Pt(10, 0), 2);
        // The result is a segment through the second point (10,0), perpendicular to the input,
        // reaching 2 to each side.
        Assert.Equal((10, -2, 10, 2), (Math.Round(across.FromPoint.X, 9), Math.Round(across.FromPoint.Y, 9), Math.Round(across.ToPoint.X, 9), Math.Round(across.ToPoint.Y, 9)));
    }

    [Fact]
    public void TwoGeometriesAreMeasuredAndCompared()
    {
        var a = Rect(0, 0, 10, 10);
        // Two 10-unit squares offset by 5 overlap in a 5 by 5 square, area 25.
        Assert.Equal(25, Polygon.Intersection(a, Rect(5, 5, 15, 15)), 9);
        Assert.Equal(25, Polygon.Intersection(a, Rect(5, 5, 15, 15), out IGeometry overlap), 9);
        Assert.Equal(esriGeometryType.esriGeometryPolygon, overlap.GeometryType);
        // Erasing that overlap leaves 100 - 25 = 75.
        Assert.Equal(75, Polygon.Erase(a, Rect(5, 5, 15, 15), out IGeometry rest), 9);
        Assert.Equal(75, ((IArea)rest).Area, 9);
        // Squares that share only an edge overlap with zero area.
        Assert.Equal(0, Polygon.Intersection(a, Rect(10, 0, 20, 10)), 9);
        var centre = Polygon.GetCenter(Rect(0, 0, 4, 2));
        Assert.Equal((2d, 1d), (centre.X, centre.Y));
        // The shared edge is 10 long; squares that don't meet give 0.
        Assert.Equal(10, IxriNex.Geometry.Geometry.GetBoundLen(a, Rect(10, 0, 20, 10)), 9);
        Assert.Equal(0, IxriNex.Geometry.Geometry.GetBoundLen(a, Rect(20, 0, 30, 10)));
        var crossing = Polyline.CreatPolylineByPoints(Points((-5, 5), (15, 5)));
        Assert.True(IxriNex.Geometry.Geometry.CheckRelation(a, Rect(2, 2, 3, 3), IxriNex.Geometry.Geometry.GeoRelationship.Contain));
        Assert.True(IxriNex.Geometry.Geometry.CheckRelation(crossing, a, IxriNex.Geometry.Geometry.GeoRelationship.Cross));
        // Squares that share the x=10 edge count as BoundTouch.
        Assert.True(IxriNex.Geometry.Geometry.CheckRelation(a, Rect(10, 0, 20, 10), IxriNex.Geometry.Geometry.GeoRelationship.BoundTouch));
        // Equal holds for the same square drawn from a different starting vertex.
        Assert.True(IxriNex.Geometry.Geometry.CheckRelation(a, Polygon.CreatPolygonByPoints(Points((10, 0), (0, 0), (0, 10), (10, 10))), IxriNex.Geometry.Geometry.GeoRelationship.Equal));
        Assert.False(IxriNex.Geometry.Geometry.CheckRelation(a, Rect(2, 2, 3, 3), IxriNex.Geometry.Geometry.GeoRelationship.Equal));
    }

    [Fact]
    public void BuffersGrowTheGeometryOrReturnItForZero()
    {
        var point = Pt(1, 1);
        // A distance of zero returns the very same object.
        Assert.Same(point, DeBug.Buff(point, 0, 10));
        var circle = DeBug.Buff(point, 2, 10);
        // The radius-2 buffer is a polygon whose area lies between 12.4 and the exact circle area,
        // 4π ≈ 12.57.
        Assert.InRange(((IArea)circle).Area, 12.4, Math.PI * 4);
        // (2.9,1) is 1.9 from the centre, inside the radius of 2.
        Assert.True(((IRelationalOperator)circle).Contains(Pt(2.9, 1)));
    }

    [Fact]
    public void TheNearestFeatureAndItsValuesAreFound()
    {
        using (var t = new TempDir())
        {
            var wells = NewFeatureClass(t["g.gdb\\wells"], esriGeometryType.esriGeometryPoint, ("NAME", esriFieldType.esriFieldTypeString), ("DEPTH", esriFieldType.esriFieldTypeDouble));
            // The wells lie 20, 3 and 2 beyond the zone's edge at x=10, and the closest one has no
            // NAME.
            Add(wells, Pt(30, 5), ("NAME", "far"), ("DEPTH", 1.0));
            Add(wells, Pt(13, 5), ("NAME", "near"), ("DEPTH", 2.0));
            Add(wells, Pt(12, 5), ("DEPTH", 3.0));
            var zone = Rect(0, 0, 10, 10);
            // (13,5) is 3 beyond the edge at x=10.
            Assert.Equal(3, FeatureDistance.GetDistance(zone, Pt(13, 5)), 9);
            var onEdge = FeatureDistance.GetNearestPoint(Pt(13, 5), zone);
            // The closest point on the zone boundary is (10,5).
            Assert.Equal((10d, 5d), (onEdge.X, onEdge.Y));
            var nearest = FeatureDistance.FindNearestPoint(zone, wells);
            // The nearest well overall is the unnamed one at (12,5).
            Assert.Equal((12d, 5d), (nearest.X, nearest.Y));
            Assert.Null(FeatureDistance.FindNearestPoint(zone, wells, "NAME = 'none'"));
            // Asking for NAME and DEPTH gives the well 3 away, "near", rather than the closer
            // unnamed well.
            Assert.Equal(3, FeatureDistance.FindNearestValue(zone, wells, out List<object> values, new List<string> { "NAME", "DEPTH" }), 9);
            Assert.Equal(new object[] { "near", 2.0 }, values);
            // Asking only for DEPTH gives the closer well, at distance 2, with depth 3.0.
            Assert.Equal(2, FeatureDistance.FindNearestValue(zone, wells, out object depth, "DEPTH"), 9);
            Assert.Equal(3.0, depth);
            // When no feature passes the filter, the result is -1 and values is null.
            Assert.Equal(-1, FeatureDistance.FindNearestValue(zone, wells, out values, new List<string> { "NAME" }, "DEPTH > 5"));
            Assert.Null(values);
        }
    }

    [Fact]
    public void OverlapAreasAreSummedPerValueWithTheUncoveredRest()
    {
        using (var t = new TempDir())
        {
            var landuse = NewFeatureClass(t["g.gdb\\landuse"], esriGeometryType.esriGeometryPolygon, ("KIND", esriFieldType.esriFieldTypeString), ("CODE", esriFieldType.esriFieldTypeInteger));
            Add(landuse, Rect(0, 0, 5, 5), ("KIND", "farm"), ("CODE", 1));
            Add(landuse, Rect(5, 0, 10, 5), ("KIND", "farm"), ("CODE", 1));
            Add(landuse, Rect(0, 5, 5, 10), ("KIND", "wood"), ("CODE", 2));
            Add(landuse, Rect(10, 0, 20, 10), ("KIND", "touching"), ("CODE", 3));
            var zone = Rect(0, 0, 10, 10);
            // The true flag adds an entry for the part of the zone that no feature covers.
            var byList = FeatureInterset.GetIntersetValue(zone, landuse, new List<string> { "KIND", "CODE" }, "", true);
            // There are three keys: the two farm squares merge into one, wood is another, and the
            // uncovered rest is the third; the touching square shares only an edge and adds
            // nothing.
            Assert.Equal(3, byList.Count);
            // The two farm squares give 5×5 + 5×5 = 50.
            Assert.Equal(50, byList.Single(e => "farm".Equals(e.Key[0])).Value, 9);
            Assert.Equal(25, byList.Single(e => "wood".Equals(e.Key[0])).Value, 9);
            // The uncovered 5×5 square at the top right, area 25, is keyed by DBNull in every
            // position.
            Assert.Equal(25, byList.Single(e => e.Key.All(v => v == DBNull.Value)).Value, 9);
            var byValue = FeatureInterset.GetIntersetValue(zone, landuse, "KIND", "CODE < 3", true);
            Assert.Equal((50d, 25d, 25d), (Math.Round(byValue["farm"], 9), Math.Round(byValue["wood"], 9), Math.Round(byValue[DBNull.Value], 9)));
            // Without the flag there is no DBNull key.
            Assert.False(FeatureInterset.GetIntersetValue(zone, landuse, "KIND").ContainsKey(DBNull.Value));
            // The edge shared at x=10 is 10 long.
            Assert.Equal(10, FeatureInterset.GetIntersetLength(zone, landuse, "KIND = 'touching'"), 9);
        }
    }

    [Fact]
    public void RasterValuesAreSampledAtPointsAndInsideAPolygon()
    {
        using (var t = new TempDir())
        {
            Directory.CreateDirectory(t.Local("g.gdb"));
            // A 3 by 2 grid of 10-unit cells starting at (0,0), with rows listed top first. The
            // top row (y 10–20) holds 1 2 2, and the bottom row (y 0–10) holds 3, NoData, 2.
            File.WriteAllText(t.Local("g.gdb", "dem.asc"), "ncols 3\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 10\nNODATA_value -9999\n1 2 2\n3 -9999 2\n");
            IRaster2 raster = Raster.GetRaster2ByPath(t["g.gdb\\dem"], out WorkSpace.WorkSpaceType type);
            Assert.Equal(WorkSpace.WorkSpaceType.Gdb, type);
            // (5,5) falls in the bottom-left cell, which holds 3.
            Assert.Equal(3, IxriNex.Geometry.Point.GetPointPixelValue(raster, Pt(5, 5)));
            // (15,5) is the NoData cell and (45,5) lies outside the grid, so both give null.
            Assert.Null(IxriNex.Geometry.Point.GetPointPixelValue(raster, Pt(15, 5)));
            Assert.Null(IxriNex.Geometry.Point.GetPointPixelValue(raster, Pt(45, 5)));
            var counts = IxriNex.Geometry.Point.GetPointsPixelValue(Points((5, 15), (15, 15), (25, 5), (15, 5)), raster);
            // (5,15) gives 1, (15,15) and (25,5) give 2, and the NoData point (15,5) is left out
            // of the counts.
            Assert.Equal(new Dictionary<object, int> { { 1, 1 }, { 2, 2 } }, counts);
            var inside = FeatureInterset.GetIntersetPixelValue(Rect(0, 10, 20, 20), raster);
            // The rectangle covers the two top-left cells, with values 1 and 2, and both values
            // get the same count.
            Assert.Equal(new Dictionary<object, int> { { 1, 32 }, { 2, 32 } }, inside);
            Assert.Null(Raster.GetRasterByPath(t["g.gdb\\none"]));
            File.WriteAllText(t.Local("g.gdb", "dem.prj"), Cgcs2000Gk117Prj);
            // Once a .prj file is written next to the grid, the raster is reported as projected.
            Assert.True(IxriNex.SpatialReference.IsSrProject(t["g.gdb\\dem"]));
        }
    }
}
