/*
 * A bindable pair of a COM port number and a device name, shown as a list item through ToString.
 */
using Prism.Mvvm;

namespace NorviniaPortal.ViewModels
{
    public class ObservableComPortNumber : BindableBase
    {
        private uint? _comPortNumber;
        public uint? ComPortNumber
        {
            get => _comPortNumber;
            set => SetProperty(ref _comPortNumber, value);
        }

        private string? _deviceName;
        public string? DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        public override string ToString()
        {
            // Port 3 with device name "USB Serial" gives "COM3: USB Serial"; with no port number
            // the result is empty, whatever the name.
            return ComPortNumber.HasValue ? $"COM{ComPortNumber}: {DeviceName}" : string.Empty;
        }
    }
}
