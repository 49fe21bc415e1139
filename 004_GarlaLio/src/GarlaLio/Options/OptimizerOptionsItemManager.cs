using GarlaLio.Options;
using System;
using VideoOS.Platform.Admin;
using System.Windows.Forms;

namespace GarlaLio.Options
{
    /// <summary>
    /// Interface for Options dialog User Controls and to generate your UserControl for the Settings Dialog.
    /// </summary>
    public sealed class OptimizerOptionsItemManager : ItemManager, IDisposable
    {
        /// <summary>
        /// Holds the control only while the detail view is shown; ReleaseUserControl disposes it
        /// and clears the field.
        /// </summary>
        private UserControl userControl;

        public OptimizerOptionsItemManager()
            : base()
        {
        }

        /// <summary>
        /// Dispose UserControl
        /// </summary>
        public void Dispose()
        {
            if (userControl != null) userControl.Dispose();
        }

        /// <summary>
        /// Called when the loaded item has changed
        /// </summary>
        /// <returns>UserControl - return null is not implementing this method</returns>
        public override UserControl GenerateDetailUserControl()
        {
            // If construction throws, the exception is tracked and the previous value of the field
            // is returned, which is null after a release.
            try
            {
                userControl = new OptimizerOptionsDialogUserControl();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
            return userControl;
        }

        /// <summary>
        /// Called when the detailed view is hidden.
        /// Dispose UserControl.
        /// </summary>
        public override void ReleaseUserControl()
        {
            if (userControl != null)
            {
                userControl.Dispose();
                userControl = null;
            }
        }

        /// <summary>
        /// Fills the user control with the changes made in the Filter and State section of the view.
        /// </summary>
        public override void FillUserControl()
        {

        }

        /// <summary>
        /// Called when Save button is clicked in the Settings dialog box
        /// </summary>
        /// <returns>true - if save was successful</returns>
        public override bool ValidateAndSaveUserControl()
        {
            // Settings are applied directly by the control, so saving here always reports success.
            return true;
        }
    }
}
