/*
 * Code-behind for the pairing grid: it lazily creates its view model, binds it as DataContext and
 * handles the combo box events of each row. A selection change marks the new candidate selected
 * and takes that design device, matched by Id, away from every other row. It then unflags the
 * previously chosen candidate and recounts through UpdateIsValidState. Opening a dropdown and the
 * toggle button refresh a row's filtered candidate view, and the clear button releases a row's
 * choice. Each handler reports exceptions to the tracker and swallows them.
 */
namespace GarlaLio.Options.SiteDesigner.UI.DevicePairing
{
    #region Using Directives

    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using Telvonex.OptimizerCommon.Tracking;
    #endregion Using Directives

    internal partial class DevicePairingGrid : UserControl
    {
        private DevicePairingGridViewModel model;

        public DevicePairingGrid()
        {
            this.InitializeComponent();
            // Reading ViewModel here creates the model, so the handlers below can use the model
            // field directly.
            this.DataContext = this.ViewModel;
        }

        public DevicePairingGridViewModel ViewModel
        {
            get
            {
                if (this.model == null)
                {
                    this.model = new DevicePairingGridViewModel();
                }

                return this.model;
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The row being edited is the DataContext of the ComboBox that raised the event.
                var dp = (e.Source as ComboBox).DataContext as DeviceToPairViewModel;

                if (dp != null)
                {
                    if (e?.AddedItems?.Count > 0)
                    {
                        var selected = e.AddedItems[0] as CandidateDevice;
                        selected.IsSelected = true;
                        foreach (var deviceToPair in this.ViewModel.DevicesToPair)
                        {
                            // Rows are told apart by serial number, so the row that made the
                            // choice keeps it.
                            if (deviceToPair.SerialNumber != dp.SerialNumber)
                            {
                                if (deviceToPair.SelectedSdDevice?.Device.Id == selected.Device.Id)
                                {
                                    deviceToPair.SelectedSdDevice = null;
                                }
                            }
                        }

                        // The previous candidate is unflagged only when a new item was added.
                        if (e?.RemovedItems?.Count > 0)
                        {
                            (e.RemovedItems[0] as CandidateDevice).IsSelected = false;
                        }
                    }

                    // This runs whenever the row is found, even when nothing was added, so a
                    // selection set to null still updates the paired count.
                    this.model.UpdateIsValidState();
                }
            }
            catch (System.Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void ComboBox_DropDownOpened(object sender, System.EventArgs e)
        {
            try
            {
                var combobox = sender as ComboBox;
                if (combobox != null)
                {
                    var dp = combobox.DataContext as DeviceToPairViewModel;
                    // Refreshing reruns the filter and sort, so candidates taken or released in
                    // other rows show their current group when the list opens.
                    dp?.CandidateView.Refresh();
                }
            }
            catch (System.Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        [Localizable(false)]
        private void ComboBoxButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked template button is found through OriginalSource and identified by
                // its name. The row comes from the ComboBox in Source or from the button's
                // DataContext.
                var button = e.OriginalSource as Button;

                if (button != null)
                {
                    //drop down button clicked
                    if (button.Name == "ComboBoxButton")
                    {
                        var comboBox = e.Source as ComboBox;
                        if (comboBox != null)
                        {
                            var dp = comboBox.DataContext as DeviceToPairViewModel;
                            // The filter reads ShowAllDevices, but the view does not observe it,
                            // so the toggle has to be followed by an explicit refresh.
                            dp.ShowAllDevices = !dp.ShowAllDevices;
                            dp.CandidateView.Refresh();
                        }
                    }

                    //clear selected item button clicked
                    if (button.Name == "ClearSelectedItemButton")
                    {
                        var dp = button.DataContext as DeviceToPairViewModel;
                        if (dp != null && dp.SelectedSdDevice != null)
                        {
                            // The flag is cleared before the selection is set to null, so the
                            // refresh run by that setter already sees the candidate as not paired.
                            dp.SelectedSdDevice.IsSelected = false;
                            dp.SelectedSdDevice = null;
                            this.model.UpdateIsValidState();
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }
    }
}
