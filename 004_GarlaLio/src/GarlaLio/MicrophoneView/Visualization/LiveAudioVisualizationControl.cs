/*
 * Draws a live, scrolling bar chart of microphone loudness. Once Microphone is set, a PCM live
 * source delivers 16-bit audio blocks. The peak of each block becomes a 0–100 level, and the
 * loudest level since the last tick is held in currentMaxAudioLevel. A 250 ms timer moves that
 * level into a fixed 300-point queue and repaints, and DrawBars then groups the points into bars
 * that fit the control's width. Server AudioRising and AudioFalling events for the same microphone
 * set flags that colour a bar red instead of green.
 */
using Telvonex.OptimizerCommon.SystemControl.Communication;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;
using VideoOS.Platform.Util;

namespace GarlaLio.MicrophoneView.Visualization
{
    using Telvonex.OptimizerCommon.UI.Util;
    using GarlaLio.MicrophoneView.AudioChart;

    internal class LiveAudioVisualizationControl : Control
    {
        private const ushort DcOffset = 0x8000;   // The 16-bit digital offset value (Signed)
        /// <summary>
        /// Points are grouped into wider bars until each bar is more than this many pixels wide.
        /// </summary>
        private const int MinBarWidth = 1;
        /// <summary>
        /// Bars that hold real audio but come out shorter than this many pixels are raised to this
        /// height, so quiet sound stays visible.
        /// </summary>
        private const int MinBarHeight = 5;

        #region AudioEventRelatedFields

        /// <summary>
        /// CreateChart fills the queue to this length and UpdateChart keeps it there by dropping
        /// one point for each point it adds. Sequence indices below this value belong to the
        /// initial zero placeholders.
        /// </summary>
        private const int AudioDataHistoryLimit = 300;

        [System.ComponentModel.Localizable(false)]
        private const string AudioRisingMessage = "AudioRising";

        [System.ComponentModel.Localizable(false)]
        private const string AudioFallingMessage = "AudioFalling";

        /// <summary>
        /// Tick period for UpdateChart, so the 300-point history spans about 75 seconds.
        /// </summary>
        private readonly TimeSpan visualizerUpdateInterval = TimeSpan.FromSeconds(0.250);
        private readonly Queue<AudioDataPoint> datapoints = new Queue<AudioDataPoint>();
        /// <summary>
        /// Loudest level seen since the last tick, where NaN means no audio block arrived in that
        /// tick. The content handler writes it, and UpdateChart reads and resets it.
        /// </summary>
        private double currentMaxAudioLevel = double.NaN;

        private readonly System.Windows.Forms.Timer timer;

        private EventListener audioChangeListener;
        private PcmLiveSource pcmLiveSource;
        /// <summary>
        /// Starts at DateTime.MinValue, so ticks before any audio arrives produce NaN points
        /// instead of repeating the last point.
        /// </summary>
        private DateTime lastDataTime;
        /// <summary>
        /// Next sequence index to assign. It rises by one per point and is never reset, which lets
        /// DrawBars group points by index / j.
        /// </summary>
        private int sequenceIndexCounter;
        /// <summary>
        /// True from an AudioRising event until the next AudioFalling event.
        /// </summary>
        private bool isAudioRising;
        /// <summary>
        /// Latches an AudioRising until a tick records it, so a rise that falls again within one
        /// tick still marks one point.
        /// </summary>
        private bool didAudioRise;
        private System.ComponentModel.IContainer components;

        #endregion AudioEventRelatedFields

        /// <summary>
        /// The history is filled before the timer starts, because UpdateChart reads the queue's
        /// last point and DrawBars peeks its first.
        /// </summary>
        public LiveAudioVisualizationControl()
        {
            this.DoubleBuffered = true;

            this.InitializeComponent();

            this.CreateChart();

            this.timer = new System.Windows.Forms.Timer();

            this.StartLiveVisualization(this.visualizerUpdateInterval);
        }

