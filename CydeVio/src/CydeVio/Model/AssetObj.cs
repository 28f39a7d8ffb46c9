/*
 * Describes an asset's type, layer and block names. Both lists start empty, so they are not null
 * unless reassigned.
 */
using System.Collections.Generic;

namespace CydeVio.Model
{
    public class AssetObj
    {
        public string Type { get; set; }
        public string LayerName { get; set; }
        public string BlockName { get; set; }
        public List<string> ODTNameList { get; set; } = new List<string>();
        public List<string> Attributes { get; set; } = new List<string>();
    }
}
