/*
 * Hosts a WebView2 map page inside a WinForms dockable panel through an ElementHost, and connects
 * the shared workspace state to JavaScript functions defined by that page. A record layer is
 * picked and checked, all its ids are read, and one page of them is turned into GeoJSON and sent
 * with replaceRecordLayer. Reference layers and selections are drawn on top, and their load cost
 * is added into PUBLIC.Params.DisplayCost. Map readiness is set on each NavigationCompleted, and
 * the cached record JSON, label settings and drawing tool are sent again each time the page
 * becomes ready. Most script calls are skipped while MapReady is false. Searches, result paging,
 * record redraw and label display all go through named page functions.
 */
namespace BaseGeoDataOnline
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Newtonsoft.Json;
    using BaseGeoDataOnline.BLL;
    using BaseGeoDataOnline.DTO;
    using BaseGeoDataOnline.Helper;
    using BaseGeoDataOnline.UI;

    /// <summary>
    /// Passes itself to MainWorkspaceView as the IWorkspaceActions implementation, and owns the
    /// WebView2 control and the per-layer caches that its public methods read and update.
    /// </summary>
    public sealed class window : UserControl, IWorkspaceActions
    {
        private readonly MainWorkspaceView _view;
        /// <summary>
        /// Makes InitializeMap run only once, so NavigationCompleted is never subscribed twice even
        /// if Load is raised again.
        /// </summary>
        private bool _initialized;
        private readonly Microsoft.Web.WebView2.Wpf.WebView2 _map = new Microsoft.Web.WebView2.Wpf.WebView2();
        /// <summary>
        /// This is the same object as PUBLIC.Params.Workspace, which the static Search and
        /// ExecuteMap read directly, so instance and static code see the same flags.
        /// </summary>
        private readonly WorkspaceViewModel _state = PUBLIC.Params.Workspace;
        /// <summary>
        /// Covers only the record page currently shown and is replaced for each page, while
        /// _referenceCost adds up every reference load until ReloadMap or ClearReferenceLayers
        /// resets it. DisplayCost is kept at their sum.
        /// </summary>
        private MapLoadCost _recordCost = new MapLoadCost();
        private MapLoadCost _referenceCost = new MapLoadCost();
        /// <summary>
        /// Starts as an empty FeatureCollection, so the first NavigationCompleted can send a valid
        /// layer before any record layer has been chosen.
        /// </summary>
        private string _recordJson = "{\"type\":\"FeatureCollection\",\"features\":[]}";
        /// <summary>
        /// Holds every id of the record layer in the order RecordIdsAsync returned them. Pages are
        /// cut from this list, and ApplyRecordPage reads its Count, so it must be updated before a
        /// page is applied.
        /// </summary>
        private List<int> _recordIds = new List<int>();
        /// <summary>
        /// Label layers now on the map: those with IsRecord set are replaced with each record page,
        /// and reference ones are appended with each reference load.
        /// </summary>
        private readonly List<LabelLayerDto> _labelLayers = new List<LabelLayerDto>();
        /// <summary>
        /// Saved label settings keyed by PreferenceKey, so a layer loaded again gets its earlier
        /// fields and flags back.
        /// </summary>
        private readonly Dictionary<string, LabelLayerDto> _labelPreferences = new Dictionary<string, LabelLayerDto>();

        public window(object hook)
        {
            // Turns off WinForms autoscaling for this control; the WPF view inside the ElementHost
            // sizes itself.
            AutoScaleMode = AutoScaleMode.None;
            // Loaded before any layer exists, so the first RememberLabelLayers call can already
            // apply the saved settings.
            LoadLabelPreferences();
            _view = new MainWorkspaceView(this, _map, _state);
            Controls.Add(new System.Windows.Forms.Integration.ElementHost { Dock = DockStyle.Fill, Child = _view });
            // Map setup is deferred to the Load event rather than run in the constructor.
            Load += InitializeMap;
            // Both subscriptions are removed in Dispose. Without that, the static RecordsChanged
            // event would keep a disposed control reachable.
            PUBLIC.Params.RecordsChanged += RecordChanged;
            _state.PropertyChanged += BusyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PUBLIC.Params.RecordsChanged -= RecordChanged;
                _state.PropertyChanged -= BusyChanged;
                _view.DetachMap();
                // Clears the shared map reference only when it still points at this control's map,
                // so a map belonging to another instance is left alone.
                if (ReferenceEquals(PUBLIC.Params.mapWeb, _map)) PUBLIC.Params.mapWeb = null;
                _map.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Being an async void handler, it catches its own exceptions and shows them in the status
        /// text.
        /// </summary>
        private async void InitializeMap(object sender, EventArgs e)
        {
            if (_initialized) return;
            _initialized = true;
            try
            {
                // Published before startup so the static ExecuteMap can reach this map.
                PUBLIC.Params.mapWeb = _map;
                await PUBLIC.Params.startMapViewAsync(_map, null);
                // Runs on every navigation, including the reload that ReloadMap triggers after a
                // key change, so readiness and the record layer are set up again each time.
                _map.NavigationCompleted += async (source, args) =>
                {
                    try
                    {
                        // Ready needs both a successful navigation and a global map object on the
                        // page. ExecuteScriptAsync returns the result as JSON text, hence the
                        // comparison with the string "true".
                        _state.MapReady = args.IsSuccess && await _map.ExecuteScriptAsync("typeof map !== 'undefined' && !!map") == "true";
                        _state.Status = _state.MapReady ? "地图已就绪" : "地图未就绪，请检查 AK 和网络";
                        if (_state.MapReady)
                        {
                            // A fresh page has no layers, so the cached record page is sent again
                            // with fit set to true.
                            await _map.ExecuteScriptAsync("replaceRecordLayer(" + _recordJson + ",true)");
                            await UpdateLabels();
                            await UpdateDrawingTool();
                        }
                    }
                    catch (Exception ex) { _state.MapReady = false; _state.Status = "地图加载失败：" + ex.Message; }
                };
                ReloadMap();
            }
            catch (Exception ex) { _state.Status = "地图初始化失败：" + ex.Message; }
        }

        public bool HasMapApiKey => !string.IsNullOrWhiteSpace(Properties.Settings.Default.bdapiKey);

        public void SaveMapSettings(string key)
        {
            // A blank key is ignored and the stored key is kept.
            if (string.IsNullOrWhiteSpace(key)) return;
            Properties.Settings.Default.bdapiKey = key.Trim();
            Properties.Settings.Default.Save();
            ReloadMap();
        }

        private void ReloadMap()
        {
            // A reload discards everything drawn on the page, so search results, reference cost
            // and reference label layers are dropped here. Record label layers and _recordJson are
            // kept so NavigationCompleted can send them again.
            _state.MapReady = false;
            _state.ClearResults();
            _referenceCost = new MapLoadCost();
            PUBLIC.Params.DisplayCost = _recordCost;
            // MapReady is already false at this point, so CancelRedraw only resets the redraw
            // target and flag; its script call is skipped.
            CancelRedraw();
            _labelLayers.RemoveAll(l => !l.IsRecord);
            _state.Status = HasMapApiKey ? "正在加载地图…" : "请在设置中填写百度地图 AK";
            // Without a CoreWebView2 there is nothing to navigate yet, and the status text set
            // above stays.
            if (_map.CoreWebView2 == null) return;
            // The embedded template is exported with overwrite each time, so the %apiKey%
            // placeholder is present again before the current key is substituted in URL-escaped
            // form.
            PathHelper.ExportResource("BaseGeoDataOnline.MapWeb.bdMap.html", PathHelper.bdMapPath(), true);
            var html = File.ReadAllText(PathHelper.bdMapPath()).Replace("%apiKey%", Uri.EscapeDataString(Properties.Settings.Default.bdapiKey));
            File.WriteAllText(PathHelper.bdMapPath(), html);
            var uri = new Uri(PathHelper.bdMapPath());
            // If the page already shows this file, Reload is used so the rewritten key takes
            // effect; otherwise setting Source navigates to it.
            if (_map.Source == uri) _map.Reload(); else _map.Source = uri;
        }

        public async void SelectRecordLayer()
        {
            if (!_state.CanEdit) return;
            // Cancelling the dialog leaves the current layer unchanged; any error from LoadLayer
            // is shown through ShowError.
            try { if (ControlHelper.SelectTableOrFC(DialogChrome.OwnerHandle().ToInt32(), "选择记录图层", out var path, "要素类")) await LoadLayer(path); }
            catch (Exception ex) { ShowError(ex); }
        }

        public async void SelectArcMapRecordLayer()
        {
            if (!_state.CanEdit) return;
            try
            {
                // Only feature layers are offered, and the index from the dialog points back into
                // this filtered list.
                var layers = MapControlBLL.GetMapLayers().Where(layer => layer is ESRI.ArcGIS.Carto.IFeatureLayer).ToList();
                if (!ControlHelper.SelectValue("选择 ArcMap 图层", "图层名称", layers.Select(l => l.Name).ToList(), out _, out int index)) return;
                // A layer whose data source path cannot be found fails here, and the error is
                // shown in the catch below.
                if (!MapControlBLL.GetLayerPath(layers[index], out var path))
                    throw new InvalidOperationException("所选图层没有可用的数据源。");
                await LoadLayer(path);
            }
            catch (Exception ex) { ShowError(ex); }
        }

        /// <summary>
        /// All checks and choices come before any state changes. A failed spatial reference check
        /// throws, and a cancelled field choice returns with the previous layer untouched. Only
        /// after the ids and page 1 are read are the shared path, field and caches replaced.
        /// </summary>
        private async System.Threading.Tasks.Task LoadLayer(string path)
        {
            if (!GeoWorkBLL.GetSpatialReference(path, out var spatialReference)) throw new InvalidOperationException("图层需基于 WGS84 或 CGCS2000 坐标系。");
            // Only the pass or fail result is needed, so the COM object is released at once.
            if (spatialReference != null && System.Runtime.InteropServices.Marshal.IsComObject(spatialReference)) System.Runtime.InteropServices.Marshal.ReleaseComObject(spatialReference);
            if (!ControlHelper.SelectValue("选择名称字段", "字段名称", GeoWorkBLL.GetEditableStringFieldByData(path), out var fieldName, out _)) return;
            _state.IsLoading = true;
            _state.Status = "正在读取记录图层…";
            try
            {
                var ids = await MapDataLoader.RecordIdsAsync(path);
                var data = await MapDataLoader.RecordPageAsync(path, fieldName, ids, 1, _referenceCost);
                PUBLIC.Params.featurePath = path; PUBLIC.Params.fieldName = fieldName; PUBLIC.Params.FieldAndValueDtos = null;
                _recordIds = ids; _state.LayerPath = path; _state.RecordGeometryType = data.DrawingType; _state.PublishRecordPage(data.Records, ids.Count, 1);
                // The new page cost replaces the old record cost, and reference costs already
                // loaded are kept in the sum.
                _recordJson = data.Json; _recordCost = data.Cost; PUBLIC.Params.DisplayCost = _recordCost.Plus(_referenceCost);
                RememberLabelLayers(data, true);
                // Fit is true so the view moves to the newly loaded layer.
                if (_state.MapReady) await _map.ExecuteScriptAsync("replaceRecordLayer(" + data.Json + ",true)");
                await UpdateLabels(); await UpdateDrawingTool(); _state.Status = "每页 100 条，地图显示当前页";
            }
            finally { _state.IsLoading = false; }
        }

        /// <summary>
        /// Reloads the id list after records are saved or deleted elsewhere. It keeps the current
        /// page, or moves to the page holding the given id. With a page size of 100, an id at index
        /// 150 gives page 150 / 100 + 1 = 2.
        /// </summary>
        private async void RecordChanged(int? id)
        {
            try
            {
                _state.IsLoading = true;
                var ids = await MapDataLoader.RecordIdsAsync(PUBLIC.Params.featurePath);
                // Clamps the current page to the new page count, a ceiling division: 250 ids give
                // 3 pages. With 0 ids it gives 0, and Math.Max still keeps page at 1.
                var page = Math.Max(1, Math.Min(_state.RecordPage, (ids.Count + MapDataLoader.RecordPageSize - 1) / MapDataLoader.RecordPageSize));
                if (id.HasValue)
                {
                    var index = ids.IndexOf(id.Value);
                    // An id that is no longer in the list, such as a deleted one, leaves the
                    // clamped page in place.
                    if (index >= 0) page = index / MapDataLoader.RecordPageSize + 1;
                }
                var data = await MapDataLoader.RecordPageAsync(PUBLIC.Params.featurePath, PUBLIC.Params.fieldName, ids, page, _referenceCost);
                _recordIds = ids;
                // Fit is false so a refresh does not move the user's view.
                await ApplyRecordPage(data, page, false);
                // Selects the record again after the page is published. This is null when the id
                // was not found.
                if (id.HasValue) _state.SelectedRecord = _state.Records.FirstOrDefault(r => r.Id == id.Value);
            }
            catch (Exception ex) { _state.Status = "记录已保存，但地图未刷新：" + ex.Message; DialogChrome.Notify(_state.Status, "在线采集"); }
            finally { _state.IsLoading = false; }
        }

        /// <summary>
        /// Shared by refreshes and page moves. _recordIds must already hold the current ids,
        /// because the total count is taken from it.
        /// </summary>
        private async System.Threading.Tasks.Task ApplyRecordPage(MapLoadResult data, int page, bool fit)
        {
            _recordJson = data.Json; _recordCost = data.Cost; PUBLIC.Params.DisplayCost = _recordCost.Plus(_referenceCost);
            _state.PublishRecordPage(data.Records, _recordIds.Count, page);
            RememberLabelLayers(data, true);
            if (_state.MapReady)
                await _map.ExecuteScriptAsync("replaceRecordLayer(" + data.Json + "," + (fit ? "true" : "false") + ")");
            await UpdateLabels(); await UpdateDrawingTool();
        }

        private async void MoveRecordPage(int page)
        {
            // Out-of-range pages are ignored, so Previous on page 1 and Next on the last page do
            // nothing.
            if (!_state.CanEdit || page < 1 || page > _state.RecordPageCount) return;
            _state.IsLoading = true;
            try
            {
                var data = await MapDataLoader.RecordPageAsync(PUBLIC.Params.featurePath, PUBLIC.Params.fieldName, _recordIds, page, _referenceCost);
                // Fit is true here, so the map zooms to the new page.
                await ApplyRecordPage(data, page, true);
                _state.Status = "第 " + page + " 页 · 地图显示本页记录";
            }
            catch (Exception ex) { ShowError(ex); }
            finally { _state.IsLoading = false; }
        }

        public void PreviousRecordPage() => MoveRecordPage(_state.RecordPage - 1);
        public void NextRecordPage() => MoveRecordPage(_state.RecordPage + 1);
        /// <summary>
        /// Passing null refreshes while keeping the current page, clamped to the new page count.
        /// </summary>
        public void RefreshRecords() { if (_state.CanEdit && _state.HasLayer) RecordChanged(null); }

        private async System.Threading.Tasks.Task UpdateDrawingTool()
        {
            if (_state.MapReady)
                await _map.ExecuteScriptAsync("setDrawingType(" + JsonConvert.SerializeObject(_state.RecordGeometryType) + "," + (_state.IsRedrawing ? "true" : "false") + ")");
        }

        /// <summary>
        /// Listens only for the busy flags and MapReady. Drawing stays enabled only while none of
        /// loading, searching or saving is set. Including MapReady means a newly ready page gets
        /// the current state at once.
        /// </summary>
        private async void BusyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!_state.MapReady || (e.PropertyName != "IsLoading" && e.PropertyName != "IsSearching" && e.PropertyName != "IsSaving" && e.PropertyName != "MapReady")) return;
            // Script failures are ignored here because this async void handler has no caller to
            // report to.
            try { await _map.ExecuteScriptAsync("setDrawingEnabled(" + (!_state.IsLoading && !_state.IsSearching && !_state.IsSaving ? "true" : "false") + ")"); } catch { }
        }

        public void AddRecordLayerToArcMap()
        {
            if (!_state.HasLayer) return;
            // The status shows either the success text or the message returned by AddMapLayer.
            _state.Status = MapControlBLL.AddMapLayer(PUBLIC.Params.featurePath, out string message) ? "图层已加入 ArcMap" : message;
        }

        public async void LoadReferenceLayer()
        {
            if (!_state.CanLoad) return;
            try
            {
                if (!ControlHelper.SelectTableOrFC(DialogChrome.OwnerHandle().ToInt32(), "加载参考图层", out var path, "要素类")) return;
                if (!GeoWorkBLL.GetSpatialReference(path, out var spatialReference))
                    throw new InvalidOperationException("参考图层需基于 WGS84 或 CGCS2000 坐标系。");
                // Released right after the check, as in LoadLayer, because only the pass or fail
                // result is needed.
                if (spatialReference != null && System.Runtime.InteropServices.Marshal.IsComObject(spatialReference)) System.Runtime.InteropServices.Marshal.ReleaseComObject(spatialReference);
                _state.IsLoading = true; _state.Status = "正在加载参考数据…";
                // The loader receives the combined cost already on the map, meaning the record
                // page plus all reference loads.
                var data = await MapDataLoader.FromClassAsync(path, null, false, _recordCost.Plus(_referenceCost));
                await _map.ExecuteScriptAsync("addGeoJsonAndSetView(" + data.Json + ")");
                // Reference cost adds up across loads, unlike the record cost, which is replaced.
                _referenceCost = _referenceCost.Plus(data.Cost); PUBLIC.Params.DisplayCost = _recordCost.Plus(_referenceCost);
                // Passing false appends these as reference label layers and leaves the record
                // label layers as they are.
                RememberLabelLayers(data, false); await UpdateLabels(); _state.Status = "已加载参考要素 " + data.Cost.Features + " 个（当前参考要素共 " + _referenceCost.Features + " 个）";
            }
            catch (Exception ex) { ShowError(ex); }
            finally { _state.IsLoading = false; }
        }

        public async void LoadArcMapSelection()
        {
            if (!_state.CanLoad) return;
            try
            {
                var selection = MapControlBLL.GetMapSelection(out int count);
                // Returns before IsLoading is set; the finally block still sets it to false, which
                // has no effect.
                if (count == 0) { DialogChrome.Notify("请先在 ArcMap 中选择要素。", "未选择要素"); return; }
                _state.IsLoading = true; _state.Status = "正在读取 ArcMap 已选要素…";
                var data = await MapDataLoader.FromSelectionAsync(selection, count, _recordCost.Plus(_referenceCost));
                await _map.ExecuteScriptAsync("addGeoJsonAndSetView(" + data.Json + ")");
                _referenceCost = _referenceCost.Plus(data.Cost); PUBLIC.Params.DisplayCost = _recordCost.Plus(_referenceCost);
                RememberLabelLayers(data, false); await UpdateLabels(); _state.Status = "已显示 " + data.Cost.Features + " 个选中要素";
            }
            catch (Exception ex) { ShowError(ex); }
            finally { _state.IsLoading = false; }
        }

        public void ClearReferenceLayers()
        {
            if (!DialogChrome.Confirm("清空参考图层和搜索结果？记录不受影响。", "清空参考与搜索")) return;
            // Record cost, record label layers and the record layer on the page are kept; only the
            // reference and search state is reset.
            _state.ClearResults(); _referenceCost = new MapLoadCost(); PUBLIC.Params.DisplayCost = _recordCost;
            _labelLayers.RemoveAll(l => !l.IsRecord);
            ExecuteMap("clearReferenceAndSearch", ""); _state.Status = "已清空参考图层和搜索结果";
        }

        /// <summary>
        /// Prefixing by role keeps separate settings for one source used as a record and as a
        /// reference. A source named roads gives the keys "record|roads" and "reference|roads".
        /// </summary>
        private static string PreferenceKey(LabelLayerDto layer) => (layer.IsRecord ? "record|" : "reference|") + layer.Source;

        private void LoadLabelPreferences()
        {
            try
            {
                // Entries without a Source or SelectedFields are skipped. When two entries share a
                // key, the later one wins.
                var stored = JsonConvert.DeserializeObject<List<LabelLayerDto>>(Properties.Settings.Default.MapLabelPreferences);
                if (stored != null)
                    foreach (var layer in stored.Where(l => l != null && l.Source != null && l.SelectedFields != null))
                        _labelPreferences[PreferenceKey(layer)] = layer;
            }
            catch (JsonException)
            {
                // Invalid local preferences should not prevent the tool from opening.
            }
        }

        private void RememberLabelLayers(MapLoadResult data, bool record)
        {
            // Record layers are replaced as a set, so only the current page's record label layers
            // remain; reference layers are only appended.
            if (record) _labelLayers.RemoveAll(l => l.IsRecord);
            foreach (var layer in data.LabelLayers)
            {
                if (_labelPreferences.TryGetValue(PreferenceKey(layer), out var stored))
                {
                    layer.Enabled = stored.Enabled;
                    layer.Visible = layer.IsRecord || stored.Visible;
                    // Saved fields are kept only if the layer still has them. If none are left,
                    // the layer is disabled rather than shown with no fields.
                    layer.SelectedFields = stored.SelectedFields.Where(layer.Fields.Contains).ToList();
                    if (layer.SelectedFields.Count == 0) layer.Enabled = false;
                }
                _labelLayers.Add(layer);
            }
        }

        private System.Threading.Tasks.Task<string> UpdateLabels()
        {
            // Sends one object per label layer, with visible forced true for record layers. When
            // the map is not ready it returns a finished task with "null", so callers can await it
            // either way.
            return _state.MapReady
                ? _map.ExecuteScriptAsync("setFieldDisplay(" + JsonConvert.SerializeObject(_labelLayers.Select(l => new { id = l.Id, enabled = l.Enabled, visible = l.IsRecord || l.Visible, fields = l.SelectedFields })) + ")")
                : System.Threading.Tasks.Task.FromResult("null");
        }

        public async void ShowFieldDisplaySettings()
        {
            if (!_state.CanLoad) return;
            try
            {
                var dialog = new FieldDisplayDialog(_labelLayers);
                if (dialog.ShowDialog() != true) return;
                // Saved through layer.Copy(), and every saved setting is written, including those
                // for layers not currently loaded.
                foreach (var layer in dialog.Layers) _labelPreferences[PreferenceKey(layer)] = layer.Copy();
                Properties.Settings.Default.MapLabelPreferences = JsonConvert.SerializeObject(_labelPreferences.Values);
                Properties.Settings.Default.Save();
                foreach (var layer in _labelLayers)
                {
                    // First throws if the dialog has no layer with this Id; the catch then reports
                    // it through ShowError.
                    var updated = dialog.Layers.First(c => c.Id == layer.Id);
                    layer.Enabled = updated.Enabled;
                    layer.Visible = layer.IsRecord || updated.Visible;
                    layer.SelectedFields = updated.SelectedFields;
                }
                await UpdateLabels();
                _state.Status = "显示设置已更新";
            }
            catch (Exception ex) { ShowError(ex); }
        }

        /// <summary>
        /// Throws instead of returning quietly when busy, so the caller can report it. The search
        /// service runs page scripts through the delegate passed in.
        /// </summary>
        public async System.Threading.Tasks.Task RunBatchSearchAsync(string[] addresses, string city, bool geocoder, System.Threading.CancellationToken token, IProgress<string> progress)
        {
            if (!_state.CanSearch) throw new InvalidOperationException("地图未就绪或已有操作正在进行。");
            _state.IsSearching = true; _state.City = city;
            try
            {
                var results = await PUBLIC.Params.BatchSearch.SearchAsync(addresses, city, geocoder, script => _map.ExecuteScriptAsync(script), token, progress);
                _state.PublishResults(results, true, "批量地址搜索", results.Count, 1, -1);
                await ShowBatchPage();
                _state.Status = "匹配 " + results.Count(r => r.HasLocation) + " / " + results.Count + " 个地址";
            }
            catch (OperationCanceledException)
            {
                _state.Status = "已取消搜索，保留之前的结果";
                throw;
            }
            finally { _state.IsSearching = false; }
        }

        private System.Threading.Tasks.Task<string> ShowBatchPage()
            => _map.ExecuteScriptAsync("showUnifiedResults(" + JsonConvert.SerializeObject(_state.SearchResults.Where(r => r.HasLocation).Select(r => new { x = r.x坐标, y = r.y坐标, name = r.名称 })) + ")");

        /// <summary>
        /// Replaces one search result with the candidate the user picks, and keeps the full
        /// candidate list so the choice can be made again. For candidate 0 with name A and address
        /// B, the list shows "1. A · B".
        /// </summary>
        public void ChooseSearchCandidate(ShowPoiDto result)
        {
            if (result == null || !result.HasCandidates) return;
            if (!ControlHelper.SelectValue("选择地址匹配结果", "名称或地址", result.Candidates.Select((r, i) => (i + 1) + ". " + r.名称 + " · " + r.地址).ToList(), out _, out int selectedIndex)) return;
            var candidate = result.Candidates[selectedIndex];
            // The row number and original address come from the first result; the name, address,
            // region and coordinates come from the chosen candidate.
            var selected = new ShowPoiDto
            {
                序号 = result.序号,
                原始地址 = result.原始地址,
                名称 = candidate.名称,
                地址 = candidate.地址,
                省份 = candidate.省份,
                城市 = candidate.城市,
                x坐标 = candidate.x坐标,
                y坐标 = candidate.y坐标,
                搜索状态 = "已匹配",
                Candidates = result.Candidates
            };
            var results = new List<ShowPoiDto>(_state.AllSearchResults);
            var index = results.IndexOf(result);
            // Lookup is by reference, so if a newer search has already replaced the list, nothing
            // changes.
            if (index < 0) return;
            results[index] = selected;
            // Republishes the edited copy while keeping the current page, then redraws the markers
            // and centres on the choice.
            _state.PublishResults(results, true, _state.ResultDescription, results.Count, _state.CurrentPage, -1);
            _state.SelectedSearchResult = selected;
            ExecuteMap("showUnifiedResults", JsonConvert.SerializeObject(_state.SearchResults.Where(r => r.HasLocation).Select(r => new { x = r.x坐标, y = r.y坐标, name = r.名称 })));
            LocateSearchResult(selected);
        }

        public async System.Threading.Tasks.Task ExportSearchResultsAsync(System.Threading.CancellationToken token, IProgress<string> progress)
        {
            // IsSearching is set during export so other searches and loads are blocked until it
            // ends.
            if (_state.IsSearching || _state.IsLoading) throw new InvalidOperationException("请等待当前操作完成。");
            _state.IsSearching = true;
            try
            {
                // Batch results are exported from memory; other results are gathered from the page
                // through scripts.
                var results = _state.IsBatchResult
                    ? new List<ShowPoiDto>(_state.AllSearchResults)
                    : await PUBLIC.Params.SearchExport.CollectAsync(script => _map.ExecuteScriptAsync(script), token, progress);
                // Checked again after gathering, so a cancelled collection is never exported.
                token.ThrowIfCancellationRequested();
                SearchResultExporter.Export(this, results);
            }
            finally { _state.IsSearching = false; }
        }

        public void RunSearch(string keyword, string city, bool citySearch)
        {
            // A busy state returns quietly, while missing input throws so the caller can show the
            // message.
            if (!_state.CanSearch) return;
            if (string.IsNullOrWhiteSpace(keyword)) throw new InvalidOperationException("请输入搜索内容。");
            if (citySearch && string.IsNullOrWhiteSpace(city)) throw new InvalidOperationException("请填写城市。");
            _state.Keyword = keyword.Trim(); _state.City = city.Trim();
            Search(_state.Keyword, _state.City, false, citySearch, 0, 0, 0);
        }

        /// <summary>
        /// Static so it can be called without an instance; it works on PUBLIC.Params.Workspace.
        /// ActiveSearchId is incremented and sent as requestId. The method code is 2 when nearby is
        /// set, even with citySearch, then 3 for citySearch, otherwise 1.
        /// </summary>
        public static void Search(string keyword, string city, bool nearby, bool citySearch, double x, double y, double radius)
        {
            var state = PUBLIC.Params.Workspace;
            if (!state.CanSearch) return;
            state.ActiveSearchId++;
            state.IsSearching = true; state.Status = "正在搜索：" + keyword;
            var request = new SearchPoiDto { method = nearby ? 2 : citySearch ? 3 : 1, keyWord = keyword, cityName = city, x = x, y = y, radius = radius, page = 1, isMulti = false, requestId = state.ActiveSearchId };
            ExecuteMap("searchPoi", JsonConvert.SerializeObject(request));
        }

        /// <summary>
        /// Fire-and-forget helper that splices arguments in raw, so callers pass JSON or numeric
        /// text. It does nothing when there is no map or the map is not ready. On failure it clears
        /// IsSearching and puts the error in the status.
        /// </summary>
        private static async void ExecuteMap(string function, string arguments)
        {
            try
            {
                if (PUBLIC.Params.mapWeb != null && PUBLIC.Params.Workspace.MapReady)
                    await PUBLIC.Params.mapWeb.ExecuteScriptAsync(function + "(" + arguments + ")");
            }
            catch (Exception ex) { PUBLIC.Params.Workspace.IsSearching = false; PUBLIC.Params.Workspace.Status = "地图操作失败：" + ex.Message; }
        }

        public void PreviousPage() => MovePage(_state.CurrentPage - 1);
        public void NextPage() => MovePage(_state.CurrentPage + 1);
        public void FitSearchResults()
        {
            if (_state.CanSearch && _state.HasSearchResults) ExecuteMap("fitSearchResults", "");
        }
        private void MovePage(int page)
        {
            if (!_state.CanSearch || page < 1 || page > _state.PageCount) return;
            _state.CurrentPage = page;
            // Batch results are paged in memory and redrawn at once. Other results ask the page to
            // fetch the page, with IsSearching set for that request.
            if (_state.IsBatchResult)
                ExecuteMap("showUnifiedResults", JsonConvert.SerializeObject(_state.SearchResults.Where(r => r.HasLocation).Select(r => new { x = r.x坐标, y = r.y坐标, name = r.名称 })));
            else
            {
                _state.IsSearching = true;
                ExecuteMap("MovePage", page.ToString());
            }
        }
        public void LocateSearchResult(ShowPoiDto result)
        {
            if (result == null || !result.HasLocation) return;
            // Position takes latitude first, so the y coordinate is passed before x.
            var position = new GeoJSON.Net.Geometry.Position(result.y坐标, result.x坐标);
            ExecuteMap("setViewByGeoJson", BaseGeoDataOnline.BLL.FCtoGeoJsonBLL.CreateGeoJsonFromPosition(position, null));
        }
        public void RecordSearchResult(ShowPoiDto result)
        {
            if (!_state.CanEdit || result == null) return;
            new ScriptCallbackObject().AddPoint(result);
        }
        public void LocateRecord(FeatureMsgDto record)
        {
            if (record == null || !_state.HasLayer || _state.IsLoading) return;
            // Invariant culture keeps the id as a plain numeric literal for the script.
            ExecuteMap("locateRecord", record.Id.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        public void EditRecord(FeatureMsgDto record)
        {
            if (record == null || !_state.CanEdit) return;
            // The same fields list given to the dialog is later written back. The dialog's
            // Validate hook checks the rows against the layer before they are accepted.
            var fields = RecordRepository.ReadFields(PUBLIC.Params.featurePath, record.Id, null);
            var dialog = new BaseGeoDataOnline.View.WriteFieldValue { dtos = fields, IsEditingExisting = true, Validate = rows => RecordRepository.ValidateFields(PUBLIC.Params.featurePath, rows) };
            if (dialog.ShowDialog() != true) return;
            RecordRepository.UpdateAttributes(PUBLIC.Params.featurePath, record.Id, fields);
            // Refreshing with the id makes RecordChanged move to that record's page and select it
            // again.
            _state.Status = "已保存属性"; PUBLIC.Params.RequestRecordRefresh(record.Id);
        }
        public void RedrawRecord(FeatureMsgDto record)
        {
            if (record == null || !_state.CanEdit || !_state.MapReady) return;
            // An empty geometry type means drawing is not supported for this layer.
            if (_state.RecordGeometryType == "") throw new InvalidOperationException("当前几何类型不支持重新绘制。");
            LocateRecord(record);
            // The target path, id and type are stored in shared params before the page is told to
            // begin, so they are in place when a new shape comes back.
            PUBLIC.Params.Redraw = new RedrawTarget { Path = PUBLIC.Params.featurePath, Id = record.Id, Type = _state.RecordGeometryType };
            _state.IsRedrawing = true;
            _state.Status = "重绘中 · 绘制新图形，Esc 取消";
            ExecuteMap("beginRedraw", JsonConvert.SerializeObject(_state.RecordGeometryType) + "," + record.Id);
        }
        public void CancelRedraw()
        {
            // Clearing the target first resets the state even when the script call is skipped
            // because the map is not ready.
            PUBLIC.Params.Redraw = null;
            _state.IsRedrawing = false;
            ExecuteMap("cancelRecordRedraw", "");
        }
        public void DeleteRecord(FeatureMsgDto record)
        {
            if (record == null || !_state.CanEdit) return;
            // Deletes without asking for confirmation. With 201 ids on page 3, the refresh sees
            // 200 ids, so the page is clamped to 2.
            RecordRepository.Delete(PUBLIC.Params.featurePath, record.Id);
            _state.Status = "已删除：" + record.名称;
            PUBLIC.Params.RequestRecordRefresh(null);
        }
        /// <summary>
        /// Reports the error both in the status text and in a notification.
        /// </summary>
        private void ShowError(Exception ex) { _state.Status = ex.Message; DialogChrome.Notify(ex.Message, "操作未完成"); }
        public class AddinImpl : ESRI.ArcGIS.Desktop.AddIns.DockableWindow
        {
            private window _window;
            /// <summary>
            /// Creates the panel with the add-in Hook, and returns its Handle, which forces the
            /// WinForms handle to be created for the docking host.
            /// </summary>
            protected override IntPtr OnCreateChild() { _window = new window(Hook); return _window.Handle; }
            protected override void Dispose(bool disposing) { if (disposing && _window != null) _window.Dispose(); base.Dispose(disposing); }
        }
    }
}
