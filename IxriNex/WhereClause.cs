/*
 * Builds SQL where-clause text for field queries and wraps a clause in a spatial filter. String
 * and date values are quoted with embedded single quotes doubled, while numeric values are written
 * as given. The overloads that take a data path open the table through Table.GetTableByPath to
 * read the field type, then call the overload that takes a type. The list overloads join single
 * clauses with OR, or with AND when match is "<>". GetWhereClauseList reads the distinct values of
 * one field across ';'-separated tables and gives one equality clause per distinct value.
 */
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;

namespace IxriNex
{
    /// <summary>
    /// Builds SQL where clauses and query filters.
    /// </summary>
    public class WhereClause
    {
        /// <summary>
        /// 构建查询条件列表
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        public static List<string> GetWhereClauseList(string dataPath, string FieldName)
        {
            // A null or empty path gives null. An empty field name also gives null, but a null
            // field name passes this check.
            if (string.IsNullOrEmpty(dataPath)) return null;
            if (FieldName == "")
            {
                return null;
            }
            List<string> whereclauseList = new List<string>();
            foreach (string path in dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList())
            {
                // A path that cannot be opened, or one that lacks the field, makes the whole
                // result null, so clauses from earlier paths are discarded.
                ITable inputTable = Table.GetTableByPath(path);
                if (inputTable == null)
                {
                    return null;
                }
                IFields pFields = inputTable.Fields;
                int fieldIndex = pFields.FindField(FieldName);
                if (fieldIndex == -1)
                {
                    if (inputTable != null && System.Runtime.InteropServices.Marshal.IsComObject(inputTable)) System.Runtime.InteropServices.Marshal.ReleaseComObject(inputTable);
                    return null;
                }
                esriFieldType pFieldType = pFields.get_Field(fieldIndex).Type;
                // A null filter selects every row. The non-recycling cursor feeds IDataStatistics,
                // which supplies the distinct values of the field.
                ICursor pCursor = inputTable.Search(null, false);
                IDataStatistics pDataStatistics = new DataStatisticsClass();
                pDataStatistics.Field = FieldName;
                pDataStatistics.Cursor = pCursor;
                System.Collections.IEnumerator pEnumerator = pDataStatistics.UniqueValues;
                int numUniqValues = pDataStatistics.UniqueValueCount;
                // Reset places the enumerator before the first value, so the first MoveNext
                // reaches it.
                pEnumerator.Reset();
                while (pEnumerator.MoveNext())
                {
                    string uniqueValue = pEnumerator.Current.ToString();
                    switch (pFieldType)
                    {
                        case esriFieldType.esriFieldTypeString:
                        case esriFieldType.esriFieldTypeDate:
                            // String and date values are quoted and embedded single quotes are
                            // doubled: O'Neil becomes 'O''Neil'. Date text uses the format from
                            // ToString, whatever it happens to be.
                            uniqueValue = string.Format("'{0}'", uniqueValue.Replace("'", "''"));
                            break;
                        default:
                            break;
                    }
                    // For example, a string field NAME with value O'Neil gives "NAME = 'O''Neil'",
                    // and an integer field CODE with value 5 gives "CODE = 5".
                    string clause = FieldName + " = " + uniqueValue;
                    // The list is checked before each add, so a value found in two tables gives
                    // one clause. Clauses keep the order in which they first appear.
                    if (!whereclauseList.Contains(clause))
                    {
                        whereclauseList.Add(clause);
                    }
                }
                if (pCursor != null && System.Runtime.InteropServices.Marshal.IsComObject(pCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pCursor);
                if (inputTable != null && System.Runtime.InteropServices.Marshal.IsComObject(inputTable)) System.Runtime.InteropServices.Marshal.ReleaseComObject(inputTable);
            }
            return whereclauseList;
        }

        /// <summary>
        /// 查询条件匹配。match: =，like。match=like时，value前后都会加%
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        /// <param name="match"></param>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        public static string GetWhereClause(string fieldName, string value, string match = "=", esriFieldType fieldType = esriFieldType.esriFieldTypeString)
        {
            // Only the exact lowercase text "like" adds wildcards. For example, ("NAME", "ab",
            // "like") gives "NAME like '%ab%'", while "LIKE" gives "NAME LIKE 'ab'".
            string wildcard = match == "like" ? "%" : "";
            switch (fieldType)
            {
                case esriFieldType.esriFieldTypeString:
                case esriFieldType.esriFieldTypeDate:
                    // A null value formats as empty text, giving for example "NAME = ''". The
                    // wildcard, when present, is placed on both sides inside the quotes.
                    return string.Format("{0} {1} '{2}{3}{2}'", fieldName, match, wildcard, value?.Replace("'", "''"));
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble:
                case esriFieldType.esriFieldTypeInteger:
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeOID:
                    // Numeric and OID values are written unquoted and unescaped, for example "CODE
                    // > 5" with match ">".
                    return string.Format("{0} {1} {2}", fieldName, match, value);
                default:
                    // Any other field type, such as geometry or blob, gives an empty string, which
                    // then appears as an empty part when several values are joined.
                    return "";
            }
        }
        /// <summary>
        /// The field type is looked up from the table. A missing table or field throws here and is
        /// not turned into null.
        /// </summary>
        public static string GetWhereClause(string fieldName, string dataPath, string value, string match = "=")
        {
            ITable inputTable = Table.GetTableByPath(dataPath);
            var tableFields = inputTable.Fields;
            int fieldIndex = inputTable.FindField(fieldName);
            IField pField = tableFields.get_Field(fieldIndex);
            esriFieldType pFieldType = pField.Type;
            // The field object is released before the table it came from, and the table is
            // released once the clause text is built.
            string whereClause = GetWhereClause(fieldName, value, match, pFieldType);
            if (pField != null && Marshal.IsComObject(pField)) Marshal.ReleaseComObject(pField);
            if (inputTable != null && Marshal.IsComObject(inputTable)) Marshal.ReleaseComObject(inputTable);
            return whereClause;
        }

        /// <summary>
        /// 查询值列表匹配。match: =，like。match=like时，value前后都会加%。
        /// 注意，多个值是or连接的，match为&lt;&gt;时用and连接
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="values"></param>
        /// <param name="match"></param>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        public static string GetWhereClause(string fieldName, List<string> values, string match = "=", esriFieldType fieldType = esriFieldType.esriFieldTypeString)
        {
            List<string> whereClause = new List<string>();
            foreach (string value in values)
            {
                whereClause.Add(GetWhereClause(fieldName, value, match, fieldType));
            }
            // For example, values a and b with "=" give "F = 'a' OR F = 'b'", and with "<>" give
            // "F <> 'a' AND F <> 'b'". An empty list gives an empty string, and the result has no
            // surrounding parentheses.
            return string.Join(match == "<>" ? " AND " : " OR ", whereClause);
        }
        /// <summary>
        /// Same as the list overload, with the field type taken from the table. A missing table or
        /// field throws.
        /// </summary>
        public static string GetWhereClause(string fieldName, string dataPath, List<string> values, string match = "=")
        {
            ITable inputTable = Table.GetTableByPath(dataPath);
            var tableFields = inputTable.Fields;
            int fieldIndex = inputTable.FindField(fieldName);
            IField pField = tableFields.get_Field(fieldIndex);
            esriFieldType pFieldType = pField.Type;
            // The field type is read once and reused for every value in the list.
            List<string> whereClause = new List<string>();
            foreach (string value in values)
            {
                whereClause.Add(GetWhereClause(fieldName, value, match, pFieldType));
            }
            if (pField != null && Marshal.IsComObject(pField)) Marshal.ReleaseComObject(pField);
            if (inputTable != null && Marshal.IsComObject(inputTable)) Marshal.ReleaseComObject(inputTable);
            return string.Join(match == "<>" ? " AND " : " OR ", whereClause);
        }

        /// <summary>
        /// 构建空间查询条件的查询过滤器
        /// </summary>
        /// <param name="whereClause"></param>
        /// <param name="geometry"></param>
        /// <param name="esriSpatialRelEnum"></param>
        /// <returns></returns>
        public static ISpatialFilter CreatSpatialFilter(IGeometry geometry, esriSpatialRelEnum esriSpatialRelEnum, string whereClause = "")
        {
            // The filter is returned without being released, so the caller owns it. The attribute
            // clause and the spatial relation are both applied to the same query.
            ISpatialFilter pSpatialFilter = new SpatialFilterClass
            {
                Geometry = geometry,
                SpatialRel = esriSpatialRelEnum,
                WhereClause = whereClause//多条件的连接符为and
            };
            return pSpatialFilter;
        }

        /// <summary>
        /// Not null查询条件构建
        /// </summary>
        /// <param name="fieldNames"></param>
        /// <returns></returns>
        public static string GetNotNullWhereClause(List<string> fieldNames)
        {
            // Empty or null names are skipped. For example, ["A", "", "B"] gives "A IS NOT NULL
            // AND B IS NOT NULL", and an empty list gives "".
            List<string> whereClauses = new List<string>();
            foreach (string fieldName in fieldNames)
            {
                string whereClause = GetNotNullWhereClause(fieldName);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    whereClauses.Add(whereClause);
                }
            }
            //多条件的连接符为and
            return string.Join(" AND ", whereClauses);
        }
        public static string GetNotNullWhereClause(string fieldName)
        {
            // An empty name gives empty text, so callers can drop it rather than send a bare " IS
            // NOT NULL".
            if (string.IsNullOrEmpty(fieldName))
            {
                return string.Empty;
            }
            return fieldName + " IS NOT NULL";
        }

