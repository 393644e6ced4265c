// Stand-in for ArcObjects' workspaces, datasets, rows and cursors (ArcObjects cannot be had here).
// Tables live in memory in the workspace that opened them and are written to disk by a Store
// (Stores.cs) whenever they change outside an edit session, or when an edit session is saved.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>Schema and rows of one table or feature class.</summary>
    internal sealed class TableData
    {
        public string Name, AliasName, Dataset;
        public bool IsFeatureClass;
        public esriFeatureType FeatureType = esriFeatureType.esriFTSimple;
        public double ReferenceScale;
        public esriUnits Units;
        public List<FieldClass> Fields = new List<FieldClass>();
        public SortedDictionary<int, object[]> Rows = new SortedDictionary<int, object[]>();
        public int NextOid = 1;

        public int OidIndex => Fields.FindIndex(f => f.Type == esriFieldType.esriFieldTypeOID);
        public int ShapeIndex => Fields.FindIndex(f => f.Type == esriFieldType.esriFieldTypeGeometry);
        public GeometryDefClass ShapeDef => ShapeIndex < 0 ? null : (GeometryDefClass)Fields[ShapeIndex].GeometryDef;
        public int Find(string name) => Fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));

        public TableData Copy()
        {
            var copy = (TableData)MemberwiseClone();
            copy.Fields = Fields.Select(f => f.Copy()).ToList();
            copy.Rows = new SortedDictionary<int, object[]>(Rows.ToDictionary(r => r.Key, r => CopyValues(r.Value)));
            return copy;
        }
        public void CopyFrom(TableData other)
        {
            var copy = other.Copy();
            Fields = copy.Fields; Rows = copy.Rows; NextOid = copy.NextOid;
        }
        public static object[] CopyValues(object[] values) => values.Select(v => v is GeometryBase g ? g.Clone() : v).ToArray();

        /// <summary>Puts a row's values in the table; the shape takes the class's spatial reference and the computed length and area fields follow it.</summary>
        public void Put(int oid, object[] values)
        {
            values = CopyValues(values);
            int shape = ShapeIndex;
            if (shape >= 0 && values[shape] is GeometryBase g)
            {
                g.Sr = ShapeDef.SpatialReference;
                int length = Find("Shape_Length"), area = Find("Shape_Area");
                if (length >= 0 && !Fields[length].Editable) values[length] = g is PolygonClass ? g.ToNts().Length : g is PolylineClass line ? line.Length : 0d;
                if (area >= 0 && !Fields[area].Editable) values[area] = g is PolygonClass polygon ? polygon.Area : 0d;
            }
            int oidIndex = OidIndex;
            if (oidIndex >= 0) values[oidIndex] = oid;
            Rows[oid] = values;
        }
        public object[] EmptyValues() => Fields.Select(f => (object)DBNull.Value).ToArray();

        /// <summary>The object ids of the rows that pass the filter's where clause and spatial relation.</summary>
        public List<int> Select(IQueryFilter filter)
        {
            IEnumerable<int> oids = Rows.Keys;
            string where = filter?.WhereClause;
            if (!string.IsNullOrWhiteSpace(where)) oids = Where(where);
            // Only intersection with the filter's geometry is tested, whatever spatial relation
            // the filter names; ArcObjects applies the filter's SpatialRel, such as contains or
            // within.
            if (filter is SpatialFilterClass spatial && spatial.Geometry != null)
            {
                var other = GeometryBase.Nts(spatial.Geometry);
                int shape = ShapeIndex;
                oids = oids.Where(oid => Rows[oid][shape] is GeometryBase g && !g.IsEmpty && g.ValidNts().Intersects(other));
            }
            return oids.ToList();
        }

        /// <summary>The where clause is evaluated on each row by System.Data's expression engine.</summary>
        IEnumerable<int> Where(string where)
        {
            // The clause is read in DataTable expression syntax rather than geodatabase SQL, so
            // functions that syntax lacks, such as UPPER, fail here; fields of types with no
            // column below, such as GUID or blob fields, cannot be named at all.
            var table = new DataTable { CaseSensitive = true };
            var columns = new List<int>();
            for (int i = 0; i < Fields.Count; i++)
            {
                Type type = ColumnType(Fields[i].Type);
                if (type == null) continue;
                table.Columns.Add(Fields[i].Name, type);
                columns.Add(i);
            }
            var key = table.Columns.Add("\u0001oid", typeof(int));
            foreach (var row in Rows)
            {
                var values = columns.Select(i => row.Value[i]).Concat(new object[] { row.Key }).ToArray();
                table.Rows.Add(values);
            }
            return table.Select(where).Select(r => (int)r[key]).ToList();
        }
        static Type ColumnType(esriFieldType type)
        {
            switch (type)
            {
                case esriFieldType.esriFieldTypeSmallInteger: return typeof(short);
                case esriFieldType.esriFieldTypeInteger:
                case esriFieldType.esriFieldTypeOID: return typeof(int);
                case esriFieldType.esriFieldTypeSingle: return typeof(float);
                case esriFieldType.esriFieldTypeDouble: return typeof(double);
                case esriFieldType.esriFieldTypeString: return typeof(string);
                case esriFieldType.esriFieldTypeDate: return typeof(DateTime);
                default: return null;
            }
        }
    }

    /// <summary>A workspace: a folder of shapefiles, or the stand-in's .gdb / .mdb store.</summary>
    internal sealed class WorkspaceClass : IWorkspace, IFeatureWorkspace, IWorkspaceEdit, IWorkspaceEdit2
    {
        internal readonly Store Store;
        readonly Dictionary<string, TableData> _tables = new Dictionary<string, TableData>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, TableData> _session, _operation;
        readonly HashSet<string> _dirty = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        bool _editing;

        public WorkspaceClass(Store store) { Store = store; }
        public string PathName => Store.Path;

        internal TableData Table(string name)
        {
            name = Store.Normalize(name);
            if (_tables.TryGetValue(name, out var table)) return table;
            var kind = Store.Kind(name);
            if (kind != "fc" && kind != "table") return null;
            table = Store.Load(name);
            _tables[table.Name] = table;
            // A table first read during an edit session is rolled back to what was read.
            if (_session != null) _session[table.Name] = table.Copy();
            if (_operation != null) _operation[table.Name] = table.Copy();
            return table;
        }
        /// <summary>
        /// A missing dataset raises ArgumentException here, whereas ArcObjects reports it as a
        /// COMException.
        /// </summary>
        internal TableData Require(string name) => Table(name) ?? throw new ArgumentException("The dataset " + name + " was not found.");
        internal void Changed(TableData table)
        {
            if (_editing) _dirty.Add(table.Name);
            else Store.Save(table);
        }
        internal void Remove(string name)
        {
            _tables.Remove(name);
            Store.Delete(name);
        }

        internal IDataset Open(string name, string kind)
        {
            switch (kind)
            {
                case "fc": return new GdbFeatureClass(this, name);
                case "table": return new GdbTable(this, name);
                case "fds": return new GdbFeatureDataset(this, name);
                case "raster": return new AsciiGridDataset(this, name);
                default: return null;
            }
        }

        public IEnumDataset get_Datasets(esriDatasetType DatasetType) => new EnumDataset(Store.List()
            .Where(e => e.dataset == null)
            .Select(e => Open(e.name, e.kind))
            .Where(d => DatasetType == esriDatasetType.esriDTAny || d.Type == DatasetType));

        public IFeatureClass OpenFeatureClass(string Name)
        {
            var table = Require(Name);
            if (!table.IsFeatureClass) throw new ArgumentException(Name + " is not a feature class.");
            return new GdbFeatureClass(this, table.Name);
        }
        public ITable OpenTable(string Name)
        {
            var table = Require(Name);
            return table.IsFeatureClass ? new GdbFeatureClass(this, table.Name) : new GdbTable(this, table.Name);
        }
        public IFeatureDataset OpenFeatureDataset(string Name) => Store.Kind(Name) == "fds" ? new GdbFeatureDataset(this, Name)
            : throw new System.Runtime.InteropServices.COMException("The feature dataset " + Name + " was not found.");
        public IFeatureDataset CreateFeatureDataset(string Name, ISpatialReference SpatialReference)
        {
            if (Store.Kind(Name) != null) throw new ArgumentException("The dataset " + Name + " already exists.");
            Store.CreateDataset(Name, SpatialReference);
            return new GdbFeatureDataset(this, Name);
        }
        /// <summary>
        /// CLSID, EXTCLSID, ShapeFieldName and ConfigKeyword are ignored here, while ArcObjects
        /// uses them for the class's behavior, its extension, the name of its shape field and its
        /// storage keyword.
        /// </summary>
        public IFeatureClass CreateFeatureClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, esriFeatureType FeatureType, string ShapeFieldName, string ConfigKeyword)
            => (IFeatureClass)Create(Name, Fields, FeatureType, null, true);
        public ITable CreateTable(string Name, IFields Fields, UID CLSID, UID EXTCLSID, string ConfigKeyword)
            => (ITable)Create(Name, Fields, esriFeatureType.esriFTSimple, null, false);

        internal IDataset Create(string name, IFields fields, esriFeatureType featureType, string dataset, bool featureClass)
        {
            name = Store.Normalize(name);
            if (Store.Kind(name) != null) throw new ArgumentException("The dataset " + name + " already exists.");
            var table = new TableData { Name = name, Dataset = dataset, IsFeatureClass = featureClass, FeatureType = featureType };
            var given = Enumerable.Range(0, fields?.FieldCount ?? 0).Select(i => FieldClass.Of(fields.get_Field(i)).Copy()).ToList();
            if (featureClass && !given.Any(f => f.Type == esriFieldType.esriFieldTypeGeometry)) throw new ArgumentException("A feature class needs a geometry field.");
            Store.Prepare(table, given);
            Store.Save(table);
            _tables[name] = table;
            return featureClass ? new GdbFeatureClass(this, name) : (IDataset)new GdbTable(this, name);
        }

        /// <summary>
        /// withUndoRedo is ignored; in ArcObjects it decides whether edit operations can be undone
        /// and redone.
        /// </summary>
        public void StartEditing(bool withUndoRedo)
        {
            if (_editing) throw new InvalidOperationException("The workspace is already being edited.");
            _session = Snapshot();
            _editing = true;
        }
        public void StartEditOperation()
        {
            if (!_editing) throw new InvalidOperationException("The workspace is not being edited.");
            if (_operation != null) throw new InvalidOperationException("An edit operation is already open.");
            _operation = Snapshot();
        }
        public void StopEditOperation()
        {
            if (_operation == null) throw new InvalidOperationException("No edit operation is open.");
            _operation = null;
        }
        public void AbortEditOperation()
        {
            if (_operation == null) throw new InvalidOperationException("No edit operation is open.");
            Restore(_operation);
            _operation = null;
        }
        public void StopEditing(bool saveEdits)
        {
            if (!_editing) throw new InvalidOperationException("The workspace is not being edited.");
            if (saveEdits)
            {
                foreach (var name in _dirty) if (_tables.TryGetValue(name, out var table)) Store.Save(table);
            }
            else Restore(_session);
            _dirty.Clear();
            _editing = false;
            _session = _operation = null;
        }
        public bool IsBeingEdited() => _editing;
        public bool IsInEditOperation => _operation != null;

        Dictionary<string, TableData> Snapshot() => _tables.ToDictionary(t => t.Key, t => t.Value.Copy());
        void Restore(Dictionary<string, TableData> snapshot)
        {
            foreach (var entry in snapshot) if (_tables.TryGetValue(entry.Key, out var table)) table.CopyFrom(entry.Value);
        }
    }

    internal sealed class WorkspaceNameClass : IWorkspaceName, IName
    {
        readonly IWorkspaceFactory _factory; readonly string _path;
        public WorkspaceNameClass(IWorkspaceFactory factory, string path) { _factory = factory; _path = path; }
        public object Open() => _factory.OpenFromFile(_path, 0);
    }

    /// <summary>Opens one workspace object per path, as ArcObjects' workspace factories do.</summary>
    public abstract class WorkspaceFactoryBase : IWorkspaceFactory
    {
        static readonly Dictionary<string, WorkspaceClass> Open = new Dictionary<string, WorkspaceClass>();
        internal abstract Store NewStore(string path);

        public IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            string path = System.IO.Path.GetFullPath(fileName).TrimEnd('/', '\\');
            // Only an existing folder is accepted, so a personal geodatabase given as an .mdb
            // file, which ArcObjects opens, is refused here.
            if (!Directory.Exists(path)) throw new DirectoryNotFoundException("The workspace " + fileName + " does not exist.");
            string key = GetType().Name + "|" + path;
            lock (Open)
            {
                if (!Open.TryGetValue(key, out var workspace)) Open[key] = workspace = new WorkspaceClass(NewStore(path));
                return workspace;
            }
        }
        public IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd)
        {
            string path = System.IO.Path.Combine(parentDirectory, Name);
            if (Directory.Exists(path)) throw new IOException("The workspace " + path + " already exists.");
            // Every factory makes a folder here; ArcObjects' personal geodatabase factory makes a
            // single .mdb file instead.
            Directory.CreateDirectory(path);
            lock (Open) Open.Remove(GetType().Name + "|" + System.IO.Path.GetFullPath(path).TrimEnd('/', '\\'));
            return new WorkspaceNameClass(this, path);
        }
    }

    internal sealed class EnumDataset : IEnumDataset
    {
        readonly List<IDataset> _items; int _next;
        public EnumDataset(IEnumerable<IDataset> items) { _items = items.ToList(); }
        public void Reset() { _next = 0; }
        public IDataset Next() => _next < _items.Count ? _items[_next++] : null;
    }

    internal sealed class GdbFeatureDataset : IFeatureDataset, IGeoDataset
    {
        readonly WorkspaceClass _ws;
        public GdbFeatureDataset(WorkspaceClass ws, string name) { _ws = ws; Name = name; }
        public string Name { get; }
        public esriDatasetType Type => esriDatasetType.esriDTContainer;
        public IEnumDataset Subsets => new EnumDataset(_ws.Store.List().Where(e => e.dataset == Name).Select(e => _ws.Open(e.name, e.kind)));
        public IWorkspace Workspace => _ws;
        public ISpatialReference SpatialReference => _ws.Store.DatasetSpatialReference(Name);
        public void Delete()
        {
            foreach (var e in _ws.Store.List().Where(e => e.dataset == Name).ToList()) _ws.Remove(e.name);
            _ws.Store.Delete(Name);
        }
        public IFeatureClass CreateFeatureClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, esriFeatureType FeatureType, string ShapeFieldName, string ConfigKeyword)
            => (IFeatureClass)_ws.Create(Name, Fields, FeatureType, this.Name, true);
    }

    internal class GdbTable : ITable, IDataset, IObjectClass
    {
        internal readonly WorkspaceClass Ws;
        readonly string _name;
        public GdbTable(WorkspaceClass ws, string name) { Ws = ws; _name = name; }
        internal TableData T => Ws.Require(_name);

        public string Name => T.Name;
        public virtual esriDatasetType Type => esriDatasetType.esriDTTable;
        public IEnumDataset Subsets => new EnumDataset(Enumerable.Empty<IDataset>());
        public IWorkspace Workspace => Ws;
        public void Delete() { Ws.Remove(T.Name); }

        public IFields Fields
        {
            get { var fields = new FieldsClass(); fields.List.AddRange(T.Fields); return fields; }
        }
        public int FindField(string Name) => T.Find(Name);
        public ICursor Search(IQueryFilter QueryFilter, bool Recycling) => new RowCursor(this, T.Select(QueryFilter), Recycling);
        public int RowCount(IQueryFilter QueryFilter) => T.Select(QueryFilter).Count;
        /// <summary>
        /// useBuffering is ignored: each InsertRow stores its row at once, whereas ArcObjects holds
        /// buffered inserts until the cursor is flushed.
        /// </summary>
        public ICursor Insert(bool useBuffering) => new RowCursor(this, null, false);
        public IRowBuffer CreateRowBuffer() => new GdbRow(this, -1, T.EmptyValues());
        public void AddField(IField Field)
        {
            var table = T;
            var field = FieldClass.Of(Field).Copy();
            if (table.Find(field.Name) >= 0) throw new ArgumentException("The field " + field.Name + " already exists.");
            Ws.Store.CheckField(field);
            table.Fields.Add(field);
            foreach (var key in table.Rows.Keys.ToList()) table.Rows[key] = table.Rows[key].Concat(new object[] { DBNull.Value }).ToArray();
            Ws.Changed(table);
        }
        public void DeleteField(IField Field)
        {
            var table = T;
            int index = table.Find(Field.Name);
            if (index < 0) throw new ArgumentException("The field " + Field.Name + " was not found.");
            if (table.Fields[index].Required) throw new InvalidOperationException("The required field " + Field.Name + " cannot be deleted.");
            table.Fields.RemoveAt(index);
            foreach (var key in table.Rows.Keys.ToList()) table.Rows[key] = table.Rows[key].Where((v, i) => i != index).ToArray();
            Ws.Changed(table);
        }

        internal GdbRow Fetch(int oid)
        {
            // ArcObjects reports a missing row with this message as a COMException rather than an
            // ArgumentException.
            if (!T.Rows.TryGetValue(oid, out var values)) throw new ArgumentException("A requested row object could not be located: " + oid);
            return new GdbRow(this, oid, TableData.CopyValues(values));
        }
        internal int InsertValues(object[] values)
        {
            var table = T;
            int oid = table.NextOid++;
            table.Put(oid, values);
            Ws.Changed(table);
            return oid;
        }
    }

    internal sealed class GdbFeatureClass : GdbTable, IFeatureClass, IGeoDataset, IFeatureClassLoad
    {
        public GdbFeatureClass(WorkspaceClass ws, string name) : base(ws, name) { }
        public override esriDatasetType Type => esriDatasetType.esriDTFeatureClass;
        public string ShapeFieldName => T.Fields[T.ShapeIndex].Name;
        public string OIDFieldName => T.OidIndex < 0 ? "" : T.Fields[T.OidIndex].Name;
        public IField AreaField { get { int i = T.Find("Shape_Area"); return i < 0 || T.Fields[i].Editable ? null : T.Fields[i]; } }
        public string AliasName => string.IsNullOrEmpty(T.AliasName) ? T.Name : T.AliasName;
        public esriGeometryType ShapeType => T.ShapeDef.GeometryType;
        public IFeatureDataset FeatureDataset => T.Dataset == null ? null : new GdbFeatureDataset(Ws, T.Dataset);
        public object Extension => T.FeatureType == esriFeatureType.esriFTAnnotation ? new Carto.AnnoClassExtension(T) : null;
        public ISpatialReference SpatialReference => T.ShapeDef.SpatialReference;
        /// <summary>
        /// The value is discarded; ArcObjects' load-only mode suspends index upkeep while rows are
        /// bulk loaded.
        /// </summary>
        public bool LoadOnlyMode { set { } }

        public int FeatureCount(IQueryFilter QueryFilter) => RowCount(QueryFilter);
        public new IFeatureCursor Search(IQueryFilter filter, bool Recycling) => (IFeatureCursor)base.Search(filter, Recycling);
        public new IFeatureCursor Insert(bool useBuffering) => (IFeatureCursor)base.Insert(useBuffering);
        public IFeatureBuffer CreateFeatureBuffer() => (IFeatureBuffer)CreateRowBuffer();
        public IFeature CreateFeature()
        {
            int oid = InsertValues(T.EmptyValues());
            return Fetch(oid);
        }
        public IFeature GetFeature(int ID) => Fetch(ID);
    }

    /// <summary>A row or feature, a row buffer or a feature buffer (oid -1).</summary>
    internal sealed class GdbRow : IFeature, IRowBuffer, IFeatureBuffer
    {
        readonly GdbTable _owner;
        int _oid;
        object[] _values;
        public GdbRow(GdbTable owner, int oid, object[] values) { _owner = owner; _oid = oid; _values = values; }
        internal void Load(int oid, object[] values) { _oid = oid; _values = TableData.CopyValues(values); }
        internal object[] Values => _values;

        public object get_Value(int Index) => _values[Index];
        public void set_Value(int Index, object value)
        {
            var field = _owner.T.Fields[Index];
            if (field.Type == esriFieldType.esriFieldTypeGeometry) { Shape = (IGeometry)value; return; }
            _values[Index] = field.Convert(value);
        }
        public int OID => _oid;
        public ITable Table => _owner;
        public IObjectClass Class => _owner;
        public IGeometry Shape
        {
            get => _values[_owner.T.ShapeIndex] as IGeometry;
            set
            {
                var table = _owner.T;
                if (value is GeometryBase g && !g.IsEmpty && !Fits(g, table.ShapeDef.GeometryType))
                    throw new ArgumentException("The geometry type does not match the feature class.");
                _values[table.ShapeIndex] = value == null ? (object)DBNull.Value : ((GeometryBase)value).Clone();
            }
        }
        static bool Fits(GeometryBase g, esriGeometryType type) => g.GeometryType == type
            || type == esriGeometryType.esriGeometryPolyline && g is PolylineClass;
        public IGeometry ShapeCopy => (IGeometry)(Shape as IClone)?.Clone();
        public void Store()
        {
            var table = _owner.T;
            if (!table.Rows.ContainsKey(_oid)) throw new InvalidOperationException("The row " + _oid + " no longer exists.");
            table.Put(_oid, _values);
            _owner.Ws.Changed(table);
        }
        public void Delete()
        {
            var table = _owner.T;
            if (!table.Rows.Remove(_oid)) throw new InvalidOperationException("The row " + _oid + " no longer exists.");
            _owner.Ws.Changed(table);
        }
    }

    /// <summary>A search cursor over the rows a filter selected, or an insert cursor when oids is null.</summary>
    internal sealed class RowCursor : ICursor, IFeatureCursor
    {
        readonly GdbTable _owner; readonly List<int> _oids; readonly bool _recycling;
        int _next; GdbRow _recycled;
        public RowCursor(GdbTable owner, List<int> oids, bool recycling) { _owner = owner; _oids = oids; _recycling = recycling; }
        public IRow NextRow()
        {
            if (_oids == null) return null;
            var rows = _owner.T.Rows;
            while (_next < _oids.Count)
            {
                int oid = _oids[_next++];
                if (!rows.TryGetValue(oid, out var values)) continue;
                if (!_recycling) return _owner.Fetch(oid);
                if (_recycled == null) _recycled = new GdbRow(_owner, oid, null);
                _recycled.Load(oid, values);
                return _recycled;
            }
            return null;
        }
        public IFeature NextFeature() => (IFeature)NextRow();
        public object InsertRow(IRowBuffer buffer)
        {
            if (_oids != null) throw new InvalidOperationException("This is not an insert cursor.");
            return _owner.InsertValues(((GdbRow)buffer).Values);
        }
        public object InsertFeature(IFeatureBuffer buffer) => InsertRow((IRowBuffer)buffer);
    }
}

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public class FileGDBWorkspaceFactoryClass : Geodatabase.WorkspaceFactoryBase
    {
        internal override Geodatabase.Store NewStore(string path) => new Geodatabase.JsonStore(path);
    }
    public class AccessWorkspaceFactoryClass : Geodatabase.WorkspaceFactoryBase
    {
        /// <summary>
        /// Personal geodatabases use the same folder store as file geodatabases here, not an .mdb
        /// file.
        /// </summary>
        internal override Geodatabase.Store NewStore(string path) => new Geodatabase.JsonStore(path);
    }
}

namespace ESRI.ArcGIS.DataSourcesFile
{
    public class ShapefileWorkspaceFactoryClass : Geodatabase.WorkspaceFactoryBase
    {
        internal override Geodatabase.Store NewStore(string path) => new Geodatabase.ShapefileStore(path);
    }
}

namespace ESRI.ArcGIS.DataSourcesOleDB
{
    /// <summary>Excel workspaces need a driver that is not here; opening one refuses as a missing driver would.</summary>
    public class ExcelWorkspaceFactoryClass : Geodatabase.IWorkspaceFactory
    {
        public Geodatabase.IWorkspace OpenFromFile(string fileName, int hWnd) => throw new NotSupportedException("The Excel workspace driver is not available.");
        public Geodatabase.IWorkspaceName Create(string parentDirectory, string Name, esriSystem.IPropertySet ConnectionProperties, int hWnd) => throw new NotSupportedException("The Excel workspace driver is not available.");
    }
}
