/*
 * Central table of icon outlines and the rules that pick one for a caption. Paths maps a kind name
 * to WPF path markup drawn in UiIcon's 18-unit canvas. ForText maps Chinese button captions to a
 * kind, and WithText lays an icon and a label side by side.
 */
namespace BaseGeoDataOnline.UI
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public static class UiIcons
    {
        /// <summary>
        /// Coordinates fit a 0 to 18 box because UiIcon places them on an 18×18 canvas scaled to 16
        /// pixels; each entry must be valid Geometry.Parse input, and the Info entry must exist
        /// because UiIcon falls back to it.
        /// </summary>
        internal static readonly Dictionary<string, string> Paths = new Dictionary<string, string>
        {
            {"Layers", "M2 5 L9 2 L16 5 L9 8 Z M2 9 L9 12 L16 9 M2 13 L9 16 L16 13"},
            {"MapAdd", "M1 4.5 L7 1.5 L13 4.5 L7 7.5 Z M1 8 L7 11 L11 9 M1 11.5 L7 14.5 M14 10 L14 16 M11 13 L17 13"},
            {"Search", "M12.5 7.5 A5 5 0 1 1 2.5 7.5 A5 5 0 1 1 12.5 7.5 M11.2 11.2 L16 16"},
            {"Load", "M9 2 L9 11 M5 7 L9 11 L13 7 M2 11 L2 16 L16 16 L16 11"},
            {"Display", "M1 9 Q9 -2 17 9 Q9 20 1 9 Z M11.5 9 A2.5 2.5 0 1 1 6.5 9 A2.5 2.5 0 1 1 11.5 9"},
            {"Fields", "M2 2 L16 2 L16 16 L2 16 Z M2 6 L16 6 M7 6 L7 16 M2 11 L16 11"},
            {"Settings", "M6 2 L12 2 L12 5 L15 5 L17 9 L15 13 L12 13 L12 16 L6 16 L6 13 L3 13 L1 9 L3 5 L6 5 Z M12 9 A3 3 0 1 1 6 9 A3 3 0 1 1 12 9"},
            {"Info", "M16 9 A7 7 0 1 1 2 9 A7 7 0 1 1 16 9 M9 8 L9 13 M9 5 L9 5.2"},
            {"Help", "M16 9 A7 7 0 1 1 2 9 A7 7 0 1 1 16 9 M6.5 6 Q7 3.5 10 4.5 Q13 6 10 8 L9 9 L9 10 M9 13 L9 13.2"},
            {"Warning", "M9 2 L17 16 L1 16 Z M9 7 L9 11 M9 13.5 L9 13.7"},
            {"Save", "M3 2 L13 2 L16 5 L16 16 L2 16 L2 2 Z M5 2 L5 7 L12 7 L12 2 M5 16 L5 11 L13 11 L13 16"},
            {"Close", "M4 4 L14 14 M14 4 L4 14"},
            {"Folder", "M2 5 L2 3 L7 3 L9 5 L16 5 L16 15 L2 15 Z M2 7 L16 7"},
            {"Apply", "M3 4 L15 4 M3 9 L15 9 M3 14 L15 14 M6 2 L6 6 M12 7 L12 11 M7 12 L7 16"},
            {"Confirm", "M9 16 A7 7 0 1 1 9 2 A7 7 0 1 1 9 16 M5 9 L13 9 M10 6 L13 9 L10 12"},
            {"Export", "M9 12 L9 2 M5 6 L9 2 L13 6 M2 11 L2 16 L16 16 L16 11"},
            {"Reload", "M15 7 A6 6 0 1 0 15 12 M15 2 L15 7 L10 7"},
            {"Left", "M11 3 L5 9 L11 15"},
            {"Right", "M7 3 L13 9 L7 15"},
            {"Edit", "M3 12 L12 3 L15 6 L6 15 L2 16 Z M10 5 L13 8"},
            {"Trash", "M3 5 L15 5 M7 2 L11 2 L12 5 M5 5 L6 16 L12 16 L13 5 M8 8 L8 13 M10 8 L10 13"},
            {"User", "M12.5 5.5 A3.5 3.5 0 1 1 5.5 5.5 A3.5 3.5 0 1 1 12.5 5.5 M2 16 Q2 10 9 10 Q16 10 16 16"},
            {"External", "M10 2 L16 2 L16 8 M16 2 L8 10 M7 3 L2 3 L2 16 L15 16 L15 11"},
            {"Pin", "M13 7 A4 4 0 1 0 5 7 Q5 10 9 16 Q13 10 13 7 M10.5 7 A1.5 1.5 0 1 1 7.5 7 A1.5 1.5 0 1 1 10.5 7"}
        };

        /// <summary>
        /// Checks run top to bottom and the first match wins, so order decides overlaps: "删除图层"
        /// contains both 删除 and 图层 and returns Trash because the delete test comes first, and
        /// "编辑字段" returns Edit before the field test is reached. 应用 and 确定 must match exactly, and
        /// so must 关闭 unless the text contains 取消. Every other test matches a substring, and null
        /// or unmatched text gives Info.
        /// </summary>
        public static string ForText(string text)
        {
            text = text ?? "";
            if (text.Contains("浏览") || text.Contains("本地")) return "Folder";
            if (text.Contains("查看") || text.Contains("编辑")) return "Edit";
            if (text.Contains("重绘") || text.Contains("重新绘制")) return "Edit";
            if (text == "应用") return "Apply";
            if (text == "确定") return "Confirm";
            if (text.Contains("取消") || text == "关闭") return "Close";
            if (text.Contains("保存")) return "Save";
            if (text.Contains("清空") || text.Contains("删除")) return "Trash";
            if (text.Contains("在线采集") || text.Contains("图层") || text.Contains("ArcMap")) return "Layers";
            if (text.Contains("导出")) return "Export";
            if (text.Contains("搜索")) return "Search";
            if (text.Contains("字段") || text.Contains("属性")) return "Fields";
            if (text.Contains("显示")) return "Display";
            if (text.Contains("设置")) return "Settings";
            if (text.Contains("主页") || text.Contains("平台")) return "External";
            if (text.Contains("指南") || text.Contains("说明")) return "Help";
            return "Info";
        }

        public static Grid WithText(string text, string kind, Brush stroke = null)
        {
            // The first column sizes to the icon and the second takes the remaining width, so the
            // label wraps beside an icon of fixed size.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = GridLength.Auto},
                    new ColumnDefinition()
                }
            };
            var icon = new UiIcon { Kind = kind, Margin = new Thickness(0, 0, 6, 0) };
            // A null stroke keeps the icon's default stroke and the label's inherited foreground;
            // otherwise both use the same brush.
            if (stroke != null) icon.Stroke = stroke;
            grid.Children.Add(icon);
            var label = new TextBlock
            {
                Text = text,
                VerticalAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.Wrap
            };
            if (stroke != null) label.Foreground = stroke;
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);
            return grid;
        }
    }
}
