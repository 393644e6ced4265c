/*
 * Shared test helpers: a single ArcMap instance for the run, geographic references by factory
 * code, polygon rings from coordinate pairs, and feature classes made through IxriNex.
 */
using System;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

public static class Support
{
    static MxApplicationClass _app;

    /// <summary>One ArcMap for the run: the add-in keeps the first hook it is given.</summary>
    public static MxApplicationClass ArcMap
    {
        get
        {
            // The add-in is loaded from Config.esriaddinx in the test output folder on first use
            // only.
            if (_app != null) return _app;
            _app = new MxApplicationClass();
            _app.LoadAddIn(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.esriaddinx"));
            return _app;
        }
    }

    public static ISpatialReference Gcs(int code) => new SpatialReferenceEnvironmentClass().CreateGeographicCoordinateSystem(code);

    public static IGeometry Ring(params (double x, double y)[] xy)
    {
        // Builds one ring with no spatial reference; callers add more rings through
        // IGeometryCollection.
        IPointCollection points = new PolygonClass();
        foreach (var (x, y) in xy) points.AddPoint(Data.Pt(x, y));
        return (IGeometry)points;
    }

    /// <summary>A feature class made through IxriNex with string fields.</summary>
    public static IFeatureClass FeatureClass(string path, esriGeometryType type, ISpatialReference sr, params string[] fields)
    {
        // A failed creation throws with IxriNex's message, while field errors are ignored. Each
        // name becomes a nullable string field of length 5, and the class is reopened by path
        // afterwards.
        var fc = IxriNex.FeatureClass.CreatEmptyFeatureClass(path, sr, type, out string msg) ?? throw new InvalidOperationException(msg);
        foreach (var name in fields)
            IxriNex.Field.AddField(path, new IxriNex.Field.FieldParamDto { 字段名称 = name, 字段别名 = name, 字段类型 = esriFieldType.esriFieldTypeString, 字段长度 = 5, 允许为空 = true }, out msg);
        return IxriNex.FeatureClass.GetFeatureClassByPath(path);
    }
}
