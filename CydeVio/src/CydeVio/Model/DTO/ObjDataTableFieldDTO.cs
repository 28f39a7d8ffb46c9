/*
 * Defines one Map 3D object-data table field: its name, its data type, its description, and a
 * default value that is an empty string when omitted.
 */
using Autodesk.Gis.Map.Constants;
using System;

namespace CydeVio.Model.DTO
{
    public class ObjDataTableFieldDTO
    {
        public string Name { get; set; }
        public DataType Type { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }

        public ObjDataTableFieldDTO(string name, DataType type, string description, string defaultVal = "")
        {
            Name = name;
            Type = type;
            Description = description;
            this.DefaultValue = defaultVal;
        }
    }
}
