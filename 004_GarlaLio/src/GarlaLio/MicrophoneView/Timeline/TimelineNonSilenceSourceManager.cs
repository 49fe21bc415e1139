/*
 * Keeps one TimelineNonSilenceSource per microphone, keyed by the string form of its FQID object
 * id, in a singleton that is created on first access to Instance. GetTimelineSource creates and
 * stores a source on the first request for a microphone. GetIfAudioRising consults only sources
 * that already exist.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace GarlaLio.MicrophoneView.Timeline
{
    internal sealed class TimelineNonSilenceSourceManager
    {
        private static TimelineNonSilenceSourceManager instance;

        private readonly Dictionary<string, TimelineNonSilenceSource> timelineSourceDict = new Dictionary<string, TimelineNonSilenceSource>();

        private TimelineNonSilenceSourceManager()
        {
            // Intentionally blank. Prevents external construction.
        }

        public static TimelineNonSilenceSourceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TimelineNonSilenceSourceManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// A null microphone returns null. Later calls for the same microphone return the same
        /// source, so its cache carries over between calls.
        /// </summary>
        public TimelineSequenceSource GetTimelineSource(Item microphone)
        {
            if (microphone == null)
            {
                return null;
            }

            var key = microphone.FQID.ObjectId.ToString();

            if (!timelineSourceDict.ContainsKey(key))
            {
                var timelineSource = new TimelineNonSilenceSource(microphone);
                timelineSourceDict.Add(key, timelineSource);
            }

            return timelineSourceDict[key];
        }

        /// <summary>
        /// No source is created here. A microphone that GetTimelineSource has not seen yet gives
        /// false.
        /// </summary>
        public bool GetIfAudioRising(Item microphone, DateTime timestampUtc)
        {
            var key = microphone.FQID.ObjectId.ToString();

            return timelineSourceDict.ContainsKey(key) && timelineSourceDict[key].GetIfAudioRising(timestampUtc);
        }
    }
}
