/*
 * Builds and reshapes line geometry: a polyline from points or from one segment, a segment
 * lengthened at both ends, and a segment of set half-length, perpendicular to a direction, through
 * its end point. The two segment builders take the direction's angle from Atan2 and move points
 * along its cosine and sine.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;

namespace IxriNex.Geometry
{
    /// <summary>
    /// 线要素
    /// </summary>
    public class Polyline
    {
        /// <summary>
        /// 生成线要素
        /// </summary>
        /// <param name="pointCollection"></param>
        /// <returns></returns>
        public static IPolyline CreatPolylineByPoints(IPointCollection pointCollection)
        {
            IPolyline polyline = new PolylineClass();
            IPointCollection polylinePoints = polyline as IPointCollection;

            // Points are joined in order into one path; unlike the polygon builder, nothing closes
            // it.
            polylinePoints.AddPointCollection(pointCollection);

            return polyline;
        }

        public static IPolyline LineToPolyline(ILine pLine)
        {

            // The polyline gets just this one segment.
            IPolyline polyline = new PolylineClass();
            (polyline as ISegmentCollection).AddSegment(pLine as ISegment);
            return polyline;
        }

        public static ILine ExtendLine(ILine line, double x)
        {
            ILine extendedLine = new LineClass();

            // Extends both ends by x along the line's direction, so the length grows by 2x; a
            // negative x moves the ends inward.
            // Example: (0,0)-(3,4) with x = 5 gives cos 0.6 and sin 0.8, so the ends become
            // (-3,-4) and (6,8) and the length is 15. A zero-length line extends along +X, since
            // Atan2(0,0) is 0.
            IPoint fromPoint = line.FromPoint;
            IPoint toPoint = line.ToPoint;

            // 计算线段的方位角
            double lineAngle = Math.Atan2(toPoint.Y - fromPoint.Y, toPoint.X - fromPoint.X);
            // 计算延伸后的起点坐标
            double extendedFromX = fromPoint.X - x * Math.Cos(lineAngle);
            double extendedFromY = fromPoint.Y - x * Math.Sin(lineAngle);

            // 计算延伸后的终点坐标
            double extendedToX = toPoint.X + x * Math.Cos(lineAngle);
            double extendedToY = toPoint.Y + x * Math.Sin(lineAngle);

            IPoint extendedFromPoint = new ESRI.ArcGIS.Geometry.PointClass
            {
                X = extendedFromX,
                Y = extendedFromY
            };

            IPoint extendedToPoint = new ESRI.ArcGIS.Geometry.PointClass
            {
                X = extendedToX,
                Y = extendedToY
            };

            extendedLine.PutCoords(extendedFromPoint, extendedToPoint);
            return extendedLine;
        }

        public static ILine CreatePerpendicularBisector(IPoint startPoint, IPoint endPoint, double len)
        {

            // 辐角计算
            double tangentAngleRad = Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X);

            // 垂直平分线计算
            double point1x = endPoint.X + len * Math.Sin(tangentAngleRad);
            // The line is centered on endPoint and runs len to each side, so its length is 2·len.
            // Example: start (0,0), end (4,0) and len 2 give angle 0, point1 (4,-2) and point2
            // (4,2), with point1 to the right of the direction of travel.
            double point1y = endPoint.Y - len * Math.Cos(tangentAngleRad);

            IPoint point1 = new ESRI.ArcGIS.Geometry.PointClass
            {
                X = point1x,
                Y = point1y
            };

            // point2 mirrors point1 across endPoint.
            double point2x = endPoint.X - len * Math.Sin(tangentAngleRad);
            double point2y = endPoint.Y + len * Math.Cos(tangentAngleRad);

            IPoint point2 = new ESRI.ArcGIS.Geometry.PointClass
            {
                X = point2x,
                Y = point2y
            };

            ILine line = new LineClass();
            line.PutCoords(point1, point2);

            return line;
        }

    }
}