        /// <summary>
        /// Returns null until a microphone is set. A null value is ignored. A new item closes the
        /// previous source's subscription, opens a 16-bit, 48 kHz PCM source and listens for server
        /// event indications.
        /// </summary>
        public Item Microphone
        {
            get
            {
                return this.pcmLiveSource?.Item;
            }
            set
            {
                if (value != null)
                {
                    if (this.pcmLiveSource != null)
                    {
                        this.pcmLiveSource.LiveContentEvent -= this.PcmLiveSource_LiveContentEvent;
                        this.pcmLiveSource.Close();
                    }
                    // For LiveSource: This has to be called before Init (else the video will be empty).
                    this.pcmLiveSource = new PcmLiveSource(value);

                    this.pcmLiveSource.PcmSourceSettings.BitsPerSample = PcmSourceSettings.BitsPerSampleType.BITS_16;
                    this.pcmLiveSource.PcmSourceSettings.SamplingRate = 48000;
                    this.pcmLiveSource.Init();
                    this.pcmLiveSource.LiveContentEvent += this.PcmLiveSource_LiveContentEvent;

                    // Sets the SurveillanceTimeline.SetSingleSourceOnly flag true, which will be used to
                    // make Surveillance turn off the spinner.
                    this.pcmLiveSource.LiveModeStart = true;

                    this.audioChangeListener = EventListener.Create("Server.NewEventsIndication");
                    this.audioChangeListener.OnNewEvent += this.AudioChangeEventMessageHandler;
                }
            }
        }

        /// <summary>
        /// Stops the timer and detaches from the live source and the event listener. Any failure is
        /// tracked, and base.DestroyHandle still runs.
        /// </summary>
        protected override void DestroyHandle()
        {
            try
            {
                if (this.timer != null)
                {
                    this.timer.Dispose();
                }

                if (this.pcmLiveSource != null)
                {
                    this.pcmLiveSource.LiveContentEvent -= this.PcmLiveSource_LiveContentEvent;
                    this.pcmLiveSource.Close();
                }

                if (this.audioChangeListener != null)
                {
                    this.audioChangeListener.OnNewEvent -= this.AudioChangeEventMessageHandler;
                    EventListener.Release("Server.NewEventsIndication");
                }
            }
            catch (Exception excp)
            {
                Tracker.Instance.TrackException(excp);
            }

            base.DestroyHandle();
        }

        /// <summary>
        /// Seeds the queue with 300 zero-level points indexed 0 to 299, so the chart starts full
        /// and flat and sequenceIndexCounter ends at 300.
        /// </summary>
        private void CreateChart()
        {
            while (this.sequenceIndexCounter < AudioDataHistoryLimit)
            {
                this.datapoints.Enqueue(new AudioDataPoint(0, this.sequenceIndexCounter++, false));
            }
        }

