/*
 * Base class for each node in the editor's tree, holding a display name, a selection flag and
 * child nodes. Each setter raises PropertyChanged with the property name, even when the value is
 * unchanged. The constructor subscribes the main view model's NotifyPropertyChanged to the node,
 * which is how a selection made in the tree reaches MainViewModel.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NorriLix.PipeDataEditor
{
    public class TreeViewModelBase : INotifyPropertyChanged
    {
        public Model Model;
        public MainViewModel Vm;

        private string _name;
        private bool _isSelected;
        private ObservableCollection<TreeViewModelBase> _items;

        #region Public Properties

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

        public ObservableCollection<TreeViewModelBase> Items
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

        #endregion // Public Properties

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Public Events

        #region Methods

        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // Methods

        public TreeViewModelBase(Model model, MainViewModel vm)
        {
            Model = model;
            Vm = vm;
            // vm must be non-null because its handler is bound here. The subscription comes before
            // Items is assigned, so that assignment already reaches the main view model, which
            // ignores it.
            PropertyChanged += new PropertyChangedEventHandler(Vm.NotifyPropertyChanged);
            Items = new ObservableCollection<TreeViewModelBase>();
        }
    }
}
