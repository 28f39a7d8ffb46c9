/*
 * Base tree node holding the shared model and main view model, a display name, a selection flag
 * and the child nodes. Setting Name, IsSelected or Items raises PropertyChanged. The constructor
 * subscribes the main view model's NotifyPropertyChanged to each node, so every change on any node
 * reaches the main view model.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CydeVio.PipeDataManager
{
    public class TreeViewModelBase : INotifyPropertyChanged
    {
        public IModel Model;
        public IMainViewModel Vm;
        private string _name;
        private bool _isSelected;
        private ObservableCollection<TreeViewModelBase> _items;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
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
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public ObservableCollection<TreeViewModelBase> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Because of [CallerMemberName], a call with no argument passes the name of the calling
        /// property.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public TreeViewModelBase(IModel model, IMainViewModel vm)
        {
            Model = model;
            Vm = vm;
            // The subscription must follow the assignment of Vm. Setting Items afterwards already
            // notifies the main view model of the new empty collection.
            PropertyChanged += Vm.NotifyPropertyChanged;
            Items = new ObservableCollection<TreeViewModelBase>();
        }
    }
}
