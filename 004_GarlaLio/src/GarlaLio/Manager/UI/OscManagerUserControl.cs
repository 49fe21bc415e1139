/*
 * Shows a tree of the configured cameras and lists the on-screen control features of the selected
 * node's cameras, with check boxes that enable or disable them. On selection, the feature service
 * reads each camera's features. The cameras that answered are kept in selectedDevices, and only
 * the features common to all of them are kept in shownFeatures. Checking or unchecking an item
 * then toggles that feature on every device in selectedDevices. The updatingList flag separates
 * check changes made while the list is refilled from check changes made by the user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GarlaLio.Manager.Data;
using GarlaLio.Manager.Services;
using Telvonex.DeviceBrowser;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;
using DeviceStatus = GarlaLio.Manager.Data.DeviceStatus;

namespace GarlaLio.Manager.UI
{
    /// <summary>
    /// The OSC manager's detail page: the cameras of the site in a tree, and the on-screen control
    /// features of the selected camera (or, on the root, those common to all cameras) as a list
    /// whose check boxes enable or disable them on the cameras.
    /// </summary>
    [Localizable(false)]
    internal class OscManagerUserControl : UserControl
    {
        private readonly IFeatureService featureService = new FeatureService();
        private readonly TreeView cameraTreeView;
        private readonly CheckedListBox featureListBox;
        private readonly Label statusLabel;
        /// <summary>
        /// Replaced on every selection: first with all cameras under the node, then narrowed to
        /// those that answered. Toggles go to whatever this list holds at that moment.
        /// </summary>
        private List<Device> selectedDevices = new List<Device>();
        private List<BaseOscFeature> shownFeatures = new List<BaseOscFeature>();
        /// <summary>
        /// True while ShowFeatures fills the list, so that setting each item's initial check state
        /// does not start a toggle on the cameras.
        /// </summary>
        private bool updatingList;

        public OscManagerUserControl()
        {
            cameraTreeView = new TreeView { Dock = DockStyle.Fill, HideSelection = false, ShowNodeToolTips = true };
            featureListBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false, FormattingEnabled = true };
            statusLabel = new Label { Dock = DockStyle.Bottom, Height = 24, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };

            var split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 260 };
            split.Panel1.Controls.Add(cameraTreeView);
            split.Panel2.Controls.Add(featureListBox);
            split.Panel2.Controls.Add(statusLabel);
            Controls.Add(split);

            cameraTreeView.AfterSelect += CameraTreeView_AfterSelect;
            featureListBox.ItemCheck += FeatureListBox_ItemCheck;
            // Shows NiceName and falls back to Name when NiceName is null.
            featureListBox.Format += (s, e) => e.Value = (e.ListItem as BaseOscFeature)?.NiceName ?? (e.ListItem as BaseOscFeature)?.Name;

            FillCameraTree();
        }

        private void FillCameraTree()
        {
            cameraTreeView.Nodes.Clear();
            var root = new CameraTreeNode("Cameras", CameraTreeViewNodeTypes.Root);
            // Only camera items whose FQID FolderType is No are used, so folder items of the
            // Camera kind get no node.
            foreach (Item camera in Configuration.Instance.GetItemsByKind(Kind.Camera).Where(c => c.FQID.FolderType == FolderType.No))
            {
                // The FQID kept on the node is what CreateDevice passes on as the device's user
                // data.
                root.Nodes.Add(new CameraTreeNode(camera.Name, CameraTreeViewNodeTypes.Camera) { NodeFqid = camera.FQID, Name = camera.Name });
            }

            cameraTreeView.Nodes.Add(root);
            root.Expand();
        }

        private static Device CreateDevice(CameraTreeNode node)
        {
            // The feature service talks to the camera through driver commands, so only the FQID
            // (as user data) is needed.
            return new Device(node.Text, DeviceType.Camera, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, null, node.NodeFqid, null, true);
        }

        private async void CameraTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            var node = e.Node as CameraTreeNode;
            if (node == null)
            {
                return;
            }

            // A camera node selects just itself. The root selects its direct camera children, one
            // level deep.
            var cameraNodes = node.NodeType == CameraTreeViewNodeTypes.Camera
                ? new List<CameraTreeNode> { node }
                : node.Nodes.OfType<CameraTreeNode>().Where(n => n.NodeType == CameraTreeViewNodeTypes.Camera).ToList();

            selectedDevices = cameraNodes.Select(CreateDevice).ToList();
            statusLabel.Text = "Reading features...";
            featureListBox.Items.Clear();
            try
            {
                // The result is keyed by device, and a camera that did not answer has no key.
                var featuresPerDevice = await featureService.GetInstalledFeaturesAsync(selectedDevices);
                foreach (var cameraNode in cameraNodes)
                {
                    // A camera counts as answered when some returned device carries its FQID as
                    // user data. The node's status is set to Connected or Disconnected to match.
                    bool answered = featuresPerDevice.Keys.Any(d => d.UserData == cameraNode.NodeFqid);
                    cameraNode.DeviceStatus = answered ? DeviceStatus.Connected : DeviceStatus.Disconnected;
                }

                // Narrowing to the answering devices keeps later toggles from going to cameras
                // that gave no features.
                selectedDevices = featuresPerDevice.Keys.ToList();
                shownFeatures = featureService.GetCommonInstalledFeatures(featuresPerDevice.Values.ToList());
                ShowFeatures();
                // With no answering camera the list stays empty and the label says so; otherwise
                // the status text is cleared.
                statusLabel.Text = selectedDevices.Count == 0 ? "No camera answered." : string.Empty;
            }
            catch (Exception ex)
            {
                // A failed read is logged and its message shown in the label. The list stays
                // empty, as it was cleared before the read.
                Log.Error("Reading OSC features failed", ex);
                statusLabel.Text = ex.Message;
            }
        }

        private void ShowFeatures()
        {
            updatingList = true;
            featureListBox.Items.Clear();
            foreach (var feature in shownFeatures)
            {
                // Enabled maps to Checked, Disabled to Unchecked, and any other status to
                // Indeterminate.
                var state = feature.Status == OscFeatureStatus.Enabled ? CheckState.Checked
                    : feature.Status == OscFeatureStatus.Disabled ? CheckState.Unchecked : CheckState.Indeterminate;
                featureListBox.Items.Add(feature, state);
            }

            updatingList = false;
        }

        private void FeatureListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (updatingList)
            {
                return;
            }

            // ItemCheck is raised before the item's state changes, so the requested state comes
            // from e.NewValue, not from the list.
            var feature = (BaseOscFeature)featureListBox.Items[e.Index];
            bool enable = e.NewValue == CheckState.Checked;
            // The call is not awaited. ToggleAsync disables the list itself, so no second toggle
            // can start from the list while one is running.
            ToggleAsync(feature, enable);
        }

        private async void ToggleAsync(BaseOscFeature feature, bool enable)
        {
            featureListBox.Enabled = false;
            try
            {
                // The feature is toggled on all selected devices at once. If any call fails, the
                // await throws and no tracking event is sent.
                await Task.WhenAll(selectedDevices.Select(d => featureService.ToggleFeatureAsync(d, feature, enable)));
                Tracker.Instance.TrackEvent(enable ? "OSC Feature Enabled" : "OSC Feature Disabled", "Feature", feature.Name);
                statusLabel.Text = string.Empty;
            }
            catch (Exception ex)
            {
                Log.Error("Toggling OSC feature " + feature.Name + " failed", ex);
                statusLabel.Text = ex.Message;
            }
            finally
            {
                // The list is enabled again whether the toggle succeeded or failed.
                featureListBox.Enabled = true;
            }
        }
    }
}
