/*
 * Holds the service's busy flag as a bindable property; a changed IsBusy raises PropertyChanged
 * named "IsBusy", while setting the same value raises nothing.
 */
namespace Ixtelin.GameCaster.Common.Models
{
    public class ServiceStatus : ObservableObjectBase
    {
        public const string IsInitializingPropertyName = "IsBusy";
        bool _IsBusy;
        public bool IsBusy
        {
            get
            {
                return _IsBusy;
            }
            set
            {
                if (_IsBusy == value)
                {
                    return;
                }

                _IsBusy = value;


                RaisePropertyChanged(IsInitializingPropertyName);
            }
        }
    }
}