        /// <summary>
        /// Null查询条件构建
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static string GetNullWhereClause(string fieldName)
        {
            // An empty name gives empty text instead of a clause with no field.
            if (string.IsNullOrEmpty(fieldName))
            {
                return string.Empty;
            }
            return fieldName + " IS NULL";
        }

        /// <summary>
        /// 合并查询条件，connectText是查询结果的连接符，无连接符则为空
        /// </summary>
        /// <param name="wc1"></param>
        /// <param name="wc2"></param>
        /// <param name="connectText"></param>
        /// <returns></returns>
        public static string CombineWhereClause(string wc1, string wc2, string connectText = "AND")
        {
            // The connector is used only between two non-empty clauses. When either side is empty,
            // the other side is returned unchanged.
            if (string.IsNullOrEmpty(wc1) && string.IsNullOrEmpty(wc2))
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(wc1) && string.IsNullOrEmpty(wc2))
            {
                return wc1;
            }
            if (string.IsNullOrEmpty(wc1) && !string.IsNullOrEmpty(wc2))
            {
                return wc2;
            }
            // For example, ("A = 1", "B = 2", "OR") gives "A = 1 OR B = 2". No parentheses are
            // added around either operand.
            return wc1 + " " + connectText + " " + wc2;
        }
    }
}
