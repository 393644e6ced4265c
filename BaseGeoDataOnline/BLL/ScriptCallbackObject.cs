/*
 * Handles calls from page script and turns them into record writes, search result updates and
 * status messages on the shared workspace state in Params. Drawings and picked points are checked
 * against the current record layer, given field values through the WriteFieldValue dialog and
 * saved through RecordRepository, after which a record refresh is requested. Search replies go
 * either to the batch service's pending requests or to the paged result view. Replies whose id no
 * longer matches the active search are dropped.
 */
using BaseGeoDataOnline.Helper;
using BaseGeoDataOnline.PUBLIC;
using BaseGeoDataOnline.UI;
using BaseGeoDataOnline.View;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;

namespace BaseGeoDataOnline.BLL
{
    /// <summary>
    /// COM-visible with a dual interface so script can call its public members; members marked
    /// ComVisible(false) are left out of that interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ScriptCallbackObject
    {
        [ComVisible(false)]
        public bool SaveDrawing(string type, string json)
        {
            try
            {
                // Drawing is refused while a load or search is running, and when no record layer
                // is chosen.
                if (Params.Workspace.IsLoading || Params.Workspace.IsSearching) throw new InvalidOperationException("请等待当前加载或搜索完成后再绘制。");
                if (!Params.Workspace.HasLayer) throw new InvalidOperationException("请先在“记录”中选择记录图层。");
                RedrawTarget target = Params.Redraw;
                // A pending redraw is tied to one layer path and geometry type; the save is
                // refused if either no longer matches the current layer or the drawn type.
                if (target != null && (target.Path != Params.featurePath || target.Type != type)) throw new InvalidOperationException("重绘目标已改变，请取消后重新选择记录。");
                System.Collections.Generic.List<DTO.FieldAndValueDto> values = null;
                // Only a new record asks for field values; a redraw passes null values, and its
                // status text reports the attributes as unchanged.
                if (target == null)
                {
                    values = RecordRepository.ReadFields(Params.featurePath, null, null);
                    if (!new WriteFieldValue { dtos = values, Validate = rows => RecordRepository.ValidateFields(Params.featurePath, rows) }.ShowDialog().GetValueOrDefault()) { Params.Workspace.Status = "已取消采集"; return false; }
                }
                // Passes the redraw target's id, or null for a new record.
                int id = RecordRepository.SaveGeometry(Params.featurePath, target == null ? (int?)null : target.Id, type, json, values);
                // The redraw state is cleared only after a successful save; on an exception it
                // stays set and the message is shown instead.
                Params.Redraw = null; Params.Workspace.IsRedrawing = false; Params.Workspace.Status = target == null ? "记录已保存" : "图形已更新，属性未变"; Params.RequestRecordRefresh(id);
                return true;
            }
            catch (Exception ex) { Params.Workspace.Status = ex.Message; DialogChrome.Notify(ex.Message, "采集未完成"); return false; }
        }
        public void CancelRedraw()
        {
            Params.Redraw = null; Params.Workspace.IsRedrawing = false; Params.Workspace.Status = "已取消重绘";
        }
        [ComVisible(false)]
        public void AddPoint(DTO.ShowPoiDto poi)
        {
            // Results without a location are ignored without a message.
            if (poi == null || !poi.HasLocation) return;
            try
            {
                if (!Params.Workspace.HasLayer) throw new InvalidOperationException("请先在“记录”中选择记录图层。");
                // Search hits are points, so only point record layers accept them.
                if (Params.Workspace.RecordGeometryType != "point") throw new InvalidOperationException("搜索地点只能写入点记录图层。");
                var values = RecordRepository.ReadFields(Params.featurePath, null, poi);
                if (!new WriteFieldValue { dtos = values, poiDto = poi, Validate = rows => RecordRepository.ValidateFields(Params.featurePath, rows) }.ShowDialog().GetValueOrDefault()) { Params.Workspace.Status = "已取消写入"; return; }
                // The point is stored as a one-element array built from x as longitude and y as
                // latitude.
                int id = RecordRepository.SaveGeometry(Params.featurePath, null, "point", Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new LngLat<double, double>(poi.x坐标, poi.y坐标) }), values);
                Params.Workspace.Status = "已写入：" + poi.名称; Params.RequestRecordRefresh(id);
            }
            catch (Exception ex) { Params.Workspace.Status = ex.Message; DialogChrome.Notify(ex.Message, "写入未完成"); }
        }
        /// <summary>
        /// Only fills the city when none is set, so a city the user already entered is kept.
        /// </summary>
        public void SetCity(string name) { if (string.IsNullOrEmpty(Params.Workspace.City)) Params.Workspace.City = name; }
        [ComVisible(false)]
        public void SearchPoint(double y, double x)
        {
            if (!Params.Workspace.CanSearch) return;
            SearchOption searchWindow = new SearchOption { keyWord = Params.Workspace.Keyword };
            if (searchWindow.ShowDialog().GetValueOrDefault()) window.Search(searchWindow.keyWord, Params.Workspace.City, true, false, x, y, searchWindow.radius);
        }
        public void LoadPoi(string keyword, string json, int pages, bool batch, int index, bool geocoder)
        {
            // Batch replies are matched by index to a pending SearchAsync request; a single search
            // counts its parsed results and passes the current ActiveSearchId, so the id check in
            // LoadSearchPage accepts it.
            if (batch) Params.BatchSearch.Complete(index, json, geocoder);
            else LoadSearchPage(keyword, json, pages, BatchSearchService.ParseMatches(json, false).Count, Math.Max(1, Params.Workspace.CurrentPage), Params.Workspace.ActiveSearchId);
        }
        public void LoadSearchPage(string keyword, string json, int pages, int total, int page, int requestId)
        {
            // Replies tagged with an older search id are dropped, so a slow earlier search cannot
            // replace newer results.
            if (requestId != Params.Workspace.ActiveSearchId) return;
            try {
                var results = BatchSearchService.ParseMatches(json, false);
                // Numbering assumes SearchPageSize results per page: page 3, item 0 gets "21".
                for (int i = 0; i < results.Count; i++) results[i].序号 = ((page - 1) * WorkspaceViewModel.SearchPageSize + i + 1).ToString();
                Params.Workspace.PublishResults(results, false, "地点搜索 · " + keyword, total, page, pages);
                Params.Workspace.Status = total == 0 ? "未找到相关地点" : "共 " + total + " 个地点 · 本页 " + results.Count + " 个";
            }
            catch (Newtonsoft.Json.JsonException) { SearchFailed("搜索结果解析失败，请重试"); }
        }
        /// <summary>
        /// Clears the result list and shows the message as the status.
        /// </summary>
        public void SearchFailed(string message)
        { Params.Workspace.PublishResults(new System.Collections.Generic.List<DTO.ShowPoiDto>(), false, "地点搜索 · " + Params.Workspace.Keyword, 0, 0, 0); Params.Workspace.Status = message; }
        /// <summary>
        /// Failures for anything other than the active search are ignored.
        /// </summary>
        public void SearchRequestFailed(int id, string message) { if (id == Params.Workspace.ActiveSearchId) SearchFailed(message); }
        /// <summary>
        /// Export pages and export failures are passed straight to Params.SearchExport by id.
        /// </summary>
        public void ReceiveExportPage(int id, string json, int page, int pages, int total) { Params.SearchExport.Receive(id, json, page, pages, total); }
        public void SearchExportFailed(int id, string message) { Params.SearchExport.Fail(id, message); }
    }
}
