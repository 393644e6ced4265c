// Stand-in for ArcObjects' spatial reference classes (ArcObjects cannot be had here). Coordinate
// systems are parsed from WKT and projected with ProjNET.
using System;
using System.Collections.Generic;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using ProjNet.IO.CoordinateSystems;

namespace ESRI.ArcGIS.Geometry
{
    public abstract class SpatialReferenceBase : ISpatialReference
    {
        internal CoordinateSystem Cs;
        internal string Wkt;
        internal int Code;
        internal double[] Domain;
        public int FactoryCode => Code;
        public void SetDomain(double XMin, double XMax, double YMin, double YMax) { Domain = new[] { XMin, XMax, YMin, YMax }; }
    }

    internal sealed class GeographicCoordinateSystemClass : SpatialReferenceBase, IGeographicCoordinateSystem { }

    internal sealed class ProjectedCoordinateSystemClass : SpatialReferenceBase, IProjectedCoordinateSystem
    {
        public IGeographicCoordinateSystem GeographicCoordinateSystem =>
            (IGeographicCoordinateSystem)SpatialReferences.FromCs(((ProjectedCoordinateSystem)Cs).GeographicCoordinateSystem, null);
    }

    public class UnknownCoordinateSystemClass : SpatialReferenceBase, IUnknownCoordinateSystem { }

    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory
    {
        public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType)
        {
            // Only codes 4326 and 4490 are recognized in this stub, and any other code throws
            // ArgumentException. ArcObjects instead builds any geographic coordinate system in its
            // predefined esriSRGeoCSType list from the code.
            if (!SpatialReferences.Known.TryGetValue(gcsType, out string wkt)) throw new ArgumentException("Unsupported geographic coordinate system: " + gcsType);
            return (IGeographicCoordinateSystem)SpatialReferences.FromWkt(wkt);
        }
    }

    internal static class SpatialReferences
    {
        internal static readonly Dictionary<int, string> Known = new Dictionary<int, string>
        {
            { 4326, "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]" },
            { 4490, "GEOGCS[\"GCS_China_Geodetic_Coordinate_System_2000\",DATUM[\"D_China_2000\",SPHEROID[\"CGCS2000\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]" },
        };

        /// <summary>A spatial reference from WKT as a .prj file or the store holds it; null or empty gives an unknown system.</summary>
        internal static ISpatialReference FromWkt(string wkt)
        {
            if (string.IsNullOrWhiteSpace(wkt)) return new UnknownCoordinateSystemClass();
            // ESRI writes Gauss-Kruger for the Transverse Mercator that ProjNET knows by that name.
            var cs = (CoordinateSystem)CoordinateSystemWktReader.Parse(wkt.Replace("\"Gauss_Kruger\"", "\"Transverse_Mercator\""));
            return FromCs(cs, wkt);
        }

        /// <summary>The spatial reference a .prj file holds; an unknown system when there is no such file.</summary>
        internal static ISpatialReference FromPrj(string path) => FromWkt(System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null);

        internal static ISpatialReference FromCs(CoordinateSystem cs, string wkt)
        {
            SpatialReferenceBase sr;
            if (cs is ProjectedCoordinateSystem) sr = new ProjectedCoordinateSystemClass();
            else if (cs is GeographicCoordinateSystem) sr = new GeographicCoordinateSystemClass();
            else sr = new UnknownCoordinateSystemClass();
            sr.Cs = cs;
            sr.Wkt = wkt ?? cs.WKT;
            sr.Code = cs.AuthorityCode > 0 ? (int)cs.AuthorityCode : CodeByName(cs);
            return sr;
        }

        static int CodeByName(CoordinateSystem cs)
        {
            if (!(cs is GeographicCoordinateSystem gcs)) return 0;
            string name = (gcs.Name + "|" + gcs.HorizontalDatum?.Name).ToUpperInvariant();
            if (name.Contains("WGS_1984") || name.Contains("WGS 84") || name.Contains("WGS84")) return 4326;
            if (name.Contains("CHINA_2000") || name.Contains("CHINA_GEODETIC_COORDINATE_SYSTEM_2000") || name.Contains("CGCS2000")) return 4490;
            return 0;
        }

        internal static string ToWkt(ISpatialReference sr) => (sr as SpatialReferenceBase)?.Cs == null ? null : ((SpatialReferenceBase)sr).Wkt;

        internal static double XYTolerance(ISpatialReference sr) => sr is IGeographicCoordinateSystem ? 8.983152841195214E-09 : 0.001;

        /// <summary>
        /// Moves coordinates from one system to another through geographic coordinates, with no
        /// datum transformation, as ArcObjects projects when none is given. Unknown systems leave
        /// the coordinates as they are.
        /// </summary>
        internal static void Transform(ISpatialReference from, ISpatialReference to, List<List<V>> parts)
        {
            var source = (from as SpatialReferenceBase)?.Cs;
            var target = (to as SpatialReferenceBase)?.Cs;
            if (source == null || target == null || source is ProjectedCoordinateSystem == false && target is ProjectedCoordinateSystem == false) return;
            var factory = new CoordinateTransformationFactory();
            var inverse = source is ProjectedCoordinateSystem ps ? factory.CreateFromCoordinateSystems(ps, ps.GeographicCoordinateSystem).MathTransform : null;
            var forward = target is ProjectedCoordinateSystem pt ? factory.CreateFromCoordinateSystems(pt.GeographicCoordinateSystem, pt).MathTransform : null;
            foreach (var part in parts)
                for (int i = 0; i < part.Count; i++)
                {
                    if (double.IsNaN(part[i].X)) continue;
                    double[] xy = { part[i].X, part[i].Y };
                    if (inverse != null) xy = inverse.Transform(xy);
                    if (forward != null) xy = forward.Transform(xy);
                    part[i] = new V(xy[0], xy[1], part[i].Z);
                }
        }
    }
}
