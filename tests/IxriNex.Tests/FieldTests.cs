/*
 * Tests the Field helpers on shapefiles and file geodatabases created in a temporary folder. The
 * tests cover finding fields, the fields and field type common to several tables, and adding or
 * replacing a field. They also build a field set from an Excel spec sheet. Spec fills one spec row
 * using the column names that ExportFieldExcelModel writes and BuildFieldsByExcel reads, so each
 * test is a round trip through a workbook. That round trip includes how each type text maps to an
 * esriFieldType in each workspace kind. Mappings are then checked for resolving source and target
 * field indexes pair by pair.
 */
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IxriNex;
using Xunit;
using static Data;

public class FieldTests
{
    /// <summary>
    /// rule defaults to "O"; a value of "M", as used below, gives a non-nullable field.
    /// </summary>
    static Field.FieldsTableDto Spec(string no, string alias, string code, string type, string length, string digits = "", string rule = "O") =>
        new Field.FieldsTableDto { 序号 = no, 字段名称 = alias, 字段代码 = code, 字段类型 = type, 字段长度 = length, 小数位数 = digits, 约束条件 = rule };

    [Fact]
    public void FieldsAreFoundByNameAndCommonToAList()
    {
        using (var t = new TempDir())
        {
            Shapefile(t.Local("a.shp"), Wgs84Prj, (NtsPt(1, 1), new { NAME = "x", POP = 3, AREA = 1.5 }));
            Shapefile(t.Local("b.shp"), Wgs84Prj, (NtsPt(1, 1), new { POP = 4, NAME = "y" }));
            Assert.Equal("NAME", Field.GetFieldByName(t["a.shp"], "NAME").Name);
            Assert.Null(Field.GetFieldByName(t["a.shp"], "NONE"));
            Assert.Null(Field.GetFieldByName("", "NAME"));
            // Paths joined with ";" give only the fields present in every source, in the first
            // source's order; AREA is only in a.shp, so it drops out.
            Assert.Equal(new[] { "FID", "Shape", "NAME", "POP" }, Field.GetFieldsByData(t["a.shp"] + ";" + t["b.shp"]));
            // Editable leaves out FID and Shape.
            Assert.Equal(new[] { "NAME", "POP", "AREA" }, Field.GetFieldsByData(t["a.shp"], Field.FieldSelectType.Editable));
            // Num keeps only the numeric fields, POP and AREA.
            Assert.Equal(new[] { "POP", "AREA" }, Field.GetFieldsByData(t["a.shp"], Field.FieldSelectType.Num));
            Assert.Empty(Field.GetFieldsByData(""));
            Assert.False(Field.CheckFieldExist(t["a.shp"], new List<string> { "NAME", "X", "Y" }, out string msg));
            // The missing names follow a line break and are joined with 、, and the class is named
            // without its .shp extension.
            Assert.Equal("在要素类a中没有找到以下字段：\r\nX、Y", msg);
            Assert.True(Field.CheckFieldExist(t["a.shp"], "AREA"));
        }
    }

    [Fact]
    public void AFieldTypeIsCommonOnlyWhenEveryTableAgrees()
    {
        using (var t = new TempDir())
        {
            NewTable(t["g.gdb\\a"], ("CODE", esriFieldType.esriFieldTypeInteger));
            NewTable(t["g.gdb\\b"], ("CODE", esriFieldType.esriFieldTypeInteger));
            NewTable(t["g.gdb\\c"], ("CODE", esriFieldType.esriFieldTypeString));
            Assert.True(Field.GetEsriFieldType(t["g.gdb\\a"] + ";" + t["g.gdb\\b"], "CODE", out esriFieldType type, out string msg));
            // Both tables hold CODE as Integer, so that type comes back with the success message.
            Assert.Equal((esriFieldType.esriFieldTypeInteger, "获取字段类型成功"), (type, msg));
            // a holds Integer and c holds String, so the call fails.
            Assert.False(Field.GetEsriFieldType(t["g.gdb\\a"] + ";" + t["g.gdb\\c"], "CODE", out type, out msg));
            Assert.Equal("字段类型错误：字段类型在各属性表中不一致", msg);
            Assert.False(Field.GetEsriFieldType(t["g.gdb\\a"], "NONE", out type, out msg));
            Assert.Equal("获取字段类型失败：存在属性表中找不到该字段", msg);
            Assert.False(Field.GetEsriFieldType("", "CODE", out type, out msg));
            Assert.Equal("Long", Field.FieldTypeToStr(esriFieldType.esriFieldTypeInteger));
            // Types without their own text, such as Blob, map to "Other".
            Assert.Equal("Other", Field.FieldTypeToStr(esriFieldType.esriFieldTypeBlob));
        }
    }

