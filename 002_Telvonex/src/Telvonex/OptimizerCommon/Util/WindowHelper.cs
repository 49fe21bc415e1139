namespace Telvonex.OptimizerCommon.Util
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using Telvonex.LoggerRegistryConfig;
    using VideoOS.Platform;
    using VideoOS.Platform.Client;
    using VideoOS.Platform.Messaging;

    /// <summary>
    /// Helpers to find the workspace, the view tile and the camera behind a view item.
    /// </summary>
    class WindowHelper
    {
        static object getItemLock = new object();

        public static bool IsLiveWorkSpace(Item window)
        {
            // With a null window the id stays empty, so the result is false.
            var currentWorkSpaceId = Guid.Empty;
            if (window != null)
            {
                // Find the Workspace by querying the window with a GetCurrentWorkspaceRequest message
                var workspaceResult = EnvironmentManager.Instance.SendMessage(new Message("SmartClient.GetCurrentWorkspaceRequest"), window.FQID);
                if (workspaceResult != null && workspaceResult.Count > 0)
                {
                    // The workspace is found, get the currentWorkSpaceId
                    currentWorkSpaceId = ((Item)workspaceResult.First()).FQID.ObjectId;
                }
                else
                {
                    if (ClientControl.Instance.ShownWorkSpace != null)
                    {
                        currentWorkSpaceId = ClientControl.Instance.ShownWorkSpace.FQID.ObjectId;
                    }
                }
            }
            // True only for the built-in Live workspace.
            return (currentWorkSpaceId == ClientControl.LiveBuildInWorkSpaceId);
        }

        public static Item GetAssociatedCamera(Item viewItemInstance, Item window)
        {
            if (viewItemInstance == null || window == null)
            {
                Log.Error("viewItemInstance or window is null");
                return null;
            }

            // The index comes from the "Index" property of the item. -1 means it could not be
            // found, and the cause has already been logged.
            int viewItemIndex = GetViewItemIndex(viewItemInstance, window);
            if (viewItemIndex == -1)
            {
                return null;
            }

            // The index is not checked against the list, so an index past the end throws
            // ArgumentOutOfRangeException.
            var viewItem = GetViewItemsFromWindow(window)[viewItemIndex];

            if (viewItem?.Properties == null)
            {
                Log.Error("No properties for the viewItem");
                return null;
            }

            var currentCameraId = string.Empty;

            if (viewItem.Properties.ContainsKey("CurrentCameraId"))
            {
                currentCameraId = viewItem.Properties["CurrentCameraId"];
            }
            else
            {
                // Used when there is no CurrentCameraId. It takes the camera GUID from the view
                // item XML. The XML is matched in its escaped form (&gt;), and the braces and
                // dashes are optional.
                var regex = new Regex(
                    @"EmbeddedCameraFQID.+ObjectId&gt;([({]?[a-fA-F0-9]{8}[-]?([a-fA-F0-9]{4}[-]?){3}[a-fA-F0-9]{12}[})]?)",
                    RegexOptions.Compiled | RegexOptions.IgnoreCase);

                var xml = string.Empty;

                if (viewItem.Properties.ContainsKey("xml"))
                    xml = viewItem.Properties["xml"].ToString();

                var match = regex.Match(xml);
                if (match.Success)
                    currentCameraId = match.Groups[1].Value;
            }


            var cameraId = Guid.Empty;
            // An id that is empty or not a GUID gives null.
            if (Guid.TryParse(currentCameraId, out cameraId))
            {
                Item cameraItem;
                // GetItem calls are made one at a time through this lock.
                lock (getItemLock)
                {
                    cameraItem = Configuration.Instance.GetItem(cameraId, Kind.Camera);
                }

                return cameraItem;
            }

            return null;
        }

        /// <summary>
        /// Get the GUID of the viewItem from the window
        /// </summary>
        /// <param name="viewItemInstance">The ViewItem</param>
        /// <param name="window">The window item</param>
        /// <returns>The GUID of the viewItem</returns>
        public static Guid GetViewItemId(Item viewItemInstance, Item window)
        {
            if (viewItemInstance == null || window == null)
            {
                Log.Error("viewItemInstance or window is null");
                return Guid.Empty;
            }

            // The first child of the window must be its view layout. If it is not, the result is
            // Guid.Empty.
            var viewAndLayoutItem = window.GetChildren().FirstOrDefault() as ViewAndLayoutItem;
            if (viewAndLayoutItem != null)
            {
                int viewItemIndex = GetViewItemIndex(viewItemInstance, window);
                if (viewItemIndex != -1)
                {
                    return viewAndLayoutItem.ViewItemId(viewItemIndex);
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Get the viewItems from the window
        /// </summary>
        /// <param name="window">The view window</param>
        /// <returns>list of viewitems</returns>
        private static List<Item> GetViewItemsFromWindow(Item window)
        {
            var viewAndLayoutItem = window.GetChildren().FirstOrDefault() as ViewAndLayoutItem;
            if (viewAndLayoutItem != null)
            {
                return viewAndLayoutItem.GetChildren();
            }
            return new List<Item>();
        }

        /// <summary>
        /// Gets the index of the viewitemInstance from the viewItems on the window.
        /// </summary>
        /// <param name="viewItemInstance">The instance of the viewItem</param>
        /// <param name="window">The window the viewItem is from</param>
        /// <returns>The index of the viewItemInstance or -1 if not found</returns>
        private static int GetViewItemIndex(Item viewItemInstance, Item window)
        {
            // The view items are read only to check that some exist. The index is not checked
            // against their count.
            if (GetViewItemsFromWindow(window).Count == 0)
            {
                Log.Error("Could not find view items from window");
                return -1;
            }

            if (viewItemInstance.Properties == null || !viewItemInstance.Properties.ContainsKey("Index"))
            {
                Log.Error("Failed to find view-item index property");
                return -1;
            }

            int viewItemIndex;

            // Number style accepts a sign and group separators, so a negative index can get
            // through.
            if (!int.TryParse(viewItemInstance.Properties["Index"], NumberStyles.Number, CultureInfo.InvariantCulture, out viewItemIndex))
            {
                Log.Error("Failed to parse view-item index");
                return -1;
            }

            return viewItemIndex;
        }
    }
}
