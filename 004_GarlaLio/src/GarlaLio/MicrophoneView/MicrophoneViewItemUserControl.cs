using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.UI.Util;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;
using GarlaLio.MicrophoneView.Timeline;
using GarlaLio.MicrophoneView.Visualization;

namespace GarlaLio.MicrophoneView
{
    /// <summary>
    /// Plays one microphone's audio in a view. Only the selected item is audible unless the user
    /// toggles mute from the header icon.
    /// </summary>
    internal class MicrophoneViewItemUserControl : ViewItemUserControl
    {
        /// <summary>
        /// The microphone associated with this item in the timeline.
        /// </summary>
        private readonly Item microphone;

        /// <summary>
        /// The control that plays back audio from the microphone.
        /// </summary>
        private AudioPlayerControl audioPlayerControl;

        /// <summary>
        /// An object handler for themes being changed.
        /// </summary>
        private object themeChangedReceiver;

        /// <summary>
        /// An object handler for workspaces being changed.
        /// </summary>
        private object workspaceChangedReceiver;

        /// <summary>
        /// Whether or not the user has manually (un)muted the audio playback control.
        /// </summary>
        private MuteState userMuteState;

        /// <summary>
        /// The control that displays the visualization of the audio playback for a live microphone.
        /// </summary>
        private LiveAudioVisualizationControl liveAudioVisualizationControl;

        /// <summary>
        /// The control that displays the visualization of the audio playback for a non-live microphone.
        /// </summary>
        private PlaybackAudioVisualizationControl playbackAudioVisualizationControl;

        private IContainer components;
        private Label labelMicrophoneViewTitle;
        private PictureBox pBoxMicrophoneIcon;
        private TableLayoutPanel panelViewTableLayout;
        private PictureBox pBoxMuteStateIcon;
        private ToolTip toolTipMuteToggle;
        private TableLayoutPanel panelHeader;
        private Panel visualizationContainerPanel;

        public MicrophoneViewItemUserControl(Item microphone) : base()
        {
            // Must run before UpdateAudioMode and InitUI, which touch the designer-created panels
            // and picture boxes.
            InitializeComponent();
            this.microphone = microphone;
            // Needs microphone to be assigned already, or no visualization is created.
            UpdateAudioMode();
            InitEventListeners();
            InitAudioPlayerControl();
            InitUI();
            Tracker.Instance.TrackEvent("Microphone View Shown");
        }

        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                try
                {
                    // Every selection change discards any manual mute choice. Selecting unmutes
                    // explicitly. Deselecting falls back to Default, which mutes because the item
                    // is no longer selected.
                    userMuteState = value ? MuteState.Unmuted : MuteState.Default;
                    // The base value must be updated before the mute state is applied: with
                    // Default, IsUserMuted reads Selected, so a deselected item would otherwise
                    // keep playing.
                    base.Selected = value;
                    UpdateAudioPlayerMuteState();
                    UpdateUI();

                    if (value)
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
                catch (Exception e)
                {
                    Tracker.Instance.TrackException(e);
                }
            }
        }

        /// <summary>
        /// Always false, so the client shows no toolbar for this item.
        /// </summary>
        public override bool ShowToolbar
        {
            get { return false; }
        }