    [Fact]
    public void AddingAFieldReplacesOneWithTheSameName()
    {
        using (var t = new TempDir())
        {
            var table = NewTable(t["g.gdb\\t"], ("CODE", esriFieldType.esriFieldTypeInteger), ("NOTE", esriFieldType.esriFieldTypeString));
            var field = Field.CreateField(new Field.FieldParamDto { 字段名称 = "CODE", 字段别名 = "代码", 字段类型 = esriFieldType.esriFieldTypeString, 字段长度 = 12, 允许为空 = false });
            // CODE already exists as Integer, and adding the String version replaces it rather
            // than failing on the duplicate name.
            int index = Field.AddField(table, field, out string msg);
            Assert.Equal("新建字段成功。", msg);
            Assert.Equal(table.FindField("CODE"), index);
            // The new field's type, length 12 and non-nullable flag all come from the dto.
            Assert.Equal((esriFieldType.esriFieldTypeString, 12, false), (table.Fields.get_Field(index).Type, table.Fields.get_Field(index).Length, table.Fields.get_Field(index).IsNullable));
            // The path overload finds the same field and returns the same index.
            Assert.Equal(index, Field.AddField(t["g.gdb\\t"], field, out msg));
            // A missing table gives -1 and a message with the failure prefix.
            Assert.Equal(-1, Field.AddField(t["g.gdb\\none"], field, out msg));
            Assert.StartsWith("新建字段失败", msg);
            var shape = Field.CreatShapeField(esriGeometryType.esriGeometryPoint, Wgs84);
            // The shape field is built without Z values.
            Assert.Equal((esriFieldType.esriFieldTypeGeometry, false), (shape.Type, shape.GeometryDef.HasZ));
        }
    }

    [Fact]
    public void FieldsAreBuiltFromTheExcelFieldSpecByWorkspaceType()
    {
        using (var t = new TempDir())
        {
            string xlsx = t.Local("spec.xlsx");
            // The last spec row has no sequence number and is skipped, so SKIP never appears among
            // the built fields. Rule "M" makes NAME non-nullable.
            Assert.Equal("生成字段属性结构Excel表成功", Field.ExportFieldExcelModel(xlsx, new List<Field.FieldsTableDto>
            {
                Spec("1", "名称", "NAME", "Char", "20", "", "M"), Spec("2", "面积", "AREA", "Float", "8", "3"),
                Spec("3", "人口", "POP", "Int", "5"), Spec("4", "日期", "DAY", "date", "8"), Spec("", "空行", "SKIP", "Char", "5"),
            }));
            NewFeatureClass(t["s\\zones.shp"], esriGeometryType.esriGeometryPolygon);
            // In the shapefile, Char gives a String of the stated length, Float gives a Double,
            // Int gives an Integer and date gives a Date.
            Assert.True(Field.BuildFieldsByExcel(t["s\\zones.shp"], xlsx, "Sheet1", out string msg), msg);
            Assert.Equal("完成字段建设！", msg);
            var fields = FeatureClass.GetFeatureClassByPath(t["s\\zones.shp"]).Fields;
            // F reads the fields variable, so after that variable is reassigned below, F looks up
            // the geodatabase class instead.
            IField F(string n) => fields.get_Field(fields.FindField(n));
            // The built fields follow the sheet's row order after FID and Shape.
            Assert.Equal(new[] { "FID", "Shape", "NAME", "AREA", "POP", "DAY" }, Enumerable.Range(0, fields.FieldCount).Select(i => fields.get_Field(i).Name));
            Assert.Equal((esriFieldType.esriFieldTypeString, 20, false), (F("NAME").Type, F("NAME").Length, F("NAME").IsNullable));
            Assert.Equal(esriFieldType.esriFieldTypeDouble, F("AREA").Type);
            Assert.Equal(esriFieldType.esriFieldTypeInteger, F("POP").Type);
            Assert.Equal(esriFieldType.esriFieldTypeDate, F("DAY").Type);

            NewFeatureClass(t["g.gdb\\zones"], esriGeometryType.esriGeometryPolygon, ("OLD", esriFieldType.esriFieldTypeString));
            // In a file geodatabase, the Int of length 5 becomes SmallInteger, and with
            // ControlOption.No the existing OLD field is still there afterwards.
            Assert.True(Field.BuildFieldsByExcel(t["g.gdb\\zones"], xlsx, "Sheet1", out msg, Control.ControlOption.No), msg);
            fields = FeatureClass.GetFeatureClassByPath(t["g.gdb\\zones"]).Fields;
            Assert.Equal(esriFieldType.esriFieldTypeSmallInteger, F("POP").Type);
            Assert.True(fields.FindField("OLD") >= 0);

            // Once the class holds a record, building fields is refused; only the message is
            // compared, not the return value.
            Add(FeatureClass.GetFeatureClassByPath(t["g.gdb\\zones"]), Rect(0, 0, 1, 1));
            Field.BuildFieldsByExcel(t["g.gdb\\zones"], xlsx, "Sheet1", out msg);
            Assert.Equal("运行失败：该属性表已存在记录，请在空表上新建字段！", msg);
            // An unknown sheet name fails with the sheet-missing message.
            Assert.False(Field.BuildFieldsByExcel(t["g.gdb\\zones"], xlsx, "Sheet9", out msg));
            Assert.Equal("当前excel表中不存在选择的sheet表！", msg);
            // A length of "long" can't be parsed, and the message names the 字段长度 column.
            Field.ExportFieldExcelModel(t.Local("bad.xlsx"), new List<Field.FieldsTableDto> { Spec("1", "名称", "NAME", "Char", "long") });
            Assert.False(Field.BuildFieldsByExcel(t["s\\zones.shp"], t.Local("bad.xlsx"), "Sheet1", out msg));
            Assert.Contains("【字段长度】转换失败：值不为数值", msg);
            // A target table that doesn't exist fails with its own message.
            Assert.False(Field.BuildFieldsByExcel(t["g.gdb\\none"], xlsx, "Sheet1", out msg));
            Assert.Equal("当前需创建字段的属性表不存在", msg);
            // On a geodatabase polygon class with no added fields, a spec that names Shape_Area
            // ends with a message carrying the field-creation failure prefix.
            NewFeatureClass(t["g.gdb\\parcels"], esriGeometryType.esriGeometryPolygon);
            Field.ExportFieldExcelModel(t.Local("area.xlsx"), new List<Field.FieldsTableDto> { Spec("1", "面积", "Shape_Area", "Float", "8", "3"), Spec("2", "名称", "NAME", "Char", "20") });
            Field.BuildFieldsByExcel(t["g.gdb\\parcels"], t.Local("area.xlsx"), "Sheet1", out msg);
            Assert.StartsWith("新建字段失败", msg);
        }
    }