        /// <summary>
        /// Groups consecutive points that share SequenceIndex / j into one bar, taking the group's
        /// highest level and OR-ing its threshold flags. It then spreads the leftover width over
        /// the first bars and fills them.
        /// </summary>
        private void DrawBars(Graphics g)
        {
            SolidBrush ThresholdBrush;
            Dictionary<Rectangle, SolidBrush> Rectangles = new Dictionary<Rectangle, SolidBrush>();
            int j = 1;

            int m = this.datapoints.Count;

            // Raises the group size j until bars are wider than MinBarWidth. For example, Width
            // 400 with 300 points gives 400/300 = 1, so j becomes 2 and m becomes 150, giving bars
            // 2 px wide.
            while ((this.Width / m) <= MinBarWidth)
            {
                m = this.datapoints.Count;
                m = m / j;
                j = ((this.Width / m) <= MinBarWidth ? j + 1 : j);
            }

            int VisualElement_Width = this.Width / m;
            double PosFloat = (double)this.Width / (double)m;
            // Fraction of a pixel lost per bar by integer division: 400/150 is 2.67, so each bar
            // loses 0.67 px.
            double Error = PosFloat - VisualElement_Width;
            double ErrorCounter = 0;
            int AdditionalPixCounter = 0;

            var list = this.datapoints.ToList();

            // Bar positions are measured from the first point's group number.
            int StartIndex = this.datapoints.Peek().SequenceIndex / j;
            int currentIndex = this.datapoints.Peek().SequenceIndex / j;

            int i = 0;
            while (i < list.Count)
            {
                int AudLevel = 0;
                var ThresholdMet = false;
                int p = 0;
                bool DataFound = false;

                // Collects every following point whose group number equals currentIndex. NaN
                // levels count toward the threshold flag but not the height.
                for (; (i + p < list.Count) && (!(currentIndex != list[i + p].SequenceIndex / j)); p++)
                {
                    ThresholdMet = list[i + p].ThresholdMet || ThresholdMet;

                    if (!double.IsNaN(list[i + p].AudioLevel))
                    {
                        DataFound = true;
                        // Levels are percentages, so a level of 50 on a 60 px control gives a 30
                        // px bar.
                        var AudLevelLocal = Convert.ToInt32((this.Height / 100.0) * (list[i + p].AudioLevel));
                        AudLevel = AudLevelLocal > AudLevel ? AudLevelLocal : AudLevel;
                    }
                }
                // Only points past the placeholder range are lifted to MinBarHeight, so the
                // initial zero history stays flat.
                if (DataFound && AudLevel < MinBarHeight && list[i].SequenceIndex > AudioDataHistoryLimit)
                {
                    AudLevel = MinBarHeight;
                }

                i = (p > 0) ? i + p : i + 1;

                // A group is drawn only if at least j points follow it, so the newest group is
                // never drawn.
                if (i <= (list.Count - j))
                {
                    ThresholdBrush = new SolidBrush(ThresholdMet ? BrandColors.Red : BrandColors.Green);

                    // Bars are offset by half a slot from the left edge.
                    Rectangles.Add(new Rectangle((VisualElement_Width * Math.Abs(StartIndex - currentIndex)) + Convert.ToInt32(PosFloat / 2), this.Height - AudLevel,
                        VisualElement_Width, AudLevel), ThresholdBrush);

                    // Counts the whole pixels lost to rounding. For 0.67 px per bar, about 99 of
                    // them accumulate over 149 bars.
                    ErrorCounter += Error;

                    if (ErrorCounter >= 1)
                    {
                        AdditionalPixCounter++;
                        ErrorCounter -= 1;
                    }

                    currentIndex++;
                }
            }

            // The first AdditionalPixCounter bars each grow by one pixel and shift right by their
            // own index. Later bars shift by the full count, so the bars stay adjacent and fill
            // the width.
            foreach (var Rect in Rectangles.Select((entry, index) => new { entry, index }))
            {
                int x;
                int width;
                if (Rect.index < AdditionalPixCounter)
                {
                    x = Rect.entry.Key.X + Rect.index;
                    width = Rect.entry.Key.Width + 1;
                }
                else
                {
                    x = Rect.entry.Key.X + AdditionalPixCounter;
                    width = Rect.entry.Key.Width;
                }

                Rectangle MyRectangle = new Rectangle(x, Rect.entry.Key.Y, width, Rect.entry.Key.Height);
                g.FillRectangle(Rect.entry.Value, MyRectangle);
            }

            // One brush is created per bar and disposed only after every bar has been drawn.
            foreach (var brush in Rectangles.Values)
            {
                brush.Dispose();
            }
        }

        /// <summary>
        /// Reads little-endian 16-bit samples, takes the highest absolute value and converts it to
        /// dBFS, then scales it to a percentage. A peak of 32768 gives 0 dB, which is 100. A peak
        /// of 1 gives about -90.3 dB, which is about 6.3.
        /// </summary>
        private double FindDBFSValue(byte[] content)
        {
            var SampleArray = new int[content.Length / 2];

            for (int index = 0; index < content.Length; index += 2)
            {
                var y = (short)((content[index + 1] << 8) + content[index]);

                SampleArray[index / 2] = y;
            }

            double Max = SampleArray.Max((int v) => Math.Abs(v));
            // A block of all-zero samples takes the -96.33 dB floor, which maps to 0.
            var ReturnValue = Max > 0 ? 20 * Math.Log10(Max / 32768) : -96.33;

            return ((ReturnValue + 96.33) / 96.33) * 100;
        }

        /// <summary>
        /// Returns false if either FQID is null, and compares only ObjectId.
        /// </summary>
        private bool IsFqidEqual(FQID fqid1, FQID fqid2)
        {
            if (fqid1 == null || fqid2 == null)
            {
                return false;
            }

            return fqid1.ObjectId.Equals(fqid2.ObjectId);
        }

        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so UpdateChart can call Refresh
        /// directly.
        /// </summary>
        private void StartLiveVisualization(TimeSpan interval)
        {
            this.timer.Interval = (int)interval.TotalMilliseconds;

            this.timer.Tick += (s, a) =>
            {
                this.UpdateChart();
            };
            this.timer.Start();
        }

