/*
 * Static helpers read, write and summarize attribute values of geodatabase tables and features.
 * The path-based methods accept one or more table paths joined by ';'. They open each table
 * through Table.GetTableByPath, or loop its rows through Row.RowsLoop, and query it with an
 * optional where clause. Cursors and tables they open themselves are released with
 * Marshal.ReleaseComObject. The per-row getters and setters turn a field name into an index with
 * FindField, then pass the raw value through ValueToString or ValueToDouble, which map DBNull to
 * null. Several path-based methods report failure as a null result, a false return or a
 * '#'-prefixed message instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using System.IO;


namespace IxriNex
{
    public class FieldValue
    {
        /// <summary>
        /// 获取属性表唯一值列表
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="strFld"></param>
        /// <param name="whereClause">SQL查询；可为空，为null报错</param>
        /// <returns></returns>
        public static List<string> GetUniqueValue(string dataPath, string strFld, string whereClause = "")
        {
            // Declared outside the try so the catch can release whatever table and cursor were
            // open when a failure occurred.
            ITable pTable = null;
            ICursor pCursor = null;
            try
            {
                if (string.IsNullOrEmpty(dataPath)) { return null; }
                // Only the empty string is rejected for strFld up front.
                if (strFld == "") { return null; }
                List<string> uniques = new List<string>();
                // Each ';'-separated path is queried in turn and its values merged, so
                // "X.gdb\T1;X.gdb\T2" yields the distinct values of both tables; empty segments
                // such as a trailing ';' are dropped.
                List<string> dataPathList = dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
                foreach (string fullData in dataPathList)
                {
                    pTable = Table.GetTableByPath(fullData);
                    // One unreadable path abandons the whole call with null, discarding the values
                    // gathered from earlier tables.
                    if (pTable == null) { return null; }
                    IQueryFilter pQueryFilter = new QueryFilterClass();
                    pQueryFilter.WhereClause = whereClause;
                    // A non-recycling cursor is handed to DataStatistics, which reads it to gather
                    // the field's distinct values.
                    pCursor = pTable.Search(pQueryFilter, false);

                    IDataStatistics pDataStatistics = new DataStatisticsClass();
                    pDataStatistics.Field = strFld;
                    pDataStatistics.Cursor = pCursor;
                    System.Collections.IEnumerator pEnumerator = pDataStatistics.UniqueValues;

                    //计算出唯一值
                    long uniqueValueCount = pDataStatistics.UniqueValueCount;
                    // Reset places the enumerator before the first value so MoveNext starts from
                    // the beginning.
                    pEnumerator.Reset();
                    while (pEnumerator.MoveNext())
                    {
                        string uniqueValue = pEnumerator.Current.ToString();
                        // DataStatistics gives values distinct within one table; this check
                        // removes repeats across tables and keeps first-seen order.
                        if (!uniques.Contains(uniqueValue))
                        {
                            uniques.Add(uniqueValue);
                        }
                    }
                    if (pCursor != null && Marshal.IsComObject(pCursor)) Marshal.ReleaseComObject(pCursor);
                    if (pTable != null && Marshal.IsComObject(pTable)) Marshal.ReleaseComObject(pTable);
                    // Nulled after release so the catch does not release the same objects a second
                    // time if a later table fails.
                    pCursor = null;
                    pTable = null;
                }
                return uniques;

            }
            catch
            {
                // Any failure, including a bad whereClause or field name, is folded into a null
                // result, after the open cursor and table are released.
                if (pCursor != null && Marshal.IsComObject(pCursor)) Marshal.ReleaseComObject(pCursor);
                if (pTable != null && Marshal.IsComObject(pTable)) Marshal.ReleaseComObject(pTable);
                return null;
            }
        }

        /// <summary>
        ///  获取属性表List
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="strFld"></param>
        /// <param name="whereClause">SQL查询；可为空，为null报错</param>
        /// <returns>属性值列表</returns>
        public static List<string> GetAllValue(string dataPath, string strFld, string whereClause = "")
        {
            try
            {
                //检查
                if (!TableAndFeatureClass.CheckIsExistData(dataPath)) { return null; }
                // Both checks receive the full dataPath string as given; a false result from
                // either gives null rather than an empty list.
                if (!Field.CheckFieldExist(dataPath, strFld)) { return null; }

                List<string> valueList = new List<string>();
                // One entry per row, duplicates kept; a DBNull field value becomes a null entry
                // because GetStringValue maps DBNull to null.
                foreach (IRow row in Row.RowsLoop(dataPath, true, whereClause))
                {
                    valueList.Add(FieldValue.GetStringValue(row, strFld));
                }
                return valueList;
            }
            catch { return null; }
        }

        #region 字段值
        /// <summary>
        /// 通过Feautre获取指定字段值
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static object GetValue(IFeature feature, string fieldName)
        {
            // The name is resolved through the feature's class; FindField gives -1 for a name the
            // class lacks, and that index goes straight to Value.
            int index = (feature.Class as IFeatureClass).FindField(fieldName);
            return feature.Value[index];
        }

        /// <summary>
        /// 通过Row获取指定属性字段值
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static object GetValue(IRow row, string fieldName)
        {
            // Same lookup as the feature overload but through the row's Table, so it serves plain
            // table rows as well as features.
            int index = row.Table.FindField(fieldName);
            return row.Value[index];
        }

        /// <summary>
        /// 获取指定字段值(字符串)
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static string GetStringValue(IFeature feature, string fieldName)
        {
            // Returns null for DBNull and otherwise the value's ToString text, e.g. an integer 42
            // gives "42".
            int index = (feature.Class as IFeatureClass).FindField(fieldName);
            object value = feature.Value[index];
            return ValueToString(value);

        }

        /// <summary>
        /// 获取指定属性字段值(字符串)
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static string GetStringValue(IRow row, string fieldName)
        {
            int index = row.Table.FindField(fieldName);
            object value = row.Value[index];
            return ValueToString(value);

        }

        /// <summary>
        /// 获取指定字段值(double)
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static double? GetDoubleValue(IFeature feature, string fieldName)
        {
            // Unparsable text gives null just as DBNull does, so a null result does not say which
            // of the two occurred.
            int index = (feature.Class as IFeatureClass).FindField(fieldName);
            object value = feature.Value[index];
            return ValueToDouble(value);
        }

        /// <summary>
        /// 获取指定属性字段值(double)
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static double? GetDoubleValue(IRow row, string fieldName)
        {
            int index = row.Table.FindField(fieldName);
            object value = row.Value[index];
            return ValueToDouble(value);
        }

        /// <summary>
        /// 设定指定字段值
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        public static void SetValue(IFeature feature, string fieldName, object value)
        {
            // The value is only placed on the feature; nothing here calls Store, so persisting the
            // change is up to the caller.
            int index = (feature.Class as IFeatureClass).FindField(fieldName);
            feature.Value[index] = value;
        }

        /// <summary>
        /// 设定指定字段值
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        public static void SetValue(IRow row, string fieldName, object value)
        {
            int index = row.Table.FindField(fieldName);
            row.Value[index] = value;
        }

        /// <summary>
        /// 通过Feautre获取指定字段值
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public static object GetValue(IFeature feature, int fieldIndex)
        {
            // The index-based overloads skip FindField, which suits loops that resolve the index
            // once, as GetFirstRecordValue does.
            return feature.Value[fieldIndex];
        }

        /// <summary>
        /// 通过Row获取指定属性字段值
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public static object GetValue(IRow row, int fieldIndex)
        {
            return row.Value[fieldIndex];
        }

        /// <summary>
        /// 获取指定字段值(字符串)
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public static string GetStringValue(IFeature feature, int fieldIndex)
        {
            object value = feature.Value[fieldIndex];
            return ValueToString(value);

        }

        /// <summary>
        /// 获取指定属性字段值(字符串)
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public static string GetStringValue(IRow row, int fieldIndex)
        {
            object value = row.Value[fieldIndex];
            return ValueToString(value);

        }

        /// <summary>
        /// 获取指定字段值(double)
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public static double? GetDoubleValue(IFeature feature, int fieldIndex)
        {
            object value = feature.Value[fieldIndex];
            return ValueToDouble(value);
        }

        /// <summary>
        /// 获取指定属性字段值(double)
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public static double? GetDoubleValue(IRow row, int fieldIndex)
        {
            object value = row.Value[fieldIndex];
            return ValueToDouble(value);
        }

        /// <summary>
        /// 设定指定字段值
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="fieldIndex"></param>
        /// <param name="value"></param>
        public static void SetValue(IFeature feature, int fieldIndex, object value)
        {
            feature.Value[fieldIndex] = value;
        }

        /// <summary>
        /// 设定指定字段值
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldIndex"></param>
        /// <param name="value"></param>
        public static void SetValue(IRow row, int fieldIndex, object value)
        {
            row.Value[fieldIndex] = value;
        }
        #endregion

        /// <summary>
        /// 获取第一条符合条件记录值
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="fieldName"></param>
        /// <param name="value">out值</param>
        /// <returns></returns>
        public static bool GetFirstRecordValue(string dataPath, string fieldName, out string value, int minLen = 0, int maxLen = int.MaxValue, string whereClause = "")
        {
            // Every failure returns false with a '#'-prefixed message in value, so the return
            // value, not the text, tells a message from data.
            if (string.IsNullOrEmpty(dataPath)) { value = "#找不到属性表"; return false; }
            // Only the first path of a ';'-separated list is read; the rest are ignored.
            ITable pAtrTable = Table.GetTableByPath(dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>()[0]);
            if (pAtrTable == null) { value = "#找不到属性表"; return false; }
            int index = pAtrTable.FindField(fieldName);
            // The table is released before this early return because no cursor exists yet.
            if (index == -1) { value = "#未找到字段"; if (pAtrTable != null && Marshal.IsComObject(pAtrTable)) Marshal.ReleaseComObject(pAtrTable); return false; }
            bool correct = false;
            value = null;
            IQueryFilter pQueryFilter = new QueryFilterClass();
            pQueryFilter.WhereClause = whereClause;
            // The cursor is recycling, so NextRow may reuse one row object; each value is read
            // before the cursor advances.
            ICursor pCursor = pAtrTable.Search(pQueryFilter, true);
            IRow pRow = pCursor.NextRow();
            if (pRow == null) { value = "#数据无记录"; }
            else
            {
                while (pRow != null)
                {
                    // DBNull rows are skipped before conversion, so GetStringValue below never
                    // returns null here.
                    if (GetValue(pRow, index) == System.DBNull.Value)
                    {
                        pRow = pCursor.NextRow();
                    }
                    else
                    {
                        string oneValue = GetStringValue(pRow, index);
                        // Both bounds are inclusive: with minLen 2 and maxLen 4, "ab" and "abcd"
                        // pass while "a" and "abcde" are skipped.
                        if (oneValue.Length >= minLen && oneValue.Length <= maxLen)
                        {
                            value = oneValue;
                            correct = true;
                            break;
                        }
                        else { pRow = pCursor.NextRow(); }

                    }

                }
            }

            // Reached with value still null when rows exist but every one is DBNull or outside the
            // length range.
            if (value == null) { value = "#找不到符合条件的数据记录"; }
            // pRow is non-null only when the loop broke on a match; once the cursor is exhausted
            // it is already null.
            if (pRow != null && Marshal.IsComObject(pRow)) { Marshal.ReleaseComObject(pRow); }
            if (pCursor != null && Marshal.IsComObject(pCursor)) Marshal.ReleaseComObject(pCursor);
            if (pAtrTable != null && Marshal.IsComObject(pAtrTable)) Marshal.ReleaseComObject(pAtrTable);
            return correct;
        }

        /// <summary>
        /// 检查字段列表是否存在空值
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="fieldNames"></param>
        /// <param name="msg"></param>
        /// <returns>哪些字段存在空值的说明</returns>
        public static bool CheckFieldValueNull(string dataPath, List<String> fieldNames, out string msg)
        {
            // The file name is used only to build the messages.
            string name = Path.GetFileNameWithoutExtension(dataPath);
            List<string> haveNull = new List<string>();
            foreach (string fieldName in fieldNames)
            {
                // Each field gets its own IS NULL count; a negative count from RecordCount is
                // treated as a failed query.
                string condition = fieldName + " IS NULL";
                int select = TableAndFeatureClass.RecordCount(dataPath, condition);
                // The first failing field ends the whole check with false and this message,
                // leaving any later fields unchecked.
                if (select < 0) { msg = "检查要素类" + name + "的字段" + fieldName + "空值失败：数据不存在或查询语句执行失败"; return false; }
                if (select > 0) { haveNull.Add(fieldName); }
            }
            // An empty fieldNames list passes with the all-clear message.
            bool right = haveNull.Count == 0;
            if (right) { msg = "在要素类中所有检查字段均无空值"; return right; }
            msg = "在要素类" + name + "中以下字段存在空值：\r\n" + string.Join("、", haveNull);
            return right;
        }

        /// <summary>
        /// 检查字段列表是否存在空值
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="fieldName"></param>
        /// <returns>无空值记录返回true</returns>
        public static bool CheckFieldValueNull(string dataPath, string fieldName)
        {
            string condition = fieldName + " IS NULL";
            int select = TableAndFeatureClass.RecordCount(dataPath, condition);
            // A failed count and a field holding nulls both give false, so false alone does not
            // say which happened.
            if (select < 0) { return false; }
            return select == 0;
        }


        /// <summary>
        /// 获取字段的总和
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="field"></param>
        /// <param name="whereClause"></param>
        /// <returns></returns>
        public static double? FieldValueSum(string dataPath, string field, string whereClause = "")
        {
            if (string.IsNullOrEmpty(dataPath)) { return null; }
            if (field == "") { return null; }
            // These checks receive the whole dataPath string, while the loop below splits it into
            // separate tables.
            if (!TableAndFeatureClass.CheckIsExistData(dataPath)) { return null; }
            if (!Field.CheckFieldExist(dataPath, field)) { return null; }
            
            // Sums from all ';'-separated tables are added together, e.g. 10.5 from one table and
            // 4 from another give 14.5.
            double sumCount = 0;
            List<string> dataPathList = dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
            foreach (string fullData in dataPathList)
            {
                ITable pTable = Table.GetTableByPath(fullData);
                IQueryFilter pQueryFilter = new QueryFilterClass();
                pQueryFilter.WhereClause = whereClause;
                ICursor pCursor = pTable.Search(pQueryFilter, false);

                IDataStatistics pDataStatistics = new DataStatisticsClass();
                pDataStatistics.Field = field;
                pDataStatistics.Cursor = pCursor;
                // Statistics.Sum covers only the rows the where clause selects.
                sumCount += pDataStatistics.Statistics.Sum;
                if (pCursor != null && Marshal.IsComObject(pCursor)) Marshal.ReleaseComObject(pCursor);
                if (pTable != null && Marshal.IsComObject(pTable)) Marshal.ReleaseComObject(pTable);
            }       
            return sumCount;



        }

        #region 基础方法
        /// <summary>
        /// 将属性值变为字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string ValueToString(object value)
        {
            // DBNull maps to null, not to an empty string.
            if (value == System.DBNull.Value)
            {
                return null;
            }
            return value.ToString();
        }

        /// <summary>
        /// 将属性值变为double
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static double? ValueToDouble(object value)
        {
            if (value == System.DBNull.Value)
            {
                return null;
            }
            else
            {
                double result;
                // Conversion goes through ToString and double.TryParse with the current culture: a
                // stored 7 gives 7.0, "12.5" gives 12.5 where '.' is the decimal mark, and "abc"
                // gives null.
                if (double.TryParse(value.ToString(), out result))
                {
                    return result;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
    }
}
