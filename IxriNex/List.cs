/*
 * Static helpers for string lists and one generic list: intersection and equality tests, duplicate
 * detection and removal, numeric-aware sorting, parsing to doubles, and turning objects into a
 * DataTable through their public instance properties. Apart from SortStr's text branch, which
 * sorts the caller's list in place, the inputs are read without being changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace IxriNex
{
    public class List
    {
        public static List<string> GetSameList(List<List<string>> oList)
        {
            // Intersect drops duplicates and keeps the first list's order, e.g. [a,b,b,c] and
            // [b,c,d] give [b,c]; a single inner list comes back as a copy with its duplicates
            // kept.
            if (oList == null || oList.Count == 0) { return new List<string>(); }
            IEnumerable<string> list = oList.First();
            foreach (var ele in oList.Skip(1))
            {
                // The chain is lazy and runs only at ToList below.
                list = list.Intersect(ele);
            }
            return list.ToList();
        }

        public static bool AreAllElementsEqual(List<object> list)
        {
            if (list == null || list.Count < 2)
            {
                return true;
            }

            // The default comparer uses each element's Equals; null or one-element lists count as
            // all equal.
            var comparer = EqualityComparer<object>.Default;
            for (int i = 1; i < list.Count; i++)
            {
                if (!comparer.Equals(list[0], list[i]))
                {
                    return false;
                }
            }
            return true;
        }



        /// <summary>
        /// 将List转换为DataTable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <returns></returns>
        public static DataTable ToDataTable<T>(List<T> items)
        {

            // A null list gives a table with columns but no rows.
            if (items == null) { items = new List<T>(); }
            var dataTable = new DataTable(typeof(T).Name);

            //Get all the properties
            System.Reflection.PropertyInfo[] props = typeof(T).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (System.Reflection.PropertyInfo prop in props)
            {
                //Defining type of data column gives proper data table 
                var type = (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? Nullable.GetUnderlyingType(prop.PropertyType) : prop.PropertyType);
                //Setting column names as Property names
                dataTable.Columns.Add(prop.Name, type);
            }
            foreach (T item in items)
            {
                var values = new object[props.Length];
                for (var i = 0; i < props.Length; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = props[i].GetValue(item, null) ?? DBNull.Value;
                }
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }

        /// <summary>
        /// 排序string列表
        /// </summary>
        /// <param name="strs"></param>
        /// <param name="isrev">倒序</param>
        /// <returns></returns>
        public static List<string> SortStr(List<string> strs, bool isrev)
        {
            if (strs == null) { return null; }
            // True when the list is not all numeric, which chooses the text sort.
            bool isText = true;
            List<double> numbers = new List<double>();
            try
            {
                for (int i = 0; i < strs.Count(); i++)
                {
                    numbers.Add(Convert.ToDouble(strs[i]));
                }
                isText = false;
            }
            catch
            {
                isText = true;
            }
            if (isText)
            {
                // Text sorting compares strings with the current culture, so in ["10","9","x"] the
                // entry "10" comes before "9".
                strs.Sort();
                if (isrev)
                {
                    strs.Reverse();
                }
                return strs;
            }
            else
            {
                // The numeric branch returns a new list of reformatted numbers, so
                // ["10","9","1.50"] becomes "1.5","9","10"; an empty input also takes this branch
                // and gives a new empty list.
                numbers.Sort();
                if (isrev)
                {
                    numbers.Reverse();
                }
                List<string> returnstrs = new List<string>();
                for (int j = 0; j < numbers.Count(); j++)
                {
                    returnstrs.Add(numbers[j].ToString());
                }
                return returnstrs;
            }
        }
        /// <summary>
        /// 将字符串列表转为浮点数列表
        /// </summary>
        /// <param name="strList"></param>
        /// <param name="doubleList"></param>
        /// <returns></returns>
        public static bool ConvertToDoubleList(List<string> strList, out List<double> doubleList)
        {
            doubleList = new List<double>();

            // Parsing stops at the first failure, leaving doubleList with only the values parsed
            // before it.
            foreach (string str in strList)
            {
                double result;
                if (double.TryParse(str, out result))
                {
                    doubleList.Add(result);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检查字符字符串列表元素是否有重复
        /// </summary>
        /// <param name="strs"></param>
        /// <param name="repeatStrs"></param>
        /// <returns></returns>
        public static bool CheckListRepeat(List<string> strs, out List<string> repeatStrs)
        {
            bool haveRepeat = false;
            repeatStrs = new List<string>();

            HashSet<string> seen = new HashSet<string>();

            foreach (string item in strs)
            {
                // HashSet.Add returns false for a value already seen, so each extra occurrence is
                // listed: "a" appearing three times shows up twice in repeatStrs.
                if (!seen.Add(item))
                {
                    repeatStrs.Add(item);
                    haveRepeat = true;
                }
            }
            return haveRepeat;
        }

        /// <summary>
        /// 移除字符串列表中重复的元素
        /// </summary>
        /// <param name="strs"></param>
        /// <returns></returns>
        public static List<string> RemoveListRepeat(List<string> strs)
        {
            List<string> reStrs = new List<string>();

            foreach (string str in strs)
            {
                // Keeps the first occurrence of each string in the original order.
                if (!reStrs.Contains(str))
                {
                    reStrs.Add(str);
                }
            }
            return reStrs;
        }

        /// <summary>
        /// 统计两个List是否完全相同
        /// </summary>
        /// <param name="list1"></param>
        /// <param name="list2"></param>
        /// <returns></returns>
        public static bool AreListsEqual(List<string> list1, List<string> list2)
        {
            HashSet<string> set1 = new HashSet<string>(list1);
            HashSet<string> set2 = new HashSet<string>(list2);

            // The set comparison ignores order and counts, so [a,a,b] equals [b,a].
            return set1.SetEquals(set2);
        }

        /// <summary>
        /// 检查list1是否包含list2的全部元素
        /// </summary>
        /// <param name="list1"></param>
        /// <param name="list2"></param>
        /// <returns></returns>
        public static bool AreListsCover(List<string> list1, List<string> list2)
        {

            foreach (var ele in list2)
            {
                // Duplicates in list2 need only one match in list1, and an empty list2 always
                // gives true.
                if (!list1.Contains(ele)) { return false; }
            }
            return true;
        }

    }
}
