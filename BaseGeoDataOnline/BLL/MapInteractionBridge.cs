/*
 * Connects a WebView2 map page to the host application. It keeps navigation on one local file,
 * refuses new windows, permission prompts and downloads, and handles JSON messages from that page.
 * Zoom requests move through a fixed ladder of factors. Drawing saves and point searches are
 * checked first, then run on the dispatcher at background priority through ScriptCallbackObject,
 * and a save reports its result back to the page by calling drawingCompleted. Status text goes to
 * Params.Workspace, and Attach needs CoreWebView2 to be initialised because the constructor
 * subscribes to it directly.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using BaseGeoDataOnline.PUBLIC;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BaseGeoDataOnline.BLL
{
    public sealed class MapInteractionBridge
    {
        /// <summary>
        /// Keys bridges on the browser without keeping it alive; a repeated Attach for the same
        /// browser reuses the existing bridge and ignores its new page argument.
        /// </summary>
        private static readonly ConditionalWeakTable<WebView2, MapInteractionBridge> Bridges =
            new ConditionalWeakTable<WebView2, MapInteractionBridge>();
        /// <summary>
        /// Zoom ladder: stepping up takes the first entry above the current factor, stepping down
        /// the last entry below it, so the factor stays between 1 and 4.
        /// </summary>
        private static readonly double[] DisplayZoomSteps = new[] { 1d, 1.25d, 1.5d, 2d, 3d, 4d };
        private readonly WebView2 _browser;
        private readonly Uri _trustedPage;
        /// <summary>
        /// True from the moment a save is accepted until its callback finishes; while set, further
        /// saves and searches are dropped.
        /// </summary>
        private bool _pending;
        private bool _searchPending;
        private double _displayZoom = 1;

        private MapInteractionBridge(WebView2 browser, Uri trustedPage)
        {
            // Only absolute file URIs are accepted, and the check runs before any handler is
            // subscribed.
            if (trustedPage == null || !trustedPage.IsAbsoluteUri || !trustedPage.IsFile)
            {
                throw new ArgumentException("地图页必须是本地文件。");
            }
            _browser = browser;
            _trustedPage = trustedPage;
            var core = browser.CoreWebView2;
            // Cancels navigation to anything that does not pass IsTrusted, so the page cannot
            // leave the configured file.
            core.NavigationStarting += (sender, args) =>
            {
                if (!IsTrusted(args.Uri))
                {
                    args.Cancel = true;
                    Params.Workspace.Status = "已阻止地图页跳转，请在浏览器中打开外部链接。";
                }
            };
            core.NewWindowRequested += (sender, args) => args.Handled = true;
            core.PermissionRequested += (sender, args) =>
                args.State = CoreWebView2PermissionState.Deny;
            core.DownloadStarting += (sender, args) => args.Cancel = true;
            core.WebMessageReceived += MessageReceived;
            core.Settings.IsZoomControlEnabled = false;
            // Built-in zoom is disabled, so ApplyDisplayZoom sets the factor; after each completed
            // navigation it applies the stored factor again, both to ZoomFactor and to the page's
            // setDisplayZoom.
            _browser.ZoomFactor = 1;
            core.NavigationCompleted += (a, b) => ApplyDisplayZoom(_displayZoom);
        }

        /// <summary>
        /// Matches on local path, ignoring case, and requires an empty query, so a link to the same
        /// file with a query string is rejected.
        /// </summary>
        private bool IsTrusted(string value)
        {
            Uri uri;
            return Uri.TryCreate(value, UriKind.Absolute, out uri)
                && uri.IsFile
                && string.Equals(
                    uri.LocalPath,
                    _trustedPage.LocalPath,
                    StringComparison.OrdinalIgnoreCase)
                && string.IsNullOrEmpty(uri.Query);
        }

        public static void Attach(WebView2 browser, Uri trustedPage)
        {
            // The factory runs only when this browser has no bridge yet.
            Bridges.GetValue(browser, b => new MapInteractionBridge(b, trustedPage));
        }

        private void MessageReceived(
            object sender,
            CoreWebView2WebMessageReceivedEventArgs args)
        {
            // Turns any exception from Receive into a status message so the event handler does not
            // throw.
            try
            {
                Receive(args);
            }
            catch (Exception exception)
            {
                Params.Workspace.Status = "地图请求未处理：" + exception.Message;
            }
        }

        private void Receive(CoreWebView2WebMessageReceivedEventArgs args)
        {
            // Messages from other sources are ignored without a reply.
            if (!IsTrusted(args.Source))
            {
                return;
            }
            JObject message;
            try
            {
                // Messages over 2097152 characters, or JSON that is not an object, are dropped
                // without a reply.
                if (args.WebMessageAsJson.Length > 2097152)
                {
                    return;
                }
                message = JObject.Parse(args.WebMessageAsJson);
            }
            catch
            {
                return;
            }
            var action = (string)message["action"];
            if (action == "displayZoom")
            {
                JToken directionToken = message["direction"];
                // Direction must be a JSON integer from -1 to 1; 0 leaves target at 1, which
                // resets the zoom.
                if (directionToken == null || directionToken.Type != JTokenType.Integer)
                {
                    return;
                }
                int delta = (int)directionToken;
                if (delta < -1 || delta > 1)
                {
                    return;
                }
                _browser.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    new Action(() =>
                    {
                        // Traces: at 1.5 up gives 2; at 4 up finds no higher step and stays 4; at
                        // 1.25 down gives 1. The 0.001 margin keeps the current step from being
                        // chosen again.
                        double target = 1;
                        if (delta > 0)
                        {
                            target = 4;
                            foreach (double step in DisplayZoomSteps)
                            {
                                if (step > _displayZoom + 0.001)
                                {
                                    target = step;
                                    break;
                                }
                            }
                        }
                        else if (delta < 0)
                        {
                            target = 1;
                            foreach (double step in DisplayZoomSteps)
                            {
                                if (step < _displayZoom - 0.001)
                                {
                                    target = step;
                                }
                            }
                        }
                        ApplyDisplayZoom(target);
                    }));
            }
            else if (action == "saveDrawing")
            {
                // A missing or non-positive id, or a save already pending, drops the message with
                // no drawingCompleted reply.
                var id = (int?)message["id"] ?? 0;
                var type = (string)message["type"];
                var coordinates = message["coordinates"] as JArray;
                if (id <= 0 || _pending)
                {
                    return;
                }
                // Bad shape or too many vertices still answers the page with
                // drawingCompleted(id,false).
                if (coordinates == null ||
                    coordinates.Count > MapLoadPolicy.MaxFeatureVertices ||
                    (type != "point" && type != "polyline" && type != "polygon"))
                {
                    AcknowledgeRejected(id);
                    return;
                }
                // Takes a snapshot at receipt; if either value differs (by !=) when the queued
                // work runs, the save is abandoned with a status message.
                var path = Params.featurePath;
                var target = Params.Redraw;
                // Set before queueing so messages arriving before the dispatcher runs are refused.
                _pending = true;
                _browser.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    new Action(async () =>
                    {
                        // Stays false on any exception, so the page is told the save failed.
                        bool ok = false;
                        try
                        {
                            Params.Workspace.IsSaving = true;
                            if (path != Params.featurePath || target != Params.Redraw)
                            {
                                throw new InvalidOperationException("重绘目标已改变，请重新绘制。");
                            }
                            var service = new ScriptCallbackObject();
                            // The coordinates are passed on as compact JSON text.
                            ok = service.SaveDrawing(
                                type,
                                coordinates.ToString(Formatting.None));
                        }
                        catch (Exception exception)
                        {
                            Params.Workspace.Status = "保存未完成：" + exception.Message;
                        }
                        finally
                        {
                            // Runs on success and on failure: the flags are cleared and the page
                            // is told the outcome, unless the browser core is already gone.
                            _pending = false;
                            Params.Workspace.IsSaving = false;
                            try
                            {
                                if (_browser.CoreWebView2 != null)
                                {
                                    await _browser.ExecuteScriptAsync(
                                        "drawingCompleted(" + id + "," + (ok ? "true" : "false") + ")");
                                }
                            }
                            catch (Exception exception)
                            {
                                Params.Workspace.Status = "绘制状态更新失败：" + exception.Message;
                            }
                        }
                    }));
            }
            else if (action == "searchPoint")
            {
                double? longitude = (double?)message["x"];
                double? latitude = (double?)message["y"];
                // Drops missing, NaN or infinite values, longitude beyond ±180, latitude beyond
                // ±90, and any request while a search or save is pending.
                if (!longitude.HasValue ||
                    !latitude.HasValue ||
                    double.IsNaN(longitude.Value) ||
                    double.IsInfinity(longitude.Value) ||
                    double.IsNaN(latitude.Value) ||
                    double.IsInfinity(latitude.Value) ||
                    Math.Abs(longitude.Value) > 180 ||
                    Math.Abs(latitude.Value) > 90 ||
                    _searchPending ||
                    _pending)
                {
                    return;
                }
                _searchPending = true;
                _browser.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    new Action(() =>
                    {
                        try
                        {
                            var service = new ScriptCallbackObject();
                            // Latitude is passed first, the reverse of the message's x/y order.
                            service.SearchPoint(latitude.Value, longitude.Value);
                        }
                        catch (Exception exception)
                        {
                            Params.Workspace.Status = "周边搜索未完成：" + exception.Message;
                        }
                        finally
                        {
                            _searchPending = false;
                        }
                    }));
            }
        }

        /// <summary>
        /// When the core is null it returns before storing, so _displayZoom keeps its old value.
        /// </summary>
        private async void ApplyDisplayZoom(double value)
        {
            try
            {
                if (_browser.CoreWebView2 == null)
                {
                    return;
                }
                _displayZoom = value;
                _browser.ZoomFactor = value;
                // Invariant culture keeps the decimal point, so 1.25 is written as "1.25" in every
                // locale.
                await _browser.ExecuteScriptAsync(
                    "if(typeof setDisplayZoom==='function')setDisplayZoom(" +
                    value.ToString(CultureInfo.InvariantCulture) + ")");
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception exception)
            {
                Params.Workspace.Status = "显示缩放未更新：" + exception.Message;
            }
        }

        private async void AcknowledgeRejected(int id)
        {
            // Set first; a failing script call replaces it with the failure message.
            Params.Workspace.Status = "绘制数据无效或顶点过多，请重新绘制。";
            try
            {
                await _browser.ExecuteScriptAsync("drawingCompleted(" + id + ",false)");
            }
            catch (Exception exception)
            {
                Params.Workspace.Status = "绘制状态更新失败：" + exception.Message;
            }
        }
    }
}
