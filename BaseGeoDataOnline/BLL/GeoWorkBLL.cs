/*
 * Static helpers that open ArcGIS feature classes, tables and workspaces from file paths, then
 * read, create, change or delete them. Most path-based methods pass the path to
 * GetWorkPathByDataPath, which splits it into a workspace location, an optional feature dataset
 * name and an item name. GetFeatureClassByPath or GetTableByPath then opens a new workspace and
 * finds the item there. The caller owns the COM object these openers return, and most methods here
 * release it with Marshal.ReleaseComObject once they have read counts, fields or spatial
 * references. The Add*Feature methods work on a feature class that is already open and map each
 * FieldAndValueDto to a field by its 序号 position before Store writes the row.
 */
using BaseGeoDataOnline.DTO;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using IxriNex;

namespace BaseGeoDataOnline.BLL
{
    /// <summary>
    /// The class has no fields, so calls share no state. Each lookup by path opens its workspace
    /// again, and no handle stays open between calls.
    /// </summary>
    public class GeoWorkBLL
    {
        /// <summary>
        /// Only the first geometry type that the helper reports is used.
        /// </summary>
        public static esriGeometryType GetFeatureClassType(string featurepath)
        {
            // featurepath goes to the helper exactly as given, without being resolved through
            // GetWorkPathByDataPath first.
            return IxriNex.FeatureClass.GetFeatureClassGeoType(featurepath)[0];
        }

        /// <summary>
        /// The cursor is recycling, so the same feature object is reused on each NextFeature.
        /// Values are copied into the DTO before the cursor advances.
        /// </summary>
        public static List<FeatureMsgDto> GetFeatureDtos(string featurepath, string nameFieldName)
        {
            List<FeatureMsgDto> dtos = new List<FeatureMsgDto>();
            // The type from resolution is not used here. Only the opened class matters.
            IFeatureClass featureClass = GetFeatureClassByPath(featurepath, out string type);
            // The index is looked up once, before the loop, so every row reads the same column
            // position.
            int nameIndex = featureClass.FindField(nameFieldName);
            // A null query filter selects every row of the class.
            IFeatureCursor pFeatureCursor = featureClass.Search(null, true);
            IFeature pFeature = pFeatureCursor.NextFeature();
            while (pFeature != null)
            {
                // ObjToStr turns a null or DBNull name into "", so a row with no name still
                // produces a DTO and is not skipped. The OID and the string are plain values, so
                // later cursor steps cannot change them.
                FeatureMsgDto dto = new FeatureMsgDto()
                {
                    Id = pFeature.OID,
                    名称 = ObjToStr(pFeature.get_Value(nameIndex))
                };

                dtos.Add(dto);
                pFeature = pFeatureCursor.NextFeature();
            }

            // The handles are released only after NextFeature has returned null, so no row is read
            // from a released cursor.
            if (pFeatureCursor != null && Marshal.IsComObject(pFeatureCursor)) Marshal.ReleaseComObject(pFeatureCursor);
            if (featureClass != null && Marshal.IsComObject(featureClass)) Marshal.ReleaseComObject(featureClass);
            return dtos;
        }

        public static bool GetSpatialReference(string featurepath, out ISpatialReference sR)
        {
            IFeatureClass featureClass = GetFeatureClassByPath(featurepath, out string type);
            // The class is read through its IGeoDataset interface to get the spatial reference
            // before the class is released below.
            sR = (featureClass as IGeoDataset).SpatialReference;
            // Only the feature class is released. The spatial reference handed back stays usable.
            if (featureClass != null && Marshal.IsComObject(featureClass)) Marshal.ReleaseComObject(featureClass);
            // Here false comes back with sR null, which callers can tell apart from a reference
            // that exists but fails the code test.
            if (sR == null)
            {
                return false;
            }

            // Only coordinate systems based on geographic code 4490 or 4326 pass. A projected
            // system is judged by its underlying geographic system, and a system with no spatial
            // reference fails. sR is still returned when the method returns false.
            if (sR is IProjectedCoordinateSystem projectSR)
            {
                // A projected system is tested by the FactoryCode of its geographic base, not by
                // its own code. For example, a projected system built on 4490 passes, even though
                // its own code is a projected one.
                if (projectSR.GeographicCoordinateSystem.FactoryCode != 4490 && projectSR.GeographicCoordinateSystem.FactoryCode != 4326)
                {
                    return false;
                }
            }
            else if (sR.FactoryCode != 4490 && sR.FactoryCode != 4326)
            {
                // For example, a geographic system with code 4326 goes on to return true, while
                // one with any other code stops here.
                return false;
            }

            return true;
        }

        public static List<string> GetAllFieldByData(string dataPath)
        {
            // The table opener is used, so stand-alone tables work as well. For a feature class
            // the list also includes its OID and geometry fields. datatype is not read.
            ITable table = GetTableByPath(dataPath, out string datatype);
            List<string> list = new List<string>();
            IFields fields = table.Fields;
            int fieldCount = fields.FieldCount;
            // Names are listed in stored order, so each one's position equals the index that
            // FindField and get_Field use for it.
            for (int i = 0; i < fieldCount; i++)
            {
                IField field = fields.get_Field(i);
                list.Add(field.Name);
            }
            if (table != null && Marshal.IsComObject(table)) Marshal.ReleaseComObject(table);
            return list;
        }

