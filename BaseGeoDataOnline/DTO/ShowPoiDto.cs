using System.Collections.Generic;
using System.ComponentModel;

namespace BaseGeoDataOnline.DTO
{
    /// <summary>
    /// One place found by a search. Coordinates are BD-09. The browsable properties are the POI
    /// fields a user can map into record fields.
    /// </summary>
    public class ShowPoiDto
    {
        public string 序号 { get; set; }
        public string 原始地址 { get; set; }
        public string 名称 { get; set; }
        public string 地址 { get; set; }
        public string 省份 { get; set; }
        public string 城市 { get; set; }
        public double x坐标 { get; set; }
        public double y坐标 { get; set; }
        public string 搜索状态 { get; set; }

        /// <summary>Every match of a batch address, the chosen one included.</summary>
        [Browsable(false)]
        public List<ShowPoiDto> Candidates { get; set; }

        /// <summary>Only the placeholder of an address with no match has no location.</summary>
        [Browsable(false)]
        public bool HasLocation { get; set; } = true;

        [Browsable(false)]
        public bool HasCandidates => Candidates != null && Candidates.Count > 1;
    }
}
