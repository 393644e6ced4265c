/*
 * Tests the panel's back end: layers, paths and the selection read from ArcMap's focus map, the
 * two search services driven through a scripted map page, view-model paging, and the embedded map
 * page. The services send scripts through an injected executor and get their answers only through
 * Complete, Receive or Fail, which are called here from inside that executor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BaseGeoDataOnline.BLL;
using BaseGeoDataOnline.DTO;
using BaseGeoDataOnline.Helper;
using BaseGeoDataOnline.UI;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Newtonsoft.Json.Linq;
using Xunit;
using static Support;
using static Data;

public class PanelTests
{
    [Fact]
    public void TheFocusMapsLayersPathsAndSelectionAreRead()
    {
        using (var t = new TempDir())
        {
            // MapControlBLL is given no map, so everything below reads this focus map.
            var map = new MapClass();
            ((MxDocumentClass)ArcMap.Document).FocusMap = map;
            var wells = FeatureClass(t["g.gdb\\wells"], esriGeometryType.esriGeometryPoint, Gcs(4326));
            int id = Add(wells, Pt(116, 39));
            IxriNex.FeatureClass.CreatEmptyFeatureClass(t["s\\roads.shp"], Gcs(4326), esriGeometryType.esriGeometryPolyline, out _);
            var group = new GroupLayerClass { Name = "Base" };
            group.Add(new FeatureLayerClass { Name = "roads", FeatureClass = IxriNex.FeatureClass.GetFeatureClassByPath(t["s\\roads.shp"]) });
            map.AddLayer(group);
            Assert.True(MapControlBLL.AddMapLayer(t["g.gdb\\wells"], out string msg), msg);
            // The group layer is expanded rather than listed, and the layer added through
            // AddMapLayer comes first, so index 1 is roads.
            Assert.Equal(new[] { "wells", "roads" }, MapControlBLL.GetMapLayers().Select(l => l.Name));
            Assert.True(MapControlBLL.GetMapLayer(1, out ILayer roads));
            Assert.True(MapControlBLL.GetLayerPath(roads, out string path));
            // A shapefile's path is the full folder path plus the file name, and a geodatabase
            // layer's path is the .gdb path plus the class name. A group layer has no path.
            Assert.Equal(Path.GetFullPath(t.Path + "/s") + "\\roads.shp", path);
            Assert.True(MapControlBLL.GetLayerPath(map.get_Layer(0), out path));
            Assert.Equal(Path.GetFullPath(t.Path + "/g.gdb") + "\\wells", path);
            Assert.False(MapControlBLL.GetLayerPath(group, out path));
            Assert.False(MapControlBLL.AddMapLayer(t["g.gdb\\none"], out msg));
            Assert.StartsWith("加载图层失败：", msg);

            map.SelectFeatures((IFeatureLayer)map.get_Layer(0), id);
            var selection = MapControlBLL.GetMapSelection(out int count);
            var features = (IEnumFeature)selection;
            features.Reset();
            Assert.Equal((1, id), (count, features.Next().OID));
        }
    }

    /// <summary>Plays the map page: answers each request of a batch search through Complete.</summary>
    static Func<string, Task<string>> Page(BatchSearchService service, Func<JObject, string> answer) => script =>
    {
        // Scripts look like Name({...}); the text after the first '(' with the trailing ')'
        // trimmed is the request JSON, and its index routes the answer back.
        var request = JObject.Parse(script.Substring(script.IndexOf('(') + 1).TrimEnd(')'));
        string json = answer(request);
        // A null answer sends nothing, which leaves the service to reach its timeout. The flag is
        // true for GetPointByAdress calls, and the script returns "null" because results arrive
        // only through Complete.
        if (json != null) service.Complete((int)request["index"], json, script.StartsWith("GetPointByAdress"));
        return Task.FromResult("null");
    };

    [Fact]
    public async Task BatchSearchesKeepOneRowPerAddressInOrder()
    {
        var service = new BatchSearchService(TimeSpan.FromMilliseconds(300));
        var requests = new List<JObject>();
        var results = await service.SearchAsync(new[] { "图书馆", "无此地", "超时", "坏数据" }, "北京", false, Page(service, r =>
        {
            requests.Add(r);
            switch ((string)r["keyWord"])
            {
                // Of these three candidates, one has numeric coordinates, one has them as strings
                // and one sits at longitude 500; two of the three must survive as candidates.
                case "图书馆": return "[{\"title\":\"国家图书馆\",\"address\":\"中关村南大街\",\"city\":\"北京市\",\"province\":\"北京市\",\"point\":{\"lng\":116.33,\"lat\":39.95}},{\"title\":\"首都图书馆\",\"point\":{\"lng\":\"116.47\",\"lat\":\"39.87\"}},{\"title\":\"坏点\",\"point\":{\"lng\":500,\"lat\":1}}]";
                case "无此地": return "[]";
                case "坏数据": return "{not json";
                default: return null;
            }
        }), CancellationToken.None, null);
        // Rows come back numbered 1 to 4 in input order, whether the page answered with a match,
        // an empty list, no reply or malformed JSON.
        Assert.Equal(new[] { "1", "2", "3", "4" }, results.Select(r => r.序号));
        Assert.Equal(("国家图书馆", 116.33, "图书馆", 2, true), (results[0].名称, results[0].x坐标, results[0].原始地址, results[0].Candidates.Count, results[0].HasCandidates));
        Assert.Equal(("未找到", false, "没有可用坐标"), (results[1].搜索状态, results[1].HasLocation, results[1].地址));
        Assert.Equal("超时", results[2].搜索状态);
        Assert.Equal("未找到", results[3].搜索状态);
        Assert.All(requests, r => Assert.Equal((3, "北京", true), ((int)r["method"], (string)r["cityName"], (bool)r["isMulti"])));

        // With the flag true, the page answers with one lng/lat object and the row is named after
        // the input text.
        var geocoded = await service.SearchAsync(new[] { "中关村南大街5号" }, "北京", true, Page(service, r => "{\"lng\":116.32,\"lat\":39.94}"), CancellationToken.None, null);
        Assert.Equal(("中关村南大街5号", 116.32, "已匹配"), (geocoded[0].名称, geocoded[0].x坐标, geocoded[0].搜索状态));
        var cancelled = new CancellationTokenSource();
        // Cancelling inside the first request must abort the whole batch with
        // OperationCanceledException or a subclass.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => service.SearchAsync(new[] { "a", "b" }, "", false, Page(service, r => { cancelled.Cancel(); return "[]"; }), cancelled.Token, null));
    }

    [Fact]
    public async Task AllPagesOfASearchAreCollectedOrTheExportIsRefused()
    {
        var service = new AllSearchResultsService();
        var scripts = new List<string>();
        string Page(int n) => "[" + string.Join(",", Enumerable.Range(0, n).Select(i => "{\"title\":\"p" + i + "\",\"point\":{\"lng\":116,\"lat\":39}}")) + "]";
        Func<string, Task<string>> Execute(Action<int> answer) => script =>
        {
            scripts.Add(script);
            // 21 is the length of "collectSearchResults(", so what remains before the ')' is the
            // export id.
            if (script.StartsWith("collect")) answer(int.Parse(script.Substring(21).TrimEnd(')')));
            return Task.FromResult("null");
        };
        var progress = new List<string>();
        // Page 1 with ten items arrives before page 0 with two. Both count toward the reported
        // total of 12, and the rows are numbered 1 to 12.
        var rows = await service.CollectAsync(Execute(id => { service.Receive(id, Page(10), 1, 2, 12); service.Receive(id, Page(2), 0, 2, 12); }),
            CancellationToken.None, new Progress<string>(progress.Add));
        Assert.Equal(Enumerable.Range(1, 12).Select(i => i.ToString()), rows.Select(r => r.序号));
        Assert.Equal("p0", rows[0].名称);
        // The export is closed with cancelSearchExport for the same id even when collection
        // succeeds.
        Assert.Equal(new[] { "collectSearchResults(1)", "cancelSearchExport(1)" }, scripts);

        // A page count that changes from 2 to 3 mid-export is refused.
        var changed = await Assert.ThrowsAsync<InvalidOperationException>(() => service.CollectAsync(Execute(id => { service.Receive(id, Page(1), 0, 2, 2); service.Receive(id, Page(1), 1, 3, 2); }), CancellationToken.None, null));
        Assert.Equal("搜索结果在导出过程中发生变化，请重新搜索后再导出。", changed.Message);
        // A reported total of 150 with only 3 items delivered is refused instead of being returned
        // short.
        var capped = await Assert.ThrowsAsync<InvalidOperationException>(() => service.CollectAsync(Execute(id => service.Receive(id, Page(3), 0, 1, 150)), CancellationToken.None, null));
        Assert.StartsWith("百度地图报告 150 个地点，但当前仅开放 3 个", capped.Message);
        // A page for another id is ignored, and Fail ends the wait with its message as the
        // exception text.
        var failed = await Assert.ThrowsAsync<InvalidOperationException>(() => service.CollectAsync(Execute(id => { service.Receive(id + 1, Page(1), 0, 1, 1); service.Fail(id, "页面出错"); }), CancellationToken.None, null));
        Assert.Equal("页面出错", failed.Message);
        Assert.Empty(await service.CollectAsync(Execute(id => service.Receive(id, "[]", 0, 0, 0)), CancellationToken.None, null));
    }

    [Fact]
    public void SearchResultsAndRecordsArePagedByTheViewModel()
    {
        var state = new WorkspaceViewModel();
        var rows = Enumerable.Range(1, 23).Select(i => new ShowPoiDto { 名称 = "r" + i }).ToList();
        int revision = state.ResultsRevision;
        state.IsSearching = true;
        Assert.False(state.CanEdit);
        // Page 2 starting at r11 shows a page size of 10, so 23 rows make 3 pages. The requested
        // page 5 is clamped to 3, which holds rows 21 to 23.
        state.PublishResults(rows, true, "批量", -1, 5, -1);
        Assert.Equal((3, 3, 3, false), (state.PageCount, state.CurrentPage, state.SearchResults.Count, state.IsSearching));
        Assert.Equal(revision + 1, state.ResultsRevision);
        state.CurrentPage = 2;
        Assert.Equal("r11", state.SearchResults[0].名称);
        // Here the total, the page and the page count are taken as given rather than computed from
        // the ten rows.
        state.PublishResults(rows.Take(10).ToList(), false, "地点搜索", 95, 4, 10);
        Assert.Equal((95, 4, 10, "4 / 10 页"), (state.TotalSearchCount, state.CurrentPage, state.PageCount, state.PageText));
        int search = state.ActiveSearchId;
        state.ClearResults();
        Assert.Equal((search + 1, 0, "暂无结果"), (state.ActiveSearchId, state.SearchResults.Count, state.PageText));

        state.PublishRecordPage(new List<FeatureMsgDto> { new FeatureMsgDto { Id = 1 } }, 250, 2);
        // 250 records make 3 pages, so page 2 can move both ways.
        Assert.Equal((3, "2 / 3 页", true, true), (state.RecordPageCount, state.RecordPageText, state.CanPreviousRecordPage, state.CanNextRecordPage));
        state.Records = null;
        Assert.Equal((0, 0, "0 条记录"), (state.RecordPage, state.RecordPageCount, state.RecordPageText));
    }

    [Fact]
    public void TheMapPageIsEmbeddedWithItsKeyPlaceholder()
    {
        using (var t = new TempDir())
        {
            string file = Path.Combine(t.Path, "bdMap.html");
            Assert.True(PathHelper.ExportResource("BaseGeoDataOnline.MapWeb.bdMap.html", file, true));
            // The exported page still carries the %apiKey% placeholder, not a key.
            Assert.Contains("ak=%apiKey%", File.ReadAllText(file));
        }
    }
}
