using System.Collections.Generic;

namespace BaseGeoDataOnline.DTO
{
    /// <summary>
    /// The label and visibility settings of one map layer. The property names are the stored
    /// format of the MapLabelPreferences setting.
    /// </summary>
    public class LabelLayerDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Source { get; set; }
        public bool IsRecord { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; } = true;
        public List<string> Fields { get; set; } = new List<string>();
        public List<string> SelectedFields { get; set; } = new List<string>();

        public LabelLayerDto Copy()
        {
            var copy = (LabelLayerDto)MemberwiseClone();
            copy.Fields = new List<string>(Fields);
            copy.SelectedFields = new List<string>(SelectedFields);
            return copy;
        }
    }
}
