/*
 * Reads, deletes and copies table rows through ArcObjects cursors. The RowsLoop iterators open a
 * table for each ';'-separated path, run a filtered search cursor and yield rows lazily. Finally
 * blocks release the cursor, filter and table once enumeration ends or the caller stops early.
 * CopyRows checks that every source and the target exist and can first empty the target with
 * DeleteRows. For each source it then opens an edit session on the target path, copies rows
 * through the mapping's field index pairs into a buffered insert cursor, and ends the session.
 * Failures come back as false with a message.
 */
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IxriNex
{
    public class Row
    {
        /// <summary>
        /// 逐个遍历记录
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="recycling"></param>
        /// <param name="whereClause"></param>
        /// <returns></returns>
        public static IEnumerable<IRow> RowsLoop(string dataPath, bool recycling = true, string whereClause = "")
        {
            // Paths are split on ';' with empty pieces dropped; being iterator code, this runs
            // only when the caller starts enumerating, so a null dataPath throws at that point.
            List<string> dataPaths = dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (string path in dataPaths)
            {
                ITable pTable = null;
                try
                {
                    // Each table stays open only while its own rows are yielded; the finally
                    // releases it before the next path is opened, and also when the caller breaks
                    // out of its foreach.
                    pTable = Table.GetTableByPath(path);
                    foreach (IRow pRow in RowsLoop(pTable, recycling, whereClause))
                    {
                        yield return pRow;
                    }
                }
                finally
                {
                    if (pTable != null && Marshal.IsComObject(pTable))
                    {
                        Marshal.ReleaseComObject(pTable);
                    }
                }
                pTable = null;
            }
        }
        /// <summary>
        /// Yields rows matching whereClause, where an empty clause matches every row. With
        /// recycling true the cursor reuses one row object, so a yielded row is valid only until
        /// the next is requested; DeleteRows passes false to get a separate object per row.
        /// </summary>
        public static IEnumerable<IRow> RowsLoop(ITable table, bool recycling = true, string whereClause = "")
        {
            IQueryFilter pQueryFilter = null;
            ICursor pCursor = null;
            try
            {
                pQueryFilter = new QueryFilterClass
                {
                    WhereClause = whereClause
                };
                pCursor = table.Search(pQueryFilter, recycling);
                IRow pRow;
                // The loop ends when NextRow returns null, after the last matching row.
                while ((pRow = pCursor.NextRow()) != null)
                {
                    yield return pRow;
                }
            }
            finally
            {
                if (pCursor != null && Marshal.IsComObject(pCursor))
                {
                    Marshal.ReleaseComObject(pCursor);
                }
                if (pQueryFilter != null && Marshal.IsComObject(pQueryFilter))
                {
                    Marshal.ReleaseComObject(pQueryFilter);
                }
            }
        }

        /// <summary>
        /// 复制记录
        /// </summary>
        /// <param name="fromTablePath"></param>
        /// <param name="toTablePath"></param>
        /// <param name="fieldMapping"></param>
        /// <param name="msg"></param>
        /// <param name="delete"></param>
        /// <param name="whereClause"></param>
        /// <param name="runText"></param>
        /// <returns></returns>
        public static bool CopyRows(string fromTablePath, string toTablePath, Field.SimpleFieldMappings fieldMapping, out string msg
            , bool delete = true, string whereClause = "", TextBox runText = null)
        {
            // CheckIsExistTable requires every ';'-separated source path to resolve, so a single
            // missing source stops the whole copy before the target is touched.
            if (!Table.CheckIsExistTable(fromTablePath))
            {
                msg = "复制表记录失败：有源表路径不存在";
                return false;
            }
            if (!Table.CheckIsExistTable(toTablePath))
            {
                msg = "复制表记录失败：目标表路径不存在";
                return false;
            }
            ITable toTable = Table.GetTableByPath(toTablePath, out WorkSpace.WorkSpaceType _);
            //删除原要素
            if (delete)
            {
                // With delete true, all target rows are removed before any copying starts; if that
                // fails nothing is copied, and the target reference is released before returning.
                if (!DeleteRows(toTable, out msg, runText))
                {
                    msg = "复制记录失败：" + msg;
                    if (toTable != null && System.Runtime.InteropServices.Marshal.IsComObject(toTable)) System.Runtime.InteropServices.Marshal.ReleaseComObject(toTable);
                    return false;
                }
            }
            //复制要素
            List<string> pathList = fromTablePath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Failures for each source are gathered here rather than ending the loop, so later
            // sources are still copied after an earlier one fails.
            List<string> msgList = new List<string>();
            foreach (string path in pathList)
            {
                string sourceName = System.IO.Path.GetFileNameWithoutExtension(path);
                ITable fromTable = Table.GetTableByPath(path);
                //start copy
                WorkSpace.StartEdit(toTablePath);
                bool copied = CopyRows(toTable, fromTable, fieldMapping, out string subMsg, whereClause, runText);
                if (!copied)
                {
                    msgList.Add(sourceName + "：" + subMsg);
                }
                // An EndEdit failure is recorded even when the copy itself succeeded, and it makes
                // the method return false.
                if (!WorkSpace.EndEdit(toTablePath, out string endEditMsg, copied))
                {
                    msgList.Add(sourceName + "：" + endEditMsg);
                }
                //end edit
                if (fromTable != null && System.Runtime.InteropServices.Marshal.IsComObject(fromTable)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fromTable);
            }
            if (toTable != null && System.Runtime.InteropServices.Marshal.IsComObject(toTable)) System.Runtime.InteropServices.Marshal.ReleaseComObject(toTable);
            // Success leaves msg empty. Example: with sources a.dbf and b.dbf where only b fails,
            // msg is 'b：' followed by b's message, and the result is false.
            msg = string.Join("\r\n", msgList);
            return msgList.Count == 0;
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="table"></param>
        /// <param name="msg"></param>
        /// <param name="runText"></param>
        /// <returns></returns>
        public static bool DeleteRows(ITable table, out string msg, TextBox runText = null)
        {
            try
            {
                if (table == null)
                {
                    msg = "清空表记录失败：要素类不存在";
                    return false;
                }
                // An empty table counts as success, so CopyRows goes on to copy into it.
                if (table.RowCount(null) == 0)
                {
                    msg = "表无原记录";
                    return true;
                }
                int count = table.RowCount(null);
                int index = count;
                // A non-recycling cursor over all rows (no where clause) gives each row its own
                // object to delete. index counts down, so a table of 3 rows prints 2/3, 1/3 and
                // then 0/3.
                foreach (IRow pRow in RowsLoop(table, false))
                {
                    pRow.Delete();
                    index--;
                    Control.PrintRunText(runText, string.Format("删除要素：{0}/{1}", index, count));
                }
                msg = "清空完成";
                return true;
            }
            catch (Exception ex)
            {
                msg = string.Format("清空表记录失败：{0}\r\n{1}", ex.Message, ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 字段名和内容复制记录
        /// </summary>
        /// <param name="targetTable"></param>
        /// <param name="sourceTable"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static bool CopyRows(ITable targetTable, ITable sourceTable, Field.SimpleFieldMappings fieldMapping, out string msg
            , string whereClause = "", TextBox runText = null)
        {
            ICursor targetCursor = null;
            try
            {
                // The mapping is prepared against this source and target pair before its
                // FieldIndexes are read in the loop below.
                fieldMapping.GetFieldIndex(sourceTable, targetTable);
                // Uses a buffered insert cursor (true). Rows are written when the cursor flushes
                // or is released, which the finally block does on every exit.
                targetCursor = targetTable.Insert(true);
                int index = 0;
                // The total uses the same where clause as the cursor, so the progress figures
                // match the rows copied; index is raised before printing, so 3 rows show 1/3, 2/3
                // and 3/3.
                int count = sourceTable.RowCount(new QueryFilterClass() { WhereClause = whereClause });
                foreach (IRow pRow in RowsLoop(sourceTable, true, whereClause))
                {
                    index++;
                    Control.PrintRunText(runText, string.Format("复制要素：{0}/{1}", index, count));
                    // A fresh buffer per row means target fields that are not mapped keep the
                    // buffer's default values.
                    IRowBuffer pRowBuffer = targetTable.CreateRowBuffer();
                    foreach (var indexClass in fieldMapping.FieldIndexes)
                    {
                        // Only index pairs passing Check are copied; all others are skipped
                        // without error.
                        if (indexClass.Check())
                        {
                            try
                            {
                                object valueObj = pRow.get_Value(indexClass.FromFieldIndex);
                                pRowBuffer.set_Value(indexClass.ToFieldIndex, valueObj);
                            }
                            catch (Exception exfield)
                            {
                                // The first field that cannot be converted stops the copy, and msg
                                // names the source table and the row OID.
                                msg = "字段值导入失败：" +
                                    "\r\n在源表[" + Table.GetTableName(sourceTable) + "]"
                                    + string.Format("\r\n在记录ID[{0}]", pRow.OID) +
                                    "\r\n" + exfield.Message;
                                return false;
                            }
                        }
                    }
                    targetCursor.InsertRow(pRowBuffer);
                }
                msg = "导入记录完成！";
                return true;
            }
            catch (Exception ex)
            {
                // Any other failure, such as the mapping, the count or an insert throwing, ends
                // here with the stack trace included in msg.
                msg = string.Format("导入记录出错，错误信息：{0}\r\n{1}", ex.Message, ex.StackTrace);
                return false;
            }
            finally
            {
                if (targetCursor != null && System.Runtime.InteropServices.Marshal.IsComObject(targetCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(targetCursor);
            }
        }
    }
}
