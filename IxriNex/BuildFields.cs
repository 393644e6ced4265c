/*
 * Reads a field-specification sheet from an Excel workbook, converts each row's text columns into
 * typed field parameters for a given workspace kind, adds those fields to an empty table, and then
 * may remove leftover non-required fields. GetFieldExcel loads the rows. The list overload of
 * TransFieldParam runs each row through the per-row overload, which calls the Trans* helpers; each
 * helper returns a success flag plus a message, and only failure messages are collected.
 * BuildFieldsByParams runs RunAddField and calls DeleteOtherFields only when every field was
 * added, passing along the names that were created. Each table step opens the table by path itself
 * and releases the COM object before returning. The field type is re-derived from the same strings
 * by the length and decimal helpers, so the type thresholds and the clamping ranges must stay
 * consistent with each other.
 */
using ESRI.ArcGIS.Geodatabase;
using MiniExcelLibs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace IxriNex
{
    /// <summary>
    /// Stateless helper class; every member is static and data moves between steps only through
    /// parameters and out values.
    /// </summary>
    public class BuildFields
    {

        /// <summary>
        /// Returns false with a null list when the sheet name is not among the workbook's sheets;
        /// otherwise maps each sheet row to a FieldsTableDto and drops rows whose 序号 is null or
        /// empty, so blank or trailing rows never reach conversion.
        /// </summary>
        public static bool GetFieldExcel(string excelPath,string sheetname,out List<Field.FieldsTableDto> multidto)
        {
            if (Excel.GetSheetNameList(excelPath).Contains(sheetname))
            {
                multidto = MiniExcel.Query<Field.FieldsTableDto>(excelPath,sheetname).ToList();
                for (int i = 0; i < multidto.Count; i++)
                {
                    if (string.IsNullOrEmpty(multidto[i].序号))
                    {
                        // Stepping i back after RemoveAt makes the row that shifted into slot i
                        // get checked too; without it, of two blank rows in a row (say at 3 and
                        // 4), the second would be skipped and kept.
                        multidto.RemoveAt(i);
                        i--;
                    }
                }
                return true;
            }
            else
            {
                multidto = null;
                return false;
            }
        }

        /// <summary>
        /// The returned string is the only outcome signal: it is RunAddField's failure text when
        /// adding failed (no deletion is attempted then), DeleteOtherFields' text when adding
        /// succeeded, or the exception message with stack trace if anything throws.
        /// </summary>
        internal static string BuildFieldsByParams(List<Field.FieldParamDto> paramList,string dataPath, Control.ControlOption deleteOption)
        {
            try
            {
                string msg;
                if (RunAddField(paramList, dataPath, out msg, out List<string> fieldNames))
                {
                    // msg is overwritten here, so the completion text from RunAddField is replaced
                    // by the deletion step's result; the bool returned by DeleteOtherFields is not
                    // used, its message carries the outcome.
                    DeleteOtherFields(fieldNames, dataPath, deleteOption, out msg);
                }
                return msg;
            }
            catch (Exception ex)
            {
                return $"运行失败，错误信息：{ex.Message}\r\n{ex.StackTrace}";
            }
        }

        /// <summary>
        /// Produces exactly one FieldParamDto per input row, in the same order, even for rows that
        /// failed, so callers must check the return value before using the list. Failure messages
        /// of all rows are joined with CRLF; an empty dtoList yields true and an empty message.
        /// </summary>
        internal static bool TransFieldParam(WorkSpace.WorkSpaceType type, List<Field.FieldsTableDto> dtoList, out List<Field.FieldParamDto> paramList,out string resultMsg)
        {
            paramList = new List<Field.FieldParamDto>();
            List<string> msgs = new List<string>();
            foreach (var item in dtoList)
            {
                if (!TransFieldParam(type, item, out Field.FieldParamDto param, out string msg))
                {
                    msgs.Add(msg);
                }
                // Added regardless of the row's result, which keeps paramList index-aligned with
                // dtoList; a failed row carries the helpers' placeholder values.
                paramList.Add(param);
            }
            bool success=msgs.Count==0;
            resultMsg = string.Join("\r\n", msgs);
            return success;
        }



        /// <summary>
        /// 运行字段添加参数
        /// </summary>
        /// <param name="paramlist"></param>
        /// <param name="fcPath"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static bool RunAddField(List<Field.FieldParamDto> paramlist, string fcPath, out string msg,out List<string> fieldNames)
        {
            // fieldNames collects only fields that were actually added, and DeleteOtherFields
            // later keeps exactly these names.
            fieldNames = new List<string>();
            // RowCount with a null filter counts every row; fields are only added to a table
            // without records, so a table holding any row is rejected before any change is made.
            ITable table = Table.GetTableByPath(fcPath,out WorkSpace.WorkSpaceType type);
            //检查是否存在属性记录
            if (table.RowCount(null) != 0)
            {
                msg = string.Format("运行失败：该属性表已存在记录，请在空表上新建字段！");
                if (table != null && Marshal.IsComObject(table)) Marshal.ReleaseComObject(table);
                return false;
            }
            msg = "运行完成！";
            bool success = true;
            // Processing continues after a failed field, so every parameter is attempted and all
            // failures are reported in one run; a single failure still makes the method return
            // false and stops the deletion step.
            foreach (Field.FieldParamDto param in paramlist)
            {
                //根据参数新建字段
                IField field = Field.CreateField(param);
                //检索字段添加的错误参数
                if (Field.AddField(table, field, out string addMsg) == -1)
                {
                    // Failure messages are kept and joined, so a later success cannot hide them.
                    msg = success ? addMsg : msg + "\r\n" + addMsg;
                    // Once success is false, later failures are appended to msg instead of
                    // replacing it.
                    success = false;
                }
                else
                {
                    // The name is read from the created IField object, so it matches what was
                    // added to the table.
                    fieldNames.Add(field.Name);
                }
            }
            // Released explicitly because the table is a COM object; DeleteOtherFields opens its
            // own instance afterwards.
            if (table != null && Marshal.IsComObject(table)) Marshal.ReleaseComObject(table);
            return success;
        }

        /// <summary>
        /// 删除不在规范制表中的其他字段
        /// </summary>
        /// <param name="fieldNames"></param>
        /// <param name="dataPath"></param>
        /// <param name="deleteOption"></param>
        /// <param name="msg"></param>
        private static bool DeleteOtherFields(List<string> fieldNames, string dataPath, Control.ControlOption deleteOption, out string msg)
        {
            // A field is a deletion candidate only when it is not marked Required and its name is
            // not in fieldNames; the match uses List.Contains, which is exact and case-sensitive,
            // so a table field differing only in letter case from a created name counts as extra.
            bool success = true;
            ITable table = Table.GetTableByPath(dataPath);
            try
            {
                List<string> deleteFields = new List<string>();
                int fieldCount = table.Fields.FieldCount;
                for (int i = 0; i < fieldCount; i++)
                {
                    IField field = table.Fields.Field[i];
                    //检查可删除的多余字段
                    if (!field.Required && !fieldNames.Contains(field.Name))
                    {
                        deleteFields.Add(field.Name);
                    }
                }
                msg = "完成字段建设！";
                // Without extra fields the user is never prompted and msg stays the completion
                // text.
                if (deleteFields.Count > 0)
                {
                    // Starts as true, so any option value outside the three handled cases leads to
                    // deletion.
                    bool deleteExtra = true;
                    switch (deleteOption)
                    {
                        case Control.ControlOption.Ask:
                            // The dialog lists all candidate names joined by "、"; only OK deletes,
                            // Cancel or closing the dialog keeps the fields.
                            System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show("完成字段建设！属性表中存在以下非字段规范表字段，是否删除？\r\n" + string.Join("、", deleteFields), string.Empty, System.Windows.Forms.MessageBoxButtons.OKCancel);
                            deleteExtra= dialogResult == System.Windows.Forms.DialogResult.OK;
                            break;
                        case Control.ControlOption.Yes:
                            deleteExtra = true;
                            break;
                        case Control.ControlOption.No:
                            deleteExtra= false;
                            break;
                    }
                    if (deleteExtra)
                    {
                        // table.Fields is re-read on each pass, and after a deletion both the
                        // count and the index are stepped back so the field that moved into slot i
                        // is examined. Example: fields [OID, A, B, C] with fieldNames [B] and OID
                        // required: i=1 deletes A, i returns to 1 and keeps B, i=2 deletes C,
                        // leaving fieldCount 2.
                        for (int i = 0; i < fieldCount; i++)
                        {
                            IField field = table.Fields.Field[i];
                            if (!field.Required && !fieldNames.Contains(field.Name))
                            {
                                table.DeleteField(field);
                                fieldCount--;
                                i--;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or deleting fields ends up here; fields already
                // deleted before the exception stay deleted.
                msg = $"删除多余字段失败：{ex.Message}\r\n{ex.StackTrace}";
                success= false;
            }
            finally
            {
                // Runs on both paths so the COM table is released even when deletion throws.
                if (table != null && Marshal.IsComObject(table)) Marshal.ReleaseComObject(table);
            }
            return success;
        }

        /// <summary>
        /// 转换字段参数
        /// </summary>
        /// <param name="type">工作空间类型</param>
        /// <param name="dto">字段表行记录</param>
        /// <param name="param"></param>
        /// <param name="resultMsg"></param>
        /// <returns></returns>
        private static bool TransFieldParam(WorkSpace.WorkSpaceType type, Field.FieldsTableDto dto, out Field.FieldParamDto param, out string resultMsg)
        {
            // Every conversion step runs even after an earlier one failed, so all problems of one
            // row are reported together; only failure messages are kept, the helpers' success
            // messages are discarded.
            param = new Field.FieldParamDto();
            List<string> msgs = new List<string>();
            param.序号 = dto.序号;
            //获取字段别名
            if (!TransAliasFieldName(dto.字段名称, dto.字段代码,out string aliasFieldName,out string msg))
            {
                msgs.Add(msg);
            }
            param.字段别名 = aliasFieldName;
            //获取字段名称
            if (!TransFieldName(dto.字段代码, out string fieldName, out msg))
            {
                msgs.Add(msg);
            }
            param.字段名称 = fieldName;

            //获取字段类型
            if (!TransFieldType(dto.字段类型, dto.字段长度, type, out esriFieldType fieldType, out msg))
            {
                msgs.Add(msg);
            }
            param.字段类型 = fieldType;
            //获取字段长度
            if (!TransFieldLengthByType(dto.字段类型, dto.字段长度, type, out int fieldLength, out msg))
            {
                msgs.Add(msg);
            }
            param.字段长度 = fieldLength;
            // Precision is set to the same clamped value as length; for example a File workspace
            // "double" with length 25 gives length 19 and precision 19.
            param.字段精度 = fieldLength;
            //获取字段小数位数
            if (!TransFieldDigit(dto.字段类型, dto.字段长度, type, dto.小数位数, out int fieldDigit, out msg))
            {
                msgs.Add(msg);
            }
            param.小数位数 = fieldDigit;
            //获取字段约束条件
            if (!TransFieldOption(dto.约束条件, out bool fieldOption, out msg))
            {
                msgs.Add(msg);
            }
            // Only the "M" constraint yields a non-nullable field; unrecognised values still leave
            // the field nullable but mark the row as failed.
            param.允许为空 = fieldOption;
            bool success= msgs.Count == 0;
            resultMsg=string.Join("\r\n", msgs);
            return success;
        }

        /// <summary>
        /// 转换字段别名
        /// </summary>
        /// <param name="aliasFieldName">字段别名列</param>
        /// <param name="fieldName">字段名称列</param>
        /// <param name="outName">输出字段别名</param>
        /// <returns></returns>
        private static bool TransAliasFieldName(string aliasFieldName, string fieldName, out string outName, out string msg)
        {
            // A non-empty alias is taken as-is; an empty one succeeds only if the field name
            // itself converts, in which case both end up identical.
            try
            {
                bool isSuccess = true;
                if (string.IsNullOrEmpty(aliasFieldName))
                {
                    isSuccess = TransFieldName(fieldName, out outName, out msg);
                    if (isSuccess)
                    {
                        msg = string.Format("【字段别名】跟随【字段名称】：{0}", outName);
                    }
                    else
                    {
                        // The failure text from TransFieldName is replaced by this summary
                        // message.
                        msg = "【字段别名】转换出错：【字段名称】转换出错";
                    }
                }
                else
                {
                    outName = aliasFieldName;
                    msg = string.Format("【字段别名】为：{0}", outName);
                }
                return isSuccess;
            }
            catch (Exception ex)
            {
                outName = string.Empty;
                msg = string.Format("【字段别名】转换出错：{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 转换字段名
        /// </summary>
        /// <param name="fieldName">字段名称列</param>
        /// <param name="outName">输出字段名</param>
        /// <returns></returns>
        private static bool TransFieldName(string fieldName, out string outName, out string msg)
        {
            // Only null or empty names are rejected; whitespace or any other content is passed
            // through unchanged, and the table decides later whether the name is acceptable.
            try
            {
                if (string.IsNullOrEmpty(fieldName))
                {
                    outName = string.Empty;
                    msg = "【字段名称】转换出错：【字段名称】不能为空";
                    return false;
                }
                outName = fieldName;
                msg = string.Format("【字段名称】为：{0}", outName);
                return true;
            }
            catch (Exception ex)
            {
                outName = string.Empty;
                msg = string.Format("【字段名称】转换出错：{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 转换字段类型
        /// </summary>
        /// <param name="FieldTypeStr">字段类型列</param>
        /// <param name="FieldLengthStr">字段长度列</param>
        /// <param name="type">工作空间类型</param>
        /// <param name="FieldType"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static bool TransFieldType(string FieldTypeStr, string FieldLengthStr, WorkSpace.WorkSpaceType type, out esriFieldType FieldType, out string msg)
        {
            // Mdb and Gdb share one threshold table; any other workspace type fails with
            // SmallInteger as a placeholder type.
            switch (type)
            {
                case WorkSpace.WorkSpaceType.File:
                    return TransFieldType_File(FieldTypeStr, FieldLengthStr, out FieldType, out msg);
                case WorkSpace.WorkSpaceType.Mdb:
                case WorkSpace.WorkSpaceType.Gdb:
                    return TransFieldType_Gdb(FieldTypeStr, FieldLengthStr, out FieldType, out msg);
                default:
                    FieldType = esriFieldType.esriFieldTypeSmallInteger;
                    msg = "【字段类型】转换失败：未找到该工作空间类型";
                    return false;
            }
        }

        /// <summary>
        /// 在文件数据库中转换字段类型
        /// </summary>
        /// <param name="FieldTypeStr"></param>
        /// <param name="FieldLengthStr"></param>
        /// <param name="FieldType"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static bool TransFieldType_File(string FieldTypeStr, string FieldLengthStr, out esriFieldType FieldType, out string msg)
        {
            // In File workspaces the type text picks the family and the parsed length picks the
            // width: float/double above 7 becomes Double, otherwise Single; int/long/short above 4
            // becomes Integer, otherwise SmallInteger. So "long" with length 3 becomes
            // SmallInteger.
            if (string.IsNullOrEmpty(FieldTypeStr))
            {
                FieldType = esriFieldType.esriFieldTypeSmallInteger;
                msg = "【字段类型】转换失败：不属于[Char、Text、Float、Double、Int、Long、Short、Date]（不区分大小写）中的一员。";
                return false;
            }
            // The length is parsed up front but only matters for numeric types; text and date
            // succeed even when the length column is not a number.
            bool is_int = TransFieldLength(FieldLengthStr, out int FieldLength, out msg);
            switch (FieldTypeStr.ToLower())
            {
                case "char":
                case "text":
                    FieldType = esriFieldType.esriFieldTypeString;
                    msg = "【字段类型】转换为：文本";
                    return true;
                case "double":
                case "float":
                    if (is_int)
                    {
                        if (FieldLength > 7)
                        {
                            FieldType = esriFieldType.esriFieldTypeDouble;
                            msg = "【字段长度】大于7，【字段类型】转换为：浮点型（双精度）";
                        }
                        else
                        {
                            FieldType = esriFieldType.esriFieldTypeSingle;
                            msg = "【字段长度】小于8，【字段类型】转换为：浮点型（单精度）";
                        }
                    }
                    else
                    {
                        FieldType = esriFieldType.esriFieldTypeSmallInteger;
                        // msg still holds TransFieldLength's failure text here, so the reason for
                        // the failed parse is passed on.
                        msg = string.Format("【字段类型】转换失败：{0}", msg);
                    }
                    return is_int;
                case "long":
                case "short":
                case "int":
                    if (is_int)
                    {
                        if (FieldLength > 4)
                        {
                            FieldType = esriFieldType.esriFieldTypeInteger;
                            msg = "【字段长度】大于4，【字段类型】转换为：整型（长整型）";
                        }
                        else
                        {
                            FieldType = esriFieldType.esriFieldTypeSmallInteger;
                            msg = "【字段长度】小于5，【字段类型】转换为：整型（短整型）";
                        }
                    }
                    else
                    {
                        FieldType = esriFieldType.esriFieldTypeSmallInteger;
                        msg = string.Format("【字段类型】转换失败：{0}", msg);
                    }
                    return is_int;
                case "date":
                    FieldType = esriFieldType.esriFieldTypeDate;
                    msg = "【字段类型】转换为：日期";
                    return true;
                default:
                    FieldType = esriFieldType.esriFieldTypeSmallInteger;
                    msg = "【字段类型】转换失败：不属于[Char、Text、Float、Double、Int、Long、Short、Date]（不区分大小写）中的一员。";
                    return false;
            }
        }

        /// <summary>
        /// 在地理数据库中转换字段类型
        /// </summary>
        /// <param name="FieldTypeStr"></param>
        /// <param name="FieldLengthStr"></param>
        /// <param name="FieldType"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static bool TransFieldType_Gdb(string FieldTypeStr, string FieldLengthStr, out esriFieldType FieldType, out string msg)
        {
            // Same scheme as the File version but with thresholds 6 for floats and 5 for integers;
            // for example "int" with length 5 becomes SmallInteger here but Integer in a File
            // workspace.
            if (string.IsNullOrEmpty(FieldTypeStr))
            {
                FieldType = esriFieldType.esriFieldTypeSmallInteger;
                msg = "【字段类型】转换失败：不属于[Char、Text、Float、Double、Int、Long、Short、Date]（不区分大小写）中的一员。";
                return false;
            }
            // The length message goes to its own variable because msg is always reassigned in
            // every branch below.
            bool is_int = TransFieldLength(FieldLengthStr, out int FieldLength, out string lengthMsg);
            switch (FieldTypeStr.ToLower())
            {
                case "char":
                case "text":
                    FieldType = esriFieldType.esriFieldTypeString;
                    msg = "【字段类型】转换为：文本";
                    return true;
                case "double":
                case "float":
                    if (is_int)
                    {
                        if (FieldLength > 6)
                        {
                            FieldType = esriFieldType.esriFieldTypeDouble;
                            msg = "【字段长度】大于6，【字段类型】转换为：浮点型（双精度）";
                        }
                        else
                        {
                            FieldType = esriFieldType.esriFieldTypeSingle;
                            msg = "【字段长度】小于7，【字段类型】转换为：浮点型（单精度）";
                        }
                    }
                    else
                    {
                        FieldType = esriFieldType.esriFieldTypeSmallInteger;
                        msg = string.Format("【字段类型】转换失败：{0}", lengthMsg);
                    }
                    return is_int;
                case "long":
                case "short":
                case "int":
                    if (is_int)
                    {
                        if (FieldLength > 5)
                        {
                            FieldType = esriFieldType.esriFieldTypeInteger;
                            msg = "【字段长度】大于5，【字段类型】转换为：整型（长整型）";
                        }
                        else
                        {
                            FieldType = esriFieldType.esriFieldTypeSmallInteger;
                            msg = "【字段长度】小于6，【字段类型】转换为：整型（短整型）";
                        }
                    }
                    else
                    {
                        FieldType = esriFieldType.esriFieldTypeSmallInteger;
                        msg = string.Format("【字段类型】转换失败：{0}", lengthMsg);
                    }
                    return is_int;
                case "date":
                    FieldType = esriFieldType.esriFieldTypeDate;
                    msg = "【字段类型】转换为：日期";
                    return true;
                default:
                    FieldType = esriFieldType.esriFieldTypeSmallInteger;
                    msg = "【字段类型】转换失败：不属于[Char、Text、Float、Double、Int、Long、Short、Date]（不区分大小写）中的一员。";
                    return false;
            }
        }

        /// <summary>
        /// 转换字段长度：不限制上下限
        /// </summary>
        /// <param name="FieldLengthStr">字段长度列</param>
        /// <param name="FieldLength">字段长度</param>
        /// <param name="msg">返回执行情况</param>
        /// <returns></returns>
        private static bool TransFieldLength(string FieldLengthStr, out int FieldLength, out string msg)
        {
            // int.TryParse accepts only whole numbers, so null, empty, or decimal text such as
            // "10.0" fails; negative values pass here and are clamped by the caller. When parsing
            // fails, TryParse leaves FieldLength at 0.
            try
            {
                if (!int.TryParse(FieldLengthStr, out FieldLength))
                {
                    msg = "【字段长度】转换失败：值不为数值";
                    return false;
                }
                msg = string.Format("【字段长度】为：{0}", FieldLength);
                return true;
            }
            catch (Exception ex)
            {
                FieldLength = -1;
                msg = string.Format("【字段长度】转换失败：{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 转换字段长度：根据字段类型限制上下限
        /// </summary>
        /// <param name="FieldTypeStr">字段类型列</param>
        /// <param name="FieldLengthStr">字段长度列</param>
        /// <param name="type">工作空间类型</param>
        /// <param name="FieldLength">字段长度</param>
        /// <param name="msg">返回执行情况</param>
        /// <returns></returns>
        private static bool TransFieldLengthByType(string FieldTypeStr, string FieldLengthStr, WorkSpace.WorkSpaceType type, out int FieldLength, out string msg)
        {
            // The length must parse even for text or date types, unlike in type conversion alone.
            // The clamping ranges match the type thresholds, so mostly the other bound bites: File
            // "int" with length 0 becomes SmallInteger and is raised to 1, and File "double" with
            // length 25 becomes Double and is capped at 19.
            try
            {
                if (!TransFieldLength(FieldLengthStr, out FieldLength, out msg))
                {
                    return false;
                }
                if (!TransFieldType(FieldTypeStr, FieldLengthStr, type, out esriFieldType FieldType, out msg))
                {
                    // The detailed type failure text is replaced by this summary so the message
                    // names the length column.
                    msg = "【字段长度】转换失败：字段类型转换失败";
                    return false;
                }
                switch (type)
                {
                    case WorkSpace.WorkSpaceType.File:
                        switch (FieldType)
                        {
                            // File limits: text 1 to 254, Integer 5 to 9, SmallInteger 1 to 4,
                            // Double 8 to 19, Single 1 to 7; the lower bounds of Integer and
                            // Double are already met by the type choice.
                            case esriFieldType.esriFieldTypeString: FieldLength = ControlNumArea(FieldLength, 1, 254);  msg = string.Format("【字段长度】为：{0}", FieldLength); break;
                            case esriFieldType.esriFieldTypeInteger: FieldLength = ControlNumArea(FieldLength, 5, 9); msg = string.Format("【字段精度】为：{0}", FieldLength); break;
                            case esriFieldType.esriFieldTypeSmallInteger: FieldLength = ControlNumArea(FieldLength, 1, 4); msg = string.Format("【字段精度】为：{0}", FieldLength); break;
                            case esriFieldType.esriFieldTypeDouble: FieldLength = ControlNumArea(FieldLength, 8, 19); msg = string.Format("【字段精度】为：{0}", FieldLength); break;
                            case esriFieldType.esriFieldTypeSingle: FieldLength = ControlNumArea(FieldLength, 1, 7); msg = string.Format("【字段精度】为：{0}", FieldLength); break;
                            case esriFieldType.esriFieldTypeDate: FieldLength = 0; msg = string.Format("【字段类型】为日期，无需设置【字段长度】"); break;
                            default: FieldLength = -1; break;
                        }
                        break;
                    case WorkSpace.WorkSpaceType.Mdb:
                    case WorkSpace.WorkSpaceType.Gdb:
                        switch (FieldType)
                        {
                            // Text only gets a minimum of 1 here; each numeric type gets a fixed
                            // precision that ignores the sheet's length.
                            case esriFieldType.esriFieldTypeString: FieldLength = ControlNumArea(FieldLength, 1, int.MaxValue); msg = string.Format("【字段长度】为：{0}", FieldLength); break;
                            case esriFieldType.esriFieldTypeInteger: FieldLength = 10; msg = string.Format("地理数据库中的长整型，【字段精度】固定为：{0}", FieldLength); break;
                            case esriFieldType.esriFieldTypeSmallInteger: FieldLength = 5; msg = string.Format("地理数据库中的短整型，【字段精度】固定为：{0}", FieldLength); break;
                            case esriFieldType.esriFieldTypeDouble: FieldLength = 15; msg = string.Format("地理数据库中的浮点型（双精度），【字段精度】固定为：{0}", FieldLength); break;
                            case esriFieldType.esriFieldTypeSingle: FieldLength = 6; msg = string.Format("地理数据库中的浮点型（单精度），【字段精度】固定为：{0}", FieldLength); break;
                            case esriFieldType.esriFieldTypeDate: FieldLength = 0; msg = string.Format("【字段类型】为日期，无需设置【字段长度】"); break;
                            default: FieldLength = -1; break;
                        }
                        break;
                    default:
                        FieldLength = -1; break;
                }
                // -1 works as a sentinel for an unhandled type or workspace, because every handled
                // branch yields 0 or a clamped value of at least 1.
                if (FieldLength == -1)
                {
                    msg = "【字段长度】转换失败：情况在程序意料之外";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                FieldLength = -1;
                msg = string.Format("【字段长度】转换失败：{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 转换字段精度：位数具有条件下限
        /// </summary>
        /// <param name="FieldTypeStr">字段类型列</param>
        /// <param name="FieldLengthStr">字段长度列</param>
        /// <param name="type">工作空间类型</param>
        /// <param name="FieldDigitStr">小数位数列</param>
        /// <param name="fieldDigit">小数位数</param>
        /// <param name="msg">返回信息</param>
        /// <returns></returns>
        private static bool TransFieldDigit(string FieldTypeStr, string FieldLengthStr, WorkSpace.WorkSpaceType type, string FieldDigitStr, out int fieldDigit, out string msg)
        {
            // Only Single and Double in a File workspace read the decimal column; every other
            // type, and every Mdb or Gdb field, gets 0 no matter what the sheet says.
            try
            {
                if (!TransFieldType(FieldTypeStr, FieldLengthStr, type, out esriFieldType FieldType, out msg))
                {
                    fieldDigit = -1;
                    msg = "【小数位数】转换失败：字段类型转换失败";
                    return false;
                }
                switch (type)
                {
                    case WorkSpace.WorkSpaceType.File:
                        if (FieldType == esriFieldType.esriFieldTypeSingle || FieldType == esriFieldType.esriFieldTypeDouble)
                        {
                            // The clamped length serves as the upper bound, so decimals can never
                            // exceed precision; for example length 12 with 15 decimals gives 12.
                            if (!TransFieldLengthByType(FieldTypeStr, FieldLengthStr, type, out int FieldLength, out msg))
                            {
                                fieldDigit = -1;
                                msg = "【小数位数】转换失败：字段长度转换失败";
                                return false;
                            }
                            // An empty or non-integer decimal column fails only for float/double
                            // in File workspaces, since other cases never read it.
                            if (!int.TryParse(FieldDigitStr,out fieldDigit))
                            {
                                fieldDigit = -1;
                                msg = "【小数位数】转换失败：值不为整数";
                                return false;
                            }
                            // Negative decimal counts are raised to 0.
                            fieldDigit = ControlNumArea(fieldDigit, 0, FieldLength);
                            msg = string.Format("【小数位数】转换为：{0}", fieldDigit);
                            return true;
                        }
                        else
                        {
                            fieldDigit = 0;
                            msg = "该【字段类型】无需【小数位数】";
                            return true;
                        }
                    case WorkSpace.WorkSpaceType.Mdb:
                    case WorkSpace.WorkSpaceType.Gdb:
                        fieldDigit = 0;
                        msg = "地理数据库中无需规定【小数位数】";
                        return true;
                    default:
                        fieldDigit = -1;
                        return false;
                }
            }
            catch (Exception ex)
            {
                fieldDigit = -1;
                msg = string.Format("【小数位数】转换失败：{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 转换字段必选项
        /// </summary>
        /// <param name="FieldOptionStr">约束条件列</param>
        /// <param name="nullable">是否可为空</param>
        /// <param name="msg">返回信息</param>
        /// <returns></returns>
        private static bool TransFieldOption(string FieldOptionStr, out bool nullable, out string msg)
        {
            // The comparison ignores case, so "o", "c" and "m" are accepted; O and C both mean
            // nullable, and they differ only in the message.
            try
            {
                if (string.IsNullOrEmpty(FieldOptionStr))
                {
                    nullable = true;
                    msg = "【约束条件】不属于[O、C、M]中的一员。";
                    return false;
                }
                switch (FieldOptionStr.ToUpper())
                {
                    case "O": nullable = true; msg = "【约束条件】为：可选/可填"; return true;
                    case "C": nullable = true; msg = "【约束条件】为：条件可选/条件可填"; return true;
                    case "M": nullable = false; msg = "【约束条件】为：必选/必填"; return true;
                    default: nullable = true; msg = "【约束条件】不属于[O、C、M]中的一员。"; return false;
                }
            }
            catch (Exception ex)
            {
                nullable = true;
                msg = string.Format("【约束条件】转换失败：{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 数值控制为区域内数值
        /// </summary>
        /// <param name="num"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        internal static int ControlNumArea(int num, int min, int max)
        {
            if (num > max)
            {
                return max;
            }
            if (num < min)
            {
                return min;
            }
            return num;
        }
    }
}
