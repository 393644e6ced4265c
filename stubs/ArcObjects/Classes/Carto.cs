// Stand-in for ArcObjects' map, layer, layout, symbol, label and annotation classes (ArcObjects cannot
// be had here). Maps and documents only hold what the project reads and writes; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace stdole
{
    public class StdFontClass : IFontDisp
    {
        public decimal Size { get; set; } = 10;
    }
}

namespace ESRI.ArcGIS.Display
{
    public class RgbColorClass : IRgbColor { }

    public class SimpleLineSymbolClass : ILineSymbol, ISymbol { }

    public class SimpleFillSymbolClass : IFillSymbol, ISymbol
    {
        public IColor Color { get; set; }
        public ILineSymbol Outline { get; set; } = new SimpleLineSymbolClass();
    }

    public class TextSymbolClass : ITextSymbol, IFormattedTextSymbol, ISymbol
    {
        public stdole.IFontDisp Font { get; set; } = new stdole.StdFontClass();
        public double Leading { get; set; }
    }

    public class SymbolCollectionClass : ISymbolCollection, ISymbolCollection2
    {
        public readonly Dictionary<int, (ISymbol symbol, string name)> Symbols = new Dictionary<int, (ISymbol, string)>();
        public void AddSymbol(ISymbol Symbol, string Name, out ISymbolIdentifier2 symbolIdentifier)
        {
            int id = Symbols.Count;
            Symbols[id] = (Symbol, Name);
            symbolIdentifier = new SymbolIdentifierClass { ID = id };
        }
    }

    internal sealed class SymbolIdentifierClass : ISymbolIdentifier2
    {
        public int ID { get; set; }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public class FeatureLayerClass : IFeatureLayer, IGeoFeatureLayer, IFeatureLayerDefinition, IAnnotationLayer
    {
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public IFeatureClass FeatureClass { get; set; }
        public string DefinitionExpression { get; set; }
        /// <summary>A feature layer starts with one label class, as in ArcMap.</summary>
        public IAnnotateLayerPropertiesCollection AnnotationProperties { get; } = new AnnotateLayerPropertiesCollectionClass { new LabelEngineLayerPropertiesClass() };
    }

    /// <summary>The creatable name of the feature layer class.</summary>
    public class FeatureLayer : FeatureLayerClass { }

    /// <summary>A group layer; the host side puts layers in it with Add.</summary>
    public class GroupLayerClass : ILayer, IGroupLayer, ICompositeLayer
    {
        readonly List<ILayer> _layers = new List<ILayer>();
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public void Add(ILayer layer) { _layers.Add(layer); }
        public int Count => _layers.Count;
        public ILayer get_Layer(int Index) => _layers[Index];
        internal bool Remove(ILayer layer) => _layers.Remove(layer) || _layers.OfType<GroupLayerClass>().Any(g => g.Remove(layer));
    }

    public class MapClass : IMap
    {
        readonly List<ILayer> _layers = new List<ILayer>();
        readonly List<IFeature> _selection = new List<IFeature>();
        public int LayerCount => _layers.Count;
        public ILayer get_Layer(int Index) => _layers[Index];
        /// <summary>A new layer goes on top of the table of contents.</summary>
        public void AddLayer(ILayer Layer) { _layers.Insert(0, Layer); }
        public void DeleteLayer(ILayer Layer)
        {
            if (!_layers.Remove(Layer) && !_layers.OfType<GroupLayerClass>().Any(g => g.Remove(Layer))) throw new ArgumentException("The layer is not in the map.");
        }
        /// <summary>Selects features of a layer's feature class by object id, as a user does in ArcMap.</summary>
        public void SelectFeatures(IFeatureLayer layer, params int[] oids)
        {
            foreach (int oid in oids) _selection.Add(layer.FeatureClass.GetFeature(oid));
        }
        public ISelection FeatureSelection => new SelectionClass(_selection);
        public int SelectionCount => _selection.Count;
    }

    internal sealed class SelectionClass : ISelection, IEnumFeature, IEnumFeatureSetup
    {
        readonly List<IFeature> _features; int _next;
        public SelectionClass(IEnumerable<IFeature> features) { _features = features.ToList(); }
        public bool AllFields { get; set; }
        public void Reset() { _next = 0; }
        public IFeature Next() => _next < _features.Count ? _features[_next++] : null;
    }

    public class MapDocumentClass : IMapDocument
    {
        public readonly List<IMap> Maps = new List<IMap>();
        public readonly PageLayoutClass Layout = new PageLayoutClass();
        public int MapCount => Maps.Count;
        public IMap get_Map(int mapIndex) => Maps[mapIndex];
        public IPageLayout PageLayout => Layout;
    }

    /// <summary>The page layout's graphics; the host side puts elements on it with AddElement.</summary>
    public class PageLayoutClass : IPageLayout, IGraphicsContainer
    {
        readonly List<IElement> _elements = new List<IElement>();
        int _next;
        public void AddElement(IElement element) { _elements.Add(element); }
        public void Reset() { _next = 0; }
        public IElement Next() => _next < _elements.Count ? _elements[_next++] : null;
        public void DeleteElement(IElement Element)
        {
            int index = _elements.IndexOf(Element);
            if (index < 0) throw new ArgumentException("The element is not on the page layout.");
            _elements.RemoveAt(index);
            if (index < _next) _next--;
        }
        public IEnumerable<IElement> Elements => _elements;
    }

