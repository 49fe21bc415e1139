/*
 * Supplies the dewarping page of the client's options dialog by moving values between a user
 * control and the static settings in DewarpSettingsManager. GenerateUserControl reloads the stored
 * settings and copies each global value into a new control. SaveChanges copies the control's
 * values back to the same globals and persists them, and Close disposes the control. SaveChanges
 * reads the control built by the latest GenerateUserControl call, so that call has to happen
 * first.
 */
using System;
using VideoOS;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace PelreTro.Client
{
    /// <summary>
    /// Plugin OptionsDialog - responsible for create OptionsDialog
    /// </summary>
    public class DewarpOptionsDialogPlugin : OptionsDialogPlugin
    {
        /// <summary>
        /// Holds the control from the latest GenerateUserControl call until Close clears it;
        /// SaveChanges reads its values.
        /// </summary>
        private DewarpOptionsDialogUserControl optionDialog;
        
        public override void Init()
        {
            
        }

        public override void Close()
        {
            
            // The null check lets Close run when no control was generated or when it was already
            // closed.
            if (optionDialog != null)
                optionDialog.Dispose();
            optionDialog = null;
        }

        public override OptionsDialogUserControl GenerateUserControl()
        {
            optionDialog = new DewarpOptionsDialogUserControl();
            // let the dialog reflect the current state
            PelreTro.Utility.DewarpSettingsManager.Load();
            optionDialog.JoystickSensitivity = PelreTro.Utility.DewarpSettingsManager.GlobalJoystickSensitivity;
            optionDialog.Renderer = PelreTro.Utility.DewarpSettingsManager.GlobalIsCompatibilityMode;
            optionDialog.ShowFPS = PelreTro.Utility.DewarpSettingsManager.GlobalShowFPS;
            optionDialog.ShowOverlay = PelreTro.Utility.DewarpSettingsManager.GlobalShowOverlay;
            optionDialog.SnapshotPath = PelreTro.Utility.DewarpSettingsManager.GlobalSnapshotPath;
            optionDialog.EnableSnapshot = PelreTro.Utility.DewarpSettingsManager.GlobalEnableSnapshot;
            optionDialog.AllowOperatorControl = PelreTro.Utility.DewarpSettingsManager.GlobalAllowOperatorControl;

            return optionDialog;
        }

        public override Guid Id
        {
            get { return VideoDewarpDefinition.DewarpOptionsDialog; }
        }

        public override string Name
        {
            get { return "Dewarping options"; }
        }

        public override bool SaveChanges()
        {
            SaveProperties(true);
            // Each global is overwritten from the control before Save, so Save persists exactly
            // what the dialog showed.
            PelreTro.Utility.DewarpSettingsManager.GlobalJoystickSensitivity = optionDialog.JoystickSensitivity;
            PelreTro.Utility.DewarpSettingsManager.GlobalIsCompatibilityMode = optionDialog.Renderer;
            PelreTro.Utility.DewarpSettingsManager.GlobalShowFPS = optionDialog.ShowFPS;
            PelreTro.Utility.DewarpSettingsManager.GlobalShowOverlay = optionDialog.ShowOverlay;
            PelreTro.Utility.DewarpSettingsManager.GlobalSnapshotPath = optionDialog.SnapshotPath;
            PelreTro.Utility.DewarpSettingsManager.GlobalEnableSnapshot = optionDialog.EnableSnapshot;
            PelreTro.Utility.DewarpSettingsManager.GlobalAllowOperatorControl = optionDialog.AllowOperatorControl;
            PelreTro.Utility.DewarpSettingsManager.Save();
            return true;
        }

        public override string GetLastSaveError()
        {
            return "";
        }
    }
}
