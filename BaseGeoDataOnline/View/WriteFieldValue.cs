/*
 * A WPF dialog, built entirely in code, that shows each FieldAndValueDto as a row whose text box
 * is two-way bound to 字段值. When poiDto is set, each row gets a third column: a drop-down that
 * copies a chosen poiDto property into the value. The constructor only sets up the window frame
 * and leaves building to the first Loaded event, so dtos, poiDto and IsEditingExisting must be
 * assigned before the window is shown. Rows are kept in _rows so the checkbox can hide every row
 * except the one named Params.fieldName. Saving runs Validate, writes shared Params state and
 * closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using BaseGeoDataOnline.DTO;
using BaseGeoDataOnline.Helper;
using BaseGeoDataOnline.PUBLIC;
using BaseGeoDataOnline.UI;

namespace BaseGeoDataOnline.View
{
    public sealed class WriteFieldValue : Window
    {
        // ── 数据属性 ──────────────────────────────────────────────────
        public List<FieldAndValueDto> dtos { get; set; }

        /// <summary>
        /// When non-null, adds the third column and its header, and makes Save publish dtos to
        /// Params.FieldAndValueDtos.
        /// </summary>
        public ShowPoiDto poiDto { get; set; }

        // 保存成功标志（供外部 ShowDialog 后读取）
        public bool success { get; set; }

        // 当前弹窗是编辑模式而非新建
        public bool IsEditingExisting { get; set; }

        // 保存前校验回调
        public Action<List<FieldAndValueDto>> Validate { get; set; }

        // ── 私有 UI 字段 ─────────────────────────────────────────────
        private TextBlock _error;
        /// <summary>
        /// Created in BuildContent, and FilterRows reads it, so FilterRows can only run after the
        /// window has loaded.
        /// </summary>
        private CheckBox  _onlyName;

        // 字段与其行容器
        private readonly List<KeyValuePair<FieldAndValueDto, FrameworkElement>> _rows
            = new List<KeyValuePair<FieldAndValueDto, FrameworkElement>>();

        // ── 构造 ─────────────────────────────────────────────────────
        public WriteFieldValue()
        {
            DialogChrome.Apply(this, "采集属性", width: 700, height: 500);
            DialogChrome.AutoHeight(this);
            // Waiting for Loaded means property values assigned after construction are seen; the
            // title given above is replaced in BuildContent.
            Loaded += BuildContent;
        }

        private void BuildContent(object sender, RoutedEventArgs args)
        {
            // Unsubscribing stops a later Loaded from adding a duplicate set of rows to _rows and
            // the panel.
            Loaded -= BuildContent;
            Title = IsEditingExisting ? "编辑属性" : "采集属性";

            var root = new DockPanel
            {
                Margin     = new Thickness(18),
                Background = Brushes.White
            };

            // 顶部说明
            var hint = UiIcons.WithText(
                IsEditingExisting ? "修改后保存，灰色字段只读。" : "填写属性并保存。",
                "Info", Brushes.Gray);
            hint.Margin = new Thickness(0, 0, 0, 12);
            DockPanel.SetDock(hint, Dock.Top);
            root.Children.Add(hint);

            // 只填到名称字段 CheckBox（编辑模式不显示）
            _onlyName = new CheckBox
            {
                Content    = "只填写名称字段",
                IsChecked  = !IsEditingExisting && Params.OnlySaveName,
                Visibility = IsEditingExisting ? Visibility.Collapsed : Visibility.Visible,
                Margin     = new Thickness(0, 0, 0, 12)
            };
            // Both events re-run the filter, so unchecking brings every row back.
            _onlyName.Checked   += (a, b) => FilterRows();
            _onlyName.Unchecked += (a, b) => FilterRows();
            DockPanel.SetDock(_onlyName, Dock.Top);
            root.Children.Add(_onlyName);

            // 底部按钮区
            var footer = DialogLayout.Footer(root);
            footer.Children.Add(DialogChrome.Button("取消",
                (a, b) => { DialogResult = false; }, primary: false));
            footer.Children.Add(DialogChrome.Button("保存",
                Save, primary: true));

            // 底部错误提示
            _error = new TextBlock
            {
                Foreground  = Brushes.IndianRed,
                TextWrapping = TextWrapping.Wrap,
                Margin      = new Thickness(0, 8, 0, 0)
            };
            // The footer, error text and header are docked before the scroll viewer is added last,
            // so the list fills the space that remains.
            DockPanel.SetDock(_error, Dock.Bottom);
            root.Children.Add(_error);

            // 表头行
            var header = RowGrid();
            header.Background = new SolidColorBrush(Color.FromRgb(237, 243, 240));
            header.Margin = new Thickness(0, 0, 0, 4);
            header.Children.Add(Label("字段", 0));
            header.Children.Add(Label("字段值", 1));
            if (poiDto != null)
                header.Children.Add(Label("自动填入", 2));
            DockPanel.SetDock(header, Dock.Top);
            root.Children.Add(header);

            // 字段行列表
            var list = new StackPanel();
            // The leading empty entry lets the user pick "no mapping", which clears 对应Poi字段 and
            // leaves 字段值 as it is.
            var poiFields = poiDto == null
                ? null
                : new List<string>(new[] { "" }.Concat(PropertyHelper.GetPropertyNames(poiDto)));

            // A null dtos yields no rows instead of an exception, but Save still passes null to
            // Validate.
            foreach (var dto in dtos ?? new List<FieldAndValueDto>())
            {
                var row = RowGrid();
                row.Margin = new Thickness(0, 0, 0, 1);

                // Read-only fields get a suffix in the visible label, while the tooltip shows the
                // bare field name.
                var name = Label(dto.字段名称 + (dto.IsReadOnly ? " · 只读" : ""), 0);
                name.ToolTip = dto.字段名称;
                row.Children.Add(name);

                var text = new TextBox
                {
                    DataContext = dto,
                    IsReadOnly  = dto.IsReadOnly,
                    Margin      = new Thickness(4, 3, 6, 3),
                    Background  = dto.IsReadOnly
                        ? new SolidColorBrush(Color.FromRgb(245, 247, 246))
                        : Brushes.White
                };
                // With the PropertyChanged trigger, every keystroke is written into dto.字段值 at
                // once, so edits stay in the dto objects even if the dialog is cancelled;
                // TargetNullValue shows a null value as empty text.
                text.SetBinding(TextBox.TextProperty, new Binding("字段值")
                {
                    Mode                 = BindingMode.TwoWay,
                    UpdateSourceTrigger  = UpdateSourceTrigger.PropertyChanged,
                    TargetNullValue      = ""
                });
                Grid.SetColumn(text, 1);
                row.Children.Add(text);

                if (poiFields != null)
                {
                    // 自动填入下拉（仅 POI 模式）
                    var combo = new ComboBox
                    {
                        ItemsSource = poiFields,
                        SelectedItem = dto.对应Poi字段,
                        Margin = new Thickness(0, 3, 4, 3),
                        IsEnabled = !dto.IsReadOnly
                    };
                    combo.SelectionChanged += (a, b) =>
                    {
                        // 只在用户主动交互时触发，避免初始化时覆盖已有值
                        if (!combo.IsDropDownOpen && !combo.IsKeyboardFocusWithin) return;
                        // A non-string selection becomes "", which clears the mapping; a non-empty
                        // name copies that property's value from poiDto into the dto.
                        dto.对应Poi字段 = combo.SelectedItem as string ?? "";
                        if (dto.对应Poi字段 != "")
                            dto.字段值 = PropertyHelper.GetPropertyByName(poiDto, dto.对应Poi字段);
                    };
                    Grid.SetColumn(combo, 2);
                    row.Children.Add(combo);
                }

                var bd = new Border
                {
                    Child       = row,
                    BorderBrush = new SolidColorBrush(Color.FromRgb(232, 238, 234)),
                    BorderThickness = new Thickness(0, 0, 0, 1)
                };
                // The Border is stored instead of the inner grid, so hiding it collapses the row
                // together with its bottom divider line.
                _rows.Add(new KeyValuePair<FieldAndValueDto, FrameworkElement>(dto, bd));
                list.Children.Add(bd);
            }

            // Lists taller than 360 scroll vertically; horizontal scrolling is off, so the star
            // column shrinks to the available width.
            var scroll = new ScrollViewer
            {
                Content                    = list,
                MaxHeight                  = 360,
                VerticalScrollBarVisibility   = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            };
            root.Children.Add(scroll);
            Content = root;
            // Applies the checkbox's starting state, because IsChecked was set before the handlers
            // were attached and no filter ran then.
            FilterRows();
        }

        private Grid RowGrid()
        {
            var grid = new Grid();
            // Fixed 145-pixel name column, a star value column and, in POI mode only, a 145-pixel
            // drop-down column; the header and every row share this layout, so their columns line
            // up.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(145) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            if (poiDto != null)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(145) });
            return grid;
        }

        private static TextBlock Label(string text, int column)
        {
            var tb = new TextBlock
            {
                Text                = text,
                Margin              = new Thickness(8, 5, 6, 5),
                VerticalAlignment   = VerticalAlignment.Center,
                TextTrimming        = TextTrimming.CharacterEllipsis
            };
            Grid.SetColumn(tb, column);
            return tb;
        }

        /// <summary>
        /// A row is hidden only while the box is checked and its 字段名称 differs from
        /// Params.fieldName. For example, with three rows of which one matches, two collapse. An
        /// unchecked or indeterminate box shows all rows.
        /// </summary>
        private void FilterRows()
        {
            foreach (var kv in _rows)
                kv.Value.Visibility = _onlyName.IsChecked == true
                    && kv.Key.字段名称 != Params.fieldName
                        ? Visibility.Collapsed
                        : Visibility.Visible;
        }

        /// <summary>
        /// Validate reports failure by throwing. Its message is shown in _error, the dialog stays
        /// open, and Params is left unchanged because the writes come after the call.
        /// </summary>
        private void Save(object sender, RoutedEventArgs args)
        {
            try
            {
                Validate?.Invoke(dtos);
                // Edit mode leaves the remembered checkbox preference alone, since the box is
                // hidden there.
                if (!IsEditingExisting)
                    Params.OnlySaveName = _onlyName.IsChecked == true;
                if (poiDto != null)
                    Params.FieldAndValueDtos = dtos;
                // success lets callers read the outcome without relying on the return value of
                // ShowDialog.
                success = true;
                DialogResult = true;
            }
            catch (Exception e) { _error.Text = e.Message; }
        }
    }
}
