/*
 * Checks the WorkSpace, DataSet, FeatureClass, Table, Raster and TableAndFeatureClass helpers on
 * data in a temporary folder. Data paths split into a workspace path, an optional feature dataset,
 * a name and a workspace kind. Workspaces are created, then found on a second call, and opened by
 * path. Semicolon-separated path lists pass existence checks only when every non-empty entry
 * exists. Workspace contents are listed by kind and feature datasets are flattened, data is
 * deleted, and edit sessions either save their edits to disk or drop them.
 */
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex;
using Xunit;
using static Data;

public class WorkspaceTests
{
    [Fact]
    public void DataPathsSplitIntoWorkspaceDatasetAndName()
    {
        using (var t = new TempDir())
        {
            // A file geodatabase path splits into the .gdb folder as the workspace, FD as the
            // dataset, roads as the name and the Gdb type.
            Assert.Equal(t.Local("x.gdb"), WorkSpace.GetWorkPathByDataPath(t["x.gdb\\FD\\roads"], out string ds, out string name, out WorkSpace.WorkSpaceType type));
            Assert.Equal(("FD", "roads", WorkSpace.WorkSpaceType.Gdb), (ds, name, type));
            // A personal geodatabase path with no feature dataset gives an empty dataset string
            // and the Mdb type.
            Assert.Equal(t.Local("x.mdb"), WorkSpace.GetWorkPathByDataPath(t["x.mdb\\t"], out ds, out name, out type));
            Assert.Equal(("", WorkSpace.WorkSpaceType.Mdb), (ds, type));
            // For a shapefile, the containing folder is the workspace and the type is File.
            Assert.Equal(t.Local("shp"), WorkSpace.GetWorkPathByDataPath(t["shp\\a.shp"], out ds, out name, out type));
            Assert.Equal(WorkSpace.WorkSpaceType.File, type);
            Assert.Equal(t.Local("x.gdb"), WorkSpace.GetWorkPathByDataPath(t["x.gdb\\FD\\roads"]));
            // An empty path gives an empty workspace and the UnKnow type.
            Assert.Equal("", WorkSpace.GetWorkPathByDataPath("", out ds, out name, out type));
            Assert.Equal(WorkSpace.WorkSpaceType.UnKnow, type);
            // The extension is matched case-insensitively, and null gives UnKnow.
            Assert.Equal(WorkSpace.WorkSpaceType.Gdb, WorkSpace.GetWorkspaceType("a.GDB"));
            Assert.Equal(WorkSpace.WorkSpaceType.UnKnow, WorkSpace.GetWorkspaceType(null));
        }
    }

    [Fact]
    public void WorkspacesAreCreatedOnceAndOpenedByPath()
    {
        using (var t = new TempDir())
        {
            // The out folder is never made beforehand, so each kind must be created together with
            // its parent folder.
            foreach (var path in new[] { t["out\\r.gdb"], t["out\\r.mdb"], t["out\\shapes"] })
            {
                Assert.True(WorkSpace.CreateWorkspace(path, out string msg, out IFeatureWorkspace ws), msg);
                Assert.Equal("工作空间创建成功", msg);
                // A second create still returns true, with a message saying the workspace already
                // exists.
                Assert.True(WorkSpace.CreateWorkspace(path, out msg, out ws));
                Assert.Equal("工作空间已存在，无需创建", msg);
                Assert.True(WorkSpace.CheckIsExistWorkSpace(path));
            }
            // A missing workspace gives null and reports UnKnow.
            Assert.Null(WorkSpace.GetWorkspaceByPath(t["missing.gdb"], out WorkSpace.WorkSpaceType type));
            Assert.Equal(WorkSpace.WorkSpaceType.UnKnow, type);
            // A bare name with no folder separator fails, and the message starts with the failure
            // prefix.
            Assert.False(WorkSpace.CreateWorkspace("nosep.gdb", out string failure, out _));
            Assert.StartsWith("工作空间创建失败", failure);
        }
    }

