/*
 * Collects every page of a search result set into one ordered list. CollectAsync starts a run with
 * a new id by passing a command string to the supplied execute delegate, then waits while Receive
 * is called once per page with that id, or while Fail rejects the run. The fields hold the state
 * of the single active run, and a second call while one is pending throws. Each accepted page
 * restarts a 30-second idle timeout. When the stored page count matches the reported page count,
 * the rows are joined in page order, renumbered from 1, and the waiting call completes; the
 * finally block then clears state and sends a cancel command with the same id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BaseGeoDataOnline.DTO;
namespace BaseGeoDataOnline.BLL
{
    /// <summary>
    /// 一次性收集百度搜索的所有页面结果。
    /// </summary>
    public sealed class AllSearchResultsService
    {
        /// <summary>
        /// Keyed by zero-based page index, so a page delivered twice replaces its earlier rows
        /// instead of adding to them.
        /// </summary>
        private readonly SortedDictionary<int, List<ShowPoiDto>> _pages =
            new SortedDictionary<int, List<ShowPoiDto>>();
        private int _nextId;
        /// <summary>
        /// Id that callbacks must match; set back to 0 between runs so late callbacks are dropped.
        /// </summary>
        private int _activeId;
        /// <summary>
        /// -1 means no page has arrived yet; after the first page, every later page must report the
        /// same count.
        /// </summary>
        private int _pageCount = -1;
        /// <summary>
        /// Largest total reported by any page, checked against the final row count.
        /// </summary>
        private int _expected;
        private TaskCompletionSource<List<ShowPoiDto>> _completion;
        private CancellationTokenSource _timeout;
        private IProgress<string> _progress;

        public async Task<List<ShowPoiDto>> CollectAsync(
            Func<string, Task<string>> execute,
            CancellationToken token,
            IProgress<string> progress)
        {
            if (_completion != null)
            {
                throw new InvalidOperationException("正在获取全部搜索结果，请稍候。");
            }

            // _nextId starts at 0, so the first run gets id 1 and never matches the idle value 0
            // of _activeId.
            int id = ++_nextId;
            _activeId = id;
            _pages.Clear();
            _expected = 0;
            _pageCount = -1;
            _progress = progress;
            _completion = new TaskCompletionSource<List<ShowPoiDto>>();
            _timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
            // Receive calls CancelAfter again on every page, so the limit is 30 seconds without a
            // page, not 30 seconds for the whole run.
            _timeout.CancelAfter(TimeSpan.FromSeconds(30));
            try
            {
                await execute("collectSearchResults(" + id + ")");
                // This delay only ends when the linked token is cancelled, either by the idle
                // timeout or by the caller's token.
                Task timeout = Task.Delay(Timeout.Infinite, _timeout.Token);
                if (await Task.WhenAny(_completion.Task, timeout) != _completion.Task)
                {
                    // If the caller cancelled, this raises OperationCanceledException instead of
                    // the timeout error.
                    token.ThrowIfCancellationRequested();
                    throw new TimeoutException("获取全量结果超时，尚未导出文件。请稍后重试。");
                }
                var rows = await _completion.Task;
                // Example: a reported total of 150 with only 120 rows collected throws here
                // instead of returning a partial list.
                if (rows.Count < _expected)
                {
                    throw new InvalidOperationException(
                        "百度地图报告 " + _expected + " 个地点，但当前仅开放 " + rows.Count +
                        " 个可访问结果。为避免把不完整数据当成全量导出，请缩小搜索范围后重试。");
                }
                return rows;
            }
            finally
            {
                _activeId = 0;
                _completion = null;
                _pages.Clear();
                _timeout.Dispose();
                _timeout = null;
                _progress = null;
                await execute("cancelSearchExport(" + id + ")");
            }
        }

        public void Receive(int id, string json, int page, int pages, int total)
        {
            // Callbacks from an earlier or finished run are ignored.
            if (id != _activeId || _completion == null) return;
            try
            {
                // Page indexes are zero-based, so page 3 with pages 3 is rejected; at most 10000
                // pages are accepted.
                if (page < 0 || pages < 0 || pages > 10000 || total < 0 ||
                    (pages > 0 && page >= pages))
                {
                    throw new InvalidOperationException("搜索服务返回的页数无效。");
                }
                if (_pageCount >= 0 && pages != _pageCount)
                {
                    throw new InvalidOperationException("搜索结果在导出过程中发生变化，请重新搜索后再导出。");
                }
                _pageCount = pages;
                _expected = Math.Max(_expected, total);
                _pages[page] = BatchSearchService.ParseMatches(json, false);
                if (_timeout != null)
                {
                    _timeout.CancelAfter(TimeSpan.FromSeconds(30));
                }
                if (_progress != null)
                {
                    _progress.Report(string.Format("获取全部结果：第 {0} / {1} 页，已获取 {2} 条",
                        page + 1, Math.Max(1, pages), _pages.Values.Sum(p => p.Count)));
                }
                // pages 0 completes at once with no rows. Because each key is validated below
                // pages, a count equal to pages means every index from 0 to pages-1 is present.
                if (pages == 0 || _pages.Count == pages)
                {
                    var rows = _pages.OrderBy(pair => pair.Key).SelectMany(pair => pair.Value).ToList();
                    // Numbering continues across pages: with 10 rows on page 0, the first row of
                    // page 1 gets 11.
                    for (int i = 0; i < rows.Count; i++) rows[i].序号 = (i + 1).ToString();
                    _completion.TrySetResult(rows);
                }
            }
            catch (Exception e)
            {
                // Errors fail the waiting CollectAsync instead of reaching whoever called Receive;
                // TrySet ignores any result after the first.
                _completion.TrySetException(e);
            }
        }

        /// <summary>
        /// A failure message for the active run becomes an InvalidOperationException thrown from
        /// CollectAsync.
        /// </summary>
        public void Fail(int id, string message)
        {
            if (id == _activeId && _completion != null)
            {
                _completion.TrySetException(new InvalidOperationException(message));
            }
        }
    }
}
