// Stand-in for ArcObjects' field, filter and statistics classes (ArcObjects cannot be had here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public class FieldClass : IField, IFieldEdit
    {
        public string Name { get; set; }
        public string AliasName { get; set; }
        public esriFieldType Type { get; set; }
        public bool Editable { get; set; } = true;
        public bool Required { get; set; }
        public bool IsNullable { get; set; } = true;
        public int Length { get; set; }
        public int Precision { get; set; }
        public int Scale { get; set; }
        public IGeometryDef GeometryDef { get; set; }

        public string Name_2 { set => Name = value; }
        public esriFieldType Type_2
        {
            set
            {
                Type = value;
                // The object id is kept by the database itself and the shape is required.
                if (value == esriFieldType.esriFieldTypeOID) { Editable = false; Required = true; IsNullable = false; }
                if (value == esriFieldType.esriFieldTypeGeometry) Required = true;
            }
        }
        public IGeometryDef GeometryDef_2 { set => GeometryDef = value; }
        public string AliasName_2 { set => AliasName = value; }
        public int Length_2 { set => Length = value; }
        public int Precision_2 { set => Precision = value; }
        public int Scale_2 { set => Scale = value; }
        public bool IsNullable_2 { set => IsNullable = value; }

        internal FieldClass Copy()
        {
            var copy = (FieldClass)MemberwiseClone();
            if (GeometryDef is GeometryDefClass def) copy.GeometryDef = new GeometryDefClass { GeometryType = def.GeometryType, SpatialReference = def.SpatialReference, HasZ = def.HasZ };
            return copy;
        }
        internal static FieldClass Of(IField field) => field as FieldClass ?? throw new ArgumentException("Unsupported field object.");

        /// <summary>A value converted to what this field stores; a value it cannot take throws.</summary>
        internal object Convert(object value)
        {
            if (value == null || value == DBNull.Value) return DBNull.Value;
            var culture = CultureInfo.InvariantCulture;
            switch (Type)
            {
                case esriFieldType.esriFieldTypeSmallInteger: return System.Convert.ToInt16(value, culture);
                case esriFieldType.esriFieldTypeInteger: return System.Convert.ToInt32(value, culture);
                case esriFieldType.esriFieldTypeSingle: return System.Convert.ToSingle(value, culture);
                case esriFieldType.esriFieldTypeDouble: return System.Convert.ToDouble(value, culture);
                case esriFieldType.esriFieldTypeDate: return System.Convert.ToDateTime(value, culture);
                case esriFieldType.esriFieldTypeString:
                    string text = System.Convert.ToString(value, culture);
                    if (Length > 0 && text.Length > Length) throw new ArgumentException("The value of field " + Name + " is longer than " + Length + ".");
                    return text;
                case esriFieldType.esriFieldTypeOID: throw new InvalidOperationException("The object id field cannot be written.");
                case esriFieldType.esriFieldTypeGeometry: return (IGeometry)value;
                default: return value;
            }
        }
    }

    public class FieldsClass : IFields, IFieldsEdit
    {
        internal readonly List<IField> List = new List<IField>();
        public int FieldCount => List.Count;
        public int FindField(string Name) => List.FindIndex(f => string.Equals(f.Name, Name, StringComparison.OrdinalIgnoreCase));
        public IField get_Field(int Index) => List[Index];
        public void AddField(IField Field) { List.Add(Field); }
    }

    public class GeometryDefClass : IGeometryDef, IGeometryDefEdit
    {
        public esriGeometryType GeometryType { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        public bool HasZ { get; set; }
        public esriGeometryType GeometryType_2 { set => GeometryType = value; }
        public ISpatialReference SpatialReference_2 { set => SpatialReference = value; }
    }

    public class QueryFilterClass : IQueryFilter
    {
        public string WhereClause { get; set; } = "";
        public string SubFields { get; set; } = "*";
    }

    public class SpatialFilterClass : QueryFilterClass, ISpatialFilter
    {
        public IGeometry Geometry { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; }
    }

    /// <summary>Unique values and the sum of one field over the rows of a cursor.</summary>
    public class DataStatisticsClass : IDataStatistics, IStatisticsResults
    {
        List<object> _values;
        public string Field { get; set; }
        public ICursor Cursor { get; set; }

        List<object> Values()
        {
            if (_values != null) return _values;
            _values = new List<object>();
            IRow row;
            while ((row = Cursor.NextRow()) != null)
            {
                int index = row.Table.FindField(Field);
                if (index < 0) throw new ArgumentException("Field not found: " + Field);
                var value = row.get_Value(index);
                if (value != DBNull.Value) _values.Add(value);
            }
            return _values;
        }
        public IEnumerator UniqueValues => Values().Distinct().OrderBy(v => v).ToList().GetEnumerator();
        public int UniqueValueCount => Values().Distinct().Count();
        /// <summary>
        /// Of the results this stub gives only Sum, while ArcObjects' IStatisticsResults also gives
        /// Count, Minimum, Maximum, Mean and StandardDeviation.
        /// </summary>
        public IStatisticsResults Statistics => this;
        public double Sum => Values().Sum(v => System.Convert.ToDouble(v, CultureInfo.InvariantCulture));
    }
}
