/*
 * Derived types call OnPropertyChanged with a property name to raise PropertyChanged; nothing is
 * raised while no handler is attached.
 */
using System.ComponentModel;

namespace Elmetor.Ops.CashManagement
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
