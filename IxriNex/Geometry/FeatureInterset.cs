/*
 * Splits the area of an input polygon among the features of a class by their attribute values. The
 * GetIntersetValue overloads select the features that intersect the polygon and pass the where
 * clause, then add each feature's overlap area under a key made from its field values. When asked,
 * they also erase each overlapping shape from a copy of the polygon, so the part no feature covers
 * can be added under a DBNull key. GetIntersetLength sums shared line length instead.
 * GetIntersetPixelValue approximates a tabulate-area count on a raster by laying a grid of points
 * inside the polygon and counting the pixel values read at them.
 */
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxriNex.Geometry
{
    /// <summary>
    /// 相交
    /// </summary>
    public class FeatureInterset
    {
        /// <summary>
        /// 获取指定字段的相交车和相交面积
        /// </summary>
        /// <param name="featureGeo"></param>
        /// <param name="featureClass"></param>
        /// <param name="fieldNames"></param>
        /// <param name="returnNoInterset">是否返回和图层无相交的面积,map(DBNull,intersetValue)</param>
        /// <returns></returns>
        public static Dictionary<List<object>, double> GetIntersetValue(IGeometry featureGeo, IFeatureClass featureClass,List<string> fieldNames,string whereClause="", bool returnNoInterset = false)
        {
            // Only the copy is erased, so the caller's geometry is not changed by the erasures
            // below.
            var erasedGeo = (featureGeo as IClone).Clone() as IGeometry;
            var result = new Dictionary<List<object>, double>();
            // Intersects also selects features that only touch the polygon; their overlap area is
            // 0 and the check below skips them.
            ISpatialFilter filter = WhereClause.CreatSpatialFilter(featureGeo, esriSpatialRelEnum.esriSpatialRelIntersects, whereClause);

            foreach (var feature in Feature.FeaturesLoop(featureClass, filter, true))
            {
                var value = Polygon.Intersection(featureGeo, feature.Shape);
                if (value > 0)
                {
                    // Key values follow the order of fieldNames, so two combinations match only
                    // when every position matches.
                    var values = new List<object>();
                    foreach (var fieldName in fieldNames)
                    {
                        values.Add(FieldValue.GetValue(feature, fieldName));
                    }
                    // Lists compare by reference, so an equal combination already in the result is
                    // used as the key.
                    values = result.Keys.FirstOrDefault(k => k.SequenceEqual(values)) ?? values;
                    if (result.ContainsKey(values))
                    {
                        // Areas add up per combination. Example: in a polygon of area 100, two
                        // features valued A covering 30 and 20 and one valued B covering 10 give
                        // [A] = 50 and [B] = 10.
                        result[values] += value;
                    }
                    else
                    {
                        result[values] = value;
                    }

                    // 擦除
                    if (returnNoInterset)
                        Polygon.Erase(erasedGeo, feature.Shape, out erasedGeo);
                }
            }
            //返回未相交的面积
            if (returnNoInterset && !erasedGeo.IsEmpty)
            {
                // erasedGeo was replaced by the difference after each overlapping feature, so in
                // the example, with no overlap among the features, 100 - 30 - 20 - 10 = 40
                // remains. Where features overlap each other, each still counts its full
                // intersection under its own key, while the uncovered part loses that area only
                // once.
                var erasedArea = (erasedGeo as IArea).Area;
                // A dictionary takes no null key: the uncovered area counts as no attribute value,
                // DBNull.Value for every field.
                var noValues = fieldNames.Select(n => (object)DBNull.Value).ToList();
                // Reuses an all-DBNull key already in the result, so the uncovered area and any
                // such entry share one total.
                noValues = result.Keys.FirstOrDefault(k => k.SequenceEqual(noValues)) ?? noValues;
                if (erasedArea > 0)
                    result[noValues] = (result.ContainsKey(noValues) ? result[noValues] : 0) + erasedArea;
            }
            return result;
        }

        /// <summary>
        /// 获取指定字段的相交车和相交面积
        /// </summary>
        /// <param name="featureGeo"></param>
        /// <param name="featureClass"></param>
        /// <param name="fieldName"></param>
        /// <param name="returnNoInterset">是否返回和图层无相交的面积,map(DBNull,intersetValue)</param>
        /// <returns></returns>
        public static Dictionary<object, double> GetIntersetValue(IGeometry featureGeo, IFeatureClass featureClass, string fieldName, string whereClause = "", bool returnNoInterset = false)
        {
            var erasedGeo = (featureGeo as IClone).Clone() as IGeometry;
            // Object keys compare with Equals, so boxed values such as two equal integers fall
            // under one entry.
            var result = new Dictionary<object, double>();
            ISpatialFilter filter = WhereClause.CreatSpatialFilter(featureGeo, esriSpatialRelEnum.esriSpatialRelIntersects, whereClause);

            foreach (var feature in Feature.FeaturesLoop(featureClass, filter, true))
            {
                var value = Polygon.Intersection(featureGeo, feature.Shape);
                if (value > 0)
                {
                    var fieldValue = FieldValue.GetValue(feature, fieldName);
                    if (result.ContainsKey(fieldValue))
                    {
                        result[fieldValue] += value;
                    }
                    else
                    {
                        result[fieldValue] = value;
                    }
                    // 擦除
                    if (returnNoInterset)
                        Polygon.Erase(erasedGeo, feature.Shape, out erasedGeo);
                }
            }
            //返回未相交的面积
            if (returnNoInterset && !erasedGeo.IsEmpty)
            {
                // DBNull.Value is a single instance, so the uncovered area adds onto any area
                // already stored under it.
                var erasedArea = (erasedGeo as IArea).Area;
                // A dictionary takes no null key: the uncovered area counts as no attribute value.
                if (erasedArea > 0)
                    result[DBNull.Value] = (result.ContainsKey(DBNull.Value) ? result[DBNull.Value] : 0) + erasedArea;
            }

            return result;
        }

        public static double GetIntersetLength(IGeometry featureGeo, IFeatureClass featureClass, string whereClause = "")
        {
            double len = 0;
            ISpatialFilter filter = WhereClause.CreatSpatialFilter(featureGeo, esriSpatialRelEnum.esriSpatialRelIntersects, whereClause);

            foreach (var feature in Feature.FeaturesLoop(featureClass, filter, true))
            {
                // The 1-dimension option yields shared linework, such as a common boundary of two
                // polygons or the part of a line inside a polygon; the lengths from all
                // intersecting features add up.
                var line = (featureGeo as ITopologicalOperator2).Intersect(feature.Shape, esriGeometryDimension.esriGeometry1Dimension) as IPolyline;
                len += line.Length;
            }

            return len;
        }


        #region 通过面状要素和影像数据 intersect tabulate area工具的实现思路

        public static Dictionary<object,int> GetIntersetPixelValue(IGeometry featureGeo, IRaster2 raster)
        {
            var poly = featureGeo as IPolygon;
            var rasterProp = raster as IRasterProps;

            // Grid spacing starts from the raster's mean cell size, unless the point limits force
            // another spacing.
            double cellWidth = rasterProp.MeanCellSize().X;
            double cellHeight = rasterProp.MeanCellSize().Y;

            // 在面状要素中生成网格点
            int minPointsCount = 10;
            int maxPointsCount = 1000;
            // Example: an envelope 1000 by 500 with 30-unit cells gives ceil(33.3)+1 = 35 and
            // ceil(16.7)+1 = 18 points per axis, both within 10..1000, so the spacing is 1000/34
            // and 500/17, about 29.4 each.
            IPointCollection pointCollection =GenerateGridPointsInPolygon(poly, minPointsCount, maxPointsCount, cellWidth, cellHeight);

            // 将所有点提取像素值，构成 IValue:Count(IValue)
            var values = Point.GetPointsPixelValue(pointCollection, raster);

            // The point collection is released once its pixel values are counted.
            if (pointCollection != null && System.Runtime.InteropServices.Marshal.IsComObject(pointCollection)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pointCollection);

            // poly is the caller's featureGeo, so it is left for the caller to use and release.

            return values;
        }

        // 在面要素内生成等距点
        private static IPointCollection GenerateGridPointsInPolygon(IPolygon polygon, int minnumberOfPoints, int maxnumberOfPoints, double cellSizeX, double cellSizeY)
        {
            IPointCollection pointCollection = new MultipointClass();
            var envelope = polygon.Envelope;
            IRelationalOperator relOp = polygon as IRelationalOperator;

            // Calculate the number of points in X and Y based on cell size
            int numPointsX = Convert.ToInt32(Math.Ceiling((envelope.XMax - envelope.XMin) / cellSizeX)) + 1;
            // The +1 here and for X puts grid points on both edges of the envelope in each
            // direction.
            int numPointsY = Convert.ToInt32(Math.Ceiling((envelope.YMax - envelope.YMin) / cellSizeY)) + 1;

            double spacingX, spacingY;

            // Ensure at least minimum number of points if specified
            if (minnumberOfPoints > -1 && maxnumberOfPoints > -1)
            {
                // With both limits given, each axis count is clamped to them; passing -1 for
                // either keeps the raw cell-size spacing instead.
                numPointsX = Math.Max(numPointsX, minnumberOfPoints);
                numPointsY = Math.Max(numPointsY, minnumberOfPoints);

                numPointsX = Math.Min(numPointsX, maxnumberOfPoints);
                numPointsY = Math.Min(numPointsY, maxnumberOfPoints);

                // Spacing is recomputed from the clamped counts, so the first and last points fall
                // on the envelope edges.
                spacingX = (envelope.XMax - envelope.XMin) / (numPointsX - 1);
                spacingY = (envelope.YMax - envelope.YMin) / (numPointsY - 1);
            }
            else
            {
                spacingX = cellSizeX;
                spacingY = cellSizeY;
            }

            // Generate grid points inside polygon
            for (int i = 0; i < numPointsX; i++)
            {
                // Up to numPointsX × numPointsY points are tested, at most a million with the
                // limit of 1000.
                for (int j = 0; j < numPointsY; j++)
                {
                    double x = envelope.XMin + i * spacingX;
                    double y = envelope.YMin + j * spacingY;
                    IPoint point = new ESRI.ArcGIS.Geometry.PointClass();
                    point.X = x;
                    point.Y = y;

                    // Only points the polygon contains are kept, so holes and concave gaps add no
                    // samples.
                    if (relOp.Contains(point))
                    {
                        pointCollection.AddPoint(point);
                    }
                }
            }

            return pointCollection;
        }
        #endregion

    }
}
