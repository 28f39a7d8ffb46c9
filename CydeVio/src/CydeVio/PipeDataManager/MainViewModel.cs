/*
 * Keeps the tree of pipe networks, named groups and their pipe and structure lists behind a WPF
 * view, and turns its commands into calls on the shared Model and on the active AutoCAD drawing.
 * The constructor reads each network's groups from the model, puts their pipes into the list at
 * Items[0] and their structures into the list at Items[1] of every group, and computes the node
 * drop between consecutive pipes. Tree selection events reach NotifyPropertyChanged, which sets
 * SelectedGroup and SelectedComponentGroup; the add, remove, save, draw and update commands then
 * act on those two. Saving writes the group to the model, pushes modified part properties to the
 * drawing and lets each component update its old values, while the Excel export reads every group
 * directly from the drawing.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Common;
using CydeVio.Model;
using CydeVio.Model.DTO;
using CydeVio.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.Civil.DatabaseServices.Entity;


namespace CydeVio.PipeDataManager
{
    /// <summary>
    /// Every GroupViewModel built here holds its pipe ComponentGroupViewModel at Items[0] and its
    /// structure one at Items[1]; AddObjects, RemoveObjects, UpdateDrawing and
    /// UpdateComponentOldValues index them that way.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged, IMainViewModel
    {
        /// <summary>
        /// Raised with an Error code and optional parameters so a subscriber can show the message;
        /// with no subscriber the request is dropped, and several methods here call MessageBox
        /// directly instead.
        /// </summary>
        public event EventHandler<MessageBoxDisplayEventArgs> MessageBoxDisplayRequested;
        /// <summary>
        /// Each command is created on the first read of its property and then reused; the second
        /// delegate is the CanExecute test, so adding stays disabled until a group is selected.
        /// </summary>
        private RelayCommand _addObjectsCommand;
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
        /// <summary>
        /// True only while the constructor builds the tree, and set back to false as its last step.
        /// </summary>
        public bool IsInitializing { get; private set; }
        private RelayCommand _removeObjectsCommand;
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
        private RelayCommand _createNewGroupCommand;
        /// <summary>
        /// The command parameter is expected to be the target NetworkViewModel; any other parameter
        /// arrives as null and the overload shows a prompt instead of creating a group.
        /// </summary>
        public RelayCommand CreateNewGroupCommand
        {
            get
            {
                if (_createNewGroupCommand == null)
                {
                    _createNewGroupCommand = new RelayCommand(
                        param => CreateNewGroup(param as NetworkViewModel)
                        );
                }
                return _createNewGroupCommand;
            }
        }
        private RelayCommand _saveGroupCommand;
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
        private RelayCommand _removeGroupCommand;
        /// <summary>
        /// This command and UpdateDrawingCommand have no CanExecute test, so they stay enabled;
        /// RemoveGroup checks for a selected group itself.
        /// </summary>
        public RelayCommand RemoveGroupCommand
        {
            get
            {
                if (_removeGroupCommand == null)
                {
                    _removeGroupCommand = new RelayCommand(
                        param => RemoveGroup());
                }
                return _removeGroupCommand;
            }
        }
        private RelayCommand _updateDrawingCommand;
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

        private RelayCommand _drawPartsCommand;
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
        /// Model given to the constructor and passed on to every group and component view model
        /// created here; ExportToExcel builds its own Model instead of using this one.
        /// </summary>
        Model _model;
        /// <summary>
        /// One NetworkViewModel per network the model reports, each with its PropertyChanged routed
        /// to NotifyPropertyChanged.
        /// </summary>
        ObservableCollection<NetworkViewModel> _items;
        public ObservableCollection<NetworkViewModel> Items
        {
            get { return _items; }
            set
			{
				_items = value;
				OnPropertyChanged("Items");
			}
        }
		
        private TreeViewModelBase _selectedItem;
        /// <summary>
        /// NotifyPropertyChanged writes the backing field directly, so tree clicks change this
        /// value without raising PropertyChanged for it.
        /// </summary>
        public TreeViewModelBase SelectedItem
        {
            get { return _selectedItem; }
            set
			{
				_selectedItem = value;
				OnPropertyChanged("SelectedItem");
			}
        }

        private NetworkViewModel _selectedNetwork;
        public NetworkViewModel SelectedNetwork
        {
            get => _selectedNetwork;
            set
            {
				_selectedNetwork = value;
				OnPropertyChanged("SelectedNetwork");
            }
        }

        private RelayCommand _exportToExcelCommand;
        public RelayCommand ExportToExcelCommand
        {
            get
            {
                if (_exportToExcelCommand == null)
                {
                    _exportToExcelCommand = new RelayCommand(
                        param => ExportToExcel(),
                        param => CanExportToExcel()
                    );
                }
                return _exportToExcelCommand;
            }
        }


        private GroupViewModel _selectedGroup;
        /// <summary>
        /// Group that the add, save, remove, update and draw commands act on; it is either the
        /// clicked group or the parent group of a clicked pipe or structure list.
        /// </summary>
        public GroupViewModel SelectedGroup
        {
            get { return _selectedGroup; }
            set
			{
				_selectedGroup = value;
				OnPropertyChanged("SelectedGroup");
			}
        }

        private ComponentGroupViewModel _selectedComponentGroup;
        /// <summary>
        /// Pipe or structure list the user clicked; RemoveObjects and DrawParts read the ticked
        /// components from it.
        /// </summary>
        public ComponentGroupViewModel SelectedComponentGroup
        {
            get { return _selectedComponentGroup; }
            set
			{
				_selectedComponentGroup = value;
				OnPropertyChanged("SelectedComponentGroup");
			}
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
			{
				_name = value;
				OnPropertyChanged("Name");
			}
        }

        private string[] _editModes;
        public string[] EditModes
        {
            get { return _editModes; }
            set
			{
				_editModes = value;
				OnPropertyChanged("EditModes");
			}
        }

        private EditMode _selectedEditMode;
        public EditMode SelectedEditMode
        {
            get { return _selectedEditMode; }
            set
            {
                _selectedEditMode = value;
				OnPropertyChanged("SelectedEditMode");
			}
        }

        private ObservableCollection<string> _surfaces;
        public ObservableCollection<string> Surfaces
        {
            get { return _surfaces; }
            set
			{
				_surfaces = value;
				OnPropertyChanged("Surfaces");
			}
        }

        /// <summary>
        /// The handler is copied to a local so that an unsubscribe between the null test and the
        /// call cannot cause a null invoke; the setters here pass their names explicitly instead of
        /// relying on CallerMemberName.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Adding needs a group to receive the picked objects.
        /// </summary>
        private bool CanAddObjects()
        {
            return SelectedGroup != null;
        }
        /// <summary>
        /// Get the selected objects from the drawing and assigned the selected list based on
        /// which objects were selected. Also add the selected objects to the selected group.
        /// </summary>
        public void AddObjects()
        {
            // Selection from Autocad Graphics
            DBObjectCollection selectedObjects = _model.SelectObjects(SelectedGroup.Network, SelectedGroup.AllComponents);
            // The returned collection becomes the group's whole object set; the code below relies
            // on it being ordered along the network with the group's existing parts inside it.
            SelectedGroup.AllComponents = selectedObjects;

            // get pipe array bounds
            int pipeStartIndex = -1;
            // -1 marks an empty list: the backward loop then starts at -2 and adds nothing, and
            // the forward loop starts at 0 and takes every pipe or structure in the selection.
            int pipeEndIndex = -1;
            // get structure array bounds
            int structureStartIndex = -1;
            int structureEndIndex = -1;

            ComponentGroupViewModel pipeGroup = SelectedGroup.Items[0] as ComponentGroupViewModel;
            ComponentGroupViewModel structureGroup = SelectedGroup.Items[1] as ComponentGroupViewModel;
            if (pipeGroup == null || structureGroup == null)
                return;

            // The positions of the current first and last pipe in the new selection split it into
            // the part before and the part after what the group already holds.
            if (pipeGroup.Components.Count > 0)
            {
                pipeStartIndex = selectedObjects.IndexOf(pipeGroup.Components[0].Component);
                pipeEndIndex = selectedObjects.IndexOf(pipeGroup.Components[pipeGroup.Components.Count - 1].Component);
            }
            if (structureGroup.Components.Count > 0)
            {
                structureStartIndex = selectedObjects.IndexOf(structureGroup.Components[0].Component);
                structureEndIndex = selectedObjects.IndexOf(structureGroup.Components[structureGroup.Components.Count - 1].Component);
            }

            // The previous last pipe gets a drop of 0 because it will no longer be last once pipes
            // are appended; the loop at the end recomputes every drop anyway.
            if (pipeGroup.Components.Count > 0)
                pipeGroup.Components[pipeGroup.Components.Count - 1].NodeDrop.Value = 0;
            // Add Pipes
            for (int i = pipeStartIndex - 1; i >= 0; i--)
            {
                // Walking backward and inserting at index 0 keeps selection order. Example:
                // selection [P1, S1, P2, P3, S2, P4] with existing pipes [P2, P3] gives start 2
                // and end 3; i = 1 skips S1, i = 0 inserts P1, and the forward loop then appends
                // P4, giving [P1, P2, P3, P4].
                if (selectedObjects[i] is Pipe)
                    pipeGroup.Components.Insert(0, CreateComponent(selectedObjects[i], pipeGroup));
            }
            // Everything after the current last pipe is appended in selection order, skipping
            // non-pipes.
            for (int i = pipeEndIndex + 1; i < selectedObjects.Count; i++)
            {
                if (selectedObjects[i] is Pipe)
                    pipeGroup.Components.Add(CreateComponent(selectedObjects[i], pipeGroup));
            }

            // Add Structures
            for (int i = structureStartIndex - 1; i >= 0; i--)
                if (selectedObjects[i] is Structure)
                    structureGroup.Components.Insert(0, CreateComponent(selectedObjects[i], structureGroup));
            // Structures use the same before and after split, based on the current first and last
            // structure positions.
            for (int i = structureEndIndex + 1; i < selectedObjects.Count; i++)
                if (selectedObjects[i] is Structure)
                    structureGroup.Components.Add(CreateComponent(selectedObjects[i], structureGroup));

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
            // The drop at each node is the upstream pipe's end invert minus the next pipe's start
            // invert, e.g. 101.20 - 101.05 = 0.15; the last pipe has no following pipe, so its
            // drop is null.
            for (int i = 0; i < pipeGroup.Components.Count; i++)
            {
                if (i == pipeGroup.Components.Count - 1)
                    pipeGroup.Components[i].NodeDrop.Value = null;
                else
                    pipeGroup.Components[i].NodeDrop.Value = pipeGroup.Components[i].EndInvert.Value - pipeGroup.Components[i + 1].StartInvert.Value;
            }
        }
        /// <summary>
        /// Checks whether the selected component group allows removing objects
        /// </summary>
        public bool CanRemoveObjects()
        {
            // Only the pipe list allows removal, and it must hold at least one pipe; structures
            // leave the group as a result, once no remaining pipe touches them.
            return SelectedComponentGroup != null && SelectedComponentGroup.Type == ComponentType.Pipe
                    && SelectedComponentGroup.Components.Count >= 1;
        }
        /// <summary>
        /// Removes the selected pipes from the group.
        /// </summary>
        public void RemoveObjects()
        {
            // The list is split by the IsSelected tick; ticked components are the ones to remove.
            List<ComponentViewModel> notSelectedComponents = new List<ComponentViewModel>();
            List<ComponentViewModel> selectedComponents = new List<ComponentViewModel>();
            bool isPipeSelectionContinues = true;
            foreach (ComponentViewModel component in SelectedComponentGroup.Components)
            {
                if (!component.IsSelected)
                    notSelectedComponents.Add(component);
                else
                    selectedComponents.Add(component);
            }
            // The connectivity check only runs when the list held more than one pipe.
            if (SelectedComponentGroup.Components.Count > 1)
            {
                // Each remaining pipe must share a start or end structure with both of its
                // neighbours in list order; one pair sharing none stops the check. Example:
                // removing B from A-B-C where A ends at S2 and C starts at S3 leaves [A, C]
                // sharing nothing, so the removal is refused.
                for (int i = 0; i < notSelectedComponents.Count; i++)
                {
                    ComponentViewModel component = notSelectedComponents[i];
                    Pipe basePipe = component.Component as Pipe;
                    if (i > 0)
                    {
                        ComponentViewModel prevComponent = notSelectedComponents[i - 1];
                        Pipe testPipe = prevComponent.Component as Pipe;
                        // A neighbour that is not a pipe skips the rest of this pipe's tests,
                        // including the test against the next neighbour.
                        if (testPipe == null)
                            continue;
                        if (basePipe.StartStructureId != testPipe.StartStructureId
                            && basePipe.StartStructureId != testPipe.EndStructureId
                            && basePipe.EndStructureId != testPipe.StartStructureId
                            && basePipe.EndStructureId != testPipe.EndStructureId)
                        {
                            isPipeSelectionContinues = false;
                            break;
                        }
                    }
                    if (i < notSelectedComponents.Count - 1)
                    {
                        ComponentViewModel nextComponent = notSelectedComponents[i + 1];
                        Pipe testPipe = nextComponent.Component as Pipe;
                        if (testPipe == null)
                            continue;
                        if (basePipe.StartStructureId != testPipe.StartStructureId
                            && basePipe.StartStructureId != testPipe.EndStructureId
                            && basePipe.EndStructureId != testPipe.StartStructureId
                            && basePipe.EndStructureId != testPipe.EndStructureId)
                        {
                            isPipeSelectionContinues = false;
                            break;
                        }
                    }
                }
                // Refusal happens before anything is removed, so the group stays as it was.
                if (!isPipeSelectionContinues)
                {
                    OnMessageBoxDisplayRequest(new MessageBoxDisplayEventArgs {
                        Error = Error.PipesRemainingNotConnected,
                        Parameters = null
                    });
                    return;
                }
            }

            // remove selected structures
            List<ComponentViewModel> removeStructures = new List<ComponentViewModel>();
            // A structure is kept only if some remaining pipe starts or ends at it; every other
            // structure in the group is marked for removal.
            ComponentGroupViewModel structureGroup = SelectedGroup.Items[1] as ComponentGroupViewModel;
            foreach (ComponentViewModel structure in structureGroup.Components)
            {
                Structure structureComponent = structure.Component as Structure;
                ObjectId structureId = structureComponent.Id;
                bool isOldStructure = true;
                foreach (ComponentViewModel component in notSelectedComponents)
                {
                    Pipe pipeComponent = component.Component as Pipe;
                    if (structureId == pipeComponent.StartStructureId || structureId == pipeComponent.EndStructureId)
                    {
                        isOldStructure = false;
                        break;
                    }
                }
                // The Contains test keeps a structure view model from being listed twice.
                if (isOldStructure && !removeStructures.Contains(structure))
                {
                    removeStructures.Add(structure);
                }
            }
            // Removing from both the tree list and AllComponents keeps the object set that
            // SaveGroup passes to the model in step with the tree; this method writes nothing to
            // the model itself.
            foreach (ComponentViewModel removeComponent in selectedComponents)
            {
                SelectedComponentGroup.Components.Remove(removeComponent);
                SelectedGroup.AllComponents.Remove(removeComponent.Component);
            }
            foreach (ComponentViewModel structure in removeStructures)
            {
                (SelectedGroup.Items[1] as ComponentGroupViewModel).Components.Remove(structure);
                SelectedGroup.AllComponents.Remove(structure.Component);
            }
            // Node drops of the remaining pipes are recomputed as in AddObjects.
            UpdateNodeDrops(SelectedComponentGroup);
        }
        /// <summary>
        /// Create a new group in the selected network.
        /// </summary>
        public void CreateNewGroup()
        {
            // An empty name, whether returned by the model or left because the current item is not
            // a network, leaves the tree unchanged.
            string name = "";
            if (SelectedItem is NetworkViewModel)
            {
                name = _model.CreateNewGroup(((NetworkViewModel)_selectedItem).Network);
            }
            if (name == "") return;
            // Add to SelectedVM
            SelectedItem.Items.Add(new GroupViewModel(_model, this, ((NetworkViewModel)SelectedItem).Network, name) { NetworkVm = ((NetworkViewModel)SelectedItem) });
        }
        /// <summary>
        /// Ensure the selected network is valid and create a new group in it.
        /// </summary>
        /// <param name="network"></param>
        public void CreateNewGroup(NetworkViewModel network)
        {
			// A null network means no network was passed as the command parameter, so the user is
			// asked to pick one.
			if (network == null)
			{
				MessageBox.Show("Please select the Network");
				return;
			}
            string name = _model.CreateNewGroup(network.Network);
            // A null or empty name from the model adds nothing; the new group is linked to its
            // network view model, which SaveGroup walks to compare sibling names.
            if (string.IsNullOrEmpty(name)) return;
            network.Items.Add(new GroupViewModel(_model, this, network.Network, name) { NetworkVm = network });
        }

        /// <summary>
        /// Always true, so export is always enabled.
        /// </summary>
        private bool CanExportToExcel()
        {
            return true;
        }
        /// <summary>
        /// Builds the report from the drawing for every network and every group name the model
        /// returns, without regard to the tree or the current selection.
        /// </summary>
        public void ExportToExcel()
        {
            Autodesk.AutoCAD.ApplicationServices.Document document = acApp.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = acApp.DocumentManager.MdiActiveDocument.Database;

            try
            {
                // The transaction lets pipe end structures be opened by id; only reads are made,
                // and it is committed once the file step has run.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    string dwgFilePath = db.Filename;
                    string dwgFilePathFolder = Path.GetDirectoryName(dwgFilePath);
                    // The report sits beside the drawing, e.g. C:\Work\Site.dwg gives
                    // C:\Work\Site_GroupManagingReport.xlsx.
                    string excelPath = dwgFilePathFolder + "\\" + Path.GetFileNameWithoutExtension(dwgFilePath) + "_GroupManagingReport.xlsx";

                    // This local Model hides the _model field for the rest of the method.
                    Model _model = new Model();
                    ExportToExcel excel = new ExportToExcel();

                    var networks = Functions.GetNetworkList();
                    // Both row lists are cleared at the start of each group, so rows from one
                    // group are not carried into the next group's lists.
                    List<ReportRowsModel<PipeDepthDTO>> pipeDataRows = new List<ReportRowsModel<PipeDepthDTO>>();
                    List<ReportRowsModel<StructureDepthDTO>> structureDataRows = new List<ReportRowsModel<StructureDepthDTO>>();
                    foreach (var network in networks)
                    {
                        string[] names = _model.GetGroupNames(network);
                        foreach (string groupName in names)
                        {
                            DBObjectCollection components = _model.GetGroupObjects(network, groupName);
                            pipeDataRows.Clear();
                            structureDataRows.Clear();
                            foreach (DBObject component in components)
                            {
                                if (component is Pipe pipe)
                                {
                                    // Get start and end structures
                                    string startStructure = "-";
                                    string endStructure = "-";

                                    // If either structure cannot be opened or read, the empty
                                    // catch leaves "-" in both columns and the pipe row is still
                                    // written.
                                    try
                                    {
                                        Structure start = tr.GetObject(pipe.StartStructureId, OpenMode.ForRead) as Structure;
                                        Structure end = tr.GetObject(pipe.EndStructureId, OpenMode.ForRead) as Structure;
                                        startStructure = start.Name;
                                        endStructure = end.Name;
                                    }
                                    catch
                                    {
                                    }


                                    // Inner width and height are multiplied by 1000, e.g. 0.3
                                    // becomes 300; length is rounded to two places, and slope is
                                    // scaled by 100, e.g. 0.0125 becomes 1.25.
                                    PipeDepthDTO pipeRow = new PipeDepthDTO(
                                        pipe.ObjectId,
                                        network.Name,
                                        pipe.Name,
                                        groupName,
                                        pipe.InnerDiameterOrWidth * 1000,
                                        pipe.InnerHeight * 1000,
                                        pipe.Material,
                                        Math.Round(pipe.Length2D, 2),
                                        startStructure,
                                        endStructure,
                                        Math.Round(pipe.Slope * 100, 2)
                                    );
                                    pipeDataRows.Add(new ReportRowsModel<PipeDepthDTO>(pipeRow));
                                }
                                else if (component is Structure structure)
                                {
                                    // If reading any structure property throws, a fallback row
                                    // with "-" for size and material and zero elevations is
                                    // written, so the structure still appears in the report.
                                    try
                                    {
                                        StructureDepthDTO structureRow = new StructureDepthDTO(
                                            structure.ObjectId,
                                            network.Name,
                                            structure.PartSizeName,
                                            structure.Name,
                                            groupName,
                                            structure.Material,
                                            Math.Round(structure.RimElevation, 2),
                                            Math.Round(structure.SumpElevation, 2)
                                        );
                                        structureDataRows.Add(new ReportRowsModel<StructureDepthDTO>(structureRow));
                                    }
                                    catch
                                    {
                                        StructureDepthDTO structureRow = new StructureDepthDTO(
                                            structure.ObjectId,
                                            network.Name,
                                            "-",
                                            structure.Name,
                                            groupName,
                                            "-",
                                            0,
                                            0
                                        );
                                        structureDataRows.Add(new ReportRowsModel<StructureDepthDTO>(structureRow));
                                    }

                                }
                            }
                            // Only lists with rows become sheets; each sheet is named from the
                            // network name, the group name and "Pipe" or "Structure".
                            if (pipeDataRows.Count != 0)
                            {
                                excel.AddSheet<PipeDepthDTO>(new SheetModel<PipeDepthDTO>(pipeDataRows, network.Name + " -  " + groupName + " - Pipe "));
                            }
                            if (structureDataRows.Count != 0)
                            {
                                excel.AddSheet<StructureDepthDTO>(new SheetModel<StructureDepthDTO>(structureDataRows, network.Name + " -  " + groupName + " - Structure "));
                            }
                        }
                    }

                    // On success a message gives the path and the shell opens the file with its
                    // associated application; a false result shows nothing.
                    if (excel.ExportExcel(excelPath))
                    {
                        MessageBox.Show("The Excel File Has Successfully Saved in :" + excelPath);
                        Process.Start(new ProcessStartInfo()
                        { 
                            FileName = excelPath,
                            UseShellExecute = true
                        });
                    }

                    tr.Commit();
                }
            }
            catch
            {
                // Any exception in the export, including one from opening the file, ends in this
                // one generic message, and the transaction is disposed without a commit.
                MessageBox.Show("Error While Processing Excel Sheets.");
            }
        }
        /// <summary>
        /// Removes the selected group and checks whether a group was selected.
        /// </summary>
        public void RemoveGroup()
        {
            // The command has no CanExecute test, so the null selection is handled here.
            if (SelectedGroup == null)
            {
                MessageBox.Show("Please select a group.");
                return;
            }
            // The model is updated first, then the group is removed from the network view model
            // whose network has the same name; clearing both selections afterwards disables the
            // commands that depend on them.
            _model.RemoveGroup(SelectedGroup.Network, SelectedGroup.Name);
            foreach (NetworkViewModel networkVm in Items)
            {
                if (networkVm.Network.Name == SelectedGroup.Network.Name)
                {
                    if (networkVm.Items.Contains(SelectedGroup))
                    {
                        networkVm.Items.Remove(SelectedGroup);
                        break;
                    }
                }
            }
            SelectedGroup = null;
            SelectedComponentGroup = null;
        }
        /// <summary>
        /// Saves the components in the component group.
        /// </summary>
        public void SaveGroup()
        {
            // Sibling groups in the same network are compared with the selected group's current
            // name before anything is written.
            foreach (GroupViewModel item in SelectedGroup.NetworkVm.Items)
            {
                if (item == SelectedGroup)
                    continue;
                // Another group already using this name blocks the save.
                if (item.Name == SelectedGroup.Name)
                {
                    OnMessageBoxDisplayRequest(new MessageBoxDisplayEventArgs
                    {
                        Error = Error.GroupNameAlreadyExists,
                        Parameters = null
                    });
                    return;
                }
                // Another group still saved in the model under this name blocks the save too, and
                // its current name is passed for the message.
                if (item.LastSavedName == SelectedGroup.Name)
                {
                    OnMessageBoxDisplayRequest(new MessageBoxDisplayEventArgs
                    {
                        Error = Error.GroupNameAlreadySaved,
                        Parameters = new string[] { item.Name }
                    });
                    return;
                }
            }
            // The model gets both the last saved name and the current name, so a renamed group is
            // stored under its new name; UpdateDrawing then writes pending part edits, and
            // LastSavedName is updated only afterwards so the next save passes the right old name.
            _model.SaveGroup(SelectedGroup.Network, SelectedGroup.LastSavedName, SelectedGroup.Name, SelectedGroup.AllComponents);
            UpdateDrawing();
            SelectedGroup.LastSavedName = SelectedGroup.Name;
            SelectedGroup.SaveNeeded = false;
        }
        /// <summary>
        /// Checks if a group is selected.
        /// </summary>
        public bool CanSaveGroup()
        {
            return SelectedGroup != null;
        }
        /// <summary>
        /// Updates the drawing based on the component properties of the selected group.
        /// </summary>
        public void UpdateDrawing()
        {
            // Builds one update request per modified property of every changed pipe and structure
            // in the selected group, hands all of them to the model in one call, regenerates the
            // display and then lets each component update its old values.
            if (SelectedGroup == null) return;
            ComponentGroupViewModel pipeGroup = SelectedGroup.Items[0] as ComponentGroupViewModel;
            ComponentGroupViewModel structureGroup = SelectedGroup.Items[1] as ComponentGroupViewModel;
            // Update autocad database
            // Assumption, all components in autocad are valid
            List<PropertyUpdateRequestInfo> requestList = new List<PropertyUpdateRequestInfo>();
            foreach (ComponentViewModel pipe in pipeGroup.Components)
            {
                // Components with no pending change are skipped; within a changed component only
                // properties flagged Modified produce requests.
                if (!pipe.SaveNeeded)
                    continue;
                if (pipe.Name.Modified)
                    requestList.Add(new PropertyUpdateRequestInfo(pipe.Component, PartProperty.Name, pipe.Name.Value));
                if (pipe.Description.Modified)
                    requestList.Add(new PropertyUpdateRequestInfo(pipe.Component, PartProperty.Description, pipe.Description.Value));
                if (pipe.Surface.Modified)
                    requestList.Add(new PropertyUpdateRequestInfo(pipe.Component, PartProperty.Surface, pipe.Surface.Value));
                if (pipe.Alignment.Modified)
                    requestList.Add(new PropertyUpdateRequestInfo(pipe.Component, PartProperty.Alignment, pipe.Alignment.Value));
                if (pipe.Style.Modified)
                    requestList.Add(new PropertyUpdateRequestInfo(pipe.Component, PartProperty.Style, pipe.Style.Value));
                Pipe pipeComponent = pipe.Component as Pipe;
                if (pipeComponent != null)
                {
                    // Inverts are edited in flow order, so for a pipe flowing end to start the
                    // edited end invert moves the drawing's start point and the start invert moves
                    // the end point. Each point keeps X and Y and gets Z = invert + half the inner
                    // diameter, e.g. 100.00 + 0.5 × 0.6 = 100.30.
                    if (pipeComponent.FlowDirection == FlowDirectionType.EndToStart)
                    {
                        if (pipe.EndInvert.Modified)
                            requestList.Add(new PropertyUpdateRequestInfo(pipeComponent, PartProperty.StartPoint, new Autodesk.AutoCAD.Geometry.Point3d(
                                pipeComponent.StartPoint.X, pipeComponent.StartPoint.Y, pipe.EndInvert.Value + 0.5 * pipeComponent.InnerDiameterOrWidth)));
                        if (pipe.StartInvert.Modified)
                            requestList.Add(new PropertyUpdateRequestInfo(pipeComponent, PartProperty.EndPoint, new Autodesk.AutoCAD.Geometry.Point3d(
                                pipeComponent.EndPoint.X, pipeComponent.EndPoint.Y, pipe.StartInvert.Value + 0.5 * pipeComponent.InnerDiameterOrWidth)));
                    }
                    else
                    {
                        if (pipe.StartInvert.Modified)
                            requestList.Add(new PropertyUpdateRequestInfo(pipeComponent, PartProperty.StartPoint, new Autodesk.AutoCAD.Geometry.Point3d(
                                pipeComponent.StartPoint.X, pipeComponent.StartPoint.Y, pipe.StartInvert.Value + 0.5 * pipeComponent.InnerDiameterOrWidth)));
                        if (pipe.EndInvert.Modified)
                            requestList.Add(new PropertyUpdateRequestInfo(pipeComponent, PartProperty.EndPoint, new Autodesk.AutoCAD.Geometry.Point3d(
                                pipeComponent.EndPoint.X, pipeComponent.EndPoint.Y, pipe.EndInvert.Value + 0.5 * pipeComponent.InnerDiameterOrWidth)));
                    }
                    // Size and diameter requests are queued after the point moves, in that order.
                    if (pipe.Size.Modified)
                        requestList.Add(new PropertyUpdateRequestInfo(pipeComponent, PartProperty.Size, pipe.Size.Value));
                    if (pipe.Diameter.Modified)
                        requestList.Add(new PropertyUpdateRequestInfo(pipeComponent, PartProperty.Wdth, pipe.Diameter.Value));
                }
            }
            foreach (ComponentViewModel structure in structureGroup.Components)
            {
                if (!structure.SaveNeeded)
                    continue;
                if (structure.Name.Modified)
                    requestList.Add(new PropertyUpdateRequestInfo(structure.Component, PartProperty.Name, structure.Name.Value));
                if (structure.Description.Modified)
                    requestList.Add(new PropertyUpdateRequestInfo(structure.Component, PartProperty.Description, structure.Description.Value));
                if (structure.Surface.Modified)
                    requestList.Add(new PropertyUpdateRequestInfo(structure.Component, PartProperty.Surface, structure.Surface.Value));
                if (structure.Alignment.Modified)
                    requestList.Add(new PropertyUpdateRequestInfo(structure.Component, PartProperty.Alignment, structure.Alignment.Value));
                if (structure.Style.Modified)
                    requestList.Add(new PropertyUpdateRequestInfo(structure.Component, PartProperty.Style, structure.Style.Value));
                Structure structureComponent = structure.Component as Structure;
                if (structureComponent != null)
                {
                    // Rim is sent for every structure, while depth is sent only for parts of type
                    // LongDrop.
                    if (structure.Rim.Modified)
                        requestList.Add(new PropertyUpdateRequestInfo(structure.Component, PartProperty.Rim, structure.Rim.Value));
                    if (structureComponent.PartType == PartType.LongDrop)
                    {
                        if (structure.Depth.Modified)
                            requestList.Add(new PropertyUpdateRequestInfo(structure.Component, PartProperty.Depth, structure.Depth.Value));
                    }
                }
            }
            // Regen redraws the views, including profile views, after the model has applied the
            // requests; old values are updated only after that.
            _model.UpdateProperties(requestList.ToArray());
            // Update autocad profile view
            acApp.DocumentManager.MdiActiveDocument.Editor.Regen();
            // Update Component ui values
            UpdateComponentOldValues();
        }
        /// <summary>
        /// Updates the oldvalue property of the all components in the component group.
        /// </summary>
        public void UpdateComponentOldValues()
        {
            // Both the pipe and the structure list of the selected group update their components'
            // old values, then the structure resizing runs.
            ComponentGroupViewModel pipeGroup = SelectedGroup.Items[0] as ComponentGroupViewModel;
            ComponentGroupViewModel structureGroup = SelectedGroup.Items[1] as ComponentGroupViewModel;
            foreach (ComponentViewModel pipe in pipeGroup.Components)
            {
                pipe.UpdateComponentOldValues();
            }
            foreach (ComponentViewModel structure in structureGroup.Components)
            {
                structure.UpdateComponentOldValues();
            }
            UpdateComponentsUI();
        }
        /// <summary>
        /// Update the UI when components are changed.
        /// </summary>
        public void UpdateComponentsUI()
        {
            // Goes over every network in the drawing, not only the selected group, and passes each
            // network's structure list to ResizeAllStr.
            var document = acApp.DocumentManager.MdiActiveDocument;
            var database = document.Database;

            var networks = Functions.GetNetworkList();

            foreach (var network in networks)
            {
                List<Structure> structures = Functions.GetStructureList(network);
                List<Pipe> pipes = Functions.GetPipeList(network);

                Functions.ResizeAllStr(structures);
            }
        }
        /// <summary>
        /// Checks if any of components are selected.
        /// </summary>
        public bool CanDrawParts()
        {
            // Drawing needs a current pipe or structure list with at least one ticked component.
            if (SelectedComponentGroup != null)
            {
                foreach (ComponentViewModel component in SelectedComponentGroup.Components)
                    if (component.IsSelected)
                        return true;
            }
            return false;
        }
        /// <summary>
        /// Draws the parts based on the selected objects on the profile view.
        /// </summary>
        public void DrawParts()
        {
            // Only ticked components with a drawing object are collected, and the model draws them
            // on the profile view.
            DBObjectCollection selectedComponents = new DBObjectCollection();
            foreach (ComponentViewModel selectedComponent in SelectedComponentGroup.Components)
            {
                if (selectedComponent.IsSelected && selectedComponent.Component != null)
                    selectedComponents.Add(selectedComponent.Component);
            }
            _model.DrawPartsOnProfileView(selectedComponents);
        }

        /// <summary>
        /// Handles PropertyChanged from the network view models; only IsSelected changes are used,
        /// and they decide SelectedGroup and SelectedComponentGroup.
        /// </summary>
        public void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "IsSelected":
                    TreeViewModelBase item = sender as TreeViewModelBase;
                    // Deselection events are ignored, so the previous selection stays until
                    // another item is selected.
                    if (item.IsSelected)
                    {
                        // The field is written directly, so no PropertyChanged event is raised for
                        // SelectedItem.
                        _selectedItem = item;

                        if (item is GroupViewModel)
                        {
                            SelectedGroup = item as GroupViewModel;
                            // With a whole group selected there is no current pipe or structure
                            // list, which disables removing and drawing.
                            SelectedComponentGroup = null;
                        }
                        else if (item is ComponentGroupViewModel)
                        {
                            SelectedGroup = (item as ComponentGroupViewModel).Group;

                            // Every pipe and structure of the group is unticked before the list
                            // becomes current, so DrawParts and RemoveObjects start with nothing
                            // ticked.
                            foreach (ComponentGroupViewModel group in SelectedGroup.Items)
                            {
                                foreach (ComponentViewModel component in group.Components)
                                {
                                    component.IsSelected = false;
                                }
                            }

                            SelectedComponentGroup = item as ComponentGroupViewModel;
                        }
                        else
                        {
                            // Any other item, such as a network, clears both selections.
                            SelectedGroup = null;
                            SelectedComponentGroup = null;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// With no subscriber the request has no effect.
        /// </summary>
        public void OnMessageBoxDisplayRequest(MessageBoxDisplayEventArgs e)
        {
            if (MessageBoxDisplayRequested != null)
            {
                MessageBoxDisplayRequested(this, e);
            }
        }

        /// <summary>
        /// Builds the tree from the model's networks and their groups; IsInitializing stays true
        /// until the last step.
        /// </summary>
        public MainViewModel(Model model)
        {
            IsInitializing = true;
            _model = model;

            // Fill the items of Networks of MainViewModel
            Items = new ObservableCollection<NetworkViewModel>();
            foreach (Network network in _model.Networks)
            {
                NetworkViewModel networkVm = new NetworkViewModel(_model, this, network);
                string[] names = _model.GetGroupNames(network);
                // The network's list is cleared before its groups are added, so it holds only
                // groups loaded here.
                networkVm.Items.Clear();
                foreach (string groupName in names)
                {
                    DBObjectCollection components = _model.GetGroupObjects(network, groupName);
                    // Groups with no objects are not shown in the tree.
                    if (components.Count > 0)
                    {
                        // Assign componentvm of each component group in GroupViewModel
                        GroupViewModel group = new GroupViewModel(_model, this, network, groupName) { NetworkVm = networkVm };
                        networkVm.Items.Add(group);
                        group.AllComponents = components;

                        foreach (DBObject obj in components)
                        {
                            ComponentGroupViewModel assignComponent = null;
                            // Objects that are neither pipes nor structures stay in AllComponents
                            // but get no component view model.
                            if (obj is Pipe) 
                                assignComponent = group.Items[0] as ComponentGroupViewModel;
                            else if (obj is Structure) 
                                assignComponent = group.Items[1] as ComponentGroupViewModel;
                            if (assignComponent != null)
                            {
                                ComponentViewModel newComponent = ComponentViewModel.Create(obj, _model, assignComponent);
                                assignComponent.Components.Add(newComponent);
                                // Each loaded component reports its changes to its list through
                                // NotifyComponentPropertyChanged.
                                newComponent.PropertyChanged += new PropertyChangedEventHandler(assignComponent.NotifyComponentPropertyChanged);
                            }
                        }

                        ComponentGroupViewModel pipeGroup = group.Items[0] as ComponentGroupViewModel;
                        if (pipeGroup == null)
                            return;
                        // Drops are computed in stored order with the same rule as in AddObjects:
                        // end invert minus the next pipe's start invert, and null for the last
                        // pipe.
                        for (int i = 0; i < pipeGroup.Components.Count; i++)
                        {
                            if (i == pipeGroup.Components.Count - 1)
                            {
                                pipeGroup.Components[i].NodeDrop.Value = null;
                            }
                            else
                            {
                                pipeGroup.Components[i].NodeDrop.Value = pipeGroup.Components[i].EndInvert.Value - pipeGroup.Components[i + 1].StartInvert.Value;
                            }
                        }
                    }
                }

                Items.Add(networkVm);
                // Routing the network's PropertyChanged to NotifyPropertyChanged is what turns
                // tree clicks into the selection state used by the commands.
                Items[Items.Count - 1].PropertyChanged += new PropertyChangedEventHandler(NotifyPropertyChanged);
            }

            // The view shows these three mode names, and the selected mode starts at
            // EditMode.None.
            EditModes = new string[3] { "None", "Downstream", "Upstream" };
            SelectedEditMode = EditMode.None;

            IsInitializing = false;
        }
    }
}
