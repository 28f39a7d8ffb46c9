/*
 * Plain holder pairing an asset's name and type text with its AssetObj definition.
 */
namespace CydeVio.Model
{
    public class AssetModel
    {
        public string Name { get; set; }

        //AssetObj property named assetObj
        public AssetObj assetObj { get; set; }

        public string AssetType { get; set; }

        public AssetModel() { }
    }
}
