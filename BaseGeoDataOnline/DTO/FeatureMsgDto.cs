namespace BaseGeoDataOnline.DTO
{
    /// <summary>
    /// One record of the record layer: its object id and the value of the chosen name field.
    /// </summary>
    public class FeatureMsgDto
    {
        public int Id { get; set; }
        public string 名称 { get; set; }
    }
}
