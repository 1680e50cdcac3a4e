using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Belroza.Model.General
{
    /// <summary>
    /// A model whose bound views follow its changes, for values that the price hub updates.
    /// </summary>
    public abstract class BindableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
