/*
 * Declares the commands the workspace UI invokes: choosing and adding record layers, map settings,
 * reference layers, single and batch POI search, and paging, locating, editing, redrawing and
 * deleting records.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BaseGeoDataOnline.DTO;

namespace BaseGeoDataOnline.UI
{
    public interface IWorkspaceActions
    {
        void SelectRecordLayer();
        void SelectArcMapRecordLayer();
        void AddRecordLayerToArcMap();
        void SaveMapSettings(string key);
        bool HasMapApiKey { get; }
        void ClearReferenceLayers();
        void LoadArcMapSelection();
        void LoadReferenceLayer();
        void ShowFieldDisplaySettings();
        void RunSearch(string keyword, string city, bool citySearch);
        /// <summary>
        /// Batch search and export run asynchronously, accept a cancellation token, and report
        /// progress as text messages.
        /// </summary>
        Task RunBatchSearchAsync(string[] addresses, string city, bool geocoder,
            CancellationToken token, IProgress<string> progress);
        void ChooseSearchCandidate(ShowPoiDto result);
        Task ExportSearchResultsAsync(CancellationToken token, IProgress<string> progress);
        void LocateSearchResult(ShowPoiDto result);
        void RecordSearchResult(ShowPoiDto result);
        void LocateRecord(FeatureMsgDto record);
        void EditRecord(FeatureMsgDto record);
        void RedrawRecord(FeatureMsgDto record);
        void CancelRedraw();
        void DeleteRecord(FeatureMsgDto record);
        void PreviousPage();
        void NextPage();
        void FitSearchResults();
        void PreviousRecordPage();
        void NextRecordPage();
        void RefreshRecords();
    }
}
