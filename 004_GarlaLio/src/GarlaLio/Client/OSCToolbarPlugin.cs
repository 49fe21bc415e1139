using System;
using System.Collections.Generic;
using System.ComponentModel;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace GarlaLio.Client
{
    /// <summary>
    /// Toolbar plugin that adds one button to each live view item; the admin flag is fixed at
    /// construction and handed to every generated instance.
    /// </summary>
    public class OSCToolbarPlugin : ViewItemToolbarPlugin
    {
        /// <summary>
        /// The ID of the plugin
        /// </summary>
        private static readonly Guid PluginId = new Guid("ba2f57b8-3894-4b25-be51-9129ec3a006c");

        /// <summary>
        /// Captured once by the constructor and never changed, so all instances created by this
        /// plugin share the same value.
        /// </summary>
        private bool isAdmin;

        public OSCToolbarPlugin(bool isAdmin)
        {
            this.isAdmin = isAdmin;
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
            get { return "TELVONEX On-Screen Controls Plugin"; }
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
            ViewItemToolbarPlaceDefinition.ViewItemIds = new List<Guid>(); // All view item kinds
            // Restricts the button to the built-in Live workspace; playback and other workspaces
            // never show it.
            ViewItemToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>
            {
                // Let us specify that we only want to be visible in live mode
                ClientControl.LiveBuildInWorkSpaceId
            };
            // Hidden while the workspace is in any state other than Normal, for example during
            // setup.
            ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>
            {
                // Only visible when the workspace is in its normal state
                WorkSpaceState.Normal
            };
        }

        /// <summary>
        /// Called when the plugin is closed
        /// </summary>
        public override void Close()
        {

        }

        public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
        {
            // A fresh instance per view item, so per-camera state is never shared between tiles.
            return new OSCToolbarPluginInstance(isAdmin);
        }
    }
}
