/*
 * Per-structure report record holding the structure's drawing object id, network, part size, name,
 * group and material. It also holds the rim and sump elevations, from which the constructor
 * derives the depth.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;

namespace CydeVio.Model.DTO
{
    public class StructureDepthDTO
    {
        //Structure BTR Obj ID
        public ObjectId id { get; set; }

        //The name of the associated network of the structure.
        public string networkName { get; set; }

        public string partSizeName { get; set; }

        //The name of the structure.
        public string structureName { get; set; }

        //The name of the group the structure belongs to.
        public string groupName { get; set; }

        //The material of the structure.
        public string material { get; set; }

        //The RIM elevation of the structure.
        public double RIMElevation { get; set; }

        //The Sump elevation of the structure.
        public double SumpElevation { get; set; }

        public double depthToSump { get; set; }

        public StructureDepthDTO(ObjectId id, string networkName, string partSizeName, string structureName, string groupName, string material, double RIMElevation, double SumpElevation)
        {
            this.id = id;
            this.networkName = networkName;
            this.partSizeName = partSizeName;
            this.structureName = structureName;
            this.groupName = groupName;
            this.material = material;
            this.RIMElevation = RIMElevation;
            this.SumpElevation = SumpElevation;
            // Depth is the absolute difference between rim and sump, rounded to two decimals. For
            // example, rim 102.347 and sump 98.1 give 4.247, stored as 4.25, and swapping the two
            // gives the same result. It is computed only here, so later changes to either
            // elevation do not update it.
            this.depthToSump = Math.Round(Math.Abs(RIMElevation - SumpElevation), 2);
        }
    }
}
