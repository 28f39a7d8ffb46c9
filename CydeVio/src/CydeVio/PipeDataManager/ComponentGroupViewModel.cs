/*
 * Keeps the invert levels, slopes and drops of an ordered list of pipe components consistent after
 * one of them is edited, and checks and passes on component names within a group of pipes or
 * structures. A change on any component reaches NotifyComponentPropertyChanged. For pipe groups,
 * the edit mode on the main view model then picks the recalculation: rederive every slope and
 * drop, or walk downstream or upstream from the edited pipe. List order is flow order, so index
 * i+1 is the next pipe downstream. Save-related changes are passed on through SaveCheckRequested.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace CydeVio.PipeDataManager
{
    public class ComponentGroupViewModel : TreeViewModelBase
    {
        private GroupViewModel _group;
        private ComponentType _type;
        /// <summary>
        /// Set while a recalculation writes component values, so the change notifications those
        /// writes may raise return early instead of starting another pass.
        /// </summary>
        private bool _isUpdating;

        private ObservableCollection<ComponentViewModel> _components;
        public Network Network;

        public GroupViewModel Group
        {
            get { return _group; }
            set
            {
                _group = value;
                OnPropertyChanged("Group");
            }
        }

        public ComponentType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        public ObservableCollection<ComponentViewModel> Components
        {
            get { return _components; }
            set
            {
                _components = value;
                OnPropertyChanged("Components");
            }
        }

        /// <summary>
        /// Holds each slope fixed and pushes levels down the list from the edited pipe. Example:
        /// start 100, length 50, slope 2 (percent) gives end 99; with a drop of 0.1 the next pipe
        /// starts at 98.9.
        /// </summary>
        private void UpdateDownstream(int ind)
        {
            for (int i = ind; i < Components.Count; i++)
            {
                Components[i].EndInvert.Value = Components[i].StartInvert.Value - (Components[i].Length.Value * Components[i].Slope.Value / 100.0);
                if (i < Components.Count - 1 && (Components[i].NodeDrop != null))
                {
                    Components[i + 1].StartInvert.Value = Components[i].EndInvert.Value - (double)Components[i].NodeDrop.Value;
                }
            }
            // The loop never changes the edited pipe's own start, so the drop into it from the
            // previous pipe is recomputed to absorb the edit.
            if (ind > 0)
            {
                Components[ind - 1].NodeDrop.Value = Components[ind - 1].EndInvert.Value - Components[ind].StartInvert.Value;
            }
        }

        /// <summary>
        /// Mirror of UpdateDownstream: holds slopes fixed and raises start levels from the edited
        /// pipe back to the first. Example: end 99, length 50, slope 2 gives start 100.
        /// </summary>
        private void UpdateUpstream(int ind)
        {
            for (int i = ind; i >= 0; i--)
            {
                Components[i].StartInvert.Value = Components[i].EndInvert.Value + (Components[i].Length.Value * Components[i].Slope.Value / 100.0);
                if (i > 0 && (Components[i - 1].NodeDrop != null))
                {
                    Components[i - 1].EndInvert.Value = Components[i].StartInvert.Value + (double)Components[i - 1].NodeDrop.Value;
                }
            }
            // The edited pipe's end is not moved by the loop, so its drop to the next pipe's start
            // is recomputed.
            if (ind < Components.Count - 1)
            {
                Components[ind].NodeDrop.Value = Components[ind].EndInvert.Value - Components[ind + 1].StartInvert.Value;
            }
        }

        /// <summary>
        /// Slope is the percent fall over length. Example: start 100, end 99, length 50 gives 2.
        /// </summary>
        private void RecalculateSlopes()
        {
            for (int i = 0; i < Components.Count; i++)
            {
                Components[i].Slope.Value = ((Components[i].StartInvert.Value - Components[i].EndInvert.Value) / Components[i].Length.Value) * 100.0;
            }
        }

        private void RecalculateDrops()
        {
            for (int i = 0; i < Components.Count - 1; i++)
            {
                Components[i].NodeDrop.Value = Components[i].EndInvert.Value - Components[i + 1].StartInvert.Value;
            }
            // The last pipe has no downstream neighbour in the list, so its drop is cleared to
            // null.
            if (Components.Count > 0) Components[Components.Count - 1].NodeDrop.Value = null;
        }

        /// <summary>
        /// Throws if the component's kind does not match the group's type. A name counts as taken
        /// when another component, compared by reference, has it as either its current or its saved
        /// name.
        /// </summary>
        public bool NameExists(string name, ComponentViewModel cvm)
        {
            if ((Type == ComponentType.Pipe && cvm.Component is Structure)
                || (Type == ComponentType.Structure && cvm.Component is Pipe))
                throw new SystemException("Component group type does not match component type");

            return Components.Any(component => (component.Name.Value.Equals(name) || component.Name.SavedValue.Equals(name)) && !ReferenceEquals(component, cvm));
        }

        /// <summary>
        /// Only pipe groups hold structure references. A match uses the saved name, so pipes still
        /// pointing at the structure's stored name receive its new name.
        /// </summary>
        public void UpdateStructureNameOnPipe(string name, string savedName)
        {
            if (Type != ComponentType.Pipe) return;
            foreach (ComponentViewModel comp in Components)
            {
                if (comp.StartMh != null && comp.StartMh.SavedValue.Equals(savedName))
                    comp.StartMh.Value = name;
                if (comp.EndMh != null && comp.EndMh.SavedValue.Equals(savedName))
                    comp.EndMh.Value = name;
            }
        }

        public void NotifyComponentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignored while the main view model initializes or a recalculation is running.
            if (!(sender is ComponentViewModel) || _isUpdating || Vm.IsInitializing) return;
            if (e.PropertyName.Equals("IsSelected")) return;
            if (e.PropertyName.Equals("SaveNeeded"))
            {
                SaveCheckRequested?.Invoke(this, new EventArgs());
                return;
            }
            ComponentViewModel cvm = sender as ComponentViewModel;
            if (Type == ComponentType.Pipe)
            {
                int ind = Components.IndexOf(cvm);
                // A sender not held in this group's list is ignored.
                if (ind < 0) return;
                _isUpdating = true;
                switch (Vm.SelectedEditMode)
                {
                    case EditMode.None:
                        RecalculateSlopes();
                        RecalculateDrops();
                        break;
                    case EditMode.Downstream:
                        UpdateDownstream(ind);
                        break;
                    case EditMode.Upstream:
                        UpdateUpstream(ind);
                        break;
                }
                _isUpdating = false;
            }
        }

        public event EventHandler SaveCheckRequested;

        /// <summary>
        /// Only Pipe and Structure types get a display name; any other type leaves Name unset.
        /// </summary>
        public ComponentGroupViewModel(IModel model, IMainViewModel vm, Network network, ComponentType type) : base(model, vm)
        {
            switch (type)
            {
                case ComponentType.Pipe:
                    Name = "Pipes";
                    break;
                case ComponentType.Structure:
                    Name = "Structures";
                    break;
            }
            Components = new ObservableCollection<ComponentViewModel>();
            Type = type;
            _isUpdating = false;
            Network = network;
        }
    }
}
