/*
 * Holds the search and record state for a WPF workspace and builds its dialogs. The view model
 * raises PropertyChanged for every derived property whose inputs change. Search rows arrive
 * through PublishResults, either as a batch list that is sliced locally into pages of ten or as a
 * response-paged overview that keeps the page numbers it was given. ClearResults bumps
 * ActiveSearchId so that callers can drop late responses, and PublishRecordPage swaps in one
 * record page at a time. DialogChrome styles each dialog, picks its owner and centres it over that
 * owner in two passes, and ChoiceDialog builds a filterable picker on top of it.
 */
using BaseGeoDataOnline.DTO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using Path = System.Windows.Shapes.Path;
using TextBox = System.Windows.Controls.TextBox;
using Binding = System.Windows.Data.Binding;

namespace BaseGeoDataOnline.UI
{
    // 工作台状态：viewmodel内容以搜索和记录核心功能为主。
    public sealed class WorkspaceViewModel : INotifyPropertyChanged
    {
        // 固定分页容量。
        public const int SearchPageSize = 10;
        /// <summary>
        /// Backing fields: each public setter goes through Set, so PropertyChanged fires only when
        /// a value really changes.
        /// </summary>
        private string _layerPath = "";
        private string _city = "";
        private string _keyword = "";
        private string _status = "正在准备地图…";
        private string _resultDescription = "";
        private string _geometryType = "";
        /// <summary>
        /// Page numbers are 1-based; CurrentPage 0 with PageCount 0 is the empty state.
        /// </summary>
        private int _currentPage;
        private int _pageCount;
        private int _totalSearchCount;
        private int _resultsRevision;
        /// <summary>
        /// Only ClearResults changes this value here; comparing it against a response's id is left
        /// to the caller.
        /// </summary>
        private int _activeSearchId;
        private int _recordPage;
        private int _totalRecords;
        private bool _citySearch = true;
        private bool _mapReady;
        private bool _isSearching;
        private bool _isLoading;
        private bool _isSaving;
        private bool _hasSearchResults;
        private bool _isBatchResult;
        private bool _isRedrawing;

        /// <summary>
        /// _allResults keeps every row from the last publish. _results is what the list shows: one
        /// page of ten rows for a batch, or a copy of all rows for an overview.
        /// </summary>
        private List<ShowPoiDto> _results = new List<ShowPoiDto>();
        private List<ShowPoiDto> _allResults = new List<ShowPoiDto>();
        private List<FeatureMsgDto> _records = new List<FeatureMsgDto>();
        private ShowPoiDto _selectedSearchResult;
        private FeatureMsgDto _selectedRecord;

        public string LayerPath
        {
            get { return _layerPath; }
            // The dependent names are raised after Set even when the path is unchanged, because
            // LayerName, HasLayer and RecordSummary are computed from LayerPath.
            set { Set(ref _layerPath, value); Notify("LayerName", "HasLayer", "RecordSummary"); }
        }

        /// <summary>
        /// GetFileName keeps the last path segment, so "data\roads.shp" is shown as "roads.shp".
        /// </summary>
        public string LayerName => HasLayer ? System.IO.Path.GetFileName(LayerPath) : "选择记录图层";

        public bool HasLayer => !string.IsNullOrWhiteSpace(LayerPath);

        public string RecordGeometryType
        {
            get { return _geometryType; }
            set { Set(ref _geometryType, value); }
        }

        public string City
        {
            get { return _city; }
            set { Set(ref _city, value); }
        }

        public string Keyword
        {
            get { return _keyword; }
            set { Set(ref _keyword, value); }
        }

        public string Status
        {
            get { return _status; }
            set { Set(ref _status, value); }
        }

        public bool CitySearch
        {
            get { return _citySearch; }
            set { Set(ref _citySearch, value); }
        }

