/*
 * Key, value, type and description strings for one asset attribute. The parameterless constructor
 * leaves all four null, to be filled by initializers.
 */
using System;

namespace CydeVio.Model
{
    public class AssetAttribute
    {        
        public string Key { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
        public string description { get; set; }
        public AssetAttribute() { }
        public AssetAttribute(string key, string value, string type, string description)
            {    
            Key = key;
            Value = value;
            Type = type;
            this.description = description;
        }
    }
}
