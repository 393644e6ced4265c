/*
 * Exercises the library's map, layer, label and page-layout helpers against in-memory ArcObjects
 * maps and documents, and against feature classes and tables created in a temporary folder.
 * SampleMap builds the fixed layer tree that most map tests start from, and FL makes named feature
 * layers that hold no data unless a feature class is passed. The tests check how layers are listed
 * as leaves in table-of-contents order, found, added, removed, pointed at other data, filtered and
 * labelled. They also check how layout elements are found by name, edited and removed.
 */
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex;
using Xunit;
using static Data;

public class MapTests
{
    /// <summary>
    /// The feature class defaults to null, so layers built only for their names carry no data.
    /// </summary>
    static FeatureLayerClass FL(string name, IFeatureClass fc = null) => new FeatureLayerClass { Name = name, FeatureClass = fc };

    /// <summary>[Base: Roads, Inner: Rivers], Wells — in table-of-contents order.</summary>
    static MapClass SampleMap()
    {
        var inner = new GroupLayerClass { Name = "Inner" };
        inner.Add(FL("Rivers"));
        var group = new GroupLayerClass { Name = "Base" };
        group.Add(FL("Roads"));
        group.Add(inner);
        var map = new MapClass();
        // Wells is added before the group, and the group added last is listed above it, which
        // gives the order the summary describes.
        map.AddLayer(FL("Wells"));
        map.AddLayer(group);
        return map;
    }

    [Fact]
    public void LayersAreListedAsLeavesAndFoundByIndexOrName()
    {
        var map = SampleMap();
        // Only leaf layers are listed. Each group layer appears only as a "//"-separated prefix of
        // its children's names, never as an entry of its own.
        Assert.Equal(new[] { "//Base//Roads", "//Base//Inner//Rivers", "//Wells" }, Layer.GetMapLayersName(map));
        Assert.Equal(new[] { "Roads", "Rivers", "Wells" }, Layer.GetMapLayers(map).Select(l => l.Name));
        // The index counts leaves in that order: Roads is 0, Rivers is 1 and Wells is 2.
        Assert.True(Layer.GetMapLayer(map, 1, out ILayer layer));
        Assert.Equal("Rivers", layer.Name);
        // Index 3 is past the three leaves, so the call returns false and sets the out layer to
        // null.
        Assert.False(Layer.GetMapLayer(map, 3, out layer));
        Assert.Null(layer);
        Assert.False(Layer.GetMapLayer(map, "Lakes", out List<ILayer> found));
        var document = new MapDocumentClass();
        document.Maps.Add(map);
        document.Maps.Add(SampleMap());
        // A name search over a document looks in every map. Both maps contain a Wells layer, so
        // two layers are found.
        Assert.True(Layer.GetMapLayer(document, "Wells", out found));
        Assert.Equal(2, found.Count);
    }

    [Fact]
    public void FeatureClassesAreAddedAsLayersAndRemoved()
    {
        using (var t = new TempDir())
        {
            // The test makes two feature classes and a plain table. The table is later slipped
            // into a path list to make loading fail.
            var roads = NewFeatureClass(t["g.gdb\\roads"], esriGeometryType.esriGeometryPolyline);
            NewFeatureClass(t["g.gdb\\wells"], esriGeometryType.esriGeometryPoint);
            NewTable(t["g.gdb\\t"]);
            var map = SampleMap();
            // The final false argument leaves the new layer hidden, and the layer lands at index 0
            // of the map.
            Assert.True(Layer.AddMapLayer(map, roads, out IFeatureLayer added, false));
            Assert.Equal(("roads", false), (map.get_Layer(0).Name, ((FeatureLayerClass)added).Visible));
            // The semicolon list fails only because of the table in the middle, and the message
            // names it. The two feature classes around it are still loaded, as the next assertion
            // shows.
            Assert.False(Layer.AddMapLayer(map, t["g.gdb\\wells"] + ";" + t["g.gdb\\t"] + ";" + t["g.gdb\\roads"], out string msg));
            Assert.Equal("无法加载t，其并非要素类", msg);
            // The top three layers now read wells, roads, roads.
            Assert.Equal(new[] { "wells", "roads", "roads" }, Enumerable.Range(0, 3).Select(i => map.get_Layer(i).Name));
            // An empty path fails with a message of its own, not the one for a non-feature class.
            Assert.False(Layer.AddMapLayer(map, "", out msg));
            Assert.Equal("无法加载到图层，数据路径为空", msg);

            // Removal by index counts leaf layers: wells, roads, roads, Roads, Rivers, Wells.
            // Index 4 is Rivers, which is why Rivers is missing from the list that follows.
            Assert.True(Layer.RemoveMapLayer(map, 4));
            Assert.Equal(new[] { "wells", "roads", "roads", "Roads", "Wells" }, Layer.GetMapLayers(map).Select(l => l.Name));
            // Index 9 is past every leaf and a layer that is not in the map returns false, so
            // neither call removes anything.
            Assert.False(Layer.RemoveMapLayer(map, 9));
            Assert.False(Layer.RemoveMapLayer(map, FL("Elsewhere")));
        }
    }

