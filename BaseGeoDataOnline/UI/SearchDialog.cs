using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BaseGeoDataOnline.UI
{
    /// <summary>
    /// Keyword or city search, or a batch of addresses, one per line, searched with progress and
    /// cancel.
    /// </summary>
    public sealed class SearchDialog : Window
    {
        private CancellationTokenSource _running;

        public SearchDialog(IWorkspaceActions actions, WorkspaceViewModel state, bool batch)
        {
            DialogChrome.Apply(this, batch ? "批量搜索" : "单条搜索", 480, batch ? 460 : 300);
            var panel = DialogLayout.Root(batch ? "批量搜索" : "单条搜索",
                batch ? "每行一个地址，结果按输入顺序列出" : "按关键字搜索地点，可限定城市");
            var footer = DialogLayout.Footer(panel);
            var error = new TextBlock { Foreground = Brushes.Firebrick, TextWrapping = TextWrapping.Wrap };
            DockPanel.SetDock(error, Dock.Bottom);
            panel.Children.Add(error);
            var city = new TextBox { Text = state.City, Height = 28, Margin = new Thickness(0, 4, 0, 10) };
            var option = new CheckBox
            {
                Content = batch ? "使用地址解析" : "在城市内搜索",
                IsChecked = !batch && state.CitySearch,
                Margin = new Thickness(0, 0, 0, 10)
            };
            var keyword = new TextBox
            {
                Text = batch ? "" : state.Keyword,
                AcceptsReturn = batch,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Height = batch ? double.NaN : 28,
                Margin = new Thickness(0, 4, 0, 0)
            };
            foreach (UIElement item in new UIElement[] { new TextBlock { Text = "城市" }, city, option, new TextBlock { Text = batch ? "地址" : "关键字" } })
            {
                DockPanel.SetDock(item, Dock.Top);
                panel.Children.Add(item);
            }
            var progress = new TextBlock { Foreground = Brushes.Gray, Margin = new Thickness(0, 8, 0, 0) };
            DockPanel.SetDock(progress, Dock.Bottom);
            panel.Children.Add(progress);
            panel.Children.Add(keyword);

            footer.Children.Add(DialogChrome.Button("取消", (a, e) =>
            {
                // While a batch runs, cancel stops it; the search then closes the dialog.
                if (_running != null) _running.Cancel(); else DialogResult = false;
            }));
            Button start = null;
            start = DialogChrome.Button(batch ? "开始搜索" : "搜索", async (a, e) =>
            {
                error.Text = "";
                try
                {
                    if (!batch)
                    {
                        state.CitySearch = option.IsChecked == true;
                        actions.RunSearch(keyword.Text, city.Text, state.CitySearch);
                        DialogResult = true;
                        return;
                    }
                    var addresses = keyword.Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(l => l.Trim()).Where(l => l != "").ToArray();
                    if (addresses.Length == 0) throw new InvalidOperationException("请输入地址。");
                    _running = new CancellationTokenSource();
                    start.IsEnabled = false;
                    await actions.RunBatchSearchAsync(addresses, city.Text.Trim(), option.IsChecked == true, _running.Token,
                        new Progress<string>(text => progress.Text = text));
                    if (IsVisible) DialogResult = true;
                }
                catch (OperationCanceledException) { if (IsVisible) DialogResult = false; }
                catch (Exception ex) { error.Text = ex.Message; start.IsEnabled = true; }
                finally { _running = null; }
            }, true);
            start.IsDefault = !batch;
            footer.Children.Add(start);
            Content = panel;
            // Closing the window while a batch runs cancels it.
            Closed += (a, e) => _running?.Cancel();
        }
    }
}
