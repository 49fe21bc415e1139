using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.LoggerRegistryConfig;
using GarlaLio.MicrophoneView.Timeline;
using GarlaLio.Properties;
using Telvonex.OptimizerCommon.UI.Util;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Item = VideoOS.Platform.Item;

namespace GarlaLio.MicrophoneView
{
    /// <summary>
    /// The microphone of a microphone view item, kept as an FQID property, and its timeline source.
    /// Apart from the WPF control of <see cref="MicrophoneViewItemManager"/>, so that it also loads
    /// where WPF does not.
    /// </summary>
    internal class MicrophoneViewItemManagerBase : ViewItemManager
    {
        [Localizable(false)]
        // Don't localize this string, it is used to generate the AddOn properties
        private const string SelectedMicrophonePropertyName = "Microphone";
        protected Item selectedMicrophone;
        private string fqidStr;
        protected bool userSelectedMicrophone;

        public MicrophoneViewItemManagerBase()
            : base(Resources.MicrophoneViewTitle)
        { }

        public override IEnumerable<TimelineSequenceSource> TimelineSequenceSources
        {
            get
            {
                try
                {
                    // Always returns a list, never null. It is empty when there is no source for
                    // the microphone or the lookup fails.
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
                    // Logged rather than tracked, since this shows up during a refresh before the
                    // source is complete.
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
                // An empty value means no microphone has been chosen yet. If an exception occurs,
                // the previous selectedMicrophone is kept.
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
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Finds the stored microphone, or asks the user for one and stores it; false when none is
        /// chosen.
        /// </summary>
        internal bool SelectMicrophone()
        {
            try
            {
                // It takes sometimes until we get the fqid information for the microphone
                // this should work the times that we don't get the information within the first call
                if (selectedMicrophone == null)
                    PropertiesLoaded();

                // Only an empty stored value prompts the user. A stored FQID that no longer
                // resolves to an item ends in the "not selected" panel without asking again.
                if (selectedMicrophone == null)
                {
                    if (string.IsNullOrEmpty(fqidStr))
                        selectedMicrophone = GetMicrophoneFromUser();

                    if (selectedMicrophone != null)
                    {
                        // Stored as FQID XML because PropertiesLoaded rebuilds the item with new
                        // FQID(fqidStr), so the next load finds the same microphone.
                        SetProperty(SelectedMicrophonePropertyName, selectedMicrophone.FQID.ToXmlNode().OuterXml);
                        SaveProperties();
                        userSelectedMicrophone = true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }

            return true;
        }

        private Item GetMicrophoneFromUser()
        {
            ItemPickerHelper itemPickerHelper = new ItemPickerHelper
            {
                FilterKinds = new List<Guid> { Kind.Microphone },
                AutoAcceptOnSingleSelection = true,
                Title = Resources.MicrophoneItemSelect,
                Header = Resources.MicrophoneItemSelect
            };
            // A null result is treated by the caller as no selection.
            return itemPickerHelper.GetItem();
        }
    }
}
