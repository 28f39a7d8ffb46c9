/*
 * Links a Civil 3D pipe network to the name of the group it is assigned to.
 */
using Autodesk.Civil.DatabaseServices;

namespace CydeVio.Model
{
    public class NetworkGroupModel
    {
        public Network network { get; set; }
        public string groupName { get; set; }

        public NetworkGroupModel(Network network, string groupName) 
        { 
            this.network = network;
            this.groupName = groupName;
        }      
    }  
}
