// Stand-in for GeoJSON.Net (not served by the registry): the geometry and feature types the add-in
// builds, serialised by Newtonsoft.Json to standard GeoJSON with [longitude, latitude] positions.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GeoJSON.Net.Geometry
{
    /// <summary>
    /// Positions are built latitude first but serialised longitude first, with altitude only when
    /// set. Each geometry hides Coordinates from Json.NET and writes a private coordinates array
    /// nested one level per part. LineString requires two positions and Polygon requires closed
    /// rings of four.
    /// </summary>
    public interface IPosition
    {
        double Latitude { get; }
        double Longitude { get; }
        double? Altitude { get; }
    }

    public class Position : IPosition
    {
        public Position(double latitude, double longitude, double? altitude = null)
        {
            Latitude = latitude; Longitude = longitude; Altitude = altitude;
        }
        public double Latitude { get; }
        public double Longitude { get; }
        public double? Altitude { get; }
        internal static double[] Json(IPosition p) => p.Altitude.HasValue ? new[] { p.Longitude, p.Latitude, p.Altitude.Value } : new[] { p.Longitude, p.Latitude };
    }

    public interface IGeometryObject { }

    public abstract class GeometryObject : IGeometryObject
    {
        /// <summary>
        /// Type is the class name as a string, where GeoJSON.Net uses a GeoJSONObjectType value;
        /// Order -2 writes it first.
        /// </summary>
        [JsonProperty("type", Order = -2)]
        public string Type => GetType().Name;
    }

    public class Point : GeometryObject
    {
        public Point(IPosition coordinates) { Coordinates = coordinates ?? throw new ArgumentNullException(nameof(coordinates)); }
        [JsonIgnore] public IPosition Coordinates { get; }
        [JsonProperty("coordinates")] double[] Json => Position.Json(Coordinates);
    }

    public class MultiPoint : GeometryObject
    {
        public MultiPoint(IEnumerable<Point> points) { Coordinates = points.ToList(); }
        [JsonIgnore] public List<Point> Coordinates { get; }
        [JsonProperty("coordinates")] IEnumerable<double[]> Json => Coordinates.Select(p => Position.Json(p.Coordinates));
    }

    public class LineString : GeometryObject
    {
        public LineString(IEnumerable<IPosition> coordinates)
        {
            Coordinates = (coordinates ?? throw new ArgumentNullException(nameof(coordinates))).ToList();
            if (Coordinates.Count < 2) throw new ArgumentOutOfRangeException(nameof(coordinates), "A LineString needs at least two positions.");
        }
        [JsonIgnore] public List<IPosition> Coordinates { get; }
        internal bool IsClosedRing => Coordinates.Count >= 4 && Coordinates[0].Latitude == Coordinates[Coordinates.Count - 1].Latitude && Coordinates[0].Longitude == Coordinates[Coordinates.Count - 1].Longitude;
        [JsonProperty("coordinates")] internal IEnumerable<double[]> Json => Coordinates.Select(Position.Json);
    }

    public class MultiLineString : GeometryObject
    {
        public MultiLineString(IEnumerable<LineString> coordinates) { Coordinates = coordinates.ToList(); }
        [JsonIgnore] public List<LineString> Coordinates { get; }
        [JsonProperty("coordinates")] IEnumerable<IEnumerable<double[]>> Json => Coordinates.Select(l => l.Json);
    }

    public class Polygon : GeometryObject
    {
        public Polygon(IEnumerable<LineString> coordinates)
        {
            Coordinates = coordinates.ToList();
            if (Coordinates.Any(l => !l.IsClosedRing)) throw new ArgumentException("A polygon ring must be closed and have at least four positions.");
        }
        [JsonIgnore] public List<LineString> Coordinates { get; }
        [JsonProperty("coordinates")] internal IEnumerable<IEnumerable<double[]>> Json => Coordinates.Select(l => l.Json);
    }

    public class MultiPolygon : GeometryObject
    {
        public MultiPolygon(IEnumerable<Polygon> polygons) { Coordinates = polygons.ToList(); }
        [JsonIgnore] public List<Polygon> Coordinates { get; }
        [JsonProperty("coordinates")] IEnumerable<IEnumerable<IEnumerable<double[]>>> Json => Coordinates.Select(p => p.Json);
    }
}

namespace GeoJSON.Net.Feature
{
    using GeoJSON.Net.Geometry;

    public class Feature
    {
        public Feature(IGeometryObject geometry, IDictionary<string, object> properties = null, string id = null)
        {
            Geometry = geometry;
            Properties = properties ?? new Dictionary<string, object>();
            Id = id;
        }
        [JsonProperty("type", Order = -2)] public string Type => "Feature";
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)] public string Id { get; }
        [JsonProperty("geometry", NullValueHandling = NullValueHandling.Include)] public IGeometryObject Geometry { get; }
        [JsonProperty("properties")] public IDictionary<string, object> Properties { get; }
    }

    public class FeatureCollection
    {
        [JsonProperty("type", Order = -2)] public string Type => "FeatureCollection";
        [JsonProperty("features")] public List<Feature> Features { get; } = new List<Feature>();
    }
}
