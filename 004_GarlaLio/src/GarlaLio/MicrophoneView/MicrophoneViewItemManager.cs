/*
 * Shows one microphone in a view item. The microphone's FQID is saved in the item's properties and
 * resolved to a configuration item, and the code builds either a microphone control or an
 * error-message control. PropertiesLoaded resolves the saved property.
 * GenerateViewItemWpfUserControl retries that step, asks the user to pick a microphone only when
 * nothing was saved, and then saves the pick. Timeline sources come from the shared non-silence
 * source manager for the current microphone. Dispose closes whichever controls were created.
 */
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
    internal class MicrophoneViewItemManager : ViewItemManager, IDisposable
    {
        [Localizable(false)]
        // Don't localize this string, it is used to generate the AddOn properties
        private const string SelectedMicrophonePropertyName = "Microphone";
        private MicrophoneViewViewItemWpfUserControl microphoneViewItemUserControl;
        private ErrorMessageViewItemWpfUserControl errorMessageUserControl;
        /// <summary>
        /// Stays null until it is resolved from the saved property or picked by the user; null
        /// leads to the "not selected" error control.
        /// </summary>
        private Item selectedMicrophone;
        /// <summary>
        /// Raw saved property text; if it is empty nothing was saved, and if it is non-empty but
        /// unresolved the saved microphone could not be found.
        /// </summary>
        private string fqidStr;
        /// <summary>
        /// Set after a user pick so the tracking event fires once, on the next successful control
        /// creation.
        /// </summary>
        private bool userSelectedMicrophone;

        public MicrophoneViewItemManager()
            : base(Resources.MicrophoneViewTitle)
        { }

        /// <summary>
        /// Yields at most one source; every failure path returns an empty list instead of throwing
        /// to the caller.
        /// </summary>
        public override IEnumerable<TimelineSequenceSource> TimelineSequenceSources
        {
            get
            {
                try
                {
                    TimelineSequenceSource timelineSource = TimelineNonSilenceSourceManager.Instance.GetTimelineSource(selectedMicrophone);
                    if (timelineSource != null)
                        return new List<TimelineSequenceSource> { timelineSource };
                    return new List<TimelineSequenceSource>();
                }
                catch (System.ServiceModel.EndpointNotFoundException endpointNotFound)
                {
                    // Sometimes we get this exception when Microphone View Item is refreshed
                    // because the source doesn't have all the information yet that it will after it has finished doing its own refresh
                    Log.Error("Unable to get TimelineSequenceSources, " + endpointNotFound.Message);
                    return new List<TimelineSequenceSource>();
                }
                catch (Exception e)
                {
                    Tracker.Instance.TrackError("Fetch Timeline Sequence Sources", e);
                    return new List<TimelineSequenceSource>();
                }
            }
        }

        public override void PropertiesLoaded()
        {
            try
            {
                // Reads back the FQID XML that GenerateViewItemWpfUserControl stores with
                // SetProperty.
                fqidStr = GetProperty(SelectedMicrophonePropertyName);

                if (string.IsNullOrEmpty(fqidStr))
                    selectedMicrophone = null;
                else
                {
                    FQID selectedMicrophoneFqid = new FQID(fqidStr);
                    selectedMicrophone = VideoOS.Platform.Configuration.Instance.GetItem(selectedMicrophoneFqid);
                }
            }
            catch (Exception ex)
            {
                // On failure selectedMicrophone keeps whatever value it had before.
                Tracker.Instance.TrackException(ex);
            }
        }

        public override ViewItemWpfUserControl GenerateViewItemWpfUserControl()
        {
            try
            {
                // It takes sometimes until we get the fqid information for the microphone
                // this should work the times that we don't get the information within the first call
                if (selectedMicrophone == null)
                    PropertiesLoaded();

                if (selectedMicrophone == null)
                {
                    // Prompts only when nothing was saved, so a saved FQID that cannot be resolved
                    // yet gives the error control and the saved choice is not overwritten.
                    if (string.IsNullOrEmpty(fqidStr))
                        selectedMicrophone = GetMicrophoneFromUser();

                    if (selectedMicrophone != null)
                    {
                        // Saves the FQID as XML text so a later PropertiesLoaded can rebuild it
                        // with new FQID(string).
                        SetProperty(SelectedMicrophonePropertyName, selectedMicrophone.FQID.ToXmlNode().OuterXml);
                        SaveProperties();
                        userSelectedMicrophone = true;
                    }
                    else
                    {
                        return CreateErrorUserMessageControl(Resources.MicrophoneNotSelected);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are only tracked and execution falls through, so the second block
                // may build the control with a null microphone and relies on its own catch.
                Tracker.Instance.TrackException(ex);
            }

            try
            {
                microphoneViewItemUserControl = new MicrophoneViewViewItemWpfUserControl(selectedMicrophone);

                if (userSelectedMicrophone)
                {
                    Tracker.Instance.TrackEvent(
                        "New Microphone View Added",
                        "Device Model", TrackerHelper.FindModel(selectedMicrophone.Name));
                    // Cleared so that regenerating the control for the same item does not count as
                    // a new view again.
                    userSelectedMicrophone = false;
                }

                return microphoneViewItemUserControl;
            }
            catch (Exception ex)
            {
                // All three branches return the same error control; they differ only in whether
                // the error is logged or sent to the tracker.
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

        /// <summary>
        /// Limits the picker to the microphone kind and auto-accepts when only one exists; the
        /// caller treats a null result as no selection.
        /// </summary>
        private Item GetMicrophoneFromUser()
        {
            ItemPickerHelper itemPickerHelper = new ItemPickerHelper
            {
                FilterKinds = new List<Guid> { Kind.Microphone },
                AutoAcceptOnSingleSelection = true,
                Title = Resources.MicrophoneItemSelect,
                Header = Resources.MicrophoneItemSelect
            };
            return itemPickerHelper.GetItem();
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
                // Closes the current controls only; nothing else is released and no finalizer work
                // is done.
                microphoneViewItemUserControl?.Close();
                errorMessageUserControl?.Close();
            }
        }

        private ErrorMessageViewItemWpfUserControl CreateErrorUserMessageControl(string errorMessage)
        {
            // Replaces the field, so Dispose closes only the most recently created error control.
            errorMessageUserControl = new ErrorMessageViewItemWpfUserControl(errorMessage);
            return errorMessageUserControl;
        }
    }
}
