' Stand-in for the ArcObjects interop interfaces of ESRI.ArcGIS.Carto, Display, Catalog, CatalogUI,
' Framework, ArcMapUI and stdole. Only the members that the project's code calls are declared.
Imports System.Runtime.InteropServices
Imports ESRI.ArcGIS.esriSystem
Imports ESRI.ArcGIS.Geodatabase
Imports ESRI.ArcGIS.Display

Namespace stdole
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000401"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFontDisp
        WriteOnly Property Size As Decimal
    End Interface
End Namespace

Namespace ESRI.ArcGIS.Display
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000501"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IColor
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000502"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IRgbColor
        Inherits IColor
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000503"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ILineSymbol
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000504"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFillSymbol
        ''' <summary>
        ''' Color is write-only in this stub, while the ArcObjects IFillSymbol.Color can also be
        ''' read.
        ''' </summary>
        WriteOnly Property Color As IColor
        Property Outline As ILineSymbol
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000505"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ITextSymbol
        Property Font As stdole.IFontDisp
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000506"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFormattedTextSymbol
        WriteOnly Property Leading As Double
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000507"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ISymbol
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000508"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ISymbolCollection
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000509"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ISymbolCollection2
        Sub AddSymbol(Symbol As ISymbol, Name As String, <Out> ByRef symbolIdentifier As ISymbolIdentifier2)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000050a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ISymbolIdentifier2
        ReadOnly Property ID As Integer
    End Interface
End Namespace

Namespace ESRI.ArcGIS.Carto
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000601"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ILayer
        Property Name As String
        ''' <summary>
        ''' Visible can only be set in this stub, while the ArcObjects ILayer.Visible is read-write.
        ''' </summary>
        WriteOnly Property Visible As Boolean
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000602"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFeatureLayer
        Inherits ILayer
        Property FeatureClass As IFeatureClass
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000603"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ICompositeLayer
        ReadOnly Property Count As Integer
        ReadOnly Property Layer(Index As Integer) As ILayer
    End Interface

    ''' <summary>
    ''' IGroupLayer here does not inherit ILayer and declares no Add or Clear. In ArcObjects a group
    ''' layer is also an ILayer.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000604"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGroupLayer
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000605"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ISelection
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000606"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IMap
        ReadOnly Property LayerCount As Integer
        ReadOnly Property Layer(Index As Integer) As ILayer
        Sub AddLayer(Layer As ILayer)
        Sub DeleteLayer(Layer As ILayer)
        ReadOnly Property FeatureSelection As ISelection
        ReadOnly Property SelectionCount As Integer
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000607"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IPageLayout
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000608"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IMapDocument
        ReadOnly Property MapCount As Integer
        ReadOnly Property Map(mapIndex As Integer) As IMap
        ReadOnly Property PageLayout As IPageLayout
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000609"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFeatureLayerDefinition
        WriteOnly Property DefinitionExpression As String
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000060a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IElement
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000060b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGraphicsContainer
        Sub Reset()
        Function [Next]() As IElement
        Sub DeleteElement(Element As IElement)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000060c"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IElementProperties
        ReadOnly Property Name As String
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000060d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ITextElement
        WriteOnly Property Text As String
        Property Symbol As ITextSymbol
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000060e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IFillShapeElement
        Property Symbol As IFillSymbol
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-00000000060f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IElementCollection
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000610"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IAnnotateLayerProperties
        WriteOnly Property [Class] As String
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000611"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IAnnotateLayerPropertiesCollection
        Sub QueryItem(Index As Integer, <Out> ByRef item As IAnnotateLayerProperties, <Out> ByRef placedElements As IElementCollection, <Out> ByRef unplacedElements As IElementCollection)
        Sub Add(item As IAnnotateLayerProperties)
    End Interface

    ''' <summary>
    ''' In ArcObjects IGeoFeatureLayer inherits IFeatureLayer. Here it inherits nothing, so
    ''' FeatureClass and Name are reached only by casting the same object to IFeatureLayer.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000612"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGeoFeatureLayer
        ReadOnly Property AnnotationProperties As IAnnotateLayerPropertiesCollection
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000613"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface ILabelEngineLayerProperties
        WriteOnly Property IsExpressionSimple As Boolean
        WriteOnly Property Expression As String
        ReadOnly Property Symbol As ITextSymbol
        WriteOnly Property SymbolID As Integer
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000614"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGraphicsLayerScale
        ''' <summary>
        ''' ReferenceScale is write-only in this stub, while the ArcObjects
        ''' IGraphicsLayerScale.ReferenceScale is read-write.
        ''' </summary>
        WriteOnly Property ReferenceScale As Double
        Property Units As esriUnits
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000615"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IOverposterProperties
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000616"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IAnnotationLayer
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000617"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IAnnotationLayerFactory
        Function CreateAnnotationLayer(workspace As IFeatureWorkspace, featureDataset As IFeatureDataset, Name As String,
            geometryDef As IGeometryDef, instCLSID As UID, annoProps As IAnnotateLayerPropertiesCollection,
            graphicsLayerScale As IGraphicsLayerScale, Symbols As ISymbolCollection, useSymbolTable As Boolean,
            linkToFeatures As Boolean, useAutoCreate As Boolean, useUpdateOnModify As Boolean,
            overposterProperties As IOverposterProperties, configKeyword As String) As IAnnotationLayer
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000618"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IAnnoClass
        ReadOnly Property ReferenceScale As Double
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000619"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface AnnotationFeatureClassDescription
    End Interface
End Namespace

Namespace ESRI.ArcGIS.Catalog
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000701"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGxObject
        ReadOnly Property FullName As String
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000702"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IEnumGxObject
        Sub Reset()
        Function [Next]() As IGxObject
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000703"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGxObjectFilter
    End Interface
End Namespace

Namespace ESRI.ArcGIS.CatalogUI
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000801"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGxDialog
        WriteOnly Property AllowMultiSelect As Boolean
        WriteOnly Property Title As String
        Function DoModalOpen(parentWindow As Integer, <Out> ByRef Selection As Catalog.IEnumGxObject) As Boolean
        WriteOnly Property ObjectFilter As Catalog.IGxObjectFilter
        Property Name As String
        Function DoModalSave(parentWindow As Integer) As Boolean
        ReadOnly Property FinalLocation As Catalog.IGxObject
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000802"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IGxObjectFilterCollection
        Sub AddFilter(filter As Catalog.IGxObjectFilter, isDefault As Boolean)
    End Interface
End Namespace

Namespace ESRI.ArcGIS.Framework
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000901"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IDocument
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000902"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IApplication
        ReadOnly Property Document As IDocument
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000903"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IDockableWindow
        Function IsVisible() As Boolean
        Sub Show(Show As Boolean)
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000904"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IDockableWindowManager
        Function GetDockableWindow(dockWindowID As UID) As IDockableWindow
    End Interface
End Namespace

Namespace ESRI.ArcGIS.ArcMapUI
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000a01"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IMxApplication
    End Interface

    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000a02"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IMxDocument
        ReadOnly Property FocusMap As Carto.IMap
    End Interface

    ''' <summary>
    ''' This stub declares no events. The ArcObjects interface raises document events such as
    ''' NewDocument and OpenDocument, so no handler can be attached here.
    ''' </summary>
    <ComImport, Guid("a0e50000-0000-4a00-8000-000000000a03"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)>
    Public Interface IDocumentEvents_Event
    End Interface
End Namespace