        public bool MapReady
        {
            get { return _mapReady; }
            // Every busy flag re-raises all the Can* gates, because each gate is computed from
            // several flags together.
            set { Set(ref _mapReady, value); NotifyBusy(); }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            set { Set(ref _isSearching, value); NotifyBusy(); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { Set(ref _isLoading, value); NotifyBusy(); }
        }

        public bool IsSaving
        {
            get { return _isSaving; }
            set { Set(ref _isSaving, value); NotifyBusy(); }
        }

        public bool IsRedrawing
        {
            get { return _isRedrawing; }
            set { Set(ref _isRedrawing, value); NotifyBusy(); }
        }

        /// <summary>
        /// CanSearch and CanLoad test the same conditions. CanEdit ignores MapReady, so it can be
        /// true before the map is ready.
        /// </summary>
        public bool CanSearch => MapReady && !IsSearching && !IsLoading && !IsSaving && !IsRedrawing;
        public bool CanLoad => MapReady && !IsSearching && !IsLoading && !IsSaving && !IsRedrawing;
        public bool CanEdit => !IsLoading && !IsSearching && !IsSaving && !IsRedrawing;

        // 结果代次令迟到响应不能覆盖后发起的搜索。
        public int ActiveSearchId { get => _activeSearchId; set => _activeSearchId = value; }

        public int CurrentPage
        {
            get { return _currentPage; }
            // For a batch result, this re-slices _results at once, even when Set saw no change.
            // For an overview, only the number changes and the caller has to fetch that page.
            set { Set(ref _currentPage, value); if (IsBatchResult) UpdateBatchPage(); NotifyPage(); }
        }

        public int PageCount
        {
            get { return _pageCount; }
            set { Set(ref _pageCount, value); NotifyPage(); }
        }

        public int TotalSearchCount
        {
            get { return _totalSearchCount; }
            // Only PublishResults and ClearResults set this, and SearchTitle is re-raised because
            // it embeds the count.
            private set { Set(ref _totalSearchCount, value); Notify("SearchTitle"); }
        }

        /// <summary>
        /// With page 2 of 5, this reads "2 / 5 页".
        /// </summary>
        public string PageText => PageCount == 0 ? "暂无结果" : string.Format("{0} / {1} 页", CurrentPage, PageCount);

        public bool CanPreviousPage => CanSearch && CurrentPage > 1;

        /// <summary>
        /// The CurrentPage &gt; 0 test rules out the empty 0/0 state.
        /// </summary>
        public bool CanNextPage => CanSearch && CurrentPage > 0 && CurrentPage < PageCount;

        public bool HasSearchResults
        {
            get { return _hasSearchResults; }
            private set { Set(ref _hasSearchResults, value); }
        }

        public bool IsBatchResult
        {
            get { return _isBatchResult; }
            private set { Set(ref _isBatchResult, value); }
        }

        // 概览与批量连续列表共用相同分页容量；两者仅在数据范围上不同。
        public bool IsPagedResult => true;

        /// <summary>
        /// Goes up once per PublishResults, so a new publish can be detected even when its rows
        /// equal the previous ones.
        /// </summary>
        public int ResultsRevision => _resultsRevision;

        public string ResultDescription
        {
            get { return _resultDescription; }
            private set { Set(ref _resultDescription, value); }
        }

        public List<ShowPoiDto> SearchResults => _results;
        public List<ShowPoiDto> AllSearchResults => _allResults;

        public List<FeatureMsgDto> Records
        {
            get => _records;
            // An assigned list is treated as one complete page: total is its count and page is 1.
            // A null list becomes an empty page with page 0.
            set => PublishRecordPage(value, value?.Count ?? 0, 1);
        }

        public int TotalRecords => _totalRecords;
        public int RecordPage => _recordPage;
        /// <summary>
        /// Ceiling division: a total of 0 gives 0 pages, exactly one page size gives 1, and one row
        /// more gives 2.
        /// </summary>
        public int RecordPageCount => (_totalRecords + BLL.MapDataLoader.RecordPageSize - 1) / BLL.MapDataLoader.RecordPageSize;
        public string RecordPageText => RecordPageCount == 0 ? "0 条记录" : _recordPage + " / " + RecordPageCount + " 页";
        public bool CanPreviousRecordPage => CanEdit && RecordPage > 1;
        /// <summary>
        /// With no records, both RecordPage and RecordPageCount are 0, so both record paging gates
        /// are false.
        /// </summary>
        public bool CanNextRecordPage => CanEdit && RecordPage < RecordPageCount;

        // 记录页跳转时一次性换入过滤后的记录页与分页状态，避免页面控制器重复通知。
        public void PublishRecordPage(
            List<FeatureMsgDto> rows,
            int total,
            int page)
        {
            // A null list is replaced by an empty one, so Records.Count in RecordSummary always
            // has a list to count.
            _records = rows ?? new List<FeatureMsgDto>();
            _totalRecords = total;
            // Page 0 marks an empty set; any other page is stored as passed, without being clamped
            // to RecordPageCount.
            _recordPage = total == 0 ? 0 : page;
            // The selection is reset because the previously selected row belonged to the page
            // being replaced.
            SelectedRecord = null;
            // The fields above are written directly, so every dependent name is raised here, once.
            Notify("Records", "TotalRecords", "RecordPage", "RecordPageCount",
                "RecordPageText", "RecordsTitle", "RecordSummary",
                "CanPreviousRecordPage", "CanNextRecordPage");
        }

        public string SearchTitle => "搜索结果 · " + TotalSearchCount;
        public string RecordsTitle => "记录 · " + TotalRecords;
        /// <summary>
        /// With 10 rows shown out of 37, this reads "本页 10 / 共 37 条".
        /// </summary>
        public string RecordSummary => HasLayer
            ? "本页 " + Records.Count + " / 共 " + TotalRecords + " 条"
            : "未选择图层";

        public ShowPoiDto SelectedSearchResult
        {
            get { return _selectedSearchResult; }
            set
            {
                Set(ref _selectedSearchResult, value);
                // Both flags are computed from the selected item, so they are raised alongside it.
                Notify("HasSearchSelection", "HasCandidates");
            }
        }

        public FeatureMsgDto SelectedRecord
        {
            get { return _selectedRecord; }
            set { Set(ref _selectedRecord, value); Notify("HasRecordSelection"); }
        }

        /// <summary>
        /// A selection alone is not enough; the item must also report a location.
        /// </summary>
        public bool HasSearchSelection => SelectedSearchResult != null
                                          && SelectedSearchResult.HasLocation;

        public bool HasCandidates => SelectedSearchResult != null
                                     && SelectedSearchResult.HasCandidates;

        public bool HasRecordSelection => SelectedRecord != null;

        // 一次性发布批量数据与页状态，避免控制器多次通知引起重复截取和刷新。
        public void PublishResults(
            List<ShowPoiDto> rows,
            bool batch,
            string description,
            int total = -1,
            int page = -1,
            int pages = -1)
        {
            // The order matters here: mode, rows and description come first, then the count,
            // paging and slicing. IsSearching and the revision come last, so listeners see a
            // consistent state.
            IsBatchResult = batch;
            _allResults = rows ?? new List<ShowPoiDto>();
            ResultDescription = description;
            // A batch total is always its row count, and the passed total is ignored. An overview
            // uses the response total, with a negative value meaning "use the row count", floored
            // at 0. For example, -1 with 10 rows gives 10, and 245 with 10 rows gives 245.
            TotalSearchCount = batch
                ? _allResults.Count
                : Math.Max(0, total < 0 ? _allResults.Count : total);
            if (batch)
            {
                // 23 rows give ceil(2.3) = 3 pages. A page of -1 becomes 1, a page of 7 is clamped
                // to 3, and 0 rows give page 0.
                _pageCount = (int)Math.Ceiling(
                    _allResults.Count / (double)SearchPageSize);
                _currentPage = _pageCount == 0
                    ? 0 : Math.Min(
                        _pageCount, Math.Max(1, page < 0 ? 1 : page));
                // The fields are written directly so that the CurrentPage setter does not slice a
                // second time. UpdateBatchPage slices once, clears the selection and raises
                // SearchResults.
                UpdateBatchPage();
            }
            else
            {
                // 概览页号与数量均由响应提供，不可由浏览暗中覆盖。
                if (pages >= 0) _pageCount = pages;
                // A negative page or pages argument leaves the previous value in place.
                if (page >= 0) _currentPage = page;
                // An empty response forces 0/0, whatever page numbers came with it.
                if (_allResults.Count == 0)
                {
                    _pageCount = 0;
                    _currentPage = 0;
                }
                // _results becomes a separate list object holding the same rows, so it is not the
                // same instance as _allResults.
                _results = new List<ShowPoiDto>(_allResults);
                SelectedSearchResult = null;
                Notify("SearchResults");
            }
            // Raised for both modes. NotifyPage covers the page fields that were written without
            // notification.
            Notify("AllSearchResults");
            NotifyPage();
            HasSearchResults = true;
            // Clearing IsSearching runs NotifyBusy, which re-evaluates the search and paging
            // gates.
            IsSearching = false;
            // The revision is raised last, after the data and page state are already consistent.
            _resultsRevision++;
            Notify("ResultsRevision");
        }

        // 清除后令所有未返回的搜索失效，避免其立即回填旧图上的点位。
        public void ClearResults()
        {
            // The id is incremented first, so a response tagged with the old id no longer matches.
            ActiveSearchId++;
            _allResults = new List<ShowPoiDto>();
            _results = new List<ShowPoiDto>();
            TotalSearchCount = 0;
            _currentPage = 0;
            _pageCount = 0;
            IsBatchResult = false;
            SelectedSearchResult = null;
            IsSearching = false;
            HasSearchResults = false;
            ResultDescription = "";
            // "ResultsCleared" matches no property of this class; it is raised as a name that
            // listeners can react to.
            Notify("SearchResults", "AllSearchResults", "ResultsCleared");
            NotifyPage();
        }

        // 批量结果保留完整数据集，只在该视图上截取当前页。
        private void UpdateBatchPage()
        {
            // Skips (page − 1) × 10 rows and takes 10. Page 3 of 23 rows skips 20 and takes the
            // last 3. Max(0, …) keeps page 0 from producing a skip of -10.
            _results = _allResults
                .Skip(Math.Max(0, (CurrentPage - 1) * SearchPageSize))
                .Take(SearchPageSize)
                .ToList();
            // The selection is cleared because the selected item may not be on the new slice.
            SelectedSearchResult = null;
            Notify("SearchResults");
        }

        private void NotifyBusy()
        {
            Notify("CanSearch", "CanLoad", "CanEdit", "CanPreviousPage",
                "CanNextPage", "CanPreviousRecordPage", "CanNextRecordPage");
        }

        private void NotifyPage()
        {
            Notify("PageText", "PageCount", "CurrentPage", "CanPreviousPage", "CanNextPage");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(params string[] names)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the calls cannot leave it null.
            var h = PropertyChanged;
            if (h != null) foreach (var n in names) h(this, new PropertyChangedEventArgs(n));
        }

        /// <summary>
        /// CallerMemberName supplies the property name, so the City setter raises "City". The
        /// static Equals handles null on either side.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value)) return;
            field = value;
            Notify(name);
        }
    }

