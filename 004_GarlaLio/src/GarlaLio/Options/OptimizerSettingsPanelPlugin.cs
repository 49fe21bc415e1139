/*
 * Registers the options panel in the client's settings, creating its control on request and
 * disposing the hosted dialog when the panel closes.
 */
using VideoOS.Platform.Client;

namespace GarlaLio.Options
{
    internal class OptimizerSettingsPanelPlugin : SettingsPanelPlugin
    {
        /// <summary>
        /// Holds the most recently generated control so CloseUserControl can reach its hosted
        /// dialog.
        /// </summary>
        private OptimizerSettingsPanelPluginUserControl userControl;

        public override System.Guid Id => OSCToolbarPluginDefinition.OptimizerSettingsPanelPluginId;

        public override string Title => Properties.Resources.OptionsPluginDisplayName;

        public override void Init()
        { }

        public override void Close()
        { }

        /// <summary>
        /// Disposes the dialog and clears the reference only when the host child is an
        /// OptimizerOptionsDialogUserControl; with no generated control this does nothing.
        /// </summary>
        public override void CloseUserControl()
        {
            try
            {
                var dialogUserControl = userControl?.OptimizerOptionsDialogUserControlHost.Child as OptimizerOptionsDialogUserControl;
                if (dialogUserControl != null)
                {
                    dialogUserControl.Dispose();
                    userControl = null;
                }
            }
            catch (System.Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Error Closing OnScreenControl Settings");
            }
        }

        /// <summary>
        /// Each call builds a new control and replaces the stored reference; on failure the error
        /// is tracked and null is returned.
        /// </summary>
        public override System.Windows.Controls.UserControl GenerateUserControl()
        {
            try
            {
                userControl = new OptimizerSettingsPanelPluginUserControl();
                return userControl;
            }
            catch (System.Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Could not create new Options User Control");
            }
            return null;
        }

        /// <summary>
        /// Nothing is written here; the method sets an empty message and reports success.
        /// </summary>
        public override bool TrySaveChanges(out string errorMessage)
        {
            try
            {
                errorMessage = string.Empty;
            }
            catch (System.Exception exception)
            {
                errorMessage = exception.Message;
                Tracker.Instance.TrackError("Error Saving OnScreenControl Settings", exception);
                return false;
            }
            return true;
        }
    }
}
