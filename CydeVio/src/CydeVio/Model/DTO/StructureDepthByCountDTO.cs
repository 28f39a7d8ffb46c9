/*
 * Summary row counting the structures in one network that share a part size name and material.
 */
namespace CydeVio.Model.DTO
{
    public class StructureDepthByCountDTO
    {
        public string networkName { get; set; }
        public string partSizeName { get; set; }
        public string material { get; set; }
        public int totalCount { get; set; }

        public StructureDepthByCountDTO (string networkName, string partSizeName, string material, int totalCount) 
        {
            this.networkName = networkName;
            this.partSizeName = partSizeName;
            this.material = material;
            this.totalCount = totalCount;
        }
    }
}
