/*
 * Holds process-wide static state shared across the plugin: service and view-model instances, the
 * current map WebView2 and selection settings. RequestRecordRefresh raises RecordsChanged on the
 * map control's UI dispatcher when a map view exists. startMapViewAsync prepares a WebView2 for
 * the map page and must finish before anything uses the browser's CoreWebView2.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Wpf;
using BaseGeoDataOnline.BLL;
using BaseGeoDataOnline.DTO;
using BaseGeoDataOnline.Helper;
using BaseGeoDataOnline.UI;

namespace BaseGeoDataOnline.PUBLIC
{
    public class Params
    {
        public static readonly WorkspaceViewModel Workspace = new WorkspaceViewModel();
        public static readonly BatchSearchService BatchSearch = new BatchSearchService();
        public static readonly AllSearchResultsService SearchExport = new AllSearchResultsService();
        public static string featurePath;
        public static string fieldName;
        public static WebView2 mapWeb;
        public static bool OnlySaveName;
        public static List<FieldAndValueDto> FieldAndValueDtos;
        public static event Action<int?> RecordsChanged;
        public static MapLoadCost DisplayCost = new MapLoadCost();
        public static RedrawTarget Redraw;

        public static void RequestRecordRefresh(int? id)
        {
            // When mapWeb is set, the event is queued on its dispatcher at Background priority, so
            // handlers run on that UI thread after the caller returns; otherwise they run
            // synchronously on the calling thread.
            var dispatcher = mapWeb;
            Action raise = () =>
            {
                // Copying the delegate first means an unsubscribe between the null check and the
                // call cannot cause a null invocation.
                var handler = RecordsChanged;
                if (handler != null) handler(id);
            };
            if (dispatcher != null)
                dispatcher.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    raise);
            else
                raise();
        }

        public static async Task startMapViewAsync(WebView2 browser, Uri trustedPage = null)
        {
            if (browser == null) throw new ArgumentNullException("browser");
            // CoreWebView2 is null until this await completes, so the bridge and the host object
            // are attached only afterward.
            await browser.EnsureCoreWebView2Async();
            MapInteractionBridge.Attach(browser,
                trustedPage ?? new Uri(PathHelper.bdMapPath()));
            browser.CoreWebView2.AddHostObjectToScript(
                "ScriptCallbackObject",
                new ScriptCallbackObject());
        }
    }
}