    [Fact]
    public void ExistenceChecksNeedEveryEntryOfTheList()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "a" }));
            NewTable(t["d.gdb\\t"], ("V", esriFieldType.esriFieldTypeInteger));
            // A small ASCII grid file is placed inside the d.gdb folder and is later looked up as
            // the raster dem.
            File.WriteAllText(t.Local("d.gdb", "dem.asc"), "ncols 2\nnrows 1\nxllcorner 0\nyllcorner 0\ncellsize 1\n1 2\n");
            // Every entry must exist. The path without an extension also finds a.shp, but a
            // missing b.shp makes the whole list false.
            Assert.True(FeatureClass.CheckIsExistFeatureClass(t["a.shp"] + ";" + t["a"]));
            Assert.False(FeatureClass.CheckIsExistFeatureClass(t["a.shp"] + ";" + t["b.shp"]));
            // A plain table is not a feature class, while the table check also accepts the
            // shapefile.
            Assert.False(FeatureClass.CheckIsExistFeatureClass(t["d.gdb\\t"]));
            Assert.True(Table.CheckIsExistTable(t["d.gdb\\t"] + ";" + t["a.shp"]));
            Assert.True(TableAndFeatureClass.CheckIsExistData(t["a.shp"] + ";" + t["d.gdb\\t"]));
            // Null is false, but a list made only of empty entries passes, so empty entries are
            // skipped.
            Assert.False(TableAndFeatureClass.CheckIsExistData(null));
            Assert.True(TableAndFeatureClass.CheckIsExistData(";;"));
            Assert.True(Raster.CheckIsExistRaster(t["d.gdb\\dem"]));
            Assert.False(Raster.CheckIsExistRaster(t["d.gdb\\dem2"]));
        }
    }

    [Fact]
    public void WorkspaceDataIsListedByKindAndFeatureDatasetsAreFlattened()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "a" }));
            NewTable(t["b.dbf"], ("V", esriFieldType.esriFieldTypeInteger));
            var fc = TableAndFeatureClass.GetWorkSpaceData(t.Path, TableAndFeatureClass.DataType.FeatureClass);
            // Keys are data names without extensions, and values are full paths ending with the
            // file name.
            Assert.Equal(new[] { "a" }, fc.Keys);
            Assert.EndsWith("a.shp", fc["a"]);
            Assert.EndsWith("b.dbf", TableAndFeatureClass.GetWorkSpaceData(t.Path, TableAndFeatureClass.DataType.Table)["b"]);
            // The combined kind lists both the shapefile and the dBASE table.
            Assert.Equal(2, TableAndFeatureClass.GetWorkSpaceData(t.Path, TableAndFeatureClass.DataType.TableOrFeatureClass).Count);
            // A folder that does not exist gives null instead of an empty dictionary.
            Assert.Null(TableAndFeatureClass.GetWorkSpaceData(t["missing"], TableAndFeatureClass.DataType.Table));

            FeatureClass.CreatEmptyFeatureClass(t["g.gdb\\FD\\roads"], Wgs84, esriGeometryType.esriGeometryPolyline, out _);
            NewTable(t["g.gdb\\t"]);
            // Listing the geodatabase flattens the feature dataset, so roads inside FD appears
            // beside the table t.
            Assert.Equal(new[] { "roads", "t" }, DataSet.DatasetsLoop(t.Local("g.gdb")).Select(d => d.Name).OrderBy(n => n));
            Assert.NotNull(FeatureClass.GetFeatureClassByPath(t["g.gdb\\FD\\roads"]));
            // A class inside a feature dataset is also found by a path that leaves out FD, and it
            // still reports FD as its dataset.
            Assert.Equal("FD", FeatureClass.GetFeatureClassByPath(t["g.gdb\\roads"]).FeatureDataset.Name);
        }
    }

    [Fact]
    public void DeletingDataRemovesItAndMissingDataNeedsNothing()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "a" }));
            Assert.True(DataSet.DeleteGeoData(t["a.shp"], out string msg));
            Assert.Equal("已删除数据", msg);
            // Deletion removes the shapefile's companion files as well as the .shp.
            Assert.False(File.Exists(t.Local("a.shp")) || File.Exists(t.Local("a.dbf")));
            // Deleting data that is gone still returns true, with a message that nothing needed
            // deleting.
            Assert.True(DataSet.DeleteGeoData(t["a.shp"], out msg));
            Assert.Equal("找不到数据，无需删除", msg);
        }
    }

    [Fact]
    public void EditSessionsSaveOrDropTheEdits()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("p.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "a" }));
            string path = t["p.shp"];
            WorkSpace.StartEdit(path);
            Add(FeatureClass.GetFeatureClassByPath(path), Pt(2, 2), ("NAME", "b"));
            // Ending with false drops the added feature, so both the library count and the count
            // on disk stay at 1.
            Assert.True(WorkSpace.EndEdit(path, out string msg, false));
            Assert.Equal("停止编辑成功", msg);
            Assert.Equal(1, FeatureClass.RecordCount(path, null));
            Assert.Equal(1, ShapefileCountOnDisk(t.Local("p.shp")));

            WorkSpace.StartEdit(path);
            Add(FeatureClass.GetFeatureClassByPath(path), Pt(2, 2), ("NAME", "b"));
            // The default end saves the session, and the count on disk becomes 2.
            Assert.True(WorkSpace.EndEdit(path, out msg));
            Assert.Equal("保存编辑成功", msg);
            Assert.Equal(2, ShapefileCountOnDisk(t.Local("p.shp")));

            // With no session open, ending an edit fails and the message starts with the
            // stop-failure prefix.
            Assert.False(WorkSpace.EndEdit(path, out msg, false));
            Assert.StartsWith("停止编辑失败", msg);
            // Starting an edit on missing data throws a plain Exception with this exact message.
            var error = Assert.Throws<System.Exception>(() => WorkSpace.StartEdit(t["missing\\x.shp"]));
            Assert.Equal("图层开始编辑失败！", error.Message);
        }
    }
}
