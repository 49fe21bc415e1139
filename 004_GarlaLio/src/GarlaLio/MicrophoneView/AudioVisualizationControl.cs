/*
 * Shows a scrolling bar chart of a microphone's loudness, measured from 8-bit PCM live audio.
 * Setting Microphone opens a PcmLiveSource whose content events keep the loudest level seen since
 * the last tick, as a percentage. A one-second timer pushes that level into a 60-entry queue,
 * resets it and repaints. The paint handler draws one bar per queued point, red at or above
 * Threshold and green below, then the threshold line and the axes. The threshold is fetched from
 * the device without blocking when a microphone is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using VideoOS.Platform.Live;
using VideoOS.Platform.Util;

namespace GarlaLio.MicrophoneView
{
	internal class AudioVisualizationControl : UserControl
	{
		/// <summary>
		/// Unsigned 8-bit PCM centres silence at 128, so levels are measured as distance from this
		/// value.
		/// </summary>
		private const byte DcOffset = 128;
		/// <summary>
		/// Number of bars kept; at one tick per second this is about a minute of history.
		/// </summary>
		private const int AudioDataHistoryLimit = 60;
		private readonly TimeSpan visualizerUpdateInterval = TimeSpan.FromSeconds(1);
		private readonly Timer timer;
        private readonly Queue<AudioChart.AudioDataPoint> datapoints = new Queue<AudioChart.AudioDataPoint>();

		private PcmLiveSource pcmLiveSource;
		private bool isLiveAudio;
		/// <summary>
		/// NaN means no threshold has been loaded yet, so DrawThreshold skips the line.
		/// </summary>
		private double threshold = double.NaN;
		private double currentMaxAudioLevel = double.NaN;

		private IContainer components;
		private Panel chartPanel;
		private Label thresholdLevelLabel;

		public AudioVisualizationControl()
		{
			DoubleBuffered = true;
			InitializeComponent();
			// Pre-fills the queue with 60 zero points, so the chart starts at full width and the
			// paint handler never divides by a zero count.
			CreateChart();
			timer = new Timer();
			StartVisualization(visualizerUpdateInterval);
		}

		public bool IsLiveAudio
		{
			set => isLiveAudio = value;
		}

		public VideoOS.Platform.Item Microphone
		{
			get => pcmLiveSource?.Item;
			set
			{
				// A null value is ignored and the current source stays open.
				if (value != null)
				{
					if (pcmLiveSource != null)
					{
						// The old source is unhooked and closed first, so its late events cannot
						// change the level of the new microphone.
						pcmLiveSource.LiveContentEvent -= PcmLiveSource_LiveContentEvent;
						pcmLiveSource.Close();
					}

					pcmLiveSource = new PcmLiveSource(value);
					// Not awaited; it reads Microphone, which already returns the new source's
					// Item at this point.
					UpdateThresholdAsync().Track(Tracker.Instance, "Update Microphone Alarm Level Threshold.");
					// With 8-bit samples each content byte is one sample, which is what
					// FindMaxValue assumes.
					pcmLiveSource.PcmSourceSettings.BitsPerSample = PcmSourceSettings.BitsPerSampleType.BITS_8;
					pcmLiveSource.PcmSourceSettings.SamplingRate = 48000;
					pcmLiveSource.Init();
					pcmLiveSource.LiveContentEvent += PcmLiveSource_LiveContentEvent;
					pcmLiveSource.LiveModeStart = true;
				}
			}
		}

		public double Threshold
		{
			// Falls back to 100 when unset, so bars only turn red at full scale.
			get => !double.IsNaN(threshold) ? threshold : 100;
			set => threshold = value;
		}

		protected override void DestroyHandle()
		{
			try
			{
				if (pcmLiveSource != null)
				{
					pcmLiveSource.LiveContentEvent -= PcmLiveSource_LiveContentEvent;
					pcmLiveSource.Close();
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Failed to destroy LiveContent event handler.");
			}

			base.DestroyHandle();
		}

		private void CreateChart()
		{
			for (int i = 0; i < AudioDataHistoryLimit; i++)
            {
                datapoints.Enqueue(new AudioChart.AudioDataPoint(0));
            }
		}

		private void DrawAxes(Graphics graphics)
		{
			graphics.FillRectangle(Brushes.Gray, 0, chartPanel.Height - 1, chartPanel.Width, 1);
			if (isLiveAudio)
			{
				graphics.FillRectangle(Brushes.Gray, 0, 0, 1, chartPanel.Height);
			}
			else
			{
				int centerWidth = Convert.ToInt32(chartPanel.Width / 2.0);
				graphics.FillRectangle(Brushes.Gray, centerWidth, 0, 1, chartPanel.Height);
			}
		}

		private void DrawThreshold(Graphics graphics)
		{
			if (!double.IsNaN(threshold))
			{
				SolidBrush thresholdBrush = new SolidBrush(BrandColors.Blue4);
				// Converts the percentage to pixels; for example, a 200 px panel and a threshold
				// of 30 give 60 px, so the line is drawn at y = 140.
				int thresholdHeight = Convert.ToInt32(((chartPanel.Height / 100.0) * Threshold));
				int thresholdStartingPointY = chartPanel.Height - thresholdHeight;

				graphics.FillRectangle(thresholdBrush, 0, thresholdStartingPointY, chartPanel.Width, 1);
				// The label sits above the line when there is room, otherwise just below it.
				if (chartPanel.Height - thresholdHeight > thresholdLevelLabel.Size.Height)
				{
					thresholdLevelLabel.Location = new Point(3, chartPanel.Height - (thresholdHeight + thresholdLevelLabel.Size.Height));
				}
				else
				{
					thresholdLevelLabel.Location = new Point(3, chartPanel.Height - (thresholdHeight - 2));
				}
			}
		}

		/// <summary>
		/// Only the largest byte is used; for example, a peak of 192 gives |192 - 128| / 128 * 100
		/// = 50.
		/// </summary>
		private double FindMaxValue(byte[] content)
		{
			//Finds how large the current signal is by checking when it is "furthest" away from being silent.
			return (Math.Abs(content.Max(value => value) - DcOffset) / (double)DcOffset) * 100;
		}

		private async Task UpdateThresholdAsync()
		{
			try
			{
				Threshold = await new AudioLevel.AudioLevelService().GetThresholdValueAsync(Microphone.FQID);
				thresholdLevelLabel.Text = $"{Math.Round(Threshold)}%";
			}
			catch (DriverCommandException dce)
			{
				Log.Error("Failed to retrieve alarm sensitivity level from device. {0}", dce.Message);
			}
		}
		private void StartVisualization(TimeSpan interval)
		{
			timer.Interval = (int)interval.TotalMilliseconds;
			// A Windows Forms timer raises Tick on the UI thread, so UpdateChart and Refresh run
			// there.
			timer.Tick += (s, a) => UpdateChart();
			timer.Start();
		}

		#region Event Handlers

		private void PcmLiveSource_LiveContentEvent(object sender, EventArgs e)
		{
			try
			{
                if (e is LiveContentPcmEventArgs pcmEvent && pcmEvent.LiveContent?.Content != null)
                {
                    double maxAudioValue = FindMaxValue(pcmEvent.LiveContent.Content); //Find the volume in current audio buffer.

                    // Keeps the peak across every buffer between ticks; the NaN check is needed
                    // because any comparison with NaN is false.
                    if (maxAudioValue > currentMaxAudioLevel || double.IsNaN(currentMaxAudioLevel))
                    {
                        currentMaxAudioLevel = maxAudioValue; //Update currentMaxAudioLevel value if found volume in an audio buffer had a higher value than the current max value.
					}
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Unable to get live microphone audio data.");
			}
		}

		private void UpdateChart()
		{
			if (datapoints.Count >= AudioDataHistoryLimit)
			{
                datapoints.Dequeue();
			}

            datapoints.Enqueue(new AudioChart.AudioDataPoint(currentMaxAudioLevel));
			// Reset so that each bar shows only the peak within one interval; if no buffers
			// arrive, the next bar is zero.
			currentMaxAudioLevel = 0;
            this.Refresh(); //Update chart GUI.
		}

		private void ChartPanel_Paint(object sender, PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			// Integer division; for example, a width of 200 with 60 points gives 3 px per bar and
			// a rounding error of 0.333.
			int barWidth = chartPanel.Width / datapoints.Count;
            int barHeight;
			double roundingError = ((double)chartPanel.Width / datapoints.Count) - barWidth;
			double roundingErrorSum = 0;
			int errorOffset = 0;
			int dataPointsDrawn = 0;

			foreach (AudioChart.AudioDataPoint dataPoint in datapoints)
			{
				barHeight = Convert.ToInt32((chartPanel.Height / 100d) * dataPoint.AudioLevel);
				int currentBarWidth = barWidth;
				bool barRoundingErrorNextToPrevious = false;

				//Uses of roundingError and roundingErrorSum to make the bars fill the panel width evenly, if they differ slightly. 
				roundingErrorSum += roundingError;
				// With an error of 0.333, every third bar gets one extra pixel and errorOffset
				// shifts all later bars; 60 bars then use 180 + 20 = 200 px.
				if (roundingErrorSum >= 1)
				{
					currentBarWidth++;
					roundingErrorSum--;
					barRoundingErrorNextToPrevious = true;
				}

				SolidBrush graphicsBrush = dataPoint.AudioLevel >= Threshold ? new SolidBrush(BrandColors.Red) : new SolidBrush(BrandColors.Green);
				graphics.FillRectangle(graphicsBrush, (barWidth * dataPointsDrawn) + errorOffset, chartPanel.Height - barHeight, currentBarWidth, barHeight);

				errorOffset = barRoundingErrorNextToPrevious ? errorOffset + 1 : errorOffset;
				dataPointsDrawn++;
			}
			// Drawn after the bars so the threshold line and axes stay on top.
			DrawThreshold(graphics);
			DrawAxes(graphics);
		}

		private void ChartPanel_Click(object sender, EventArgs e)
		{
			// Re-raises the panel's click as the control's own Click, since the panel covers the
			// control's surface.
			OnClick(new EventArgs());
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			if (disposing)
			{
				// Stops the timer so no tick repaints the control after disposal.
				timer.Stop();
				timer.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AudioVisualizationControl));
			chartPanel = new Panel();
			thresholdLevelLabel = new Label();
			chartPanel.SuspendLayout();
			SuspendLayout();
			// 
			// chartPanel
			// 
			chartPanel.CausesValidation = false;
			chartPanel.Controls.Add(thresholdLevelLabel);
			resources.ApplyResources(chartPanel, "chartPanel");
			chartPanel.Name = "chartPanel";
			chartPanel.Click += ChartPanel_Click;
			chartPanel.Paint += ChartPanel_Paint;
			// 
			// thresholdLevelLabel
			// 
			resources.ApplyResources(thresholdLevelLabel, "thresholdLevelLabel");
			thresholdLevelLabel.Name = "thresholdLevelLabel";
			// 
			// AudioVisualizationControl
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(chartPanel);
			Name = "AudioVisualizationControl";
			chartPanel.ResumeLayout(false);
			chartPanel.PerformLayout();
			ResumeLayout(false);
		}
	}
}
