/*
 * Runs address searches one at a time through a caller-supplied script executor, and pairs each
 * reply, which arrives separately, with its request by id. SearchAsync registers a
 * TaskCompletionSource under a fresh id and sends the call. It then waits until Complete fills
 * that entry from the shared _pending map or the timeout passes. ParseMatches turns the JSON into
 * rows, keeping only entries whose coordinates pass TryCoordinate. Complete must run while the id
 * is still pending, because SearchAsync removes it as soon as its wait ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json; using Newtonsoft.Json.Linq; using BaseGeoDataOnline.DTO;

namespace BaseGeoDataOnline.BLL
{
    public sealed class BatchSearchService
    {
        /// <summary>
        /// Incremented before each request, so ids start at 1 and do not repeat within one
        /// instance; the id is sent as the request's index and comes back to Complete.
        /// </summary>
        private int _requestId;
        /// <summary>
        /// Maps each in-flight request id to the completion its reply must set; an entry lives only
        /// while SearchAsync waits on it.
        /// </summary>
        private readonly Dictionary<int, TaskCompletionSource<List<ShowPoiDto>>> _pending = new Dictionary<int, TaskCompletionSource<List<ShowPoiDto>>>();
        private readonly TimeSpan _timeout;

        public BatchSearchService() : this(TimeSpan.FromSeconds(15)) { }
        public BatchSearchService(TimeSpan timeout) { _timeout = timeout; }

        public async Task<List<ShowPoiDto>> SearchAsync(string[] addresses, string city, bool geocoder,
            Func<string, Task<string>> execute, CancellationToken token, IProgress<string> progress)
        {
            var results = new List<ShowPoiDto>();
            for (var i = 0; i < addresses.Length; i++)
            {
                token.ThrowIfCancellationRequested();
                if (progress != null) progress.Report(string.Format("正在搜索 {0} / {1}：{2}", i + 1, addresses.Length, addresses[i]));
                var id = ++_requestId;
                var completion = new TaskCompletionSource<List<ShowPoiDto>>();
                _pending.Add(id, completion);
                var failure = "未找到";
                List<ShowPoiDto> matches;
                try
                {
                    var request = new SearchPoiDto { method = 3, cityName = city, keyWord = addresses[i], page = 1, isMulti = true, index = id };
                    // The result is not read from execute's return value but from completion,
                    // which Complete sets when the reply comes back.
                    await execute((geocoder ? "GetPointByAdress" : "searchPoi") + "(" + JsonConvert.SerializeObject(request) + ")");
                    var timeout = Task.Delay(_timeout, token);
                    // A reply arriving after the timeout finds no pending entry and is ignored; if
                    // the token is cancelled the delay ends, and the next line throws rather than
                    // reporting a timeout.
                    if (await Task.WhenAny(completion.Task, timeout) == completion.Task) matches = await completion.Task;
                    else { token.ThrowIfCancellationRequested(); matches = new List<ShowPoiDto>(); failure = "超时"; }
                }
                finally { _pending.Remove(id); }
                // With no matches a placeholder row keeps the address in the output, so there is
                // one row per address; its status is the not-found text or, after a timeout, the
                // timeout text.
                var first = matches.FirstOrDefault() ?? new ShowPoiDto { 名称 = addresses[i], 地址 = "没有可用坐标", HasLocation = false, 搜索状态 = failure };
                first.序号 = (i + 1).ToString(CultureInfo.InvariantCulture);
                first.原始地址 = addresses[i]; first.Candidates = matches;
                // For geocoder hits the generic result name is replaced by the input address.
                if (geocoder && first.HasLocation) { first.名称 = addresses[i]; first.地址 = addresses[i]; }
                results.Add(first);
                // A 120 ms pause between requests, which also observes cancellation.
                await Task.Delay(120, token);
            }
            return results;
        }

        /// <summary>
        /// Unknown ids, including requests that already timed out, are ignored; malformed JSON
        /// resolves the request with an empty list, so SearchAsync reports not found instead of
        /// failing.
        /// </summary>
        public void Complete(int id, string json, bool geocoder)
        {
            TaskCompletionSource<List<ShowPoiDto>> completion;
            if (!_pending.TryGetValue(id, out completion)) return;
            try { completion.TrySetResult(ParseMatches(json, geocoder)); }
            catch (JsonException) { completion.TrySetResult(new List<ShowPoiDto>()); }
        }

        public static List<ShowPoiDto> ParseMatches(string json, bool geocoder)
        {
            var results = new List<ShowPoiDto>();
            var root = JToken.Parse(json);
            if (geocoder)
            {
                double lng, lat;
                if (root.Type == JTokenType.Object && TryCoordinate(root["lng"], root["lat"], out lng, out lat)) results.Add(new ShowPoiDto { 名称 = "地址匹配结果", x坐标 = lng, y坐标 = lat, 搜索状态 = "已匹配" });
                return results;
            }
            // Input that is not an array yields an empty list rather than an error.
            if (root.Type != JTokenType.Array) return results;
            foreach (JToken result in root)
            {
                if (result.Type != JTokenType.Object) continue;
                // Accepts either capitalisation of the point key; entries without a valid point
                // object are skipped.
                var point = result["Point"] ?? result["point"];
                double lng, lat;
                if (point == null || point.Type != JTokenType.Object || !TryCoordinate(point["lng"], point["lat"], out lng, out lat)) continue;
                results.Add(new ShowPoiDto { 名称 = (string)result["title"], 地址 = (string)result["address"], 城市 = (string)result["city"], 省份 = (string)result["province"], x坐标 = lng, y坐标 = lat, 搜索状态 = "已匹配" });
            }
            return results;
        }
        private static bool TryCoordinate(JToken x, JToken y, out double lng, out double lat)
        {
            // lat must be assigned first because the second TryParse may not run; lng "116.4" with
            // lat "39.9" passes, while lng "200" fails the range check.
            lat = 0;
            return double.TryParse((string)x, NumberStyles.Float, CultureInfo.InvariantCulture, out lng)
                && double.TryParse((string)y, NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                && !double.IsNaN(lng) && !double.IsInfinity(lng) && !double.IsNaN(lat) && !double.IsInfinity(lat)
                && lng >= -180 && lng <= 180 && lat >= -90 && lat <= 90;
        }
    }
}
