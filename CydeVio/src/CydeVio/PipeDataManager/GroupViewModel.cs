/*
 * Tracks whether one named group of pipe-network parts has unsaved edits. The group is a tree node
 * with two child lists, pipes at Items[0] and structures at Items[1], both built in the
 * constructor. It counts as dirty when its current Name differs from LastSavedName or when any
 * pipe or structure reports SaveNeeded. The check reruns when the group's own Name changes,
 * through its PropertyChanged handler, and when either child list raises SaveCheckRequested.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using WinForms = System.Windows.Forms;
using CivNet = Autodesk.Civil.DatabaseServices.Network;

namespace CydeVio.PipeDataManager
{
    public class GroupViewModel : TreeViewModelBase
    {
        private bool _saveNeeded;
        private string _lastSavedName;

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

        public string LastSavedName
        {
            get
            {
                return _lastSavedName;
            }
            set
            {
                _lastSavedName = value;
                OnPropertyChanged("LastSavedName");
            }
        }

        public NetworkViewModel NetworkVm { get; set; }

        public CivNet Network { get; set; }
        /// <summary>
        /// Holds the group's parts as one collection beside the two child lists; it is assigned
        /// from outside, not built here.
        /// </summary>
        public DBObjectCollection AllComponents { get; set; }

        /// <summary>
        /// Stops at the first reason it finds. A renamed group is dirty without looking at its
        /// parts; otherwise pipes and then structures are scanned, and SaveNeeded goes back to
        /// false only when none is flagged. Example: Name "Main" with LastSavedName "Main" and one
        /// flagged structure gives true; with that flag cleared it gives false.
        /// </summary>
        public void CheckIfSaveIsNeeded()
        {
            if (Name.Equals(LastSavedName) == false)
            {
                SaveNeeded = true;
                return;
            }

            // Relies on the constructor's order: index 0 is the pipe list and index 1 the
            // structure list.
            ComponentGroupViewModel pipeGroup = Items[0] as ComponentGroupViewModel;
            ComponentGroupViewModel structureGroup = Items[1] as ComponentGroupViewModel;

            foreach (ComponentViewModel pipe in pipeGroup.Components)
            {
                if (pipe.SaveNeeded == true)
                {
                    SaveNeeded = true;
                    return;
                }
            }

            foreach (ComponentViewModel structure in structureGroup.Components)
            {
                if (structure.SaveNeeded == true)
                {
                    SaveNeeded = true;
                    return;
                }
            }

            SaveNeeded = false;
        }

        /// <summary>
        /// Only a Name change triggers a recheck. SaveNeeded and LastSavedName changes also pass
        /// through here but are ignored, so setting them cannot loop back into the check.
        /// </summary>
        public void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string eventName = e.PropertyName;

            switch (eventName)
            {
                case "Name":
                    CheckIfSaveIsNeeded();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Either component list raises this, so a change to any pipe or structure re-evaluates the
        /// whole group.
        /// </summary>
        public void NotifySaveCheckRequested(object sender, EventArgs e)
        {
            CheckIfSaveIsNeeded();
        }

        public GroupViewModel(IModel model, IMainViewModel vm, CivNet network, string groupName) : base(model, vm)
        {
            Model = model;
            Vm = vm;
            Network = network;
            Name = groupName;
            // Name and LastSavedName start equal, so a group loaded or created under this name
            // does not begin dirty.
            LastSavedName = groupName;
            SaveNeeded = false;

            // Hooked after Name is set, so that first assignment does not run the check before the
            // two child lists exist.
            PropertyChanged += new PropertyChangedEventHandler(NotifyPropertyChanged);

            ComponentGroupViewModel pipeList = new ComponentGroupViewModel(Model, Vm, Network, ComponentType.Pipe);
            pipeList.Group = this;
            ComponentGroupViewModel structureList = new ComponentGroupViewModel(Model, Vm, Network, ComponentType.Structure);
            structureList.Group = this;

            pipeList.SaveCheckRequested += NotifySaveCheckRequested;
            structureList.SaveCheckRequested += NotifySaveCheckRequested;

            // The add order fixes the index convention: pipes first, structures second.
            Items.Add(pipeList);
            Items.Add(structureList);
        }
    }
}
