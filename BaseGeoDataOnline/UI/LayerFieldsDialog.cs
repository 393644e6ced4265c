/*
 * Modal dialog that edits a label layer's display settings: a 显示标注 checkbox turns labelling on or
 * off, and a scrollable list with one checkbox per entry in Fields picks the selected fields. All
 * edits go into the Layer property, built from layer.Copy(), and are written only when 确定 passes
 * validation; the dialog never assigns to the object passed in. Callers read Layer after a true
 * DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BaseGeoDataOnline.DTO;

namespace BaseGeoDataOnline.UI
{
    public sealed class LayerFieldsDialog : Window
    {
        public LayerFieldsDialog(LabelLayerDto layer)
        {
            Layer = layer.Copy();
            DialogChrome.Apply(this, "显示字段", 450, 440);
            ResizeMode = ResizeMode.NoResize;
            var panel = DialogLayout.Root("显示字段", layer.Name + " · 每行一个字段，可多选");
            var footer = DialogLayout.Footer(panel);
            footer.Children.Add(DialogChrome.Button("取消", (sender, args) => Close()));
            var choices = new List<CheckBox>();
            var error = new TextBlock { Foreground = Brushes.Firebrick };
            DockPanel.SetDock(error, Dock.Bottom);
            panel.Children.Add(error);
            var enabled = new CheckBox
            {
                Content = "显示标注",
                IsChecked = Layer.Enabled,
                Margin = new Thickness(0, 0, 0, 10)
            };
            DockPanel.SetDock(enabled, Dock.Top);
            panel.Children.Add(enabled);
            var fields = new StackPanel();
            // A field starts checked when SelectedFields contains its name; names in
            // SelectedFields that are not in Fields get no checkbox and are dropped on confirm.
            foreach (var name in Layer.Fields)
            {
                var choice = new CheckBox
                {
                    Content = new TextBlock
                    {
                        Text = name,
                        TextTrimming = TextTrimming.CharacterEllipsis
                    },
                    ToolTip = name,
                    IsChecked = Layer.SelectedFields.Contains(name),
                    Height = 34,
                    Padding = new Thickness(6, 0, 6, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Stretch
                };
                choices.Add(choice);
                fields.Children.Add(new Border
                {
                    Child = choice,
                    BorderBrush = new SolidColorBrush(Color.FromRgb(0xE8, 0xEE, 0xEA)),
                    BorderThickness = new Thickness(0, 0, 0, 1)
                });
            }
            // Unchecking 显示标注 only disables the list; the field checkboxes keep their state and
            // are still saved on confirm.
            fields.IsEnabled = enabled.IsChecked == true;
            enabled.Checked += (sender, args) => fields.IsEnabled = true;
            enabled.Unchecked += (sender, args) => fields.IsEnabled = false;
            footer.Children.Add(DialogChrome.Button("确定", (sender, args) =>
            {
                // Reads each name back from the TextBlock built above, so the checkbox Content
                // must stay a TextBlock holding the full name.
                var selected = choices.Where(c => c.IsChecked == true)
                    .Select(c => ((TextBlock)c.Content).Text).ToList();
                // With labels on and nothing ticked, the dialog stays open and shows the message;
                // with labels off, an empty selection is accepted.
                if (enabled.IsChecked == true && selected.Count == 0)
                {
                    error.Text = "请至少选择一个字段。";
                    return;
                }
                Layer.Enabled = enabled.IsChecked == true;
                Layer.SelectedFields = selected;
                // Setting DialogResult to true closes a window opened with ShowDialog and makes
                // that call return true.
                DialogResult = true;
            }, true));
            panel.Children.Add(new ScrollViewer
            {
                Content = fields,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            });
            Content = panel;
        }

        public LabelLayerDto Layer { get; private set; }
    }
}
