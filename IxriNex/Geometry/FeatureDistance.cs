/*
 * Finds the feature of a class nearest to an input geometry by searching ever larger areas around
 * it. Each search method first counts the features that match the where clause alone, and gives up
 * at once when there are none. Otherwise it runs up to 100 passes of an intersects filter over the
 * area DeBug.Buff returns. It stops at the first pass with hits and keeps the closest hit by
 * IProximityOperator distance. FindNearestPoint measures from the input's centroid and returns the
 * closest point on the winning shape, while the FindNearestValue overloads measure from the
 * geometry itself and return the distance with the winner's field values.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Collections.Generic;

namespace IxriNex.Geometry
{
    /// <summary>
    /// 距离计算
    /// </summary>
    public class FeatureDistance
    {
        /// <summary>
        /// Minimum distance between the two shapes from IProximityOperator, so geometries that
        /// touch or overlap give 0.
        /// </summary>
        public static double GetDistance(IGeometry geometry1, IGeometry geometry2)
        {
            return (geometry1 as IProximityOperator).ReturnDistance(geometry2);
        }

        public static IPoint GetNearestPoint(IPoint point1, IGeometry geometry2)
        {
            // The point on geometry2 closest to point1; esriNoExtension keeps it on the shape's
            // own segments, not on their extensions past the ends.
            return (geometry2 as IProximityOperator).ReturnNearestPoint(point1, esriSegmentExtension.esriNoExtension);
        }

        /// <summary>
        /// 在要素类中查找离给定多边形最近的点要素
        /// </summary>
        public static IPoint FindNearestPoint(IGeometry featureGeo, IFeatureClass featureClass, string whereClause = "")
        {
            // Starting at MaxValue lets the first feature found always become the current nearest.
            double minDis = double.MaxValue;
            // 获取传入多边形的中心点
            IPoint searchPoint = Polygon.GetCenter(featureGeo);

            // 创建QueryFilter对象
            var filter = new QueryFilterClass { WhereClause = whereClause };
            // When no feature passes the where clause, no spatial pass could hit, so null is
            // returned without running any.
            if (featureClass.FeatureCount(filter) <= 0)
                return null;

            int count = 0;
            double radius = 0;
            int i = 0;

            // -1 marks that no feature was found; it stays so only when all 100 passes returned
            // nothing.
            int minOID = -1;

            // Each pass searches the whole buffer of the radius around the point (radius + 100
            // only bounds Buff's retries when buffering fails). radius runs 0, 10, 20, 40, 80, so
            // every feature nearer than the radius is hit. The loop stops at the first pass that
            // returns any feature, and the minimum is taken over that pass's hits.
            while (count == 0 && i < 100)
            {
                i++;
                var spatialFilter = WhereClause.CreatSpatialFilter(DeBug.Buff(searchPoint, radius, radius + 100), esriSpatialRelEnum.esriSpatialRelIntersects, whereClause);
                count = featureClass.FeatureCount(spatialFilter);
                if (count > 0)
                {
                    // 遍历空间结果集
                    foreach (var feature in Feature.FeaturesLoop(featureClass, spatialFilter, true))
                    {
                        // Distance is taken from the centroid, not from the polygon's edge, so a
                        // feature lying inside the polygon can still be at a positive distance.
                        double dis = GetDistance(searchPoint, feature.Shape);
                        if (dis < minDis)
                        {
                            minDis = dis;
                            minOID = feature.OID;
                        }
                    }
                }
                // 增加缓冲区大小
                radius = radius == 0 ? 10 : radius * 2;
            }

            // 如果需要查询最近的点要素，可以使用以下代码
            IPoint nearestPoint = null;
            if (minOID == -1)
                return null;

            // The loop keeps only the OID, so the winning feature is read again to get its shape.
            var nearestFeature = featureClass.GetFeature(minOID);

            nearestPoint = GetNearestPoint(searchPoint, nearestFeature.Shape);
            // The feature is released once its shape has given the nearest point, which is what
            // the caller receives.
            if (nearestFeature != null && System.Runtime.InteropServices.Marshal.IsComObject(nearestFeature)) System.Runtime.InteropServices.Marshal.ReleaseComObject(nearestFeature);

            return nearestPoint;
        }

        /// <summary>
        /// 在要素类中查找离给定多边形最近的点要素
        /// </summary>
        public static double FindNearestValue(IGeometry featureGeo, IFeatureClass featureClass, out List<object> values, List<string> fieldNames, string whereClause = "")
        {
            double minDis = double.MaxValue;
            values = new List<object>();

            // 创建QueryFilter对象
            var filter = new QueryFilterClass { WhereClause = whereClause };
            // -1 with null values means nothing matched; a real distance is never negative, so the
            // two cannot be confused.
            if (featureClass.FeatureCount(filter) <= 0)
            {
                values = null;
                return -1;
            }

            int count = 0;
            double radius = 0;
            int i = 0;

            while (count == 0 && i < 100)
            {
                i++;
                // Unlike the precheck above, each pass joins the caller's clause with AND to the
                // clause WhereClause.GetNotNullWhereClause builds from fieldNames.
                var spatialFilter = WhereClause.CreatSpatialFilter(DeBug.Buff(featureGeo, radius, radius + 100), esriSpatialRelEnum.esriSpatialRelIntersects, WhereClause.CombineWhereClause(whereClause, WhereClause.GetNotNullWhereClause(fieldNames), "AND"));
                count = featureClass.FeatureCount(spatialFilter);
                if (count > 0)
                {
                    // 遍历空间结果集
                    foreach (var feature in Feature.FeaturesLoop(featureClass, spatialFilter, true))
                    {
                        // Distance is measured from the geometry itself, so a feature touching or
                        // inside it gives 0.
                        double dis = GetDistance(featureGeo, feature.Shape);
                        if (dis < minDis)
                        {
                            minDis = dis;
                            // A fresh list on each improvement leaves values holding only the
                            // current nearest feature's fields, in fieldNames order.
                            values = new List<object>();
                            foreach (var fieldName in fieldNames)
                            {
                                values.Add(FieldValue.GetValue(feature, fieldName));
                            }
                        }
                    }
                }
                // 增加缓冲区大小
                radius = radius == 0 ? 10 : radius * 2;
            }

            // count is still 0 only when all 100 passes found nothing. Example: with the nearest
            // feature 15 units away, the passes at radius 0 and 10 miss it, the radius-20 pass
            // hits it, and 15 is returned.
            if (count == 0)
            {
                values = null;
                return -1;
            }
            return minDis;
        }

        /// <summary>
        /// 在要素类中查找离给定多边形最近的点要素
        /// </summary>
        public static double FindNearestValue(IGeometry featureGeo, IFeatureClass featureClass, out object value, string fieldName = "", string whereClause = "")
        {
            double minDis = double.MaxValue;
            value = null;

            // 创建QueryFilter对象
            var filter = new QueryFilterClass { WhereClause = whereClause };
            if (featureClass.FeatureCount(filter) <= 0)
                return -1;

            int count = 0;
            double radius = 0;
            int i = 0;

            while (count == 0 && i < 100)
            {
                i++;
                var spatialFilter = WhereClause.CreatSpatialFilter(DeBug.Buff(featureGeo, radius, radius + 100), esriSpatialRelEnum.esriSpatialRelIntersects, WhereClause.CombineWhereClause(whereClause, WhereClause.GetNotNullWhereClause(fieldName), "AND"));
                count = featureClass.FeatureCount(spatialFilter);
                if (count > 0)
                {
                    // 遍历空间结果集
                    foreach (var feature in Feature.FeaturesLoop(featureClass, spatialFilter, true))
                    {
                        double dis = GetDistance(featureGeo, feature.Shape);
                        if (dis < minDis)
                        {
                            minDis = dis;
                            // With an empty fieldName no value is read and value stays null, but
                            // the distance is still returned.
                            if (!string.IsNullOrEmpty(fieldName))
                                value = FieldValue.GetValue(feature, fieldName);
                        }
                    }
                }
                // 增加缓冲区大小
                radius = radius == 0 ? 10 : radius * 2;
            }

            // A zero count here means no pass found a feature, so value is still null when -1 is
            // returned.
            if (count == 0)
            {
                return -1;
            }
            return minDis;
        }
    }
}
