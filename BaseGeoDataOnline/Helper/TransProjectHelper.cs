using System;
using ESRI.ArcGIS.Geometry;
using GeoJSON.Net.Geometry;

namespace BaseGeoDataOnline.Helper
{
    /// <summary>
    /// Coordinate conversions between the layer's system, WGS84 and Baidu's BD-09 (through GCJ-02,
    /// with the published conversion formulas). Positions are latitude first, as GeoJSON.Net's are.
    /// </summary>
    public static class TransProjectHelper
    {
        private const double XPi = Math.PI * 3000.0 / 180.0;
        private const double A = 6378245.0;
        private const double Ee = 0.00669342162296594323;

        public static Position Wgs84_To_bd09(Position p) => Gcj02_To_Bd09(Wgs84_To_Gcj02(p));

        public static Position Bd09_To_Wgs84(Position p) => Gcj02_To_Wgs84(Bd09_To_Gcj02(p));

        /// <summary>Layer coordinates to geographic ones; a geographic or missing system leaves them as they are.</summary>
        public static Position ProjectedToGeographic(ISpatialReference source, Position p)
        {
            if (!(source is IProjectedCoordinateSystem projected)) return p;
            return Project(p, source, projected.GeographicCoordinateSystem);
        }

        /// <summary>Geographic coordinates to the target layer's system; a geographic target leaves them as they are.</summary>
        public static Position GeographicToProjected(ISpatialReference geographic, ISpatialReference target, Position p)
        {
            if (!(target is IProjectedCoordinateSystem)) return p;
            return Project(p, geographic, target);
        }

        private static Position Project(Position p, ISpatialReference from, ISpatialReference to)
        {
            IPoint point = new PointClass();
            point.PutCoords(p.Longitude, p.Latitude);
            point.SpatialReference = from;
            point.Project(to);
            return new Position(point.Y, point.X);
        }

        private static bool OutOfChina(double lng, double lat) => lng < 72.004 || lng > 137.8347 || lat < 0.8293 || lat > 55.8271;

        private static Position Wgs84_To_Gcj02(Position p)
        {
            double lng = p.Longitude, lat = p.Latitude;
            if (OutOfChina(lng, lat)) return p;
            double dLat = TransformLat(lng - 105.0, lat - 35.0);
            double dLng = TransformLng(lng - 105.0, lat - 35.0);
            double radLat = lat / 180.0 * Math.PI;
            double magic = Math.Sin(radLat);
            magic = 1 - Ee * magic * magic;
            double sqrtMagic = Math.Sqrt(magic);
            dLat = dLat * 180.0 / (A * (1 - Ee) / (magic * sqrtMagic) * Math.PI);
            dLng = dLng * 180.0 / (A / sqrtMagic * Math.Cos(radLat) * Math.PI);
            return new Position(lat + dLat, lng + dLng);
        }

        /// <summary>The inverse by one correction step, accurate to about a metre.</summary>
        private static Position Gcj02_To_Wgs84(Position p)
        {
            if (OutOfChina(p.Longitude, p.Latitude)) return p;
            var shifted = Wgs84_To_Gcj02(p);
            return new Position(p.Latitude * 2 - shifted.Latitude, p.Longitude * 2 - shifted.Longitude);
        }

        private static Position Gcj02_To_Bd09(Position p)
        {
            double x = p.Longitude, y = p.Latitude;
            double z = Math.Sqrt(x * x + y * y) + 0.00002 * Math.Sin(y * XPi);
            double theta = Math.Atan2(y, x) + 0.000003 * Math.Cos(x * XPi);
            return new Position(z * Math.Sin(theta) + 0.006, z * Math.Cos(theta) + 0.0065);
        }

        private static Position Bd09_To_Gcj02(Position p)
        {
            double x = p.Longitude - 0.0065, y = p.Latitude - 0.006;
            double z = Math.Sqrt(x * x + y * y) - 0.00002 * Math.Sin(y * XPi);
            double theta = Math.Atan2(y, x) - 0.000003 * Math.Cos(x * XPi);
            return new Position(z * Math.Sin(theta), z * Math.Cos(theta));
        }

        private static double TransformLat(double x, double y)
        {
            double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        private static double TransformLng(double x, double y)
        {
            double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return ret;
        }
    }
}
