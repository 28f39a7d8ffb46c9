/*
 * Presents one pipe or structure from a pipe network as a set of editable field wrappers and
 * tracks whether any of them need saving. Create reads the part from the drawing and wraps each
 * value, giving every wrapper NotifyPropertyChanged as its listener. That handler turns wrapper
 * changes into SaveNeeded, runs a duplicate-name check with a rename prompt when the name is
 * edited, and re-raises all other changes under the field's own property name. After values are
 * written back, UpdateComponentOldValues refreshes the saved values so that the modified flags
 * clear.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CydeVio.PipeDataManager
{
    public class ComponentViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used to open drawing objects by id and to look up names, styles, surfaces and alignments
        /// while building and refreshing this view model.
        /// </summary>
        protected IModel Model;
        private Part _component;
        private bool _isSelected;
        private bool _saveNeeded;
        public ComponentGroupViewModel ComponentGroup { get; set; }
        public Part Component
        {
            get
            {
                return _component;
            }
            set
            {
                _component = value;
                OnPropertyChanged("Component");
            }
        }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// True while at least one wrapped field differs from its saved value.
        /// NotifyPropertyChanged keeps it current from the fields' Modified notices.
        /// </summary>
        public bool SaveNeeded
        {
            get
            {
                return _saveNeeded;
            }
            set
            {
                _saveNeeded = value;
                OnPropertyChanged("SaveNeeded");
            }
        }
        /// <summary>
        /// Each field below is a wrapper built in Create. Fields that do not apply to the part type
        /// stay null: for example, Rim on a pipe or StartInvert on a structure.
        /// </summary>
        private ComponentPropertyViewModel<string> _name;
        public ComponentPropertyViewModel<string> Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }
        private ComponentPropertyViewModel<string> _actualStartMh;
        public ComponentPropertyViewModel<string> ActualStartMh
        {
            get { return _actualStartMh; }
            set { _actualStartMh = value; OnPropertyChanged("ActualStartMh"); }
        }
        private ComponentPropertyViewModel<string> _actualEndMh;
        public ComponentPropertyViewModel<string> ActualEndMh
        {
            get { return _actualEndMh; }
            set { _actualEndMh = value; OnPropertyChanged("ActualEndMh"); }
        }
        private ComponentPropertyViewModel<string> _startMh;
        public ComponentPropertyViewModel<string> StartMh
        {
            get { return _startMh; }
            set { _startMh = value; OnPropertyChanged("StartMh"); }
        }
        private ComponentPropertyViewModel<string> _endMh;
        public ComponentPropertyViewModel<string> EndMh
        {
            get { return _endMh; }
            set { _endMh = value; OnPropertyChanged("EndMh"); }
        }
        private ComponentPropertyViewModel<double> _startInvert;
        public ComponentPropertyViewModel<double> StartInvert
        {
            get { return _startInvert; }
            set { _startInvert = value; OnPropertyChanged("StartInvert"); }
        }
        private ComponentPropertyViewModel<double> _endInvert;
        public ComponentPropertyViewModel<double> EndInvert
        {
            get { return _endInvert; }
            set { _endInvert = value; OnPropertyChanged("EndInvert"); }
        }
        private ComponentPropertyViewModel<double?> _nodeDrop;
        public ComponentPropertyViewModel<double?> NodeDrop
        {
            get { return _nodeDrop; }
            set { _nodeDrop = value; OnPropertyChanged("NodeDrop"); }
        }
        private ComponentPropertyViewModel<double> _length;
        public ComponentPropertyViewModel<double> Length
        {
            get { return _length; }
            set { _length = value; OnPropertyChanged("Length"); }
        }
        private ComponentPropertyViewModel<double> _slope;
        public ComponentPropertyViewModel<double> Slope
        {
            get { return _slope; }
            set { _slope = value; OnPropertyChanged("Slope"); }
        }
        private ComponentPropertyViewModel<string> _partDescription;
        public ComponentPropertyViewModel<string> PartDescription
        {
            get { return _partDescription; }
            set { _partDescription = value; OnPropertyChanged("PartDescription"); }
        }
        private ComponentPropertyViewModel<double> _diameter;
        public ComponentPropertyViewModel<double> Diameter
        {
            get { return _diameter; }
            set { _diameter = value; OnPropertyChanged("Diameter"); }
        }
        private ComponentPropertyViewModel<ObservableCollection<double>> _diameters;
        public ComponentPropertyViewModel<ObservableCollection<double>> Diameters
        {
            get { return _diameters; }
            set { _diameters = value; OnPropertyChanged("Diameters"); }
        }
        private ComponentPropertyViewModel<double> _size;
        public ComponentPropertyViewModel<double> Size
        {
            get { return _size; }
            set { _size = value; OnPropertyChanged("Size"); }
        }
        private ComponentPropertyViewModel<ObservableCollection<double>> _sizes;
        public ComponentPropertyViewModel<ObservableCollection<double>> Sizes
        {
            get { return _sizes; }
            set { _sizes = value; OnPropertyChanged("Sizes"); }
        }
        private ComponentPropertyViewModel<string> _description;
        public ComponentPropertyViewModel<string> Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
        private ComponentPropertyViewModel<string> _style;
        public ComponentPropertyViewModel<string> Style
        {
            get { return _style; }
            set { _style = value; OnPropertyChanged("Style"); }
        }
        private ComponentPropertyViewModel<ObservableCollection<string>> _styles;
        public ComponentPropertyViewModel<ObservableCollection<string>> Styles
        {
            get { return _styles; }
            set { _styles = value; OnPropertyChanged("Styles"); }
        }
        private ComponentPropertyViewModel<string> _surface;
        public ComponentPropertyViewModel<string> Surface
        {
            get { return _surface; }
            set { _surface = value; OnPropertyChanged("Surface"); }
        }
        private ComponentPropertyViewModel<ObservableCollection<string>> _surfaces;
        public ComponentPropertyViewModel<ObservableCollection<string>> Surfaces
        {
            get { return _surfaces; }
            set { _surfaces = value; OnPropertyChanged("Surfaces"); }
        }
        private ComponentPropertyViewModel<string> _alignment;
        public ComponentPropertyViewModel<string> Alignment
        {
            get { return _alignment; }
            set { _alignment = value; OnPropertyChanged("Alignment"); }
        }
        private ComponentPropertyViewModel<ObservableCollection<string>> _alignments;
        public ComponentPropertyViewModel<ObservableCollection<string>> Alignments
        {
            get { return _alignments; }
            set { _alignments = value; OnPropertyChanged("Alignments"); }
        }
        private ComponentPropertyViewModel<double> _rim;
        public ComponentPropertyViewModel<double> Rim
        {
            get { return _rim; }
            set { _rim = value; OnPropertyChanged("Rim"); }
        }
        private ComponentPropertyViewModel<double> _sumpDepth;
        public ComponentPropertyViewModel<double> SumpDepth
        {
            get { return _sumpDepth; }
            set { _sumpDepth = value; OnPropertyChanged("SumpDepth"); }
        }
        private ComponentPropertyViewModel<double> _depth;
        public ComponentPropertyViewModel<double> Depth
        {
            get { return _depth; }
            set { _depth = value; OnPropertyChanged("Depth"); }
        }

        /// <summary>
        /// Reads the part back from the drawing and copies its current values into each wrapper's
        /// SavedValue, so every Modified flag is recomputed against the stored state. Fields whose
        /// edited Value now matches clear their flag, and through NotifyPropertyChanged they also
        /// clear SaveNeeded. Requires Component to be set and the wrappers for this kind of part to
        /// exist.
        /// </summary>
        public void UpdateComponentOldValues(string surfaceName = "", string alignName = "")
        {
            Part component = Model.OpenObject(Component.Id, OpenMode.ForWrite) as Part;
            Name.SavedValue = component.Name;
            Description.SavedValue = component.Description;
            PartDescription.SavedValue = component.PartDescription;
            // surfaceName and alignName are optional arguments so it can be told whether the user did manually
            // update the refsurfacename or refalignmentname. Reading the value directly from the field in the 
            // viewmodel would return either the actual name or the new value even
            // if the user did not press enter or click off the value
            if (!string.IsNullOrEmpty(surfaceName))
            {
                Surface.SavedValue = surfaceName;
            }
            else
            {
                Surface.SavedValue = component.RefSurfaceName;
            }
            if (!string.IsNullOrEmpty(alignName))
            {
                Alignment.SavedValue = alignName;
            }
            else
            {
                Alignment.SavedValue = component.RefAlignmentName;
            }
            Style.SavedValue = component.StyleName;
            if (component is Pipe)
            {
                Pipe p = component as Pipe;
                // Cleared first so that an end with no structure attached keeps an empty saved
                // name rather than a stale one.
                if (StartMh != null)
                    StartMh.SavedValue = "";
                if (EndMh != null)
                    EndMh.SavedValue = "";
                // Start and end follow the flow direction. With flow from end to start, the
                // structure at the pipe's own start point is saved as EndMh, and the reverse for
                // the other end.
                if (p.FlowDirection == FlowDirectionType.StartToEnd)
                {
                    if (!p.StartStructureId.IsNull)
                    {
                        StartMh.SavedValue = (Model.OpenObject(p.StartStructureId, OpenMode.ForRead) as Structure).Name;
                        // The invert is the centreline height less half the inner height; for
                        // example, Z 10.50 with InnerHeight 0.30 gives 10.35.
                        StartInvert.SavedValue = p.StartPoint.Z - (p.InnerHeight * 0.5);
                    }
                    if (!p.EndStructureId.IsNull)
                    {
                        EndMh.SavedValue = (Model.OpenObject(p.EndStructureId, OpenMode.ForRead) as Structure).Name;
                        EndInvert.SavedValue = p.EndPoint.Z - (p.InnerHeight * 0.5);
                    }
                }
                else
                {
                    if (!p.StartStructureId.IsNull)
                    {
                        EndMh.SavedValue = (Model.OpenObject(p.StartStructureId, OpenMode.ForRead) as Structure).Name;
                        EndInvert.SavedValue = p.StartPoint.Z - (p.InnerHeight * 0.5);
                    }
                    if (!p.EndStructureId.IsNull)
                    {
                        StartMh.SavedValue = (Model.OpenObject(p.EndStructureId, OpenMode.ForRead) as Structure).Name;
                        StartInvert.SavedValue = p.EndPoint.Z - (p.InnerHeight * 0.5);
                    }
                }

                //the correct pipe size is based off of what inner height is
                Size.SavedValue = p.InnerHeight * 1000;
            }
            else if (component is Structure)
            {
                Structure s = component as Structure;
                Rim.SavedValue = s.RimElevation;
                SumpDepth.SavedValue = s.SumpDepth;
                // Depth is created only for ECC structures (see Create), so other types must skip
                // it here.
                if (s.PartType == PartType.ECC)
                    Depth.SavedValue = s.RimToSumpHeight;
            }
        }
        /// <summary>
        /// Listens to every wrapper and also to this object's own PropertyChanged. It finds which
        /// property holds the sender by comparing references over all public properties. On a
        /// Modified change it updates SaveNeeded. On any other change from the Name wrapper it
        /// checks for duplicate names. Otherwise it re-raises the change under the owning
        /// property's name so that bindings on this object refresh.
        /// </summary>
        public void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the wrappers are generic. Events raised by this object itself, including the
            // ones re-raised at the end, are ignored here, which stops the re-raise from looping
            // back.
            if (sender.GetType().IsGenericType)
            {
                string name = "";
                // If no property holds the sender, name stays empty and only the Modified branch
                // can act.
                foreach (PropertyInfo prop in GetType().GetProperties())
                {
                    if (prop.GetValue(this) == sender)
                    {
                        name = prop.Name;
                        break;
                    }
                }
                if (e.PropertyName.Equals("Modified"))
                {
                    bool modified = (bool)sender.GetType().GetProperty("Modified").GetValue(sender);
                    if (modified)
                    {
                        // Any single modified field is enough to require a save.
                        SaveNeeded = true;
                        if (sender.ToString() == "StartInvert")
                        {
                            //it's needed to adjust pipes and their structures, only need to save one group since the pipe group will be saved when saving the group
                            //the more efficient way to do this would be to not re-save the pipe group but doing the calculations here is easier
                            //so we just re-save the pipe group
                            MainViewModel vm = new MainViewModel((Model)Model);
                            vm.SaveGroup();
                        }
                    }
                    else
                    {
                        // A field has just become unmodified, so SaveNeeded stays true only if
                        // some other wrapper is still modified. Null wrappers for fields this part
                        // type lacks are skipped.
                        SaveNeeded = false;
                        PropertyInfo[] thisProps = GetType().GetProperties();
                        foreach (PropertyInfo prop in thisProps)
                        {
                            object propObject = prop.GetValue(this);
                            if (propObject == null)
                                continue;
                            if (propObject.GetType().IsGenericType && (bool)propObject.GetType().GetProperty("Modified").GetValue(propObject))
                            {
                                SaveNeeded = true;
                                break;
                            }
                        }
                    }
                }
                else if (name.Equals("Name"))
                {
                    //CHECK IF NAME ALREADY EXISTS IN THE GROUP AND IN THE FILE
                    ComponentGroupViewModel cgvm = null;
                    // Relies on the group's Items holding the pipe group at index 0 and the
                    // structure group at index 1. For any other type, cgvm stays null and no name
                    // check runs.
                    if (ComponentGroup.Type == ComponentType.Pipe)
                        cgvm = ComponentGroup.Group.Items[0] as ComponentGroupViewModel;
                    else if (ComponentGroup.Type == ComponentType.Structure)
                        cgvm = ComponentGroup.Group.Items[1] as ComponentGroupViewModel;
                    if (cgvm != null)
                    {
                        string newName = Name.Value;
                        string oldName = Name.Value;
                        int count = 0;
                        // Adds numbered suffixes until the name is free both in the group (checked
                        // with this view model passed in) and in the drawing's network, where the
                        // part's own saved name counts as free. For example, if 'MH1' is taken it
                        // becomes 'MH1 - (1)', and if that is taken too it becomes 'MH1 - (2)'. The
                        // suffix is always added to the typed name, not to the last attempt.
                        while (cgvm.NameExists(newName, this) || newName != Name.SavedValue && Model.NameExists(newName, Component.GetType(), cgvm.Network))
                        {
                            newName = oldName + " - (" + ++count + ")";
                        }
                        // A count of zero means the typed name was free, so no prompt is shown.
                        if (count > 0)
                        {
                            var args = new MessageBoxDisplayEventArgs();
                            args.Error = Error.ComponentNameAlreadyExists;
                            args.Parameters = new string[] { newName };
                            // The main view model shows the message. If the handler sets Cancel in
                            // the args, the edit rolls back to the saved name.
                            cgvm.Vm.OnMessageBoxDisplayRequest(args);
                            if (args.Cancel)
                            {
                                // Resetting Value raises a new notice, so this handler runs again
                                // for the restored name.
                                Name.Value = Name.SavedValue;
                                return;
                            }
                        }
                        if (!newName.Equals(Name.Value))
                            Name.Value = newName;
                        if (Component is Structure)
                            (ComponentGroup.Group.Items[0] as ComponentGroupViewModel).UpdateStructureNameOnPipe(newName, Name.SavedValue);
                    }
                }
                else
                {
                    // For example, a change to Style.Value is re-raised as 'Style' on this object.
                    OnPropertyChanged(name);
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Builds the view model for a pipe or a structure. Each field shown is wrapped with its
        /// current drawing value as both Value and SavedValue, with NotifyPropertyChanged as its
        /// listener. Returns null for an object that is not a Part, or for a Part of any other
        /// kind. Fields that belong only to pipes or only to structures are left null for the other
        /// type.
        /// </summary>
        public static ComponentViewModel Create(DBObject component, IModel model, ComponentGroupViewModel cgvm)
        {
            Part p = component as Part;
            if (p == null)
                return null;
            ComponentViewModel cvm = new ComponentViewModel(model, cgvm);
            cvm.Component = component as Part;
            cvm.Name = new ComponentPropertyViewModel<string>(cvm, "Name", (component as Part).Name, cvm.NotifyPropertyChanged);
            cvm.Alignment = new ComponentPropertyViewModel<string>(cvm, "Alignment", p.RefAlignmentName, cvm.NotifyPropertyChanged);
            cvm.Alignments = new ComponentPropertyViewModel<ObservableCollection<string>>(cvm, "Alignments", new ObservableCollection<string>(cvm.Model.GetAlignmentNames()), cvm.NotifyPropertyChanged);
            cvm.Surface = new ComponentPropertyViewModel<string>(cvm, "Surface", p.RefSurfaceName, cvm.NotifyPropertyChanged);
            cvm.Surfaces = new ComponentPropertyViewModel<ObservableCollection<string>>(cvm, "Surfaces", new ObservableCollection<string>(cvm.Model.GetSurfaceNames()), cvm.NotifyPropertyChanged);
            cvm.Description = new ComponentPropertyViewModel<string>(cvm, "Description", p.Description, cvm.NotifyPropertyChanged);
            cvm.PartDescription = new ComponentPropertyViewModel<string>(cvm, "PartDescription", p.PartDescription, cvm.NotifyPropertyChanged);
            if (component is Pipe)
            {
                Pipe pipe = component as Pipe;
                // When either end yields no structure, the null checks below leave that end's name
                // field uncreated.
                Structure startStructure = cvm.Model.OpenObject(pipe.StartStructureId, OpenMode.ForRead) as Structure;
                Structure endStructure = cvm.Model.OpenObject(pipe.EndStructureId, OpenMode.ForRead) as Structure;
                // As in UpdateComponentOldValues, names and inverts follow the flow direction, so
                // for end-to-start flow the pipe's end point gives StartInvert.
                if (pipe.FlowDirection == FlowDirectionType.EndToStart)
                {
                    if (startStructure != null)
                        cvm.EndMh = new ComponentPropertyViewModel<string>(cvm, "EndMh", startStructure.Name, cvm.NotifyPropertyChanged);
                    if (endStructure != null)
                        cvm.StartMh = new ComponentPropertyViewModel<string>(cvm, "StartMh", endStructure.Name, cvm.NotifyPropertyChanged);
                    cvm.StartInvert = new ComponentPropertyViewModel<double>(cvm, "StartInvert", pipe.EndPoint.Z - (pipe.InnerHeight * 0.5), cvm.NotifyPropertyChanged);
                    cvm.EndInvert = new ComponentPropertyViewModel<double>(cvm, "EndInvert", pipe.StartPoint.Z - (pipe.InnerHeight * 0.5), cvm.NotifyPropertyChanged);
                }
                else
                {
                    if (startStructure != null)
                        cvm.StartMh = new ComponentPropertyViewModel<string>(cvm, "StartMh", startStructure.Name, cvm.NotifyPropertyChanged);
                    if (endStructure != null)
                        cvm.EndMh = new ComponentPropertyViewModel<string>(cvm, "EndMh", endStructure.Name, cvm.NotifyPropertyChanged);
                    cvm.StartInvert = new ComponentPropertyViewModel<double>(cvm, "StartInvert", pipe.StartPoint.Z - (pipe.InnerHeight * 0.5), cvm.NotifyPropertyChanged);
                    cvm.EndInvert = new ComponentPropertyViewModel<double>(cvm, "EndInvert", pipe.EndPoint.Z - (pipe.InnerHeight * 0.5), cvm.NotifyPropertyChanged);
                }
                // Each pair supplies a diameter choice (first item) and a size choice (second
                // item) for this pipe.
                List<(double, double)> sizes = PipeTools.GetPipeSizes(pipe);
                double[] diameters = sizes.Select(size => size.Item1).ToArray();
                double[] pipeSizes = sizes.Select(size => size.Item2).ToArray();
                string[] partLists = Functions.GetPartLists().Select(x => x.Name).ToArray();
                // The node drop always starts at 0, not at a value read from the drawing.
                cvm.NodeDrop = new ComponentPropertyViewModel<double?>(cvm, "NodeDrop", 0, cvm.NotifyPropertyChanged);
                cvm.Length = new ComponentPropertyViewModel<double>(cvm, "Length", pipe.Length2DCenterToCenter, cvm.NotifyPropertyChanged);
                // Scaled by 100, so a slope of 0.015 shows as 1.5.
                cvm.Slope = new ComponentPropertyViewModel<double>(cvm, "Slope", pipe.Slope * 100, cvm.NotifyPropertyChanged);
                cvm.Size = new ComponentPropertyViewModel<double>(cvm, "Size", pipe.InnerHeight * 1000, cvm.NotifyPropertyChanged);
                // When width equals inner height, Diameter is 0 and has no choices. Otherwise the
                // width, scaled by 1000, is shown with the diameter choices from the size list.
                if (pipe.InnerDiameterOrWidth == pipe.InnerHeight)
                {
                    cvm.Diameter = new ComponentPropertyViewModel<double>(cvm, "Diameter", 0, cvm.NotifyPropertyChanged);
                    cvm.Diameters = new ComponentPropertyViewModel<ObservableCollection<double>>(cvm, "Diameters", new ObservableCollection<double>(new double[] { }), cvm.NotifyPropertyChanged);
                }
                else
                {
                    cvm.Diameter = new ComponentPropertyViewModel<double>(cvm, "Diameter", pipe.InnerDiameterOrWidth * 1000, cvm.NotifyPropertyChanged);
                    cvm.Diameters = new ComponentPropertyViewModel<ObservableCollection<double>>(cvm, "Diameters", new ObservableCollection<double>(diameters), cvm.NotifyPropertyChanged);
                }
                cvm.Sizes = new ComponentPropertyViewModel<ObservableCollection<double>>(cvm, "Sizes", new ObservableCollection<double>(pipeSizes), cvm.NotifyPropertyChanged);
                cvm.Style = new ComponentPropertyViewModel<string>(cvm, "Style", pipe.StyleName, cvm.NotifyPropertyChanged);
                cvm.Styles = new ComponentPropertyViewModel<ObservableCollection<string>>(cvm, "Styles", new ObservableCollection<string>((cvm.Model.GetStyleNames(ComponentType.Pipe))), cvm.NotifyPropertyChanged);
            }
            else if (component is Autodesk.Civil.DatabaseServices.Structure)
            {
                Structure structure = component as Structure;
                cvm.Style = new ComponentPropertyViewModel<string>(cvm, "Style", structure.StyleName, cvm.NotifyPropertyChanged);
                cvm.Rim = new ComponentPropertyViewModel<double>(cvm, "Rim", structure.RimElevation, cvm.NotifyPropertyChanged);
                cvm.SumpDepth = new ComponentPropertyViewModel<double>(cvm, "SumpDepth", structure.SumpDepth, cvm.NotifyPropertyChanged);
                // Depth is created only for ECC structures and stays null for the others;
                // UpdateComponentOldValues checks the same condition.
                if (structure.PartType == PartType.ECC)
                    cvm.Depth = new ComponentPropertyViewModel<double>(cvm, "Depth", structure.RimToSumpHeight, cvm.NotifyPropertyChanged);
                cvm.Style = new ComponentPropertyViewModel<string>(cvm, "Style", structure.StyleName, cvm.NotifyPropertyChanged);
                cvm.Styles = new ComponentPropertyViewModel<ObservableCollection<string>>(cvm, "Styles", new ObservableCollection<string>((cvm.Model.GetStyleNames(ComponentType.Structure))), cvm.NotifyPropertyChanged);
            }
            else
                return null;
            return cvm;
        }
        /// <summary>
        /// Private, so instances come only from Create, which fills in the fields. Subscribing to
        /// its own PropertyChanged sends those events to NotifyPropertyChanged, where the
        /// generic-type check drops them.
        /// </summary>
        private ComponentViewModel(IModel model, ComponentGroupViewModel cgvm)
        {
            Model = model;
            ComponentGroup = cgvm;
            this.PropertyChanged += new PropertyChangedEventHandler(NotifyPropertyChanged);
        }
    }
}
