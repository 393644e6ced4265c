/*
 * Converts ArcObjects geometries, single features, whole feature classes and selections into
 * GeoJSON.Net objects. It serializes them with Json.NET, writes the text to the path from
 * PathHelper.geoJsonPath() and also returns it. Each Create* entry point builds a
 * FeatureCollection and passes every ArcObjects feature to CreateJsonFeature, which attaches an
 * optional "name" property and delegates the shape to CreateGeometryObjectFromEsriGeometry. That
 * dispatcher first weeds and simplifies geometries containing curve segments, then routes points,
 * lines and polygons to GetPoint, GetLine and GetPolygon. Each vertex is read as (Y, X) into a
 * Position and passed through TransProjectHelper.ProjectedToGeographic with the geometry's spatial
 * reference, then Wgs84_To_bd09, before it is stored. The class holds no state; the only shared
 * resource is the output file, which every Create* call overwrites.
 */
using BaseGeoDataOnline.Helper;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using MiniExcelLibs;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace BaseGeoDataOnline.BLL
{
    /// <summary>
    /// 图层数据处理  再将其转化成geojson字符串
    /// </summary>
    public class FCtoGeoJsonBLL
    {
        /// <summary>
        /// 根据点集合创造geojson字符串 并写入到文件
        /// </summary>
        /// <param name="position"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string CreateGeoJsonFromPosition(Position position, object value)
        {
            // The position is used as given: unlike the geometry converters below, no
            // ProjectedToGeographic or Wgs84_To_bd09 step runs here, so the caller must pass
            // coordinates already in the wanted system.
            FeatureCollection featureCollection = new FeatureCollection();
            Point point = new Point(position);
            // The single property key is "name", the same key CreateJsonFeature uses for an
            // attribute value.
            Dictionary<string, object> properties = new Dictionary<string, object>
            {
                { "name", value}
            };
            Feature feature = new Feature(point, properties);
            featureCollection.Features.Add(feature);
            // 将FeatureCollection对象转换为JSON字符串
            string json = JsonConvert.SerializeObject(featureCollection);
            //获取创建路径
            File.WriteAllText(PathHelper.geoJsonPath(), json);
            // The returned text is exactly what was written to the file; a later call to any
            // Create* method replaces that file.
            return json;
        }
        /// <summary>
        ///  根据图层创造geojson字符串 并写入到文件
        /// </summary>
        /// <param name="featurePath"></param>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public static string CreateGeoJsonFromFeatureClass(string featurePath, int fieldIndex)
        {
            // Filled by GetFeatureClassByPath through its out parameter; the value is not used
            // further here.
            string layerName = string.Empty;
            //获取图层
            IFeatureClass featureClass = GeoWorkBLL.GetFeatureClassByPath(featurePath,out layerName);
            FeatureCollection featureCollection = new FeatureCollection();
            // A null query filter returns every row, and true makes the cursor recycling, so the
            // same IFeature object may be reused by each NextFeature call; that is why each
            // feature is converted fully inside the loop and no reference to it is kept.
            IFeatureCursor features = featureClass.Search(null, true);
            IFeature feature = features.NextFeature();
            // The loop ends when NextFeature returns null after the last row; an empty class
            // yields a FeatureCollection with no features.
            while (feature != null)
            {
                Feature jsonFeature = CreateJsonFeature(feature, fieldIndex);
                featureCollection.Features.Add(jsonFeature);
                feature = features.NextFeature();
            }
            // The cursor is released as a COM object once iteration has finished, before
            // serialization.
            if (features != null && Marshal.IsComObject(features)) Marshal.ReleaseComObject(features);
            // 将FeatureCollection对象转换为JSON字符串
            string json = JsonConvert.SerializeObject(featureCollection);
            File.WriteAllText(PathHelper.geoJsonPath(), json);
            // The feature class is released last, after every feature has been read and the JSON
            // written.
            if (featureClass != null && Marshal.IsComObject(featureClass)) Marshal.ReleaseComObject(featureClass);
            return json;
        }
        /// <summary>
        ///  根据要素创造geojson字符串 并写入到文件
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public static string CreateGeoJsonFromFeature(IFeature feature, int fieldIndex)
        {
            FeatureCollection featureCollection = new FeatureCollection();
            // The caller owns the feature and it is not released here; fieldIndex follows the
            // CreateJsonFeature rule that -1 means no properties.
            Feature jsonFeature = CreateJsonFeature(feature, fieldIndex);
            featureCollection.Features.Add(jsonFeature);
            // 将FeatureCollection对象转换为JSON字符串
            string json = JsonConvert.SerializeObject(featureCollection);
            File.WriteAllText(PathHelper.geoJsonPath(), json);
            return json;
        }

        /// <summary>
        /// Walks a selection and writes every selected feature's geometry only: -1 is passed as the
        /// field index, so each output feature carries no properties.
        /// </summary>
        public static string CreateGeoJsonFromFeatureSelection(ISelection selection)
        {
            FeatureCollection featureCollection = new FeatureCollection();
            // The selection is used through its IEnumFeature interface, and features are taken
            // from Next until it returns null.
            IEnumFeature features = selection as IEnumFeature;
            IFeature feature = features.Next();
            while (feature != null)
            {
                Feature jsonFeature = CreateJsonFeature(feature, -1);
                featureCollection.Features.Add(jsonFeature);
                feature = features.Next();
            }
            // 将FeatureCollection对象转换为JSON字符串
            string json = JsonConvert.SerializeObject(featureCollection);
            // Overwrites the same output file as the other Create* methods.
            File.WriteAllText(PathHelper.geoJsonPath(), json);
            return json;
        }
        /// <summary>
        /// 根据要素创造geojson对象
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public static Feature CreateJsonFeature(IFeature feature, int fieldIndex)
        {
            // -1 is the sentinel for "no attribute", and the feature is built from geometry alone.
            // Any other index is read with get_Value and stored under "name". For example, index 2
            // on a row whose third field holds "Road A" gives properties {"name": "Road A"}.
            if (fieldIndex == -1)
            {
                Feature jsonFeature = new Feature(CreateGeometryObjectFromEsriGeometry(feature.Shape));
                return jsonFeature;
            }
            else
            {
                // The raw field value object is stored as is, and Json.NET serializes it by its
                // runtime type.
                object fieldValue = feature.get_Value(fieldIndex);
                Dictionary<string, object> properties = new Dictionary<string, object>
                        {
                            { "name", fieldValue},
                        };
                Feature jsonFeature = new Feature(CreateGeometryObjectFromEsriGeometry(feature.Shape), properties);
                return jsonFeature;
            }
        }
        /// <summary>
        /// 根据几何转化成geojson对象
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public static IGeometryObject CreateGeometryObjectFromEsriGeometry(IGeometry pGeometry)
        {
            // Curve segments are checked first because GetLine and GetRing read only each
            // segment's FromPoint and ToPoint, so an arc left in place would collapse to its
            // chord. Weeding with 0.001 therefore runs before any vertex is read.
            if(IsGeometryExistArc(pGeometry))
            {
                WeedGeometryOpera(ref pGeometry, 0.001);
            }
            // Point and multipoint go to GetPoint, the line family to GetLine, and polygon, ring
            // and envelope to GetPolygon; any other geometry type returns null.
            switch (pGeometry.GeometryType)
            {
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint:
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryMultipoint:
                    return GetPoint(pGeometry);
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline:
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryLine:
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPath:
                    return GetLine(pGeometry);
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon:
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryRing:
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryEnvelope:
                    return GetPolygon(pGeometry);
                default:
                    return null;
            }
        }
        /// <summary>
        /// 判断图形是否存在曲线几何
        /// </summary>
        /// <param name="geo"></param>
        /// <returns></returns>
        public static bool IsGeometryExistArc(IGeometry geo)
        {
            // A null geometry counts as having no curves, so the dispatcher skips weeding for it.
            if (geo == null)
            {
                return false;
            }
            // Multipart shapes are scanned segment by segment, while a curve segment passed in
            // directly is itself a curve.
            switch (geo.GeometryType)
            {
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline:
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon:
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryRing:
                    {
                        // Polylines, polygons and rings expose the segments of all their parts
                        // through ISegmentCollection.
                        ISegmentCollection segmentCollection = geo as ISegmentCollection;
                        int segmentCount = segmentCollection.SegmentCount;
                        for (int i = 0; i < segmentCount; i++)
                        {
                            ESRI.ArcGIS.Geometry.esriGeometryType esriGeometry = segmentCollection.get_Segment(i).GeometryType;
                            // The first Bezier, circular or elliptic arc found ends the scan with
                            // true; a shape made only of straight line segments falls through to
                            // false.
                            if (esriGeometry == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryBezier3Curve || esriGeometry == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryCircularArc || esriGeometry == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryEllipticArc)
                            {
                                return true;
                            }
                        }
                        // Leaves the switch for the final return false once every segment has been
                        // checked.
                        break;
                    }
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryBezier3Curve:
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryCircularArc:
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryEllipticArc:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// 把曲线转化为直线
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="maxAllowableOffsetFactor"></param>
        public static void WeedGeometryOpera(ref IGeometry geo, double maxAllowableOffsetFactor)
        {
            // Null input is ignored and the reference stays null.
            if (geo == null)
            {
                return;
            }
            try
            {
                // Geometries that do not implement IPolycurve are left as they are.
                IPolycurve polycurve = geo as IPolycurve;
                if (polycurve != null)
                {
                    // Weed changes the geometry in place with the given offset factor.
                    // IsKnownSimple is then reset to false so Simplify does not skip the geometry
                    // as already simple. Any exception from these calls is swallowed, so
                    // conversion continues with the geometry in whatever state the failing step
                    // left it.
                    polycurve.Weed(maxAllowableOffsetFactor);
                    (geo as ITopologicalOperator3).IsKnownSimple = false;
                    (geo as ITopologicalOperator3).Simplify();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// 点要素转化
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public static IGeometryObject GetPoint(IGeometry pGeometry)
        {
            // The spatial reference is read once and handed to ProjectedToGeographic for every
            // vertex of this geometry.
            ISpatialReference spatialReference = pGeometry.SpatialReference;
            IPointCollection pPointCollection = pGeometry as IPointCollection;
            // A single IPoint is not a point collection, so it takes this branch. GeoJSON.Net's
            // Position takes latitude first, which is why Y is passed before X.
            if (pPointCollection == null)
            {
                IPoint point = pGeometry as IPoint;
                if (point != null)
                {
                    Position position = new Position(point.Y, point.X);
                    // Each position goes through ProjectedToGeographic and then Wgs84_To_bd09, in
                    // that order, before the GeoJSON Point is built.
                    Point jsonPoint = new Point(TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position)));
                    return jsonPoint;
                }
            }
            // An empty collection returns null, and exactly one point returns a Point rather than
            // a one-member MultiPoint.
            if (pPointCollection.PointCount > 0)
            {
                if (pPointCollection.PointCount == 1)
                {
                    Position position = new Position(pPointCollection.Point[0].Y, pPointCollection.Point[0].X);
                    Point jsonPoint = new Point(TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position)));
                    return jsonPoint;
                }
                else
                {
                    // Vertices are converted in collection order; for example, a three-point
                    // multipoint gives a MultiPoint of three Points in the same order.
                    List<Point> points = new List<Point>();
                    for (int i = 0; i < pPointCollection.PointCount; i++)
                    {
                        Position position = new Position(pPointCollection.Point[i].Y, pPointCollection.Point[i].X);
                        Point jsonPoint = new Point(TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position)));
                        points.Add(jsonPoint);
                    }
                    MultiPoint multiPoint = new MultiPoint(points);
                    return multiPoint;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns ToString() of the object GetPoint builds.
        /// </summary>
        public static string GetPointString(IGeometry pGeometry)
        {
            return GetPoint(pGeometry).ToString();
        }
        /// <summary>
        /// 线要素转化
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public static IGeometryObject GetLine(IGeometry pGeometry)
        {
            // A polyline is treated as a collection of paths, and each path becomes one GeoJSON
            // LineString.
            ISpatialReference spatialReference = pGeometry.SpatialReference;
            IGeometryCollection geometryCollection = pGeometry as IGeometryCollection;
            // No parts returns null, one part returns a LineString, and two or more parts return a
            // MultiLineString.
            if (geometryCollection.GeometryCount > 0)
            {
                if (geometryCollection.GeometryCount == 1)
                {
                    ISegmentCollection segmentCollection = geometryCollection.get_Geometry(0) as ISegmentCollection;
                    // A one-segment path gives exactly its two end points, the same list the
                    // general loop below would produce.
                    if (segmentCollection.SegmentCount == 1)
                    {
                        List<IPosition> points = new List<IPosition>();
                        IPoint point1 = segmentCollection.get_Segment(0).FromPoint;
                        Position position = new Position(point1.Y, point1.X);
                        IPosition fromPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position));
                        points.Add(fromPosition);
                        IPoint point2 = segmentCollection.get_Segment(0).ToPoint;
                        Position position1 = new Position(point2.Y, point2.X);
                        IPosition toPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position1));
                        points.Add(toPosition);
                        LineString lineString = new LineString(points);
                        return lineString;
                    }
                    else
                    {
                        List<IPosition> points = new List<IPosition>();
                        // Each segment contributes its FromPoint and only the last also adds its
                        // ToPoint, so a path of n connected segments yields n + 1 positions. For
                        // example, segments A-B, B-C and C-D give A, B, C, D with no repeated
                        // vertex.
                        for (int j = 0; j < segmentCollection.SegmentCount; j++)
                        {
                            ISegment segment = segmentCollection.get_Segment(j);
                            IPoint point1 = segment.FromPoint;
                            Position position = new Position(point1.Y, point1.X);
                            IPosition fromPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position));
                            points.Add(fromPosition);
                            if (j == segmentCollection.SegmentCount - 1)
                            {
                                IPoint point2 = segment.ToPoint;
                                Position position1 = new Position(point2.Y, point2.X);
                                IPosition toPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position1));
                                points.Add(toPosition);
                            }
                        }
                        LineString lineString = new LineString(points);
                        return lineString;
                    }
                }
                else
                {
                    // Each part follows the same one-segment and many-segment rules as the
                    // single-part case, and the parts keep their order in the MultiLineString.
                    List<LineString> lineStrings = new List<LineString>();
                    for (int k = 0; k < geometryCollection.GeometryCount; k++)
                    {
                        IGeometry geometry = geometryCollection.get_Geometry(k);
                        ISegmentCollection segmentCollection = geometry as ISegmentCollection;
                        if (segmentCollection.SegmentCount == 1)
                        {
                            List<IPosition> partPoints = new List<IPosition>();
                            IPoint point1 = segmentCollection.get_Segment(0).FromPoint;
                            Position position = new Position(point1.Y, point1.X);
                            IPosition fromPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position));
                            partPoints.Add(fromPosition);
                            IPoint point2 = segmentCollection.get_Segment(0).ToPoint;
                            Position position1 = new Position(point2.Y, point2.X);
                            IPosition toPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position1));
                            partPoints.Add(toPosition);
                            LineString lineString = new LineString(partPoints);
                            lineStrings.Add(lineString);
                        }
                        else
                        {
                            List<IPosition> partPoints = new List<IPosition>();
                            for (int j = 0; j < segmentCollection.SegmentCount; j++)
                            {
                                ISegment segment = segmentCollection.get_Segment(j);
                                IPoint point1 = segment.FromPoint;
                                Position position = new Position(point1.Y, point1.X);
                                IPosition fromPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position));
                                partPoints.Add(fromPosition);
                                if (j == segmentCollection.SegmentCount - 1)
                                {
                                    IPoint point2 = segment.ToPoint;
                                    Position position1 = new Position(point2.Y, point2.X);
                                    IPosition toPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position1));
                                    partPoints.Add(toPosition);
                                }
                            }
                            LineString lineString = new LineString(partPoints);
                            lineStrings.Add(lineString);
                        }
                    }
                    MultiLineString multiLineString = new MultiLineString(lineStrings);
                    return multiLineString;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns ToString() of the object GetLine builds.
        /// </summary>
        public static string GetLineString(IGeometry pGeometry)
        {
            return GetLine(pGeometry).ToString();
        }
        /// <summary>
        /// Turns one ring into a position list using the same FromPoint/ToPoint walk as GetLine.
        /// </summary>
        public static List<IPosition> GetRing(IGeometry pGeometry)
        {
            ISpatialReference spatialReference = pGeometry.SpatialReference;
            ISegmentCollection segmentCollection = pGeometry as ISegmentCollection;
            // A ring made of a single segment returns null instead of a list.
            if(segmentCollection.SegmentCount == 1)
            {
                return null;
            }
            List<IPosition> points = new List<IPosition>();
            // The last segment's ToPoint is the ring's start point again, so adding it closes the
            // list as GeoJSON requires for polygon rings. For example, a square of four segments
            // gives five positions whose first and last are equal.
            for (int i = 0; i < segmentCollection.SegmentCount; i++)
            {
                ISegment segment = segmentCollection.Segment[i];
                IPoint point1 = segment.FromPoint;
                Position position = new Position(point1.Y, point1.X);
                IPosition fromPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position));
                points.Add(fromPosition);
                if (i == segmentCollection.SegmentCount - 1)
                {
                    IPoint point2 = segment.ToPoint;
                    Position position1 = new Position(point2.Y, point2.X);
                    IPosition toPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position1));
                    points.Add(toPosition);
                }
            }
            return points;
        }
        /// <summary>
        /// 面要素转化
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public static IGeometryObject GetPolygon(IGeometry pGeometry)
        {
            // Each exterior ring, together with its own interior rings, becomes one GeoJSON
            // Polygon collected here.
            List<Polygon> polygons = new List<Polygon>();
            // The exterior and interior ring bags are read through IPolygon4; a geometry that does
            // not implement it returns null.
            IPolygon4 pPolygon = pGeometry as IPolygon4;
            if (pPolygon != null)
            {
                IEnumGeometry enumRing = pPolygon.ExteriorRingBag as IEnumGeometry;
                // Reset places the enumerator before the first ring so Next starts from the
                // beginning.
                enumRing.Reset();
                IRing aRing = enumRing.Next() as IRing;
                while (aRing != null)
                {
                    List<LineString> lineStrings = new List<LineString>();
                    List<IPosition> ringPositions = GetRing(aRing);
                    LineString lineString = new LineString(ringPositions);
                    lineStrings.Add(lineString);
                    // get_InteriorRingBag returns only the holes that belong to this exterior
                    // ring, so holes stay with their own shell. They are added after the shell
                    // because GeoJSON takes a polygon's first ring as its exterior.
                    IEnumGeometry enumInteriorRing = pPolygon.get_InteriorRingBag(aRing) as IEnumGeometry;
                    enumInteriorRing.Reset();
                    IRing aInteriorRing = enumInteriorRing.Next() as IRing;
                    while (aInteriorRing != null)
                    {
                        List<IPosition> holePositions = GetRing(aInteriorRing);
                        LineString holeLineString = new LineString(holePositions);
                        lineStrings.Add(holeLineString);
                        aInteriorRing = enumInteriorRing.Next() as IRing;
                    }
                    Polygon polygon = new Polygon(lineStrings);
                    polygons.Add(polygon);
                    aRing = enumRing.Next() as IRing;
                }
                // One exterior ring returns a Polygon. Any other count, including zero, returns a
                // MultiPolygon, so a polygon with no rings gives an empty MultiPolygon.
                if (polygons.Count == 1)
                {
                    return polygons[0];

                }
                else
                {
                    MultiPolygon multiPolygon = new MultiPolygon(polygons);
                    return multiPolygon;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns ToString() of the object GetPolygon builds.
        /// </summary>
        public static string GetPolygonString(IGeometry pGeometry)
        {
            return GetPolygon(pGeometry).ToString();
        }
        /// <summary>
        /// 获取图形转化的点集合
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public static List<IPosition> getListPosition(IGeometry pGeometry)
        {
            // Unlike GetLine and GetRing, this reads the point collection's vertices directly and
            // flattens all parts into one list, so part boundaries are not kept. Each vertex still
            // goes through ProjectedToGeographic and Wgs84_To_bd09.
            ISpatialReference spatialReference = pGeometry.SpatialReference;
            IPointCollection pPointCollection = pGeometry as IPointCollection;
            List<IPosition> positions = new List<IPosition>();
            for (int i = 0; i < pPointCollection.PointCount; i++)
            {
                Position position = new Position(pPointCollection.Point[i].Y, pPointCollection.Point[i].X);
                IPosition bdPosition = TransProjectHelper.Wgs84_To_bd09(TransProjectHelper.ProjectedToGeographic(spatialReference, position));
                positions.Add(bdPosition);
            }
            return positions;
        }
    }
}