        /// <summary>
        /// Advances the chart by one point per tick and then repaints.
        /// </summary>
        private void UpdateChart()
        {
            // Dequeues before reading Last, which is safe because the queue never drops below 299
            // points here.
            if (this.datapoints.Count >= AudioDataHistoryLimit)
            {
                this.datapoints.Dequeue();
            }

            AudioDataPoint datapoint;
            if (Double.IsNaN(this.currentMaxAudioLevel))
            {
                DateTime curTime = DateTime.Now;
                // A tick with no audio within one second of the last audio repeats the previous
                // point, bridging short gaps between blocks. Longer gaps add a NaN point, which
                // DrawBars shows with no height.
                if ((new TimeSpan(curTime.Ticks - this.lastDataTime.Ticks)) < TimeSpan.FromMilliseconds(1000))
                {
                    var lastItem = this.datapoints.Last();
                    datapoint = new AudioDataPoint(lastItem.AudioLevel, this.sequenceIndexCounter++, lastItem.ThresholdMet);
                }
                else
                {
                    datapoint = new AudioDataPoint(this.currentMaxAudioLevel, this.sequenceIndexCounter++, this.didAudioRise);
                }
            }
            else
            {
                datapoint = new AudioDataPoint(this.currentMaxAudioLevel, this.sequenceIndexCounter++, this.didAudioRise);
                this.lastDataTime = DateTime.Now;
            }

            this.datapoints.Enqueue(datapoint);

            // The rise latch is cleared only once the audio has fallen, so bars stay red while it
            // keeps rising.
            if (!this.isAudioRising)
            {
                this.didAudioRise = false;
            }

            // The tick's maximum is reset so the next tick gathers a new peak.
            this.currentMaxAudioLevel = double.NaN;

            this.Refresh();
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            var g = e.Graphics;

            this.DrawBars(g);
        }

        /// <summary>
        /// Keeps only the loudest block since the last tick. Any failure while reading a block is
        /// tracked and does not stop later blocks.
        /// </summary>
        private void PcmLiveSource_LiveContentEvent(object sender, EventArgs e)
        {
            try
            {
                var liveSourcePcmEv = e as LiveContentPcmEventArgs;

                if (liveSourcePcmEv?.LiveContent?.Content != null)
                {
                    var MaxAudioLevel = this.FindDBFSValue(liveSourcePcmEv.LiveContent.Content);

                    if (MaxAudioLevel > this.currentMaxAudioLevel || Double.IsNaN(this.currentMaxAudioLevel))
                    {
                        this.currentMaxAudioLevel = MaxAudioLevel;
                    }
                }
            }
            catch (Exception excp)
            {
                Tracker.Instance.TrackException(excp, "Unable to get live microphone audio data.");
            }
        }

        /// <summary>
        /// Reacts only to AudioRising and AudioFalling events whose source ObjectId matches this
        /// microphone. A rise sets both flags, and a fall clears only isAudioRising.
        /// </summary>
        private void AudioChangeEventMessageHandler(object sender, NewMessageEventArgs e)
        {
            var eventObject = e.Message.Data as IEnumerable<BaseEvent>;
            if (eventObject != null)
            {
                foreach (BaseEvent baseEvent in eventObject)
                {
                    if (this.IsFqidEqual(baseEvent.EventHeader.Source.FQID, this.pcmLiveSource.Item.FQID))
                    {
                        if (baseEvent.EventHeader.Message == AudioRisingMessage || baseEvent.EventHeader.Message == AudioFallingMessage)
                        {
                            this.isAudioRising = baseEvent.EventHeader.Message == AudioRisingMessage;

                            if (baseEvent.EventHeader.Message == AudioRisingMessage)
                            {
                                this.didAudioRise = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the parent's Click event, so clicking the chart acts like clicking the containing
        /// view.
        /// </summary>
        private void SelectView_Click(object sender, EventArgs e)
        {
            this.InvokeOnClick(this.Parent, new EventArgs());
        }

        /// <summary>
        /// The timer is disposed here as well as in DestroyHandle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.components?.Dispose();
                this.timer?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LiveAudioVisualizationControl));
            this.SuspendLayout();
            // 
            // LiveAudioVisualizationControl
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "LiveAudioVisualizationControl";
            this.Click += new System.EventHandler(this.SelectView_Click);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            this.ResumeLayout(false);
        }
    }
}
