/*
 * Drives a palette tree of pipe networks, their stored groups and, under each group, a pipe list
 * and a structure list, and turns user actions into calls on Model. The constructor reads every
 * network and group from Model and builds the tree. Each tree node reports its property changes to
 * NotifyPropertyChanged, which tracks the selected group and part list that the commands work on.
 * Adding and removing parts edits both the visible lists and the group's AllComponents collection.
 * Saving writes AllComponents under the group's name and then pushes edited values to the drawing,
 * after which the edited values become the new baseline and structures are resized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using QuaviRen;
using CydeVio.PipeDataManager;
using Autodesk.AutoCAD.Geometry;

namespace NorriLix.PipeDataEditor
{
    /// <summary>
    /// Throughout the class, a group's Items[0] is taken as its pipe list and Items[1] as its
    /// structure list. AddObjects, RemoveObjects, UpdateDrawing, UpdateComponentOldValues and the
    /// constructor all index those two slots directly.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged, IMainViewModel
    {
        /// <summary>
        /// Backing fields for the command properties below. Each command is created on the first
        /// read of its property and reused afterwards, so bindings always receive the same
        /// RelayCommand instance.
        /// </summary>
        RelayCommand _addObjectsCommand = null;
        RelayCommand _removeObjectsCommand = null;
        RelayCommand _createNewGroupCommand = null;
        RelayCommand _saveGroupCommand = null;
        RelayCommand _removeGroupCommand = null;
        RelayCommand _updateDrawingCommand = null;
        RelayCommand _updateUICommand = null;
        RelayCommand _updateTableCommand = null;
        RelayCommand _drawPartsCommand = null;
        /// <summary>
        /// Source of every drawing read and write in this class; it is set once by the constructor.
        /// </summary>
        private Model _model;
        private ObservableCollection<NetworkViewModel> _items;
        public ObservableCollection<ComponentViewModel> Components { get; set; }
        /// <summary>
        /// Last tree node reported as selected. NotifyPropertyChanged writes this field directly,
        /// so that change raises no SelectedItem notification.
        /// </summary>
        private TreeViewModelBase _selectedItem;
        private NetworkViewModel _selectedNetwork;
        private PaletteSet _ps = null;
        private GroupViewModel _selectedGroup;
        private ComponentGroupViewModel _selectedComponentGroup;
        private string _name;
        string[] _editModes;
        EditMode _selectedEditMode;
        ObservableCollection<string> _surfaces;
        /// <summary>
        /// Raised by OnMessageBoxDisplayRequest with an Error code and optional string parameters.
        /// If no handler is attached, nothing is shown.
        /// </summary>
        public event EventHandler<MessageBoxDisplayEventArgs> MessageBoxDisplayRequested;
        
        public System.Windows.Input.ICommand InvertChangedCommand { get; }

        /// <summary>
        /// The can-execute predicate keeps the command disabled until a group is selected, because
        /// AddObjects reads SelectedGroup's network, parts and lists.
        /// </summary>
        public RelayCommand AddObjectsCommand
        {
            get
            {
                if (_addObjectsCommand == null)
                {
                    _addObjectsCommand = new RelayCommand(param => this.AddObjects(), param => this.CanAddObjects());
                }
                return _addObjectsCommand;
            }
        }
        /// <summary>
        /// Enabled only when a pipe list with at least one entry is selected. Structures are never
        /// picked for removal directly; they go only as a result of pipe removal.
        /// </summary>
        public RelayCommand RemoveObjectsCommand
        {
            get
            {
                if (_removeObjectsCommand == null)
                {
                    _removeObjectsCommand = new RelayCommand(param => this.RemoveObjects(), param => this.CanRemoveObjects());
                }
                return _removeObjectsCommand;
            }
        }
        /// <summary>
        /// Has no can-execute predicate. CreateNewGroup itself does nothing unless a network node
        /// is the selected item.
        /// </summary>
        public RelayCommand CreateNewGroupCommand
        {
            get
            {
                if (_createNewGroupCommand == null)
                {
                    _createNewGroupCommand = new RelayCommand(param => this.CreateNewGroup());
                }
                return _createNewGroupCommand;
            }
        }
        /// <summary>
        /// Enabled whenever a group is selected; the duplicate-name checks happen inside SaveGroup.
        /// </summary>
        public RelayCommand SaveGroupCommand
        {
            get
            {
                if (_saveGroupCommand == null)
                {
                    _saveGroupCommand = new RelayCommand(param => this.SaveGroup(), param => this.CanSaveGroup());
                }
                return _saveGroupCommand;
            }
        }
        /// <summary>
        /// Has no can-execute predicate; RemoveGroup does nothing when no group is selected.
        /// </summary>
        public RelayCommand RemoveGroupCommand
        {
            get
            {
                if (_removeGroupCommand == null)
                {
                    _removeGroupCommand = new RelayCommand(param => this.RemoveGroup());
                }
                return _removeGroupCommand;
            }
        }
        /// <summary>
        /// Pushes edited part values to the drawing without saving group membership or name.
        /// </summary>
        public RelayCommand UpdateDrawingCommand
        {
            get
            {
                if (_updateDrawingCommand == null)
                {
                    _updateDrawingCommand = new RelayCommand(param => this.UpdateDrawing(), param => this.CanUpdateDrawing());
                }
                return _updateDrawingCommand;
            }
        }
        /// <summary>
        /// Accepts the current edited values as the new baseline without writing them to the
        /// drawing, and then resizes structures.
        /// </summary>
        public RelayCommand UpdateUICommand
        {
            get
            {
                if (_updateUICommand == null)
                {
                    _updateUICommand = new RelayCommand(param => this.UpdateComponentOldValues());
                }
                return _updateUICommand;
            }
        }
        /// <summary>
        /// Rebuilds the palette content from scratch, replacing the view that uses this view model.
        /// </summary>
        public RelayCommand UpdateTableCommand
        {
            get
            {
                if (_updateTableCommand == null)
                {
                    _updateTableCommand = new RelayCommand(param => this.UpdateTable());
                }
                return _updateTableCommand;
            }
        }
        /// <summary>
        /// Enabled when the selected part list holds at least one part.
        /// </summary>
        public RelayCommand DrawPartsCommand
        {
            get
            {
                if (_drawPartsCommand == null)
                {
                    _drawPartsCommand = new RelayCommand(param => this.DrawParts(), param => this.CanDrawParts());
                }
                return _drawPartsCommand;
            }
        }
        /// <summary>
        /// Set to true at the start of the constructor and back to false at its end.
        /// </summary>
        public bool IsInitializing { get; private set; }
        public ObservableCollection<NetworkViewModel> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }
        public TreeViewModelBase SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }
        public NetworkViewModel SelectedNetwork
        {
            get
            {
                return _selectedNetwork;
            }
            set
            {
                _selectedNetwork = value;
                OnPropertyChanged("SelectedNetwork");
            }
        }
        /// <summary>
        /// SelectedGroup and SelectedComponentGroup are normally set together by
        /// NotifyPropertyChanged. Selecting a group node makes its pipe list the selected component
        /// group.
        /// </summary>
        public GroupViewModel SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }
            set
            {
                _selectedGroup = value;
                OnPropertyChanged("SelectedGroup");
            }
        }
        public ComponentGroupViewModel SelectedComponentGroup
        {
            get
            {
                return _selectedComponentGroup;
            }
            set
            {
                _selectedComponentGroup = value;
                OnPropertyChanged("SelectedComponentGroup");
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Display names for the edit-mode choice. SelectedEditMode starts as EditMode.None in the
        /// constructor.
        /// </summary>
        public string[] EditModes
        {
            get
            {
                return _editModes;
            }
            set
            {
                _editModes = value;
                OnPropertyChanged("EditModes");
            }
        }
        public EditMode SelectedEditMode
        {
            get
            {
                return _selectedEditMode;
            }
            set
            {
                _selectedEditMode = value;
                OnPropertyChanged("SelectedEditMode");
            }
        }
        public ObservableCollection<string> Surfaces
        {
            get
            {
                return _surfaces;
            }
            set
            {
                _surfaces = value;
                OnPropertyChanged("Surfaces");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the caller's name when no argument is given, but the setters
        /// here pass names explicitly. The handler is copied to a local first, so a subscriber
        /// removed between the null check and the call cannot cause a null invocation.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        private bool CanAddObjects()
        {
            return SelectedGroup != null;
        }
        /// <summary>
        /// Lets the user pick parts in the drawing and merges the result into the group's two lists
        /// without rebuilding them, so existing entries and their unsaved edits survive. New pipes
        /// get their node drops recomputed along with the old ones.
        /// </summary>
        public void AddObjects()
        {
            // Adds objects to the group.
            // Every component (Pipe and Structure) belonging to the group is stored in the identityData.
            // When new pipes or structures are added to a group, 
            // these parts are added to the bottom of the parts list held by the identityData.
            DBObjectCollection pipesAndStructures = _model.SelectObjects(SelectedGroup.Network, SelectedGroup.AllComponents);

            // Store newly added components in the group.
            SelectedGroup.AllComponents = pipesAndStructures;

            //Pipes and structures which were added, are split and added to the specific component group.
            //The added components should be placed in the appropriate area of the component group.
            //All components in the pipes and structures are sorted in order of upstream to downstream.
            //When pipes or structures are added in front of and behind the component group, insert them into the front and behind the component group respectively.

            //The index number of the first pipe belonging to the group of pipes to be added to the app
            int beginPipes = -1;
            //The index number of the last pipe in the group of pipes to be added to the app
            int endPipes = -1;
            //The index number of the first structure in the group of structures to be added to the app
            int beginStr = -1;
            //The index number of the last structure in the group of structures to be added to the app
            int endStr = -1;
            // If either slot is not a ComponentGroupViewModel, the method returns before touching
            // the lists, even though AllComponents has already been replaced above.
            var pipeGroup = SelectedGroup.Items[0] as ComponentGroupViewModel;
            var strGroup = SelectedGroup.Items[1] as ComponentGroupViewModel;
            if (pipeGroup == null || strGroup == null)
            {
                return;
            }
            // This finds where the current first and last entries sit in the new ordered
            // collection. With an empty list the indices stay -1, so the backward loop below does
            // not run and the forward loop starts at 0, adding every part of that kind.
            if (pipeGroup.Components.Count > 0)
            {
                beginPipes = pipesAndStructures.IndexOf(pipeGroup.Components[0].Component);
                endPipes = pipesAndStructures.IndexOf(pipeGroup.Components[pipeGroup.Components.Count - 1].Component);
            }
            if (strGroup.Components.Count > 0)
            {
                beginStr = pipesAndStructures.IndexOf(strGroup.Components[0].Component);
                endStr = pipesAndStructures.IndexOf(strGroup.Components[strGroup.Components.Count - 1].Component);
            }
            // Handling node drop values.
            if (pipeGroup.Components.Count > 0)
                pipeGroup.Components[pipeGroup.Components.Count - 1].NodeDrop.Value = 0.0;
            // Walks backwards from just before the first known pipe and inserts each pipe at the
            // front, which keeps the collection's order. Example: for the collection
            // [P1,S1,P2,S2,P3] and the list [P2], beginPipes and endPipes are both 2. This loop
            // inserts P1 at index 0 and the next loop appends P3, giving [P1,P2,P3].
            for (int i = beginPipes - 1; i >= 0; i--)
            {
                if (pipesAndStructures[i] is Pipe)
                    pipeGroup.Components.Insert(0, CreateComponent(pipesAndStructures[i], pipeGroup));
            }
            // Appends every pipe after the last known one, in collection order, so downstream
            // additions land at the end of the list.
            for (int i = endPipes + 1; i < pipesAndStructures.Count; i++)
            {
                if (pipesAndStructures[i] is Pipe)
                    pipeGroup.Components.Add(CreateComponent(pipesAndStructures[i], pipeGroup));
            }
            // Applies the same front and back merge to structures, using the structure indices and
            // skipping pipes.
            for (int i = beginStr - 1; i >= 0; i--)
            {
                if (pipesAndStructures[i] is Structure)
                    strGroup.Components.Insert(0, CreateComponent(pipesAndStructures[i], strGroup));
            }
            for (int i = endStr + 1; i < pipesAndStructures.Count; i++)
            {
                if (pipesAndStructures[i] is Structure)
                    strGroup.Components.Add(CreateComponent(pipesAndStructures[i], strGroup));
            }
            UpdateNodeDrops(pipeGroup);
        }

        /// <summary>A component of the group that reports its changes to it, as the loaded ones do.</summary>
        private ComponentViewModel CreateComponent(DBObject part, ComponentGroupViewModel group)
        {
            ComponentViewModel component = ComponentViewModel.Create(part, _model, group);
            component.PropertyChanged += group.NotifyComponentPropertyChanged;
            return component;
        }

        private static void UpdateNodeDrops(ComponentGroupViewModel pipeGroup)
        {
            // Recomputes node drops over the whole merged pipe list. Each pipe's drop is its own
            // end invert minus the next pipe's start invert, and the last pipe has no drop.
            // Example: an end invert of 98.50 and a next start invert of 98.20 give a drop of
            // 0.30.
            for (int i = 0; i < pipeGroup.Components.Count; i++)
            {
                if (i == pipeGroup.Components.Count - 1)
                    pipeGroup.Components[i].NodeDrop.Value = null;
                else
                    pipeGroup.Components[i].NodeDrop.Value = pipeGroup.Components[i].EndInvert.Value - pipeGroup.Components[i + 1].StartInvert.Value;
            }
        }

        public bool CanRemoveObjects()
        {
            return SelectedComponentGroup != null && SelectedComponentGroup.Type == ComponentType.Pipe &&
                SelectedComponentGroup.Components.Count >= 1;
        }
        /// <summary>
        /// Removes the marked pipes from the selected list, but refuses if the remaining pipes
        /// would not form a chain. It then drops every structure that no remaining pipe touches.
        /// All removals are applied to both the visible lists and SelectedGroup.AllComponents.
        /// </summary>
        public void RemoveObjects()
        {
            //Sort pipes to be removed from those that are not. The non-deleted pipe list is used to determine if the pipes are all connected.
            var removed = new List<ComponentViewModel>();
            var notRemoved = new List<ComponentViewModel>();
            var bConnected = true;
            // Splits the entries by their IsSelected flag and keeps list order, so neighbours in
            // notRemoved are compared as neighbours in the chain below.
            foreach (var comp in SelectedComponentGroup.Components)
            {
                if (!comp.IsSelected)
                    notRemoved.Add(comp);
                else
                    removed.Add(comp);
            }
            // Two neighbouring remaining pipes count as joined when any of their start or end
            // structure ids match. Example: with pipes A, B and C and only B marked, notRemoved is
            // [A,C], and if A and C share no structure the removal is refused. The check runs only
            // when the list held more than one pipe.
            if (SelectedComponentGroup.Components.Count > 1)
            {
                for (int i = 0; i < notRemoved.Count; i++)
                {
                    var comp1 = notRemoved[i];
                    var p1 = comp1.Component as Pipe;
                    if (i > 0)
                    {
                        var comp = notRemoved[i - 1];
                        var p = comp.Component as Pipe;
                        // If the previous entry is not a pipe, this continue also skips the
                        // forward check for the current pipe.
                        if (p == null)
                            continue;
                        if (p1.StartStructureId != p.StartStructureId && p1.StartStructureId != p.EndStructureId &&
                            p1.EndStructureId != p.StartStructureId && p1.EndStructureId != p.EndStructureId)
                        {
                            bConnected = false;
                            break;
                        }
                    }
                    if (i < notRemoved.Count - 1)
                    {
                        var comp = notRemoved[i + 1];
                        var p = comp.Component as Pipe;
                        if (p == null)
                            continue;
                        if (p1.StartStructureId != p.StartStructureId && p1.StartStructureId != p.EndStructureId &&
                            p1.EndStructureId != p.StartStructureId && p1.EndStructureId != p.EndStructureId)
                        {
                            bConnected = false;
                            break;
                        }
                    }
                }
                //Stop in error if there is a pipe that is not connected to another pipe.
                if (!bConnected)
                {
                    // Nothing has been removed yet at this point, so refusing leaves the list and
                    // AllComponents unchanged.
                    OnMessageBoxDisplayRequest(new MessageBoxDisplayEventArgs
                    {
                        Error = Error.PipesRemainingNotConnected,
                        Parameters = null
                    });
                    return;
                }
            }
            //Structures to be removed are those not connected to any pipe in the notRemoved pipe list.
            var removedStructures = new List<ComponentViewModel>();
            // A structure is kept only if its id is the start or end structure of some remaining
            // pipe. When every pipe is marked, notRemoved is empty and every structure in the list
            // is marked for removal.
            var strGroup = SelectedGroup.Items[1] as ComponentGroupViewModel;
            foreach (var x in strGroup.Components)
            {
                var stid = (x.Component as Structure).Id;
                var timeTodelete = true;
                foreach (var comp in notRemoved)
                {
                    var p = comp.Component as Pipe;
                    if (stid == p.StartStructureId || stid == p.EndStructureId)
                    {
                        timeTodelete = false;
                        break;
                    }
                }
                if (timeTodelete && !removedStructures.Contains(x))
                {
                    removedStructures.Add(x);
                }
            }
            // Removals happen only after both lists are built, so none of the loops above iterates
            // a collection that is being changed.
            foreach (var comp in removed)
            {
                SelectedComponentGroup.Components.Remove(comp);
                SelectedGroup.AllComponents.Remove(comp.Component);
            }
            foreach (var comp in removedStructures)
            {
                (SelectedGroup.Items[1] as ComponentGroupViewModel).Components.Remove(comp);
                SelectedGroup.AllComponents.Remove(comp.Component);
            }
            // Node drops of the remaining pipes are recomputed as in AddObjects.
            UpdateNodeDrops(SelectedComponentGroup);
        }
        /// <summary>
        /// Model.CreateNewGroup returns the new group name, and an empty result means no group was
        /// created. A tree node is added only for a non-empty name. When the selected node is not a
        /// network, the name stays empty and the method returns.
        /// </summary>
        public void CreateNewGroup()
        {
            //Create a new group in selected network.
            var newGroupName = "";
            if (SelectedItem is NetworkViewModel)
            {
                newGroupName = _model.CreateNewGroup(((NetworkViewModel)_selectedItem).Network);
            }
            //Return if a new group could not be created.
            if (newGroupName == "") return;
            //Returns new group to TreeView.     
            SelectedItem.Items.Add(new GroupViewModel(_model, this, ((NetworkViewModel)SelectedItem).Network , newGroupName) { NetworkVm = ((NetworkViewModel)SelectedItem) });
        }
        /// <summary>
        /// Deletes the group through Model first, then finds its network node by network name and
        /// removes the group node from it. Both selections are cleared afterwards, which disables
        /// the commands that need a group.
        /// </summary>
        public void RemoveGroup()
        {
            if (SelectedGroup == null) return;
            _model.RemoveGroup(SelectedGroup.Network,SelectedGroup.Name);
            //Remove from TreeView
            foreach (var tree in Items)
            {
                if (tree.Network.Name == SelectedGroup.Network.Name)
                {
                    if(tree.Items.Contains(SelectedGroup))
                    {
                        tree.Items.Remove(SelectedGroup);
                        break;
                    }
                }
            }
            SelectedGroup = null;
            SelectedComponentGroup = null;
        }
        /// <summary>
        /// Checks the sibling groups in the same network for name clashes, then stores
        /// AllComponents under the new name, pushes part edits to the drawing, and records the name
        /// as saved.
        /// </summary>
        public void SaveGroup()
        {
            foreach (GroupViewModel x in SelectedGroup.NetworkVm.Items)
            {
                if (x == SelectedGroup)
                {
                    continue;
                }
                // A sibling already shows this name in the tree.
                if (x.Name == SelectedGroup.Name)
                {
                    OnMessageBoxDisplayRequest(new MessageBoxDisplayEventArgs
                    {
                        Error = Error.GroupNameAlreadyExists,
                        Parameters = null
                    });
                    return;
                }
                // A sibling's last saved name equals this group's new name. This happens, for
                // example, when group A was renamed in the tree but not yet saved and B is now
                // being saved as A. The sibling's current name is passed so the message can name
                // it.
                if (x.LastSavedName == SelectedGroup.Name)
                {
                    OnMessageBoxDisplayRequest(new MessageBoxDisplayEventArgs
                    {
                        Error = Error.GroupNameAlreadySaved,
                        Parameters = new string[] { x.Name }
                    });
                    return;
                }
            }
            // LastSavedName is passed as the old name before it is overwritten below, so the
            // stored group can be found and renamed. Swapping these steps would pass the new name
            // as both names.
            _model.SaveGroup(SelectedGroup.Network, SelectedGroup.LastSavedName, SelectedGroup.Name, SelectedGroup.AllComponents);
            // Saving also sends any pending property edits of the group's parts to the drawing and
            // resets their baseline values.
            UpdateDrawing();
            SelectedGroup.LastSavedName = SelectedGroup.Name;
            SelectedGroup.SaveNeeded = false;
        }
        public bool CanSaveGroup()
        {
            return (SelectedGroup != null);
        }
        public bool CanUpdateDrawing()
        {
            return (SelectedGroup != null);
        }
        /// <summary>
        /// Replaces the first palette in the shared palette set with a new view, model and view
        /// model, so the whole tree is reread from the drawing and this instance is no longer
        /// shown. Nothing happens when the palette set is absent or empty.
        /// </summary>
        public void UpdateTable()
        {
            // Updating the PalletteSet's table.
            Commands._paletteSets.TryGetValue("Pipe Data Editor", out PaletteSet ps);
            if ((ps != null) && (ps.Count > 0))
            {
                ps.Remove(0);

                Model model = new Model();
                MainViewModel vm = new MainViewModel(model);
                View v = new View(vm);

                ElementHost wpfHost = new ElementHost();
                wpfHost.AutoSize = true;
                wpfHost.Dock = DockStyle.Fill;
                wpfHost.Child = v;

                ps.Add("Group Manager", wpfHost);
            }
        }
        /// <summary>
        /// Builds one PropertyUpdateRequestInfo for each edited property of every changed part and
        /// sends them to Model.UpdateProperties in a single call. It then accepts the new values as
        /// the baseline.
        /// </summary>
        public void UpdateDrawing()
        {
            try
            {
                var pipeGroup = SelectedGroup.Items[0] as ComponentGroupViewModel;
                var strGroup = SelectedGroup.Items[1] as ComponentGroupViewModel;
                var propInfos = new List<PropertyUpdateRequestInfo>();
                //First update pipe components
                foreach (var viewModel in pipeGroup.Components)
                {
                    //Skipping unchanged components saves time.
                    if (!viewModel.SaveNeeded)
                        continue;

                    if (viewModel.Name.Modified)
                        propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Name, viewModel.Name.Value));
                    if (viewModel.Description.Modified)
                        propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Description, viewModel.Description.Value));
                    if (viewModel.Surface.Modified)
                        propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Surface, viewModel.Surface.Value));
                    if (viewModel.Alignment.Modified)
                        propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Alignment, viewModel.Alignment.Value));
                    if (viewModel.Style.Modified)
                        propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Style, viewModel.Style.Value));
                    if (viewModel.Component is Pipe)
                    {
                        var pipe = viewModel.Component as Pipe;
                        // For a pipe flowing end to start, the edited end invert is applied to the
                        // geometric start point and the start invert to the end point, with X and
                        // Y kept. Z is the invert plus half the inner diameter; for example, an
                        // invert of 100.00 with an inner diameter of 0.60 gives Z 100.30.
                        if (pipe.FlowDirection == FlowDirectionType.EndToStart)
                        {
                            if (viewModel.EndInvert.Modified)
                                propInfos.Add(new PropertyUpdateRequestInfo(pipe, PartProperty.StartPoint, new Point3d(pipe.StartPoint.X, pipe.StartPoint.Y, viewModel.EndInvert.Value + 0.5 * pipe.InnerDiameterOrWidth)));
                            if (viewModel.StartInvert.Modified)
                                propInfos.Add(new PropertyUpdateRequestInfo(pipe, PartProperty.EndPoint, new Point3d(pipe.EndPoint.X, pipe.EndPoint.Y, viewModel.StartInvert.Value + 0.5 * pipe.InnerDiameterOrWidth)));
                        }
                        else
                        {
                            if (viewModel.StartInvert.Modified)
                                propInfos.Add(new PropertyUpdateRequestInfo(pipe, PartProperty.StartPoint, new Point3d(pipe.StartPoint.X, pipe.StartPoint.Y, viewModel.StartInvert.Value + 0.5 * pipe.InnerDiameterOrWidth)));
                            if (viewModel.EndInvert.Modified)
                                propInfos.Add(new PropertyUpdateRequestInfo(pipe, PartProperty.EndPoint, new Point3d(pipe.EndPoint.X, pipe.EndPoint.Y, viewModel.EndInvert.Value + 0.5 * pipe.InnerDiameterOrWidth)));
                        }
                        // The size change is queued after the point changes, in the same batch.
                        if (viewModel.Size.Modified)
                            propInfos.Add(new PropertyUpdateRequestInfo(pipe, PartProperty.Size, viewModel.Size.Value));


                    }
                }
                //update structure
                foreach (var viewModel in strGroup.Components)
                {
                    //Skipping unchanged components saves time.
                    if (!viewModel.SaveNeeded)
                        continue;
                    if (viewModel.Name.Modified)
                        propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Name, viewModel.Name.Value));
                    if (viewModel.Description.Modified)
                        propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Description, viewModel.Description.Value));
                    if (viewModel.Surface.Modified)
                        propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Surface, viewModel.Surface.Value));
                    if (viewModel.Alignment.Modified)
                        propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Alignment, viewModel.Alignment.Value));
                    if (viewModel.Style.Modified)
                        propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Style, viewModel.Style.Value));
                    if (viewModel.Component is Structure)
                    {
                        if (viewModel.Rim.Modified)
                            propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Rim, viewModel.Rim.Value));
                        if (viewModel.SumpDepth.Modified)
                            propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.SumpDepth, viewModel.SumpDepth.Value));
                        // Depth is sent only for structures whose PartType is Circular; Rim and
                        // SumpDepth are sent for every structure.
                        if (((Structure)viewModel.Component).PartType == PartType.Circular)
                        {
                            if (viewModel.Depth.Modified)
                                propInfos.Add(new PropertyUpdateRequestInfo(viewModel.Component, PartProperty.Depth, viewModel.Depth.Value));
                        }
                    }
                }
                // Every change goes to Model in one batch. The baseline reset and the command
                // cancel run only if no exception occurs, because any failure jumps to the catch,
                // which shows one generic message.
                _model.UpdateProperties(propInfos.ToArray());
                UpdateComponentOldValues();
                // Sends two Escape characters to the active document's command line, cancelling
                // any command in progress.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("\x1B\x1B",true,false,false);
            }
            catch { System.Windows.Forms.MessageBox.Show("Error while updating the profile views."); }
            }
        /// <summary>
        /// Makes the current values of every part the new baseline. Pipes are passed empty strings,
        /// and structures get the surface and alignment of the last pipe in the list, which are
        /// empty if there are no pipes. It finishes by resizing structures through
        /// UpdateComponentsUI.
        /// </summary>
        public void UpdateComponentOldValues()
        {
            //Store current surface and profile values.
            var pipeGroup = SelectedGroup.Items[0] as ComponentGroupViewModel;
            var strGroup = SelectedGroup.Items[1] as ComponentGroupViewModel;
            var backupName = "";
            var backupProfile = "";
            //update pipe components
            foreach (var viewModel in pipeGroup.Components)
            {
                viewModel.UpdateComponentOldValues("", "");
                backupName = viewModel.Surface.Value;
                backupProfile = viewModel.Alignment.Value;
            }
            //update structure components
            foreach (var viewModel in strGroup.Components)
            {
                viewModel.UpdateComponentOldValues(backupName, backupProfile);
            }
            UpdateComponentsUI();
        }
        /// <summary>
        /// Resizes the structures of every network found by Common.Functions, not only those of the
        /// selected group.
        /// </summary>
        public void UpdateComponentsUI()
        {
            // Resize the structures of every network.
            var documentManager = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            var mdiActiveDocument = documentManager.MdiActiveDocument;
            var database = mdiActiveDocument.Database;
            var networkList = Common.Functions.GetNetworkList();
            foreach (var network in networkList)
            {
                var structureList = Common.Functions.GetStructureList(network);
                var pipeList = Common.Functions.GetPipeList(network);
                Common.Functions.ResizeAllStr(structureList);
            }
        }

        /// <summary>
        /// Returns true as soon as the first component is enumerated, so the result means that the
        /// selected list is non-empty.
        /// </summary>
        public bool CanDrawParts()
        {
            if (SelectedComponentGroup != null)
            {
                foreach(var c in SelectedComponentGroup.Components)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Draws every part of the group that owns the selected list, both pipes and structures,
        /// not only the selected list. Entries whose Component is null are skipped.
        /// </summary>
        public void DrawParts()
        {
            var comps = new DBObjectCollection();
            //Collect all components of the group and draw them on the profile views.
            foreach (ComponentGroupViewModel c in SelectedComponentGroup.Group.Items)
            {
                foreach (var comp in c.Components)
                {
                    if (comp.Component != null)
                        comps.Add(comp.Component);
                }
            }
            _model.DrawPartsOnProfileView(comps);
        }
        /// <summary>
        /// Receives PropertyChanged from every tree node, through the subscription made in the
        /// TreeViewModelBase constructor, and reacts only to a node becoming selected. Deselection
        /// is ignored, so the previous selection stays until another node is selected.
        /// </summary>
        public void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "IsSelected":
                    var vm = sender as TreeViewModelBase;
                    if (vm.IsSelected)
                    {
                        _selectedItem = vm;
                        // Selecting a group makes its pipe list the working list.
                        if (vm is GroupViewModel)
                        {
                            SelectedGroup = vm as GroupViewModel;
                            SelectedComponentGroup = vm.Items[0] as ComponentGroupViewModel;
                        }
                        else if (vm is ComponentGroupViewModel)
                        {
                            // Selecting a part list clears IsSelected on every part in both of its
                            // group's lists, so a later RemoveObjects starts with nothing marked.
                            SelectedGroup = (vm as ComponentGroupViewModel).Group;
                            foreach (ComponentGroupViewModel x in SelectedGroup.Items)
                            {
                                foreach (ComponentViewModel y in x.Components)
                                {
                                    y.IsSelected = false;
                                }
                            }

                            SelectedComponentGroup = vm as ComponentGroupViewModel;
                        }
                        else
                        {
                            // Any other node, such as a network, clears both selections, which
                            // disables the commands that need a group.
                            SelectedGroup = null;
                            SelectedComponentGroup = null;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Display MessageBox according to different properties.
        /// </summary>
        /// <param name="e"></param>
        public void OnMessageBoxDisplayRequest(MessageBoxDisplayEventArgs e)
        {
            if (MessageBoxDisplayRequested != null)
            {
                MessageBoxDisplayRequested(this, e);
            }
        }
        /// <summary>
        /// Builds the whole tree from Model: one node per network, one group node per stored group
        /// name, and each stored part placed in the pipe or structure list by its type. Parts of
        /// neither type stay in AllComponents but appear in neither list.
        /// </summary>
        public MainViewModel(Model model)
        {
            IsInitializing = true;
            this._model = model;

            //Create tree view.
            Items = new ObservableCollection<NetworkViewModel>();
            foreach (var x in _model.Networks)
            {
                var ntVm = new NetworkViewModel(_model, this, x);
                foreach (var i in _model.GetGroupNames(x))
                {
                    var gvm = new GroupViewModel(_model, this, x, i) { NetworkVm = ntVm };
                    ntVm.Items.Add(gvm);
                    var pipesAndStructures = _model.GetGroupObjects(x, i);
                    gvm.AllComponents = pipesAndStructures;
                    foreach (var c in pipesAndStructures)
                    {
                        ComponentGroupViewModel targetGroup = null;
                        if (c is Pipe)
                            targetGroup = gvm.Items[0] as ComponentGroupViewModel;
                        else if (c is Structure)
                            targetGroup = gvm.Items[1] as ComponentGroupViewModel;
                        if (targetGroup != null)
                        {
                            var com = ComponentViewModel.Create(c, _model, targetGroup);
                            targetGroup.Components.Add(com);
                            com.PropertyChanged += targetGroup.NotifyComponentPropertyChanged;
                        }
                    }

                    // Node drops follow the same rule as in AddObjects, and the last pipe gets
                    // null.
                    var pipeGroup = gvm.Items[0] as ComponentGroupViewModel;
                    if (pipeGroup == null)
                        return;
                    for (int index = 0; index < pipeGroup.Components.Count; index++)
                    {
                        if (index == pipeGroup.Components.Count - 1)
                        {
                            pipeGroup.Components[index].NodeDrop.Value = null;
                        }
                        else
                        {
                            pipeGroup.Components[index].NodeDrop.Value = pipeGroup.Components[index].EndInvert.Value - pipeGroup.Components[index + 1].StartInvert.Value;
                        }
                    }
                }

                Items.Add(ntVm);
                Items[Items.Count - 1].PropertyChanged += NotifyPropertyChanged;
            }

            //editMode
            EditModes = new String[] { "None", "Downstream", "Upstream" };
            SelectedEditMode = EditMode.None;
            IsInitializing = false;
        }
    }
}
