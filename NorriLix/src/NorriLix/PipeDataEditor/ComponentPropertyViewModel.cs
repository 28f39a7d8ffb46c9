/*
 * Holds one editable field of a network part: the current Value, the SavedValue last read from the
 * drawing, and a Modified flag that is recomputed whenever either of them is set. Every change is
 * announced through PropertyChanged, and the handler passed to the constructor is the owner's
 * listener, which turns these notices into save state.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NorriLix.PipeDataEditor
{
    public class ComponentPropertyViewModel<T> : INotifyPropertyChanged
    {
        private readonly ComponentViewModel _parent;
        private bool _modified;
        private string _name;
        private T _savedValue;
        private T _value;
        /// <summary>
        /// True only while the constructor runs, so Modified stays false while Value and SavedValue
        /// are first filled; after that it is false for good.
        /// </summary>
        private readonly bool _isInitializing = true;
        public bool Modified
        {
            get
            {
                return _modified;
            }
            set
            {
                // Raises a notice on every set, even when the flag keeps its value, so the owner
                // rechecks its save state each time.
                _modified = value;
                OnPropertyChanged(nameof(Modified));
            }
        }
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
        public T SavedValue
        {
            get
            {
                return _savedValue;
            }
            set
            {
                _savedValue = value;
                Modified = IsModified();
            }
        }
        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                Modified = IsModified();
                OnPropertyChanged("Value");
            }
        }
        private bool IsModified()
        {
            if (_isInitializing)
                return false;
            else
                return !EqualityComparer<T>.Default.Equals(Value, SavedValue);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ComponentPropertyViewModel(ComponentViewModel cvm, string name, T value, PropertyChangedEventHandler handler)
        {
            Name = name;
            Value = value;
            SavedValue = value;
            _parent = cvm;
            _isInitializing = false;
            // The handler is attached last, so the Name, Value and Modified notices raised during
            // construction never reach it.
            if (handler != null)
                PropertyChanged += handler;
        }
    }
}
