// Stand-in for ArcObjects' geometry classes (ArcObjects cannot be had here). The classes hold their
// coordinates; buffer, overlay, relations, distance and centroids are handed on to NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.Operation.Distance;
using NetTopologySuite.Simplify;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>One vertex; Z is NaN when the geometry has none.</summary>
    internal struct V
    {
        public double X, Y, Z;
        public V(double x, double y, double z = double.NaN) { X = x; Y = y; Z = z; }
        public bool Same(V o) => X == o.X && Y == o.Y;
    }

    /// <summary>Shared state of every geometry: parts of vertices and the spatial reference.</summary>
    public abstract class GeometryBase : IGeometry, IClone, ITopologicalOperator2, ITopologicalOperator3,
        IRelationalOperator, IProximityOperator, IZAware
    {
        internal static readonly GeometryFactory Factory = new GeometryFactory();
        internal List<List<V>> Parts = new List<List<V>>();
        internal ISpatialReference Sr;
        internal bool HasZ;

        public abstract esriGeometryType GeometryType { get; }
        public virtual bool IsEmpty => Parts.All(p => p.Count == 0);
        public ISpatialReference SpatialReference { get => Sr; set => Sr = value; }
        public IEnvelope Envelope
        {
            get
            {
                var all = Parts.SelectMany(p => p).Where(v => !double.IsNaN(v.X)).ToList();
                return all.Count == 0 ? new EnvelopeClass(double.NaN, double.NaN, double.NaN, double.NaN)
                    : new EnvelopeClass(all.Min(v => v.X), all.Max(v => v.X), all.Min(v => v.Y), all.Max(v => v.Y));
            }
        }
        public void Project(ISpatialReference newReferenceSystem)
        {
            SpatialReferences.Transform(Sr, newReferenceSystem, Parts);
            Sr = newReferenceSystem;
        }
        public IClone Clone()
        {
            var copy = (GeometryBase)MemberwiseClone();
            copy.Parts = Parts.Select(p => new List<V>(p)).ToList();
            return copy;
        }

        internal abstract NtsGeometry ToNts();
        internal NtsGeometry ValidNts()
        {
            var g = ToNts();
            return g.IsValid ? g : GeometryFixer.Fix(g);
        }
        internal static Coordinate C(V v) => new Coordinate(v.X, v.Y);
        internal static List<V> Vs(IEnumerable<Coordinate> cs) => cs.Select(c => new V(c.X, c.Y)).ToList();

        /// <summary>The parts of an overlay result that have the given dimension, as an ArcObjects geometry.</summary>
        internal static GeometryBase Of(NtsGeometry g, int dimension, ISpatialReference sr)
        {
            var parts = new List<NtsGeometry>();
            for (int i = 0; i < g.NumGeometries; i++)
            {
                var part = g.GetGeometryN(i);
                if (part is GeometryCollection && part.NumGeometries > 1) { var inner = Of(part, dimension, sr); parts.Add(inner.ToNts()); }
                else if (!part.IsEmpty && (int)part.Dimension == dimension) parts.Add(part);
            }
            GeometryBase result;
            if (dimension == 2) result = PolygonClass.FromNts(parts);
            else if (dimension == 1) result = new PolylineClass { Parts = parts.SelectMany(LinesOf).ToList() };
            else result = new MultipointClass { Parts = new List<List<V>> { parts.SelectMany(p => Vs(p.Coordinates)).ToList() } };
            result.Sr = sr;
            return result;
        }
        static IEnumerable<List<V>> LinesOf(NtsGeometry g)
        {
            for (int i = 0; i < g.NumGeometries; i++) yield return Vs(g.GetGeometryN(i).Coordinates);
        }
        internal static GeometryBase FromNts(NtsGeometry g, ISpatialReference sr)
        {
            if (g is NetTopologySuite.Geometries.Point p)
                return PointClass.At(p.IsEmpty ? new V(double.NaN, double.NaN) : new V(p.X, p.Y), sr);
            return Of(g, (int)g.Dimension, sr);
        }
        int Dimension => (int)ToNts().Dimension;

        public IGeometry Buffer(double distance)
        {
            var result = PolygonClass.FromNts(new[] { ValidNts().Buffer(distance) });
            result.Sr = Sr;
            return result;
        }
        public IGeometry ConvexHull() => FromNts(ToNts().ConvexHull(), Sr);
        public IGeometry Difference(IGeometry other) => Of(ValidNts().Difference(Nts(other)), Dimension, Sr);
        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension)
        {
            NtsGeometry a = ValidNts(), b = Nts(other);
            if (resultDimension == esriGeometryDimension.esriGeometry1Dimension)
            {
                if (a.Dimension == NetTopologySuite.Geometries.Dimension.Surface && b.Dimension == NetTopologySuite.Geometries.Dimension.Surface)
                    return Of(a.Boundary.Intersection(b.Boundary), 1, Sr);
                return Of(a.Intersection(b), 1, Sr);
            }
            return Of(a.Intersection(b), 2, Sr);
        }
        /// <summary>
        /// Setting IsKnownSimple has no effect in this stub, unlike ArcObjects, where it sets the
        /// flag that the property reports about whether the geometry is topologically simple.
        /// </summary>
        public bool IsKnownSimple { set { } }
        /// <summary>
        /// For points, lines and multipoints, Simplify does nothing in this stub, unlike
        /// ArcObjects, which removes duplicate points from a multipoint when simplifying it.
        /// </summary>
        public virtual void Simplify() { }

        public bool Contains(IGeometry other) => ValidNts().Contains(Nts(other));
        public bool Crosses(IGeometry other) => ToNts().Crosses(Nts(other));
        public bool Touches(IGeometry other) => ValidNts().Touches(Nts(other));
        public bool Equals(IGeometry other)
        {
            NtsGeometry a = ToNts(), b = Nts(other);
            return a.IsEmpty && b.IsEmpty || a.EqualsTopologically(b);
        }

        public double ReturnDistance(IGeometry other) => ToNts().Distance(Nts(other));
        /// <summary>
        /// The extension argument is ignored here, so the nearest point always lies on the geometry
        /// itself; ArcObjects extends the curve's ends first when the extension asks for it.
        /// </summary>
        public IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension)
        {
            var nearest = DistanceOp.NearestPoints(ToNts(), Nts(p))[0];
            var point = new PointClass { Sr = Sr };
            point.PutCoords(nearest.X, nearest.Y);
            return point;
        }

        public bool ZAware { set => HasZ = value; }
        public void DropZs()
        {
            foreach (var part in Parts) for (int i = 0; i < part.Count; i++) part[i] = new V(part[i].X, part[i].Y);
        }

        internal static NtsGeometry Nts(IGeometry g) => ((GeometryBase)g).ValidNts();
        internal static double SignedArea(List<V> ring)
        {
            // Shoelace sum with the ring closed implicitly; clockwise rings, which ArcObjects treats as
            // exterior, come out positive.
            double sum = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                V a = ring[i], b = ring[(i + 1) % ring.Count];
                sum += a.X * b.Y - b.X * a.Y;
            }
            return -sum / 2;
        }
    }

    public class PointClass : GeometryBase, IPoint
    {
        public PointClass() { Parts.Add(new List<V> { new V(double.NaN, double.NaN) }); }
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPoint;
        public override bool IsEmpty => double.IsNaN(X) || double.IsNaN(Y);
        public double X { get => Parts[0][0].X; set => Parts[0][0] = new V(value, Y, Parts[0][0].Z); }
        public double Y { get => Parts[0][0].Y; set => Parts[0][0] = new V(X, value, Parts[0][0].Z); }
        public void PutCoords(double X, double Y) { Parts[0][0] = new V(X, Y); }
        internal override NtsGeometry ToNts() => IsEmpty ? Factory.CreatePoint() : (NtsGeometry)Factory.CreatePoint(C(Parts[0][0]));
        internal static PointClass At(V v, ISpatialReference sr) => new PointClass { Parts = { [0] = new List<V> { v } }, Sr = sr };
    }

    /// <summary>Point, segment and part access shared by the multi-vertex geometries.</summary>
    public abstract class MultiPartBase : GeometryBase, IPointCollection, ISegmentCollection, IGeometryCollection, IPolycurve
    {
        /// <summary>Rings close themselves: a segment runs from the last vertex back to the first.</summary>
        internal virtual bool Closed => false;
        internal abstract GeometryBase NewPart();

        public int PointCount => Parts.Sum(p => p.Count);
        public IPoint get_Point(int i)
        {
            foreach (var part in Parts) { if (i < part.Count) return PointClass.At(part[i], Sr); i -= part.Count; }
            throw new ArgumentOutOfRangeException(nameof(i));
        }
        /// <summary>
        /// before and after are ignored in this stub, and the point always goes at the end of the
        /// last part; ArcObjects inserts it at the position they name when one is given.
        /// </summary>
        public void AddPoint(IPoint inPoint, ref object before, ref object after)
        {
            if (Parts.Count == 0) Parts.Add(new List<V>());
            Parts[Parts.Count - 1].Add(new V(inPoint.X, inPoint.Y));
        }
        public void AddPointCollection(IPointCollection newPoints)
        {
            object missing = Type.Missing;
            for (int i = 0; i < newPoints.PointCount; i++) AddPoint(newPoints.get_Point(i), ref missing, ref missing);
        }
        public void RemovePoints(int Index, int count)
        {
            var flat = Parts.SelectMany((p, n) => p.Select(v => (n, v))).ToList();
            flat.RemoveRange(Index, count);
            Parts = flat.GroupBy(e => e.n).Select(grp => grp.Select(e => e.v).ToList()).ToList();
        }

        IEnumerable<(V from, V to)> Segments()
        {
            foreach (var part in Parts)
            {
                for (int i = 0; i + 1 < part.Count; i++) yield return (part[i], part[i + 1]);
                if (Closed && part.Count > 2 && !part[0].Same(part[part.Count - 1])) yield return (part[part.Count - 1], part[0]);
            }
        }
        public int SegmentCount => Segments().Count();
        public ISegment get_Segment(int Index)
        {
            var (from, to) = Segments().ElementAt(Index);
            return new LineClass { Parts = { [0] = new List<V> { from, to } }, Sr = Sr };
        }
        /// <summary>
        /// before and after are ignored here, as in AddPoint: the segment is always appended,
        /// either to the last part or as a new part, whereas ArcObjects can insert it at a given
        /// position.
        /// </summary>
        public void AddSegment(ISegment inSegment, ref object before, ref object after)
        {
            V from = new V(inSegment.FromPoint.X, inSegment.FromPoint.Y), to = new V(inSegment.ToPoint.X, inSegment.ToPoint.Y);
            var last = Parts.Count == 0 ? null : Parts[Parts.Count - 1];
            if (last == null || last.Count == 0 || !last[last.Count - 1].Same(from)) Parts.Add(new List<V> { from, to });
            else last.Add(to);
        }

        public int GeometryCount => Parts.Count;
        public IGeometry get_Geometry(int Index)
        {
            var part = NewPart();
            part.Parts = new List<List<V>> { new List<V>(Parts[Index]) };
            part.Sr = Sr;
            return part;
        }
        /// <summary>
        /// The parts are always appended at the end in this stub, whatever before and after say,
        /// unlike ArcObjects, which can insert them at a given index.
        /// </summary>
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            Parts.AddRange(((GeometryBase)inGeometry).Parts.Select(p => new List<V>(p)));
        }

        public void Weed(double maxAllowableOffsetFactor)
        {
            double tolerance = maxAllowableOffsetFactor * SpatialReferences.XYTolerance(Sr);
            Parts = Parts.Select(p => Vs(DouglasPeuckerLineSimplifier.Simplify(p.Select(C).ToArray(), tolerance))).ToList();
        }
    }

    public class MultipointClass : MultiPartBase
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryMultipoint;
        internal override GeometryBase NewPart() => new MultipointClass();
        internal override NtsGeometry ToNts() => Factory.CreateMultiPointFromCoords(Parts.SelectMany(p => p).Select(C).ToArray());
    }

    public class PolylineClass : MultiPartBase, IPolyline
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPolyline;
        public double Length => Parts.Sum(p => p.Count < 2 ? 0 : Factory.CreateLineString(p.Select(C).ToArray()).Length);
        internal override GeometryBase NewPart() => new PathClass();
        internal override NtsGeometry ToNts()
        {
            var lines = Parts.Where(p => p.Count > 1).Select(p => Factory.CreateLineString(p.Select(C).ToArray())).ToArray();
            return lines.Length == 1 ? (NtsGeometry)lines[0] : Factory.CreateMultiLineString(lines);
        }
        public override void Simplify()
        {
            Parts = Parts.Select(p => p.Where((v, i) => i == 0 || !v.Same(p[i - 1])).ToList()).Where(p => p.Count > 1).ToList();
        }
    }

    /// <summary>A part of a polyline, as IGeometryCollection gives it.</summary>
    internal class PathClass : PolylineClass
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPath;
    }

    public class RingClass : MultiPartBase, IRing, IArea
    {
        internal int Index = -1;
        internal override bool Closed => true;
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryRing;
        internal override GeometryBase NewPart() => new RingClass();
        internal override NtsGeometry ToNts() => PolygonClass.Build(Parts, out _);
        public void Close()
        {
            var ring = Parts.Count == 0 ? null : Parts[0];
            if (ring != null && ring.Count > 0 && !ring[0].Same(ring[ring.Count - 1])) ring.Add(ring[0]);
        }
        public bool IsExterior => Area > 0;
        public void ReverseOrientation() { foreach (var part in Parts) part.Reverse(); }
        public double Area => Parts.Sum(SignedArea);
        public IPoint Centroid => (IPoint)FromNts(ToNts().Centroid, Sr);
    }

    public class PolygonClass : MultiPartBase, IPolygon4, IArea
    {
        internal override bool Closed => true;
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPolygon;
        internal override GeometryBase NewPart() => new RingClass();
        public double Area => Parts.Sum(SignedArea);
        public IPoint Centroid => (IPoint)FromNts(ToNts().Centroid, Sr);
        internal override NtsGeometry ToNts() => Build(Parts, out _);

        /// <summary>
        /// Rings are nested by containment whatever their orientation: a ring inside an even number
        /// of others is an exterior ring, inside an odd number it is a hole of the smallest one
        /// around it. parent gets, for each ring, the ring it is a hole of, or -1.
        /// </summary>
        internal static NtsGeometry Build(List<List<V>> parts, out int[] parent) => Build(parts, out parent, out _);
        internal static NtsGeometry Build(List<List<V>> parts, out int[] parent, out int[] depth)
        {
            var rings = parts.Select(p =>
            {
                var cs = p.Select(C).ToList();
                if (cs.Count > 0 && !cs[0].Equals2D(cs[cs.Count - 1])) cs.Add(cs[0]);
                while (cs.Count > 0 && cs.Count < 4) cs.Add(cs[0]);
                return cs.Count == 0 ? null : Factory.CreatePolygon(cs.ToArray());
            }).ToList();
            parent = Enumerable.Repeat(-1, rings.Count).ToArray();
            depth = new int[rings.Count];
            var order = Enumerable.Range(0, rings.Count).Where(i => rings[i] != null).OrderByDescending(i => rings[i].Area).ToList();
            for (int k = 0; k < order.Count; k++)
            {
                int i = order[k], around = -1;
                NtsGeometry probe;
                try { probe = rings[i].Area > 0 ? rings[i].InteriorPoint : rings[i].Centroid; } catch { probe = rings[i].Centroid; }
                // Earlier rings are larger, so the last one that contains the probe is the smallest.
                for (int m = 0; m < k; m++) if (!probe.IsEmpty && rings[order[m]].Contains(probe)) around = order[m];
                depth[i] = around < 0 ? 0 : depth[around] + 1;
                if (depth[i] % 2 == 1) parent[i] = around;
            }
            var d = depth; var pa = parent;
            var polygons = order.Where(i => d[i] % 2 == 0).Select(i => Factory.CreatePolygon(
                (LinearRing)rings[i].ExteriorRing, order.Where(h => pa[h] == i).Select(h => (LinearRing)rings[h].ExteriorRing).ToArray())).ToArray();
            return polygons.Length == 1 ? (NtsGeometry)polygons[0] : Factory.CreateMultiPolygon(polygons);
        }

        /// <summary>Exterior rings clockwise and holes counterclockwise, as ArcObjects orders them.</summary>
        internal static PolygonClass FromNts(IEnumerable<NtsGeometry> polygonal)
        {
            var result = new PolygonClass();
            foreach (var g in polygonal)
                for (int i = 0; i < g.NumGeometries; i++)
                {
                    if (!(g.GetGeometryN(i) is NetTopologySuite.Geometries.Polygon p) || p.IsEmpty) continue;
                    result.Parts.Add(Oriented(p.ExteriorRing.Coordinates, false));
                    foreach (var hole in p.InteriorRings) result.Parts.Add(Oriented(hole.Coordinates, true));
                }
            return result;
        }
        static List<V> Oriented(Coordinate[] cs, bool counterClockwise)
        {
            var list = Vs(cs);
            if (Orientation.IsCCW(cs) != counterClockwise) list.Reverse();
            return list;
        }

        public IGeometryBag ExteriorRingBag => new GeometryBagClass(Rings(-1));
        public IGeometryBag get_InteriorRingBag(IRing exteriorRing) => new GeometryBagClass(Rings(((RingClass)exteriorRing).Index));
        /// <summary>The exterior rings when holesOf is -1, otherwise the holes of that ring.</summary>
        IEnumerable<IGeometry> Rings(int holesOf)
        {
            Build(Parts, out int[] parent, out int[] depth);
            for (int i = 0; i < Parts.Count; i++)
                if (holesOf < 0 ? depth[i] % 2 == 0 : parent[i] == holesOf)
                    yield return new RingClass { Parts = { new List<V>(Parts[i]) }, Sr = Sr, Index = i };
        }

        public override void Simplify()
        {
            if (!IsEmpty) Parts = FromNts(new[] { ValidNts() }).Parts;
        }
    }

    public class LineClass : GeometryBase, ILine, ISegment
    {
        public LineClass() { Parts.Add(new List<V> { new V(double.NaN, double.NaN), new V(double.NaN, double.NaN) }); }
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryLine;
        public override bool IsEmpty => double.IsNaN(Parts[0][0].X) || double.IsNaN(Parts[0][1].X);
        public IPoint FromPoint { get => PointClass.At(Parts[0][0], Sr); set => Parts[0][0] = new V(value.X, value.Y); }
        public IPoint ToPoint { get => PointClass.At(Parts[0][1], Sr); set => Parts[0][1] = new V(value.X, value.Y); }
        public void PutCoords(IPoint from, IPoint to) { FromPoint = from; ToPoint = to; }
        /// <summary>
        /// The extension argument is ignored in this stub, and t is always clamped to the segment,
        /// so distances beyond either end give the nearer endpoint; ArcObjects extends the line
        /// instead when the extension asks for it.
        /// </summary>
        public void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint)
        {
            V a = Parts[0][0], b = Parts[0][1];
            double length = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
            double t = asRatio ? distanceAlongCurve : length == 0 ? 0 : distanceAlongCurve / length;
            t = Math.Max(0, Math.Min(1, t));
            outPoint.PutCoords(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y));
        }
        internal override NtsGeometry ToNts() => Factory.CreateLineString(Parts[0].Select(C).ToArray());
    }

    internal sealed class EnvelopeClass : IEnvelope
    {
        public EnvelopeClass(double xMin, double xMax, double yMin, double yMax) { XMin = xMin; XMax = xMax; YMin = yMin; YMax = yMax; }
        public double XMin { get; }
        public double XMax { get; }
        public double YMin { get; }
        public double YMax { get; }
    }

    internal sealed class PntClass : IPnt
    {
        public PntClass(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    internal sealed class GeometryBagClass : IGeometryBag, IEnumGeometry
    {
        readonly List<IGeometry> _items;
        int _next;
        public GeometryBagClass(IEnumerable<IGeometry> items) { _items = items.ToList(); }
        public void Reset() { _next = 0; }
        public IGeometry Next() => _next < _items.Count ? _items[_next++] : null;
    }
}
