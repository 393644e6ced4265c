/*
 * Edits records of a geodatabase feature class opened by path: builds field rows for a form,
 * validates and converts them, builds point, polyline or polygon geometry from a JSON list of
 * lng/lat objects, and stores or deletes features. Every write runs through ExecuteEdit as one
 * edit operation. Each public method opens the feature class through GeoWorkBLL and releases its
 * COM objects in finally blocks. SaveGeometry calls BuildGeometry, which projects each vertex and,
 * for polygons, runs ValidateRing to reject rings with no area or with crossings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using BaseGeoDataOnline.DTO;
using BaseGeoDataOnline.Helper;
using BaseGeoDataOnline.PUBLIC;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Newtonsoft.Json.Linq;

namespace BaseGeoDataOnline.BLL {
public static class RecordRepository {
    /// <summary>
    /// Appends a timestamped stage marker to the file named by GEOBASEDATA_DIAGNOSTICS. It does
    /// nothing when the variable is unset, and it swallows write errors so tracing cannot fail an
    /// edit.
    /// </summary>
    private static void Trace(string stage)
    {
        var path=Environment.GetEnvironmentVariable("GEOBASEDATA_DIAGNOSTICS");
        if(string.IsNullOrEmpty(path)) return;
        try{File.AppendAllText(path,DateTime.Now.ToString("O")+" "+stage+Environment.NewLine);}catch{}
    }
/// <summary>
/// Reuses an edit session that is already open and leaves it open; otherwise it starts a session
/// here and saves it on success. On any exception it aborts the open operation, stops a session it
/// started without saving, and rethrows.
/// </summary>
public static void ExecuteEdit(IFeatureClass fc, Action action) {
    NativeRuntimeOutput.EnsureConfigured();
    var we=(IWorkspaceEdit)((IDataset)fc).Workspace;
    bool ownEdit=!we.IsBeingEdited();
    bool op=false;
    // Operations cannot be nested, so this fails before anything is changed.
    if(we is IWorkspaceEdit2 w2 && w2.IsInEditOperation) throw new InvalidOperationException("ArcMap 正在进行编辑操作，请先完成后再试。");
    try{
        if(ownEdit) { Trace("start editing"); we.StartEditing(false); Trace("editing started"); }
        we.StartEditOperation(); op=true; action(); we.StopEditOperation(); op=false;
        if(ownEdit) we.StopEditing(true);
    } catch { if(op) we.AbortEditOperation(); if(ownEdit && we.IsBeingEdited()) we.StopEditing(false); throw; }
}

static bool Editable(IField field, IFeatureClass fc) {
    return field.Editable && field.Name != fc.ShapeFieldName
        && field.Type != esriFieldType.esriFieldTypeGeometry
        && field.Type != esriFieldType.esriFieldTypeOID
        && field.Type != esriFieldType.esriFieldTypeRaster
        && field.Type != esriFieldType.esriFieldTypeBlob;
}

/// <summary>
/// With id, the values come from that feature and read-only fields stay in the list. Without id,
/// only editable fields are listed, and their values come from poi through the field mapping or
/// default to DBNull.
/// </summary>
public static List<FieldAndValueDto> ReadFields(string path, int? id, ShowPoiDto poi=null) {
    var fc=GeoWorkBLL.GetFeatureClassByPath(path);
    IFeature feature=null;
    try{
        if(id.HasValue) feature=fc.GetFeature(id.Value);
        var rows=new List<FieldAndValueDto>();
        for(int i=0;i<fc.Fields.FieldCount;i++) {
            IField field=fc.Fields.Field[i];
            if(field.Type==esriFieldType.esriFieldTypeGeometry) continue;
            bool editable=Editable(field,fc);
            if(!id.HasValue && !editable) continue;
            // Params.fieldName maps to the POI name property by default. A saved mapping for the
            // same field overrides it, even with an empty string.
            string mapped = poi!=null && field.Name==Params.fieldName ? "名称" : "";
            var savedMapping=Params.FieldAndValueDtos==null ? null : Params.FieldAndValueDtos.FirstOrDefault(f=>f.字段名称==field.Name);
            if(poi!=null && savedMapping!=null) mapped=savedMapping.对应Poi字段 ?? "";
            // 序号 is the raw field index, so skipped geometry fields leave gaps in the numbering.
            rows.Add(new FieldAndValueDto{序号=i,字段名称=field.Name,IsReadOnly=!editable,
                对应Poi字段=mapped,
                字段值= feature!=null ? feature.Value[i] : poi!=null && mapped!="" ? PropertyHelper.GetPropertyByName(poi,mapped) : DBNull.Value});
        }
        return rows;
    }finally{
        if (feature != null && System.Runtime.InteropServices.Marshal.IsComObject(feature)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feature);
        if (fc != null && System.Runtime.InteropServices.Marshal.IsComObject(fc)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fc);
    }
}

/// <summary>
/// Converts with the current culture. Null, DBNull, or "" for a non-string field becomes DBNull
/// when the field is nullable, otherwise "" for strings and 0 for other types. Example: "" for a
/// non-nullable integer gives 0, and "abc" for an integer throws with the field name in the
/// message.
/// </summary>
static object ConvertValue(object value, IField field) {
    if(value==null || value==DBNull.Value || (value is string && (string)value=="" && field.Type!=esriFieldType.esriFieldTypeString))
        return field.IsNullable ? (object)DBNull.Value : field.Type==esriFieldType.esriFieldTypeString ? "" : (object)0;
    var text=Convert.ToString(value,CultureInfo.CurrentCulture);
    try{
        switch(field.Type) {
        case esriFieldType.esriFieldTypeSmallInteger: return Convert.ToInt16(value,CultureInfo.CurrentCulture);
        case esriFieldType.esriFieldTypeInteger: return Convert.ToInt32(value,CultureInfo.CurrentCulture);
        case esriFieldType.esriFieldTypeSingle: return Convert.ToSingle(value,CultureInfo.CurrentCulture);
        case esriFieldType.esriFieldTypeDouble: return Convert.ToDouble(value,CultureInfo.CurrentCulture);
        case esriFieldType.esriFieldTypeDate: return Convert.ToDateTime(value,CultureInfo.CurrentCulture);
        case esriFieldType.esriFieldTypeString:
            // The length is checked only when it is positive.
            if(field.Length>0 && text.Length>field.Length) throw new FormatException("文本长度超过 "+field.Length);
            return text;
        default: return value;
        }
    } catch(Exception ex) { throw new InvalidOperationException("字段“"+field.Name+"”的值无效："+ex.Message); }
}

/// <summary>
/// Dry-runs ConvertValue so bad input is reported before any edit starts. The converted values are
/// discarded, and rows whose field is not found are ignored.
/// </summary>
public static void ValidateFields(string path, List<FieldAndValueDto> rows) {
    var fc=GeoWorkBLL.GetFeatureClassByPath(path);
    try{
        foreach(var row in rows.Where(r=>!r.IsReadOnly)) {
            int index=fc.FindField(row.字段名称);
            if(index>=0) ConvertValue(row.字段值,fc.Fields.Field[index]);
        }
    }finally{ if (fc != null && System.Runtime.InteropServices.Marshal.IsComObject(fc)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fc); }
}

/// <summary>
/// Also rechecks Editable, so a row whose IsReadOnly was cleared still cannot write a protected
/// column.
/// </summary>
static void Apply(IFeatureClass fc, IFeature feature, List<FieldAndValueDto> rows) {
    foreach(var row in rows.Where(r=>!r.IsReadOnly)) {
        int index=fc.FindField(row.字段名称);
        if(index<0) continue;
        IField field=fc.Fields.Field[index];
        if(!Editable(field,fc)) continue;
        feature.Value[index]=ConvertValue(row.字段值,field);
    }
}

/// <summary>
/// Apply runs inside the operation, so one bad value aborts the whole update.
/// </summary>
public static void UpdateAttributes(string path, int id, List<FieldAndValueDto> fields) {
    var fc=GeoWorkBLL.GetFeatureClassByPath(path);
    IFeature feature=null;
    try{ ExecuteEdit(fc,()=>{ feature=fc.GetFeature(id); Apply(fc,feature,fields); feature.Store(); }); }
    finally{ if (feature != null && System.Runtime.InteropServices.Marshal.IsComObject(feature)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feature); if (fc != null && System.Runtime.InteropServices.Marshal.IsComObject(fc)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fc); }
}

/// <summary>
/// Creates a feature when existingId is null, otherwise replaces that feature's shape, and returns
/// the stored OID. Attribute rows apply only to new features.
/// </summary>
public static int SaveGeometry(string path, int? existingId, string type, string coordinates, List<FieldAndValueDto> fields) {
    var fc=GeoWorkBLL.GetFeatureClassByPath(path);
    IFeature feature=null;
    IGeometry geometry=null;
    try{
        if(MapDataLoader.DrawingType(fc.ShapeType)!=type) throw new InvalidOperationException("绘制类型与当前记录图层不一致。");
        Trace("BuildGeometry "+type);
        geometry=BuildGeometry(type,coordinates,((IGeoDataset)fc).SpatialReference);
        Trace("BuildGeometry complete");
        // For the displayed layer, the change is added to the display cost and checked before
        // saving. Example: redrawing 10 vertices as 12 adds 2 vertices and 128 bytes. A new
        // 5-vertex polygon adds 1 feature, 5 vertices, 1 complex feature and 320 bytes.
        if(path==Params.featurePath) {
            int nextVertices=geometry is IPointCollection ? ((IPointCollection)geometry).PointCount : 1;
            int oldVertices=0;
            if(existingId.HasValue) { var old=fc.GetFeature(existingId.Value); var g=old.ShapeCopy; try{ oldVertices=g==null || g.IsEmpty ? 0 : g is IPointCollection ? ((IPointCollection)g).PointCount : 1; } finally { if (g != null && System.Runtime.InteropServices.Marshal.IsComObject(g)) System.Runtime.InteropServices.Marshal.ReleaseComObject(g); if (old != null && System.Runtime.InteropServices.Marshal.IsComObject(old)) System.Runtime.InteropServices.Marshal.ReleaseComObject(old); }}
            int vertexDelta=nextVertices-oldVertices;
            MapLoadPolicy.Validate(Params.DisplayCost.Plus(new MapLoadCost{Features=existingId.HasValue?0:1,Vertices=vertexDelta,ComplexFeatures=existingId.HasValue || type=="point" ? 0 : 1,Bytes=Math.Max(0,vertexDelta)*64}));
        }
        int savedId=-1;
        ExecuteEdit(fc,()=>{
            feature=existingId.HasValue ? fc.GetFeature(existingId.Value) : fc.CreateFeature();
            Trace("assign shape");
            feature.Shape=geometry;
            if(!existingId.HasValue && fields!=null) Apply(fc,feature,fields);
            Trace("store feature");
            feature.Store();
            savedId=feature.OID;
            Trace("store complete");
        });
        return savedId;
    }finally{
        if (geometry != null && System.Runtime.InteropServices.Marshal.IsComObject(geometry)) System.Runtime.InteropServices.Marshal.ReleaseComObject(geometry);
        if (feature != null && System.Runtime.InteropServices.Marshal.IsComObject(feature)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feature);
        if (fc != null && System.Runtime.InteropServices.Marshal.IsComObject(fc)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fc);
    }
}

/// <summary>
/// The caller owns the returned geometry. Counts are checked on the raw array, but consecutive
/// duplicates are dropped later, so polylines and polygons are checked again after that.
/// </summary>
public static IGeometry BuildGeometry(string type, string json, ISpatialReference spatialReference) {
    NativeRuntimeOutput.EnsureConfigured();
    if(type!="point" && type!="polyline" && type!="polygon") throw new InvalidOperationException("不支持的绘制类型。");
    var raw=JArray.Parse(json);
    int minimum=type=="point" ? 1 : type=="polyline" ? 2 : 3;
    if(raw.Count<minimum) throw new InvalidOperationException("绘制顶点不足。");
    if(raw.Count>MapLoadPolicy.MaxFeatureVertices) throw new InvalidOperationException("单个要素不能超过 2 万个顶点。");
    IGeometry result=type=="point" ? (IGeometry)new PointClass() : type=="polyline" ? (IGeometry)new PolylineClass() : new PolygonClass();
    result.SpatialReference=spatialReference;
    var points=new List<GeoJSON.Net.Geometry.Position>();
    try{
        var wgs84=GeoWorkBLL.GetSpatialReferenceByWKID(4326);
        try{
            foreach(JToken item in raw) {
                double lng=(double)item["lng"], lat=(double)item["lat"];
                if(double.IsNaN(lng)||double.IsNaN(lat)||
                   double.IsInfinity(lng)||double.IsInfinity(lat)||
                   lng<-180||lng>180||lat<-90||lat>90) throw new InvalidOperationException("无效的绘制坐标。");
                var projected=TransProjectHelper.GeographicToProjected(
                    wgs84,spatialReference,TransProjectHelper.Bd09_To_Wgs84(
                        new GeoJSON.Net.Geometry.Position(lat,lng)));
                // A point uses only the first vertex.
                if(type=="point") { ((IPoint)result).PutCoords(projected.Longitude,projected.Latitude); break; }
                if(points.Count==0 || points[points.Count-1].Longitude!=projected.Longitude || points[points.Count-1].Latitude!=projected.Latitude) points.Add(projected);
            }
        }
        finally{ if (wgs84 != null && System.Runtime.InteropServices.Marshal.IsComObject(wgs84)) System.Runtime.InteropServices.Marshal.ReleaseComObject(wgs84); }
        if(type=="polygon") {
            // A closing vertex that repeats the first is dropped because ring.Close adds the
            // closure back. Example: A,B,C,A becomes A,B,C.
            if(points.Count>1 && points[0].Longitude==points[points.Count-1].Longitude && points[0].Latitude==points[points.Count-1].Latitude) points.RemoveAt(points.Count-1);
            ValidateRing(points);
            var ring=new RingClass();
            try{
                foreach(var position in points) AddPosition(ring,position);
                ring.Close();
                // Forces exterior orientation, whichever direction the ring was drawn.
                if(!ring.IsExterior) ring.ReverseOrientation();
                ((IGeometryCollection)result).AddGeometry(ring,Type.Missing,Type.Missing);
                ((ITopologicalOperator2)result).IsKnownSimple=true;
            }finally{ if (ring != null && System.Runtime.InteropServices.Marshal.IsComObject(ring)) System.Runtime.InteropServices.Marshal.ReleaseComObject(ring); }
        }
        else if(type=="polyline") { if(points.Count<2) throw new InvalidOperationException("折线至少需要两个不同的点。"); foreach(var position in points) AddPosition((IPointCollection)result,position); }
    } catch { if (result != null && System.Runtime.InteropServices.Marshal.IsComObject(result)) System.Runtime.InteropServices.Marshal.ReleaseComObject(result); throw; }
    return result;
}

static void AddPosition(IPointCollection points, GeoJSON.Net.Geometry.Position position) {
    IPoint value=new PointClass(); value.PutCoords(position.Longitude,position.Latitude);
    try{ points.AddPoint(value,Type.Missing,Type.Missing); }
    finally{ if (value != null && System.Runtime.InteropServices.Marshal.IsComObject(value)) System.Runtime.InteropServices.Marshal.ReleaseComObject(value); }
}

/// <summary>
/// Twice the signed area of triangle a,b,c: positive when c is left of a→b, negative when right,
/// near zero when collinear.
/// </summary>
static double Cross(GeoJSON.Net.Geometry.Position a,GeoJSON.Net.Geometry.Position b,GeoJSON.Net.Geometry.Position c) {
    return (b.Longitude-a.Longitude)*(c.Latitude-a.Latitude)-(b.Latitude-a.Latitude)*(c.Longitude-a.Longitude);
}

/// <summary>
/// The tolerance scales with the squared span. Example: a span of 100 gives 100*100*1e-12 = 1e-8,
/// with a floor of 1e-24.
/// </summary>
static void ValidateRing(List<GeoJSON.Net.Geometry.Position> points) {
    if(points.Count<3) throw new InvalidOperationException("多边形至少需要三个不同的点。");
    double minLng=points.Min(p=>p.Longitude),minLat=points.Min(p=>p.Latitude);
    double scale=Math.Max(points.Max(p=>p.Longitude)-minLng,points.Max(p=>p.Latitude)-minLat);
    double epsilon=Math.Max(1e-24,scale*scale*1e-12);
    double twiceArea=0;
    // A fan of triangles from vertex 0 gives twice the area. If all points coincide, both the sum
    // and scale are 0 and this throws, so cell below is never 0.
    for(int i=1;i+1<points.Count;i++) twiceArea+=Cross(points[0],points[i],points[i+1]);
    if(Math.Abs(twiceArea)<=epsilon) throw new InvalidOperationException("多边形没有有效面积或轮廓交叉，请重新绘制。");

    // Example: 16 points over a span of 8 give cells of size 2. Each edge is tested only against
    // earlier edges that share a cell and is added afterwards, so each pair is tested once.
    double cell=scale/Math.Max(1,Math.Sqrt(points.Count));
    var index=new Dictionary<long,List<int>>();
    var timer=System.Diagnostics.Stopwatch.StartNew();
    int work=0;
    for(int edge=0;edge<points.Count;edge++) {
        var a=points[edge]; var b=points[(edge+1)%points.Count];
        var seen=new HashSet<int>();
        int x0=(int)Math.Floor((Math.Min(a.Longitude,b.Longitude)-minLng)/cell);
        int x1=(int)Math.Floor((Math.Max(a.Longitude,b.Longitude)-minLng)/cell);
        int y0=(int)Math.Floor((Math.Min(a.Latitude,b.Latitude)-minLat)/cell);
        int y1=(int)Math.Floor((Math.Max(a.Latitude,b.Latitude)-minLat)/cell);
        for(int cx=x0;cx<=x1;cx++) for(int cy=y0;cy<=y1;cy++) {
            // Reads the stopwatch every 256 steps and gives up after 500 ms.
            if(++work%256==0 && timer.ElapsedMilliseconds>500) throw new InvalidOperationException("多边形轮廓过于复杂，请减少顶点后重新绘制。");
            // The uint cast keeps y from sign-extending over the x half of the key.
            var key=((long)cx<<32)|(uint)cy;
            List<int> bucket;
            if(!index.TryGetValue(key,out bucket)) index.Add(key,bucket=new List<int>());
            // Skips the previous edge and, for the last edge, edge 0, because they share a vertex
            // with this edge. The seen set stops an edge that shares several cells from being
            // retested.
            foreach(int other in bucket) if(other!=edge-1 && !(edge==points.Count-1 && other==0) && seen.Add(other)) {
                if(++work%256==0 && timer.ElapsedMilliseconds>500) throw new InvalidOperationException("多边形轮廓过于复杂，请减少顶点后重新绘制。");
                var c=points[other]; var d=points[(other+1)%points.Count];
                if(Math.Max(a.Longitude,b.Longitude)<Math.Min(c.Longitude,d.Longitude)
                   || Math.Min(a.Longitude,b.Longitude)>Math.Max(c.Longitude,d.Longitude)
                   || Math.Max(a.Latitude,b.Latitude)<Math.Min(c.Latitude,d.Latitude)
                   || Math.Min(a.Latitude,b.Latitude)>Math.Max(c.Latitude,d.Latitude)) continue;
                double d1=Cross(a,b,c),d2=Cross(a,b,d),d3=Cross(c,d,a),d4=Cross(c,d,b);
                // Each segment's endpoints lie on opposite sides of, or on, the other's line
                // within epsilon, so both crossings and touches are rejected.
                if((d1>=-epsilon&&d2<=epsilon || d2>=-epsilon&&d1<=epsilon) &&
                   (d3>=-epsilon&&d4<=epsilon || d4>=-epsilon&&d3<=epsilon))
                    throw new InvalidOperationException("多边形轮廓不能自交或自接触，请重新绘制。");
            }
            bucket.Add(edge);
        }
    }
}

public static void Delete(string path, int id) {
    var fc=GeoWorkBLL.GetFeatureClassByPath(path);
    IFeature feature=null;
    try{ ExecuteEdit(fc,()=>{ feature=fc.GetFeature(id); feature.Delete(); }); }
    finally{ if (feature != null && System.Runtime.InteropServices.Marshal.IsComObject(feature)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feature); if (fc != null && System.Runtime.InteropServices.Marshal.IsComObject(fc)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fc); }
}
} }
