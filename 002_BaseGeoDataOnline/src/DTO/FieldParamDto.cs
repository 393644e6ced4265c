using ESRI.ArcGIS.Geodatabase;

namespace BaseGeoDataOnline.DTO
{
    /// <summary>
    /// The definition of a field to create.
    /// </summary>
    public class FieldParamDto
    {
        public string 字段名称 { get; set; }
        public string 字段别名 { get; set; }
        public esriFieldType 字段类型 { get; set; }
        public int 字段长度 { get; set; }
        public bool 允许为空 { get; set; }
        public int 字段精度 { get; set; }
        public int 小数位数 { get; set; }
    }
}
