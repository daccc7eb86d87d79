/*
 * Base for bindable models: subclasses call RaisePropertyChanged with a property name, and nothing
 * happens when no listener is attached.
 */
using System.ComponentModel;

namespace Ixtelin.GameCaster.Common.Models
{
    public class ObservableObjectBase : INotifyPropertyChanged
    {      
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;        
    }
}