        public override void Close()
        {
            try
            {
                // Stops and releases audio first. The receivers are then unregistered so theme or
                // workspace messages can no longer reach a closed item.
                KillAudioPlayerControl();
                EnvironmentManager.Instance.UnRegisterReceiver(themeChangedReceiver);
                EnvironmentManager.Instance.UnRegisterReceiver(workspaceChangedReceiver);
                ClearControls();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        /// <summary>
        /// Unbind and dispose of the visualization controls.
        /// </summary>
        private void ClearControls()
        {
            // Clearing the collection does not dispose the removed controls, so each one is
            // disposed below.
            visualizationContainerPanel.Controls.Clear();

            if (liveAudioVisualizationControl != null)
            {
                liveAudioVisualizationControl.Dispose();
            }

            if (playbackAudioVisualizationControl != null)
            {
                playbackAudioVisualizationControl.Dispose();
            }
        }

        /// <summary>
        /// Determine if the user or the item selection is attempting to mute audio playback.
        /// </summary>
        /// <returns>True, if the user has manually muted audio, or if the item is not the selected item. False, if the user has manually unmuted.</returns>
        private bool IsUserMuted()
        {
            // Muted and Unmuted are explicit user choices. Default follows the selection.
            switch (userMuteState)
            {
                case MuteState.Muted:
                    return true;
                case MuteState.Unmuted:
                    return false;
                case MuteState.Default:
                default:
                    // Play back default behavior where ONLY the selected item is unmuted.
                    return !Selected;
            }
        }

        /// <summary>
        /// Create the audio player control used to playback microphone audio.
        /// </summary>
        private void InitAudioPlayerControl()
        {
            audioPlayerControl = ClientControl.Instance.GenerateAudioPlayerControl();
            audioPlayerControl.MicrophoneFQID = microphone.FQID;
            audioPlayerControl.Initialize();
            audioPlayerControl.Connect();
            // Starts muted until a selection change or a click applies the computed state.
            audioPlayerControl.Mute = true;
            Controls.Add(audioPlayerControl);
        }

        /// <summary>
        /// Intialize the various event listeners manages by this control.
        /// </summary>
        private void InitEventListeners()
        {
            themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
            workspaceChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ShownWorkSpaceChangedHandler, new MessageIdFilter(MessageId.SmartClient.ShownWorkSpaceChangedIndication));
        }

        /// <summary>
        /// Initialize the UI.
        /// </summary>
        private void InitUI()
        {
            // Only the layout panel is auto-themed. The header colors are set by hand here and in
            // the Selected setter, because they depend on selection.
            ClientControl.Instance.RegisterUIControlForAutoTheming(panelViewTableLayout);

            // Starts with the unselected header colors. The Selected setter switches them later.
            panelHeader.BackColor = ClientControl.Instance.Theme.ViewItemHeaderColor;
            panelHeader.ForeColor = ClientControl.Instance.Theme.ViewItemHeaderTextColor;

            labelMicrophoneViewTitle.Text = microphone.Name;
            UpdateUI();
        }

        /// <summary>
        /// Remove the audio pllayer from this control and dispose of all of its resources.
        /// </summary>
        private void KillAudioPlayerControl()
        {
            if (audioPlayerControl != null)
            {
                Controls.Remove(audioPlayerControl);
                // Muted before disconnecting, so nothing is audible during teardown.
                audioPlayerControl.Mute = true;
                audioPlayerControl.Disconnect();
                audioPlayerControl.Close();
                audioPlayerControl.Dispose();
                // Nulling makes a repeated Close a no-op and makes UpdateAudioPlayerMuteState skip
                // the player.
                audioPlayerControl = null;
            }
        }

        /// <summary>
        /// Set the control to live or playback mode.
        /// </summary>
        private void UpdateAudioMode()
        {
            // Called again on every workspace change, so the previous visualization is removed and
            // disposed before a new one is added.
            ClearControls();

            // Without a timeline source the container panel stays empty, in both live and playback
            // workspaces.
            if (microphone != null && TimelineNonSilenceSourceManager.Instance.GetTimelineSource(microphone) != null)
            {
                if (WindowHelper.IsLiveWorkSpace(microphone))
                {
                    liveAudioVisualizationControl = new LiveAudioVisualizationControl
                    {
                        Microphone = microphone,
                        Visible = true,
                        Dock = DockStyle.Fill,
                    };
                    visualizationContainerPanel.Controls.Add(liveAudioVisualizationControl);
                }
                else
                {
                    playbackAudioVisualizationControl = new PlaybackAudioVisualizationControl
                    {
                        Microphone = microphone,
                        Visible = true,
                        Dock = DockStyle.Fill,
                    };

                    visualizationContainerPanel.Controls.Add(playbackAudioVisualizationControl);
                }
            }
        }

        /// <summary>
        /// Notify the audio player when its mute state has changed.
        /// </summary>
        private void UpdateAudioPlayerMuteState()
        {
            // Can be null after Close, when the player has been released.
            if (audioPlayerControl != null)
            {
                audioPlayerControl.Mute = IsUserMuted();
            }
        }

        /// <summary>
        /// Update the UI based upon its current state.
        /// </summary>
        private void UpdateUI()
        {
            // A red "off" icon when muted, a green "on" icon when audible, matching what the
            // player is told by UpdateAudioPlayerMuteState.
            pBoxMuteStateIcon.Image = IsUserMuted() ?
                ImageManipulator.Colorize(Properties.Resources.HeadphonesOff_24x24, BrandColors.Red) :
                ImageManipulator.Colorize(Properties.Resources.HeadphonesOn_24x24, BrandColors.Green);

            // The tooltip names the action a click will perform: Unmute while muted, Mute while
            // audible.
            string toolTipText = IsUserMuted() ?
                Properties.Resources.MicrophoneViewUnmute :
                Properties.Resources.MicrophoneViewMute;

            toolTipMuteToggle.SetToolTip(pBoxMuteStateIcon, toolTipText);
        }

        /// <summary>
        /// This event will fire when someone changes the currently active workspace in XProtect.
        /// </summary>
        private object ShownWorkSpaceChangedHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                // Exceptions are tracked and swallowed so a failing rebuild does not propagate out
                // of the message handler.
                UpdateAudioMode();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e, "WorkSpace changed");
            }

            return null;
        }

        /// <summary>
        /// This event will fire when the XProtect theme is changed.
        /// </summary>
        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                // Reassigning the current selection reruns the setter so the header picks up the
                // new theme colors. It also resets userMuteState exactly as a real selection
                // change would.
                Selected = base.Selected;
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }

            return null;
        }

        /// <summary>
        /// Capture when the user has manually changed the mute state.
        /// </summary>
        private void MuteStateIcon_Click(object sender, EventArgs e)
        {
            // Toggles from the effective state, not the stored one. An unselected Default item
            // (muted) becomes Unmuted and stays audible until the next selection change.
            userMuteState = IsUserMuted() ? MuteState.Unmuted : MuteState.Muted;
            if (userMuteState == MuteState.Unmuted)
            {
                Tracker.Instance.TrackEvent("Microphone View Manual Unmute");
            }
            UpdateAudioPlayerMuteState();
            UpdateUI();
        }

        /// <summary>
        /// Attempt to select this view item.
        /// </summary>
        private void MicrophoneView_Click(object sender, EventArgs e)
        {
            // Only asks the client to select the item. The mute and header changes happen when the
            // client sets Selected.
            FireSelectRequestEvent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">whether or not managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MicrophoneViewItemUserControl));
            labelMicrophoneViewTitle = new Label();
            pBoxMicrophoneIcon = new PictureBox();
            panelViewTableLayout = new TableLayoutPanel();
            panelHeader = new TableLayoutPanel();
            pBoxMuteStateIcon = new PictureBox();
            visualizationContainerPanel = new Panel();
            toolTipMuteToggle = new ToolTip(components);
            ((ISupportInitialize)pBoxMicrophoneIcon).BeginInit();
            panelViewTableLayout.SuspendLayout();
            panelHeader.SuspendLayout();
            ((ISupportInitialize)pBoxMuteStateIcon).BeginInit();
            SuspendLayout();
            //
            // labelMicrophoneViewTitle
            //
            labelMicrophoneViewTitle.AutoEllipsis = true;
            resources.ApplyResources(labelMicrophoneViewTitle, "labelMicrophoneViewTitle");
            labelMicrophoneViewTitle.ForeColor = SystemColors.ControlText;
            labelMicrophoneViewTitle.Name = "labelMicrophoneViewTitle";
            labelMicrophoneViewTitle.Click += new EventHandler(MicrophoneView_Click);
            //
            // pBoxMicrophoneIcon
            //
            resources.ApplyResources(pBoxMicrophoneIcon, "pBoxMicrophoneIcon");
            pBoxMicrophoneIcon.Image = Properties.Resources.Mic_16x16;
            pBoxMicrophoneIcon.Name = "pBoxMicrophoneIcon";
            pBoxMicrophoneIcon.TabStop = false;
            pBoxMicrophoneIcon.Click += new EventHandler(MicrophoneView_Click);
            //
            // panelViewTableLayout
            //
            resources.ApplyResources(panelViewTableLayout, "panelViewTableLayout");
            panelViewTableLayout.Controls.Add(panelHeader, 0, 0);
            panelViewTableLayout.Controls.Add(visualizationContainerPanel, 0, 1);
            panelViewTableLayout.Name = "panelViewTableLayout";
            //
            // panelHeader
            //
            resources.ApplyResources(panelHeader, "panelHeader");
            panelHeader.Controls.Add(labelMicrophoneViewTitle, 1, 0);
            panelHeader.Controls.Add(pBoxMuteStateIcon, 2, 0);
            panelHeader.Controls.Add(pBoxMicrophoneIcon, 0, 0);
            panelHeader.Name = "panelHeader";
            //
            // pBoxMuteStateIcon
            //
            resources.ApplyResources(pBoxMuteStateIcon, "pBoxMuteStateIcon");
            pBoxMuteStateIcon.Image = Properties.Resources.HeadphonesOff_24x24;
            pBoxMuteStateIcon.Name = "pBoxMuteStateIcon";
            pBoxMuteStateIcon.TabStop = false;
            pBoxMuteStateIcon.Click += new EventHandler(MuteStateIcon_Click);
            //
            // visualizationContainerPanel
            //
            resources.ApplyResources(visualizationContainerPanel, "visualizationContainerPanel");
            visualizationContainerPanel.Name = "visualizationContainerPanel";
            visualizationContainerPanel.Click += new EventHandler(MicrophoneView_Click);
            //
            // MicrophoneViewItemUserControl
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelViewTableLayout);
            Name = "MicrophoneViewItemUserControl";
            ((ISupportInitialize)pBoxMicrophoneIcon).EndInit();
            panelViewTableLayout.ResumeLayout(false);
            panelHeader.ResumeLayout(false);
            ((ISupportInitialize)pBoxMuteStateIcon).EndInit();
            ResumeLayout(false);
        }
    }
}
