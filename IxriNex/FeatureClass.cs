/*
 * Resolves feature classes from path strings that name a workspace, an optional feature dataset
 * and a class, and answers existence, count and geometry-type queries over ';'-separated lists of
 * such paths. It also creates empty feature classes, either from a geometry type and spatial
 * reference or from a template class's fields. Path splitting is left to
 * WorkSpace.GetWorkPathByDataPath, and lookup scans the datasets from DataSet.DatasetsLoop by
 * name. Creation opens or creates the workspace, deletes whatever exists at the target path, then
 * creates the class in a named dataset (opened or created) or at the workspace root. Annotation
 * requests go through CreateStandardAnnotationClass. COM objects used only inside a method are
 * released there, and a returned IFeatureClass belongs to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using System.IO;


namespace IxriNex
{
    /// <summary>
    /// 要素类的相关操作
    /// </summary>
    public class FeatureClass
    {
        #region 获取要素类

        /// <summary>
        /// 获取元素类
        /// </summary>
        /// <param name="featurepath">要素类路径如：D:\xx\xx.mdb\xxx 或 D:\xx\xxx.gdb\xxx</param>
        /// <param name="type">返回工作空间类型</param>
        /// <returns></returns>
        public static IFeatureClass GetFeatureClassByPath(string featurepath, out WorkSpace.WorkSpaceType type)
        {
            IFeatureClass pFClass = null;
            try
            {
                string workspacepath;
                #region 1.获取工作空间
                // The out parameter type is assigned here, before the existence check, so a
                // missing workspace still returns null with the parsed workspace type. The dataset
                // name is discarded because lookup goes by class name alone.
                workspacepath = WorkSpace.GetWorkPathByDataPath(featurepath, out _, out string featureclassname, out type);

                // A workspace that does not exist ends the lookup before any dataset enumeration
                // or COM object is created.
                if (!WorkSpace.CheckIsExistWorkSpace(workspacepath))
                {
                    return null;
                }
                #endregion

                #region 2.查找要素类
                // Only datasets of type esriDTFeatureClass are compared. Tables and other dataset
                // types are skipped but still released at the end of the iteration.
                foreach (IDataset pDataset in DataSet.DatasetsLoop(workspacepath))
                {
                    if (pDataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        // The comparison is ordinal and case-sensitive against the class name with
                        // any extension removed. For example, "roads.shp" is compared as "roads",
                        // and a name such as "a.b" is compared as "a".
                        if (pDataset.Name == System.IO.Path.GetFileNameWithoutExtension(featureclassname))
                        {
                            // The matched dataset is returned without release, so the caller owns
                            // it. Every non-matching dataset is released below before the next
                            // iteration.
                            pFClass = pDataset as IFeatureClass;
                            break;
                        }
                    }
                    // Releasing each dataset that is passed over keeps one runtime callable
                    // wrapper from piling up per enumerated dataset.
                    if (pDataset != null && Marshal.IsComObject(pDataset)) Marshal.ReleaseComObject(pDataset);
                }
                #endregion

                return pFClass;
            }
            catch
            {
                // Any exception during lookup resets type to UnKnow, so a caller can tell an
                // exception apart from a plain not-found result, which keeps the parsed type.
                type = WorkSpace.WorkSpaceType.UnKnow;
                return null;
            }
        }

        /// <summary>
        /// 获取要素类
        /// </summary>
        /// <param name="featurepath">要素类路径如：D:\xx\xx.mdb\xxx 或 D:\xx\xxx.gdb\xxx</param>
        /// <returns></returns>
        public static IFeatureClass GetFeatureClassByPath(string featurepath)
        {
            IFeatureClass pFClass = null;
            try
            {
                string workspacepath;
                #region 1.获取工作空间
                // This overload does the same lookup as the one above but discards both the
                // dataset name and the workspace type.
                workspacepath = WorkSpace.GetWorkPathByDataPath(featurepath, out _, out string featureclassname, out WorkSpace.WorkSpaceType _);

                if (!WorkSpace.CheckIsExistWorkSpace(workspacepath))
                {
                    return null;
                }
                #endregion

                #region 2.查找要素类
                foreach (IDataset pDataset in DataSet.DatasetsLoop(workspacepath))
                {
                    if (pDataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        // The name is matched the same way as in the other overload, with the
                        // extension stripped and case significant.
                        if (pDataset.Name == System.IO.Path.GetFileNameWithoutExtension(featureclassname))
                        {
                            pFClass = pDataset as IFeatureClass;
                            break;
                        }
                    }
                    // Non-matching datasets are released here; the matching one is handed to the
                    // caller unreleased.
                    if (pDataset != null && Marshal.IsComObject(pDataset)) Marshal.ReleaseComObject(pDataset);
                }
                #endregion

                return pFClass;
            }
            catch
            {
                // Every exception is turned into null, which callers in this class treat the same
                // as a missing class.
                return null;
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        ///  检验 要素类是否存在
        /// </summary>
        /// <param name="dataPath">要素类路径 ,支持多个要素类,'；'隔开 如：D:\xx\xxx.gdb\xxx1；D:\xx\xxx.gdb\xxx2</param>
        /// <returns></returns>
        public static bool CheckIsExistFeatureClass(string dataPath)
        {
            // A null or empty argument reports false. A string made only of separators, such as
            // ";;", splits to zero entries, skips the loop and reports true.
            if (string.IsNullOrEmpty(dataPath))
            {
                return false;
            }
            // The split is on the ASCII ';' only, so a full-width '；' stays inside a path and is
            // not a separator.
            List<string> dataPathlist = dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var path in dataPathlist)
            {
                // Each path is opened just to prove it exists and is released at once. The first
                // path that fails makes the whole result false.
                IFeatureClass pfeatureClass = GetFeatureClassByPath(path);
                if (pfeatureClass != null)
                {
                    if (pfeatureClass != null && Marshal.IsComObject(pfeatureClass)) Marshal.ReleaseComObject(pfeatureClass);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 要素类的要素数量
        /// </summary>
        /// <param name="dataPath">要素类路径 ,支持多个要素类,'；'隔开 如：D:\xx\xxx.gdb\xxx1；D:\xx\xxx.gdb\xxx2</param>
        /// <param name="spatialFilter">空间过滤条件，用于过滤要素</param>
        /// <returns>-1 操作失败</returns>
        public static int RecordCount(string dataPath, ISpatialFilter spatialFilter)
        {
            // -1 marks failure. A real count is never negative, so callers can test for it
            // directly.
            if (string.IsNullOrEmpty(dataPath))
            {
                return -1;
            }
            try
            {
                // For example, "a;b" where a holds 3 matching features and b holds 5 returns 8. If
                // b cannot be opened, the result is -1 and the 3 already counted are discarded.
                List<string> dataPathlist = dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                int count = 0;
                foreach (var path in dataPathlist)
                {
                    IFeatureClass pfeatureClass = GetFeatureClassByPath(path);
                    if (pfeatureClass != null)
                    {
                        // The same spatialFilter object is applied to every class in the list, so
                        // its geometry and where clause must make sense for all of them.
                        count += pfeatureClass.FeatureCount(spatialFilter);
                        if (pfeatureClass != null && Marshal.IsComObject(pfeatureClass)) Marshal.ReleaseComObject(pfeatureClass);
                    }
                    else
                    {
                        return -1;
                    }
                }
                return count;
            }
            catch
            {
                // Exceptions from FeatureCount, such as a filter that does not fit a class's
                // fields, also end in -1.
                return -1;
            }
        }
        /// <summary>
        /// 获取要素类名称
        /// </summary>
        /// <param name="featureClass"></param>
        /// <returns></returns>
        public static string GetFeatureClassName(IFeatureClass featureClass)
        {
            if (featureClass != null)
            {
                // This relies on the object also implementing IDataset. If it does not, the as
                // cast gives null and reading Name throws NullReferenceException.
                return (featureClass as IDataset).Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取要素类的几何类型
        /// </summary>
        /// <param name="dataPath">要素类路径 ,支持多个要素类,'；'隔开 如：D:\xx\xxx.gdb\xxx1；D:\xx\xxx.gdb\xxx2</param>
        /// <returns></returns>
        public static List<esriGeometryType> GetFeatureClassGeoType(string dataPath)
        {
            // Paths that cannot be opened are skipped without notice, so the list can be shorter
            // than the path list. For example, "a;missing;b" yields two entries, and an index in
            // the result need not match an index in the input.
            List<esriGeometryType> result = new List<esriGeometryType>();
            if (string.IsNullOrEmpty(dataPath))
            {
                return result;
            }

            List<string> dataPathlist = dataPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var path in dataPathlist)
            {
                IFeatureClass pfeatureClass = GetFeatureClassByPath(path);
                if (pfeatureClass != null)
                {
                    // The shape type is read before the release, because the wrapper cannot be
                    // used once it has been released.
                    esriGeometryType esriGeometryType = pfeatureClass.ShapeType;
                    if (pfeatureClass != null && Marshal.IsComObject(pfeatureClass)) Marshal.ReleaseComObject(pfeatureClass);
                    result.Add(esriGeometryType);
                }
            }
            return result;
        }

        #endregion

        #region  创建要素类
        /// <summary>
        /// Builds a class whose only defined field is a shape field named "Shape". referenceScale
        /// and referenceScaleUnits matter only when featureType is esriFTAnnotation.
        /// </summary>
        public static IFeatureClass CreatEmptyFeatureClass(string featureClassPath, ISpatialReference spatialReference,
             esriGeometryType esriGeometryType, out string msg,
             esriFeatureType featureType = esriFeatureType.esriFTSimple,
             double referenceScale = 0,esriUnits referenceScaleUnits = esriUnits.esriUnknownUnits)
        {
            // This is declared outside the try so the catch block can release a workspace that was
            // opened before the failure.
            IFeatureWorkspace pFeatureWorkspace = null;
            try
            {
                string dataSetName;
                string featureclassname;
                #region 创建工作空间
                WorkSpace.WorkSpaceType wType;
                // An empty dataSetName means the class goes directly under the workspace;
                // otherwise it goes inside that feature dataset.
                string workspacepath = WorkSpace.GetWorkPathByDataPath(featureClassPath, out dataSetName, out featureclassname, out wType);

                //创建工作空间
                if (!WorkSpace.CreateWorkspace(workspacepath, out msg, out pFeatureWorkspace))
                {
                    // msg has already been filled by CreateWorkspace, and no workspace object
                    // needs releasing here.
                    return null;
                }
                #endregion

                #region 创建要素类
                //清空 要素类或要素数据集
                if (!DataSet.DeleteGeoData(featureClassPath, out msg))
                {
                    // Deletion of existing data at the target path must succeed before creation.
                    // On failure the message comes from DeleteGeoData and the workspace is
                    // released.
                    if (pFeatureWorkspace != null && Marshal.IsComObject(pFeatureWorkspace)) Marshal.ReleaseComObject(pFeatureWorkspace);
                    return null;
                }
                //创建图层
                //创建几何体定义  来自arcobject chm解释：在几何体字段中储存的几何体定义，包括几何体类型，Z值或M值是应用程序或SDE。 比如高程、过称、以及几何体的空间范围
                IFields fields = new FieldsClass();
                // The cast to IFieldsEdit is what allows fields to be added to the new collection.
                IFieldsEdit fieldsEdit = (IFieldsEdit)fields;
                // The name "Shape" here must match the shape field name passed to
                // CreateFeatureClass below.
                IField field = Field.CreatShapeField(esriGeometryType, spatialReference, "Shape");
                fieldsEdit.AddField(field);
                IFeatureClass featureClass = null;

                //如果有数据集，则在数据集里创建图层，否则在工作空间下新建图层
                if (!string.IsNullOrEmpty(dataSetName))
                {
                    IFeatureDataset featureDataset = null;
                    // Opening a missing dataset throws, which leaves featureDataset null. The new
                    // dataset takes the class's spatial reference, while an existing dataset keeps
                    // its own.
                    try { featureDataset = pFeatureWorkspace.OpenFeatureDataset(dataSetName); } catch (COMException) { }
                    if (featureDataset == null)
                    {
                        featureDataset = pFeatureWorkspace.CreateFeatureDataset(dataSetName, spatialReference);
                    }
                    //创建要素类
                    if (featureType == esriFeatureType.esriFTAnnotation)
                    {
                        // Annotation classes ignore the fields built above;
                        // CreateStandardAnnotationClass takes its fields from an annotation class
                        // description instead.
                        featureClass = CreateStandardAnnotationClass(pFeatureWorkspace, featureclassname, spatialReference, referenceScale, referenceScaleUnits, "", featureDataset);

                    }
                    else
                    {
                        featureClass = featureDataset.CreateFeatureClass(featureclassname, fields, null, null, featureType, "Shape", "");
                    }
                    // Only the dataset is released here; the new feature class still refers to it
                    // and is returned to the caller.
                    if (featureDataset != null && Marshal.IsComObject(featureDataset)) Marshal.ReleaseComObject(featureDataset);
                }
                else
                {
                    if (featureType == esriFeatureType.esriFTAnnotation)
                    {
                        featureClass = CreateStandardAnnotationClass(pFeatureWorkspace, featureclassname, spatialReference, referenceScale, referenceScaleUnits, "", null);
                    }
                    else
                    {
                        // At the workspace root, the class is created directly on the workspace
                        // with the same fields and shape field name.
                        featureClass = pFeatureWorkspace.CreateFeatureClass(featureclassname, fields, null, null, featureType, "Shape", "");
                    }
                }
                // The workspace is released even when featureClass is null.
                if (pFeatureWorkspace != null && Marshal.IsComObject(pFeatureWorkspace)) Marshal.ReleaseComObject(pFeatureWorkspace);
                #endregion
                // This final assignment replaces any message left by CreateWorkspace or
                // DeleteGeoData.
                if (featureClass != null)
                {
                    msg = "创建要素类成功";
                }
                else
                {
                    msg = "创建要素类失败：生成的要素类为空";
                }
                return featureClass;
            }
            catch (Exception ex)
            {
                // The message carries the exception text and its stack trace on a new line, for
                // display or logging by the caller.
                msg = "创建要素类失败：" + ex.Message + "\r\n" + ex.StackTrace;
                if (pFeatureWorkspace != null && Marshal.IsComObject(pFeatureWorkspace)) Marshal.ReleaseComObject(pFeatureWorkspace);
                return null;
            }
        }

        /// <summary>
        /// Only the first non-empty entry of fromFcPaths is used as the template. If the string
        /// holds only separators, path is null, the existence check fails and the not-found message
        /// is returned.
        /// </summary>
        public static IFeatureClass CreatEmptyFeatureClass(string fromFcPaths, string toFcPath, out string msg, esriFeatureType featureType = esriFeatureType.esriFTSimple)
        {
            try
            {
                string path = fromFcPaths.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().FirstOrDefault();

                // An existence check with a single path opens the template once and releases it
                // right away.
                if (!CheckIsExistFeatureClass(path))
                {
                    msg = "创建要素类失败：未找到模板要素类";
                    return null;
                }
                // The template is opened a second time to obtain the object that is actually used.
                IFeatureClass sourceFc = FeatureClass.GetFeatureClassByPath(path);
                // The template's shape field name is passed on, so the new class keeps whatever
                // name the template uses instead of "Shape".
                IFeatureClass fc = CreatEmptyFeatureClass(toFcPath, sourceFc, sourceFc.ShapeFieldName, out msg, featureType);
                // The template is released only after creation, because its fields and spatial
                // reference are read while the class is being built.
                if (sourceFc != null && Marshal.IsComObject(sourceFc)) Marshal.ReleaseComObject(sourceFc);
                return fc;
            }
            catch (Exception ex)
            {
                msg = "创建要素类失败：" + ex.Message + "\r\n" + ex.StackTrace;
                return null;
            }
        }

        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="featureClassPath">要素类路径</param>
        /// <param name="sourceFc">源数据</param>
        /// <param name="shapeFieldName">几何字段名称</param>
        /// <param name="featureType"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static IFeatureClass CreatEmptyFeatureClass(string featureClassPath, IFeatureClass sourceFc, string shapeFieldName, out string msg, esriFeatureType featureType = esriFeatureType.esriFTSimple)
        {
            IFeatureWorkspace pFeatureWorkspace = null;
            try
            {
                #region  字段
                // The template's field collection is passed as it is to CreateFeatureClass, so the
                // new class gets the same field definitions, shape field included.
                IFields fields = sourceFc.Fields;
                #endregion 

                #region 空间参照
                // The template's spatial reference is also used for a newly created feature
                // dataset. An existing dataset keeps its own.
                ISpatialReference spatialReference = SpatialReference.GetSpatialReference(sourceFc);
                #endregion

                string dataSetName;
                string featureclassname;
                #region 创建工作空间
                WorkSpace.WorkSpaceType wType;
                // The target path is parsed the same way as in the public overload, giving
                // workspace path, dataset name and class name.
                string workspacepath = WorkSpace.GetWorkPathByDataPath(featureClassPath, out dataSetName, out featureclassname, out wType);

                //创建工作空间
                if (!WorkSpace.CreateWorkspace(workspacepath, out msg, out pFeatureWorkspace))
                {
                    return null;
                }
                #endregion

                #region 创建要素类
                //清空 要素类或要素数据集
                if (!DataSet.DeleteGeoData(featureClassPath, out msg))
                {
                    // When DeleteGeoData fails, the workspace is released and msg holds the
                    // deletion error.
                    if (pFeatureWorkspace != null && Marshal.IsComObject(pFeatureWorkspace)) Marshal.ReleaseComObject(pFeatureWorkspace);
                    return null;
                }
                IFeatureClass featureClass = null;

                //如果有数据集，则在数据集里创建图层，否则在工作空间下新建图层
                if (!string.IsNullOrEmpty(dataSetName))
                {
                    IFeatureDataset featureDataset = null;
                    // The dataset is opened if it exists and created with the template's spatial
                    // reference if opening throws.
                    try { featureDataset = pFeatureWorkspace.OpenFeatureDataset(dataSetName); } catch (COMException) { }
                    if (featureDataset == null)
                    {
                        featureDataset = pFeatureWorkspace.CreateFeatureDataset(dataSetName, spatialReference);
                    }
                    //创建要素类
                    if (featureType == esriFeatureType.esriFTAnnotation)
                    {
                        // For annotation output, the reference scale and units are copied from the
                        // template, which must itself be an annotation class (see
                        // GetAnnotationReferenceScaleAndUnits).
                        GetAnnotationReferenceScaleAndUnits(sourceFc, out double referenceScale, out esriUnits referenceScaleUnits);
                        // If the template is not an annotation class,
                        // GetAnnotationReferenceScaleAndUnits throws InvalidCastException. The
                        // catch below turns that into a failure message and a null result.
                        featureClass = CreateStandardAnnotationClass(pFeatureWorkspace, featureclassname, spatialReference, referenceScale, referenceScaleUnits, "", featureDataset);
                    }
                    else
                    {
                        // Non-annotation output reuses the template's fields and shape field name
                        // inside the dataset.
                        featureClass = featureDataset.CreateFeatureClass(featureclassname, fields, null, null, featureType, shapeFieldName, "");
                    }
                    if (featureDataset != null && Marshal.IsComObject(featureDataset)) Marshal.ReleaseComObject(featureDataset);
                }
                else
                {
                    if (featureType == esriFeatureType.esriFTAnnotation)
                    {
                        // The root-level annotation branch copies the template's scale and units
                        // the same way.
                        GetAnnotationReferenceScaleAndUnits(sourceFc, out double referenceScale, out esriUnits referenceScaleUnits);
                        featureClass = CreateStandardAnnotationClass(pFeatureWorkspace, featureclassname, spatialReference, referenceScale, referenceScaleUnits, "", null);
                    }
                    else
                    {
                        // At the workspace root, the class is created directly from the template's
                        // fields.
                        featureClass = pFeatureWorkspace.CreateFeatureClass(featureclassname, fields, null, null, featureType, shapeFieldName, "");
                    }
                }

                // The workspace is released whether or not a class was produced; the returned
                // class does not depend on the caller holding it.
                if (pFeatureWorkspace != null && Marshal.IsComObject(pFeatureWorkspace)) Marshal.ReleaseComObject(pFeatureWorkspace);
                #endregion

                if (featureClass != null)
                {
                    msg = "创建要素类成功";
                }
                else
                {
                    msg = "创建要素类失败：生成的要素类为空";
                }
                return featureClass;
            }
            catch (Exception ex)
            {
                // The catch also covers a null template, since reading sourceFc.Fields throws
                // NullReferenceException.
                msg = "创建要素类失败：" + ex.Message + "\r\n" + ex.StackTrace;
                if (pFeatureWorkspace != null && Marshal.IsComObject(pFeatureWorkspace)) Marshal.ReleaseComObject(pFeatureWorkspace);
                return null;
            }
        }

        internal static bool HasZValue(IFeatureClass featureClass)
        {
            // FindField returns -1 when no field has that name, and indexing Field with -1 then
            // throws.
            int shapeFieldIndex = featureClass.FindField(featureClass.ShapeFieldName);
            IField shapeField = featureClass.Fields.Field[shapeFieldIndex];
            // HasZ comes from the shape field's geometry definition, so it describes the class
            // schema, not individual features.
            return shapeField.GeometryDef.HasZ;
        }
        /// <summary>
        /// 创建标准注释的要素类
        /// </summary>
        /// <param name="featureWorkspace">要素工作空间</param>
        /// <param name="className">要素类名称</param>
        /// <param name="spatialReference">空间参考</param>
        /// <param name="referenceScale">注释参照比例</param>
        /// <param name="referenceScaleUnits">参考比例尺单位</param>
        /// <param name="configKeyword">注释配置关键字</param>
        /// <param name="featureDataset">如果非空，则在其中创建注释，可选</param>
        /// <returns>新创建要素类</returns>
        private static IFeatureClass CreateStandardAnnotationClass(IFeatureWorkspace featureWorkspace, string className, ISpatialReference spatialReference, double referenceScale, esriUnits referenceScaleUnits, string configKeyword = "", IFeatureDataset featureDataset = null)
        {
            /*1.创建标注分层属性*/
            ILabelEngineLayerProperties pLabelEngineLayerProperties = new LabelEngineLayerPropertiesClass();

            /*2.创建注释层属性*/
            IAnnotateLayerProperties pAnnotateLayerProperties = pLabelEngineLayerProperties as IAnnotateLayerProperties;
            // "Annotation" is the name of the single annotation class set up in the properties
            // collection below.
            pAnnotateLayerProperties.Class = "Annotation";

            /*3.符号集 匹配标记引擎图层属性*/
            ISymbol pSymbol = pLabelEngineLayerProperties.Symbol as ISymbol;
            //新建一个符号集
            ISymbolCollection pSymbolCollection = new SymbolCollectionClass();
            // ISymbolCollection2 is needed for the AddSymbol overload that returns an identifier.
            ISymbolCollection2 pSymbolCollection2 = pSymbolCollection as ISymbolCollection2;
            //添加一个符号为注释，名称为Annotation
            ISymbolIdentifier2 pSymbolIdentifier = null;
            // The label engine's default text symbol is registered under the name "Annotation",
            // and its new identifier is returned through pSymbolIdentifier.
            pSymbolCollection2.AddSymbol(pSymbol, "Annotation", out pSymbolIdentifier);

            // The SymbolID ties the annotation class properties to the symbol just stored, so text
            // created for this class references that collection entry.
            pLabelEngineLayerProperties.SymbolID = pSymbolIdentifier.ID;


            /*4.其他属性*/
            //添加标注层空间  IAnnotateLayerPropertiesCollection 注释层空间集合类
            IAnnotateLayerPropertiesCollection annoLayerPropsCollection = new AnnotateLayerPropertiesCollectionClass();
            // The collection holds exactly one annotation class, which becomes the new feature
            // class's only annotation class.
            annoLayerPropsCollection.Add(pAnnotateLayerProperties);

            //创建图形缩放属性
            IGraphicsLayerScale graphicsLayerScale = new GraphicsLayerScaleClass();

            //参照比例尺，及缩放转换文本要素大小
            graphicsLayerScale.ReferenceScale = referenceScale;
            // With the public overload's defaults, the scale is 0 and the units are
            // esriUnknownUnits unless the caller supplies values.
            graphicsLayerScale.Units = referenceScaleUnits;
            //高频模型属性默认值
            IOverposterProperties overposterProperties = new BasicOverposterPropertiesClass();

            // The description supplies the required fields of an annotation feature class,
            // including its shape field name.
            AnnotationFeatureClassDescription featureClassDescription = new AnnotationFeatureClassDescriptionClass();
            IFeatureClassDescription pclsdes = featureClassDescription as IFeatureClassDescription;
            //获取注释类对象的类类的对象描述。 
            IFields pfids = (featureClassDescription as IObjectClassDescription).RequiredFields;
            //返回 IField 类接口中给定名称的字段的索引值
            int shapeFieldIndex = pfids.FindField(pclsdes.ShapeFieldName);
            // The geometry definition is taken from the description's own shape field, not from a
            // field built by the caller.
            IField pfild = pfids.Field[shapeFieldIndex];
            //标记图层的几何体定义
            IGeometryDef pgdef = pfild.GeometryDef;
            IGeometryDefEdit pgdefedit = (IGeometryDefEdit)pgdef;
            // SpatialReference_2 is the settable form of the property. The edit changes the same
            // definition object that is then passed to the factory.
            pgdefedit.SpatialReference_2 = spatialReference;


            //5.创建
            IAnnotationLayerFactory annoLayerFactory = new FDOGraphicsLayerFactoryClass();
            // The factory creates the annotation class in featureDataset when it is non-null,
            // otherwise at the workspace root. It takes the geometry definition, class properties,
            // scale and symbol collection set up above, with the four boolean flags passed as
            // false, false, false, true.
            IFeatureLayer featureLayer = (IFeatureLayer)annoLayerFactory.CreateAnnotationLayer(featureWorkspace, featureDataset, className,
                 pgdef, null, annoLayerPropsCollection, graphicsLayerScale, pSymbolCollection, false, false, false, true,
                 overposterProperties, configKeyword);
            // Only the feature class is returned; the layer object the factory built is not used
            // further.
            return featureLayer.FeatureClass;
        }

        /// <summary>
        /// 获取注释要素类缩放比例和比例尺单位
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="referenceScale"></param>
        /// <param name="referenceScaleUnits"></param>
        public static void GetAnnotationReferenceScaleAndUnits(IFeatureClass featureClass, out double referenceScale, out esriUnits referenceScaleUnits)
        {
            // Defaults are assigned first because out parameters must be set before the throw path
            // can leave the method.
            referenceScale = 0;
            referenceScaleUnits = esriUnits.esriUnknownUnits;
            // An annotation class exposes IAnnoClass through its class extension. Any other class
            // gives null here and ends in the exception below.
            IAnnoClass annoClass = featureClass.Extension as IAnnoClass;
            if (annoClass != null)
            {
                referenceScale = annoClass.ReferenceScale;
                // Units are read from the same extension object when it also implements
                // IGraphicsLayerScale. Otherwise the scale is returned with esriUnknownUnits.
                IGraphicsLayerScale graphicsLayerScale = annoClass as IGraphicsLayerScale;
                if (graphicsLayerScale != null)
                {
                    referenceScaleUnits = graphicsLayerScale.Units;
                }
            }
            else
            {
                // The exception reaches the template-based creation method, whose catch reports it
                // in msg.
                throw new InvalidCastException("The provided feature class is not an annotation class.");
            }
        }


        #endregion
    }
}