    [Fact]
    public void TheFieldSpecTemplateIsWrittenWithItsColumns()
    {
        using (var t = new TempDir())
        {
            string xlsx = t.Local("template.xlsx");
            Assert.Equal("生成字段属性结构Excel表成功", Field.ExportFieldExcelModel(xlsx));
            // A template written with no rows reads back as an empty Sheet1 through both readers.
            Assert.True(Excel.GetExcel(xlsx, "Sheet1", out List<Dictionary<string, object>> rows, out _));
            Assert.Empty(rows);
            Assert.True(BuildFields.GetFieldExcel(xlsx, "Sheet1", out List<Field.FieldsTableDto> dtos));
            Assert.Empty(dtos);
            // The optional last argument names the sheet.
            Field.ExportFieldExcelModel(xlsx, new List<Field.FieldsTableDto> { Spec("1", "名称", "NAME", "Text", "10") }, "字段");
            Assert.True(BuildFields.GetFieldExcel(xlsx, "字段", out dtos));
            Assert.Equal(("NAME", "Text", "10"), (dtos[0].字段代码, dtos[0].字段类型, dtos[0].字段长度));
        }
    }

    [Fact]
    public void MappingsResolveFieldIndexesPerPair()
    {
        using (var t = new TempDir())
        {
            NewFeatureClass(t["g.gdb\\to"], esriGeometryType.esriGeometryPoint, ("A", esriFieldType.esriFieldTypeString), ("B", esriFieldType.esriFieldTypeString));
            // The mapping lists only the added fields, A and B, and each starts with an empty
            // source name.
            var mapping = Field.CreatFieldMappingByFeatureClass(t["g.gdb\\to"]);
            Assert.Equal(new[] { "A", "B" }, mapping.FieldNames.Select(f => f.ToFieldName));
            Assert.All(mapping.FieldNames, f => Assert.Equal("", f.FromFieldName));
            mapping.FieldNames[0].FromFieldName = "B";
            var to = FeatureClass.GetFeatureClassByPath(t["g.gdb\\to"]);
            // The same class is used as source and target, so pair 0 resolves source B and target
            // A.
            mapping.GetFieldIndex(to, to);
            Assert.Equal((to.FindField("B"), to.FindField("A")), (mapping.FieldIndexes[0].FromFieldIndex, mapping.FieldIndexes[0].ToFieldIndex));
            Assert.True(mapping.FieldIndexes[0].Check());
            // Pair 1 keeps an empty source name, so its Check fails.
            Assert.False(mapping.FieldIndexes[1].Check());
            mapping.FieldNames = null;
            // Assigning null gives back an empty list, not null.
            Assert.Empty(mapping.FieldNames);
        }
    }
}
