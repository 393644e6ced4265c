using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BaseGeoDataOnline.UI
{
    /// <summary>
    /// 对话框的根布局与底部按钮行。
    /// </summary>
    public static class DialogLayout
    {
        /// <summary>
        /// The dialog's root: a title and a grey subtitle docked on top; callers dock the rest.
        /// </summary>
        public static DockPanel Root(string title, string subtitle)
        {
            var panel = new DockPanel { Margin = new Thickness(16), Background = Brushes.White };
            var header = new StackPanel { Margin = new Thickness(0, 0, 0, 12) };
            header.Children.Add(new TextBlock { Text = title, FontSize = 15, FontWeight = FontWeights.SemiBold });
            if (!string.IsNullOrEmpty(subtitle))
                header.Children.Add(new TextBlock { Text = subtitle, Foreground = Brushes.Gray, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
            DockPanel.SetDock(header, Dock.Top);
            panel.Children.Add(header);
            return panel;
        }

        /// <summary>
        /// A right-aligned button row, docked at the bottom of host and added to it at once, so the
        /// children docked after it keep their places.
        /// </summary>
        public static StackPanel Footer(DockPanel host)
        {
            var footer = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 12, 0, 0)
            };
            DockPanel.SetDock(footer, Dock.Bottom);
            host.Children.Add(footer);
            return footer;
        }
    }
}
