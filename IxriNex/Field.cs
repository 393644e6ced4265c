/*
 * Field-level helpers over ArcGIS geodatabase tables and feature classes: they read field names
 * and types from one or more datasets given as a semicolon-separated path string, build new field
 * definitions, and add or replace fields. Datasets are opened with Table.GetTableByPath or
 * FeatureClass.GetFeatureClassByPath, and most methods release the COM object with
 * Marshal.ReleaseComObject before returning. The multi-path methods gather one result per path and
 * then combine them, either with List.GetSameList for names or with List.AreAllElementsEqual for
 * types. An Excel route runs through ExportFieldExcelModel and BuildFieldsByExcel, which read and
 * write FieldsTableDto rows and turn them into FieldParamDto values for BuildFields.
 * SimpleFieldMappings pairs target and source field names and resolves them to column indexes for
 * copying values between tables.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using static IxriNex.WorkSpace;

namespace IxriNex
{

    /// <summary>
    /// 与字段有关的操作
    /// </summary>
    public class Field
    {

        /// <summary>
        /// 根据数据路径和字段名获取字段
        /// </summary>
        /// <param name="dataPath">数据路径</param>
        /// <param name="fieldName">字段名</param>
        /// <returns>返回字段类</returns>
        public static IField GetFieldByName(string dataPath, string fieldName)
        {
            // Both inputs are checked before any dataset is opened, so an empty path or name costs
            // no workspace access.
            if (string.IsNullOrEmpty(dataPath))
            {
                return null;
            }

            if (string.IsNullOrEmpty(fieldName))
            {
                return null;
            }

            // Only the first entry of a semicolon list is opened. For "a.shp;b.shp" the field is
            // looked up in a.shp alone, unlike GetFieldsByData, which reads every entry.
            List<string> dataPaths = dataPath.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            // A null result means the path could not be opened as a table, and the method then
            // returns null without searching for the field.
            ITable table = Table.GetTableByPath(dataPaths[0]);
            if (table == null)
            {
                return null;
            }

            int fieldIndex = table.FindField(fieldName);

            // FindField returns -1 when no field has this name; the table is released on that
            // early return too.
            if (fieldIndex == -1)
            {
                if (table != null && System.Runtime.InteropServices.Marshal.IsComObject(table)) System.Runtime.InteropServices.Marshal.ReleaseComObject(table);
                return null;
            }
            // The IField is taken from the table's Fields collection before the table is released,
            // because it cannot be read through the table afterwards.
            IField field = table.Fields.Field[fieldIndex];

            // The table is released on the success path as well, so every exit after a successful
            // open releases it.
            if (table != null && System.Runtime.InteropServices.Marshal.IsComObject(table)) System.Runtime.InteropServices.Marshal.ReleaseComObject(table);

            return field;
        }

        /// <summary>
        /// 获取数据的字段名称
        /// </summary>
        /// <param name="dataPath">数据路径</param>
        /// <param name="type">字段类型</param>
        /// <returns>字段名集合</returns>
        public static List<string> GetFieldsByData(string dataPath, FieldSelectType type = FieldSelectType.ALL)
        {
            // A null or empty path gives an empty list rather than null, so callers such as
            // CheckFieldExist can call Contains on the result without a null check.
            List<string> fieldNames = new List<string>();
            if (string.IsNullOrEmpty(dataPath))
            {
                return fieldNames;
            }

            // Each semicolon-separated entry is read in turn. For "a;b" the loop opens a, collects
            // its names, releases it, and then does the same for b.
            List<string> dataPaths = dataPath.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            List<List<string>> allNames = new List<List<string>>();

            foreach (string path in dataPaths)
            {
                // Names for the current path only; one such list per path goes into allNames.
                List<string> names = new List<string>();
                // A path that does not open as a table gives the empty result, as no field is
                // common to all tables then.
                ITable table = Table.GetTableByPath(path);
                if (table == null) return fieldNames;
                IFields pFields = table.Fields;
                int fieldsNum = pFields.FieldCount;
                // Fields are visited in table order, so each per-path list keeps the table's own
                // column order.
                for (int fieldIndex = 0; fieldIndex < fieldsNum; fieldIndex++)
                {
                    IField field = pFields.Field[fieldIndex];
                    // The FieldSelectType filter decides which field names are kept; a field whose
                    // type matches no rule for the chosen filter is simply not added.
                    switch (type)
                    {
                        case FieldSelectType.ALL:
                            {
                                names.Add(field.Name);
                                break;
                            }
                        case FieldSelectType.Editable:
                            {
                                if (field.Editable == false)
                                {
                                    // Inside the switch, continue applies to the enclosing for
                                    // loop, so a read-only field skips straight to the next field
                                    // index without being added.
                                    continue;
                                }
                                // Geometry fields can report as editable but are still left out,
                                // so the Editable filter never lists the shape column.
                                // CreatFieldMappingByFeatureClass relies on this filter for its
                                // target names.
                                if (field.Type == esriFieldType.esriFieldTypeGeometry)
                                {
                                    continue;
                                }
                                names.Add(field.Name);
                                break;
                            }
                        case FieldSelectType.String:
                            {
                                if (field.Type == esriFieldType.esriFieldTypeString)
                                {
                                    names.Add(field.Name);
                                }
                                break;
                            }
                        case FieldSelectType.Float:
                            {
                                // Float covers both double and single precision columns.
                                if (field.Type == esriFieldType.esriFieldTypeDouble || field.Type == esriFieldType.esriFieldTypeSingle)
                                {
                                    names.Add(field.Name);
                                }
                                break;
                            }
                        case FieldSelectType.Int:
                            {
                                // Int covers both the 32-bit and the 16-bit integer types.
                                if (field.Type == esriFieldType.esriFieldTypeInteger || field.Type == esriFieldType.esriFieldTypeSmallInteger)
                                {
                                    names.Add(field.Name);
                                }
                                break;
                            }
                        case FieldSelectType.Num:
                            {
                                // Num is the union of the Int and Float rules: integer, small
                                // integer, double and single.
                                if (field.Type == esriFieldType.esriFieldTypeInteger || field.Type == esriFieldType.esriFieldTypeSmallInteger || field.Type == esriFieldType.esriFieldTypeDouble || field.Type == esriFieldType.esriFieldTypeSingle)
                                {
                                    names.Add(field.Name);
                                }
                                break;
                            }
                        case FieldSelectType.StringAndInt:
                            {
                                // StringAndInt adds text columns to the Int rule; dates, OIDs and
                                // geometry are still left out.
                                if (field.Type == esriFieldType.esriFieldTypeInteger || field.Type == esriFieldType.esriFieldTypeSmallInteger || field.Type == esriFieldType.esriFieldTypeString)
                                {
                                    names.Add(field.Name);
                                }
                                break;
                            }
                        case FieldSelectType.StringAndNum:
                            {
                                // StringAndNum adds text columns to the Num rule.
                                if (field.Type == esriFieldType.esriFieldTypeInteger || field.Type == esriFieldType.esriFieldTypeSmallInteger || field.Type == esriFieldType.esriFieldTypeString || field.Type == esriFieldType.esriFieldTypeDouble || field.Type == esriFieldType.esriFieldTypeSingle)
                                {
                                    names.Add(field.Name);
                                }
                                break;
                            }
                        // An enum value not handled above adds no names, so every per-path list
                        // comes back empty for it.
                        default:
                            {
                                break;
                            }
                    }
                }

                // The names are plain strings, so they stay usable after the table object is
                // released here.
                if (table != null && System.Runtime.InteropServices.Marshal.IsComObject(table)) System.Runtime.InteropServices.Marshal.ReleaseComObject(table);

                // allNames holds one list per path in path order, and List.GetSameList combines
                // them into the result.
                allNames.Add(names);
            }

            fieldNames = List.GetSameList(allNames);

            return fieldNames;
        }

        /// <summary>
        /// 获取多个属性表的共同字段类型
        /// </summary>
        /// <param name="datapath">数据路径（以分号分隔）</param>
        /// <param name="fieldName">字段名</param>
        /// <param name="esriFieldType">字段类型</param>
        /// <param name="msg">消息</param>
        /// <returns>成功返回true，失败返回false</returns>
        public static bool GetEsriFieldType(string datapath, string fieldName, out esriFieldType esriFieldType, out string msg)
        {
            // esriFieldTypeOID is only a placeholder out value on every failure path, so callers
            // must check the returned bool and not the type.
            if (string.IsNullOrEmpty(datapath))
            {
                esriFieldType = esriFieldType.esriFieldTypeOID;
                msg = "获取字段类型失败：找不到属性表";
                return false;
            }

            // Every listed table has to open and contain the field; the first one that fails ends
            // the method.
            List<string> dataList = datapath.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            List<esriFieldType> fieldList = new List<esriFieldType>();

            foreach (var item in dataList)
            {
                ITable sourcetable = Table.GetTableByPath(item);
                // A path that does not open as a table fails like an empty path.
                if (sourcetable == null)
                {
                    esriFieldType = esriFieldType.esriFieldTypeOID;
                    msg = "获取字段类型失败：找不到属性表";
                    return false;
                }
                // FindField gives -1 when the table has no field of this name, and the next branch
                // uses that value.
                int index = sourcetable.FindField(fieldName);

                if (index == -1)
                {
                    // The table that lacks the field is released before returning. Tables earlier
                    // in the list were already released inside their own iterations.
                    if (sourcetable != null && System.Runtime.InteropServices.Marshal.IsComObject(sourcetable)) System.Runtime.InteropServices.Marshal.ReleaseComObject(sourcetable);
                    esriFieldType = esriFieldType.esriFieldTypeOID;
                    msg = "获取字段类型失败：存在属性表中找不到该字段";
                    return false;
                }

                IField datafield = sourcetable.Fields.Field[index];

                // The type is read before the table is released, and the list keeps one entry per
                // path in path order.
                fieldList.Add(datafield.Type);
                if (sourcetable != null && System.Runtime.InteropServices.Marshal.IsComObject(sourcetable)) System.Runtime.InteropServices.Marshal.ReleaseComObject(sourcetable);
            }
            // The types are boxed to object because List.AreAllElementsEqual takes a List<object>.
            List<object> list = fieldList.Cast<object>().ToList();

            // Example: if the field is Integer in two tables and Double in a third, the types
            // differ and the method returns false with the inconsistency message. If the field is
            // Integer in all three, the method returns true with Integer.
            if (List.AreAllElementsEqual(list))
            {
                // All entries are equal at this point, so the first one stands for every table.
                esriFieldType = fieldList[0];
                msg = "获取字段类型成功";
                return true;
            }

            esriFieldType = esriFieldType.esriFieldTypeOID;
            msg = "字段类型错误：字段类型在各属性表中不一致";
            return false;
        }

        /// <summary>
        /// 字段类型转字符串结果
        /// </summary>
        /// <param name="esriFieldType"></param>
        /// <returns></returns>
        public static string FieldTypeToStr(esriFieldType esriFieldType)
        {
            try
            {
                // These are short display labels. esriFieldTypeInteger maps to "Long" and
                // esriFieldTypeSmallInteger to "Short", following ArcGIS's own naming for 32-bit
                // and 16-bit integer fields.
                switch (esriFieldType)
                {
                    case esriFieldType.esriFieldTypeString:
                        return "Text";
                    case esriFieldType.esriFieldTypeDouble:
                        return "Double";
                    case esriFieldType.esriFieldTypeSingle:
                        return "Float";
                    case esriFieldType.esriFieldTypeInteger:
                        return "Long";
                    case esriFieldType.esriFieldTypeSmallInteger:
                        return "Short";
                    case esriFieldType.esriFieldTypeDate:
                        return "Date";
                    case esriFieldType.esriFieldTypeOID:
                        return "OID";
                    case esriFieldType.esriFieldTypeGeometry:
                        return "Geometry";
                    // Types not listed, such as blob, raster or GUID fields, all share the label
                    // "Other".
                    default:
                        return "Other";
                }
            }
            catch
            {
                return "unKnow";
            }
        }

        /// <summary>
        /// 获取Shape字段
        /// </summary>
        /// <param name="dataPath"></param>
        /// <returns></returns>
        public static string GetShapeFieldName(string dataPath)
        {
            // The path must open as a feature class rather than a plain table, because the shape
            // field name comes from the feature class.
            IFeatureClass featureClass = FeatureClass.GetFeatureClassByPath(dataPath);
            // The name is read into a string before the feature class is released, so the value
            // survives the release.
            string shapeName = featureClass.ShapeFieldName;
            if (featureClass != null && System.Runtime.InteropServices.Marshal.IsComObject(featureClass)) System.Runtime.InteropServices.Marshal.ReleaseComObject(featureClass);
            return shapeName;
        }

        /// <summary>
        /// 获取SHAPE_AREA字段
        /// </summary>
        /// <param name="dataPath"></param>
        /// <returns></returns>
        public static string GetShapeAreaFieldName(string dataPath)
        {
            IFeatureClass featureClass = FeatureClass.GetFeatureClassByPath(dataPath);
            // A point or line class has no area field, so null is returned.
            string shapeArea = featureClass.AreaField?.Name;
            // The feature class is released after its area field name has been read.
            if (featureClass != null && System.Runtime.InteropServices.Marshal.IsComObject(featureClass)) System.Runtime.InteropServices.Marshal.ReleaseComObject(featureClass);
            return shapeArea;
        }

        /// <summary>
        /// 创建几何字段
        /// </summary>
        /// <param name="esriGeometryType">几何类型</param>
        /// <param name="spatialReference">投影</param>
        /// <param name="fieldName">字段名</param>
        /// <returns>IField</returns>
        public static IField CreatShapeField(esriGeometryType esriGeometryType, ISpatialReference spatialReference, string fieldName = "Shape")
            {
            // 新建字段
            IField pField = new FieldClass();
            // FieldClass is written through IFieldEdit; the _2 members are the ArcObjects setters
            // for properties that IField exposes as read-only.
            IFieldEdit fieldEdit = (IFieldEdit)pField;

            fieldEdit.Name_2 = fieldName;
            // A field of geometry type needs a GeometryDef, which is built next and attached
            // before the field is returned.
            fieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;

            // 创建几何定义对象
            IGeometryDef geometryDef = new GeometryDefClass();
            // GeometryDefClass is configured through IGeometryDefEdit, in the same way as the
            // field.
            IGeometryDefEdit geometryDefEdit = (IGeometryDefEdit)geometryDef;

            // 设置几何类型和空间参考
            geometryDefEdit.GeometryType_2 = esriGeometryType;
            // The spatial reference is stored as given. The field is only built here and nothing
            // is added to any table, so the caller decides where it goes.
            geometryDefEdit.SpatialReference_2 = spatialReference;

            // 将几何定义赋值给字段
            fieldEdit.GeometryDef_2 = geometryDef;
            return pField;
        }

        /// <summary>
        /// 创建字段
        /// </summary>
        /// <param name="param">字段参数</param>
        public static IField CreateField(FieldParamDto param)
        {
            // Every FieldParamDto property is copied onto the new field through IFieldEdit; no
            // value is checked here, so length, precision and scale go through exactly as
            // supplied.
            FieldClass field = new FieldClass();
            IFieldEdit fieldEdit = (IFieldEdit)field;
            fieldEdit.AliasName_2 = param.字段别名;
            fieldEdit.Name_2 = param.字段名称;
            fieldEdit.Type_2 = param.字段类型;
            // Length is set for every type, not only text, and the workspace decides what a length
            // means for other types when the field is added.
            fieldEdit.Length_2 = param.字段长度;
            fieldEdit.Precision_2 = param.字段精度;
            fieldEdit.Scale_2 = param.小数位数;
            // IsNullable comes straight from the DTO's 允许为空 flag.
            fieldEdit.IsNullable_2 = param.允许为空;
            return field;
        }

        /// <summary>
        /// 为数据添加或更新字段
        /// </summary>
        /// <param name="table">属性表</param>
        /// <param name="field">字段</param>
        /// <param name="msg">消息</param>
        public static int AddField(ITable table, IField field, out string msg)
        {
            try
            {
                // The name is the key for replace semantics: a field of the same name is deleted
                // before the new one is added.
                string fieldName = field.Name;

                int index = table.FindField(fieldName);

                // Deleting an existing field drops the values in that column, so calling this on a
                // populated table with an existing name gives a fresh, empty column of the new
                // definition.
                if (index != -1)
                {
                    IField existingField = table.Fields.Field[index];
                    table.DeleteField(existingField);
                }

                // ITable.AddField returns nothing, so the position of the new column is found by
                // name again in the next step.
                table.AddField(field);

                int newIndex = table.FindField(fieldName);

                msg = "新建字段成功。";
                // The returned index is the new field's position in the table, which callers can
                // use with row value setters.
                return newIndex;
            }
            catch (Exception ex)
            {
                // Any exception, including one from DeleteField or AddField, gives -1, the same
                // value FindField uses for a missing field, so callers can test the result against
                // -1.
                msg = $"新建字段失败：{ex.Message}\r\n{ex.StackTrace}";
                return -1;
            }
        }

        /// <summary>
        /// 为数据添加或更新字段
        /// </summary>
        /// <param name="table">属性表</param>
        /// <param name="param">字段参数</param>
        /// <param name="msg">消息</param>
        public static int AddField(ITable table, FieldParamDto param, out string msg)
        {
            // This overload owns no table either; the caller keeps and releases it.
            try
            {
                //创建字段
                IField field = CreateField(param);
                string fieldName = field.Name;
                //获取字段顺序
                int index = table.FindField(fieldName);

                if (index != -1)
                {
                    IField existingField = table.Fields.Field[index];
                    table.DeleteField(existingField);
                }

                table.AddField(field);

                int newIndex = table.FindField(fieldName);

                msg = "新建字段成功。";
                return newIndex;
            }
            catch (Exception ex)
            {
                msg = $"新建字段失败：{ex.Message}\r\n{ex.StackTrace}";
                return -1;
            }
        }

        /// <summary>
        /// 为数据添加或更新字段
        /// </summary>
        /// <param name="dataPath">数据路径</param>
        /// <param name="field">字段</param>
        /// <param name="msg">消息</param>
        public static int AddField(string dataPath, IField field, out string msg)
        {

            // The table is opened before the try so that the finally block can release it on both
            // the success and the failure path.
            ITable table = Table.GetTableByPath(dataPath);

            try
            {
                // From here on the steps match the ITable overload: delete any same-named field,
                // add the new one, and return its index.
                string fieldName = field.Name;
                //获取字段顺序
                int index = table.FindField(fieldName);

                if (index != -1)
                {
                    IField existingField = table.Fields.Field[index];
                    table.DeleteField(existingField);
                }

                table.AddField(field);

                int newIndex = table.FindField(fieldName);

                msg = "新建字段成功。";
                return newIndex;
            }
            catch (Exception ex)
            {
                // The message carries the exception text and stack trace, and the finally block
                // still releases the table after this return value is set.
                msg = $"新建字段失败：{ex.Message}\r\n{ex.StackTrace}";
                return -1;
            }
            finally
            {

                // This overload opened the table itself, so it also releases it; the ITable
                // overloads leave that to their callers.
                if (table != null)
                {
                    if (table != null && System.Runtime.InteropServices.Marshal.IsComObject(table)) System.Runtime.InteropServices.Marshal.ReleaseComObject(table);
                }
            }
        }

        /// <summary>
        /// 为数据添加或更新字段
        /// </summary>
        /// <param name="dataPath">数据路径</param>
        /// <param name="param">字段参数</param>
        /// <param name="msg">消息</param>
        public static int AddField(string dataPath, FieldParamDto param, out string msg)
        {
            // As in the IField path overload, the table is opened outside the try so the finally
            // block can release it.
            ITable table = Table.GetTableByPath(dataPath);

            try
            {
                //创建字段
                IField field = CreateField(param);
                string fieldName = field.Name;
                //获取字段顺序
                int index = table.FindField(fieldName);

                if (index != -1)
                {
                    IField existingField = table.Fields.Field[index];
                    table.DeleteField(existingField);
                }

                table.AddField(field);

                int newIndex = table.FindField(fieldName);

                msg = "新建字段成功。";
                return newIndex;
            }
            catch (Exception ex)
            {
                msg = $"新建字段失败：{ex.Message}\r\n{ex.StackTrace}";
                return -1;
            }
            finally
            {
                if (table != null)
                {
                    // The release runs whether the add succeeded or failed.
                    if (table != null && System.Runtime.InteropServices.Marshal.IsComObject(table)) System.Runtime.InteropServices.Marshal.ReleaseComObject(table);
                }
            }
        }

        /// <summary>
        /// 导出字段属性结构表excel模板
        /// </summary>
        /// <param name="savePath"></param>
        /// <returns></returns>
        public static string ExportFieldExcelModel(string savePath, List<FieldsTableDto> multidto = null, string sheetName = "Sheet1")
        {
            try
            {
                // An existing file at savePath is deleted first, so the export always writes a new
                // workbook instead of adding to an old one.
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }

                // With no rows supplied, an empty list is passed to Excel.SaveExcel, so omitting
                // the argument requests the blank structure sheet.
                if (multidto == null)
                {
                    multidto = new List<FieldsTableDto>();
                }
                // The result is a message string, not a bool, so callers can tell success from
                // failure only by the text.
                if (!Excel.SaveExcel(multidto, savePath, sheetName, out string msg))
                {
                    return "生成字段属性结构Excel表失败：" + msg;
                }
                return "生成字段属性结构Excel表成功";
            }
            catch (Exception ex)
            {
                // Exceptions, for example a locked file that cannot be deleted, are turned into a
                // failure message rather than thrown.
                return $"生成字段属性结构Excel表失败：{ex.Message}\r\n{ex.StackTrace}";
            }
        }


        /// <summary>
        /// 根据excel创建字段
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="excelPath"></param>
        /// <param name="sheetName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool BuildFieldsByExcel(string dataPath,string excelPath,string sheetName,out string msg,Control.ControlOption deleteOption =Control.ControlOption.Yes)
        {
            try
            {
                // The checks run in a fixed order: the dataset exists, the workbook and sheet
                // exist, the sheet parses, and the parsed list is non-null and non-empty. Each
                // failed check sets msg and returns false before any field is touched.
                if (!TableAndFeatureClass.CheckIsExistData(dataPath))
                {

                    msg = "当前需创建字段的属性表不存在";
                    return false;
                }

                //检查excel是否存在
                if (!Excel.CheckExcelExist(excelPath, sheetName, out msg))
                {
                    return false;
                }

                //检查excel是否存在属性表
                if (!BuildFields.GetFieldExcel(excelPath, sheetName, out List<Field.FieldsTableDto> dtoList))
                {
                    msg = "获取Excel中的属性结构表失败";
                    return false;
                }
                // 检查dto中是否存在字段
                if (dtoList == null)
                {
                    msg = "Excel中的属性结构表为空";
                    return false;
                }
                // 检查dto中是否存在字段
                if (dtoList.Count == 0)
                {
                    msg = "Excel中的属性结构表字段数为0";
                    return false;
                }

                //获取数据库类型
                Table.GetTableByPath(dataPath, out WorkSpaceType workSpaceType);
                // A failed conversion leaves its explanation in msg from TransFieldParam.
                if (!BuildFields.TransFieldParam(workSpaceType, dtoList, out List<FieldParamDto> fieldParams, out msg))
                {
                    return false;
                }
                // The build result is reported only through msg; true here means the checks passed
                // and the build step ran. deleteOption is handed on unchanged.
                msg=BuildFields.BuildFieldsByParams(fieldParams, dataPath, deleteOption);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception during checking or building becomes false with the exception text
                // and stack trace.
                msg = $"根据Excel的属性结构表创建字段失败：{ex.Message}\r\n{ex.StackTrace}";
                return false;
            }
        }

        /// <summary>
        /// 检查要素类中是否存在某些给定的字段
        /// </summary>
        /// <param name="dataPath">数据路径</param>
        /// <param name="fieldNames">字段列表</param>
        /// <param name="msg">消息</param>
        public static bool CheckFieldExist(string dataPath, List<string> fieldNames, out string msg)
        {
            // The dataset name without extension is used only in the failure message.
            string dataName = Path.GetFileNameWithoutExtension(dataPath);

            List<string> checkFieldNames = new List<string>();

            // All field types are read; for a semicolon path the names come from GetFieldsByData's
            // combined list across all paths.
            List<string> allfieldNames = GetFieldsByData(dataPath);

            // Names are compared with List.Contains, so the match is exact and case-sensitive.
            foreach (string fieldName in fieldNames)
            {
                if (!allfieldNames.Contains(fieldName))
                {
                    checkFieldNames.Add(fieldName);
                }
            }

            // Example: with table fields {A, B} and a check list [A, C, D], C and D are collected,
            // result is false, and the message lists "C、D". An empty check list always gives true.
            bool result = checkFieldNames.Count == 0;

            if (result)
            {
                msg = $"所有检查字段均在要素类中";
                return result;
            }
            msg = $"在要素类{dataName}" + $"中没有找到以下字段：\r\n" + string.Join("、", checkFieldNames);
            return result;
        }

        /// <summary>
        /// 检查要素类中是否存在某个给定的字段
        /// </summary>
        /// <param name="dataPath">数据路径</param>
        /// <param name="fieldName">字段名</param>
        public static bool CheckFieldExist(string dataPath, string fieldName)
        {
            // Same exact, case-sensitive match as the list overload, against every field type.
            return GetFieldsByData(dataPath).Contains(fieldName);
        }

        /// <summary>
        /// 根据数据的可编辑字段创建字段复制类
        /// </summary>
        /// <param name="dataPath">数据路径</param>
        /// <returns>字段复制类</returns>
        public static Field.SimpleFieldMappings CreatFieldMappingByFeatureClass(string dataPath)
        {
            List<string> fieldNames = new List<string>();

            // Only editable, non-geometry fields become targets, so the OID, shape and other
            // read-only columns never appear in the mapping.
            fieldNames = Field.GetFieldsByData(dataPath, Field.FieldSelectType.Editable);

            SimpleFieldMappings simpleFieldMapping = new SimpleFieldMappings()
            {
                FieldNames = new List<SimpleFieldMapping.FieldName>()
            };
            foreach (string fieldName in fieldNames)
            {
                // Each entry starts with an empty source name, which FromFieldName stores as
                // string.Empty; callers fill in the sources before resolving indexes.
                simpleFieldMapping.FieldNames.Add(new SimpleFieldMapping.FieldName { ToFieldName = fieldName, FromFieldName = "" });
            }
            return simpleFieldMapping;
        }


        /// <summary>
        /// 字段复制类
        /// </summary>
        public class SimpleFieldMappings
        {
            /// <summary>
            /// 复制的字段集合
            /// </summary>
            private List<SimpleFieldMapping.FieldName> fieldNames = default;

            /// <summary>
            /// 复制字段的序号集合
            /// </summary>
            private List<SimpleFieldMapping.FieldIndex> fieldIndexes = default;
            /// <summary>
            /// 复制的字段集合
            /// </summary>
            public List<SimpleFieldMapping.FieldName> FieldNames
            {
                // The backing list stays null until the setter runs, because it is initialised to
                // default.
                get => fieldNames;
                set
                {
                    // Assigning null stores an empty list instead, so FieldNames is not null after
                    // any assignment.
                    if (value == null)
                    {
                        fieldNames = new List<SimpleFieldMapping.FieldName>();
                        return;
                    }
                    fieldNames = value;
                }
            }

            /// <summary>
            /// 复制字段的序号集合
            /// </summary>
            public List<SimpleFieldMapping.FieldIndex> FieldIndexes 
            {
                // This list is null until it is assigned or until GetFieldIndex builds it.
                get => fieldIndexes;
                set
                {
                    // As with FieldNames, assigning null leaves an empty list rather than null.
                    if (value == null)
                        {
                        fieldIndexes = new List<SimpleFieldMapping.FieldIndex>();
                        return;
                    }
                    fieldIndexes = value;
                }
            }
            /// <summary>
            /// 获取字段信息类
            /// </summary>
            /// <param name="fromFc"></param>
            /// <param name="toFc"></param>
            public void GetFieldIndex(IFeatureClass fromFc, IFeatureClass toFc)
            {
                // The index list is rebuilt from scratch on each call, with one entry per name in
                // the same order, so FieldIndexes[i] belongs to FieldNames[i].
                this.fieldIndexes = new List<SimpleFieldMapping.FieldIndex>();

                // If FieldNames was never assigned, the result is an empty index list rather than
                // an exception.
                if (this.fieldNames == null)
                {
                    return;
                }
                foreach (SimpleFieldMapping.FieldName item in this.fieldNames)
                {
                    // A name missing from its feature class gives -1 here, and FieldIndex.Check
                    // reports that pair as unusable.
                    int fromFieldIndex = fromFc.FindField(item.FromFieldName);
                    int toFieldIndex = toFc.FindField(item.ToFieldName);
                    this.fieldIndexes.Add(new SimpleFieldMapping.FieldIndex
                    {
                        FromFieldIndex = fromFieldIndex,
                        ToFieldIndex = toFieldIndex
                    });
                }
            }
            /// <summary>
            /// 获取字段信息类
            /// </summary>
            /// <param name="fromTable"></param>
            /// <param name="toTable"></param>
            public void GetFieldIndex(ITable fromTable, ITable toTable)
            {
                // Same rebuild as the feature class overload, resolving the names against plain
                // tables.
                fieldIndexes = new List<SimpleFieldMapping.FieldIndex>();

                if (fieldNames == null)
                {
                    return;
                }
                foreach (SimpleFieldMapping.FieldName item in fieldNames)
                {
                    // Source names are looked up in fromTable and target names in toTable, so the
                    // two tables may have different column orders.
                    int fromFieldIndex = fromTable.FindField(item.FromFieldName);
                    int toFieldIndex = toTable.FindField(item.ToFieldName);
                    fieldIndexes.Add(new SimpleFieldMapping.FieldIndex
                    {
                        FromFieldIndex = fromFieldIndex,
                        ToFieldIndex = toFieldIndex
                    });
                }
            }
        }

        /// <summary>
        /// 字段复制类
        /// 用于批量复制属性表字段值的信息类
        /// </summary>
        public class SimpleFieldMapping
        {
            /// <summary>
            /// 字段名称类
            /// </summary>
            public class FieldName
            {
                /// <summary>
                /// 以该字段为底板
                /// </summary>
                private string toFieldName;

                /// <summary>
                /// 将该字段值赋值到底板字段中去
                /// </summary>
                private string fromFieldName;

                /// <summary>
                /// 底板字段名
                /// </summary>
                public string ToFieldName
                {
                    get => toFieldName;
                    set
                    {
                        // Null and empty input are both stored as string.Empty, so after any
                        // assignment the getter does not return null.
                        if (!string.IsNullOrEmpty(value))
                        {
                            toFieldName = value;
                            return;
                        }
                        toFieldName = string.Empty;
                    }
                }

                /// <summary>
                /// 赋值字段名
                /// </summary>
                public string FromFieldName
                {
                    get => fromFieldName;
                    set
                    {
                        // Same rule as ToFieldName: null or empty becomes string.Empty.
                        if (!string.IsNullOrEmpty(value))
                        {
                            fromFieldName = value;
                            return;
                        }
                        fromFieldName = string.Empty;
                    }
                }
            }

            /// <summary>
            /// 字段索引类
            /// </summary>
            public class FieldIndex
            {
                /// <summary>
                /// 底板字段的序号
                /// </summary>
                public int ToFieldIndex { get; set; }

                /// <summary>
                /// 赋值字段的序号
                /// </summary>
                public int FromFieldIndex { get; set; }

                /// <summary>
                /// 检查索引是否存在
                /// </summary>
                /// <returns></returns>
                public bool Check()
                {
                    // True only when both columns were found. Example: FromFieldIndex 3 and
                    // ToFieldIndex -1 gives false, so that pair is skipped rather than copied.
                    return !(this.FromFieldIndex == -1 || this.ToFieldIndex == -1);
                }
            }
        }

        /// <summary>
        /// 属性结构表DTO
        /// </summary>
        public class FieldsTableDto
        {

            /// <summary>
            /// 序号
            /// </summary>
            public string 序号 { get; set; }
            /// <summary>
            /// 字段名称
            /// </summary>
            public string 字段名称 { get; set; }
            /// <summary>
            /// 字段代码
            /// </summary>
            public string 字段代码 { get; set; }
            /// <summary>
            /// 字段类型
            /// </summary>
            public string 字段类型 { get; set; }
            /// <summary>
            /// 字段长度
            /// </summary>
            public string 字段长度 { get; set; }
            /// <summary>
            /// 小数位数
            /// </summary>
            public string 小数位数 { get; set; }
            /// <summary>
            /// 值域
            /// </summary>
            public string 值域 { get; set; }
            /// <summary>
            /// 约束条件
            /// </summary>
            public string 约束条件 { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string 备注 { get; set; }
        }

        /// <summary>
        /// 属性结构类型参数DTO
        /// </summary>
        public class FieldParamDto
        {
            /// <summary>
            /// 序号
            /// </summary>
            public string 序号 { get; set; }
            /// <summary>
            /// 字段别名
            /// </summary>
            public string 字段别名 { get; set; }
            /// <summary>
            /// 字段名称
            /// </summary>
            public string 字段名称 { get; set; }
            /// <summary>
            /// 字段类型
            /// </summary>
            public esriFieldType 字段类型 { get; set; }
            /// <summary>
            /// 字段长度
            /// </summary>
            public int 字段长度 { get; set; }
            /// <summary>
            /// 字段精度
            /// </summary>
            public int 字段精度 { get; set; }
            /// <summary>
            /// 小数位数
            /// </summary>
            public int 小数位数 { get; set; }
            /// <summary>
            /// 允许为空
            /// </summary>
            public bool 允许为空 { get; set; }
            
        }

        /// <summary>
        /// 字段类型判断
        /// </summary>
        public enum FieldSelectType
        {
            /// <summary>
            /// 所有类型
            /// </summary>
            ALL,
            /// <summary>
            /// 可编辑
            /// </summary>
            Editable,
            /// <summary>
            /// 文本字段
            /// </summary>
            String,
            /// <summary>
            /// 浮点数
            /// </summary>
            Float,
            /// <summary>
            /// 整形
            /// </summary>
            Int,
            /// <summary>
            /// 数值
            /// </summary>
            Num,
            /// <summary>
            /// 字符串和整形
            /// </summary>
            StringAndInt,
            /// <summary>
            /// 字符串和数值
            /// </summary>
            StringAndNum
        }
    }
}
