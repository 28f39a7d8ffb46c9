/*
 * Wraps one editable value of a component, keeping the value shown for editing beside its last
 * saved value and raising Modified whenever the two differ. Changes are reported through
 * PropertyChanged to a handler the owner passes in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CydeVio.PipeDataManager
{
    public class ComponentPropertyViewModel<T> : INotifyPropertyChanged
    {
        private readonly ComponentViewModel _parent;
        /// <summary>
        /// True only during the constructor, so the first assignments of Value and SavedValue leave
        /// Modified false.
        /// </summary>
        private readonly bool _isInitializing = true;
        private bool _modified;
        private string _name;
        private T _savedValue;
        private T _value;

        public bool Modified
        {
            get { return _modified; }
            set
            {
                _modified = value;
                OnPropertyChanged("Modified");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public T SavedValue
        {
            get { return _savedValue; }
            // Raises only Modified, not a change for SavedValue itself.
            set
            {
                _savedValue = value;
                Modified = IsModified();
            }
        }

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Modified = IsModified();
                OnPropertyChanged("Value");
            }
        }

        private bool IsModified()
        {
            return _isInitializing ? false : !EqualityComparer<T>.Default.Equals(Value, SavedValue);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public ComponentPropertyViewModel(ComponentViewModel cvm, string name, T value, PropertyChangedEventHandler handler)
        {
            Name = name;
            Value = value;
            SavedValue = value;
            _parent = cvm;
            _isInitializing = false;
            // Attached after the initial assignments, so building the object sends no
            // notifications to the owner's handler.
            if (handler != null) PropertyChanged += handler;
        }
    }
}
