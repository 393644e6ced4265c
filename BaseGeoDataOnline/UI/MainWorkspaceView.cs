/*
 * Hosts the main workspace panel: it takes an action interface, an optional map control and a
 * shared view model, and most handlers pass their work to the action interface through Run, which
 * turns any exception into a status message and a notice dialog. While loaded, it listens to the
 * view model's PropertyChanged events to switch between the search and records tabs and to scroll
 * the selected record into view. UpdatePanelLayout places the results panel in a side column or a
 * bottom row depending on the control's size. It runs on load, on resize and on tab changes.
 */
using BaseGeoDataOnline.DTO;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BaseGeoDataOnline.UI
{
    public partial class MainWorkspaceView : UserControl
    {
        /// <summary>
        /// Receives the operations the view triggers; handlers only pick out the clicked row and
        /// decide whether to call.
        /// </summary>
        private readonly IWorkspaceActions _actions;
        /// <summary>
        /// Shared view model, also used as DataContext; handlers read flags from it and Run writes
        /// Status into it on failure.
        /// </summary>
        private readonly WorkspaceViewModel _state;

        public MainWorkspaceView(
            IWorkspaceActions actions,
            FrameworkElement mapControl,
            WorkspaceViewModel state)
        {
            // Fields are set before InitializeComponent, so handlers raised while the tree is
            // built can already use them.
            _actions = actions;
            _state = state;
            InitializeComponent();
            DataContext = state;

            // With no map control the host is collapsed and the preview hint stays visible; with
            // one, the hint is hidden instead.
            if (mapControl != null) {
                MapHost.Content = mapControl;
                PreviewMapHint.Visibility = Visibility.Collapsed;
            }
            else {
                MapHost.Visibility = Visibility.Collapsed;
            }

            Loaded += View_Loaded;
            // Detaching on Unloaded keeps the view model from holding this view through its event
            // while the view is out of the tree.
            Unloaded += (a, b) =>
            {
                _state.PropertyChanged -= StateChanged;
            };
        }

        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once in WPF, so removing before adding keeps exactly one
            // subscription instead of stacking handlers.
            _state.PropertyChanged -= StateChanged;
            _state.PropertyChanged += StateChanged;
            UpdatePanelLayout();
        }

        /// <summary>
        /// Unsubscribes and empties MapHost so the map control is no longer parented here and the
        /// view stops reacting to state changes.
        /// </summary>
        public void DetachMap()
        {
            _state.PropertyChanged -= StateChanged;
            MapHost.Content = null;
        }

        private void StateChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names are compared as plain strings. A new results revision brings the
            // search tab forward, and a cleared result set brings the records tab forward.
            if (e.PropertyName == "ResultsRevision") {
                SearchTab.IsChecked = true;
            }
            if (e.PropertyName == "ResultsCleared") {
                RecordsTab.IsChecked = true;
            }
            // The null check skips scrolling when the selection is cleared.
            if (e.PropertyName == "SelectedRecord" && _state.SelectedRecord != null) {
                RecordsList.ScrollIntoView(_state.SelectedRecord);
            }
        }

        /// <summary>
        /// Central error boundary for UI actions: the exception message goes both to the view
        /// model's Status and to a notice dialog, and the exception is not rethrown.
        /// </summary>
        private void Run(Action action)
        {
            try {
                action();
            }
            catch (Exception ex) {
                _state.Status = ex.Message;
                DialogChrome.Notify(ex.Message, "操作未完成");
            }
        }

        private static void OpenMenu(Button button)
        {
            // Icons are added only to menu items that lack one, so reopening the menu keeps icons
            // already set.
            foreach (object item in button.ContextMenu.Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null && menuItem.Icon == null)
                {
                    menuItem.Icon = new UiIcon
                    {
                        Kind = UiIcons.ForText(Convert.ToString(menuItem.Header))
                    };
                }
            }
            // A ContextMenu lives in its own popup tree and does not inherit DataContext, so it is
            // copied from the button before opening.
            button.ContextMenu.DataContext = button.DataContext;
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.Placement = PlacementMode.Bottom;
            button.ContextMenu.VerticalOffset = 5;
            button.ContextMenu.IsOpen = true;
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled stops it from bubbling to ancestor elements.
            e.Handled = true;
            Run(() => OpenMenu((Button)sender));
        }

        private void RecordMenu_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // The second menu item's enabled state is recomputed from MapReady and
            // RecordGeometryType on every open, so it follows the current state.
            Button button = (Button)sender;
            ((MenuItem)button.ContextMenu.Items[1]).IsEnabled =
                _state.MapReady && _state.RecordGeometryType != "";
            Run(() => OpenMenu(button));
        }

        private void SelectLayer_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.SelectRecordLayer);
        }

        private void SelectArcMapLayer_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.SelectArcMapRecordLayer);
        }

        private void AddToArcMap_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.AddRecordLayerToArcMap);
        }

        private void SingleSearch_Click(object sender, RoutedEventArgs e)
        {
            // The third SearchDialog argument picks batch mode: false here, true in
            // BatchSearch_Click.
            Run(() => new SearchDialog(_actions, _state, false).ShowDialog());
        }

        private void BatchSearch_Click(object sender, RoutedEventArgs e)
        {
            Run(() => new SearchDialog(_actions, _state, true).ShowDialog());
        }

        private void LoadSelection_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.LoadArcMapSelection);
        }

        private void LoadReference_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.LoadReferenceLayer);
        }

        private void ClearReference_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.ClearReferenceLayers);
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            Run(() => new SettingsDialog(_actions).ShowDialog());
        }

        private void Display_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.ShowFieldDisplaySettings);
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            Run(() => new HelpDialog().ShowDialog());
        }

        private void SearchResults_SelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            // SelectedItem can be null or lack a location, for example when the list is cleared;
            // only located results are passed on.
            ShowPoiDto result = SearchResultsList.SelectedItem as ShowPoiDto;
            if (result != null && result.HasLocation)
            {
                Run(() => _actions.LocateSearchResult(result));
            }
        }

        private void AddResult_Click(object sender, RoutedEventArgs e)
        {
            // The button sits inside a list item template, so its DataContext is the row it
            // belongs to.
            ShowPoiDto row = ((FrameworkElement)sender).DataContext as ShowPoiDto;
            if (row != null && row.HasLocation)
            {
                Run(() => _actions.RecordSearchResult(row));
            }
            e.Handled = true;
        }

        private void ChooseCandidate_Click(object sender, RoutedEventArgs e)
        {
            ShowPoiDto row = ((FrameworkElement)sender).DataContext as ShowPoiDto;
            if (row != null && row.HasCandidates)
            {
                Run(() => _actions.ChooseSearchCandidate(row));
            }
            e.Handled = true;
        }

        private void ExportResults_Click(object sender, RoutedEventArgs e)
        {
            // The progress dialog gets the async export method itself and is responsible for
            // calling it.
            Run(() => new WorkProgressDialog("导出全部搜索结果",
                _actions.ExportSearchResultsAsync).ShowDialog());
        }

        private void Records_SelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            FeatureMsgDto row = RecordsList.SelectedItem as FeatureMsgDto;
            if (row != null)
            {
                Run(() => _actions.LocateRecord(row));
            }
        }

        private void EditRecord_Click(object sender, RoutedEventArgs e)
        {
            FeatureMsgDto row = ((FrameworkElement)sender).DataContext as FeatureMsgDto;
            if (row != null)
            {
                Run(() => _actions.EditRecord(row));
            }
        }

        private void RedrawRecord_Click(object sender, RoutedEventArgs e)
        {
            FeatureMsgDto row = ((FrameworkElement)sender).DataContext as FeatureMsgDto;
            if (row != null)
            {
                Run(() => _actions.RedrawRecord(row));
            }
        }

        private void DeleteRecord_Click(object sender, RoutedEventArgs e)
        {
            FeatureMsgDto row = ((FrameworkElement)sender).DataContext as FeatureMsgDto;
            // Confirmation comes first; DeleteRecord is only called if the user accepts the prompt
            // naming the record.
            if (row != null &&
                DialogChrome.Confirm("删除记录“" + row.名称 + "”？" +
                    "此操作将修改当前记录图层。",
                    "删除记录"))
            {
                Run(() => _actions.DeleteRecord(row));
            }
        }

        private void CancelRedraw_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.CancelRedraw);
        }

        private void PreviousPage_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.PreviousPage);
        }

        private void NextPage_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.NextPage);
        }

        private void PreviousRecordPage_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.PreviousRecordPage);
        }

        private void NextRecordPage_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.NextRecordPage);
        }

        private void RefreshRecords_Click(object sender, RoutedEventArgs e)
        {
            Run(_actions.RefreshRecords);
        }

        private void PanelTab_Checked(object sender, RoutedEventArgs e)
        {
            UpdatePanelLayout();
            // Null checks cover the handler firing before named elements are assigned.
            if (SearchTab != null && SearchTab.IsChecked == true &&
                _state.HasSearchResults)
            {
                // Fitting is deferred to Background priority so it runs after the tab switch has
                // been laid out. The IsChecked check is repeated because the user may have
                // switched tabs before the callback runs.
                Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(delegate {
                        if (SearchTab.IsChecked == true)
                        {
                            Run(_actions.FitSearchResults);
                        }
                    }));
            }
        }

        private void Workspace_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePanelLayout();
        }

        private void UpdatePanelLayout()
        {
            // Returns early when named elements are not yet created, such as during
            // InitializeComponent.
            if (ResultsPanel == null || RecordsTab == null)
            {
                return;
            }

            // At 760 pixels or wider the results panel becomes a left column: at width 800 it is
            // min(360, 288) = 288 wide, and at 1200 it is capped at 360.
            bool two = ActualWidth >= 760;
            BrandTitle.Visibility = ActualWidth >= 600
                ? Visibility.Visible : Visibility.Collapsed;
            SearchPanel.Visibility = SearchTab.IsChecked == true
                ? Visibility.Visible : Visibility.Collapsed;
            RecordsPanel.Visibility = RecordsTab.IsChecked == true
                ? Visibility.Visible : Visibility.Collapsed;
            ResultsColumn.Width = new GridLength(
                two ? Math.Min(360, ActualWidth * .36) : 0);
            // When narrow, the results row takes 42% of the height, clamped to 230–340: a height
            // of 500 gives 210, raised to 230; a height of 1000 gives 420, capped at 340.
            ResultsRow.Height = new GridLength(
                two ? 0 : Math.Min(340, Math.Max(230, ActualHeight * .42)));
            // Wide mode puts the panel in column 0 spanning both rows; narrow mode puts it in row
            // 1, column 1. The margin switches between a right gap and a top gap to match.
            Grid.SetColumn(ResultsPanel, two ? 0 : 1);
            Grid.SetRow(ResultsPanel, two ? 0 : 1);
            Grid.SetRowSpan(ResultsPanel, two ? 2 : 1);
            ResultsPanel.Margin = two
                ? new Thickness(0, 0, 8, 0) : new Thickness(0, 8, 0, 0);
        }
    }
}
