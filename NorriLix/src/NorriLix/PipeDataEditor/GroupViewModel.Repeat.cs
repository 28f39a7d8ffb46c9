/*
 * Tracks whether a group node in the tree has unsaved edits. The node owns two child nodes, pipes
 * first and structures second. It rechecks its state when its own Name changes or when either
 * child raises SaveCheckRequested. Setting SaveNeeded raises its own change notification, which
 * the Name-only handler ignores, so the check never re-enters itself.
 */
using System;
using System.ComponentModel;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace NorriLix.PipeDataEditor
{
    public class GroupViewModel : TreeViewModelBase
    {
        private bool _saveNeeded;

        public bool SaveNeeded
        {
            get { return _saveNeeded; }
            set { _saveNeeded = value; OnPropertyChanged("SaveNeeded"); }
        }

        /// <summary>
        /// Name at the last save. The group counts as renamed whenever Name differs from it, so it
        /// starts equal to the name passed to the constructor.
        /// </summary>
        private string _lastSavedName;
        public string LastSavedName
        {
            get { return _lastSavedName; }
            set { _lastSavedName = value; OnPropertyChanged("LastSavedName"); }
        }

        

        

        public NetworkViewModel NetworkVm { get; set; }
        public Network Network { get; set; }
        public DBObjectCollection AllComponents { get; set; }

        /// <summary>
        /// A name change decides first. Renaming "Main" to "Main2" sets the flag without looking at
        /// components. Renaming it back to "Main" falls through to the component scan, so the flag
        /// clears only if no pipe or structure still needs saving.
        /// </summary>
        public void CheckIfSaveIsNeeded()
        {
            // Check Name
            if (!Name.Equals(LastSavedName))
            {
                SaveNeeded = true;
            }

            // Loop through the component's saveNeeded properties
            else
            {
                // The index order comes from the constructor, which adds the pipe group before the
                // structure group.
                ComponentGroupViewModel pipeGroup = Items[0] as ComponentGroupViewModel;
                ComponentGroupViewModel structGroup = Items[1] as ComponentGroupViewModel;
                foreach (ComponentViewModel comp in pipeGroup.Components)
                {
                    if (comp.SaveNeeded)
                    {
                        SaveNeeded = true;
                        return;
                    }
                }
                foreach (ComponentViewModel comp in structGroup.Components)
                {
                    if (comp.SaveNeeded)
                    {
                        SaveNeeded = true;
                        return;
                    }
                }
                SaveNeeded = false;
            }
        }

        public void NotifyPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            
            switch(e.PropertyName){
                case "Name":
                    CheckIfSaveIsNeeded();
                    break;
                default:
                    break;
                    
            
            };

        }

        public void NotifySaveCheckRequested(object sender, EventArgs e)
        {
            CheckIfSaveIsNeeded();
        }

        public GroupViewModel(Model model, MainViewModel vm, Network network, string groupName) : base(model, vm)
        {
            Model = model;
            this.Vm = vm;
            Network = network;
            Name = groupName;
            LastSavedName = groupName;
            SaveNeeded = false;
            // The handler is attached after Name and LastSavedName are set, so those first
            // assignments do not run the check before the child groups exist.
            PropertyChanged += NotifyPropertyChanged;
            ComponentGroupViewModel pipeGroup = new ComponentGroupViewModel(Model, this.Vm, Network, ComponentType.Pipe);            
            pipeGroup.Group = this;
            ComponentGroupViewModel structGroup = new ComponentGroupViewModel(Model, this.Vm, Network, ComponentType.Structure);
            structGroup.Group = this;
            pipeGroup.SaveCheckRequested += NotifySaveCheckRequested;
            structGroup.SaveCheckRequested += NotifySaveCheckRequested;
            Items.Add(pipeGroup);
            Items.Add(structGroup);
        }
    }
}
