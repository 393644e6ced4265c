using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BaseGeoDataOnline.DTO;

namespace BaseGeoDataOnline.UI
{
    /// <summary>
    /// Label fields and visibility per map layer. Works on copies; Layers holds every layer it was
    /// given, edited, when DialogResult is true.
    /// </summary>
    public sealed class FieldDisplayDialog : Window
    {
        public FieldDisplayDialog(IEnumerable<LabelLayerDto> layers)
        {
            Layers = layers.Select(l => l.Copy()).ToList();
            DialogChrome.Apply(this, "显示设置", 460, 420);
            var panel = DialogLayout.Root("显示设置", "各图层的标注字段；参考图层可隐藏");
            var footer = DialogLayout.Footer(panel);
            footer.Children.Add(DialogChrome.Button("取消", (a, e) => DialogResult = false));
            footer.Children.Add(DialogChrome.Button("应用", (a, e) => DialogResult = true, true));
            var rows = new StackPanel();
            for (int i = 0; i < Layers.Count; i++)
            {
                int index = i;
                var row = new DockPanel { Margin = new Thickness(0, 0, 0, 6) };
                var fields = DialogChrome.Button("字段", (a, e) =>
                {
                    var dialog = new LayerFieldsDialog(Layers[index]);
                    if (dialog.ShowDialog() == true) Layers[index] = dialog.Layer;
                });
                DockPanel.SetDock(fields, Dock.Right);
                row.Children.Add(fields);
                // Record layers are always shown; only reference layers can be hidden.
                var visible = new CheckBox
                {
                    Content = Layers[i].Name + (Layers[i].IsRecord ? " · 记录" : ""),
                    IsChecked = Layers[i].IsRecord || Layers[i].Visible,
                    IsEnabled = !Layers[i].IsRecord,
                    VerticalAlignment = VerticalAlignment.Center
                };
                visible.Checked += (a, e) => Layers[index].Visible = true;
                visible.Unchecked += (a, e) => Layers[index].Visible = false;
                row.Children.Add(visible);
                rows.Children.Add(row);
            }
            panel.Children.Add(new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;
        }

        public List<LabelLayerDto> Layers { get; }
    }
}
