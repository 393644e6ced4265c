/*
 * Holds a path, a type and an id in public fields.
 */
namespace BaseGeoDataOnline.BLL
{
    public sealed class RedrawTarget
    {
        public string Path;
        public string Type;
        public int Id;
    }
}