        /// <summary>
        /// A null value makes ToString throw, and the result is then "". A DBNull value also
        /// becomes "".
        /// </summary>
        public static string ObjToStr(object obj)
        {
            try
            {
                // Every exception from ToString is caught, not only the one a null value raises.
                return obj.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public static int GetFeatureCount(string featurepath)
        {
            IFeatureClass featureClass = GetFeatureClassByPath(featurepath, out string type);
            // FeatureCount with a null filter counts every row of the class.
            int count = featureClass.FeatureCount(null);
            if (featureClass != null && Marshal.IsComObject(featureClass)) Marshal.ReleaseComObject(featureClass);
            return count;
        }

        /// <summary>
        /// A path that does not open gives null, which is not released.
        /// </summary>
        public static bool CheckIsExistFeatureClass(string path)
        {
            IFeatureClass featureClass = GetFeatureClassByPath(path, out string type);
            // Opening is the test itself. A path that resolves but names nothing also ends in
            // null, because GetFeatureClassByPath catches the failure to open.
            bool exists = featureClass != null;
            try
            {
                // Errors during release are swallowed, so only the result of opening decides the
                // answer.
                if (featureClass != null && Marshal.IsComObject(featureClass)) Marshal.ReleaseComObject(featureClass);
            }
            catch
            {
            }
            return exists;
        }

        /// <summary>
        /// A field that exists but is not editable or not a string gives false here.
        /// </summary>
        public static bool CheckIsExistEditableStringField(string path, string fieldName)
        {
            // Only editable string fields count, so the name check is case-sensitive as
            // List.Contains compares.
            return GetEditableStringFieldByData(path).Contains(fieldName);
        }

        /// <summary>
        /// Both tests must pass. The OID and geometry fields drop out because neither has the
        /// string type.
        /// </summary>
        public static List<string> GetEditableStringFieldByData(string dataPath)
        {
            ITable table = GetTableByPath(dataPath, out string datatype);
            List<string> list = new List<string>();
            IFields fields = table.Fields;
            int fieldCount = fields.FieldCount;
            for (int i = 0; i < fieldCount; i++)
            {
                IField field = fields.get_Field(i);
                if (field.Editable && field.Type == esriFieldType.esriFieldTypeString)
                {
                    list.Add(field.Name);
                }
            }

            if (table != null && Marshal.IsComObject(table)) Marshal.ReleaseComObject(table);
            return list;
        }

        /// <summary>
        /// Uses the same open, list and release steps as GetAllFieldByData. Only the filter inside
        /// the loop differs.
        /// </summary>
        public static List<string> GetEditableFieldByData(string dataPath)
        {
            ITable table = GetTableByPath(dataPath, out string datatype);
            List<string> list = new List<string>();
            IFields fields = table.Fields;
            int fieldCount = fields.FieldCount;
            for (int i = 0; i < fieldCount; i++)
            {
                IField field = fields.get_Field(i);
                // Every editable non-geometry field is returned, whatever its type.
                if (field.Editable && field.Type != esriFieldType.esriFieldTypeGeometry)
                {
                    list.Add(field.Name);
                }
            }

            if (table != null && Marshal.IsComObject(table)) Marshal.ReleaseComObject(table);
            return list;
        }

        /// <summary>
        /// fc is opened and released by the caller, not here. x and y are used as given, and
        /// nothing here projects them into the class's coordinate system.
        /// </summary>
        public static bool AddPointFeature(IFeatureClass fc, List<FieldAndValueDto> dtos, double x, double y, out string msg, out IFeature feature)
        {
            try
            {
                IPoint point = new PointClass();
                point.PutCoords(x, y);
                feature = fc.CreateFeature();
                feature.Shape = point;
                // Values whose 序号 falls outside the field range are skipped silently. For a
                // non-nullable field, null or DBNull becomes 0 for numeric types and "" for all
                // other types, so Store does not reject a missing value.
                foreach (var item in dtos)
                {
                    int index = item.序号;
                    // For example, with 5 fields, 序号 4 is written, while 序号 5 or -1 is ignored
                    // without any error.
                    if (index >= 0 && index < fc.Fields.FieldCount)
                    {
                        var field = fc.Fields.get_Field(index);
                        // A nullable field takes 字段值 as it is, null included.
                        if (field.IsNullable)
                        {
                            feature.set_Value(index, item.字段值);
                        }
                        else
                        {
                            if (item.字段值 == DBNull.Value || item.字段值 == null)
                            {
                                // For example, a null for a non-nullable Integer field stores 0. A
                                // null for a non-nullable Date field gets "", because every type
                                // that is not numeric takes the else branch.
                                if (field.Type == esriFieldType.esriFieldTypeDouble || field.Type == esriFieldType.esriFieldTypeInteger || field.Type == esriFieldType.esriFieldTypeSingle || field.Type == esriFieldType.esriFieldTypeSmallInteger)
                                {
                                    feature.set_Value(index, 0);
                                }
                                else
                                {
                                    feature.set_Value(index, "");
                                }
                            }
                            else
                            {
                                feature.set_Value(index, item.字段值);
                            }
                        }
                    }
                }
                // Store is the step that writes the row. If any set_Value throws, Store is
                // skipped, feature is reported as null and msg carries the error.
                feature.Store();
                // An empty msg marks success. The out feature is the stored row, which the caller
                // then holds.
                msg = "";
                return true;
            }
            catch (Exception e)
            {
                // Any failure, from building the point through Store, ends here with the exception
                // message after the fixed prefix.
                msg = "新增记录失败：" + e.Message;
                feature = null;
                return false;
            }
        }

        /// <summary>
        /// Uses the same attribute mapping as AddPointFeature. Only the geometry differs, and the
        /// stored feature is returned rather than its OID.
        /// </summary>
        public static bool AddPolyLineFeature(IFeatureClass fc, List<FieldAndValueDto> dtos, List<double> xs, List<double> ys, out string msg, out IFeature feature)
        {
            try
            {
                IPolyline line = new PolylineClass();
                IPointCollection points = line as IPointCollection;
                // Vertices are taken pairwise from xs and ys in list order. Unlike the polygon
                // path, no closing point is added.
                for (int i = 0; i < xs.Count; i++)
                {
                    IPoint point = new PointClass();
                    point.PutCoords(xs[i], ys[i]);
                    points.AddPoint(point);
                }
                feature = fc.CreateFeature();
                feature.Shape = line;
                // This block repeats the attribute rules of AddPointFeature, so a change there
                // must be made here and in AddPolygonFeature as well.
                foreach (var item in dtos)
                {
                    int index = item.序号;
                    if (index >= 0 && index < fc.Fields.FieldCount)
                    {
                        var field = fc.Fields.get_Field(index);
                        if (field.IsNullable)
                        {
                            feature.set_Value(index, item.字段值);
                        }
                        else
                        {
                            if (item.字段值 == DBNull.Value || item.字段值 == null)
                            {
                                if (field.Type == esriFieldType.esriFieldTypeDouble || field.Type == esriFieldType.esriFieldTypeInteger || field.Type == esriFieldType.esriFieldTypeSingle || field.Type == esriFieldType.esriFieldTypeSmallInteger)
                                {
                                    feature.set_Value(index, 0);
                                }
                                else
                                {
                                    feature.set_Value(index, "");
                                }
                            }
                            else
                            {
                                feature.set_Value(index, item.字段值);
                            }
                        }
                    }
                }
                // A failed Store also goes to the catch, so feature is reported as null even
                // though CreateFeature returned an object.
                feature.Store();
                msg = "";
                return true;
            }
            catch (Exception e)
            {
                msg = "新增记录失败：" + e.Message;
                feature = null;
                return false;
            }
        }

        /// <summary>
        /// Returns the OID of the new row instead of the feature object. xs and ys give the ring in
        /// order, and ys needs at least xs.Count entries.
        /// </summary>
        public static bool AddPolygonFeature(IFeatureClass fc, List<FieldAndValueDto> dtos, List<double> xs, List<double> ys, out string msg, out int oid)
        {
            try
            {
                // 创建多边形（使用原始坐标）
                IPolygon polygon = new PolygonClass();
                IPointCollection points = polygon as IPointCollection;

                // 添加环坐标点
                for (int i = 0; i < xs.Count; i++)
                {
                    // The ring is taken as the caller gives it. It does not have to be closed
                    // already.
                    IPoint point = new PointClass();
                    point.PutCoords(xs[i], ys[i]);
                    points.AddPoint(point);
                }

                //确保闭合
                IPoint closingPoint = new PointClass();
                // xs[0] on an empty list throws, so the method returns false with oid -1. For
                // example, xs {0, 4, 0} and ys {0, 0, 3} become four points ending back at 0,0.
                // Input that is already closed gets its first point added once more.
                closingPoint.PutCoords(xs[0], ys[0]);
                points.AddPoint(closingPoint);

                // 检查环的方向，确保外环为顺时针
                CheckAndFixPolygonOrientation(polygon);

                // 创建要素并设置形状
                IFeature feature = fc.CreateFeature();
                // The orientation check runs before this assignment, so the stored shape holds the
                // reversed ring when reversal was needed.
                feature.Shape = polygon;

                // 设置属性字段
                foreach (var item in dtos)
                {
                    int index = item.序号;
                    // Out-of-range 序号 values are skipped here exactly as in the point and line
                    // methods.
                    if (index >= 0 && index < fc.Fields.FieldCount)
                    {
                        var field = fc.Fields.get_Field(index);
                        if (field.IsNullable)
                        {
                            feature.set_Value(index, item.字段值);
                        }
                        else
                        {
                            // Only DBNull.Value and null count as missing. Any other value, ""
                            // included, is written unchanged.
                            if (item.字段值 == DBNull.Value || item.字段值 == null)
                            {
                                if (field.Type == esriFieldType.esriFieldTypeDouble ||
                                    field.Type == esriFieldType.esriFieldTypeInteger ||
                                    field.Type == esriFieldType.esriFieldTypeSingle ||
                                    field.Type == esriFieldType.esriFieldTypeSmallInteger)
                                {
                                    feature.set_Value(index, 0);
                                }
                                else
                                {
                                    feature.set_Value(index, "");
                                }
                            }
                            else
                            {
                                feature.set_Value(index, item.字段值);
                            }
                        }
                    }
                }

                // oid is read after Store, so it is the id of the row that was written. It is -1
                // on failure.
                feature.Store();
                msg = "";
                oid = feature.OID;
                return true;
            }
            catch (Exception e)
            {
                // oid is set to -1 only on this path, so callers can test it alone to detect
                // failure.
                msg = "新增记录失败：" + e.Message;
                oid = -1;
                return false;
            }
        }

        /// <summary>
        /// 检查并修正多边形环的方向，确保为顺时针
        /// </summary>
        public static void CheckAndFixPolygonOrientation(IPolygon polygon)
        {
            // A null argument throws. When AddPolygonFeature is the caller, its catch turns that
            // into a false return.
            if (polygon == null)
                throw new ArgumentNullException(nameof(polygon));

            // 如果不是顺时针，则反转
            if (IxriNex.Geometry.Polygon.GetFeatureArea(polygon) <= 0)   // 正为顺时针
            {
                // Zero also counts as needing reversal, so a flat ring with no area is reversed
                // too.
                ReverseRingOrientation(polygon);
            }
        }

        /// <summary>
        /// 反转环的方向（顺时针变逆时针，逆时针变顺时针）
        /// </summary>
        private static void ReverseRingOrientation(IPolygon polygon)
        {
            // Ring reversal: the points are copied in reverse order into a scratch collection,
            // then the original is emptied and refilled. The scratch collection has to be filled
            // first, because removing points before reading them would lose them.
            IPointCollection pointColl = polygon as IPointCollection;
            // A polygon that does not expose IPointCollection is left unchanged.
            if (pointColl == null)
                return;

            // 创建临时点集合并反向添加点
            IPointCollection tempPoints = new PolygonClass();
            // The count is read once, before any point moves, so the reverse loop and RemovePoints
            // cover the same range.
            int pointCount = pointColl.PointCount;

            // 反向遍历点
            for (int i = pointCount - 1; i >= 0; i--)
            {
                // For example, the ring A,B,C,A becomes A,C,B,A. The first and last points still
                // match, so the ring stays closed.
                IPoint point = pointColl.get_Point(i);
                tempPoints.AddPoint(point);
            }

            // 清空原始点集合并添加反转后的点
            pointColl.RemovePoints(0, pointCount);
            // All of the polygon's points are reversed as one sequence, and the refilled
            // collection keeps the original count.
            pointColl.AddPointCollection(tempPoints);
        }

        /// <summary>
        /// Always builds a geographic coordinate system, so a projected code is not accepted here.
        /// </summary>
        public static ISpatialReference GetSpatialReferenceByWKID(int wkid)
        {
            ISpatialReferenceFactory srFactory = new SpatialReferenceEnvironmentClass();
            // A failure from the factory is not caught here, so it reaches the caller.
            var sR = srFactory.CreateGeographicCoordinateSystem(wkid);
            return sR;
        }

        public static int GetFieldIndex(string featurePath, string fieldName)
        {
            IFeatureClass featureClass = GetFeatureClassByPath(featurePath, out string type);
            // FindField reports a missing field as -1, and that value is passed straight back.
            int index = featureClass.FindField(fieldName);
            if (featureClass != null && Marshal.IsComObject(featureClass)) Marshal.ReleaseComObject(featureClass);
            return index;
        }

        /// <summary>
        /// Success is reported even when no feature has that id.
        /// </summary>
        public static bool DeleteFeature(string featurePath, int oid, out string msg)
        {
            // Declared outside the try so that the finally block can release it whether the delete
            // succeeds or fails.
            IFeatureClass featureClass = null;
            try
            {
                featureClass = GetFeatureClassByPath(featurePath, out string type);
                IFeature feature = featureClass.GetFeature(oid);
                if (feature != null)
                {
                    feature.Delete();
                }
                // msg and true are set together, so true always comes with "删除成功".
                msg = "删除成功";
                return true;
            }
            catch (Exception e)
            {
                msg = "删除失败：" + e.Message;
                return false;
            }
            finally { if (featureClass != null && Marshal.IsComObject(featureClass)) Marshal.ReleaseComObject(featureClass); }
        }

        public static IFeatureClass CreatFeatureClass(string featurepath, ISpatialReference spatialReference, esriGeometryType esriGeometryType, out string msg)
        {
            // Only workPath, datasetName and fcName are used. The resolved type and factory are
            // ignored, because GetWorkspaceByPath below picks its factory again from the extension
            // of workPath.
            string workPath = GetWorkPathByDataPath(featurepath, out string datasetName, out string fcName, out string workspaceType, out Type workspaceFactoryType);
            if (string.IsNullOrEmpty(workPath))
            {
                msg = "生成要素类失败：不是正确的要素类路径";
                return null;
            }

            // An existing target makes this method return null with a message instead of
            // overwriting the target.
            bool canCreate = !CheckIsExistData(featurepath);
            // msg is set on both branches, so it is "" exactly when creation goes ahead.
            msg = canCreate ? "" : "目标数据已存在。为保护原数据，请使用新的名称。";
            if (canCreate)
            {
                int type;
                // GetWorkspaceByPath picks the factory from workPath: .gdb, .mdb, or a shapefile
                // folder for anything else. type is not read.
                var workspace = GetWorkspaceByPath(workPath, out type);
                // The new class gets only the "Shape" geometry field. Attribute fields are added
                // later through AddField.
                IFields fields = new FieldsClass();
                IFieldsEdit fieldsEdit = fields as IFieldsEdit;
                IField field = new FieldClass();
                IFieldEdit fieldEdit = field as IFieldEdit;
                // The field is named "Shape", the same name passed below as the shape field of
                // CreateFeatureClass, so the two must change together.
                fieldEdit.Name_2 = "Shape";
                fieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                IGeometryDef geometryDef = new GeometryDefClass();
                IGeometryDefEdit geometryDefEdit = geometryDef as IGeometryDefEdit;
                // The geometry type passed in fixes what every later feature of this class must
                // be, for example a polygon for AddPolygonFeature.
                geometryDefEdit.GeometryType_2 = esriGeometryType;
                // With no spatial reference given, an unknown coordinate system with a domain of
                // -1000000 to 1000000 on both axes is used. Coordinates outside that square cannot
                // be stored.
                if (spatialReference == null)
                {
                    IUnknownCoordinateSystem unknownCoordinateSystem = new UnknownCoordinateSystemClass();
                    unknownCoordinateSystem.SetDomain(-1000000, 1000000, -1000000, 1000000);
                    geometryDefEdit.SpatialReference_2 = unknownCoordinateSystem;
                }
                else
                {
                    geometryDefEdit.SpatialReference_2 = spatialReference;
                }
                // The geometry definition goes onto the field before the field joins the
                // collection, so the collection carries both the type and the spatial reference.
                fieldEdit.GeometryDef_2 = geometryDef;
                fieldsEdit.AddField(field);
                IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
                // A non-empty dataset name means the class is created inside that feature dataset,
                // which must already exist.
                if (!string.IsNullOrEmpty(datasetName))
                {
                    // Nothing catches a failure from OpenFeatureDataset or CreateFeatureClass
                    // here, so an exception reaches the caller instead of coming back through msg.
                    // The two nulls leave the class identifiers at their defaults.
                    IFeatureClass featureClass = featureWorkspace.OpenFeatureDataset(datasetName).CreateFeatureClass(fcName, fields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
                    return featureClass;
                }
                else
                {
                    // Outside a dataset, fcName is passed as resolved, extension included, so a
                    // shapefile path creates a file with that name.
                    IFeatureClass featureClass = featureWorkspace.CreateFeatureClass(fcName, fields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
                    return featureClass;
                }
            }

            // Only reached when the target already exists. msg then holds the reason.
            return null;
        }

        /// <summary>
        /// Takes one path or several separated by ';'. It returns true only if every path opens as
        /// a feature class or a table. Null, empty or all-separator input returns false.
        /// </summary>
        public static bool CheckIsExistData(string dataPath)
        {
            if (string.IsNullOrEmpty(dataPath))
            {
                return false;
            }
            // For example, "D:\\a.gdb\\roads;;D:\\a.gdb\\rivers" splits into two paths, and the
            // empty middle entry is dropped.
            List<string> list = dataPath.Split(new char[]
            {
                ';'
            }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
            foreach (string path in list)
            {
                // Both openers are tried on each path, so a stand-alone table passes even though
                // it is not a feature class.
                IFeatureClass featureClass = GeoWorkBLL.GetFeatureClassByPath(path);
                ITable table = GeoWorkBLL.GetTableByPath(path);
                bool exists = featureClass != null || table != null;
                // One of the two handles is often null and is not released, so the existence test
                // still runs.
                try
                {
                    if (featureClass != null && Marshal.IsComObject(featureClass)) Marshal.ReleaseComObject(featureClass);
                    if (table != null && Marshal.IsComObject(table)) Marshal.ReleaseComObject(table);
                }
                catch
                {
                }
                // The first path that opens as neither ends the loop with false. Later paths are
                // not checked.
                if (!exists)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A path that does not exist is reported as success, so callers can use this before
        /// re-creating data.
        /// </summary>
        public static bool DeleteGeoData(string featurePath, out string msg)
        {
            try
            {
                if (CheckIsExistData(featurePath))
                {
                    // The table opener is used because it reaches both feature classes and tables,
                    // and the IDataset view gives Delete for either.
                    IDataset dataset = GetTableByPath(featurePath, out string type) as IDataset;
                    // Delete removes the whole dataset from its workspace, not only its rows.
                    dataset.Delete();
                    msg = "已删除数据";
                    return true;
                }
                else
                {
                    msg = "找不到数据，无需删除";
                    return true;
                }
            }
            catch (Exception e)
            {
                // Only an exception gives false. Both the delete and the not-found case report
                // true.
                msg = "删除数据失败：" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Resolves a data path into the workspace folder or geodatabase to open, plus the feature
        /// dataset and item names inside it. The branches are tested in order, so a file extension
        /// on the last segment wins over the folder extensions. For example,
        /// "D:\data\a.gdb\ds\roads" gives workpath "D:\data\a.gdb\ds" and uppath "D:\data\a.gdb".
        /// Only the uppath matches ".gdb", so the method returns uppath with dataSetName "ds" and
        /// featureClassName "roads".
        /// </summary>
        public static string GetWorkPathByDataPath(string fcPath, out string dataSetName, out string featureClassName, out string type, out Type workspaceFactoryType)
        {
            if (string.IsNullOrEmpty(fcPath))
            {
                dataSetName = string.Empty;
                type = string.Empty;
                featureClassName = string.Empty;
                workspaceFactoryType = null;
                return "";
            }
            try
            {
                // workpath is the item's parent, uppath its grandparent, and currentpath the last
                // part of workpath, which becomes the dataset name when uppath is the geodatabase.
                string workpath = Path.GetDirectoryName(fcPath);
                string uppath = Path.GetDirectoryName(workpath);
                string currentpath = Path.GetFileName(workpath);
                featureClassName = Path.GetFileName(fcPath);
                // Extensions are lower-cased, so ".GDB" and ".gdb" take the same branch.
                string fcExtension = Path.GetExtension(featureClassName).ToLower();
                string workpathExtension = Path.GetExtension(workpath).ToLower();
                string uppathExtension = Path.GetExtension(uppath).ToLower();

                // A ".dbf" or ".shp" name always means a shapefile workspace in the containing
                // folder, even if that folder sits inside a geodatabase folder.
                if (fcExtension == ".dbf")
                {
                    workspaceFactoryType = typeof(ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass);
                    dataSetName = string.Empty;
                    type = "文件夹";
                    return workpath;
                }
                else if (workpathExtension == ".xls")
                {
                    // This test is on the folder part, so for D:\\data\\book.xls\\sheet the
                    // workbook path is returned and the sheet is the item name.
                    workspaceFactoryType = typeof(ESRI.ArcGIS.DataSourcesOleDB.ExcelWorkspaceFactoryClass);
                    dataSetName = string.Empty;
                    type = "文件夹";

                    return workpath;
                }
                else if (fcExtension == ".shp")
                {
                    workspaceFactoryType = typeof(ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass);
                    dataSetName = string.Empty;
                    type = "文件夹";
                    return workpath;
                }
                else if (workpathExtension == ".gdb")
                {
                    // For example, D:\\data\\a.gdb\\roads resolves to D:\\data\\a.gdb with no
                    // dataset name and item name roads.
                    workspaceFactoryType = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass);
                    dataSetName = string.Empty;
                    type = "文件地理数据库";
                    return workpath;
                }
                else if (workpathExtension == ".mdb")
                {
                    workspaceFactoryType = typeof(ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass);
                    dataSetName = string.Empty;
                    type = "个人地理数据库";
                    return workpath;
                }
                else if (uppathExtension == ".gdb")
                {
                    workspaceFactoryType = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass);
                    dataSetName = currentpath;
                    type = "文件地理数据库";
                    return uppath;
                }
                else if (uppathExtension == ".mdb")
                {
                    workspaceFactoryType = typeof(ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass);
                    // This mirrors the .gdb dataset branch. D:\\data\\a.mdb\\ds\\parcels gives
                    // D:\\data\\a.mdb with dataset ds.
                    dataSetName = currentpath;
                    type = "个人地理数据库";
                    return uppath;
                }
                // Anything unrecognised falls back to a shapefile folder workspace.
                workspaceFactoryType = typeof(ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass);
                dataSetName = string.Empty;
                type = "文件夹";
                return workpath;
            }
            catch
            {
                // A path directly under a drive root, such as D:\\roads, ends here: its uppath is
                // null, and lower-casing the null extension throws. The null returned then differs
                // from the "" for empty input, though IsNullOrEmpty treats both alike.
                workspaceFactoryType = null;
                dataSetName = string.Empty;
                type = string.Empty;
                featureClassName = string.Empty;
                return null;
            }
        }

        /// <summary>
        /// Same resolution as the overload above, but it returns only the workspace path. It checks
        /// no shapefile or Excel extension, so those paths fall through to the containing folder.
        /// </summary>
        public static string GetWorkPathByDataPath(string fcPath)
        {
            if (string.IsNullOrEmpty(fcPath))
            {
                return "";
            }
            try
            {
                string workpath = Path.GetDirectoryName(fcPath);
                string uppath = Path.GetDirectoryName(workpath);
                string currentpath = Path.GetFileName(workpath);
                string featureClassName = Path.GetFileName(fcPath);
                string fcExtension = Path.GetExtension(featureClassName).ToLower();
                string workpathExtension = Path.GetExtension(workpath).ToLower();
                string uppathExtension = Path.GetExtension(uppath).ToLower();

                // For example, D:\\data\\a.gdb\\ds\\roads fails this test and is caught by the
                // uppath check below, giving D:\\data\\a.gdb.
                if (workpathExtension == ".gdb")
                {
                    return workpath;
                }
                else if (workpathExtension == ".mdb")
                {
                    return workpath;
                }
                else if (uppathExtension == ".gdb")
                {
                    return uppath;
                }
                else if (uppathExtension == ".mdb")
                {
                    return uppath;
                }
                return workpath;
            }
            catch
            {
                // null on failure and "" on empty input, as in the overload above.
                return null;
            }
        }

        /// <summary>
        /// Opens a workspace per call and releases the workspace handle before returning the class.
        /// Names inside a feature dataset are compared without their extension. type is set to "未知"
        /// only when an exception is caught. When path resolution yields nothing, the type from
        /// GetWorkPathByDataPath is kept.
        /// </summary>
        public static IFeatureClass GetFeatureClassByPath(string featurepath, out string type)
        {
            try
            {
                string path = GetWorkPathByDataPath(featurepath, out string datasetName, out string fcName, out type, out Type workspaceFactoryType);
                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }
                // The factory type comes from resolution, so shapefile, Excel, file and personal
                // geodatabase paths each open with their own factory.
                IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(workspaceFactoryType);
                IWorkspace workspace = workspaceFactory.OpenFromFile(path, 0);
                IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
                IFeatureClass featureClass = null;
                if (!string.IsNullOrEmpty(datasetName))
                {
                    // Items inside a feature dataset are found by scanning its Subsets, not by
                    // opening them by name.
                    IEnumDataset enumDataset = featureWorkspace.OpenFeatureDataset(datasetName).Subsets;
                    enumDataset.Reset();
                    IDataset dataset;
                    // Non-matching feature classes are released as the loop goes. The match is
                    // kept and handed to the caller, who owns it.
                    while ((dataset = enumDataset.Next()) != null)
                    {
                        if (dataset.Type == esriDatasetType.esriDTFeatureClass)
                        {
                            // The extension is stripped before comparing. For example, an item
                            // name "roads.old" matches a class named roads.
                            if (dataset.Name == Path.GetFileNameWithoutExtension(fcName))
                            {
                                // break keeps the match unreleased for the caller, and items after
                                // it are never fetched.
                                featureClass = dataset as IFeatureClass;
                                break;
                            }
                            else
                            {
                                if (dataset != null && Marshal.IsComObject(dataset)) Marshal.ReleaseComObject(dataset);
                            }
                        }
                    }
                    if (enumDataset != null && Marshal.IsComObject(enumDataset)) Marshal.ReleaseComObject(enumDataset);
                }
                else
                {
                    // Outside a dataset the name is passed as resolved, so a shapefile is opened
                    // by its file name, extension included.
                    featureClass = featureWorkspace.OpenFeatureClass(fcName);
                }
                if (workspace != null && Marshal.IsComObject(workspace)) Marshal.ReleaseComObject(workspace);
                return featureClass;
            }
            catch
            {
            }
            // Only the catch falls through to here. Every other path has already returned.
            type = "未知";
            return null;
        }

        /// <summary>
        /// The same lookup as the overload above without the type result. A change to one must also
        /// be made in the other.
        /// </summary>
        public static IFeatureClass GetFeatureClassByPath(string featurepath)
        {
            try
            {
                string path = GetWorkPathByDataPath(featurepath, out string datasetName, out string fcName, out string type, out Type workspaceFactoryType);
                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }
                IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(workspaceFactoryType);
                IWorkspace workspace = workspaceFactory.OpenFromFile(path, 0);
                IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
                IFeatureClass featureClass = null;
                if (!string.IsNullOrEmpty(datasetName))
                {
                    IEnumDataset enumDataset = featureWorkspace.OpenFeatureDataset(datasetName).Subsets;
                    enumDataset.Reset();
                    IDataset dataset;
                    while ((dataset = enumDataset.Next()) != null)
                    {
                        if (dataset.Type == esriDatasetType.esriDTFeatureClass)
                        {
                            if (dataset.Name == Path.GetFileNameWithoutExtension(fcName))
                            {
                                featureClass = dataset as IFeatureClass;
                                break;
                            }
                            else
                            {
                                if (dataset != null && Marshal.IsComObject(dataset)) Marshal.ReleaseComObject(dataset);
                            }
                        }
                    }
                    if (enumDataset != null && Marshal.IsComObject(enumDataset)) Marshal.ReleaseComObject(enumDataset);
                }
                else
                {
                    featureClass = featureWorkspace.OpenFeatureClass(fcName);
                }

                if (workspace != null && Marshal.IsComObject(workspace)) Marshal.ReleaseComObject(workspace);
                return featureClass;
            }
            catch
            {
            }
            // Reached only after an exception has been swallowed.
            return null;
        }

        /// <summary>
        /// Like GetFeatureClassByPath, but it also matches stand-alone tables inside a feature
        /// dataset and opens root items with OpenTable.
        /// </summary>
        public static ITable GetTableByPath(string tablePath, out string type)
        {
            try
            {
                string path = GetWorkPathByDataPath(tablePath, out string datasetName, out string fcName, out type, out Type workspaceFactoryType);
                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }
                IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(workspaceFactoryType);
                IWorkspace workspace = workspaceFactory.OpenFromFile(path, 0);
                IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
                ITable table = null;
                if (!string.IsNullOrEmpty(datasetName))
                {
                    IEnumDataset enumDataset = featureWorkspace.OpenFeatureDataset(datasetName).Subsets;
                    enumDataset.Reset();
                    IDataset dataset;
                    while ((dataset = enumDataset.Next()) != null)
                    {
                        // Both feature classes and tables count, because a feature class can also
                        // be read as a table.
                        if (dataset.Type == esriDatasetType.esriDTFeatureClass || dataset.Type == esriDatasetType.esriDTTable)
                        {
                            if (dataset.Name == Path.GetFileNameWithoutExtension(fcName))
                            {
                                // A matched feature class is returned through its ITable
                                // interface, so callers see the same fields either way.
                                table = dataset as ITable;
                                break;
                            }
                            else
                            {
                                if (dataset != null && Marshal.IsComObject(dataset)) Marshal.ReleaseComObject(dataset);
                            }
                        }
                    }
                    if (enumDataset != null && Marshal.IsComObject(enumDataset)) Marshal.ReleaseComObject(enumDataset);
                }
                else
                {
                    // OpenTable also opens feature classes, so a feature class at the workspace
                    // root also comes back as a table.
                    table = featureWorkspace.OpenTable(fcName);
                }
                if (workspace != null && Marshal.IsComObject(workspace)) Marshal.ReleaseComObject(workspace);
                return table;
            }
            catch
            {
            }
            // As in GetFeatureClassByPath, "未知" is set only after an exception.
            type = "未知";
            return null;
        }

        /// <summary>
        /// Within this class only CheckIsExistData uses this form. It is the same lookup as the
        /// overload above, without type.
        /// </summary>
        public static ITable GetTableByPath(string tablePath)
        {
            try
            {
                string path = GetWorkPathByDataPath(tablePath, out string datasetName, out string fcName, out string type, out Type workspaceFactoryType);
                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }
                IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(workspaceFactoryType);
                IWorkspace workspace = workspaceFactory.OpenFromFile(path, 0);
                IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
                ITable table = null;
                if (!string.IsNullOrEmpty(datasetName))
                {
                    IEnumDataset enumDataset = featureWorkspace.OpenFeatureDataset(datasetName).Subsets;
                    enumDataset.Reset();
                    IDataset dataset;
                    while ((dataset = enumDataset.Next()) != null)
                    {
                        if (dataset.Type == esriDatasetType.esriDTFeatureClass || dataset.Type == esriDatasetType.esriDTTable)
                        {
                            if (dataset.Name == Path.GetFileNameWithoutExtension(fcName))
                            {
                                table = dataset as ITable;
                                break;
                            }
                            else
                            {
                                if (dataset != null && Marshal.IsComObject(dataset)) Marshal.ReleaseComObject(dataset);
                            }
                        }
                    }
                    if (enumDataset != null && Marshal.IsComObject(enumDataset)) Marshal.ReleaseComObject(enumDataset);
                }
                else
                {
                    table = featureWorkspace.OpenTable(fcName);
                }

                if (workspace != null && Marshal.IsComObject(workspace)) Marshal.ReleaseComObject(workspace);
                return table;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// type is 1 for a file geodatabase, 2 for a personal geodatabase, 3 for a shapefile
        /// folder, and 0 when opening fails.
        /// </summary>
        public static IWorkspace GetWorkspaceByPath(string workspacepath, out int type)
        {
            try
            {
                Type factoryType = null;
                // Only the extension of the workspace path decides the factory. An .xls path gets
                // the shapefile factory and type 3.
                string extension = Path.GetExtension(workspacepath).ToLower();
                if (extension == ".gdb")
                {
                    factoryType = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass);
                    type = 1;
                }
                else if (extension == ".mdb")
                {
                    factoryType = typeof(ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass);
                    type = 2;
                }
                else
                {
                    factoryType = typeof(ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass);
                    type = 3;
                }
                // A factory failure or a failure to open the workspace is caught below and gives
                // null with type 0.
                IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
                return workspaceFactory.OpenFromFile(workspacepath, 0);
            }
            catch
            {
                type = 0;
                return null;
            }
        }

        /// <summary>
        /// Built the same way as GetSpatialReferenceByWKID: both create a geographic system from
        /// wkid.
        /// </summary>
        public static ISpatialReference CreatSpatialReference(int wkid)
        {
            ISpatialReferenceFactory srFactory = new SpatialReferenceEnvironmentClass();
            return srFactory.CreateGeographicCoordinateSystem(wkid);
        }

        /// <summary>
        /// An empty alias falls back to the field name. Precision defaults to 15 and scale to 2.
        /// </summary>
        public static FieldParamDto BuildFieldParam(string Name, esriFieldType esriFieldType, int length, bool nullable = true, int digit = 15, int scale = 2, string aliasName = "")
        {
            if (string.IsNullOrEmpty(aliasName))
            {
                aliasName = Name;
            }
            // For example, BuildFieldParam("NAME", esriFieldTypeString, 50) gives alias NAME,
            // length 50, nullable, precision 15 and scale 2.
            return new FieldParamDto()
            {
                字段名称 = Name,
                字段别名 = aliasName,
                字段类型 = esriFieldType,
                字段长度 = length,
                允许为空 = nullable,
                字段精度 = digit,
                小数位数 = scale
            };
        }

        public static IField CreateField(FieldParamDto param)
        {
            FieldClass field = new FieldClass();
            IFieldEdit fieldEdit = field as IFieldEdit;
            // Every value from param is set, whatever 字段类型 is.
            fieldEdit.AliasName_2 = param.字段别名;
            fieldEdit.Name_2 = param.字段名称;
            fieldEdit.Type_2 = param.字段类型;
            fieldEdit.Length_2 = param.字段长度;
            fieldEdit.Precision_2 = param.字段精度;
            fieldEdit.Scale_2 = param.小数位数;
            fieldEdit.IsNullable_2 = param.允许为空;
            // The field is not attached to any class yet. AddField does that.
            return field;
        }

        /// <summary>
        /// Any field with the same name is deleted first, together with its values, and then the
        /// new definition is added. The returned index is looked up again because deleting can
        /// shift positions. The method returns -1 on failure.
        /// </summary>
        public static int AddField(IField ifield, IFeatureClass featureClass, out string msg)
        {
            try
            {
                string fieldName = ifield.Name;
                int fieldIndex = featureClass.FindField(fieldName);
                if (fieldIndex != -1)
                {
                    IField field = featureClass.Fields.get_Field(fieldIndex);
                    // The old column and its data are dropped before the new one is added. If the
                    // add then fails, the old field stays gone and -1 is returned.
                    featureClass.DeleteField(field);
                }

                featureClass.AddField(ifield);

                // For example, deleting an earlier field moves the re-added one to a new position,
                // so this lookup gives the current index.
                var newIndex = featureClass.FindField(fieldName);
                msg = "新建字段成功。";
                return newIndex;
            }
            catch (Exception e)
            {
                // The failure message has the stack trace after a line break.
                msg = $"新建字段失败：{e.Message}\r\n{e.StackTrace}";
                return -1;
            }
        }
    }
}
