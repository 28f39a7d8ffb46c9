/*
 * Tree node for one pipe network; it keeps the Network object and shows its name, which is copied
 * once when the node is built.
 */
using Autodesk.Civil.DatabaseServices;

namespace NorriLix.PipeDataEditor
{
    /// <summary>
    /// View model for a pipe network in the tree
    /// </summary>
    public class NetworkViewModel : TreeViewModelBase
    {
        public Network Network;
        public NetworkViewModel(Model model, MainViewModel vm, Network network) : base(model, vm)
        {
            Network = network;
            Name = network.Name;
           
        }
    }
}
