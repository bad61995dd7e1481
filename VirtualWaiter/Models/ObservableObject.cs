using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VirtualWaiter.Models
{
    /// <summary>
    /// Base for bindable objects: raises PropertyChanged for the named property, and Set stores a
    /// value and raises it only when the value changed.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
