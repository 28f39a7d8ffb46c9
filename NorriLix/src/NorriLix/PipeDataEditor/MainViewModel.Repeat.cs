/*
 * Drives an editor for pipe-network groups, shown as a tree of network nodes that hold group
 * nodes, each with a pipe list and a structure list. The constructor loads the model's networks,
 * each network's saved group names and each group's parts from the model. Selection then flows
 * back through NotifyPropertyChanged, which each tree node is wired to and which sets
 * SelectedGroup and SelectedComponentGroup. Commands read those two selections to add or remove
 * parts, save or delete a group, push edited values to the drawing in one batch, and draw chosen
 * parts on a profile view. Problems are reported by raising MessageBoxDisplayRequested, not by
 * showing UI here.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using System.ComponentModel.DataAnnotations;
using WinForms = System.Windows.Forms;

namespace NorriLix.PipeDataEditor
{
    public class MainViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// The command fields start null and are created on first read by their properties, so each
        /// command object is built once and then reused.
        /// </summary>
        private RelayCommand _addObjectsCommand;
        private RelayCommand _removeObjectsCommand;
        private RelayCommand _createNewGroupCommand;
        private RelayCommand _saveGroupCommand;
        private RelayCommand _removeGroupCommand;
        private RelayCommand _updateDrawingCommand;
        private RelayCommand _drawPartsCommand;
        private Model _model;
        private ObservableCollection<NetworkViewModel> _items;
        /// <summary>
        /// NotifyPropertyChanged writes this field directly, so a selection made in the tree raises
        /// no SelectedItem change notice.
        /// </summary>
        private TreeViewModelBase _selectedItem;
        private NetworkViewModel _selectedNetwork;
        private GroupViewModel _selectedGroup;
        private ComponentGroupViewModel _selectedComponentGroup;
        private string _name;
        private string[] _editModes;
        private EditMode _selectedEditMode;
        private ObservableCollection<string> _surfaces;
        #endregion Fields

        #region Public Properties

        public RelayCommand AddObjectsCommand
        {
            get
            {
                if (_addObjectsCommand == null)
                {
                    _addObjectsCommand = new RelayCommand(
                        param => AddObjects(),
                        param => CanAddObjects()
                        );
                }
                return _addObjectsCommand;
            }
        }

        public RelayCommand RemoveObjectsCommand
        {
            get
            {
                if (_removeObjectsCommand == null)
                {
                    _removeObjectsCommand = new RelayCommand(
                        param => RemoveObjects(),
                        param => CanRemoveObjects()
                        );
                }
                return _removeObjectsCommand;
            }
        }

        public RelayCommand CreateNewGroupCommand
        {
            get
            {
                if (_createNewGroupCommand == null)
                {
                    // No canExecute predicate is given, so this command is always enabled, as are
                    // RemoveGroup and UpdateDrawing; whether anything happens is decided inside
                    // the method.
                    _createNewGroupCommand = new RelayCommand(
                        param => CreateNewGroup());
                }
                return _createNewGroupCommand;
            }
        }

        public RelayCommand SaveGroupCommand
        {
            get
            {
                if (_saveGroupCommand == null)
                {
                    _saveGroupCommand = new RelayCommand(
                        param => SaveGroup(),
                        param => CanSaveGroup()
                        );
                }
                return _saveGroupCommand;
            }
        }

        public RelayCommand RemoveGroupCommand
        {
            get
            {
                if (_removeGroupCommand == null)
                {
                    _removeGroupCommand = new RelayCommand(
                        param => RemoveGroup()
                        );
                }
                return _removeGroupCommand;
            }
        }

        public RelayCommand UpdateDrawingCommand
        {
            get
            {
                if (_updateDrawingCommand == null)
                {
                    _updateDrawingCommand = new RelayCommand(
                        param => UpdateDrawing());
                }
                return _updateDrawingCommand;
            }
        }

        public RelayCommand DrawPartsCommand
        {
            get
            {
                if (_drawPartsCommand == null)
                {
                    _drawPartsCommand = new RelayCommand(
                        param => DrawParts(),
                        param => CanDrawParts()
                        );
                }
                return _drawPartsCommand;
            }
        }

        /// <summary>
        /// True only while the constructor is loading networks and groups.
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

        #region Selected Item Properties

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
        #endregion Selected Item Properties

        #region Scale

        /// <summary>
        /// The constructor fills this with the EditMode names in the order None, Downstream,
        /// Upstream.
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
        #endregion

        #region Surfaces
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
        #endregion // Surfaces
        #endregion // Public Properties

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised for errors such as disconnected pipes or clashing group names; the subscriber is
        /// responsible for showing the message.
        /// </summary>
        public event EventHandler<MessageBoxDisplayEventArgs> MessageBoxDisplayRequested;

        #endregion // Public Events

        #region Methods

        /// <summary>
        /// Copies the handler to a local first, so an unsubscribe between the null check and the
        /// call cannot leave it null.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Determines if objects can be added.
        /// </summary>
        /// <returns>A boolean representing if the objects can be added</returns>
        private bool CanAddObjects()
        {
            // Any selected group qualifies, even one with no parts yet.
            return SelectedGroup != null;
        }

        /// <summary>
        /// Calls the Model to add objects to the network.
        /// </summary>
        public void AddObjects()
        {
            // SelectObjects receives the current parts and returns the full collection that
            // replaces them. The code below treats that collection as an ordered run that contains
            // the old parts.
            DBObjectCollection dbObjects = _model.SelectObjects(SelectedGroup.Network, SelectedGroup.AllComponents);
            SelectedGroup.AllComponents = dbObjects;

            // -1 marks an empty list. The backward loop then starts at -2 and does nothing, and
            // the forward loop starts at 0 and takes every matching object.
            int pipesBeforeStart = -1;
            int pipesBeforeEnd = -1;
            int structsBeforeStart = -1;
            int structsBeforeEnd = -1;

            ComponentGroupViewModel pipes = SelectedGroup.Items[0] as ComponentGroupViewModel;
            ComponentGroupViewModel structures = SelectedGroup.Items[1] as ComponentGroupViewModel;

            if (pipes == null || structures == null)
            {
                return;
            }

            // Only the first and last existing entries are located. Objects in dbObjects before
            // the first become new leading entries, objects after the last become new trailing
            // ones, and objects between them are not added.
            if (pipes.Components.Count > 0)
            {
                pipesBeforeStart = dbObjects.IndexOf(pipes.Components[0].Component);
                pipesBeforeEnd = dbObjects.IndexOf(pipes.Components[pipes.Components.Count - 1].Component);
            }

            if (structures.Components.Count > 0)
            {
                structsBeforeStart = dbObjects.IndexOf(structures.Components[0].Component);
                structsBeforeEnd = dbObjects.IndexOf(structures.Components[structures.Components.Count - 1].Component);
            }

            if (pipes.Components.Count > 0)
            {
                pipes.Components[pipes.Components.Count - 1].NodeDrop.Value = 0;
            }

            // Walking backward and inserting at 0 keeps the selection order. Example: dbObjects
            // [P3, S1, P1, P2, P4] with pipes [P1, P2] gives start 2 and end 3; this loop adds P3
            // (S1 is not a Pipe), the next appends P4, giving [P3, P1, P2, P4].
            for (int i = pipesBeforeStart - 1; i >= 0; --i)
            {
                if (dbObjects[i] is Pipe)
                {
                    ComponentViewModel pipeModel = ComponentViewModel.Create(dbObjects[i], _model, pipes);
                    // Each new model is hooked to its list's handler, so later edits reach
                    // NotifyComponentPropertyChanged.
                    pipeModel.PropertyChanged += new PropertyChangedEventHandler(pipes.NotifyComponentPropertyChanged);
                    pipes.Components.Insert(0, pipeModel);
                }
            }

            for (int i = pipesBeforeEnd + 1; i < dbObjects.Count; ++i)
            {
                if (dbObjects[i] is Pipe)
                {
                    ComponentViewModel pipeModel = ComponentViewModel.Create(dbObjects[i], _model, pipes);
                    pipeModel.PropertyChanged += new PropertyChangedEventHandler(pipes.NotifyComponentPropertyChanged);
                    pipes.Components.Add(pipeModel);
                }
            }
            // Structures follow the same before-and-after rule, using their own first and last
            // indexes.
            for (int i = structsBeforeStart - 1; i >= 0; --i)
                if (dbObjects[i] is Structure)
                {
                    ComponentViewModel structureModel = ComponentViewModel.Create(dbObjects[i], _model, structures);
                    structureModel.PropertyChanged += new PropertyChangedEventHandler(structures.NotifyComponentPropertyChanged);
                    structures.Components.Insert(0, structureModel);
                }

            for (int i = structsBeforeEnd + 1; i < dbObjects.Count; ++i)
                if (dbObjects[i] is Structure)
                {
                    ComponentViewModel structureModel = ComponentViewModel.Create(dbObjects[i], _model, structures);
                    structureModel.PropertyChanged += new PropertyChangedEventHandler(structures.NotifyComponentPropertyChanged);
                    structures.Components.Add(structureModel);
                }

            // Inserted pipes change their neighbours, so every drop is recalculated; this also
            // replaces the 0 written to the old last pipe above.
            UpdateNodeDrops(pipes);
        }

        /// <summary>
        /// Each pipe's node drop is its end invert minus the next pipe's start invert, in list
        /// order; the last pipe has no successor and gets null. Example: end invert 101.20 and next
        /// start invert 101.05 give 0.15.
        /// </summary>
        private static void UpdateNodeDrops(ComponentGroupViewModel pipes)
        {
            for (int i = 0; i < pipes.Components.Count; i++)
            {
                if (i == pipes.Components.Count - 1)
                    pipes.Components[i].NodeDrop.Value = null;
                else
                    pipes.Components[i].NodeDrop.Value = pipes.Components[i].EndInvert.Value - pipes.Components[i + 1].StartInvert.Value;
            }
        }

        /// <summary>
        /// Determines if objects can be removed.
        /// </summary>
        /// <returns>A boolean representing if the objects can be removed</returns>
        public bool CanRemoveObjects()
        {
            // Enabled only for a selected pipe list with at least one entry; the command stays
            // disabled for structure lists.
            return SelectedComponentGroup != null && SelectedComponentGroup.Type == ComponentType.Pipe && !(SelectedComponentGroup.Components.Count < 1);
        }

        /// <summary>
        /// Removes pipes from the the group.<para/>
        /// Removing structures from a group is not permitted (as of yet).
        /// </summary>
        public void RemoveObjects()
        {
            // Splits the selected list by each entry's IsSelected flag. Nothing changes until the
            // connectivity check below passes, so a rejected removal leaves the group as it was.
            var pipesToRemain = new List<ComponentViewModel>();
            var pipesToBeRemoved = new List<ComponentViewModel>();
            bool pipesRemainingConnected = true;

            foreach (var pipe in SelectedComponentGroup.Components)
            {
                if (!pipe.IsSelected) pipesToRemain.Add(pipe);
                else pipesToBeRemoved.Add(pipe);
            }

            // With a single pipe there are no neighbours to compare, so the check is skipped and
            // the list may be emptied.
            if (SelectedComponentGroup.Components.Count > 1)
            {
                // Each remaining pipe must share at least one structure id, at either end, with
                // the pipes before and after it in list order. Example: keeping A (S1 to S2) and C
                // (S3 to S4) after removing B (S2 to S3) fails, because A and C share no
                // structure.
                for (int i = 0; i < pipesToRemain.Count; ++i)
                {
                    var pipeModel = pipesToRemain[i];

                    Pipe pi = pipeModel.Component as Pipe;

                    if (i > 0)
                    {
                        var lastPipeModel = pipesToRemain[i - 1];
                        Pipe pl = lastPipeModel.Component as Pipe;

                        if (pl == null) continue;

                        if (pi.StartStructureId != pl.StartStructureId &&
                            pi.StartStructureId != pl.EndStructureId &&
                            pi.EndStructureId != pl.StartStructureId &&
                            pi.EndStructureId != pl.EndStructureId)
                        {
                            pipesRemainingConnected = false;
                            break;
                        }
                    }

                    if (i < pipesToRemain.Count - 1)
                    {
                        var nextPipeModel = pipesToRemain[i + 1];
                        Pipe pn = nextPipeModel.Component as Pipe;
                        if (pn == null) continue;

                        if (pi.StartStructureId != pn.StartStructureId &&
                            pi.StartStructureId != pn.EndStructureId &&
                            pi.EndStructureId != pn.StartStructureId &&
                            pi.EndStructureId != pn.EndStructureId)
                        {
                            pipesRemainingConnected = false;
                            break;
                        }
                    }
                }

                if (!pipesRemainingConnected)
                {
                    // The removal is abandoned and the error is shown; the entries' IsSelected
                    // flags are left as they were.
                    OnMessageBoxDisplayRequest(new MessageBoxDisplayEventArgs { Error = Error.PipesRemainingNotConnected, Parameters = null });
                    return;
                }
            }

            // A structure is removed when no remaining pipe starts or ends at it; if every pipe is
            // being removed, every structure goes as well.
            var structsToBeRemoved = new List<ComponentViewModel>();
            ComponentGroupViewModel structureList = SelectedGroup.Items[1] as ComponentGroupViewModel;
            foreach (var structure in structureList.Components)
            {
                ObjectId structureId = (structure.Component as Structure).Id;
                bool structureShouldBeDeleted = true;

                foreach (var pipeModel in pipesToRemain)
                {
                    Pipe pi = pipeModel.Component as Pipe;
                    if (structureId == pi.StartStructureId ||
                        structureId == pi.EndStructureId)
                    {
                        structureShouldBeDeleted = false;
                        break;
                    }
                }

                if (structureShouldBeDeleted && !structsToBeRemoved.Contains(structure))
                {
                    structsToBeRemoved.Add(structure);
                }
            }

            // Parts leave both the visible list and AllComponents, and AllComponents is what
            // SaveGroup passes to the model.
            foreach (var p in pipesToBeRemoved)
            {
                SelectedComponentGroup.Components.Remove(p);
                SelectedGroup.AllComponents.Remove(p.Component);
            }

            foreach (var s in structsToBeRemoved)
            {
                (SelectedGroup.Items[1] as ComponentGroupViewModel).Components.Remove(s);
                SelectedGroup.AllComponents.Remove(s.Component);
            }

            // Node drops of the remaining pipes are recomputed as in AddObjects.
            UpdateNodeDrops(SelectedComponentGroup);
        }

        /// <summary>
        /// Acts only when a network node is selected. The model supplies the group name, and an
        /// empty result, which is also what any other selection produces, leaves the tree
        /// unchanged.
        /// </summary>
        public void CreateNewGroup()
        {
            string groupName = "";

            if (SelectedItem is NetworkViewModel)
            {
                groupName = _model.CreateNewGroup(((NetworkViewModel)_selectedItem).Network);
            }

            if (groupName == "")
                return;

            // NetworkVm links the new group to its network node; SaveGroup uses that link to find
            // sibling groups.
            SelectedItem.Items.Add(new GroupViewModel(_model, this, ((NetworkViewModel)SelectedItem).Network, groupName) { NetworkVm = ((NetworkViewModel)SelectedItem) });
        }

        /// <summary>
        /// Method for RemoveGroupCommand
        /// </summary>
        public void RemoveGroup()
        {
            // Deletes the group from the model by network and current name. It then drops the node
            // from the network whose name matches and which holds it, and clears both selections.
            if (SelectedGroup == null) return;
            _model.RemoveGroup(SelectedGroup.Network, SelectedGroup.Name);

            foreach (var net in Items)
            {
                if (net.Network.Name == SelectedGroup.Network.Name && net.Items.Contains(SelectedGroup))
                {
                    net.Items.Remove(SelectedGroup);
                    break;
                }
            }

            SelectedGroup = null;
            SelectedComponentGroup = null;
        }

        public void SaveGroup()
        {
            // Checks siblings under the same network before writing. A sibling already using this
            // name blocks the save, and so does a sibling whose last saved name equals this name,
            // which is reported with that sibling's current name.
            foreach (GroupViewModel g in SelectedGroup.NetworkVm.Items)
            {
                if (g == SelectedGroup)
                    continue;
                if (g.Name == SelectedGroup.Name)
                {
                    OnMessageBoxDisplayRequest(new MessageBoxDisplayEventArgs { Error = Error.GroupNameAlreadyExists, Parameters = null });
                    return;
                }
                if (g.LastSavedName == SelectedGroup.Name)
                {
                    var args = new MessageBoxDisplayEventArgs { Error = Error.GroupNameAlreadySaved, Parameters = new string[] { g.Name } }; OnMessageBoxDisplayRequest(args);
                    return;
                }
            }

            // The model receives both the old and the new name, so LastSavedName may only be
            // updated after this call; UpdateDrawing then pushes the edited part values.
            _model.SaveGroup(SelectedGroup.Network, SelectedGroup.LastSavedName, SelectedGroup.Name, SelectedGroup.AllComponents);
            UpdateDrawing();

            // Recording the new name makes Name and LastSavedName equal. SaveNeeded is cleared
            // directly, because a LastSavedName change does not trigger the group's recheck.
            SelectedGroup.LastSavedName = SelectedGroup.Name;
            SelectedGroup.SaveNeeded = false;
        }

        /// <summary>
        /// Any selected group may be saved, whether or not it has changes.
        /// </summary>
        public bool CanSaveGroup()
        {
            return SelectedGroup != null;
        }

        /// <summary>
        /// Builds one list of requests from parts flagged SaveNeeded, adding only fields whose
        /// Modified flag is set, and hands the whole batch to the model in one call. With no group
        /// selected it returns at once.
        /// </summary>
        public void UpdateDrawing()
        {
            if (SelectedGroup == null) return;
            ComponentGroupViewModel pipeModels = SelectedGroup.Items[0] as ComponentGroupViewModel;
            ComponentGroupViewModel structureModels = SelectedGroup.Items[1] as ComponentGroupViewModel;
            List<PropertyUpdateRequestInfo> propertyUpdateRequests = new List<PropertyUpdateRequestInfo>();

            foreach (ComponentViewModel pipeModel in pipeModels.Components)
            {
                if (pipeModel.SaveNeeded == false)
                    continue;

                if (pipeModel.Name.Modified)
                    propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(pipeModel.Component, PartProperty.Name, pipeModel.Name.Value));
                if (pipeModel.Description.Modified)
                    propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(pipeModel.Component, PartProperty.Description, pipeModel.Description.Value));
                if (pipeModel.Surface.Modified)
                    propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(pipeModel.Component, PartProperty.Surface, pipeModel.Surface.Value));
                if (pipeModel.Alignment.Modified)
                    propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(pipeModel.Component, PartProperty.Alignment, pipeModel.Alignment.Value));
                if (pipeModel.Style.Modified)
                    propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(pipeModel.Component, PartProperty.Style, pipeModel.Style.Value));

                // Inverts are written as pipe end points whose Z is the invert plus half the inner
                // diameter, with X and Y kept from the pipe. Example: invert 100.00 and inner
                // diameter 0.60 give Z 100.30.
                if (pipeModel.Component is Pipe)
                {
                    Pipe pipe = pipeModel.Component as Pipe;

                    // For pipes flowing end to start, the model's start invert goes to the pipe's
                    // EndPoint and its end invert to StartPoint, so start and end follow the flow
                    // rather than the drawing direction.
                    if (pipe.FlowDirection == FlowDirectionType.EndToStart)
                    {
                        if (pipeModel.EndInvert.Modified)
                            propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(pipe, PartProperty.StartPoint, new Autodesk.AutoCAD.Geometry.Point3d(pipe.StartPoint.X, pipe.StartPoint.Y, pipeModel.EndInvert.Value + 0.5 * pipe.InnerDiameterOrWidth)));
                        if (pipeModel.StartInvert.Modified)
                            propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(pipe, PartProperty.EndPoint, new Autodesk.AutoCAD.Geometry.Point3d(pipe.EndPoint.X, pipe.EndPoint.Y, pipeModel.StartInvert.Value + 0.5 * pipe.InnerDiameterOrWidth)));
                    }
                    else
                    {
                        if (pipeModel.StartInvert.Modified)
                            propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(pipe, PartProperty.StartPoint, new Autodesk.AutoCAD.Geometry.Point3d(pipe.StartPoint.X, pipe.StartPoint.Y, pipeModel.StartInvert.Value + 0.5 * pipe.InnerDiameterOrWidth)));
                        if (pipeModel.EndInvert.Modified)
                            propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(pipe, PartProperty.EndPoint, new Autodesk.AutoCAD.Geometry.Point3d(pipe.EndPoint.X, pipe.EndPoint.Y, pipeModel.EndInvert.Value + 0.5 * pipe.InnerDiameterOrWidth)));
                    }
                    if (pipeModel.Size.Modified)
                        propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(pipe, PartProperty.Size, pipeModel.Size.Value));
                }
            }

            foreach (ComponentViewModel structureModel in structureModels.Components)
            {
                if (structureModel.SaveNeeded == false)
                    continue;

                if (structureModel.Name.Modified)
                    propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(structureModel.Component, PartProperty.Name, structureModel.Name.Value));
                if (structureModel.Description.Modified)
                    propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(structureModel.Component, PartProperty.Description, structureModel.Description.Value));
                if (structureModel.Surface.Modified)
                    propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(structureModel.Component, PartProperty.Surface, structureModel.Surface.Value));
                if (structureModel.Alignment.Modified)
                    propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(structureModel.Component, PartProperty.Alignment, structureModel.Alignment.Value));
                if (structureModel.Style.Modified)
                    propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(structureModel.Component, PartProperty.Style, structureModel.Style.Value));

                if (structureModel.Component is Structure)
                {
                    if (structureModel.Rim.Modified)
                        propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(structureModel.Component, PartProperty.Rim, structureModel.Rim.Value));
                    if (structureModel.SumpDepth.Modified)
                        propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(structureModel.Component, PartProperty.SumpDepth, structureModel.SumpDepth.Value));
                    // Depth is sent only for structures whose part type is StructJunction; other
                    // structures never have Depth written.
                    if (((Structure)(structureModel.Component)).PartType == PartType.StructJunction && structureModel.Depth.Modified)
                        propertyUpdateRequests.Add(new PropertyUpdateRequestInfo(structureModel.Component, PartProperty.Depth, structureModel.Depth.Value));

                }
            }

            // Old values are then refreshed for every pipe and structure, including those that had
            // nothing to send.
            _model.UpdateProperties(propertyUpdateRequests.ToArray());
            UpdateComponentOldValues();
        }

        /// <summary>
        /// Expects SelectedGroup to be set, as it is when UpdateDrawing calls it.
        /// </summary>
        public void UpdateComponentOldValues()
        {
            ComponentGroupViewModel pipeModels = SelectedGroup.Items[0] as ComponentGroupViewModel;
            ComponentGroupViewModel structureModels = SelectedGroup.Items[1] as ComponentGroupViewModel;

            foreach (ComponentViewModel pipeModel in pipeModels.Components)
            {
                pipeModel.UpdateComponentOldValues();
            }

            foreach (ComponentViewModel structureModel in structureModels.Components)
            {
                structureModel.UpdateComponentOldValues();
            }
        }

        /// <summary>
        /// Enabled when the selected list has at least one ticked entry.
        /// </summary>
        public bool CanDrawParts()
        {
            if (SelectedComponentGroup != null)
            {
                foreach (var part in SelectedComponentGroup.Components)
                {
                    if (part.IsSelected == true)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only ticked entries that have an underlying part are sent to the model for drawing on a
        /// profile view.
        /// </summary>
        public void DrawParts()
        {
            DBObjectCollection parts = new DBObjectCollection();
            foreach (var part in SelectedComponentGroup.Components)
            {
                if (part.IsSelected == true && part.Component != null)
                    parts.Add(part.Component);
            }
            _model.DrawPartsOnProfileView(parts);
        }

        /// <summary>
        /// Reacts only to a node becoming selected. Deselection is ignored, so the selections keep
        /// their last values until another node is chosen.
        /// </summary>
        public void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string eventName = e.PropertyName;

            switch (eventName)
            {
                case "IsSelected":
                    TreeViewModelBase selectedItem = sender as TreeViewModelBase;
                    if (selectedItem.IsSelected == true)
                    {
                        _selectedItem = selectedItem;

                        if (selectedItem is GroupViewModel)
                        {
                            // Choosing a group clears the list selection, which disables the
                            // list-based commands.
                            SelectedGroup = selectedItem as GroupViewModel;
                            SelectedComponentGroup = null;
                        }
                        else if (selectedItem is ComponentGroupViewModel)
                        {
                            // Selecting a pipe or structure list also selects its parent group. It
                            // unticks every part in both of that group's lists, so DrawParts and
                            // RemoveObjects start from an empty choice.
                            SelectedGroup = (selectedItem as ComponentGroupViewModel).Group;
                            foreach (ComponentGroupViewModel componentGroup in SelectedGroup.Items)
                            {
                                foreach (ComponentViewModel component in componentGroup.Components)
                                {
                                    component.IsSelected = false;
                                }
                            }
                            SelectedComponentGroup = selectedItem as ComponentGroupViewModel;
                        }
                        else
                        {
                            // Any other node, such as a network, clears both selections.
                            SelectedGroup = null;
                            SelectedComponentGroup = null;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The message is dropped when there is no subscriber. RemoveObjects and SaveGroup return
        /// right after raising it, whatever the handler puts in Cancel.
        /// </summary>
        public void OnMessageBoxDisplayRequest(MessageBoxDisplayEventArgs e)
        {
            if (MessageBoxDisplayRequested != null)
            {
                MessageBoxDisplayRequested(this, e);
            }
        }
        #endregion Methods

        #region Constructors

        public MainViewModel(Model model)
        {
            IsInitializing = true;

            _model = model;
            Items = new ObservableCollection<NetworkViewModel>();

            foreach (var network in _model.Networks)
            {
                NetworkViewModel networkViewModel = new NetworkViewModel(_model, this, network);

                // Each saved group name becomes a group node, filled with the parts the model
                // returns for that name.
                foreach (var groupName in _model.GetGroupNames(network))
                {
                    GroupViewModel group = new GroupViewModel(_model, this, network, groupName) { NetworkVm = networkViewModel };
                    networkViewModel.Items.Add(group);

                    DBObjectCollection groupComponents = _model.GetGroupObjects(network, groupName);
                    group.AllComponents = groupComponents;

                    // Pipes go to Items[0] and structures to Items[1]; any other object stays only
                    // in AllComponents.
                    foreach (DBObject obj in groupComponents)
                    {
                        ComponentGroupViewModel componentGroup = null;
                        if (obj is Pipe)
                            componentGroup = group.Items[0] as ComponentGroupViewModel;
                        else if (obj is Structure)
                            componentGroup = group.Items[1] as ComponentGroupViewModel;

                        if (componentGroup != null)
                        {
                            ComponentViewModel component = ComponentViewModel.Create(obj, _model, componentGroup);
                            componentGroup.Components.Add(component);
                            component.PropertyChanged += new PropertyChangedEventHandler(componentGroup.NotifyComponentPropertyChanged);
                        }
                    }

                    // Node drops are computed the same way as in UpdateNodeDrops.
                    ComponentGroupViewModel test = group.Items[0] as ComponentGroupViewModel;
                    if (test == null)
                        return;
                    for (int i = 0; i < test.Components.Count; i++)
                    {
                        if (i == test.Components.Count - 1)
                        {
                            test.Components[i].NodeDrop.Value = null;
                        }
                        else
                        {
                            test.Components[i].NodeDrop.Value = test.Components[i].EndInvert.Value - test.Components[i + 1].StartInvert.Value;
                        }
                    }
                }

                _items.Add(networkViewModel);
                // Routes selection of this network node to NotifyPropertyChanged.
                _items[_items.Count - 1].PropertyChanged += new PropertyChangedEventHandler(this.NotifyPropertyChanged);
            }
            
            EditModes = new string[] { EditMode.None.ToString(), EditMode.Downstream.ToString(), EditMode.Upstream.ToString() };
            SelectedEditMode = EditMode.None;

            IsInitializing = false;
        }
        #endregion Constructors

    }
}
