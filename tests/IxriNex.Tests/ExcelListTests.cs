/*
 * Writes objects to .xlsx sheets and reads them back through Excel, checking the messages for
 * missing files and sheets. It then tests the List helpers for comparing, deduplicating, sorting
 * and converting lists. Station's nullable Height shows how a null value is handled when written
 * and when read back.
 */
using System.Collections.Generic;
using System.Linq;
using IxriNex;
using Xunit;

public class ExcelListTests
{
    public class Station
    {
        public string Name { get; set; }
        public int? Height { get; set; }
    }

    [Fact]
    public void SheetsAreCheckedWrittenAndRead()
    {
        using (var t = new TempDir())
        {
            string xlsx = t.Local("s.xlsx");
            // Station B has no Height, and that must read back as null.
            Assert.True(Excel.SaveExcel(new List<Station> { new Station { Name = "A", Height = 12 }, new Station { Name = "B" } }, xlsx, "站点", out string msg), msg);
            Assert.Equal(new[] { "站点" }, Excel.GetSheetNameList(xlsx));
            Assert.True(Excel.CheckExcelExist(xlsx, "站点", out msg));
            Assert.Equal("此Excel表及Sheet表存在", msg);
            // This overload takes the workbook path and the sheet name joined into one path.
            Assert.True(Excel.CheckExcelExist(t["s.xlsx\\站点"], out msg));
            Assert.False(Excel.CheckExcelExist(xlsx, "其他", out msg));
            Assert.Equal("当前excel表中不存在选择的sheet表！", msg);
            Assert.False(Excel.CheckExcelExist(t.Local("none.xlsx"), "站点", out msg));
            Assert.Equal("当前excel表路径不存在！", msg);

            Assert.True(Excel.GetExcel(xlsx, "站点", out List<Station> stations, out msg));
            Assert.Equal(("A", (int?)12, "B", (int?)null), (stations[0].Name, stations[0].Height, stations[1].Name, stations[1].Height));
            Assert.True(Excel.GetExcel(xlsx, "站点", out List<Dictionary<string, object>> rows, out msg));
            // Row dictionaries are keyed by property name.
            Assert.Equal("B", rows[1]["Name"]);
            Assert.False(Excel.GetExcel(t.Local("none.xlsx"), "站点", out stations, out msg));
            Assert.StartsWith("读取表失败", msg);
            // On failure the out list is null and the message starts with the read-failure prefix.
            Assert.Null(stations);

            string many = t.Local("many.xlsx");
            // Each dictionary key becomes a sheet, in insertion order.
            Assert.True(Excel.ExportToExcel(new Dictionary<string, object> { { "一", new[] { new { A = 1 } } }, { "二", new[] { new { B = 2 } } } }, many, out msg), msg);
            Assert.Equal(new[] { "一", "二" }, Excel.GetSheetNameList(many));
        }
    }

    [Fact]
    public void StringListsAreComparedAndDeduplicated()
    {
        // Keeps only items found in every list, once each: a is in both lists, while b and c are
        // in one list only.
        Assert.Equal(new[] { "a" }, List.GetSameList(new List<List<string>> { new List<string> { "a", "b", "a" }, new List<string> { "a", "c" } }));
        Assert.Empty(List.GetSameList(null));
        Assert.True(List.AreAllElementsEqual(new List<object> { 1, 1 }));
        Assert.False(List.AreAllElementsEqual(new List<object> { 1, "1" }));
        Assert.True(List.CheckListRepeat(new List<string> { "a", "b", "a", "a" }, out List<string> repeats));
        // Every occurrence after the first counts as a repeat, so a appearing three times gives
        // two entries.
        Assert.Equal(new[] { "a", "a" }, repeats);
        // Duplicates are removed and first-seen order is kept.
        Assert.Equal(new[] { "b", "a" }, List.RemoveListRepeat(new List<string> { "b", "a", "b" }));
        // The lists are compared as sets, so counts and order don't matter.
        Assert.True(List.AreListsEqual(new List<string> { "a", "a", "b" }, new List<string> { "b", "a" }));
        // True when every item of the second list is in the first.
        Assert.True(List.AreListsCover(new List<string> { "a", "b" }, new List<string> { "b", "b" }));
        Assert.False(List.AreListsCover(new List<string> { "a" }, new List<string> { "c" }));
    }

    [Fact]
    public void ListsAreSortedAndConverted()
    {
        // With true, the values are sorted numerically in descending order and come back
        // normalized, so 1.50 becomes 1.5.
        Assert.Equal(new[] { "10", "9", "1.5" }, List.SortStr(new List<string> { "9", "1.50", "10" }, true));
        Assert.Equal(new[] { "a", "b", "c" }, List.SortStr(new List<string> { "c", "a", "b" }, false));
        Assert.Null(List.SortStr(null, false));
        Assert.False(List.ConvertToDoubleList(new List<string> { "1", "x", "3" }, out List<double> numbers));
        // Parsing stops at the first failure: 1 is kept, x fails, and 3 is never added.
        Assert.Equal(new[] { 1d }, numbers);
        var table = List.ToDataTable(new List<Station> { new Station { Name = "A" } });
        Assert.Equal(typeof(int), table.Columns["Height"].DataType);
        // The int? property becomes an int column, and a null value becomes DBNull.
        Assert.Equal(System.DBNull.Value, table.Rows[0]["Height"]);
    }
}
