/*
 * Shared helpers for the tests, which turn off parallel test runs for the whole assembly. The
 * helpers build ArcObjects points and polygons, write shapefiles with NetTopologySuite apart from
 * the library, and make feature classes, tables and rows through the library. Feature classes are
 * reopened by path after their fields are added. Timer-driven helpers find a WinForms dialog once
 * it is visible and act on it, so a test can answer a modal dialog while that dialog's own message
 * loop runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.Features;
using NetTopologySuite.IO.Esri;
using Nts = NetTopologySuite.Geometries;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Data
{
    public const string Wgs84Prj = "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";
    public const string Cgcs2000Gk117Prj = "PROJCS[\"CGCS2000_3_Degree_GK_CM_117E\",GEOGCS[\"GCS_China_Geodetic_Coordinate_System_2000\",DATUM[\"D_China_2000\",SPHEROID[\"CGCS2000\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Gauss_Kruger\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",117.0],PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
    /// <summary>
    /// The factory is built with default settings and is shared by every NetTopologySuite geometry
    /// made here.
    /// </summary>
    static readonly Nts.GeometryFactory F = new Nts.GeometryFactory();

    /// <summary>
    /// Each access creates a new WGS 84 geographic spatial reference, well-known ID 4326.
    /// </summary>
    public static ISpatialReference Wgs84 => new SpatialReferenceEnvironmentClass().CreateGeographicCoordinateSystem(4326);

    public static IPoint Pt(double x, double y) { IPoint p = new PointClass(); p.PutCoords(x, y); return p; }

    /// <summary>A rectangle whose ring runs clockwise, as ArcObjects orders exterior rings.</summary>
    public static IPolygon Rect(double x0, double y0, double x1, double y1)
    {
        IPointCollection points = new PolygonClass();
        // The ring visits x0,y0, x0,y1, x1,y1 and x1,y0, then repeats the first point to close
        // itself.
        foreach (var p in new[] { Pt(x0, y0), Pt(x0, y1), Pt(x1, y1), Pt(x1, y0), Pt(x0, y0) }) points.AddPoint(p);
        return (IPolygon)points;
    }

    /// <summary>
    /// This ring runs the other way round, from x0,y0 along the bottom edge first, and repeats its
    /// first coordinate to close.
    /// </summary>
    public static Nts.Polygon NtsRect(double x0, double y0, double x1, double y1) =>
        F.CreatePolygon(new[] { new Nts.Coordinate(x0, y0), new Nts.Coordinate(x1, y0), new Nts.Coordinate(x1, y1), new Nts.Coordinate(x0, y1), new Nts.Coordinate(x0, y0) });
    public static Nts.Point NtsPt(double x, double y) => F.CreatePoint(new Nts.Coordinate(x, y));

    /// <summary>Writes a shapefile with NetTopologySuite, not through the library.</summary>
    public static void Shapefile(string path, string prj, params (Nts.Geometry geometry, object attributes)[] rows)
    {
        // The public properties of the anonymous attribute object are read by reflection. Each
        // property name becomes a field name holding that property's value.
        var features = rows.Select(r => (NetTopologySuite.Features.IFeature)new NetTopologySuite.Features.Feature(r.geometry,
            new AttributesTable(r.attributes.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(r.attributes))))).ToList();
        // The target folder is created first so that writing into a new subfolder works.
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
        // The projection text goes into the .prj file, and attributes are written as UTF-8.
        NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(features, path, prj, System.Text.Encoding.UTF8);
    }

    /// <summary>
    /// Reads the feature count straight from disk so tests can check what an edit session really
    /// saved.
    /// </summary>
    public static int ShapefileCountOnDisk(string path) => NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(path).Length;

    /// <summary>A feature class made through the library with the given attribute fields.</summary>
    public static IFeatureClass NewFeatureClass(string path, esriGeometryType type, params (string name, esriFieldType type)[] fields)
    {
        var fc = IxriNex.FeatureClass.CreatEmptyFeatureClass(path, Wgs84, type, out string msg);
        // If creation fails, the test throws with the library's message at setup time.
        if (fc == null) throw new InvalidOperationException(msg);
        foreach (var f in fields)
            IxriNex.Field.AddField(path, new IxriNex.Field.FieldParamDto { 字段名称 = f.name, 字段别名 = f.name, 字段类型 = f.type, 字段长度 = 50, 允许为空 = true }, out msg);
        // The class is reopened by path so the returned object includes the added fields.
        return IxriNex.FeatureClass.GetFeatureClassByPath(path);
    }

    public static int Add(IFeatureClass fc, IGeometry shape, params (string field, object value)[] values)
    {
        var feature = fc.CreateFeature();
        feature.Shape = shape;
        // Values go through the library's SetValue, and Store saves the row. The new object ID is
        // returned so tests can fetch the feature again.
        foreach (var v in values) IxriNex.FieldValue.SetValue(feature, v.field, v.value);
        feature.Store();
        return feature.OID;
    }

    public static ITable NewTable(string path, params (string name, esriFieldType type)[] fields)
    {
        // A failed create throws with the library's message.
        var table = IxriNex.Table.CreatEmptyTable(path, out string msg) ?? throw new InvalidOperationException(msg);
        foreach (var f in fields)
            IxriNex.Field.AddField(table, new IxriNex.Field.FieldParamDto { 字段名称 = f.name, 字段别名 = f.name, 字段类型 = f.type, 字段长度 = 50, 允许为空 = true }, out msg);
        return table;
    }

    public static void AddRow(ITable table, params (string field, object value)[] values)
    {
        // Each call inserts one row through an insert cursor.
        ICursor cursor = table.Insert(true);
        IRowBuffer buffer = table.CreateRowBuffer();
        foreach (var v in values) buffer.set_Value(table.FindField(v.field), v.value);
        cursor.InsertRow(buffer);
    }

    /// <summary>Runs act on the first open form of type T once it shows, from a timer on the dialog's own message loop.</summary>
    public static void WhenShown<T>(Action<T> act) where T : Form => WhenShown(f => f is T, f => act((T)f));

    public static void WhenShown(Func<Form, bool> match, Action<Form> act)
    {
        // The WinForms timer ticks on the UI thread's message loop, so it keeps firing while a
        // modal dialog is shown.
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // The most recently opened visible form that matches is chosen.
            var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && match(f));
            if (form == null) return;
            // The timer is stopped and disposed before act runs, so act runs at most once for each
            // call.
            timer.Stop();
            timer.Dispose();
            act(form);
        };
        timer.Start();
    }

    /// <summary>
    /// The message-box form is recognised only by its type name.
    /// </summary>
    public static bool IsMessageBox(Form f) => f.GetType().Name == "MessageBoxForm";
    /// <summary>
    /// This assumes the form has an AcceptButton and that the button is a Button.
    /// </summary>
    public static void Accept(Form f) => ((Button)f.AcceptButton).PerformClick();

    /// <summary>
    /// Enumerates every descendant control depth-first, listing each control before its children.
    /// </summary>
    public static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
}
