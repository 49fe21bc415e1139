/*
 * Keeps a camera-tree node's icon and tooltip in step with its connection status. Setting
 * DeviceStatus stores the value and calls UpdateIcon, which chooses the image index and tooltip
 * from NodeType and the status.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace GarlaLio.Manager.UI
{
    [Serializable]
    public class CameraTreeNode : TreeNode
    {
        private Data.DeviceStatus deviceStatus;

        public CameraTreeNode(string text, CameraTreeViewNodeTypes nodeType)
        {
            Text = text;
            // NodeType must be set before DeviceStatus, because the DeviceStatus setter runs
            // UpdateIcon, which reads NodeType.
            NodeType = nodeType;
            ToolTipText = Name;
            DeviceStatus = Data.DeviceStatus.Connected;
        }

        /// <summary>
        /// Deserialization constructor used with the Serializable attribute; it passes the stored
        /// data to the TreeNode base.
        /// </summary>
        protected CameraTreeNode(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// FQID used to uniquely identify this node
        /// </summary>
        public VideoOS.Platform.FQID NodeFqid { get; set; }

        /// <summary>
        /// Indicates whether the camera is connected or not
        /// </summary>
        public Data.DeviceStatus DeviceStatus
        {
            get { return deviceStatus; }
            set
            {
                deviceStatus = value;
                UpdateIcon();
            }
        }

        /// <summary>
        /// Server/Device
        /// </summary>
        public CameraTreeViewNodeTypes NodeType { get; }

        private void UpdateIcon()
        {
            // Only camera nodes show connection state; all other node types always use icon
            // 0.
            if (NodeType != CameraTreeViewNodeTypes.Camera)
            {
                ImageIndex = 0;
                ToolTipText = Name;
            }
            else
            {
                // There is no default case, so any other status keeps the previous image index and
                // tooltip.
                switch (DeviceStatus)
                {
                    case Data.DeviceStatus.Connected:

                        ImageIndex = 1;
                        ToolTipText = Name;
                        break;
                    case Data.DeviceStatus.Disconnected:

                        ImageIndex = 2;
                        ToolTipText = Name + " (Disconnected)";
                        break;
                }
            }

            // Matching SelectedImageIndex keeps the icon the same when the node is selected.
            SelectedImageIndex = ImageIndex;
        }
    }
}
