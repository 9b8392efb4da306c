/*
 * A bindable MAC address and display name for one adapter entry; the blank first list entry has a
 * null MAC address.
 */
using Prism.Mvvm;

namespace NorviniaPortal.ViewModels
{
    public class ObservableNetworkAdapter : BindableBase
    {

        private string? _macAddress;
        public string? MacAddress
        {
            get => _macAddress;
            set => SetProperty(ref _macAddress, value);
        }

        private string? _name;
        public string? Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public override string ToString()
        {
            // A null name is shown as empty text.
            return Name ?? string.Empty;
        }
    }
}
