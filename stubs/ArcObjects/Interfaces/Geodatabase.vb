' Stand-in for the ArcObjects interop interfaces of ESRI.ArcGIS.Geodatabase and
' ESRI.ArcGIS.DataSourcesRaster. Only the members that the project's code calls are declared.
Imports System.Runtime.InteropServices
Imports ESRI.ArcGIS.esriSystem
Imports ESRI.ArcGIS.Geometry

Namespace ESRI.ArcGIS.Geodatabase
    Public Enum esriDatasetType
        esriDTAny = 1
        esriDTContainer = 2
        esriDTFeatureClass = 5
        esriDTTable = 10
        esriDTRasterDataset = 12
    End Enum

    Public Enum esriFieldType
        esriFieldTypeSmallInteger = 0
        esriFieldTypeInteger = 1
        esriFieldTypeSingle = 2
        esriFieldTypeDouble = 3
        esriFieldTypeString = 4
        esriFieldTypeDate = 5
        esriFieldTypeOID = 6
        esriFieldTypeGeometry = 7
        esriFieldTypeBlob = 8
        esriFieldTypeRaster = 9
    End Enum

    Public Enum esriFeatureType
        esriFTSimple = 1
        esriFTAnnotation = 11
    End Enum

    Public Enum esriSpatialRelEnum
        esriSpatialRelIntersects = 1
    End Enum

    Public Enum rstPixelType
        PT_LONG = 8
        PT_FLOAT = 9
    End Enum

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000201"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IWorkspaceFactory
        Function OpenFromFile(fileName As String, hWnd As Integer) As IWorkspace
        Function Create(parentDirectory As String, Name As String, ConnectionProperties As IPropertySet, hWnd As Integer) As IWorkspaceName
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000202"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IWorkspace
        ReadOnly Property Datasets(DatasetType As esriDatasetType) As IEnumDataset
        ReadOnly Property PathName As String
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000203"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IWorkspaceName
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000204"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFeatureWorkspace
        Function OpenFeatureClass(Name As String) As IFeatureClass
        Function OpenTable(Name As String) As ITable
        Function OpenFeatureDataset(Name As String) As IFeatureDataset
        Function CreateFeatureDataset(Name As String, SpatialReference As ISpatialReference) As IFeatureDataset
        Function CreateFeatureClass(Name As String, Fields As IFields, CLSID As UID, EXTCLSID As UID, FeatureType As esriFeatureType, ShapeFieldName As String, ConfigKeyword As String) As IFeatureClass
        Function CreateTable(Name As String, Fields As IFields, CLSID As UID, EXTCLSID As UID, ConfigKeyword As String) As ITable
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000205"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IWorkspaceEdit
        Sub StartEditing(withUndoRedo As Boolean)
        Sub StartEditOperation()
        Sub StopEditOperation()
        Sub StopEditing(saveEdits As Boolean)
        Sub AbortEditOperation()
        Function IsBeingEdited() As Boolean
    End Interface

    ''' <summary>
    ''' In ArcObjects IWorkspaceEdit2 inherits IWorkspaceEdit. Here it inherits nothing, so
    ''' StartEditing and the other edit calls need a separate cast to IWorkspaceEdit.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000206"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IWorkspaceEdit2
        ReadOnly Property IsInEditOperation As Boolean
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000207"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IDataset
        ReadOnly Property Name As String
        ReadOnly Property [Type] As esriDatasetType
        ReadOnly Property Subsets As IEnumDataset
        ReadOnly Property Workspace As IWorkspace
        Sub Delete()
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000208"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IEnumDataset
        Sub Reset()
        Function [Next]() As IDataset
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000209"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFeatureDataset
        Inherits IDataset
        Function CreateFeatureClass(Name As String, Fields As IFields, CLSID As UID, EXTCLSID As UID, FeatureType As esriFeatureType, ShapeFieldName As String, ConfigKeyword As String) As IFeatureClass
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000020a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGeoDataset
        ReadOnly Property SpatialReference As ISpatialReference
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000020b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFeatureClassLoad
        WriteOnly Property LoadOnlyMode As Boolean
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000020c"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IObjectClass
    End Interface

    ''' <summary>
    ''' The ArcObjects IFeatureClass inherits IObjectClass. Here it inherits nothing, so no implicit
    ''' conversion exists between IFeatureClass and the IObjectClass that IFeature.Class returns.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000020d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFeatureClass
        Function FindField(Name As String) As Integer
        ReadOnly Property Fields As IFields
        ReadOnly Property ShapeFieldName As String
        ReadOnly Property OIDFieldName As String
        ReadOnly Property AreaField As IField
        ReadOnly Property AliasName As String
        ReadOnly Property ShapeType As esriGeometryType
        ReadOnly Property FeatureDataset As IFeatureDataset
        ReadOnly Property Extension As Object
        Function FeatureCount(QueryFilter As IQueryFilter) As Integer
        Function Search(filter As IQueryFilter, Recycling As Boolean) As IFeatureCursor
        Function Insert(useBuffering As Boolean) As IFeatureCursor
        Function CreateFeatureBuffer() As IFeatureBuffer
        Function CreateFeature() As IFeature
        Function GetFeature(ID As Integer) As IFeature
        Sub AddField(Field As IField)
        Sub DeleteField(Field As IField)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000020e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ITable
        ReadOnly Property Fields As IFields
        Function FindField(Name As String) As Integer
        Function Search(QueryFilter As IQueryFilter, Recycling As Boolean) As ICursor
        Function RowCount(QueryFilter As IQueryFilter) As Integer
        Function Insert(useBuffering As Boolean) As ICursor
        Function CreateRowBuffer() As IRowBuffer
        Sub AddField(Field As IField)
        Sub DeleteField(Field As IField)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000020f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFields
        ReadOnly Property FieldCount As Integer
        Function FindField(Name As String) As Integer
        ReadOnly Property Field(Index As Integer) As IField
    End Interface

    ''' <summary>
    ''' In ArcObjects IFieldsEdit inherits IFields. Here it does not, so FieldCount and Field must
    ''' be read through a separate cast to IFields.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000210"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFieldsEdit
        Sub AddField(Field As IField)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000211"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IField
        ReadOnly Property Name As String
        ReadOnly Property [Type] As esriFieldType
        ReadOnly Property Editable As Boolean
        ReadOnly Property Required As Boolean
        ReadOnly Property IsNullable As Boolean
        ReadOnly Property Length As Integer
        ReadOnly Property GeometryDef As IGeometryDef
    End Interface

    ''' <summary>
    ''' In ArcObjects IFieldEdit inherits IField. Here it does not, so a field built through these
    ''' setters must be cast to IField before Name or Type can be read back.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000212"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFieldEdit
        WriteOnly Property Name_2 As String
        WriteOnly Property Type_2 As esriFieldType
        WriteOnly Property GeometryDef_2 As IGeometryDef
        WriteOnly Property AliasName_2 As String
        WriteOnly Property Length_2 As Integer
        WriteOnly Property Precision_2 As Integer
        WriteOnly Property Scale_2 As Integer
        WriteOnly Property IsNullable_2 As Boolean
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000213"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGeometryDef
        ReadOnly Property HasZ As Boolean
    End Interface

    ''' <summary>
    ''' In ArcObjects IGeometryDefEdit inherits IGeometryDef. Here it does not, so HasZ is reached
    ''' only through a separate cast.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000214"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGeometryDefEdit
        WriteOnly Property GeometryType_2 As esriGeometryType
        WriteOnly Property SpatialReference_2 As ISpatialReference
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000215"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IRow
        Property Value(Index As Integer) As Object
        ReadOnly Property OID As Integer
        ReadOnly Property Table As ITable
        Sub Delete()
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000216"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IRowBuffer
        WriteOnly Property Value(Index As Integer) As Object
    End Interface

    ''' <summary>
    ''' The ArcObjects IFeature inherits IObject, and through it both IRow and IRowBuffer. Here it
    ''' inherits IRow only.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000217"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFeature
        Inherits IRow
        Property Shape As IGeometry
        ReadOnly Property ShapeCopy As IGeometry
        ReadOnly Property [Class] As IObjectClass
        Sub Store()
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000218"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFeatureBuffer
        WriteOnly Property Shape As IGeometry
        Property Value(Index As Integer) As Object
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000219"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ICursor
        Function NextRow() As IRow
        Function InsertRow(buffer As IRowBuffer) As Object
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000021a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFeatureCursor
        Function NextFeature() As IFeature
        Function InsertFeature(buffer As IFeatureBuffer) As Object
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000021b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IEnumFeature
        Sub Reset()
        Function [Next]() As IFeature
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000021c"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IEnumFeatureSetup
        WriteOnly Property AllFields As Boolean
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000021d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IQueryFilter
        Property WhereClause As String
        WriteOnly Property SubFields As String
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000021e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ISpatialFilter
        Inherits IQueryFilter
        WriteOnly Property Geometry As IGeometry
        WriteOnly Property SpatialRel As esriSpatialRelEnum
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000021f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IDataStatistics
        WriteOnly Property Field As String
        WriteOnly Property Cursor As ICursor
        ReadOnly Property UniqueValues As System.Collections.IEnumerator
        ReadOnly Property UniqueValueCount As Integer
        ReadOnly Property Statistics As IStatisticsResults
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000220"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFeatureClassDescription
        ReadOnly Property ShapeFieldName As String
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000221"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IObjectClassDescription
        ReadOnly Property RequiredFields As IFields
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000222"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IRaster
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000223"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IRasterDataset
        Function CreateDefaultRaster() As IRaster
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000224"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IRasterProps
        ReadOnly Property PixelType As rstPixelType
        Function MeanCellSize() As IPnt
    End Interface
End Namespace

Namespace ESRI.ArcGIS.DataSourcesRaster
    ''' <summary>
    ''' In ArcObjects IRaster2 inherits IRaster. Here it does not, so the raster from
    ''' CreateDefaultRaster must be cast explicitly to reach MapToPixel or GetPixelValue.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000301"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IRaster2
        Sub MapToPixel(xMap As Double, yMap As Double, <Out> ByRef pColumn As Integer, <Out> ByRef pRow As Integer)
        Function GetPixelValue(iBand As Integer, iColumn As Integer, iRow As Integer) As Object
    End Interface
End Namespace
