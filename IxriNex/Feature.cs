/*
 * Walks ArcObjects features from one or more feature classes, and copies features, or their center
 * geometries, from source classes into a target class through a field mapping. The FeaturesLoop
 * overloads wrap search cursors as lazy iterators that release their COM cursor, filter and opened
 * classes when enumeration ends. CopyFeatures and CopyCenterFeatures open the target, switch
 * load-only mode on and can clear it through DeleteFeatures. Then, for each ';'-separated source,
 * they run an edit session around a private copy routine and collect per-source errors. The
 * private routines insert through one buffered cursor, matching Z awareness and copying mapped
 * field values while reporting progress to an optional TextBox.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IxriNex.Geometry;

namespace IxriNex
{
    /// <summary>
    /// Static helpers only; no state is kept between calls, and every COM object opened here is
    /// released by the method that opened it.
    /// </summary>
    public class Feature
    {

        /// <summary>
        /// 循环要素类
        /// </summary>
        /// <param name="dataPath">要素类地址，多个要素类以“;”连接</param>
        /// <param name="spatialFilter">空间查询器</param>
        /// <param name="recycling"></param>
        /// <returns></returns>
        public static IEnumerable<IFeature> FeaturesLoop(string dataPath, ISpatialFilter spatialFilter, bool recycling = true)
        {
            // Empty segments are dropped, so "a;;b;" opens only a and b. The classes are opened
            // one at a time, and each is released before the next path is opened.
            var paths = dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var path in paths)
            {
                IFeatureClass featureClass = null;
                // The finally runs after the last feature of this class has been yielded, or when
                // the caller disposes the enumerator early, for example by breaking out of
                // foreach.
                try
                {
                    featureClass = FeatureClass.GetFeatureClassByPath(path);
                    foreach (var feature in FeaturesLoop(featureClass, spatialFilter, recycling))
                    {
                        yield return feature;
                    }
                }
                finally
                {
                    if (featureClass != null && Marshal.IsComObject(featureClass))
                    {
                        Marshal.ReleaseComObject(featureClass);
                    }
                }
                featureClass = null;
            }
        }

        /// <summary>
        /// Same per-path open, yield and release sequence as the overload above, but filtered by
        /// attribute. The default empty whereClause selects every feature.
        /// </summary>
        public static IEnumerable<IFeature> FeaturesLoop(string dataPath, bool recycling = true,string whereClause="")
        {
            var paths = dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var path in paths)
            {
                IFeatureClass featureClass = null;
                try
                {
                    featureClass = FeatureClass.GetFeatureClassByPath(path);
                    foreach (var feature in FeaturesLoop(featureClass, recycling,whereClause))
                    {
                        yield return feature;
                    }
                }
                finally
                {
                    if (featureClass != null && Marshal.IsComObject(featureClass))
                    {
                        Marshal.ReleaseComObject(featureClass);
                    }
                }
                featureClass = null;
            }
        }

        /// <summary>
        /// 循环要素类
        /// </summary>
        /// <param name="featureClass">要素类</param>
        /// <param name="spatialFilter">空间查询器</param>
        /// <param name="recycling"></param>
        /// <returns></returns>
        public static IEnumerable<IFeature> FeaturesLoop(IFeatureClass featureClass, ISpatialFilter spatialFilter, bool recycling = true)
        {
            IFeatureCursor cursor = null;
            try
            {
                // With recycling true, ArcObjects reuses one feature object for successive
                // NextFeature calls. A yielded feature is therefore only valid until the next one
                // is requested; pass false to keep features after the loop moves on.
                cursor = featureClass.Search(spatialFilter, recycling);
                IFeature next;
                // NextFeature returns null after the last feature, which ends the iteration and
                // triggers the cursor release.
                while ((next = cursor.NextFeature()) != null)
                {
                    yield return next;
                }
            }
            finally
            {
                if (cursor != null && Marshal.IsComObject(cursor))
                {
                    Marshal.ReleaseComObject(cursor);
                }
            }
        }

        public static IEnumerable<IFeature> FeaturesLoop(IFeatureClass featureClass, bool recycling = true, string whereClause = "")
        {
            IQueryFilter filter = null;
            IFeatureCursor cursor = null;
            try
            {
                // The filter is built here rather than passed in so this method owns it and can
                // release it together with the cursor.
                filter = new QueryFilterClass()
                {
                    WhereClause=whereClause
                };
                cursor = featureClass.Search(filter, recycling);
                IFeature next;
                while ((next = cursor.NextFeature()) != null)
                {
                    yield return next;
                }
            }
            finally
            {
                if (cursor != null && Marshal.IsComObject(cursor))
                {
                    Marshal.ReleaseComObject(cursor);
                }
                if (filter != null && Marshal.IsComObject(filter))
                {
                    Marshal.ReleaseComObject(filter);
                }
            }
        }

        /// <summary>
        /// 更新要素的图形（无法直接更新时）
        /// </summary>
        /// <param name="feature">更新的要素</param>
        /// <param name="geometry">更新的几何</param>
        public static void UpDateFeatureShape(IFeature feature, IGeometry geometry)
        {
            // Only assigns the shape on the feature object; nothing is stored here, so persisting
            // the change is up to the caller.
            feature.Shape = geometry;
        }

        /// <summary>
        /// 将多个要素记录到另一个要素类中，带映射
        /// </summary>
        /// <param name="fromFcPath">源要素类地址，多个要素类以“;”连接</param>
        /// <param name="toFcPath">目标要素类路径</param>
        /// <param name="fieldMapping">映射</param>
        /// <param name="msg"></param>
        /// <param name="delete">是否先清空目标要素类中的要素</param>
        /// <param name="whereClause"></param>
        /// <param name="runText"></param>
        /// <returns></returns>
        public static bool CopyFeatures(string fromFcPath, string toFcPath, Field.SimpleFieldMappings fieldMapping, out string msg, bool delete = true, string whereClause = "", TextBox runText = null)
        {
            // Both existence checks run before anything is opened, so these early returns have
            // nothing to release.
            if (!FeatureClass.CheckIsExistFeatureClass(fromFcPath))
            {
                msg = "复制要素记录失败：有源要素类路径不存在";
                return false;
            }

            if (!FeatureClass.CheckIsExistFeatureClass(toFcPath))
            {
                msg = "复制要素记录失败：目标要素类路径不存在";
                return false;
            }

            // The workspace type comes back with the target class and is passed to both
            // LoadOnlyMode calls, the one switching it on and the one switching it off.
            IFeatureClass targetFC = FeatureClass.GetFeatureClassByPath(toFcPath, out WorkSpace.WorkSpaceType type);
            DeBug.LoadOnlyMode(targetFC, type, true);

            // The target is cleared only when delete is true; on failure the method returns before
            // any source is opened, switching load-only mode off and releasing the target.
            if (delete && !DeleteFeatures(targetFC, out msg, runText))
            {
                msg = "复制要素记录失败：" + msg;
                DeBug.LoadOnlyMode(targetFC, type, false);
                if (targetFC != null && Marshal.IsComObject(targetFC)) Marshal.ReleaseComObject(targetFC);
                return false;
            }

            var paths = fromFcPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var outMsg = new List<string>();
            // Each source gets its own edit session on the target's workspace. A failure is
            // recorded under the source's file name and the loop carries on. With sources "a;b"
            // where only b fails, msg ends as "b：…" and the result is false.
            foreach (var path in paths)
            {
                var name = System.IO.Path.GetFileNameWithoutExtension(path);
                IFeatureClass sourceFC = FeatureClass.GetFeatureClassByPath(path);
                WorkSpace.StartEdit(toFcPath);
                bool copied = CopyFeatures(targetFC, sourceFC, fieldMapping, out msg, whereClause, runText);
                if (!copied)
                {
                    outMsg.Add(name + "：" + msg);
                }
                // EndEdit is told whether the copy succeeded. Any message it reports is recorded
                // under the same source name, so one source can add two entries.
                if (!WorkSpace.EndEdit(toFcPath, out string editMsg, copied))
                {
                    outMsg.Add(name + "：" + editMsg);
                }
                // The source is released on every pass; the target stays open until load-only mode
                // is switched off after the loop.
                if (sourceFC != null && Marshal.IsComObject(sourceFC)) Marshal.ReleaseComObject(sourceFC);
            }
            DeBug.LoadOnlyMode(targetFC, type, false);
            if (targetFC != null && Marshal.IsComObject(targetFC)) Marshal.ReleaseComObject(targetFC);
            msg = string.Join("\r\n", outMsg);
            // An empty outMsg means every source copied and every edit session ended cleanly,
            // giving an empty msg and true.
            return outMsg.Count == 0;
        }

        /// <summary>
        /// 将多个要素的形心记录到另一个要素类中，带映射
        /// </summary>
        /// <param name="fromFcPath">源要素类地址，多个要素类以“;”连接</param>
        /// <param name="toFcPath">目标要素类路径</param>
        /// <param name="fieldMapping">映射</param>
        /// <param name="msg"></param>
        /// <param name="delete">是否先清空目标要素类中的要素</param>
        /// <param name="whereClause"></param>
        /// <param name="runText"></param>
        /// <returns></returns>
        public static bool CopyCenterFeatures(string fromFcPath, string toFcPath, Field.SimpleFieldMappings fieldMapping, out string msg, bool delete = true, string whereClause = "", TextBox runText = null)
        {
            // Follows the same sequence as CopyFeatures: checks, load-only mode, optional
            // clearing, one edit session per source and collected errors. Only the per-source
            // routine differs, writing a center geometry instead of the source shape.
            if (!FeatureClass.CheckIsExistFeatureClass(fromFcPath))
            {
                msg = "复制要素记录失败：有源要素类路径不存在";
                return false;
            }

            if (!FeatureClass.CheckIsExistFeatureClass(toFcPath))
            {
                msg = "复制要素记录失败：目标要素类路径不存在";
                return false;
            }

            IFeatureClass targetFC = FeatureClass.GetFeatureClassByPath(toFcPath, out WorkSpace.WorkSpaceType type);
            DeBug.LoadOnlyMode(targetFC, type, true);

            if (delete && !DeleteFeatures(targetFC, out msg, runText))
            {
                msg = "复制要素记录失败：" + msg;
                DeBug.LoadOnlyMode(targetFC, type, false);
                if (targetFC != null && Marshal.IsComObject(targetFC)) Marshal.ReleaseComObject(targetFC);
                return false;
            }

            var paths = fromFcPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var outMsg = new List<string>();
            foreach (var path in paths)
            {
                var name = System.IO.Path.GetFileNameWithoutExtension(path);
                IFeatureClass sourceFC = FeatureClass.GetFeatureClassByPath(path);
                WorkSpace.StartEdit(toFcPath);
                // On success the private routine's msg is discarded; only failures reach outMsg.
                bool copied = CopyCenterFeatures(targetFC, sourceFC, fieldMapping, out msg, whereClause, runText);
                if (!copied)
                {
                    outMsg.Add(name + "：" + msg);
                }
                if (!WorkSpace.EndEdit(toFcPath, out string editMsg, copied))
                {
                    outMsg.Add(name + "：" + editMsg);
                }
                if (sourceFC != null && Marshal.IsComObject(sourceFC)) Marshal.ReleaseComObject(sourceFC);
            }
            DeBug.LoadOnlyMode(targetFC, type, false);
            if (targetFC != null && Marshal.IsComObject(targetFC)) Marshal.ReleaseComObject(targetFC);
            msg = string.Join("\r\n", outMsg);
            return outMsg.Count == 0;
        }


        /// <summary>
        /// 清空要素类
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="msg"></param>
        /// <param name="runText"></param>
        /// <returns></returns>
        public static bool DeleteFeatures(IFeatureClass featureClass, out string msg, TextBox runText = null)
        {
            try
            {
                // A null class is the only input that fails before any deletion; an empty class
                // counts as success.
                if (featureClass == null)
                {
                    msg = "清空要素类记录失败：要素类不存在";
                    return false;
                }
                if (featureClass.FeatureCount(null) == 0)
                {
                    msg = "要素类无原数据";
                    return true;
                }

                int featureCountTotal = featureClass.FeatureCount(null);
                // Progress counts down from the total. With 3 features it prints 2/3, 1/3 and then
                // 0/3.
                int featureDoing = featureCountTotal;
                // recycling false gives a separate feature object for each row deleted. The empty
                // where clause selects every feature.
                foreach (IFeature feature in FeaturesLoop(featureClass, false))
                {
                    feature.Delete();
                    featureDoing = featureDoing - 1;
                    Control.PrintRunText(runText, string.Format("删除要素：{0}/{1}", featureDoing, featureCountTotal));

                }
                msg = "清空完成";
                return true;
            }
            catch (Exception exception)
            {
                msg = $"清空要素类记录失败：{exception.Message}\r\n{exception.StackTrace}";
                return false;
            }
        }

        /// <summary>
        /// 将一个要素类导入另一个要素类中，带映射
        /// </summary>
        /// <param name="targetFC"></param>
        /// <param name="sourceFC"></param>
        /// <param name="fieldMapping"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static bool CopyFeatures(IFeatureClass targetFC, IFeatureClass sourceFC, Field.SimpleFieldMappings fieldMapping, out string msg, string whereClause = "", TextBox runText = null)
        {
            IFeatureCursor cur = null;
            try
            {
                // Z awareness is read once per class so SameZ can bring each source geometry in
                // line with the target.
                bool sourceHasZ = FeatureClass.HasZValue(sourceFC);
                bool targetHasZ = FeatureClass.HasZValue(targetFC);
                // The mapping is resolved against this source and target pair before FieldIndexes
                // is read. It is refreshed for each source class that the public method loops
                // over.
                fieldMapping.GetFieldIndex(sourceFC, targetFC);
                // Buffered insert cursor; every new feature for this source goes through this one
                // cursor, released in the finally block on every exit.
                cur = targetFC.Insert(true);    //使用游标

                int featureDoing = 0;
                // The total uses the same where clause as the loop, so progress ends at n/n.
                int featureCountTotal = sourceFC.FeatureCount(new QueryFilterClass() { WhereClause = whereClause });
                foreach (IFeature sourceFeature in FeaturesLoop(sourceFC, true, whereClause))
                {
                    featureDoing++;
                    Control.PrintRunText(runText, string.Format("复制要素：{0}/{1}", featureDoing, featureCountTotal));
                    // A fresh buffer is created for every feature, so no field values carry over
                    // from the previous insert.
                    IFeatureBuffer targetFeatureBuffer = targetFC.CreateFeatureBuffer();

                    IGeometry geometry = sourceFeature.Shape;
                    DeBug.SameZ(ref geometry, sourceHasZ, targetHasZ);

                    targetFeatureBuffer.Shape = geometry;

                    // Only mappings whose Check() passes are copied; other target fields are left
                    // as the buffer was created.
                    foreach (Field.SimpleFieldMapping.FieldIndex item in fieldMapping.FieldIndexes)
                    {
                        if (item.Check())
                        {
                            try
                            {
                                object value = sourceFeature.Value[item.FromFieldIndex];
                                targetFeatureBuffer.Value[item.ToFieldIndex] = value;

                                if ((targetFeatureBuffer.Value[item.ToFieldIndex]).ToString() != value.ToString())
                                {
                                    (targetFeatureBuffer.Value[item.ToFieldIndex]).ToString();

                                }
                            }
                            catch (Exception ex)
                            {
                                // One failed value stops the whole source at once, naming the
                                // class and the OID. The finally still releases the insert cursor.
                                msg = "字段值导入失败：\r\n" +
                                    $"在源要素类[{FeatureClass.GetFeatureClassName(sourceFC)}]\r\n" +
                                    $"在记录ID[{sourceFeature.OID}]\r\n" +
                                    $"{ex.Message}";
                                return false;
                            }
                        }
                    }

                    // Inserting through the buffered cursor reuses the one cursor opened above for
                    // every feature of this source.
                    cur.InsertFeature(targetFeatureBuffer);
                }
                msg = "导入记录完成！";
                return true;

            }
            catch (Exception exception)
            {
                // Errors outside the per-field copy, such as opening the cursor, counting or
                // reading a shape, end up here with their stack trace.
                msg = $"导入出错，错误信息：{exception.Message}\r\n{exception.StackTrace}";
                return false;
            }
            finally
            {
                // Runs on every exit, including the early return from a field error, so the insert
                // cursor is never left open.
                if (cur != null && System.Runtime.InteropServices.Marshal.IsComObject(cur)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cur);
            }

        }

        /// <summary>
        /// 将一个要素类的形心导入另一个要素类中，带映射
        /// </summary>
        /// <param name="targetFC"></param>
        /// <param name="sourceFC"></param>
        /// <param name="fieldMapping"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static bool CopyCenterFeatures(IFeatureClass targetFC, IFeatureClass sourceFC, Field.SimpleFieldMappings fieldMapping, out string msg, string whereClause = "", TextBox runText = null)
        {
            IFeatureCursor cur = null;
            try
            {
                bool sourceHasZ = FeatureClass.HasZValue(sourceFC);
                bool targetHasZ = FeatureClass.HasZValue(targetFC);
                fieldMapping.GetFieldIndex(sourceFC, targetFC);
                cur = targetFC.Insert(true);    //使用游标

                int featureDoing = 0;
                int featureCountTotal = sourceFC.FeatureCount(new QueryFilterClass() { WhereClause = whereClause });
                foreach (IFeature sourceFeature in FeaturesLoop(sourceFC, true, whereClause))
                {
                    featureDoing++;
                    Control.PrintRunText(runText, $"复制要素：{featureDoing}/{featureCountTotal}");
                    IFeatureBuffer targetFeatureBuffer = targetFC.CreateFeatureBuffer();

                    // The stored geometry is whatever Geometry.Polygon.GetCenter returns for the
                    // source shape, then Z-adjusted the same way as in CopyFeatures.
                    IGeometry geometry = Geometry.Polygon.GetCenter(sourceFeature.Shape);
                    DeBug.SameZ(ref geometry, sourceHasZ, targetHasZ);

                    targetFeatureBuffer.Shape = geometry;

                    // Field values are copied exactly as in CopyFeatures; a failed assignment
                    // aborts this source with its class name and OID.
                    foreach (Field.SimpleFieldMapping.FieldIndex item in fieldMapping.FieldIndexes)
                    {
                        if (item.Check())
                        {
                            try
                            {
                                object value = sourceFeature.Value[item.FromFieldIndex];
                                targetFeatureBuffer.Value[item.ToFieldIndex] = value;
                            }
                            catch (Exception ex)
                            {
                                msg = "字段值导入失败：\r\n" +
                                    $"在源要素类[{FeatureClass.GetFeatureClassName(sourceFC)}]\r\n" +
                                    $"在记录ID[{sourceFeature.OID}]\r\n" +
                                    $"{ex.Message}";
                                return false;
                            }
                        }
                    }

                    // Each center geometry with its mapped values is inserted through the one
                    // buffered cursor, released in the finally below.
                    cur.InsertFeature(targetFeatureBuffer);
                }
                msg = "导入记录完成！";
                return true;

            }
            catch (Exception exception)
            {
                msg = $"导入出错，错误信息：{exception.Message}\r\n{exception.StackTrace}";
                return false;
            }
            finally
            {
                if (cur != null && System.Runtime.InteropServices.Marshal.IsComObject(cur)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cur);
            }

        }


    }
}
