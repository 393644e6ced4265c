' Stand-in for the ArcObjects interop interfaces of ESRI.ArcGIS.esriSystem and ESRI.ArcGIS.Geometry.
' Only the members that the project's code calls are declared; the GUIDs are this stand-in's own.
Imports System.Runtime.InteropServices

Namespace ESRI.ArcGIS.esriSystem
    ''' <summary>
    ''' UID here carries no CoClass attribute, so New UID does not compile against this stub. The
    ''' ArcObjects interop ties UID to UIDClass and allows it.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000001"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface UID
        Property Value As Object
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000002"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IName
        Function Open() As Object
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000003"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IClone
        Function Clone() As IClone
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000004"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IPropertySet
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000005"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IStatisticsResults
        ReadOnly Property Sum As Double
    End Interface

    Public Enum esriUnits
        esriUnknownUnits = 0
    End Enum
End Namespace

Namespace ESRI.ArcGIS.Geometry
    Public Enum esriGeometryType
        esriGeometryNull = 0
        esriGeometryPoint = 1
        esriGeometryMultipoint = 2
        esriGeometryPolyline = 3
        esriGeometryPolygon = 4
        esriGeometryEnvelope = 5
        esriGeometryPath = 6
        esriGeometryRing = 11
        esriGeometryLine = 13
        esriGeometryCircularArc = 14
        esriGeometryBezier3Curve = 15
        esriGeometryEllipticArc = 16
    End Enum

    Public Enum esriGeometryDimension
        esriGeometry1Dimension = 2
        esriGeometry2Dimension = 4
    End Enum

    Public Enum esriSegmentExtension
        esriNoExtension = 0
    End Enum

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000101"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGeometry
        ReadOnly Property GeometryType As esriGeometryType
        ReadOnly Property IsEmpty As Boolean
        Property SpatialReference As ISpatialReference
        ReadOnly Property Envelope As IEnvelope
        Sub Project(newReferenceSystem As ISpatialReference)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000102"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IPoint
        Inherits IGeometry
        Property X As Double
        Property Y As Double
        Sub PutCoords(X As Double, Y As Double)
    End Interface

    ''' <summary>
    ''' The ArcObjects IPolyline inherits IPolycurve and ICurve, which supply Weed and Length. Here
    ''' it inherits IGeometry only, and IPolycurve stands alone.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000103"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IPolyline
        Inherits IGeometry
        ReadOnly Property Length As Double
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000104"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IPolygon
        Inherits IGeometry
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000105"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IPolygon4
        Inherits IPolygon
        ReadOnly Property ExteriorRingBag As IGeometryBag
        ReadOnly Property InteriorRingBag(exteriorRing As IRing) As IGeometryBag
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000106"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IRing
        Inherits IGeometry
        Sub Close()
        ReadOnly Property IsExterior As Boolean
        Sub ReverseOrientation()
    End Interface

    ''' <summary>
    ''' In ArcObjects ILine inherits ISegment, and through it ICurve and IGeometry. Here it inherits
    ''' nothing, so a segment taken from ISegmentCollection.Segment must be cast explicitly to
    ''' ILine.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000107"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ILine
        Property FromPoint As IPoint
        Property ToPoint As IPoint
        Sub PutCoords(from As IPoint, [to] As IPoint)
        Sub QueryPoint(extension As esriSegmentExtension, distanceAlongCurve As Double, asRatio As Boolean, outPoint As IPoint)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000108"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ISegment
        ReadOnly Property GeometryType As esriGeometryType
        ReadOnly Property FromPoint As IPoint
        ReadOnly Property ToPoint As IPoint
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000109"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ISegmentCollection
        ReadOnly Property SegmentCount As Integer
        ReadOnly Property Segment(Index As Integer) As ISegment
        Sub AddSegment(inSegment As ISegment, <[In], [Optional]> ByRef before As Object, <[In], [Optional]> ByRef after As Object)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000010a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IPointCollection
        ReadOnly Property PointCount As Integer
        ReadOnly Property Point(i As Integer) As IPoint
        Sub AddPoint(inPoint As IPoint, <[In], [Optional]> ByRef before As Object, <[In], [Optional]> ByRef after As Object)
        Sub AddPointCollection(newPoints As IPointCollection)
        Sub RemovePoints(Index As Integer, count As Integer)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000010b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGeometryCollection
        ReadOnly Property GeometryCount As Integer
        ReadOnly Property Geometry(Index As Integer) As IGeometry
        Sub AddGeometry(inGeometry As IGeometry, <[In], [Optional]> ByRef before As Object, <[In], [Optional]> ByRef after As Object)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000010c"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IEnumGeometry
        Sub Reset()
        Function [Next]() As IGeometry
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000010d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGeometryBag
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000010e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IEnvelope
        ReadOnly Property XMin As Double
        ReadOnly Property XMax As Double
        ReadOnly Property YMin As Double
        ReadOnly Property YMax As Double
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000010f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IPnt
        ReadOnly Property X As Double
        ReadOnly Property Y As Double
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000110"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ITopologicalOperator
        Function Buffer(distance As Double) As IGeometry
        Function ConvexHull() As IGeometry
        Function Difference(other As IGeometry) As IGeometry
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000111"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ITopologicalOperator2
        Inherits ITopologicalOperator
        Function Intersect(other As IGeometry, resultDimension As esriGeometryDimension) As IGeometry
        WriteOnly Property IsKnownSimple As Boolean
    End Interface

    ''' <summary>
    ''' In ArcObjects ITopologicalOperator3 inherits ITopologicalOperator2, and Simplify belongs to
    ''' ITopologicalOperator. Here it inherits ITopologicalOperator directly and declares Simplify
    ''' itself, so Intersect is not reachable through it.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000112"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ITopologicalOperator3
        Inherits ITopologicalOperator
        WriteOnly Property IsKnownSimple As Boolean
        Sub Simplify()
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000113"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IRelationalOperator
        Function Contains(other As IGeometry) As Boolean
        Function Crosses(other As IGeometry) As Boolean
        Function Touches(other As IGeometry) As Boolean
        Shadows Function Equals(other As IGeometry) As Boolean
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000114"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IProximityOperator
        Function ReturnDistance(other As IGeometry) As Double
        Function ReturnNearestPoint(p As IPoint, extension As esriSegmentExtension) As IPoint
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000115"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IArea
        ReadOnly Property Area As Double
        ReadOnly Property Centroid As IPoint
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000116"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IZAware
        WriteOnly Property ZAware As Boolean
        Sub DropZs()
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000117"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IPolycurve
        Sub Weed(maxAllowableOffsetFactor As Double)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000118"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ISpatialReference
        ReadOnly Property FactoryCode As Integer
        Sub SetDomain(XMin As Double, XMax As Double, YMin As Double, YMax As Double)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000119"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGeographicCoordinateSystem
        Inherits ISpatialReference
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000011a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IProjectedCoordinateSystem
        Inherits ISpatialReference
        ReadOnly Property GeographicCoordinateSystem As IGeographicCoordinateSystem
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000011b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IUnknownCoordinateSystem
        Inherits ISpatialReference
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000011c"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ISpatialReferenceFactory
        Function CreateGeographicCoordinateSystem(gcsType As Integer) As IGeographicCoordinateSystem
    End Interface
End Namespace
