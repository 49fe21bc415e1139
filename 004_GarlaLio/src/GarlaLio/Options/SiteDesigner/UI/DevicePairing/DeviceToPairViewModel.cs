/*
 * One row of the pairing grid: a device to pair, its list of candidate design devices and the
 * candidate it has chosen. The candidate view is built on first use. Its filter admits the chosen
 * candidate and same-model candidates, or every candidate when ShowAllDevices is on. It sorts
 * unpaired candidates before paired ones, then by name, and groups them by paired state. The view
 * has to be refreshed after a selection or toggle change: the selection setter does this itself,
 * while toggling relies on the caller.
 */
namespace GarlaLio.Options.SiteDesigner.UI.DevicePairing
{
    #region Using Directives

    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Data;

    using Telvonex.OptimizerCommon.Util;

    using GarlaLio.Properties;
    #endregion Using Directives

    internal class DeviceToPairViewModel : INotifyPropertyChanged
    {
        private ICollectionView candidateView;
        private CandidateDevice selectedDevice;
        private bool hasSameModelCandidates;
        private bool showAllDevices;

        public DeviceToPairViewModel(Device deviceItem, List<CandidateDevice> candidateDevices = null)
        {
            this.Device = deviceItem;
            // The list reference is stored as given, so changes to the CandidateDevice objects in
            // it are seen by this view.
            this.CandidateDevices = candidateDevices;
            this.SerialNumber = deviceItem.SerialNumber;
            this.Model = deviceItem.Model;
        }

        #region Event Handling

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event Handling       

        public Device Device { get; }

        public string SerialNumber { get; }

        public string Model { get; }

        public CandidateDevice SelectedSdDevice
        {
            get => this.selectedDevice;
            set
            {
                if (value != this.selectedDevice)
                {
                    this.selectedDevice = value;
                    // The filter always admits the chosen candidate, so a refresh is needed to
                    // drop a released one of another model and admit a new one. This only happens
                    // when the value actually changes.
                    this.CandidateView.Refresh();
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedSdDevice"));
                }
            }
        }

        public List<CandidateDevice> CandidateDevices { get; }

        public ICollectionView CandidateView
        {
            get
            {
                if (this.candidateView == null)
                {
                    // Live sorting is requested so the order can follow IsSelected changes raised
                    // by candidates. Ascending on a bool puts false first, so unpaired candidates
                    // are listed ahead of paired ones, then alphabetically.
                    var collectionViewSource = new CollectionViewSource { Source = this.CandidateDevices, IsLiveSortingRequested = true };
                    collectionViewSource.SortDescriptions.Add(new SortDescription("IsSelected", ListSortDirection.Ascending));
                    collectionViewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    this.candidateView = collectionViewSource.View;
                    // The filter is attached after the view exists and captures this row, so each
                    // row filters against its own model and selection.
                    this.candidateView.Filter = this.IsCandidateDeviceMatch;

                    this.candidateView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
                }

                return this.candidateView;
            }
        }

        public bool ShowAllDevices
        {
            get => this.showAllDevices;

            set
            {
                if (this.showAllDevices != value)
                {
                    this.showAllDevices = value;
                }

                // Both notifications fire even when the value is unchanged; the label text depends
                // on the flag.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowAllDevices"));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowAllDevicesLabel"));
            }
        }

        public string ShowAllDevicesLabel
        {
            get
            {
                if (!this.ShowAllDevices)
                {
                    return Resources.SiteDesignerShowAllModels;
                }

                return Resources.SiteDesignerShowSameModel;
            }
        }

        public bool HasSameModelCandidates
        {
            get => this.hasSameModelCandidates;
            set
            {
                this.hasSameModelCandidates = value;
                // Group is derived from HasSameModelCandidates, so it is announced first to keep
                // row grouping current.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Group"));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasSameModelCandidates"));
            }
        }

        public string Group
        {
            get
            {
                if (!this.HasSameModelCandidates)
                {
                    return Resources.SiteDesignerFoundNoMatchingModels;
                }

                return Resources.SiteDesignerFoundMatchingModels;
            }
        }

        public string HasSameModelCandidatesLabel
        {
            get
            {
                return Resources.SiteDesignerNoMatchingModelsFound;
            }
        }

        public string CandidateSelectionPlaceholderText
        {
            get
            {
                return Resources.SiteDesignerSelectDeviceToPair;
            }
        }

        public bool IsCandidateDeviceMatch(object item)
        {
            var isMatch = false;
            var candidateDevice = item as CandidateDevice;
            if (candidateDevice != null)
            {
                // For example, a row with model "Q1615" admits a candidate whose ShortName is
                // "Q1615-LE", because both reduce to "q1615". Any other candidate is admitted only
                // if it is this row's choice or if all devices are shown.
                isMatch = candidateDevice == this.selectedDevice || this.ShowAllDevices || DevicePairingHelper.IsSameModel(this, candidateDevice.Device);
            }

            return isMatch;
        }
    }
}
