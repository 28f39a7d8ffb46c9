/*
 * Wraps a Civil 3D pipe network as a tree node and copies the network's name into the node's
 * displayed Name when it is built.
 */
using Autodesk.Civil.DatabaseServices;

namespace CydeVio.PipeDataManager
{
    public class NetworkViewModel : TreeViewModelBase
    {
        public Network Network; // it is public so the mainViewmodel can select it with {vm.SelectedNetwork.network}
        public NetworkViewModel(IModel model, IMainViewModel vm, Network network) : base(model, vm)
        {
            Network = network;
            Name = Network.Name;
        }
    }
}
