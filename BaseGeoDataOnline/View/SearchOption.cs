using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BaseGeoDataOnline.UI;

namespace BaseGeoDataOnline.View
{
    /// <summary>
    /// The keyword and radius (metres) of a search around a clicked point.
    /// </summary>
    public sealed class SearchOption : Window
    {
        public string keyWord { get; set; }
        public double radius { get; set; } = 1000;

        public SearchOption()
        {
            DialogChrome.Apply(this, "周边搜索", 400, 300);
            Loaded += (a, e) => BuildContent();
        }

        private void BuildContent()
        {
            var panel = DialogLayout.Root("周边搜索", "搜索所点位置周围的地点");
            var footer = DialogLayout.Footer(panel);
            var error = new TextBlock { Foreground = Brushes.Firebrick };
            DockPanel.SetDock(error, Dock.Bottom);
            panel.Children.Add(error);
            var keyword = new TextBox { Text = keyWord ?? "", Height = 28, Margin = new Thickness(0, 4, 0, 10) };
            var distance = new TextBox { Text = radius.ToString(CultureInfo.CurrentCulture), Height = 28, Margin = new Thickness(0, 4, 0, 0) };
            foreach (UIElement item in new UIElement[] { new TextBlock { Text = "关键字" }, keyword, new TextBlock { Text = "半径（米）" } })
            {
                DockPanel.SetDock(item, Dock.Top);
                panel.Children.Add(item);
            }
            footer.Children.Add(DialogChrome.Button("取消", (a, e) => DialogResult = false));
            var search = DialogChrome.Button("搜索", (a, e) =>
            {
                double value;
                if (string.IsNullOrWhiteSpace(keyword.Text)) { error.Text = "请输入搜索内容。"; return; }
                if (!double.TryParse(distance.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) || value <= 0) { error.Text = "请输入大于 0 的半径。"; return; }
                keyWord = keyword.Text.Trim();
                radius = value;
                DialogResult = true;
            }, true);
            search.IsDefault = true;
            footer.Children.Add(search);
            panel.Children.Add(distance);
            Content = panel;
        }
    }
}
