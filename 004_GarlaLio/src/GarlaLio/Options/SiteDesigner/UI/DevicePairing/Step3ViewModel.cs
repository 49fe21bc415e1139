/*
 * Holds the state for step three of device pairing: the list of devices to pair and a label
 * counting how many have a selected device. Replacing either property raises PropertyChanged.
 * Selection changes don't refresh the label, so UpdateDevicesPairedLabel must be called
 * afterwards.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GarlaLio.Properties;

namespace GarlaLio.Options.SiteDesigner.UI.DevicePairing
{
    internal class Step3ViewModel : INotifyPropertyChanged
    {
        private string devicesPairedLabel;
        /// <summary>
        /// Starts non-null and the setter ignores null, so DevicesToPair can always be enumerated.
        /// </summary>
        private List<DeviceToPairViewModel> items = new List<DeviceToPairViewModel>();

        public Step3ViewModel()
        {

        }

        public event PropertyChangedEventHandler PropertyChanged;

        public List<DeviceToPairViewModel> DevicesToPair
        {
            get
            {
                return items;
            }

            set
            {
                if (value != null)
                {
                    items = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DevicesToPair"));
                }
            }
        }

        public string DevicesPairedLabel
        {
            get
            {
                return devicesPairedLabel;
            }

            set
            {
                if (value != null)
                {
                    devicesPairedLabel = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DevicesPairedLabel"));
                }
            }
        }

        public void UpdateDevicesPairedLabel()
        {
            // With an empty list, the label keeps its previous value.
            if (DevicesToPair.Any())
            {
                // The total is the first item's candidate count, not the item count. With three
                // items, two of them having a selected device, and five candidates on the first,
                // the label gets 2 and 5.
                var totalCount = DevicesToPair.First().CandidateDevices.Count;
                var pairedCount = DevicesToPair.Where(dp => dp.SelectedSdDevice != null).Count();

                this.DevicesPairedLabel = string.Format(Resources.SiteDesignerPairedDevicesLabel, pairedCount, totalCount);
            }
        }
    }
}
