/*
 * Per-pipe report record: the pipe's drawing object id, its network, name and group, its start and
 * end structure names, its size, material, length and grade. The constructor copies each argument
 * into the property of the same meaning.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace CydeVio.Model.DTO
{
    public class PipeDepthDTO
    {
        // Pipe BTR Obj ID
        public ObjectId id { get; set; }

        // Pipe Network name
        public string networkName { get; set; }

        // Pipe Name
        public string pipeName { get; set; }

        // Group Name
        public string groupName { get; set; }

        // start structure of pipe
        public string startingManhole { get; set; }
        // ending structure of pipe
        public string endingManhole { get; set; }

        // width/diameter of pipe
        public double diameterOrWidth { get; set; }


        // height of pipe, if applicable
        public double height { get; set; }


        public string material { get; set; }

        public double length { get; set; }

        // pipe grade
        public double grade { get; set; }

        /// <summary>
        /// When omitted, the structure names default to empty strings and grade defaults to 0. The
        /// diameter argument fills diameterOrWidth.
        /// </summary>
        public PipeDepthDTO(ObjectId id, string network, string pipeName, string groupName, double diameter, double height, string material, double length, string startingManhole = "", string endingManhole = "", double grade = 0)
        {
            this.id = id;
            this.networkName = network;
            this.pipeName = pipeName;
            this.groupName = groupName;
            this.diameterOrWidth = diameter;
            this.height = height;
            this.material = material;
            this.length = length;
            this.startingManhole = startingManhole;
            this.endingManhole = endingManhole;
            this.grade = grade;
        }
    }
}
