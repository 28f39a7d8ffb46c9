/*
 * A top-level tree node that wraps one pipe network. Its display name is copied from the network
 * once, in the constructor, so a later rename of the network does not show here.
 */
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using System.ComponentModel.DataAnnotations;
using WinForms = System.Windows.Forms;
using CivNet = Autodesk.Civil.DatabaseServices.Network;

namespace NorriLix.PipeDataEditor
{
    public class NetworkViewModel : TreeViewModelBase
    {
        public CivNet Network;

        public NetworkViewModel(Model model, MainViewModel vm, CivNet network) : base(model, vm)
        {
            Network = network;
            Name = Network.Name;
        }
    }
}
