using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BaseGeoDataOnline.UI
{
    /// <summary>
    /// The Baidu map key (AK); saving it reloads the map.
    /// </summary>
    public sealed class SettingsDialog : Window
    {
        public SettingsDialog(IWorkspaceActions actions)
        {
            DialogChrome.Apply(this, "设置", 440, 260);
            var panel = DialogLayout.Root("百度地图 AK",
                actions.HasMapApiKey ? "已设置 AK，输入新的 AK 可替换" : "请填写百度地图开放平台申请的浏览器端 AK");
            var footer = DialogLayout.Footer(panel);
            var error = new TextBlock { Foreground = Brushes.Firebrick };
            DockPanel.SetDock(error, Dock.Bottom);
            panel.Children.Add(error);
            var key = new TextBox { Height = 28, VerticalAlignment = VerticalAlignment.Top };
            footer.Children.Add(DialogChrome.Button("取消", (a, e) => DialogResult = false));
            var save = DialogChrome.Button("保存", (a, e) =>
            {
                if (string.IsNullOrWhiteSpace(key.Text)) { error.Text = "请输入百度地图 AK。"; return; }
                actions.SaveMapSettings(key.Text);
                DialogResult = true;
            }, true);
            save.IsDefault = true;
            footer.Children.Add(save);
            panel.Children.Add(key);
            Content = panel;
        }
    }
}
