/*
 * Plays and shows the audio of one microphone inside a view item. The header holds the microphone
 * name and a mute toggle icon, and a panel below it holds either a live or a playback
 * visualization, depending on whether the window shows a live workspace. The constructor picks the
 * mode, creates a muted audio player for the microphone, themes the header and subscribes to
 * theme-change and workspace-change messages. KillUserControl unregisters those receivers, closes
 * the player and clears the panel. Muting follows userMuteState together with the Selected flag,
 * and clicking the icon flips the effective state explicitly.
 */
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.AudioPlayerService;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;
using GarlaLio.Properties;
using GarlaLio.MicrophoneView.Timeline;
using GarlaLio.MicrophoneView.Visualization;

namespace GarlaLio.MicrophoneView
{
    /// <summary>
    /// View item content that plays and visualizes the audio of a microphone
    /// </summary>
    class MicrophoneViewUserControl : UserControl
    {
        /// <summary>
        /// Its FQID feeds the audio player and its Name becomes the header title.
        /// </summary>
        private readonly Item microphone;
        /// <summary>
        /// Read again on every workspace change to decide between live and playback.
        /// </summary>
        private readonly Item window;

        /// <summary>
        /// Handles returned by RegisterReceiver, kept so that KillUserControl can unregister
        /// exactly these subscriptions.
        /// </summary>
        private object themeChangedReceiver;
        private object workspaceChangedReceiver;

        private IAudioPlayer audioPlayer;

        /// <summary>
        /// Default defers to selection, so the item is muted whenever it is not selected. Muted and
        /// Unmuted override selection until Selected is assigned again.
        /// </summary>
        private MuteState userMuteState;

        /// <summary>
        /// At most one of the two is on the panel at a time, and UpdateAudioMode picks it from
        /// isLiveMode.
        /// </summary>
        private LiveAudioVisualizationControl liveAudioVisualizationControl;
        private PlaybackAudioVisualizationControl playbackAudioVisualizationControl;

        private bool selected = false;
        private bool isLiveMode;

        public MicrophoneViewUserControl(Item microphone, Item window)
        {
            InitializeComponent();
            this.microphone = microphone;
            this.window = window;

            // The mode must be known before UpdateAudioMode builds the matching visualization. The
            // player is created next, and only after that does InitUI read the mute state for the
            // icon.
            isLiveMode = WindowHelper.IsLiveWorkSpace(window);

            UpdateAudioMode();
            InitAudioPlayer();
            InitUI();
            InitEventListeners();

            Tracker.Instance.TrackEvent("Microphone View Shown");
        }

        public bool Selected
        {
            get => selected;

            set
            {
                try
                {
                    selected = value;
                    // Selecting forces Unmuted, and deselecting resets to Default, which
                    // IsUserMuted turns into muted because Selected is now false. A manual mute or
                    // unmute therefore does not survive a selection change.
                    userMuteState = value ? MuteState.Unmuted : MuteState.Default;

                    UpdateAudioPlayerMuteState();
                    UpdateUI();
                    UpdateHeaderColors();
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            }
        }

        /// <summary>
        /// The hosting WPF control calls this from Close. The order is: stop message delivery
        /// first, then silence and release the player, then drop the visualization.
        /// </summary>
        public void KillUserControl()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(themeChangedReceiver);
            EnvironmentManager.Instance.UnRegisterReceiver(workspaceChangedReceiver);
            KillAudioPlayer();
            ClearControls();
        }

        /// <summary>
        /// Rebuilds the visualization from scratch. The panel is emptied first, then a live or
        /// playback control is added filling it. If there is no microphone, or the timeline source
        /// manager has no source for it, the panel stays empty.
        /// </summary>
        private void UpdateAudioMode()
        {
            ClearControls();

            if (microphone == null || TimelineNonSilenceSourceManager.Instance.GetTimelineSource(microphone) == null)
                return;

            if (isLiveMode)
            {
                this.liveAudioVisualizationControl = new LiveAudioVisualizationControl()
                {
                    Microphone = microphone,
                    Visible = true,
                    Dock = DockStyle.Fill
                };
                visualizationContainerPanel.Controls.Add(this.liveAudioVisualizationControl);
            }
            else
            {
                this.playbackAudioVisualizationControl = new PlaybackAudioVisualizationControl()
                {
                    Microphone = microphone,
                    Visible = true,
                    Dock = DockStyle.Fill
                };
                visualizationContainerPanel.Controls.Add(this.playbackAudioVisualizationControl);
            }
        }

        private void InitEventListeners()
        {
            themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(
              ThemeChangedIndicationHandler,
              new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication)
            );

            workspaceChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(
              ShownWorkSpaceChangedHandler,
              new MessageIdFilter(MessageId.SmartClient.ShownWorkSpaceChangedIndication)
            );
        }