    public class TextElementClass : IElement, IElementProperties, ITextElement
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public ITextSymbol Symbol { get; set; } = new TextSymbolClass();
    }

    public class PolygonElementClass : IElement, IElementProperties, IFillShapeElement
    {
        public string Name { get; set; }
        public IFillSymbol Symbol { get; set; } = new SimpleFillSymbolClass();
    }

    public class LabelEngineLayerPropertiesClass : ILabelEngineLayerProperties, IAnnotateLayerProperties
    {
        public bool IsExpressionSimple { get; set; } = true;
        public string Expression { get; set; }
        public ITextSymbol Symbol { get; } = new TextSymbolClass();
        public int SymbolID { get; set; }
        public string Class { get; set; } = "Default";
    }

    public class AnnotateLayerPropertiesCollectionClass : IAnnotateLayerPropertiesCollection, IEnumerable<IAnnotateLayerProperties>
    {
        readonly List<IAnnotateLayerProperties> _items = new List<IAnnotateLayerProperties>();
        public void Add(IAnnotateLayerProperties item) { _items.Add(item); }
        public void QueryItem(int Index, out IAnnotateLayerProperties item, out IElementCollection placedElements, out IElementCollection unplacedElements)
        {
            item = _items[Index];
            placedElements = unplacedElements = null;
        }
        public IEnumerator<IAnnotateLayerProperties> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GraphicsLayerScaleClass : IGraphicsLayerScale
    {
        public double ReferenceScale { get; set; }
        public esriUnits Units { get; set; }
    }

    public class BasicOverposterPropertiesClass : IOverposterProperties { }

    /// <summary>The fields an annotation feature class needs; its shape is a polygon named SHAPE.</summary>
    public class AnnotationFeatureClassDescriptionClass : AnnotationFeatureClassDescription, IFeatureClassDescription, IObjectClassDescription
    {
        public string ShapeFieldName => "SHAPE";
        public IFields RequiredFields
        {
            get
            {
                var fields = new FieldsClass();
                FieldClass Field(string name, esriFieldType type, int length = 0) => new FieldClass { Name = name, AliasName = name, Type = type, Length = length };
                fields.AddField(new FieldClass { Name = "OBJECTID", AliasName = "OBJECTID", Type = esriFieldType.esriFieldTypeOID, Editable = false, Required = true, IsNullable = false });
                fields.AddField(new FieldClass { Name = ShapeFieldName, AliasName = ShapeFieldName, Type = esriFieldType.esriFieldTypeGeometry, Required = true, GeometryDef = new GeometryDefClass { GeometryType = esriGeometryType.esriGeometryPolygon } });
                foreach (var name in new[] { "FeatureID", "ZOrder", "AnnotationClassID", "SymbolID" }) fields.AddField(Field(name, esriFieldType.esriFieldTypeInteger));
                fields.AddField(Field("Status", esriFieldType.esriFieldTypeSmallInteger));
                fields.AddField(Field("TextString", esriFieldType.esriFieldTypeString, 255));
                fields.AddField(Field("Element", esriFieldType.esriFieldTypeBlob));
                return fields;
            }
        }
    }

    /// <summary>Creates the annotation feature class in the workspace and a layer on it.</summary>
    public class FDOGraphicsLayerFactoryClass : IAnnotationLayerFactory
    {
        /// <summary>
        /// This stub uses only the workspace, dataset, name and geometry definition, and the
        /// reference scale and units. It ignores annoProps, Symbols, overposterProperties and the
        /// flags, whereas ArcObjects builds the new class's annotation classes and symbol table
        /// from them.
        /// </summary>
        public IAnnotationLayer CreateAnnotationLayer(IFeatureWorkspace workspace, IFeatureDataset featureDataset, string Name, IGeometryDef geometryDef,
            UID instCLSID, IAnnotateLayerPropertiesCollection annoProps, IGraphicsLayerScale graphicsLayerScale, ISymbolCollection Symbols,
            bool useSymbolTable, bool linkToFeatures, bool useAutoCreate, bool useUpdateOnModify, IOverposterProperties overposterProperties, string configKeyword)
        {
            var ws = (WorkspaceClass)workspace;
            if (ws.Store is ShapefileStore) throw new NotSupportedException("Annotation feature classes need a geodatabase.");
            var fields = (FieldsClass)new AnnotationFeatureClassDescriptionClass().RequiredFields;
            ((FieldClass)fields.get_Field(1)).GeometryDef = geometryDef;
            var featureClass = (IFeatureClass)ws.Create(Name, fields, esriFeatureType.esriFTAnnotation, featureDataset?.Name, true);
            var table = ws.Require(Name);
            var scale = (GraphicsLayerScaleClass)graphicsLayerScale;
            table.ReferenceScale = scale.ReferenceScale;
            table.Units = scale.Units;
            ws.Store.Save(table);
            return new FeatureLayerClass { Name = Name, FeatureClass = featureClass };
        }
    }

    /// <summary>The class extension of an annotation feature class.</summary>
    internal sealed class AnnoClassExtension : IAnnoClass, IGraphicsLayerScale
    {
        readonly TableData _table;
        public AnnoClassExtension(TableData table) { _table = table; }
        public double ReferenceScale { get => _table.ReferenceScale; set => _table.ReferenceScale = value; }
        public esriUnits Units { get => _table.Units; set => _table.Units = value; }
    }
}
