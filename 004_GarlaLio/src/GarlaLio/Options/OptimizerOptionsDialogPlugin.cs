/*
 * Adds a page to the client's options dialog. GenerateUserControl builds the page's control and
 * keeps it in one field. Close disposes that control and clears the field, while Dispose only
 * calls the control's Close.
 */
using GarlaLio;
using System;

namespace GarlaLio.Options
{
    class OptimizerOptionsDialogPlugin : VideoOS.Platform.Client.OptionsDialogPlugin, IDisposable
    {
        OptimizerOptionsDialogUserControl optionsControl = null;

        public OptimizerOptionsDialogPlugin()
        {
        }

        /// <summary>
        /// A constant id, so the page is identified the same way on every read.
        /// </summary>
        public override Guid Id => new Guid("067A61B0-5CC6-4B91-9769-A51130AEF223");

        public override string Name => Properties.Resources.OptionsPluginDisplayName;

        public void Dispose()
        {
            if (optionsControl != null)
            {
                optionsControl.Close();
            }
        }

        public override void Init()
        {
        }

        public override void Close()
        {
            if (optionsControl != null)
            {
                optionsControl.Dispose();
                optionsControl = null;
            }
        }

        public override VideoOS.Platform.Client.OptionsDialogUserControl GenerateUserControl()
        {
            try
            {
                optionsControl = new OptimizerOptionsDialogUserControl();
            }
            catch (Exception ex)
            {
                // When construction throws, the field keeps its earlier value. The method then
                // returns null, or a control left from an earlier call.
                Tracker.Instance.TrackException(ex, null);
            }
            return optionsControl;
        }

        /// <summary>
        /// Always reports success without saving anything in this class.
        /// </summary>
        public override bool SaveChanges()
        {
            return true;
        }
    }
}
