/*
 * Summary row for the pipes of one size and material in a network, with how many there are and
 * their total length. The diameter argument fills diameterOrWidth. Height is described as absent
 * for circular pipes, but as a double it still holds a number, 0 when the parameterless
 * constructor is used and it is left unset.
 */
namespace CydeVio.Model.DTO
{
    public class PipeDepthBySizeDTO
    {
        // scalar properties

        // network name
        public string networkName { get; set; }

        // width or diameter of an individual pipe
        public double diameterOrWidth { get; set; }

        // height of an individual pipe (if applicable)
        // (this doesn't exist for circular pipes)
        public double height { get; set; }

        // material of pipe
        public string material { get; set; }

        // total number of pipes with {width or diameter} and {height}
        public int totalNumber { get; set; }

        // total length of pipes
        public double Length { get; set; }

        public PipeDepthBySizeDTO(string network, double diameter, double height, string material, int totalNumber, double length)
        {
            this.networkName = network;
            this.diameterOrWidth = diameter;
            this.height = height;
            this.material = material;
            this.totalNumber = totalNumber;
            this.Length = length;
        }

        public PipeDepthBySizeDTO() { }
    }
}
