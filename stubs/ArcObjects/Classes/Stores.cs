// Stand-in storage for the workspace stand-in (ArcObjects cannot be had here).
// ShapefileStore: a folder of real shapefiles (.shp/.shx/.dbf/.prj) and stand-alone .dbf tables,
// written and read with NetTopologySuite.IO.Esri.Shapefile; FID is the record number.
// JsonStore: the stand-in's own plain store for a .gdb or .mdb folder: catalog.json lists the
// feature datasets, feature classes and tables; each table is one JSON file of its fields and rows.
// Both list Esri ASCII grids (*.asc) in their folder as raster datasets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.Features;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Store is the base that both stores share. List gives each dataset as (name, kind, feature
    /// dataset), Kind looks a name up there case-insensitively after Normalize, and Prepare
    /// completes a new table's fields before Save writes it. JsonStore holds its catalog in memory
    /// and rewrites catalog.json when a feature dataset or new table is added or an entry is
    /// deleted; Load and Save move a whole TableData to and from one JSON file. ShapefileStore
    /// loads a table whole, numbering rows from 0 as FID, and Save deletes and rewrites each file
    /// of the table.
    /// </summary>
    internal abstract class Store
    {
        public readonly string Path;
        protected Store(string path) { Path = path; }
        protected string File(string name, string extension) => System.IO.Path.Combine(Path, name + extension);

        /// <summary>Every dataset: its name, kind (fc, table, fds, raster) and the feature dataset holding it.</summary>
        public abstract IEnumerable<(string name, string kind, string dataset)> List();
        /// <summary>The dataset name for a name as callers write it.</summary>
        public virtual string Normalize(string name) => name;
        public string Kind(string name) => List().FirstOrDefault(e => string.Equals(e.name, Normalize(name), StringComparison.OrdinalIgnoreCase)).kind;
        public abstract TableData Load(string name);
        public abstract void Save(TableData table);
        public abstract void Delete(string name);
        public virtual void CreateDataset(string name, ISpatialReference sr) { throw new NotSupportedException("Feature datasets need a geodatabase."); }
        public virtual ISpatialReference DatasetSpatialReference(string name) => null;
        /// <summary>Completes a new table's fields as the database would (object id and the like).</summary>
        public abstract void Prepare(TableData table, List<FieldClass> given);
        public virtual void CheckField(FieldClass field) { }
        public string RasterPath(string name) => File(name, ".asc");
        protected IEnumerable<(string, string, string)> Rasters() =>
            Directory.GetFiles(Path, "*.asc").Select(f => (System.IO.Path.GetFileNameWithoutExtension(f), "raster", (string)null));

        protected static FieldClass Oid(string name) => new FieldClass { Name = name, AliasName = name, Type = esriFieldType.esriFieldTypeOID, Editable = false, Required = true, IsNullable = false, Length = 4 };
    }

    internal sealed class JsonStore : Store
    {
        sealed class Entry { public string Name, Kind, Dataset, Wkt; }
        readonly List<Entry> _catalog;
        public JsonStore(string path) : base(path)
        {
            string file = File("catalog", ".json");
            _catalog = System.IO.File.Exists(file) ? JsonConvert.DeserializeObject<List<Entry>>(System.IO.File.ReadAllText(file)) : new List<Entry>();
        }
        void WriteCatalog() { System.IO.File.WriteAllText(File("catalog", ".json"), JsonConvert.SerializeObject(_catalog, Formatting.Indented)); }
        Entry Find(string name) => _catalog.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));

        public override IEnumerable<(string name, string kind, string dataset)> List() =>
            _catalog.Select(e => (e.Name, e.Kind, e.Dataset)).Concat(Rasters()).ToList();

        public override void CreateDataset(string name, ISpatialReference sr)
        {
            _catalog.Add(new Entry { Name = name, Kind = "fds", Wkt = SpatialReferences.ToWkt(sr) });
            WriteCatalog();
        }
        public override ISpatialReference DatasetSpatialReference(string name) => SpatialReferences.FromWkt(Find(name)?.Wkt);

        public override void Prepare(TableData table, List<FieldClass> given)
        {
            if (!given.Any(f => f.Type == esriFieldType.esriFieldTypeOID)) given.Insert(0, Oid("OBJECTID"));
            var shape = given.FirstOrDefault(f => f.Type == esriFieldType.esriFieldTypeGeometry);
            var type = (shape?.GeometryDef as GeometryDefClass)?.GeometryType;
            // A geodatabase keeps the length of lines and the length and area of polygons itself.
            if ((type == esriGeometryType.esriGeometryPolyline || type == esriGeometryType.esriGeometryPolygon) && !given.Any(f => f.Name == "Shape_Length"))
                given.Add(new FieldClass { Name = "Shape_Length", AliasName = "Shape_Length", Type = esriFieldType.esriFieldTypeDouble, Editable = false, Required = true });
            if (type == esriGeometryType.esriGeometryPolygon && !given.Any(f => f.Name == "Shape_Area"))
                given.Add(new FieldClass { Name = "Shape_Area", AliasName = "Shape_Area", Type = esriFieldType.esriFieldTypeDouble, Editable = false, Required = true });
            table.Fields = given;
        }

        public override TableData Load(string name)
        {
            var entry = Find(name);
            var json = JObject.Parse(System.IO.File.ReadAllText(File(entry.Name, ".json")));
            var table = new TableData
            {
                Name = entry.Name, Dataset = entry.Dataset, IsFeatureClass = entry.Kind == "fc",
                AliasName = (string)json["Alias"], NextOid = (int)json["NextOid"],
                FeatureType = (esriFeatureType)(int)json["FeatureType"], ReferenceScale = (double)json["ReferenceScale"], Units = (esriUnits)(int)json["Units"],
            };
            foreach (var f in json["Fields"])
            {
                var field = new FieldClass
                {
                    Name = (string)f["Name"], AliasName = (string)f["Alias"], Type = (esriFieldType)(int)f["Type"], Length = (int)f["Length"],
                    Precision = (int)f["Precision"], Scale = (int)f["Scale"], IsNullable = (bool)f["Nullable"], Editable = (bool)f["Editable"], Required = (bool)f["Required"],
                };
                if (field.Type == esriFieldType.esriFieldTypeGeometry)
                    field.GeometryDef = new GeometryDefClass { GeometryType = (esriGeometryType)(int)f["GeometryType"], HasZ = (bool)f["HasZ"], SpatialReference = f["Sr"].Type == JTokenType.Null ? null : SpatialReferences.FromWkt((string)f["Sr"]) };
                table.Fields.Add(field);
            }
            foreach (JArray row in json["Rows"])
                table.Rows[(int)row[0]] = table.Fields.Select((f, i) => ReadValue(f, row[i + 1])).ToArray();
            return table;
        }

        static object ReadValue(FieldClass field, JToken token)
        {
            if (token.Type == JTokenType.Null) return DBNull.Value;
            if (field.Type == esriFieldType.esriFieldTypeGeometry) return Geometries.Read((JObject)token, ((GeometryDefClass)field.GeometryDef).SpatialReference);
            if (field.Type == esriFieldType.esriFieldTypeOID) return (int)token;
            if (field.Type == esriFieldType.esriFieldTypeBlob || field.Type == esriFieldType.esriFieldTypeRaster) return token.ToObject<object>();
            return field.Convert(((JValue)token).Value);
        }

        public override void Save(TableData table)
        {
            var json = new JObject
            {
                ["Alias"] = table.AliasName, ["NextOid"] = table.NextOid, ["FeatureType"] = (int)table.FeatureType,
                ["ReferenceScale"] = table.ReferenceScale, ["Units"] = (int)table.Units,
                ["Fields"] = new JArray(table.Fields.Select(f => new JObject
                {
                    ["Name"] = f.Name, ["Alias"] = f.AliasName, ["Type"] = (int)f.Type, ["Length"] = f.Length, ["Precision"] = f.Precision, ["Scale"] = f.Scale,
                    ["Nullable"] = f.IsNullable, ["Editable"] = f.Editable, ["Required"] = f.Required,
                    ["GeometryType"] = (int?)(f.GeometryDef as GeometryDefClass)?.GeometryType, ["HasZ"] = (f.GeometryDef as GeometryDefClass)?.HasZ ?? false,
                    ["Sr"] = f.GeometryDef is GeometryDefClass def && def.SpatialReference != null ? SpatialReferences.ToWkt(def.SpatialReference) ?? "" : null,
                })),
                ["Rows"] = new JArray(table.Rows.Select(r => new JArray(new object[] { r.Key }.Concat(r.Value.Select(v =>
                    v == DBNull.Value ? null : v is GeometryBase g ? Geometries.Write(g) : JToken.FromObject(v))).ToArray()))),
            };
            System.IO.File.WriteAllText(File(table.Name, ".json"), json.ToString(Formatting.None));
            if (Find(table.Name) == null)
            {
                _catalog.Add(new Entry { Name = table.Name, Kind = table.IsFeatureClass ? "fc" : "table", Dataset = table.Dataset });
                WriteCatalog();
            }
        }

        public override void Delete(string name)
        {
            var entry = Find(name);
            if (entry == null) { System.IO.File.Delete(RasterPath(name)); return; }
            _catalog.Remove(entry);
            WriteCatalog();
            System.IO.File.Delete(File(entry.Name, ".json"));
        }
    }

    /// <summary>Geometry values of the JSON store: the geometry type and its parts of [x, y] vertices.</summary>
    internal static class Geometries
    {
        /// <summary>
        /// Only X and Y of each vertex are written, so a class whose GeometryDef has HasZ keeps no
        /// Z values in this store, unlike a file geodatabase.
        /// </summary>
        public static JObject Write(GeometryBase g) => new JObject
        {
            ["t"] = (int)g.GeometryType,
            ["p"] = new JArray(g.Parts.Select(p => new JArray(p.Select(v => new JArray(v.X, v.Y))))),
        };
        public static GeometryBase Read(JObject json, ISpatialReference sr)
        {
            GeometryBase g;
            switch ((esriGeometryType)(int)json["t"])
            {
                case esriGeometryType.esriGeometryPoint: g = new PointClass(); break;
                case esriGeometryType.esriGeometryMultipoint: g = new MultipointClass(); break;
                case esriGeometryType.esriGeometryPolyline: g = new PolylineClass(); break;
                default: g = new PolygonClass(); break;
            }
            g.Parts = json["p"].Select(p => p.Select(v => new V((double)v[0], (double)v[1])).ToList()).ToList();
            g.Sr = sr;
            return g;
        }
    }

    internal sealed class ShapefileStore : Store
    {
        /// <summary>Chinese field names fit the ten bytes of a dBASE field name in GBK, as ArcGIS writes them.</summary>
        static readonly Encoding Encoding = GetEncoding();
        /// <summary>
        /// On .NET Core, code page 936 exists only once a code-pages encoding provider is
        /// registered; otherwise UTF-8 is used. A Chinese character then takes three bytes instead
        /// of GBK's two, so CheckField cuts such a name to three characters instead of five.
        /// </summary>
        static Encoding GetEncoding() { try { return Encoding.GetEncoding(936); } catch { return Encoding.UTF8; } }

        public ShapefileStore(string path) : base(path) { }

        /// <summary>A shapefile or dBASE table is named with or without its extension.</summary>
        public override string Normalize(string name)
        {
            string extension = System.IO.Path.GetExtension(name).ToLowerInvariant();
            return extension == ".shp" || extension == ".dbf" ? System.IO.Path.GetFileNameWithoutExtension(name) : name;
        }

        public override IEnumerable<(string name, string kind, string dataset)> List()
        {
            var shapes = Directory.GetFiles(Path, "*.shp").Select(f => System.IO.Path.GetFileNameWithoutExtension(f)).ToList();
            var tables = Directory.GetFiles(Path, "*.dbf").Select(f => System.IO.Path.GetFileNameWithoutExtension(f)).Where(n => !shapes.Contains(n));
            return shapes.Select(n => (n, "fc", (string)null)).Concat(tables.Select(n => (n, "table", (string)null))).Concat(Rasters()).ToList();
        }

        public override void Prepare(TableData table, List<FieldClass> given)
        {
            var fields = new List<FieldClass> { Oid("FID") };
            var shape = given.FirstOrDefault(f => f.Type == esriFieldType.esriFieldTypeGeometry);
            if (shape != null) fields.Add(shape);
            foreach (var f in given.Where(f => f.Type != esriFieldType.esriFieldTypeOID && f.Type != esriFieldType.esriFieldTypeGeometry))
            {
                CheckField(f);
                f.Editable = true; f.Required = false;
                fields.Add(f);
            }
            // A shapefile has at least one attribute; ArcGIS adds Id.
            if (fields.Count == (shape == null ? 1 : 2)) fields.Add(new FieldClass { Name = "Id", AliasName = "Id", Type = esriFieldType.esriFieldTypeInteger, Length = 6, Precision = 6 });
            table.Fields = fields;
        }

        public override void CheckField(FieldClass field)
        {
            // dBASE field names hold ten bytes; longer names are cut as ArcGIS cuts them.
            while (Encoding.GetByteCount(field.Name) > 10) field.Name = field.Name.Substring(0, field.Name.Length - 1);
        }

        public override TableData Load(string name)
        {
            string shp = File(name, ".shp"), dbf = File(name, ".dbf");
            var table = new TableData { Name = name, IsFeatureClass = System.IO.File.Exists(shp) };
            table.Fields.Add(Oid("FID"));
            List<DbfField> dbfFields;
            using (var reader = new DbfReader(dbf, Encoding)) dbfFields = reader.Fields.ToList();
            IEnumerable<(NetTopologySuite.Geometries.Geometry, IAttributesTable)> records;
            if (table.IsFeatureClass)
            {
                var type = Shapefile.GetShapeType(shp);
                var sr = SpatialReferences.FromPrj(File(name, ".prj"));
                table.Fields.Add(new FieldClass
                {
                    Name = "Shape", AliasName = "Shape", Type = esriFieldType.esriFieldTypeGeometry, Required = true,
                    GeometryDef = new GeometryDefClass { GeometryType = GeometryTypeOf(type), SpatialReference = sr, HasZ = type.ToString().EndsWith("Z") },
                });
                records = Shapefile.ReadAllFeatures(shp, new ShapefileReaderOptions { Encoding = Encoding }).Select(f => (f.Geometry, f.Attributes)).ToList();
            }
            else
            {
                var rows = new List<(NetTopologySuite.Geometries.Geometry, IAttributesTable)>();
                using (var reader = new DbfReader(dbf, Encoding)) foreach (var record in reader) rows.Add((null, record));
                records = rows;
            }
            foreach (var f in dbfFields) table.Fields.Add(FieldOf(f));
            int oid = 0;
            foreach (var (geometry, attributes) in records)
            {
                var values = table.EmptyValues();
                values[0] = oid;
                if (table.IsFeatureClass && geometry != null && !geometry.IsEmpty) values[1] = GeometryBase.FromNts(geometry, table.ShapeDef.SpatialReference);
                for (int i = 0; i < dbfFields.Count; i++)
                {
                    var value = attributes.Exists(dbfFields[i].Name) ? attributes[dbfFields[i].Name] : null;
                    var field = table.Fields[table.Fields.Count - dbfFields.Count + i];
                    values[table.Fields.Count - dbfFields.Count + i] = value is string s && field.Type != esriFieldType.esriFieldTypeString && s.Trim() == "" ? DBNull.Value : field.Convert(value);
                }
                table.Rows[oid++] = values;
            }
            table.NextOid = oid;
            return table;
        }

        static esriGeometryType GeometryTypeOf(ShapeType type)
        {
            string name = type.ToString();
            if (name.StartsWith("MultiPoint")) return esriGeometryType.esriGeometryMultipoint;
            if (name.StartsWith("Point")) return esriGeometryType.esriGeometryPoint;
            if (name.StartsWith("PolyLine")) return esriGeometryType.esriGeometryPolyline;
            return esriGeometryType.esriGeometryPolygon;
        }

        static FieldClass FieldOf(DbfField f)
        {
            var field = new FieldClass { Name = f.Name, AliasName = f.Name, Length = f.Length, Precision = f.Length, Scale = f.NumericScale };
            switch (f.FieldType)
            {
                case DbfType.Character: field.Type = esriFieldType.esriFieldTypeString; break;
                case DbfType.Date: field.Type = esriFieldType.esriFieldTypeDate; break;
                case DbfType.Float: field.Type = esriFieldType.esriFieldTypeSingle; break;
                case DbfType.Numeric:
                    field.Type = f.NumericScale > 0 || f.Length > 9 ? esriFieldType.esriFieldTypeDouble
                        : f.Length <= 4 ? esriFieldType.esriFieldTypeSmallInteger : esriFieldType.esriFieldTypeInteger;
                    break;
                default: field.Type = esriFieldType.esriFieldTypeSmallInteger; break;
            }
            if (field.Type != esriFieldType.esriFieldTypeString) field.Length = 0;
            return field;
        }

        static DbfField DbfOf(FieldClass f)
        {
            switch (f.Type)
            {
                case esriFieldType.esriFieldTypeString: return new DbfCharacterField(f.Name, f.Length > 0 ? Math.Min(f.Length, 254) : 254);
                case esriFieldType.esriFieldTypeSmallInteger: return new DbfNumericInt32Field(f.Name, f.Precision > 0 ? Math.Min(f.Precision, 4) : 4);
                case esriFieldType.esriFieldTypeInteger: return new DbfNumericInt32Field(f.Name, f.Precision > 4 ? Math.Min(f.Precision, 9) : 9);
                case esriFieldType.esriFieldTypeSingle: return new DbfFloatField(f.Name, 13, 6);
                case esriFieldType.esriFieldTypeDate: return new DbfDateField(f.Name, 8);
                default: return new DbfNumericDoubleField(f.Name, 19, f.Scale > 0 ? Math.Min(f.Scale, 15) : 11);
            }
        }

        static object DbfValue(FieldClass f, object value)
        {
            if (value == null || value == DBNull.Value) return null;
            switch (f.Type)
            {
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeInteger: return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case esriFieldType.esriFieldTypeString: return Convert.ToString(value, CultureInfo.InvariantCulture);
                case esriFieldType.esriFieldTypeDate: return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                default: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }

        public override void Save(TableData table)
        {
            foreach (var extension in new[] { ".shp", ".shx", ".dbf", ".prj", ".cpg" })
                if (System.IO.File.Exists(File(table.Name, extension))) System.IO.File.Delete(File(table.Name, extension));
            var attributes = table.Fields.Where(f => f.Type != esriFieldType.esriFieldTypeOID && f.Type != esriFieldType.esriFieldTypeGeometry).ToList();
            var indexes = attributes.Select(f => table.Fields.IndexOf(f)).ToList();
            var dbfFields = attributes.Select(DbfOf).ToArray();
            if (!table.IsFeatureClass)
            {
                using (var writer = new DbfWriter(File(table.Name, ".dbf"), dbfFields, Encoding))
                    foreach (var row in table.Rows.Values)
                    {
                        writer.Fields.SetValues(indexes.Select((index, i) => DbfValue(attributes[i], row[index])).ToList());
                        writer.Write();
                    }
                return;
            }
            var def = table.ShapeDef;
            var options = new ShapefileWriterOptions(ShapeTypeOf(def.GeometryType), dbfFields) { Encoding = Encoding, Projection = SpatialReferences.ToWkt(def.SpatialReference) };
            using (var writer = Shapefile.OpenWrite(File(table.Name, ".shp"), options))
                foreach (var row in table.Rows.Values)
                {
                    writer.Geometry = row[table.ShapeIndex] is GeometryBase g && !g.IsEmpty ? g.ToNts() : Empty(def.GeometryType);
                    writer.Fields.SetValues(indexes.Select((index, i) => DbfValue(attributes[i], row[index])).ToList());
                    writer.Write();
                }
        }

        /// <summary>A row with no shape is written as an empty one, a null shape record.</summary>
        static NetTopologySuite.Geometries.Geometry Empty(esriGeometryType type)
        {
            var factory = GeometryBase.Factory;
            switch (type)
            {
                case esriGeometryType.esriGeometryPoint: return factory.CreatePoint();
                case esriGeometryType.esriGeometryMultipoint: return factory.CreateMultiPoint();
                case esriGeometryType.esriGeometryPolyline: return factory.CreateMultiLineString();
                default: return factory.CreateMultiPolygon();
            }
        }

        static ShapeType ShapeTypeOf(esriGeometryType type)
        {
            switch (type)
            {
                case esriGeometryType.esriGeometryPoint: return ShapeType.Point;
                case esriGeometryType.esriGeometryMultipoint: return ShapeType.MultiPoint;
                case esriGeometryType.esriGeometryPolyline: return ShapeType.PolyLine;
                default: return ShapeType.Polygon;
            }
        }

        public override void Delete(string name)
        {
            foreach (var extension in new[] { ".shp", ".shx", ".dbf", ".prj", ".cpg", ".asc" })
                if (System.IO.File.Exists(File(name, extension))) System.IO.File.Delete(File(name, extension));
        }
    }
}
