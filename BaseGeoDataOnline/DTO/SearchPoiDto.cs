namespace BaseGeoDataOnline.DTO
{
    /// <summary>
    /// A search request for the map page; the member names are what the page reads.
    /// method: 1 keyword, 2 nearby (x, y, radius in metres), 3 in cityName.
    /// </summary>
    public class SearchPoiDto
    {
        public int method { get; set; }
        public string cityName { get; set; }
        public string keyWord { get; set; }
        public int page { get; set; }
        public bool isMulti { get; set; }
        public int index { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public double radius { get; set; }
        public int requestId { get; set; }
    }
}
