/*
 * Polygon helpers built on IArea and the topological operators: area, a closed polygon from a
 * point collection, the area of a two-dimensional intersection with or without the intersection
 * shape, a difference, and the centroid.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace IxriNex.Geometry
{
    /// <summary>
    /// 面要素
    /// </summary>
    public class Polygon
    {
        /// <summary>
        /// 要素面积
        /// </summary>
        /// <param name="polygon"></param>
        /// <returns></returns>
        public static double GetFeatureArea(IPolygon polygon)
        {
            return (polygon as IArea).Area;
        }

        /// <summary>
        /// 生成面要素
        /// </summary>
        /// <param name="pointCollection"></param>
        /// <returns></returns>
        public static IPolygon CreatPolygonByPoints(IPointCollection pointCollection)
        {
            IPolygon polygon = new PolygonClass();
            IPointCollection polygonPoints = polygon as IPointCollection;
            polygonPoints.AddPointCollection(pointCollection);
            // The ring is closed by appending the first point when the last one differs from it in
            // X or Y by exact comparison. Four open corners of a square give five points, while a
            // collection already ending on its first point is kept as is.
            if (pointCollection.Point[0].X != pointCollection.Point[pointCollection.PointCount - 1].X
                || pointCollection.Point[0].Y != pointCollection.Point[pointCollection.PointCount - 1].Y)
            {
                polygonPoints.AddPoint(pointCollection.Point[0]);
            }
            return polygon;
        }

        /// <summary>
        /// 面相交，返回相交面积
        /// </summary>
        /// <param name="geometry1"></param>
        /// <param name="geometry2"></param>
        /// <returns></returns>
        public static double Intersection(IGeometry geometry1, IGeometry geometry2)
        {
            // The 2-D option keeps only areal overlap, so shapes that are disjoint or only touch
            // give an area of 0.
            return ((geometry1 as ITopologicalOperator2).Intersect(geometry2, esriGeometryDimension.esriGeometry2Dimension) as IArea).Area;
        }

        /// <summary>
        /// 面相交，返回相交面积
        /// </summary>
        /// <param name="geometry1"></param>
        /// <param name="geometry2"></param>
        /// <returns></returns>
        public static double Intersection(IGeometry geometry1, IGeometry geometry2, out IGeometry intersection)
        {
            var topologicalOperator = geometry1 as ITopologicalOperator2;
            intersection = topologicalOperator.Intersect(geometry2, esriGeometryDimension.esriGeometry2Dimension);
            return (intersection as IArea).Area;
        }

        /// <summary>
        /// 面擦除，返回擦除面积并且返回擦除后的面要素
        /// </summary>
        /// <param name="geometry1"></param>
        /// <param name="geometry2"></param>
        /// <returns></returns>
        public static double Erase(IGeometry geometry1, IGeometry geometry2, out IGeometry Erase)
        {
            //使用ITopologicalOperator接口完成面要的相减运算
            var topologicalOperator = geometry1 as ITopologicalOperator;
            // Difference keeps geometry1 minus geometry2, and the area returned is that of the
            // remaining shape.
            Erase = topologicalOperator.Difference(geometry2);
            return (Erase as IArea).Area;

        }

        /// <summary>
        /// 面要素的中心点。采用质心
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static IPoint GetCenter( IGeometry geometry)
        {
            // The centroid of a concave or ring-shaped polygon can lie outside it.
            return (geometry as IArea).Centroid;
        }
    }
}
