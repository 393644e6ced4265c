/*
 * Point helpers: a point placed along a segment by distance, first-band raster values read at
 * points and tallied by value, and point-collection views of a geometry. GetPointsPixelValue calls
 * GetPointPixelValue for each point and counts how often each value occurs.
 */
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Collections.Generic;

namespace IxriNex.Geometry
{
    /// <summary>
    /// 点操作
    /// </summary>
    public class Point
    {
        /// <summary>
        /// 根据两点和距离求中间的某一点的坐标
        /// </summary>
        /// <param name="fromPoint">起始点</param>
        /// <param name="toPoint">结束点</param>
        /// <param name="distance">距离</param>
        /// <returns></returns>
        public static IPoint GetPointBetween2PointsByDistance(IPoint fromPoint, IPoint toPoint, double distance)
        {
            LineClass line = new LineClass();
            line.FromPoint = fromPoint;
            line.ToPoint = toPoint;
            IPoint middlePoint = new PointClass();
            // With asRatio false the distance is in map units from fromPoint, so (0,0) to (10,0)
            // with distance 4 gives (4,0); esriNoExtension keeps the result on the segment.
            line.QueryPoint(esriSegmentExtension.esriNoExtension, distance, false, middlePoint);
            return middlePoint;
        }

        /// <summary>
        /// 获取多点的Pixel值
        /// </summary>
        /// <param name="points"></param>
        /// <param name="raster"></param>
        /// <returns></returns>
        public static Dictionary<object,int> GetPointsPixelValue(IPointCollection points, IRaster2 raster)
        {
            var result = new Dictionary<object, int>();
            for (int i=0;i<points.PointCount;i++)
            {
                IPoint point = points.Point[i];

                var pixelValue = GetPointPixelValue(raster, point);

                // Points whose read fails give null and are not counted, so the counts can add up
                // to less than PointCount.
                if (pixelValue != null)
                {
                    if (result.ContainsKey(pixelValue))
                    {
                        result[pixelValue]++;
                    }
                    else
                    {
                        result[pixelValue] = 1;
                    }
                }
                if (point != null && System.Runtime.InteropServices.Marshal.IsComObject(point)) System.Runtime.InteropServices.Marshal.ReleaseComObject(point);
            }
            return result;
        }

        public static object GetPointPixelValue(IRaster2 raster, IPoint point)
        {
            // 将点的坐标转换为像元坐标
            raster.MapToPixel(point.X, point.Y, out int col, out int row);

            // 获取像素值
            try
            {
                // MapToPixel gives the column and row of the cell under the point; only band 0 is
                // read, and any exception from the read becomes null.
                return raster.GetPixelValue(0, col, row);
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        ///点数量
        /// </summary>
        /// <param name="geo"></param>
        /// <returns></returns>
        public static int PointCount(IGeometry geo)
        {
            return (geo as IPointCollection).PointCount;
        }

        public static IPointCollection GetPoints(IGeometry geo)
        {
            // The same object is returned under the point-collection interface, or null when geo
            // doesn't implement it.
            return geo as IPointCollection;
        }
    }
}
