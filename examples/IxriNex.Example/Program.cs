// IxriNex as a caller uses it: a .gdb whose feature class gets its fields from an Excel field spec,
// features copied in from a shapefile with a field mapping, then a count, unique values and a
// nearest distance. Everything is made under examples/out.
using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex;

class Program
{
    static int Main()
    {
        string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "out");
        if (Directory.Exists(root)) Directory.Delete(root, true);
        string shp = root + "\\source\\places.shp", gdb = root + "\\result.gdb\\places", spec = Path.Combine(root, "fields.xlsx");
        ISpatialReference wgs84 = new SpatialReferenceEnvironmentClass().CreateGeographicCoordinateSystem(4326);

        // A shapefile of four places with a name and a kind.
        IFeatureClass source = FeatureClass.CreatEmptyFeatureClass(shp, wgs84, esriGeometryType.esriGeometryPoint, out string msg);
        Field.AddField(shp, new Field.FieldParamDto { 字段名称 = "NAME", 字段别名 = "NAME", 字段类型 = esriFieldType.esriFieldTypeString, 字段长度 = 50, 允许为空 = true }, out msg);
        Field.AddField(shp, new Field.FieldParamDto { 字段名称 = "KIND", 字段别名 = "KIND", 字段类型 = esriFieldType.esriFieldTypeString, 字段长度 = 20, 允许为空 = true }, out msg);
        foreach (var (name, kind, x, y) in new[] { ("Library", "public", 116.30, 39.90), ("Museum", "public", 116.40, 39.92), ("Cafe", "shop", 116.35, 39.95), ("Bakery", "shop", 116.50, 39.99) })
        {
            IFeature feature = source.CreateFeature();
            IPoint point = new PointClass();
            point.PutCoords(x, y);
            feature.Shape = point;
            FieldValue.SetValue(feature, "NAME", name);
            FieldValue.SetValue(feature, "KIND", kind);
            feature.Store();
        }

        // The field spec, written as the template and read back to build the geodatabase class.
        Console.WriteLine(Field.ExportFieldExcelModel(spec, new List<Field.FieldsTableDto>
        {
            new Field.FieldsTableDto { 序号 = "1", 字段名称 = "名称", 字段代码 = "NAME", 字段类型 = "Text", 字段长度 = "50", 约束条件 = "M" },
            new Field.FieldsTableDto { 序号 = "2", 字段名称 = "类型", 字段代码 = "KIND", 字段类型 = "Text", 字段长度 = "20", 约束条件 = "O" },
        }));
        FeatureClass.CreatEmptyFeatureClass(gdb, wgs84, esriGeometryType.esriGeometryPoint, out msg);
        Field.BuildFieldsByExcel(gdb, spec, "Sheet1", out msg);
        Console.WriteLine(msg);

        // Copy with a mapping: each target field takes the source field of the same name.
        Field.SimpleFieldMappings mapping = Field.CreatFieldMappingByFeatureClass(gdb);
        foreach (var pair in mapping.FieldNames) pair.FromFieldName = pair.ToFieldName;
        if (!Feature.CopyFeatures(shp, gdb, mapping, out msg)) { Console.WriteLine(msg); return 1; }

        Console.WriteLine("Features copied: " + TableAndFeatureClass.RecordCount(gdb));
        Console.WriteLine("Kinds: " + string.Join(", ", FieldValue.GetUniqueValue(gdb, "KIND")));
        IPoint here = new PointClass();
        here.PutCoords(116.36, 39.95);
        IFeatureClass target = FeatureClass.GetFeatureClassByPath(gdb);
        double distance = IxriNex.Geometry.FeatureDistance.FindNearestValue(here, target, out object nearest, "NAME");
        Console.WriteLine("Nearest to (116.36, 39.95): " + nearest + " at " + distance.ToString("0.####") + " degrees");
        return 0;
    }
}
