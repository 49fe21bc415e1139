/*
 * Holds the rows to pair and a sorted, grouped view over them for the grid, plus a paired-count
 * label and an IsValid flag. InitDevicesToPairView must be given the rows before the grid shows
 * anything. After that, UpdateIsValidState is called on each selection change to raise
 * IsValidChanged and rebuild the label.
 */
namespace GarlaLio.Options.SiteDesigner.UI.DevicePairing
{
    #region Using Directives

    using GarlaLio.Properties;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;

    using Telvonex.OptimizerCommon.Util;

    #endregion Using Directives

    internal class DevicePairingGridViewModel : INotifyPropertyChanged
    {
        private ICollectionView devicesToPairView;
        private string devicesPairedLabel;

        #region Event Handling

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler IsValidChanged;

        #endregion Event Handling

        public List<DeviceToPairViewModel> DevicesToPair { get; private set; } = new List<DeviceToPairViewModel>();

        public DevicePairingGridViewModel()
        {
            // The label reads as zero of zero until rows arrive.
            this.DevicesPairedLabel = string.Format(Resources.SiteDesignerPairedDevicesLabel, 0, 0);
        }

        public ICollectionView DevicesToPairView
        {
            get => this.devicesToPairView;
            private set
            {
                // A null value is ignored, so once set the view never goes back to null.
                if (value != null)
                {
                    this.devicesToPairView = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DevicesToPairView"));
                }
            }
        }

        public bool IsValid
        {
            get
            {
                // Valid as soon as at least one row has a selection; an empty list gives false.
                return this.DevicesToPair.Any(dp => dp.SelectedSdDevice != null);
            }
        }

        public string DevicesPairedLabel
        {
            get => this.devicesPairedLabel;
            set
            {
                if (value != null)
                {
                    this.devicesPairedLabel = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DevicesPairedLabel"));
                }
            }
        }

        public void UpdateIsValidState()
        {
            // The event is invoked without a null check, so a handler must be attached before
            // initialization or any selection change.
            this.IsValidChanged(this, EventArgs.Empty);

            if (this.DevicesToPair.Any())
            {
                // The total is the candidate count of the first row. For example, with 3 of 5 rows
                // chosen and 8 candidates in the first row, the label is formatted with 3 and 8.
                var total = this.DevicesToPair.First().CandidateDevices.Count;
                var paired = this.DevicesToPair.Where(dp => dp.SelectedSdDevice != null).Count();
                this.DevicesPairedLabel = string.Format(Resources.SiteDesignerPairedDevicesLabel, paired, total);
            }
        }

        public void InitDevicesToPairView(List<DeviceToPairViewModel> devicesToPair)
        {
            this.DevicesToPair = devicesToPair;
            var collectionViewSource = new CollectionViewSource { Source = this.DevicesToPair };
            // Rows that have same-model candidates sort first, then by model name. Grouping on
            // Group puts them under the matching and not-matching headers.
            collectionViewSource.SortDescriptions.Add(new SortDescription("HasSameModelCandidates", ListSortDirection.Descending));
            collectionViewSource.SortDescriptions.Add(new SortDescription("Model", ListSortDirection.Ascending));
            collectionViewSource.View.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            collectionViewSource.View.Refresh();

            this.DevicesToPairView = collectionViewSource.View;
            // Computes the label for the new rows at once.
            this.UpdateIsValidState();
        }
    }
}