    [Fact]
    public void ALayersDataIsReadAndSwitchedByPath()
    {
        using (var t = new TempDir())
        {
            // roads sits inside the feature dataset FD, so its path has a dataset segment.
            FeatureClass.CreatEmptyFeatureClass(t["g.gdb\\FD\\roads"], Wgs84, esriGeometryType.esriGeometryPolyline, out _);
            NewFeatureClass(t["g.gdb\\rails"], esriGeometryType.esriGeometryPolyline);
            var layer = FL("roads", FeatureClass.GetFeatureClassByPath(t["g.gdb\\FD\\roads"]));
            // The path read back keeps the FD segment between the workspace and the class name.
            Assert.True(Layer.GetLayerPath(layer, out string path));
            Assert.Equal(t.Local("g.gdb") + "\\FD\\roads", path);
            // The list overload repoints each feature layer at the data found at the new path.
            Assert.True(Layer.SetLayerPath(new List<ILayer> { layer }, t["g.gdb\\rails"]));
            Assert.Equal("rails", ((IDataset)layer.FeatureClass).Name);
            // A target that does not exist returns false and leaves the layer on its current data.
            Assert.False(Layer.SetLayerPath(layer, t["g.gdb\\none"]));
            Assert.Equal("rails", ((IDataset)layer.FeatureClass).Name);
            // A group layer holds no feature class. SetLayerPath still returns true for it, while
            // GetLayerPath returns false with an empty path.
            Assert.True(Layer.SetLayerPath(new GroupLayerClass(), t["g.gdb\\rails"]));
            Assert.False(Layer.GetLayerPath(new GroupLayerClass(), out path));
            Assert.Equal("", path);
        }
    }

    [Fact]
    public void DefinitionQueriesAndLabelExpressionsAreSet()
    {
        var layer = FL("roads");
        Layer.SetLayerDefinitionQuery(layer, "TYPE = 'A'");
        // A null query leaves the earlier expression in place, and a group layer is skipped
        // without an error. The assertion below checks that 'A' survives both calls.
        Layer.SetLayerDefinitionQuery(layer, null);
        Layer.SetLayerDefinitionQuery(new GroupLayerClass(), "TYPE = 'B'");
        Assert.Equal("TYPE = 'A'", layer.DefinitionExpression);

        // The false flag makes the expression non-simple, and 2.5 becomes the text symbol's
        // leading. The cast chain below expects exactly one label class.
        Label.SetLayerExpression(layer, "[NAME] & \" \" & [TYPE]", 2.5, false);
        var properties = (LabelEngineLayerPropertiesClass)((AnnotateLayerPropertiesCollectionClass)layer.AnnotationProperties).Single();
        Assert.Equal(("[NAME] & \" \" & [TYPE]", false, 2.5), (properties.Expression, properties.IsExpressionSimple, ((TextSymbolClass)properties.Symbol).Leading));
        // A null layer is ignored, but a group layer makes the call throw.
        Label.SetLayerExpression(null, "x");
        Assert.ThrowsAny<System.Exception>(() => Label.SetLayerExpression(new GroupLayerClass(), "x"));
    }

    [Fact]
    public void PageLayoutElementsAreFoundChangedAndRemovedByName()
    {
        var document = new MapDocumentClass();
        var title = new TextElementClass { Name = "title", Text = "old" };
        var box = new PolygonElementClass { Name = "box" };
        // The outline is captured before the colour change so the test can check that the same
        // outline object survives.
        var outline = box.Symbol.Outline;
        document.Layout.AddElement(title);
        document.Layout.AddElement(box);
        // A second element with a duplicate name is added, so the name search must return both
        // elements.
        document.Layout.AddElement(new TextElementClass { Name = "title", Text = "second" });
        var titles = Element.FindElementsByName(document, "title");
        Assert.Equal(2, titles.Count);
        Element.SetElementText(titles, "新标题");
        Element.SetElementSize(titles, 18m);
        // Only the first title is inspected. The decimal size must arrive as the font size.
        Assert.Equal(("新标题", 18m), (title.Text, ((stdole.StdFontClass)title.Symbol.Font).Size));
        var color = new RgbColorClass();
        Element.SetFillShapeElementColor(Element.FindElementsByName(document, "box"), color);
        Assert.Same(color, ((SimpleFillSymbolClass)box.Symbol).Color);
        Assert.Same(outline, box.Symbol.Outline);
        // A text element passed to the fill-colour setter must not throw.
        Element.SetFillShapeElementColor(title, color);
        // Removing the list deletes both titles, leaving the box as the only layout element.
        Element.RemoveElement(document, titles);
        Assert.Empty(Element.FindElementsByName(document, "title"));
        Assert.Single(document.Layout.Elements);
    }
}