        private void ClearControls()
        {
            // The panel is cleared before disposing, so the controls are no longer parented when
            // they are disposed.
            visualizationContainerPanel.Controls.Clear();
            liveAudioVisualizationControl?.Dispose();
            playbackAudioVisualizationControl?.Dispose();
        }

        /// <summary>
        /// Mutes before disconnecting and closing, so nothing is heard during teardown. Nulling the
        /// field turns later UpdateAudioPlayerMuteState calls into no-ops.
        /// </summary>
        private void KillAudioPlayer()
        {
            if (audioPlayer != null)
            {
                if (audioPlayer.HasControl)
                {
                    Controls.Remove(audioPlayer.GetControl());
                }

                audioPlayer.Mute = true;
                audioPlayer.Disconnect();
                audioPlayer.Close();
                audioPlayer = null;
            }
        }

        /// <summary>
        /// Returns the effective mute state. Default on a selected item gives false (audible),
        /// Default on an unselected item gives true, and Muted gives true whatever the selection.
        /// </summary>
        private bool IsUserMuted()
        {
            switch (userMuteState)
            {
                case MuteState.Muted:
                    return true;
                case MuteState.Unmuted:
                    return false;
                case MuteState.Default:
                default:
                    return !Selected;
            }
        }

        /// <summary>
        /// The player is connected and then muted, and the first assignment to Selected decides
        /// whether it becomes audible. If the player supplies a control, that control goes into
        /// this control's own Controls, not into the visualization panel.
        /// </summary>
        private void InitAudioPlayer()
        {
            audioPlayer = AudioPlayerFactory.Create();
            audioPlayer.MicrophoneFQID = microphone.FQID;
            audioPlayer.Initialize();
            audioPlayer.Connect();
            audioPlayer.Mute = true;

            if (audioPlayer.HasControl)
            {
                Controls.Add(audioPlayer.GetControl());
            }
        }

        private void InitUI()
        {
            // Auto-theming covers the layout panel, but the header colours are set explicitly here
            // and in UpdateHeaderColors.
            ClientControl.Instance.RegisterUIControlForAutoTheming(panelViewTableLayout);
            panelHeader.BackColor = ClientControl.Instance.Theme.ViewItemHeaderColor;
            panelHeader.ForeColor = ClientControl.Instance.Theme.ViewItemHeaderTextColor;

            labelMicrophoneViewTitle.Text = microphone.Name;

            UpdateUI();
        }

        private void UpdateAudioPlayerMuteState()
        {
            if (audioPlayer != null)
                audioPlayer.Mute = IsUserMuted();
        }

        /// <summary>
        /// The icon shows the current effective state: red headphones-off when muted, green
        /// headphones-on when audible. The tooltip names the action a click will perform.
        /// </summary>
        private void UpdateUI()
        {
            // Mute state indicator
            pBoxMuteStateIcon.Image = IsUserMuted()
              ? ImageManipulator.Colorize(Resources.HeadphonesOff_24x24, BrandColors.Red)
              : ImageManipulator.Colorize(Resources.HeadphonesOn_24x24, BrandColors.Green);

            string toggleMuteTooltip = IsUserMuted()
              ? Resources.MicrophoneViewUnmute
              : Resources.MicrophoneViewMute;
            toolTipMuteToggle.SetToolTip(pBoxMuteStateIcon, toggleMuteTooltip);
        }

        private object ShownWorkSpaceChangedHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                // The visualization is rebuilt only when live/playback actually switches.
                // Workspace changes that keep the same mode leave the existing control in place.
                bool old = isLiveMode;
                isLiveMode = WindowHelper.IsLiveWorkSpace(window);
                if (old != isLiveMode)
                {
                    UpdateAudioMode();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "WorkSpace changed");
            }
            return null;
        }

        /// <summary>
        /// Header colours are read from the current theme on every call, so this also serves theme
        /// changes.
        /// </summary>
        private void UpdateHeaderColors()
        {
            if (selected)
            {
                panelHeader.BackColor = ClientControl.Instance.Theme.ViewItemSelectedHeaderColor;
                panelHeader.ForeColor = ClientControl.Instance.Theme.ViewItemSelectedHeaderTextColor;
            }
            else
            {
                panelHeader.BackColor = ClientControl.Instance.Theme.ViewItemHeaderColor;
                panelHeader.ForeColor = ClientControl.Instance.Theme.ViewItemHeaderTextColor;
            }
        }

        private object ThemeChangedIndicationHandler(Message message, FQID dest, FQID source)
        {
            try
            {
                // Re-applies the header colours from the new theme without touching the mute choice.
                UpdateHeaderColors();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
            return null;
        }

        private void MuteStateIcon_Click(object sender, EventArgs e)
        {
            // Flips the effective state, not the stored one. From Default on a selected item,
            // which is audible, this sets Muted. On an unselected item, which is muted, it sets
            // Unmuted.
            userMuteState = IsUserMuted() ? MuteState.Unmuted : MuteState.Muted;
            if (userMuteState == MuteState.Unmuted)
                Tracker.Instance.TrackEvent("Microphone View Manual Unmute");

            UpdateAudioPlayerMuteState();
            UpdateUI();
        }

        private void MicrophoneView_Click(object sender, EventArgs e)
        {
            // Clicks on the title, the icon and the panel are raised again as this control's
            // Click, which the WPF host turns into a select request.
            OnClick(e);
        }

        #region Dispose and Initialize

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the visualization controls along with the designer components.
            // KillUserControl is what stops the player and the receivers.
            if (disposing)
            {
                components?.Dispose();

                // Dispose of local resources

                liveAudioVisualizationControl?.Dispose();
                playbackAudioVisualizationControl?.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private Label labelMicrophoneViewTitle;
        private PictureBox pBoxMicrophoneIcon;
        private TableLayoutPanel panelViewTableLayout;
        private PictureBox pBoxMuteStateIcon;
        private ToolTip toolTipMuteToggle;
        private TableLayoutPanel panelHeader;
        private Panel visualizationContainerPanel;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MicrophoneViewUserControl));
            this.labelMicrophoneViewTitle = new System.Windows.Forms.Label();
            this.pBoxMicrophoneIcon = new System.Windows.Forms.PictureBox();
            this.panelViewTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.panelHeader = new System.Windows.Forms.TableLayoutPanel();
            this.pBoxMuteStateIcon = new System.Windows.Forms.PictureBox();
            this.visualizationContainerPanel = new System.Windows.Forms.Panel();
            this.toolTipMuteToggle = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pBoxMicrophoneIcon)).BeginInit();
            this.panelViewTableLayout.SuspendLayout();
            this.panelHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pBoxMuteStateIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // labelMicrophoneViewTitle
            // 
            this.labelMicrophoneViewTitle.AutoEllipsis = true;
            resources.ApplyResources(this.labelMicrophoneViewTitle, "labelMicrophoneViewTitle");
            this.labelMicrophoneViewTitle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelMicrophoneViewTitle.Name = "labelMicrophoneViewTitle";
            this.labelMicrophoneViewTitle.Click += new System.EventHandler(this.MicrophoneView_Click);
            // 
            // pBoxMicrophoneIcon
            // 
            resources.ApplyResources(this.pBoxMicrophoneIcon, "pBoxMicrophoneIcon");
            this.pBoxMicrophoneIcon.Image = global::GarlaLio.Properties.Resources.Mic_16x16;
            this.pBoxMicrophoneIcon.Name = "pBoxMicrophoneIcon";
            this.pBoxMicrophoneIcon.TabStop = false;
            this.pBoxMicrophoneIcon.Click += new System.EventHandler(this.MicrophoneView_Click);
            // 
            // panelViewTableLayout
            // 
            resources.ApplyResources(this.panelViewTableLayout, "panelViewTableLayout");
            this.panelViewTableLayout.Controls.Add(this.panelHeader, 0, 0);
            this.panelViewTableLayout.Controls.Add(this.visualizationContainerPanel, 0, 1);
            this.panelViewTableLayout.Name = "panelViewTableLayout";
            // 
            // panelHeader
            // 
            resources.ApplyResources(this.panelHeader, "panelHeader");
            this.panelHeader.Controls.Add(this.labelMicrophoneViewTitle, 1, 0);
            this.panelHeader.Controls.Add(this.pBoxMuteStateIcon, 2, 0);
            this.panelHeader.Controls.Add(this.pBoxMicrophoneIcon, 0, 0);
            this.panelHeader.Name = "panelHeader";
            // 
            // pBoxMuteStateIcon
            // 
            resources.ApplyResources(this.pBoxMuteStateIcon, "pBoxMuteStateIcon");
            this.pBoxMuteStateIcon.Image = global::GarlaLio.Properties.Resources.HeadphonesOff_24x24;
            this.pBoxMuteStateIcon.Name = "pBoxMuteStateIcon";
            this.pBoxMuteStateIcon.TabStop = false;
            this.pBoxMuteStateIcon.Click += new System.EventHandler(this.MuteStateIcon_Click);
            // 
            // visualizationContainerPanel
            // 
            resources.ApplyResources(this.visualizationContainerPanel, "visualizationContainerPanel");
            this.visualizationContainerPanel.Name = "visualizationContainerPanel";
            this.visualizationContainerPanel.Click += new System.EventHandler(this.MicrophoneView_Click);
            // 
            // MicrophoneViewUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelViewTableLayout);
            this.Name = "MicrophoneViewItemUserControl";
            ((System.ComponentModel.ISupportInitialize)(this.pBoxMicrophoneIcon)).EndInit();
            this.panelViewTableLayout.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pBoxMuteStateIcon)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion


    }
}
