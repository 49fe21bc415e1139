using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.LoggerRegistryConfig;
using GarlaLio.MicrophoneView.Timeline;
using GarlaLio.Properties;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Item = VideoOS.Platform.Item;

namespace GarlaLio.MicrophoneView
{
    /// <summary>
    /// Builds either the microphone control or an error panel for the view item, on the microphone
    /// that <see cref="MicrophoneViewItemManagerBase"/> keeps as an FQID property.
    /// </summary>
    internal class MicrophoneViewItemManager : MicrophoneViewItemManagerBase, IDisposable
    {
        private MicrophoneViewViewItemWpfUserControl microphoneViewItemUserControl;
        private ErrorMessageViewItemWpfUserControl errorMessageUserControl;

        public MicrophoneViewItemManager()
        { }

        public override ViewItemWpfUserControl GenerateViewItemWpfUserControl()
        {
            if (!SelectMicrophone())
                return CreateErrorUserMessageControl(Resources.MicrophoneNotSelected);

            try
            {
                microphoneViewItemUserControl = new MicrophoneViewViewItemWpfUserControl(selectedMicrophone);

                // The usage event fires once per picker selection. Clearing the flag stops later
                // regenerations of the control from reporting it again.
                if (userSelectedMicrophone)
                {
                    Tracker.Instance.TrackEvent(
                        "New Microphone View Added",
                        "Device Model", TrackerHelper.FindModel(selectedMicrophone.Name));
                    userSelectedMicrophone = false;
                }

                return microphoneViewItemUserControl;
            }
            catch (Exception ex)
            {
                // Lost connections and MIP errors are only logged. Anything else is also sent to
                // the tracker. Every path shows the same creation error panel.
                if (ex is System.ServiceModel.EndpointNotFoundException)
                {
                    // This error will appear for example when we add a view with a microphone view item and then are disconnected 
                    // from the server by shortly pausing it with the RecordingServer Manager
                    Log.Error("Failed to create microphone view", ex);
                    return CreateErrorUserMessageControl(Resources.MicrophoneViewCreationError);
                }
                
                if (ex is MIPException)
                {
                    Log.Error("Failed to create microphone view", ex);
                    return CreateErrorUserMessageControl(Resources.MicrophoneViewCreationError);
                }

                Tracker.Instance.TrackError("Microphone View Creation Error", ex);
                return CreateErrorUserMessageControl(Resources.MicrophoneViewCreationError);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                microphoneViewItemUserControl?.Close();
                errorMessageUserControl?.Close();
            }
        }

        private ErrorMessageViewItemWpfUserControl CreateErrorUserMessageControl(string errorMessage)
        {
            // Each call replaces the stored field, so Dispose closes only the most recently
            // created error panel.
            errorMessageUserControl = new ErrorMessageViewItemWpfUserControl(errorMessage);
            return errorMessageUserControl;
        }
    }
}
