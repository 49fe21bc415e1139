/*
 * A user control that lists one DeviceControl per device in a scrolling single-column table and
 * keeps at most one of them selected. LoadDevices builds the controls on a background task. Its
 * continuation then runs on the caller's synchronization context: it installs the list, restores
 * any pending selection, reapplies cached status and update values, and filters. Status and update
 * values are always written to lock-guarded maps first, so values reported while controls are
 * still being built are applied when the load finishes. UpdateDeviceList filters on a background
 * task and then sets visibility, the info label and the selection on the UI side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// A list of devices that can be filtered and where one device can be selected
    /// </summary>
    partial class DeviceTreeView : UserControl, ISupportTheme
    {
        /// <summary>
        /// A filter result larger than this hides every device control and shows a message instead.
        /// The designer also uses this value as the initial width.
        /// </summary>
        private const int DisplayedDevicesLimit = 200;

        /// <summary>
        /// Stays null until the first LoadDevices continuation runs. After that a reload empties it
        /// but never sets it back to null.
        /// </summary>
        private List<DeviceControl> deviceControlList;
        /// <summary>
        /// Null means no filtering. An empty sequence lets every device pass.
        /// </summary>
        private IEnumerable<IDeviceFilter> filterList;
        /// <summary>
        /// Holds the last status reported for each device, including devices that have no control
        /// yet. Every access locks the map itself.
        /// </summary>
        private Dictionary<Device, DeviceStatus> deviceStatusMap;
        private Dictionary<Device, bool> deviceIsUpdateMap;
        /// <summary>
        /// Only Node_OnSelected assigns this, and it only assigns a DeviceControl. It is not
        /// cleared on reload, so it can still refer to a control that has since been disposed.
        /// </summary>
        private Control selectedNode;
        /// <summary>
        /// Holds a selection requested before the first load completes. The load continuation uses
        /// it once and then clears it.
        /// </summary>
        private Device preSelectedDevice;
        private DeviceTreeViewInfoLabel infoLabel;
        private Theme theme = new Theme();

        public DeviceTreeView()
        {
            InitializeComponent();
            deviceStatusMap = new Dictionary<Device, DeviceStatus>();
            deviceIsUpdateMap = new Dictionary<Device, bool>();

            // Hide the horizontal scroll bar
            tableLayoutPanel.HorizontalScroll.Maximum = 0;
            // AutoScroll is switched off while the scroll bar settings change and switched back on
            // afterwards, the same toggle UpdateDeviceList uses to reset scrolling.
            tableLayoutPanel.AutoScroll = false;
            tableLayoutPanel.VerticalScroll.Visible = false;
            tableLayoutPanel.AutoScroll = true;

            // Starts in progress mode, so the empty list shows the loader until the first load
            // finishes.
            infoLabel = new DeviceTreeViewInfoLabel(true);
            tableLayoutPanel.Controls.Add(infoLabel);
            ApplyTheme(theme);
        }

        public event EventHandler OnDeviceSelected;

        public event ContextMenuStripNeededEventHandler OnContextMenuNeeded;

        /// <summary>
        /// The getter returns null when no DeviceControl is selected. The setter only picks a
        /// control that is currently visible, and sets IsSelected on it. If no visible control has
        /// the device, the setter does nothing. The value is kept for later only before the first
        /// load completes.
        /// </summary>
        public Device SelectedDevice
        {
            get
            {
                if (!(selectedNode is DeviceControl))
                {
                    return null;
                }
                return ((DeviceControl)selectedNode).Device;
            }
            set
            {
                if (deviceControlList != null)
                {
                    var deviceControl = deviceControlList.FirstOrDefault(dc => dc.Device == value && dc.Visible);
                    if (deviceControl != null)
                    {
                        deviceControl.IsSelected = true;
                    }
                }
                else
                {
                    preSelectedDevice = value;
                }
            }
        }

        /// <summary>
        /// The theme is stored so that LoadDevices can apply it to controls it creates later.
        /// </summary>
        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;
            this.BackColor = theme.BackColor;
            infoLabel.ApplyTheme(theme);
            if (deviceControlList != null)
            {
                foreach (var deviceControl in deviceControlList)
                {
                    deviceControl.ApplyTheme(theme);
                }
            }
        }

        /// <summary>
        /// On a reload, the cached maps are cleared and the panel is emptied down to the info label
        /// in progress mode. The old controls are disposed after they have been removed from the
        /// panel. The continuation is scheduled with FromCurrentSynchronizationContext, so this
        /// method must be called on the UI thread.
        /// </summary>
        public void LoadDevices(IEnumerable<Device> deviceList)
        {
            if (deviceControlList != null)
            {
                lock (deviceStatusMap)
                {
                    deviceStatusMap.Clear();
                }
                lock (deviceIsUpdateMap)
                {
                    deviceIsUpdateMap.Clear();
                }
                tableLayoutPanel.Controls.Clear();
                infoLabel.ShowProgress = true;
                tableLayoutPanel.Controls.Add(infoLabel);
                UnloadDeviceControls();
            }

            infoLabel.ShowProgress = true;
            var newDeviceControlList = new List<DeviceControl>();

            // The controls are created hidden and are not added to the panel here. Only controls
            // that pass the filter are added later, in UpdateDeviceList.
            Task.Factory.StartNew(() =>
            {
                foreach (var device in deviceList)
                {
                    var deviceControl = new DeviceControl(device);
                    deviceControl.Visible = false;
                    deviceControl.OnSelected += Node_OnSelected;
                    deviceControl.OnContextMenuNeeded += DeviceControl_OnContextMenuNeeded;
                    newDeviceControlList.Add(deviceControl);
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default).ContinueWith(task =>
            {
                Tracker.TrackTaskResult(task, "Load device tree", () =>
                {
                    deviceControlList = newDeviceControlList;
                    ApplyTheme(theme);

                    // Here the search ignores visibility, unlike the SelectedDevice setter,
                    // because every new control is still hidden at this point.
                    if (preSelectedDevice != null)
                    {
                        var deviceControl = deviceControlList.FirstOrDefault(dc => dc.Device == preSelectedDevice);
                        preSelectedDevice = null;
                        if (deviceControl != null)
                        {
                            deviceControl.IsSelected = true;
                        }
                    }

                    // Values reported through SetUpdateStatus or UpdateDeviceStatus while the
                    // controls were being built found no control then. They are copied from the
                    // maps here.
                    foreach (var deviceControl in deviceControlList)
                    {
                        lock (deviceIsUpdateMap)
                        {
                            if (deviceIsUpdateMap.ContainsKey(deviceControl.Device))
                            {
                                deviceControl.IsUpdate = deviceIsUpdateMap[deviceControl.Device];
                            }
                        }
                        lock (deviceStatusMap)
                        {
                            if (deviceStatusMap.ContainsKey(deviceControl.Device))
                            {
                                deviceControl.DeviceStatus = deviceStatusMap[deviceControl.Device];
                            }
                        }
                    }

                    UpdateDeviceList();
                });
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Stores the filters and refilters at once. Before the first load, the filters are only
        /// stored and take effect when the load finishes.
        /// </summary>
        public void SetFilters(IEnumerable<IDeviceFilter> filterList)
        {
            this.filterList = filterList;
            UpdateDeviceList();
        }

        /// <summary>
        /// The value is cached first so that a later load can reapply it. The control is changed
        /// through BeginInvoke, which queues the update on the control's thread.
        /// </summary>
        public void SetUpdateStatus(Device device, bool isUpdate)
        {
            lock (deviceIsUpdateMap)
            {
                deviceIsUpdateMap[device] = isUpdate;
            }
            var deviceControl = FindDeviceControl(device);
            if (deviceControl != null)
            {
                BeginInvoke(new Action(() =>
                {
                    deviceControl.IsUpdate = isUpdate;
                }));
            }
        }

        /// <summary>
        /// Works the same way as SetUpdateStatus: cache first, then post the change to the control
        /// through BeginInvoke.
        /// </summary>
        public void UpdateDeviceStatus(Device device, DeviceStatus status)
        {
            lock (deviceStatusMap)
            {
                deviceStatusMap[device] = status;
            }
            var deviceControl = FindDeviceControl(device);
            if (deviceControl != null)
            {
                BeginInvoke(new Action(() =>
                {
                    deviceControl.DeviceStatus = status;
                }));
            }
        }

        /// <summary>
        /// Assumes a load has completed. Only the controls are reset, and the cached maps keep
        /// their values.
        /// </summary>
        public void ResetStatus()
        {
            deviceControlList.ForEach(dc => dc.IsUpdate = false);
            deviceControlList.ForEach(dc => dc.DeviceStatus = DeviceStatus.Unknown);
        }

        /// <summary>
        /// Disposes every control and empties the list, but keeps the list object. LoadDevices and
        /// Dispose both call this.
        /// </summary>
        private void UnloadDeviceControls()
        {
            if (deviceControlList != null)
            {
                deviceControlList.ForEach(dc => dc.Dispose());
                deviceControlList.Clear();
            }
        }

        /// <summary>
        /// Reads the field once into a local, so the null check and the search use the same list
        /// even if a load replaces it meanwhile. Returns null before the first load.
        /// </summary>
        private DeviceControl FindDeviceControl(Device device)
        {
            var controls = deviceControlList;
            if (controls == null)
            {
                return null;
            }
            return controls.FirstOrDefault(dc => dc.Device == device);
        }

        /// <summary>
        /// A control passes the filter only if every filter matches its device, and checking stops
        /// at the first filter that fails. The continuation turns the result into visibility. For
        /// example, 250 matches hide everything and show the "too many" message, while 150 matches
        /// show exactly those 150 controls.
        /// </summary>
        private void UpdateDeviceList()
        {
            if (deviceControlList == null)
            {
                return;
            }

            // The background task fills this captured variable, and the continuation reads it
            // after that task has ended.
            IList<DeviceControl> filteredDeviceList = null;

            Task.Factory.StartNew(() =>
            {
                if (filterList != null)
                {
                    filteredDeviceList = new List<DeviceControl>();
                    foreach (var deviceControl in deviceControlList)
                    {
                        bool isMatch = true;
                        foreach (var filter in filterList)
                        {
                            if (!filter.IsMatch(deviceControl.Device))
                            {
                                isMatch = false;
                                break;
                            }
                        }
                        if (isMatch)
                        {
                            filteredDeviceList.Add(deviceControl);
                        }
                    }
                }
                else
                {
                    filteredDeviceList = deviceControlList;
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default).ContinueWith(task =>
            {
                Tracker.TrackTaskResult(task, "Filter device tree", () =>
                {
                    if (filteredDeviceList.Count > DisplayedDevicesLimit)
                    {
                        tableLayoutPanel.SuspendLayout();
                        deviceControlList.ForEach(dc => dc.Visible = false);
                        infoLabel.ShowInfoText("Too many devices.\nTry to refine your search!");
                        infoLabel.Visible = true;
                        tableLayoutPanel.ResumeLayout();
                    }
                    else
                    {
                        infoLabel.Visible = false;
                        tableLayoutPanel.SuspendLayout();
                        // A control that fails the filter stays in the panel but is hidden.
                        deviceControlList.ForEach(dc => dc.Visible = filteredDeviceList.Contains(dc));
                        foreach (var deviceControl in deviceControlList.Where(dc => dc.Visible))
                        {
                            // Controls are added the first time they become visible and are only
                            // removed on reload. Their order in the panel is therefore the order
                            // in which each first became visible.
                            if (!tableLayoutPanel.Controls.Contains(deviceControl))
                            {
                                tableLayoutPanel.Controls.Add(deviceControl);
                            }
                        }
                        tableLayoutPanel.ResumeLayout();
                        UpdateDeviceSelection();
                    }

                    // Reset the scroll bar
                    tableLayoutPanel.AutoScroll = false;
                    tableLayoutPanel.AutoScroll = true;
                    UpdateScrollBarMargin();
                });
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Does nothing while the control is hidden, which is why VisibleChanged calls it again.
        /// When no control is visible it shows "No devices found". When none of the visible
        /// controls is selected, it selects the first visible one.
        /// </summary>
        private void UpdateDeviceSelection()
        {
            if (Visible)
            {
                if (deviceControlList == null)
                {
                    return;
                }

                if (!deviceControlList.Any(dc => dc.Visible))
                {
                    infoLabel.ShowInfoText("No devices found");
                    infoLabel.Visible = true;
                    return;
                }

                if (!deviceControlList.Any(dc => dc.Visible && dc.IsSelected))
                {
                    deviceControlList.First(dc => dc.Visible).IsSelected = true;
                }
            }
        }

        private void UpdateScrollBarMargin()
        {
            var padding = tableLayoutPanel.Padding;
            // Adds 8 pixels of right padding while the vertical scroll bar is shown, so the bar
            // does not cover the rows.
            padding.Right = tableLayoutPanel.VerticalScroll.Visible ? 8 : 0;
            tableLayoutPanel.Padding = padding;
        }

        /// <summary>
        /// Re-raises the event with this control as the sender. Exceptions from subscribers are
        /// passed to Tracker instead of reaching the child control.
        /// </summary>
        private void DeviceControl_OnContextMenuNeeded(object sender, ContextMenuStripNeededEventArgs args)
        {
            try
            {
                if (OnContextMenuNeeded != null)
                {
                    OnContextMenuNeeded(this, args);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }

        /// <summary>
        /// Ignores a repeated event from the control that is already selected. Otherwise it clears
        /// the previous control, marks the sender as selected and remembers it.
        /// </summary>
        private void Node_OnSelected(object sender, EventArgs e)
        {
            try
            {
                if (selectedNode == sender)
                {
                    return;
                }

                Device previousDevice = null;
                if (selectedNode is DeviceControl)
                {
                    var previousControl = selectedNode as DeviceControl;
                    previousControl.IsSelected = false;
                    previousDevice = previousControl.Device;
                }

                if (sender is DeviceControl)
                {
                    var deviceControl = sender as DeviceControl;
                    deviceControl.IsSelected = true;
                    selectedNode = deviceControl;

                    // The event is raised only when the device changes. For example, after a
                    // reload creates a new control for the device that was already selected,
                    // selecting that new control raises nothing.
                    if (previousDevice != deviceControl.Device && OnDeviceSelected != null)
                    {
                        OnDeviceSelected(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }

        /// <summary>
        /// Catches up on the selection work that UpdateDeviceSelection skipped while the view was
        /// hidden.
        /// </summary>
        private void DeviceTreeView_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                UpdateDeviceSelection();
            }
        }

        private void DeviceTreeView_Resize(object sender, EventArgs e)
        {
            UpdateScrollBarMargin();
        }
    }
}
