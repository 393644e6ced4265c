using System.Windows;
using System.Windows.Controls;

namespace BaseGeoDataOnline.UI
{
    /// <summary>
    /// How the panel is used.
    /// </summary>
    public sealed class HelpDialog : Window
    {
        public HelpDialog()
        {
            DialogChrome.Apply(this, "帮助", 520, 440);
            var panel = DialogLayout.Root("在线基础地理数据", "搜索地点、采集点线面记录并在地图上核对");
            var footer = DialogLayout.Footer(panel);
            var close = DialogChrome.Button("关闭", (a, e) => Close(), true);
            close.IsDefault = true;
            footer.Children.Add(close);
            panel.Children.Add(new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap,
                    Text = "1. 设置：填写百度地图 AK 后地图才能加载。\n" +
                           "2. 记录图层：选择基于 WGS84 或 CGCS2000 的要素类及其名称字段，列表每页 100 条，地图显示当前页。\n" +
                           "3. 采集：在地图上绘制点、线或面，保存时填写属性；记录的“…”菜单可编辑属性、重新绘制（Esc 取消）或删除。\n" +
                           "4. 搜索：单条搜索按关键字或城市查找地点，批量搜索每行一个地址；在地图上点击可搜索周边。搜索结果可写入点记录图层或全部导出为要素类。\n" +
                           "5. 加载：可显示参考图层或 ArcMap 中选中的要素，“显示”中设置各图层的标注字段。"
                }
            });
            Content = panel;
        }
    }
}
