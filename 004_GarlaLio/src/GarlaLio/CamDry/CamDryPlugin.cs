using System;
using System.ComponentModel;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace GarlaLio.CamDry
{
    /// <summary>
    /// Toolbar plugin for the lens-drying button; it only registers placement and creates one
    /// instance per view item.
    /// </summary>
    public class CamDryPlugin : ViewItemToolbarPlugin
    {
        /// <summary>
        /// The ID of the plugin
        /// </summary>
        private static readonly Guid PluginId = new Guid("a38ba95d-f0a7-4831-95fc-3ea1c2cd430f");

        /// <summary>
        /// Initializes a new instance of the <see cref="CamDryPlugin"/> class.
        /// </summary>
        public CamDryPlugin()
        {
        }

        /// <summary>
        /// Overridden to return the ID
        /// </summary>
        public override Guid Id { get { return PluginId; } }

        /// <summary>
        /// Overridden to provide a tab text
        /// </summary>
        [Localizable(false)]
        public override string Name
        {
            // Not localized on purpose, because this text identifies the plugin rather than being
            // shown as a user label.
            get { return "CamDry Implementation"; }
        }

        /// <summary>
        /// Specify that we want to be in the Overflow area of the toolbar
        /// </summary>
        public override ToolbarPluginOverflowMode ToolbarPluginOverflowMode { get { return ToolbarPluginOverflowMode.AlwaysInOverflow; } }

        /// <summary>
        /// Called when the plugin is loaded
        /// </summary>
        public override void Init()
        {
            // Set up to only load in live mode
            ViewItemToolbarPlaceDefinition.ViewItemIds = new System.Collections.Generic.List<Guid>(); // All view item kinds
            // Same placement as the other toolbar plugin: Live workspace only, with an empty view
            // item list meaning every view item kind.
            ViewItemToolbarPlaceDefinition.WorkSpaceIds = new System.Collections.Generic.List<Guid>
            {
                // Let us specify that we only want to be visible in live mode
                ClientControl.LiveBuildInWorkSpaceId
            };
            // Limiting to the Normal state keeps the button out of setup mode.
            ViewItemToolbarPlaceDefinition.WorkSpaceStates = new System.Collections.Generic.List<VideoOS.Platform.WorkSpaceState>
            {
                // Only visible when the workspace is in its normal state
                VideoOS.Platform.WorkSpaceState.Normal
            };
        }

        /// <summary>
        /// Called when the plugin is closed
        /// </summary>
        public override void Close()
        {

        }

        /// <summary>
        /// Generates a VideoOS.Platform.Client.ViewItemToolbarPluginInstance type object
        /// specific to an individual view item
        /// </summary>
        /// <returns>A VideoOS.Platform.Client.ViewItemToolbarPluginInstance object which will
        /// be used to control the view item toolbar plugin</returns>
        public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
        {
            // Each instance resolves its own camera and drying command, so instances must not be
            // reused across view items.
            return new CamDryPluginInstance();
        }
    }
}
