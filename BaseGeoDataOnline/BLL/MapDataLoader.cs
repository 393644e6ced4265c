/*
 * Turns features from ArcGIS feature classes or an ArcMap selection into a serialized GeoJSON
 * FeatureCollection for display, with label-layer metadata and, in record mode, a list of id and
 * name pairs. Three loaders (a whole class, a selection, or one page of the ids returned by
 * RecordIdsAsync) send each feature through Add. Add counts features, vertices and attribute bytes
 * into the result's MapLoadCost and checks that total plus the caller's existing cost against
 * MapLoadPolicy. Finish then serializes the collection and replaces the byte estimate with the
 * real JSON size. COM objects are released in finally blocks, and the loops check an 8-second
 * stopwatch and yield periodically.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using BaseGeoDataOnline.DTO;
using BaseGeoDataOnline.Helper;
using ESRI.ArcGIS.Carto; using ESRI.ArcGIS.Geodatabase; using ESRI.ArcGIS.Geometry;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;
namespace BaseGeoDataOnline.BLL
{
    public sealed class MapLoadCost
    {
        public int Features, Vertices, ComplexFeatures, Bytes;
        /// <summary>
        /// Returns a new instance and changes neither operand, so callers can test existing plus
        /// added cost without mutating either.
        /// </summary>
        public MapLoadCost Plus(MapLoadCost other)
        {
            return new MapLoadCost
            {
                Features = Features + other.Features,
                Vertices = Vertices + other.Vertices,
                ComplexFeatures = ComplexFeatures + other.ComplexFeatures,
                Bytes = Bytes + other.Bytes
            };
        }
    }
    public sealed class MapLoadResult
    {
        public string Json;
        public string DrawingType;
        public MapLoadCost Cost = new MapLoadCost();
        public List<FeatureMsgDto> Records = new List<FeatureMsgDto>();
        public List<LabelLayerDto> LabelLayers = new List<LabelLayerDto>();
    }
    public static class MapLoadPolicy
    {
        /// <summary>
        /// MaxFeatureVertices is the per-feature vertex limit; MaxBytes is 8 MB.
        /// </summary>
        public const int MaxFeatures = 5000, MaxComplexFeatures = 2000, MaxVertices = 100000,
            MaxFeatureVertices = 20000, MaxBytes = 8388608;
        public const double MaxSeconds = 8;
        /// <summary>
        /// Limits are inclusive: 5000 features pass and 5001 throw. MaxSeconds is not checked here;
        /// each loader checks it against its own stopwatch.
        /// </summary>
        public static void Validate(MapLoadCost cost)
        {
            if (cost.Features > MaxFeatures || cost.ComplexFeatures > MaxComplexFeatures ||
                cost.Vertices > MaxVertices || cost.Bytes > MaxBytes)
                throw new InvalidOperationException("数据超过安全显示预算（最多 5000 个要素，其中线面不超过 2000 个，总顶点不超过 10 万，数据不超过 8 MB）。请在 ArcMap 缩小选择范围后加载。");
        }
    }
    public static class MapDataLoader
    {
        public const int RecordPageSize = 100;
        /// <summary>
        /// Reads only the object id field through a recycling cursor, checks the time every 500
        /// ids, and returns the ids in descending order so paging starts from the highest id.
        /// </summary>
        public static async Task<List<int>> RecordIdsAsync(string path)
        {
            NativeRuntimeOutput.EnsureConfigured();
            IFeatureClass fc = GeoWorkBLL.GetFeatureClassByPath(path); IFeatureCursor cursor = null; IQueryFilter filter = null;
            try
            {
                filter = new QueryFilterClass { SubFields = fc.OIDFieldName };
                cursor = fc.Search(filter, true); var ids = new List<int>();
                Stopwatch clock = Stopwatch.StartNew(); IFeature f;
                while ((f = cursor.NextFeature()) != null)
                {
                    // Each feature is released on every iteration before the cursor moves on.
                    try { ids.Add(f.OID); } finally { if (f != null && Marshal.IsComObject(f)) Marshal.ReleaseComObject(f); }
                    if (ids.Count % 500 == 0)
                    {
                        if (clock.Elapsed.TotalSeconds > MapLoadPolicy.MaxSeconds)
                            throw new InvalidOperationException("记录索引读取超时，请缩小图层范围。");
                        await Task.Yield();
                    }
                }
                ids.Sort(delegate (int a, int b) { return b.CompareTo(a); });
                return ids;
            }
            finally
            {
                if (cursor != null && Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
                if (filter != null && Marshal.IsComObject(filter)) Marshal.ReleaseComObject(filter);
                if (fc != null && Marshal.IsComObject(fc)) Marshal.ReleaseComObject(fc);
            }
        }

        /// <summary>
        /// page is 1-based and values below 1 act as page 1; page 3 skips 200 ids and takes the
        /// next 100. If nameField is not found, FindField gives -1 and Add uses the object id text
        /// as the name.
        /// </summary>
        public static async Task<MapLoadResult> RecordPageAsync(string path, string nameField, IList<int> ids, int page, MapLoadCost existing)
        {
            NativeRuntimeOutput.EnsureConfigured();
            IFeatureClass fc = GeoWorkBLL.GetFeatureClassByPath(path);
            try
            {
                var output = new MapLoadResult();
                output.DrawingType = DrawingType(fc.ShapeType);
                LabelSource source = Describe(fc, true, nameField);
                output.LabelLayers.Add(source.Layer);
                FeatureCollection features = new FeatureCollection();
                int field = fc.FindField(nameField);
                Stopwatch clock = Stopwatch.StartNew();
                foreach (int oid in ids.Skip(Math.Max(0, page - 1) * RecordPageSize).Take(RecordPageSize))
                {
                    IFeature feature = null;
                    try { feature = fc.GetFeature(oid); Add(output, features, feature, field, true, existing, source); }
                    finally { if (feature != null && Marshal.IsComObject(feature)) Marshal.ReleaseComObject(feature); }
                    if (clock.Elapsed.TotalSeconds > MapLoadPolicy.MaxSeconds)
                        throw new InvalidOperationException("本页图形过于复杂，请简化后重试。");
                    // Every id in this page adds a record, including ids whose geometry is empty,
                    // so this count advances once per id.
                    if (output.Records.Count % 25 == 0) await Task.Yield();
                }
                Finish(output, features, existing);
                return output;
            }
            finally { if (fc != null && Marshal.IsComObject(fc)) Marshal.ReleaseComObject(fc); }
        }

        /// <summary>
        /// Builds a label layer for a class. The record layer gets the fixed id "record" and starts
        /// enabled; other layers get a random id and start disabled. Indices and Layer.Fields are
        /// filled in step, so Add can match values to names by position.
        /// </summary>
        private static LabelSource Describe(IFeatureClass fc, bool record, string nameField)
        {
            IDataset dataset = (IDataset)fc;
            IWorkspace workspace = dataset.Workspace;
            string source;
            try { source = workspace.PathName + "|" + dataset.Name; }
            finally { if (workspace != null && Marshal.IsComObject(workspace)) Marshal.ReleaseComObject(workspace); }
            LabelSource output = new LabelSource { Layer = new LabelLayerDto {
                Id = record ? "record" : Guid.NewGuid().ToString("N"), Name = fc.AliasName,
                Source = source, IsRecord = record, Enabled = record } };
            for (int i = 0; i < fc.Fields.FieldCount; i++)
            {
                IField field = fc.Fields.Field[i];
                try {
                    // Blob, geometry, object id and raster fields are left out of the label
                    // fields.
                    if (field.Type == esriFieldType.esriFieldTypeBlob || field.Type == esriFieldType.esriFieldTypeGeometry ||
                        field.Type == esriFieldType.esriFieldTypeOID || field.Type == esriFieldType.esriFieldTypeRaster) continue;
                    output.Indices.Add(i); output.Layer.Fields.Add(field.Name);
                    // The first string field becomes the default label field.
                    if (output.Layer.SelectedFields.Count == 0 && field.Type == esriFieldType.esriFieldTypeString)
                        output.Layer.SelectedFields.Add(field.Name);
                } finally { if (field != null && Marshal.IsComObject(field)) Marshal.ReleaseComObject(field); }
            }
            // A name field that exists among the label fields replaces that default. If no string
            // field exists, the first kept field is used instead.
            if (!string.IsNullOrEmpty(nameField) && output.Layer.Fields.Contains(nameField))
                output.Layer.SelectedFields = new List<string> { nameField };
            if (output.Layer.SelectedFields.Count == 0 && output.Layer.Fields.Count > 0)
                output.Layer.SelectedFields.Add(output.Layer.Fields[0]);
            return output;
        }

        /// <summary>
        /// Any geometry type other than polygon, polyline or point maps to an empty string.
        /// </summary>
        public static string DrawingType(esriGeometryType type)
        {
            switch (type)
            {
                case esriGeometryType.esriGeometryPolygon: return "polygon";
                case esriGeometryType.esriGeometryPolyline: return "polyline";
                case esriGeometryType.esriGeometryPoint: return "point";
                default: return "";
            }
        }

        /// <summary>
        /// Checks the budget with FeatureCount before reading anything, counting every feature as
        /// complex unless the class holds points; for example, 2500 polylines are rejected at once
        /// because 2500 exceeds 2000.
        /// </summary>
        public static async Task<MapLoadResult> FromClassAsync(string path, string nameField, bool record, MapLoadCost existing)
        {
            NativeRuntimeOutput.EnsureConfigured();
            IFeatureClass fc = null; IFeatureCursor cursor = null;
            try
            {
                fc = GeoWorkBLL.GetFeatureClassByPath(path);
                int count = fc.FeatureCount(null); var add = new MapLoadCost { Features = count,
                    ComplexFeatures = fc.ShapeType == esriGeometryType.esriGeometryPoint ? 0 : count };
                MapLoadPolicy.Validate(existing.Plus(add));
                var output = new MapLoadResult();
                output.DrawingType = DrawingType(fc.ShapeType);
                LabelSource labelSource = Describe(fc, record, nameField);
                output.LabelLayers.Add(labelSource.Layer);
                int nameIndex = string.IsNullOrEmpty(nameField) ? -1 : fc.FindField(nameField);
                cursor = fc.Search(null, true);
                FeatureCollection features = new FeatureCollection();
                Stopwatch clock = Stopwatch.StartNew();
                IFeature feature;
                while ((feature = cursor.NextFeature()) != null)
                {
                    try { Add(output, features, feature, nameIndex, record, existing, labelSource); }
                    finally { if (feature != null && Marshal.IsComObject(feature)) Marshal.ReleaseComObject(feature); }
                    if (clock.Elapsed.TotalSeconds > MapLoadPolicy.MaxSeconds)
                        throw new InvalidOperationException("几何处理超过 8 秒。请简化复杂几何或缩小加载范围后重试。");
                    // Yields when the counted features reach a multiple of 25; features with empty
                    // geometry do not increase this count.
                    if (output.Cost.Features % 25 == 0) await Task.Yield();
                }
                Finish(output, features, existing);
                return output;
            }
            finally { if (cursor != null && Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor); if (fc != null && Marshal.IsComObject(fc)) Marshal.ReleaseComObject(fc); }
        }

        /// <summary>
        /// count is supplied by the caller and used only for the early feature check. Features are
        /// grouped by source class using the workspace path and dataset name, and each class is
        /// described once, as a non-record layer with no name field.
        /// </summary>
        public static async Task<MapLoadResult> FromSelectionAsync(ISelection selection, int count, MapLoadCost existing)
        {
            NativeRuntimeOutput.EnsureConfigured();
            MapLoadPolicy.Validate(existing.Plus(new MapLoadCost { Features = count }));
            IEnumFeature enumerator = selection as IEnumFeature;
            if (enumerator == null) throw new InvalidOperationException("无法读取当前 ArcMap 要素选择集。");
            IEnumFeatureSetup setup = enumerator as IEnumFeatureSetup;
            // Requests every field so that the label attribute values can be read from the
            // selected features.
            if (setup != null) setup.AllFields = true;
            enumerator.Reset();
            var output = new MapLoadResult(); FeatureCollection features = new FeatureCollection();
            Stopwatch clock = Stopwatch.StartNew();
            var sources = new Dictionary<string, LabelSource>(); IFeature feature;
            while ((feature = enumerator.Next()) != null)
            {
                IFeatureClass fc = null;
                try {
                    fc = (IFeatureClass)feature.Class;
                    IDataset dataset = (IDataset)fc;
                    IWorkspace workspace = dataset.Workspace;
                    string key; try { key = workspace.PathName + "|" + dataset.Name; } finally { if (workspace != null && Marshal.IsComObject(workspace)) Marshal.ReleaseComObject(workspace); }
                    LabelSource source;
                    if (!sources.TryGetValue(key, out source)) { source = Describe(fc, false, null); sources.Add(key, source); output.LabelLayers.Add(source.Layer); }
                    Add(output, features, feature, -1, false, existing, source); }
                finally { if (fc != null && Marshal.IsComObject(fc)) Marshal.ReleaseComObject(fc); if (feature != null && Marshal.IsComObject(feature)) Marshal.ReleaseComObject(feature); }
                if (clock.Elapsed.TotalSeconds > MapLoadPolicy.MaxSeconds) throw new InvalidOperationException("几何处理超过 8 秒，请减少选择后重试。");
                if (output.Cost.Features % 25 == 0) await Task.Yield();
            }
            Finish(output, features, existing);
            return output;
        }

        /// <summary>
        /// The record entry is added before the empty-geometry check, so records can include
        /// features that are never drawn. A geometry that is not a point collection counts as one
        /// vertex. The budget is checked once after the geometry counts and again after the
        /// attribute bytes.
        /// </summary>
        private static void Add(MapLoadResult output, FeatureCollection features, IFeature feature, int field, bool record, MapLoadCost existing, LabelSource source)
        {
            IGeometry geometry = feature.ShapeCopy;
            try
            {
                if (record) output.Records.Add(new FeatureMsgDto { Id = feature.OID, 名称 = field < 0 ? feature.OID.ToString() : Convert.ToString(feature.Value[field]) });
                if (geometry == null || geometry.IsEmpty) return;
                IPointCollection points = geometry as IPointCollection;
                int vertices = points == null ? 1 : points.PointCount;
                if (vertices > MapLoadPolicy.MaxFeatureVertices) throw new InvalidOperationException("单个要素超过 2 万个顶点，请简化几何后加载。");
                output.Cost.Features++; output.Cost.Vertices += vertices;
                if (geometry.GeometryType != esriGeometryType.esriGeometryPoint) output.Cost.ComplexFeatures++;
                MapLoadPolicy.Validate(existing.Plus(output.Cost));
                var json = FCtoGeoJsonBLL.CreateJsonFeature(feature, field);
                if (json.Geometry == null) throw new InvalidOperationException("数据含不支持的几何类型。");
                var values = new Dictionary<string, object>();
                for (int i = 0; i < source.Indices.Count; i++)
                {
                    object value = feature.Value[source.Indices[i]];
                    // Null and DBNull become empty text; dates use a fixed invariant format, and
                    // other values use invariant-culture conversion.
                    string text = value == null || value == DBNull.Value ? ""
                        : value is DateTime
                        ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
                        : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    // A 1500-character value becomes its first 1024 characters plus an ellipsis.
                    if (text.Length > 1024) text = text.Substring(0, 1024) + "…";
                    values[source.Layer.Fields[i]] = text;
                    // This running byte count covers only attribute text and is replaced in
                    // Finish.
                    output.Cost.Bytes += Encoding.UTF8.GetByteCount(text);
                }
                MapLoadPolicy.Validate(existing.Plus(output.Cost));
                // These reserved properties tie each feature to its label layer, its attribute
                // values and its object id.
                json.Properties["__labelLayer"] = source.Layer.Id; json.Properties["__fields"] = values; json.Properties["__id"] = feature.OID; features.Features.Add(json);
            }
            finally { if (geometry != null && Marshal.IsComObject(geometry)) Marshal.ReleaseComObject(geometry); }
        }
        /// <summary>
        /// Replaces the attribute-text estimate with the UTF-8 size of the whole serialized JSON,
        /// so the final check measures the actual output.
        /// </summary>
        private static void Finish(MapLoadResult output, FeatureCollection features, MapLoadCost existing)
        {
            output.Json = JsonConvert.SerializeObject(features);
            output.Cost.Bytes = Encoding.UTF8.GetByteCount(output.Json);
            MapLoadPolicy.Validate(existing.Plus(output.Cost));
        }
        /// <summary>
        /// Pairs a label layer with the field positions its Fields list was built from.
        /// </summary>
        private sealed class LabelSource
        {
            public LabelLayerDto Layer; public List<int> Indices = new List<int>();
        }
    }
}
