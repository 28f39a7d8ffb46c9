/*
 * Wraps one Civil 3D pipe-network part as an editable row whose columns are
 * ComponentPropertyViewModel wrappers. Create reads the part's values, partly through the shared
 * Model, and gives every wrapper this row's NotifyPropertyChanged as its change handler. That
 * handler turns wrapper Modified changes into SaveNeeded, keeps names unique through the owning
 * ComponentGroupViewModel and its sibling groups, and raises any other change again under the
 * row's own property name. Once edits are written to the drawing, UpdateComponentOldValues reopens
 * the part and copies what it now holds into each wrapper's SavedValue.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using QuaviRen;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Data;
using Autodesk.AutoCAD.Geometry;

namespace NorriLix.PipeDataEditor
{
    /// <summary>
    /// One row of the editor, a single pipe or structure, holding a tracked property for each
    /// column; properties that do not apply to the part type stay null.
    /// </summary>
    public class ComponentViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used to open drawing objects by id and to look up names, alignments, surfaces and
        /// styles.
        /// </summary>
        protected Model Model;
        /// <summary>
        /// The Civil part this row was built from; its Id is used to reopen it after a save.
        /// </summary>
        private Autodesk.Civil.DatabaseServices.Part _component;
        private bool _isSelected;
        /// <summary>
        /// Worked out from the wrappers' Modified flags in NotifyPropertyChanged, and checked first
        /// by UpdateComponentOldValues.
        /// </summary>
        private bool _saveNeeded;

        private ComponentPropertyViewModel<string> _name;

        private ComponentPropertyViewModel<string> _actualStartMh;
        private ComponentPropertyViewModel<string> _actualEndMh;

        /// <summary>
        /// Null for structures, and for a pipe end that has no structure.
        /// </summary>
        private ComponentPropertyViewModel<string> _startMh;
        private ComponentPropertyViewModel<string> _endMh;

        /// <summary>
        /// Invert elevations in drawing units, already swapped to follow flow direction.
        /// </summary>
        private ComponentPropertyViewModel<double> _startInvert;
        private ComponentPropertyViewModel<double> _endInvert;

        /// <summary>
        /// The only nullable column; Create starts it at 0.
        /// </summary>
        private ComponentPropertyViewModel<double?> _nodeDrop;

        private ComponentPropertyViewModel<double> _length;

        /// <summary>
        /// Held in percent, not as the drawing's ratio.
        /// </summary>
        private ComponentPropertyViewModel<double> _slope;

        private ComponentPropertyViewModel<string> _partDescription;

        /// <summary>
        /// Held in millimetres, while the drawing stores metres.
        /// </summary>
        private ComponentPropertyViewModel<double> _size;
        /// <summary>
        /// The diameters offered for Size, as listed by PipeTools.GetPipeSizes.
        /// </summary>
        private ComponentPropertyViewModel<ObservableCollection<double>> _sizes;

        private ComponentPropertyViewModel<string> _description;

        private ComponentPropertyViewModel<string> _style;
        private ComponentPropertyViewModel<ObservableCollection<string>> _styles;

        private ComponentPropertyViewModel<string> _surface;
        private ComponentPropertyViewModel<ObservableCollection<string>> _surfaces;

        private ComponentPropertyViewModel<string> _alignment;
        private ComponentPropertyViewModel<ObservableCollection<string>> _alignments;

        /// <summary>
        /// Rim, SumpDepth and Depth are only created for structures, so they stay null on pipe
        /// rows.
        /// </summary>
        private ComponentPropertyViewModel<double> _rim;

        private ComponentPropertyViewModel<double> _sumpDepth;

        private ComponentPropertyViewModel<double> _depth;

        /// <summary>
        /// Its Type chooses which sibling group is searched for duplicate names, and its
        /// Group.Items gives access to the pipe and structure groups.
        /// </summary>
        public ComponentGroupViewModel ComponentGroup { get; set; }

        public Autodesk.Civil.DatabaseServices.Part Component
        {
            get { return _component; }
            set
            {
                _component = value;
                // The row handles its own events, but a Part sender is not generic, so this change
                // stops at the first check in NotifyPropertyChanged.
                OnPropertyChanged("Component");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Set and cleared only by NotifyPropertyChanged; UpdateComponentOldValues returns early
        /// while it is false.
        /// </summary>
        public bool SaveNeeded
        {
            get { return _saveNeeded; }
            set
            {
                _saveNeeded = value;
                OnPropertyChanged("SaveNeeded");
            }
        }

        /// <summary>
        /// Replacing the wrapper itself raises the event from the row, not from a wrapper, so the
        /// duplicate-name check only runs when the wrapper's own value changes.
        /// </summary>
        public ComponentPropertyViewModel<string> Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public ComponentPropertyViewModel<string> ActualStartMh
        {
            get { return _actualStartMh; }
            set
            {
                _actualStartMh = value;
                OnPropertyChanged("ActualStartMh");
            }
        }

        public ComponentPropertyViewModel<string> ActualEndMh
        {
            get { return _actualEndMh; }
            set
            {
                _actualEndMh = value;
                OnPropertyChanged("ActualEndMh");
            }
        }

        public ComponentPropertyViewModel<string> StartMh
        {
            get { return _startMh; }
            set
            {
                _startMh = value;
                OnPropertyChanged("StartMh");
            }
        }

        public ComponentPropertyViewModel<string> EndMh
        {
            get { return _endMh; }
            set
            {
                _endMh = value;
                OnPropertyChanged("EndMh");
            }
        }

        /// <summary>
        /// For end-to-start flow this comes from the drawing's end point, so Start always means
        /// upstream along the flow.
        /// </summary>
        public ComponentPropertyViewModel<double> StartInvert
        {
            get { return _startInvert; }
            set
            {
                _startInvert = value;
                OnPropertyChanged("StartInvert");
            }
        }

        public ComponentPropertyViewModel<double> EndInvert
        {
            get { return _endInvert; }
            set
            {
                _endInvert = value;
                OnPropertyChanged("EndInvert");
            }
        }

        /// <summary>
        /// Starts at 0 in Create, and this file never sets it again.
        /// </summary>
        public ComponentPropertyViewModel<double?> NodeDrop
        {
            get { return _nodeDrop; }
            set
            {
                _nodeDrop = value;
                OnPropertyChanged("NodeDrop");
            }
        }

        /// <summary>
        /// Taken from Length2DCenterToCenter, the plan length between part centres.
        /// </summary>
        public ComponentPropertyViewModel<double> Length
        {
            get { return _length; }
            set
            {
                _length = value;
                OnPropertyChanged("Length");
            }
        }

        public ComponentPropertyViewModel<double> Slope
        {
            get { return _slope; }
            set
            {
                _slope = value;
                OnPropertyChanged("Slope");
            }
        }

        public ComponentPropertyViewModel<string> PartDescription
        {
            get { return _partDescription; }
            set
            {
                _partDescription = value;
                OnPropertyChanged("PartDescription");
            }
        }

        /// <summary>
        /// A drawing diameter of 0.45 appears here as 450.
        /// </summary>
        public ComponentPropertyViewModel<double> Size
        {
            get { return _size; }
            set
            {
                _size = value;
                OnPropertyChanged("Size");
            }
        }

        public ComponentPropertyViewModel<ObservableCollection<double>> Sizes
        {
            get { return _sizes; }
            set
            {
                _sizes = value;
                OnPropertyChanged("Sizes");
            }
        }

        public ComponentPropertyViewModel<string> Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public ComponentPropertyViewModel<string> Style
        {
            get { return _style; }
            set
            {
                _style = value;
                OnPropertyChanged("Style");
            }
        }

        public ComponentPropertyViewModel<ObservableCollection<string>> Styles
        {
            get { return _styles; }
            set
            {
                _styles = value;
                OnPropertyChanged("Styles");
            }
        }

        public ComponentPropertyViewModel<string> Surface
        {
            get { return _surface; }
            set
            {
                _surface = value;
                OnPropertyChanged("Surface");
            }
        }

        public ComponentPropertyViewModel<ObservableCollection<string>> Surfaces
        {
            get { return _surfaces; }
            set
            {
                _surfaces = value;
                OnPropertyChanged("Surfaces");
            }
        }

        public ComponentPropertyViewModel<string> Alignment
        {
            get { return _alignment; }
            set
            {
                _alignment = value;
                OnPropertyChanged("Alignment");
            }
        }

        public ComponentPropertyViewModel<ObservableCollection<string>> Alignments
        {
            get { return _alignments; }
            set
            {
                _alignments = value;
                OnPropertyChanged("Alignments");
            }
        }

        /// <summary>
        /// Read from RimElevation for structures only.
        /// </summary>
        public ComponentPropertyViewModel<double> Rim
        {
            get { return _rim; }
            set
            {
                _rim = value;
                OnPropertyChanged("Rim");
            }
        }

        public ComponentPropertyViewModel<double> SumpDepth
        {
            get { return _sumpDepth; }
            set
            {
                _sumpDepth = value;
                OnPropertyChanged("SumpDepth");
            }
        }

        /// <summary>
        /// Created only for PipeStructure parts and left null for other structure types.
        /// </summary>
        public ComponentPropertyViewModel<double> Depth
        {
            get { return _depth; }
            set
            {
                _depth = value;
                OnPropertyChanged("Depth");
            }
        }

        /// <summary>
        /// Runs after edits have been written. It reads each value back from the drawing, so the
        /// SavedValue of every wrapper matches the part.
        /// </summary>
        public void UpdateComponentOldValues()
        {
            // Rows without pending edits are skipped, so their parts are not reopened.
            if (!SaveNeeded) return;
            
            // Reopens the part from the drawing so that saved values reflect what was actually
            // written rather than what was typed.
            Autodesk.Civil.DatabaseServices.Part tempPart = this.Model.OpenObject(Component.Id, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Part;
            // Create makes these six wrappers for both pipes and structures, so they need no null
            // checks.
            Name.SavedValue = tempPart.Name;
            Description.SavedValue = tempPart.Description;
            PartDescription.SavedValue = tempPart.PartDescription;
            Surface.SavedValue = tempPart.RefSurfaceName;
            Alignment.SavedValue = tempPart.RefAlignmentName;
            Style.SavedValue = tempPart.StyleName;

            // Here only StartToEnd counts as forward flow; every other direction takes the swapped
            // branch below.
            if (tempPart is Autodesk.Civil.DatabaseServices.Pipe)
            {
                Pipe tempPipe = tempPart as Pipe;
                // Cleared first so a pipe that has lost a structure shows no manhole name instead
                // of the old one.
                if (StartMh != null)
                    StartMh.SavedValue = "";
                // EndMh is null when the pipe had no end structure at creation, so each clear is
                // guarded.
                if (EndMh != null)
                    EndMh.SavedValue = "";

// ReSharper disable once InvertIf
                if (tempPipe.FlowDirection == FlowDirectionType.StartToEnd)
                {
                    // A null id means this pipe end is not connected, and that end keeps the
                    // cleared name and its old invert.
                    if (!tempPipe.StartStructureId.IsNull)
                    {
                        var structure = this.Model.OpenObject(tempPipe.StartStructureId, OpenMode.ForRead) as Structure;
                        StartMh.SavedValue = structure.Name;
                        // Invert is the inside bottom of the pipe: centreline Z minus half the
                        // inner diameter, e.g. 100.50 - 0.30 * 0.5 = 100.35.
                        StartInvert.SavedValue = tempPipe.StartPoint.Z - tempPipe.InnerDiameterOrWidth * 0.5;
                    }
                    // The same check for the downstream end, using the end point's elevation.
                    if (!tempPipe.EndStructureId.IsNull)
                    {
                        var structure = this.Model.OpenObject(tempPipe.EndStructureId, OpenMode.ForRead) as Structure;
                        EndMh.SavedValue = structure.Name;
                        EndInvert.SavedValue = tempPipe.EndPoint.Z - tempPipe.InnerDiameterOrWidth * 0.5;
                    }
                }
                else
                {
                    // For end-to-start flow the names and inverts change places, as in Create.
                    if (!tempPipe.StartStructureId.IsNull)
                    {
                        // The drawing's start structure is the downstream one here, so it fills
                        // the End columns.
                        var structure = this.Model.OpenObject(tempPipe.StartStructureId, OpenMode.ForRead) as Structure;
                        EndMh.SavedValue = structure.Name;
                        EndInvert.SavedValue = tempPipe.StartPoint.Z - tempPipe.InnerDiameterOrWidth * 0.5;
                    }
                    if (!tempPipe.EndStructureId.IsNull)
                    {
                        // The drawing's end structure is upstream here, so its elevation becomes
                        // StartInvert.
                        var structure = this.Model.OpenObject(tempPipe.EndStructureId, OpenMode.ForRead) as Structure;
                        StartMh.SavedValue = structure.Name;
                        StartInvert.SavedValue = tempPipe.EndPoint.Z - tempPipe.InnerDiameterOrWidth * 0.5;
                    }
                }
                // The drawing stores the inner diameter in metres; the editor shows millimetres,
                // e.g. 0.3 becomes 300.
                Size.SavedValue = tempPipe.InnerDiameterOrWidth * 1000.0;
            }
            else if (tempPart is Autodesk.Civil.DatabaseServices.Structure)
            {
                // Structures only refresh rim, sump and depth; they have no manhole or invert
                // columns.
                Structure tempStructure = tempPart as Structure;
                Rim.SavedValue = tempStructure.RimElevation;
                // SumpDepth is copied as the drawing reports it, with no unit change.
                SumpDepth.SavedValue = tempStructure.SumpDepth;
                // ReSharper disable once InvertIf
                if (tempStructure.PartType == PartType.PipeStructure)
                    Depth.SavedValue = tempStructure.RimToSumpHeight;
            }
        }

        /// <summary>
        /// Receives changes both from this row's own properties and from each property wrapper;
        /// only the wrappers, being generic, are handled.
        /// </summary>
        public void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every column wrapper is a constructed generic type, so this one check tells wrapper
            // events apart from the row's own.
            if (!sender.GetType().IsGenericType) return;
            
            // Stays empty when no current property holds the sender, and that empty name is what
            // reaches the final branch.
            string name = "";
            // Finds which property of this row holds the wrapper that raised the event, by
            // reference, because the event only gives the wrapper's inner member name.
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                // The first property that holds this exact instance wins, so a wrapper that has
                // been replaced no longer matches.
                if (property.GetValue(this) != sender) continue;
                name = property.Name;
                break;
            }
            // A change in Modified updates SaveNeeded: one modified property is enough to set it,
            // but clearing it needs every other wrapper to be checked as well.
            if (e.PropertyName.Equals("Modified"))
            {
                // The sender's generic argument is not known here, so Modified is read through
                // reflection.
                bool modified = (bool)sender.GetType().GetProperty("Modified").GetValue(sender);
                // One modified column is enough to set the flag, so the other wrappers are not
                // scanned.
                if (modified) SaveNeeded = true;
                else
                {
                    // Cleared first and set again only if some other wrapper still reports
                    // Modified; the sender itself now reports false.
                    SaveNeeded = false;
                    // This scan reads every public property, including ones that are not wrappers.
                    var properties = GetType().GetProperties();
                    foreach (var property in properties)
                    {
                        var value = property.GetValue(this);
                        // Wrappers that Create never made for this part type, such as Rim on a
                        // pipe, are null and skipped.
                        if (value == null) continue;
                        // Properties that are not wrappers, such as Component and ComponentGroup,
                        // are skipped by the generic type check.
                        if (value.GetType().IsGenericType &&
                            (bool) value.GetType().GetProperty("Modified").GetValue(value))
                        {
                            // One still-modified wrapper is enough to keep the row marked and end
                            // the scan.
                            SaveNeeded = true;
                            break;
                        }
                    }
                }
            }
            else if (name.Equals("Name"))
            {
                // Stays null when the group type is neither pipe nor structure, and then the
                // rename is not checked at all.
                ComponentGroupViewModel cgvm = null;
                // Group.Items is expected to hold the pipe group at index 0 and the structure
                // group at index 1.
                if (ComponentGroup.Type == ComponentType.Pipe)
                    cgvm = ComponentGroup.Group.Items[0] as ComponentGroupViewModel;
// ReSharper disable once InvertIf
                else if (ComponentGroup.Type == ComponentType.Structure)
                    cgvm = ComponentGroup.Group.Items[1] as ComponentGroupViewModel;

                // A row rename that passes the checks is also pushed to the pipe group for
                // structures, with the old saved name, so pipe rows that show that manhole can
                // follow it.
                if (cgvm != null)
                {
                    string name1 = Name.Value;
                    // In the loop below, && binds tighter than ||, so the drawing-network check
                    // applies only when the candidate differs from the saved name, while the list
                    // check always applies.
                    int count = 0;
                    // Adds a number until the name is free both in this list and in the drawing's
                    // network (where the part's own saved name counts as free), e.g. "MH1" becomes
                    // "MH1 - (1)", then "MH1 - (2)".
                    while (cgvm.NameExists(name1, this) || name1 != Name.SavedValue && this.Model.NameExists(name1, Component.GetType(), cgvm.Network))
                        name1 = Name.Value + " - (" + (++count) + ")";
                    // Zero means the typed name was free, so no message is shown and nothing
                    // changes.
                    if (count > 0)
                    {
                        // The message carries the suffixed name that will be used in place of the
                        // typed one.
                        MessageBoxDisplayEventArgs args = new MessageBoxDisplayEventArgs
                        {
                            Error = Error.ComponentNameAlreadyExists,
                            Parameters = new[] {name1}
                        };
                        // Cancel is read straight after this call returns, so any handler must set
                        // it during the call.
                        cgvm.Vm.OnMessageBoxDisplayRequest(args);
                        // Cancelling the message puts the saved name back; assigning Name.Value
                        // raises this handler again with the old name.
                        if (args.Cancel)
                        {
                            Name.Value = Name.SavedValue;
                            // Returns before the structure-name update, so pipe rows keep the old
                            // manhole name.
                            return;
                        }
                    }
                    // Writing the suffixed name raises this handler again, which is then free and
                    // passes through unchanged.
                    if (!name1.Equals(Name.Value)) Name.Value = name1;
                    // ReSharper disable once InvertIf
                    if (Component is Autodesk.Civil.DatabaseServices.Structure)
                        (ComponentGroup.Group.Items[0] as ComponentGroupViewModel).UpdateStructureNameOnPipe(name1, Name.SavedValue);
                }
            }
            else
            {
                // Any other wrapper change is raised again under the row's property name, so the
                // group can react to it, for example by recalculating inverts.
                OnPropertyChanged(name);
            }
        }

        /// <summary>
        /// Raised for changes to the row's own properties, and for wrapper changes that
        /// NotifyPropertyChanged passes on.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copied to a local first, so a handler removed between the null check and the call
            // cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds a row from a drawing object; returns null for anything that is not a Civil part,
        /// and for parts that are neither pipes nor structures.
        /// </summary>
        public static ComponentViewModel Create(DBObject component, Model model, ComponentGroupViewModel cgvm)
        {
            // Any DBObject that is not a Civil Part gives null here.
            Autodesk.Civil.DatabaseServices.Part civilPart = component as Autodesk.Civil.DatabaseServices.Part;
            if (civilPart == null) return null;

            // Component is set after the constructor has subscribed the handler; the event it
            // raises is dropped because the sender is not generic.
            ComponentViewModel cvm = new ComponentViewModel(model, cgvm) {Component = component as Autodesk.Civil.DatabaseServices.Part};

            // Each wrapper gets the row, the row property's name, its starting value and the row's
            // handler for its changes.
            cvm.Name = new ComponentPropertyViewModel<string>(cvm, "Name",
                (component as Autodesk.Civil.DatabaseServices.Part).Name, cvm.NotifyPropertyChanged);

            cvm.Alignment = new ComponentPropertyViewModel<string>(cvm, "Alignment", civilPart.RefAlignmentName,
                cvm.NotifyPropertyChanged);
            // Each row gets its own collection, filled from the drawing's alignment names when the
            // row is built.
            cvm.Alignments = new ComponentPropertyViewModel<ObservableCollection<string>>(cvm, "Alignments",
                new ObservableCollection<string>(cvm.Model.GetAlignmentNames()), cvm.NotifyPropertyChanged);

            cvm.Surface = new ComponentPropertyViewModel<string>(cvm, "Surface", civilPart.RefSurfaceName,
                cvm.NotifyPropertyChanged);
            // Filled in the same way as the alignment list, from the drawing's surface names.
            cvm.Surfaces = new ComponentPropertyViewModel<ObservableCollection<string>>(cvm, "Surfaces",
                new ObservableCollection<string>(cvm.Model.GetSurfaceNames()), cvm.NotifyPropertyChanged);

            cvm.Description = new ComponentPropertyViewModel<string>(cvm, "Description", civilPart.Description,
                cvm.NotifyPropertyChanged);

            // PartDescription is kept apart from Description, and both are read back after a save.
            cvm.PartDescription = new ComponentPropertyViewModel<string>(cvm, "PartDescription",
                civilPart.PartDescription, cvm.NotifyPropertyChanged);

            if (component is Pipe)
            {
                // Both end structures are opened before flow direction is checked, because either
                // one can fill either manhole column.
                Pipe pipe = component as Pipe;
                // A pipe with no structure at an end gives a null structure here, so StartMh or
                // EndMh is left null and later code must check for it.
                Structure startStructure =
                    cvm.Model.OpenObject(pipe.StartStructureId, OpenMode.ForRead) as Structure;
                // A pipe with no structure at this end gives null here.
                Structure endStructure = cvm.Model.OpenObject(pipe.EndStructureId, OpenMode.ForRead) as Structure;
                // ReSharper disable once InvertIf
                if (pipe.FlowDirection == FlowDirectionType.EndToStart)
                {
                    // The columns follow the flow, not the drawing direction. A pipe drawn from A
                    // to B with end-to-start flow shows B as StartMh, A as EndMh, and takes
                    // StartInvert from B's end.
                    if (startStructure != null)
                        cvm.EndMh = new ComponentPropertyViewModel<string>(cvm, "EndMh",
                            startStructure.Name, cvm.NotifyPropertyChanged);

                    if (endStructure != null)
                        cvm.StartMh = new ComponentPropertyViewModel<string>(cvm, "StartMh",
                            endStructure.Name, cvm.NotifyPropertyChanged);

                    // An end point at Z 101.00 with a 0.6 inner diameter gives StartInvert 101.00
                    // - 0.30 = 100.70.
                    cvm.StartInvert = new ComponentPropertyViewModel<double>(cvm, "StartInvert",
                        pipe.EndPoint.Z - pipe.InnerDiameterOrWidth * 0.5, cvm.NotifyPropertyChanged);

                    cvm.EndInvert = new ComponentPropertyViewModel<double>(cvm, "EndInvert",
                        pipe.StartPoint.Z - pipe.InnerDiameterOrWidth * 0.5, cvm.NotifyPropertyChanged);
                }
                else
                {
                    // Every direction other than EndToStart, StartToEnd included, keeps the
                    // drawing's start as the upstream end.
                    if (startStructure != null)
                        cvm.StartMh = new ComponentPropertyViewModel<string>(cvm, "StartMh",
                            startStructure.Name, cvm.NotifyPropertyChanged);
                    if (endStructure != null)
                        cvm.EndMh = new ComponentPropertyViewModel<string>(cvm, "EndMh",
                            endStructure.Name, cvm.NotifyPropertyChanged);

                    cvm.StartInvert = new ComponentPropertyViewModel<double>(cvm, "StartInvert",
                        pipe.StartPoint.Z - pipe.InnerDiameterOrWidth * 0.5, cvm.NotifyPropertyChanged);

                    cvm.EndInvert = new ComponentPropertyViewModel<double>(cvm, "EndInvert",
                        pipe.EndPoint.Z - pipe.InnerDiameterOrWidth * 0.5, cvm.NotifyPropertyChanged);
                }

                // Drop starts at zero and is only worked out once the group is recalculated
                // against the next pipe.
                cvm.NodeDrop = new ComponentPropertyViewModel<double?>(cvm, "NodeDrop",
                    0,
                    cvm.NotifyPropertyChanged);

                // Taken from Length2DCenterToCenter, with no unit change.
                cvm.Length = new ComponentPropertyViewModel<double>(cvm, "Length",
                    pipe.Length2DCenterToCenter, cvm.NotifyPropertyChanged);

                // Slope is shown in percent; a stored 0.005 appears as 0.5.
                cvm.Slope = new ComponentPropertyViewModel<double>(cvm, "Slope", pipe.Slope * 100,
                    cvm.NotifyPropertyChanged);

                // Same metres to millimetres scaling as UpdateComponentOldValues uses, so 0.6 is
                // shown as 600.
                cvm.Size = new ComponentPropertyViewModel<double>(cvm, "Size", pipe.InnerDiameterOrWidth * 1000,
                    cvm.NotifyPropertyChanged);
                // Sizes lists the diameters the pipe may take, for a picker next to Size.
                cvm.Sizes = new ComponentPropertyViewModel<ObservableCollection<double>>(cvm, "Sizes",
                    new ObservableCollection<double>(PipeTools.GetPipeSizes(pipe)), cvm.NotifyPropertyChanged);

                cvm.Style = new ComponentPropertyViewModel<string>(cvm, "Style", pipe.StyleName,
                    cvm.NotifyPropertyChanged);
                // Pipe rows list only pipe styles.
                cvm.Styles = new ComponentPropertyViewModel<ObservableCollection<string>>(cvm, "Styles",
                    new ObservableCollection<string>(cvm.Model.GetStyleNames(ComponentType.Pipe)),
                    cvm.NotifyPropertyChanged);
            }
            else if (component is Structure)
            {
                // Structure rows get no manhole, invert, length, slope or size columns, and those
                // stay null.
                Structure structure = component as Structure;
                cvm.Style = new ComponentPropertyViewModel<string>(cvm, "Style", structure.StyleName,
                    cvm.NotifyPropertyChanged);

                // RimElevation and SumpDepth are both shown as the drawing stores them.
                cvm.Rim = new ComponentPropertyViewModel<double>(cvm, "Rim", structure.RimElevation,
                    cvm.NotifyPropertyChanged);
                cvm.SumpDepth = new ComponentPropertyViewModel<double>(cvm, "SumpDepth", structure.SumpDepth,
                    cvm.NotifyPropertyChanged);
                // Only PipeStructure parts have a rim-to-sump height, so Depth stays null for
                // other structures.
                if (structure.PartType == PartType.PipeStructure)
                    cvm.Depth = new ComponentPropertyViewModel<double>(cvm, "Depth", structure.RimToSumpHeight,
                        cvm.NotifyPropertyChanged);
                cvm.Style = new ComponentPropertyViewModel<string>(cvm, "Style", structure.StyleName,
                    cvm.NotifyPropertyChanged);
                // Structure rows list only structure styles.
                cvm.Styles = new ComponentPropertyViewModel<ObservableCollection<string>>(cvm, "Styles",
                    new ObservableCollection<string>(cvm.Model.GetStyleNames(ComponentType.Structure)),
                    cvm.NotifyPropertyChanged);
            }
            else
                return null;
            // Only reached for pipes and structures; every other part type returned null above.
            return cvm;
        }

        /// <summary>
        /// Private, so rows can only come from Create, which fills the wrappers that this
        /// constructor leaves null.
        /// </summary>
        private ComponentViewModel(Model model, ComponentGroupViewModel cgvm)
        {
            Model = model;
            // Set before any wrapper exists, because rename handling reads the group through this
            // property.
            ComponentGroup = cgvm;
            // The row listens to its own changes as well, but the generic check in the handler
            // ignores them.
            PropertyChanged += NotifyPropertyChanged;
        }
    }
}