    // 对话框外观、父窗口与居中定位的公共入口。
    public static class DialogChrome
    {
        /// <summary>
        /// Sequential layout matching the Win32 RECT: four 32-bit ints in screen pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NativeRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr window, out NativeRect rect);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr window,
                                                            out uint pid);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr window, IntPtr after,
                                                int x, int y, int width,
                                                int height, uint flags);

        // 前台窗口属于本进程时返回其句柄，否则返回进程主窗口句柄。
        public static IntPtr OwnerHandle()
        {
            // The foreground window may belong to another process, so its owning process id
            // decides which handle is returned.
            IntPtr h = GetForegroundWindow();
            uint p;
            GetWindowThreadProcessId(h, out p);
            return p == (uint)Process.GetCurrentProcess().Id
                ? h
                : Process.GetCurrentProcess().MainWindowHandle;
        }

        public static void Apply(Window dialog, string title, double width,
                                 double height)
        {
            dialog.Title = title;
            dialog.Width = width;
            dialog.Height = height;
            // Each minimum is capped by the requested size. Width 440 gives MinWidth 400, and
            // height 160 gives MinHeight 160.
            dialog.MinWidth = Math.Min(width, 400);
            dialog.MinHeight = Math.Min(260, height);
            dialog.FontFamily = new FontFamily("Microsoft YaHei UI");
            dialog.FontSize = 13;
            dialog.Background = System.Windows.Media.Brushes.White;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowInTaskbar = false;
            // The theme is merged into each dialog, so keys such as "PrimaryButton" resolve inside
            // it.
            dialog.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("/BaseGeoDataOnline;component/UI/WorkspaceTheme.xaml", UriKind.Relative)
            });
            // 优先由当前激活的WPF窗口作为Owner，否则以本进程的前台或主窗口为原生父窗口。
            var current = System.Windows.Application.Current?.Windows
                              .Cast<Window>().FirstOrDefault(w => w.IsActive);
            // The dialog itself is skipped, because WPF does not allow a window to own itself.
            if (current != null && current != dialog) dialog.Owner = current;
            else
            {
                // Repeats OwnerHandle's rule inline: take the foreground window if this process
                // owns it, otherwise the process main window.
                IntPtr foreground = GetForegroundWindow();
                uint pid;
                GetWindowThreadProcessId(foreground, out pid);
                if (pid != (uint)Process.GetCurrentProcess().Id)
                    foreground = Process.GetCurrentProcess().MainWindowHandle;
                // Without a WPF owner, the native handle is attached as owner; if it is zero, the
                // dialog is left unowned.
                if (foreground != IntPtr.Zero)
                    new WindowInteropHelper(dialog).Owner = foreground;
            }
            // 句柄创建后先按宿主区域定位，首帧渲染后再按实际窗口尺寸居中。
            dialog.SourceInitialized += (s, e) => Position(dialog);
            // Runs after the first render, when the real window size is known. It centres the
            // window's pixel rect over the owner's pixel rect. For example, an owner spanning
            // 100–1100 and a 400-wide dialog give x = 100 + (1000 − 400) / 2 = 400. The flags
            // 0x0015 keep the size and z-order and do not activate the window.
            dialog.ContentRendered += (s, e) =>
            {
                var window = new WindowInteropHelper(dialog);
                NativeRect host, own;
                // Moves the window only when there is a native owner and both rectangles can be
                // read.
                if (window.Owner != IntPtr.Zero && GetWindowRect(window.Owner, out host)
                    && GetWindowRect(window.Handle, out own))
                {
                    // For y, the same centring rule applies using the owner's and the dialog's
                    // heights.
                    SetWindowPos(window.Handle, IntPtr.Zero,
                        host.Left + (host.Right - host.Left - own.Right + own.Left) / 2,
                        host.Top + (host.Bottom - host.Top - own.Bottom + own.Top) / 2,
                        0, 0, 0x0015);
                }
            };
        }

        private static void Position(Window dialog)
        {
            // Conversion needs a PresentationSource; before the window has one, nothing is
            // positioned.
            var source = PresentationSource.FromVisual(dialog);
            if (source == null) return;
            // TransformFromDevice turns the owner's pixels into WPF units, so at 150% scaling 1500
            // px becomes 1000 units.
            var from = source.CompositionTarget.TransformFromDevice;
            // The work area is the fallback when there is no readable owner.
            Rect area = SystemParameters.WorkArea;
            IntPtr hostHandle = new WindowInteropHelper(dialog).Owner;
            NativeRect host;
            if (hostHandle != IntPtr.Zero && GetWindowRect(hostHandle, out host))
            {
                Point a = from.Transform(new Point(host.Left, host.Top));
                Point b = from.Transform(new Point(host.Right, host.Bottom));
                area = new Rect(a, b);
            }
            // Width is capped at the area less a 32-unit margin, but never below 320.
            dialog.Width = Math.Min(dialog.Width,
                                    Math.Max(320, area.Width - 32));
            // 自动高度窗口的最大高度由宿主区域约束。
            if (dialog.SizeToContent != SizeToContent.Manual)
            {
                // For auto-height windows, MaxHeight is also bounded by the host area, with a
                // floor of 180.
                dialog.MaxHeight = Math.Min(dialog.MaxHeight,
                    Math.Max(180, area.Height - 32));
            }
            // Height is NaN for auto-height windows, so only a fixed height is trimmed.
            if (!double.IsNaN(dialog.Height))
                dialog.Height = Math.Min(dialog.Height,
                                         Math.Max(dialog.MinHeight,
                                                  area.Height - 32));
            // 改为手动定位，并在宿主区域内居中。
            dialog.WindowStartupLocation = WindowStartupLocation.Manual;
            // An auto-height window uses ActualHeight, or 160 before layout has measured it.
            double height = double.IsNaN(dialog.Height)
                ? (dialog.ActualHeight > 0 ? dialog.ActualHeight : 160)
                : dialog.Height;
            // An area from 0 to 1000 with a 440-wide dialog gives Left = 280.
            dialog.Left = area.Left + (area.Width - dialog.Width) / 2;
            dialog.Top = area.Top + (area.Height - height) / 2;
        }

        // 按内容自动测高，并限制最大高度。
        public static void AutoHeight(Window dialog)
        {
            // Clears the fixed height and minimum that Apply set, so SizeToContent decides the
            // height.
            dialog.MinHeight = 0;
            dialog.Height = double.NaN;
            dialog.SizeToContent = SizeToContent.Height;
            dialog.ResizeMode = ResizeMode.NoResize;
            // MaxHeight is the work area less 60, and at least 180. Position may lower it further.
            dialog.MaxHeight = Math.Max(180,
                SystemParameters.WorkArea.Height - 60);
        }

        public static Button Button(string text, RoutedEventHandler action,
                                    bool primary = false)
        {
            // Primary buttons get a white icon brush. The left margin of 6 spaces buttons out in a
            // right-aligned row.
            var b = new Button
            {
                Content = UiIcons.WithText(
                    text,
                    UiIcons.ForText(text),
                    primary ? System.Windows.Media.Brushes.White : null),
                Margin = new Thickness(6, 0, 0, 0),
                MinWidth = 76
            };
            // A resource reference resolves the style from the theme merged into the dialog.
            if (primary) b.SetResourceReference(FrameworkElement.StyleProperty, "PrimaryButton");
            b.Click += action;
            return b;
        }

        public static bool Confirm(string text, string title)
        {
            // Returns true only when DialogResult is true; closing from the title bar yields null,
            // which counts as false.
            return ShowNotice(text, title, true);
        }

        public static void Notify(string text, string title = "在线采集")
        {
            ShowNotice(text, title, false);
        }

        private static bool ShowNotice(string text, string title, bool confirm)
        {
            // ShowDialog blocks until the notice closes.
            return CreateNotice(text, title, confirm).ShowDialog() == true;
        }

        // 说明使用 Info 图标；确认使用 Warning 图标，删除和清空以对应动作文字确认。
        public static Window CreateNotice(string text, string title,
                                          bool confirm)
        {
            var d = new Window();
            Apply(d, title, 440, 160);
            // Lowers the 400 minimum that Apply derived from the width of 440.
            d.MinWidth = 320;
            // Runs after Apply, so the height follows the content instead of the 160 passed in.
            AutoHeight(d);
            var panel = new StackPanel { Margin = new Thickness(18) };
            var body = UiIcons.WithText(text, confirm ? "Warning" : "Info");
            // Text longer than 340 units scrolls. Horizontal scrolling is disabled, which keeps
            // the content to the dialog's width.
            var scroll = new ScrollViewer
            {
                Content = body,
                MaxHeight = 340,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            };
            panel.Children.Add(scroll);
            var buttons = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Margin = new Thickness(0, 18, 0, 0)
            };
            panel.Children.Add(buttons);
            if (confirm)
            {
                buttons.Children.Add(Button("取消", (a, e) =>
                {
                    d.DialogResult = false;
                }));
            }
            // "删除" is checked before "清空". A notice that is not a confirmation always shows "确定".
            string actionText = confirm && title.Contains("删除") ? "删除"
                : confirm && title.Contains("清空") ? "清空" : "确定";
            buttons.Children.Add(Button(actionText, (a, e) =>
            {
                // Setting DialogResult closes the window, and ShowDialog returns this value.
                d.DialogResult = true;
            }, true));
            d.Content = panel;
            return d;
        }
    }

    // 选择列表中的一项及其在原列表中的序号。
    public sealed class ChoiceEntry
    {
        /// <summary>
        /// Index is the item's position in the caller's list, and filtering does not change it.
        /// </summary>
        public string Text { get; set; }
        public int Index { get; set; }
    }

    public sealed class ChoiceDialog : Window
    {
        private readonly List<ChoiceEntry> _values;
        private readonly ListBox _list;
        public string SelectedValue { get; private set; }
        public int SelectedIndex { get; private set; } = -1;

        public ChoiceDialog(string title, string hint, List<string> values)
        {
            // Indices are assigned before any filtering, so SelectedIndex always refers to the
            // caller's original list.
            _values = values.Select((v, i) => new ChoiceEntry { Text = v, Index = i }).ToList();
            DialogChrome.Apply(this, title, 500, 470);
            // Runs after Apply, so the 470 height gives way to content height, capped by
            // AutoHeight.
            DialogChrome.AutoHeight(this);
            var panel = new DockPanel { Margin = new Thickness(16), Background = System.Windows.Media.Brushes.White };
            var filterHost = new Grid { Margin = new Thickness(0, 0, 0, 10) };
            var filter = new TextBox
            {
                ToolTip = "筛选" + hint,
                Padding = new Thickness(30, 4, 8, 4),
                MinHeight = 30,
                Height = 30
            };
            filterHost.Children.Add(filter);
            // The search glyph sits inside the text box's 30-unit left padding. It ignores hit
            // testing, so clicks reach the text box.
            filterHost.Children.Add(new Path
            {
                Data = Geometry.Parse("M 11 6 A 5 5 0 1 1 1 6 A 5 5 0 1 1 11 6 M 10 10 L 15 15"),
                Stroke = new SolidColorBrush(Color.FromRgb(113, 129, 125)),
                StrokeThickness = 1.4,
                Width = 16,
                Height = 16,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),
                IsHitTestVisible = false
            });
            DockPanel.SetDock(filterHost, Dock.Top);
            panel.Children.Add(filterHost);

            // _list is added to the panel last; with DockPanel's default LastChildFill, it takes
            // the space that remains.
            var footer = DialogLayout.Footer(panel);
            footer.Children.Add(DialogChrome.Button("取消", (a, e) => DialogResult = false));
            var ok = DialogChrome.Button("确定", (a, e) => Accept(), true);
            // IsDefault lets Enter trigger Accept.
            ok.IsDefault = true;
            footer.Children.Add(ok);
            // Allows 32 units per item, clamped to 120–320: 3 items give 120, 6 give 192 and 20
            // give 320.
            _list = new ListBox
            {
                ItemsSource = _values,
                Height = Math.Min(320, Math.Max(120, values.Count * 32)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(220, 229, 225)),
                BorderThickness = new Thickness(1),
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch
            };
            ScrollViewer.SetHorizontalScrollBarVisibility(_list,
                ScrollBarVisibility.Disabled);
            ScrollViewer.SetVerticalScrollBarVisibility(_list,
                ScrollBarVisibility.Auto);
            var itemStyle = new Style(typeof(ListBoxItem));
            itemStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty,
                System.Windows.HorizontalAlignment.Stretch));
            itemStyle.Setters.Add(new Setter(Control.PaddingProperty,
                new Thickness(0)));
            itemStyle.Setters.Add(new Setter(FrameworkElement.FocusVisualStyleProperty,
                null));
            // The custom template replaces the default item chrome. The border is named "Row" so
            // the selection trigger can target it.
            var rowBorder = new FrameworkElementFactory(typeof(Border));
            rowBorder.Name = "Row";
            rowBorder.SetValue(Border.PaddingProperty, new Thickness(10, 7, 10, 7));
            rowBorder.SetValue(Border.BorderThicknessProperty,
                new Thickness(0, 0, 0, 1));
            rowBorder.SetValue(Border.BorderBrushProperty,
                new SolidColorBrush(Color.FromRgb(233, 239, 235)));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            rowBorder.AppendChild(presenter);
            var itemTemplate = new ControlTemplate(typeof(ListBoxItem))
            {
                VisualTree = rowBorder
            };
            // A selected item gets a green row background through the named border.
            itemTemplate.Triggers.Add(new Trigger
            {
                Property = ListBoxItem.IsSelectedProperty,
                Value = true,
                Setters =
                {
                    new Setter(Border.BackgroundProperty,
                        new SolidColorBrush(Color.FromRgb(224, 241, 231)), "Row")
                }
            });
            itemStyle.Setters.Add(new Setter(Control.TemplateProperty,
                itemTemplate));
            _list.ItemContainerStyle = itemStyle;
            // Long text is trimmed with an ellipsis, and the tooltip shows it in full.
            var template = new FrameworkElementFactory(typeof(TextBlock));
            template.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            template.SetBinding(ToolTipProperty, new Binding("Text"));
            template.SetValue(TextBlock.TextTrimmingProperty,
                TextTrimming.CharacterEllipsis);
            template.SetValue(TextBlock.TextWrappingProperty,
                TextWrapping.NoWrap);
            _list.ItemTemplate = new DataTemplate { VisualTree = template };
            // Each keystroke rebuilds the list from the full _values with a case-insensitive
            // substring match. An empty filter matches every entry. Replacing ItemsSource drops
            // the current selection.
            filter.TextChanged += (a, e) => _list.ItemsSource = _values
                .Where(v => v.Text.IndexOf(filter.Text, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
            // Double-clicking with nothing selected does nothing, because Accept returns early.
            _list.MouseDoubleClick += (a, e) => Accept();
            panel.Children.Add(_list);
            Content = panel;
        }

        private void Accept()
        {
            // With no selection, the dialog stays open and SelectedIndex stays -1.
            var entry = _list.SelectedItem as ChoiceEntry;
            if (entry == null) return;
            SelectedValue = entry.Text;
            SelectedIndex = entry.Index;
            DialogResult = true;
        }
    }

}
