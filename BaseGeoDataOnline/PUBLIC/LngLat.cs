namespace BaseGeoDataOnline.PUBLIC
{
    /// <summary>
    /// A longitude/latitude pair, serialised as {"lng": …, "lat": …} as the map page sends vertices.
    /// </summary>
    public class LngLat<T1, T2>
    {
        public LngLat(T1 lng, T2 lat)
        {
            this.lng = lng;
            this.lat = lat;
        }

        public T1 lng { get; set; }
        public T2 lat { get; set; }
    }
}
