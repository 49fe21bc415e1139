/*
 * Shows a microphone icon whose shade tells whether audio was rising at the Smart Client's current
 * playback time. Setting Microphone asks for the current playback time, shows and shades the icon,
 * and subscribes to playback time indications. Each indication stores the new time and reshades
 * the icon through SetAudioImage. SetAudioImage asks TimelineNonSilenceSourceManager whether audio
 * was rising at that time, and picks one of three shared icons according to the client theme.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.UI.Util;
using GarlaLio.MicrophoneView.Timeline;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace GarlaLio.MicrophoneView.Visualization
{
    internal class PlaybackAudioVisualizationControl : UserControl
    {
        /// <summary>
        /// The icons are built once and shared by all instances, with two of them recoloured copies
        /// of the same white image.
        /// </summary>
        private static readonly Image AudioStateIconLight = Properties.Resources.Audio_White_96x96;
        private static readonly Image AudioStateIconFaded = ImageManipulator.Colorize(Properties.Resources.Audio_White_96x96, BrandColors.Grey4);
        private static readonly Image AudioStateIconDark = ImageManipulator.Colorize(Properties.Resources.Audio_White_96x96, BrandColors.Grey9);

        #region AudioEventRelatedFields

        private MessageListener currentPlaybackTimeListener;
        /// <summary>
        /// Holds the playback time used to look up the audio state. It is replaced by the time
        /// requested in the Microphone setter and by each indication.
        /// </summary>
        private DateTime currentPlaybackTimeUtc = DateTime.UtcNow;
        private Item microphone;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel chartPanel;
        private System.Windows.Forms.PictureBox pBoxMic;

        #endregion AudioEventRelatedFields

        public PlaybackAudioVisualizationControl()
        {
            this.DoubleBuffered = true;
            this.InitializeComponent();
        }

        /// <summary>
        /// Takes the first reply to the playback time request as the starting time, then listens
        /// for later time changes.
        /// </summary>
        public Item Microphone
        {
            get
            {
                return this.microphone;
            }
            set
            {
                this.microphone = value;

                var result = EnvironmentManager.Instance.SendMessage(new Message("SmartClient.GetCurrentPlaybackTimeRequest"));
                this.currentPlaybackTimeUtc = Convert.ToDateTime(result.First());

                // UI
                this.pBoxMic.Visible = true;
                this.SetAudioImage();

                // Message listeners
                this.currentPlaybackTimeListener = MessageListener.Create("SmartClient.PlaybackCurrentTimeIndication");
                this.currentPlaybackTimeListener.OnNewMessage += this.PlaybackCurrentTimeIndicationHandler;
            }
        }

        /// <summary>
        /// Reshades the icon for the stored playback time, for example after a theme change.
        /// </summary>
        public void UpdateUI()
        {
            this.SetAudioImage();
        }

        /// <summary>
        /// Detaches and releases the playback time listener. A failure is tracked, and
        /// base.DestroyHandle still runs.
        /// </summary>
        protected override void DestroyHandle()
        {
            try
            {
                if (this.currentPlaybackTimeListener != null)
                {
                    this.currentPlaybackTimeListener.OnNewMessage -= this.PlaybackCurrentTimeIndicationHandler;
                    MessageListener.Release("SmartClient.PlaybackCurrentTimeIndication");
                }
            }
            catch (Exception excp)
            {
                Tracker.Instance.TrackException(excp);
            }

            base.DestroyHandle();
        }

        /// <summary>
        /// On the dark theme, rising audio shows the light icon and silence the dark one. On other
        /// themes, rising audio shows the dark icon and silence the faded one.
        /// </summary>
        private void SetAudioImage()
        {
            if (ClientControl.Instance.Theme.ThemeType == VideoOS.Platform.Client.ThemeType.Dark)
            {
                this.pBoxMic.Image = TimelineNonSilenceSourceManager.Instance.GetIfAudioRising(this.Microphone, this.currentPlaybackTimeUtc) ? AudioStateIconLight : AudioStateIconDark;
            }
            else
            {
                this.pBoxMic.Image = TimelineNonSilenceSourceManager.Instance.GetIfAudioRising(this.Microphone, this.currentPlaybackTimeUtc) ? AudioStateIconDark : AudioStateIconFaded;
            }
        }

        private void ChartPanel_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// A message whose data can't be converted to a date is tracked, and the icon is left as it
        /// was.
        /// </summary>
        private void PlaybackCurrentTimeIndicationHandler(object sender, NewMessageEventArgs e)
        {
            try
            {
                this.currentPlaybackTimeUtc = Convert.ToDateTime(e.Message.Data);

                this.SetAudioImage();
            }
            catch (Exception excp)
            {
                Tracker.Instance.TrackException(excp);
            }
        }

        /// <summary>
        /// Raises the parent's Click event, so clicking the panel or icon acts like clicking the
        /// containing view.
        /// </summary>
        private void SelectView_Click(object sender, EventArgs e)
        {
            this.InvokeOnClick(this.Parent, new EventArgs());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaybackAudioVisualizationControl));
            this.chartPanel = new System.Windows.Forms.Panel();
            this.pBoxMic = new System.Windows.Forms.PictureBox();
            this.chartPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pBoxMic)).BeginInit();
            this.SuspendLayout();
            // 
            // chartPanel
            // 
            this.chartPanel.CausesValidation = false;
            this.chartPanel.Controls.Add(this.pBoxMic);
            resources.ApplyResources(this.chartPanel, "chartPanel");
            this.chartPanel.Name = "chartPanel";
            this.chartPanel.Click += new System.EventHandler(this.SelectView_Click);
            this.chartPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.ChartPanel_Paint);
            // 
            // pBoxMic
            // 
            resources.ApplyResources(this.pBoxMic, "pBoxMic");
            this.pBoxMic.Name = "pBoxMic";
            this.pBoxMic.TabStop = false;
            this.pBoxMic.Click += new System.EventHandler(this.SelectView_Click);
            // 
            // PlaybackAudioVisualizationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chartPanel);
            this.Name = "PlaybackAudioVisualizationControl";
            this.chartPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pBoxMic)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
