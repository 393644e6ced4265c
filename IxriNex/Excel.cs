/*
 * Wraps MiniExcel calls to list sheets, check that a workbook and sheet exist, write a list to a
 * one-sheet workbook, read a sheet into typed objects or per-row dictionaries, and write several
 * named sheets at once. The save, read and export methods catch any exception. They turn it into a
 * false result and a message with the exception text and stack trace. The full-path form of
 * CheckExcelExist first splits a combined path into workbook path and sheet name with
 * SplitExcelFullPath, then hands off to the two-argument check.
 */
using MiniExcelLibs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxriNex
{


    /// <summary>
    ///  Excel操作类
    /// </summary>
    public class Excel
    {
        /// <summary>
        /// 获取sheet列表
        /// </summary>
        /// <param name="excelPath"></param>
        /// <returns></returns>
        public static List<string> GetSheetNameList(string excelPath)
        {

            // Any exception from MiniExcel reaches the caller unchanged, so CheckExcelExist tests
            // File.Exists before calling this.
            return MiniExcel.GetSheetNames(excelPath);
        }

        /// <summary>
        /// 拆分Excel完整路径
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="excelPath"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public static bool SplitExcelFullPath(string fullPath, out string excelPath, out string sheetName)
        {
            // Treats the full path as workbook path plus sheet name. The parent part becomes the
            // workbook path, and the last segment without any extension becomes the sheet. For
            // "C:\data\book.xlsx\Sheet1" this gives "C:\data\book.xlsx" and "Sheet1". A last
            // segment like "Sheet.1" would come out as "Sheet".
            try
            {
                excelPath = System.IO.Path.GetDirectoryName(fullPath);
                sheetName = System.IO.Path.GetFileNameWithoutExtension(fullPath);
                return true;
            }
            catch
            {
                // The System.IO.Path methods can throw on malformed input; both outputs are set to
                // null so the out parameters are always assigned.
                excelPath = null;
                sheetName = null;
                return false;
            }
        }

        /// <summary>
        /// 检查Excel及Sheet是否存在
        /// </summary>
        /// <param name="excelPath">Excel路径</param>
        /// <param name="sheetName">Sheet表名称</param>
        /// <param name="msg">输出消息</param>
        /// <returns>存在返回True，否则返回False</returns>
        public static bool CheckExcelExist(string excelPath, string sheetName, out string msg)
        {
            // The file test comes first, so GetSheetNameList is only reached for an existing file.
            if (!System.IO.File.Exists(excelPath))
            {
                msg = "当前excel表路径不存在！";
                return false;
            }
            // List.Contains is an exact, case-sensitive match against the sheet names.
            if (!GetSheetNameList(excelPath).Contains(sheetName))
            {
                msg = "当前excel表中不存在选择的sheet表！";
                return false;
            }
            msg = "此Excel表及Sheet表存在";
            return true;
        }

        public static bool CheckExcelExist(string fullPath, out string msg)
        {
            // A failed split gets its own message; otherwise both result and message come entirely
            // from the two-argument overload.
            if (!SplitExcelFullPath(fullPath, out string excelPath, out string sheetName))
            {
                msg = "Excel表不存在：Excel表完整路径拆分失败。";
                return false;
            }
            return CheckExcelExist(excelPath, sheetName, out msg);
        }

        /// <summary>
        /// 保存为EXCEL
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="multidto"></param>
        /// <param name="savePath">保存地址</param>
        /// <param name="sheetName">sheet表名称</param>
        /// <param name="msg">保存结果消息</param>
        /// <returns></returns>
        public static bool SaveExcel<T>(List<T> multidto, string savePath, string sheetName, out string msg)
        {
            try
            {
                // An existing file at savePath is deleted first, so the written workbook holds
                // only the one sheet built below.
                if (System.IO.File.Exists(savePath))
                {
                    System.IO.File.Delete(savePath);
                }
                System.Data.DataSet multidataset = new System.Data.DataSet();
                // List.ToDataTable turns the items into a table. Its TableName then becomes the
                // sheet name when MiniExcel writes the DataSet.
                var dataTable = List.ToDataTable(multidto);
                dataTable.TableName = sheetName;
                multidataset.Tables.Add(dataTable);
                MiniExcel.SaveAs(savePath, multidataset);
                msg = "生成表成功";
                return true;
            }
            catch (Exception exception)
            {
                msg = "生成表失败：" + exception.Message + "\r\n" + exception.StackTrace;
                return false;
            }
        }

        /// <summary>
        /// 读取有表头的表格
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="excelPath">Excel路径</param>
        /// <param name="sheetname">工作表名</param>
        /// <param name="multidto">集</param>
        /// <param name="msg">消息</param>
        /// <returns>是否正常读取</returns>
        public static bool GetExcel<T>(string excelPath, string sheetname, out List<T> multidto, out string msg) where T : class, new()
        {
            try
            {
                // ToList forces MiniExcel's lazy Query to read the whole sheet inside the try.
                // Read errors are caught here, not later while the caller enumerates.
                multidto = MiniExcel.Query<T>(excelPath, sheetname).ToList();
                msg = "读取表成功";
                return true;
            }
            catch (Exception exception)
            {
                msg = "读取表失败：" + exception.Message + "\r\n" + exception.StackTrace;
                multidto = null;
                return false;
            }
        }

        /// <summary>
        /// 读取有表头的表格，返回字典对象
        /// </summary>
        /// <param name="excelPath"></param>
        /// <param name="sheetname"></param>
        /// <param name="list"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool GetExcel(string excelPath, string sheetname, out List<Dictionary<string, object>> list, out string msg)
        {
            try
            {
                // The true argument uses the first row as header, so each row's cell keys are the
                // header texts. Each row is copied into a plain dictionary keyed the same way, and
                // ordering and count follow the sheet's data rows.
                IEnumerable<dynamic> dynamicResultList = MiniExcel.Query(excelPath, true, sheetname);
                list = new List<Dictionary<string, object>>();
                foreach (var row in dynamicResultList)
                {
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (var cell in row)
                    {
                        dictionary[cell.Key] = cell.Value;
                    }
                    list.Add(dictionary);
                }
                msg = "读取表成功";
                return true;
            }
            catch (Exception exception)
            {
                msg = "读取表失败：" + exception.Message + "\r\n" + exception.StackTrace;
                list = null;
                return false;
            }

        }


        /// <summary>
        /// 导出到excel
        /// </summary>
        /// <param name="lists">需要导出的list,如果是IDictionary类型,则sheetname=Key,value=list</param>
        /// <param name="outputPath"></param>
        /// <param name="msg">消息</param>
        /// <returns></returns>
        public static bool ExportToExcel(IDictionary<string, object> lists, string outputPath, out string msg)
        {
            try
            {
                // Each dictionary entry is written as one sheet named by its key. overwriteFile
                // lets an existing file at outputPath be replaced rather than raising an error.
                MiniExcel.SaveAs(outputPath, lists, overwriteFile: true);
                msg = "成功输出到Excel";
                return true;
            }
            catch (Exception exception)
            {
                msg = "输出到Excel失败：" + exception.Message + "\r\n" + exception.StackTrace;
                return false;
            }
        }

    }
}
