/*
 * Hosts the WinForms microphone control inside a WPF view item through a WindowsFormsHost. Init
 * creates that control for the current window, themes both layers, forwards its clicks as select
 * requests, and listens for workspace-state changes so the host can be hidden in setup mode. Init
 * then selects the item. Close reverses the control-side work. The Selected property is mirrored
 * to the hosted control, where it drives muting and header colours.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace GarlaLio.MicrophoneView
{
    /// <summary>
    /// Interaction logic for MicrophoneViewViewItemWpfUserControl.xaml
    /// </summary>
    public partial class MicrophoneViewViewItemWpfUserControl : ViewItemWpfUserControl
    {
        private readonly Item microphone;
        private object workSpaceStateChangedReceiver;

        public MicrophoneViewViewItemWpfUserControl(Item microphone)
        {
            InitializeComponent();
            this.microphone = microphone;
        }

        public override bool Selected
        {
            get => base.Selected;
            set 
            {
                try
                {
                    base.Selected = value;
                    // Child is null until Init assigns it. Once it is set, selection is pushed
                    // down: true unmutes, and false reverts to default muting, which mutes an
                    // unselected item.
                    if (MicrophoneViewWinFormsHost.Child != null)
                        (MicrophoneViewWinFormsHost.Child as MicrophoneViewUserControl).Selected = value;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            }
        }

        public override bool ShowToolbar => false;

        public override void Init()
        {
            try
            {
                // WindowInformation.Window lets the hosted control decide between live and
                // playback.
                MicrophoneViewUserControl microphoneViewControl = new MicrophoneViewUserControl(microphone, WindowInformation.Window);

                MicrophoneViewWinFormsHost.Child = microphoneViewControl;

                ClientControl.Instance.RegisterUIControlForAutoTheming(this);
                ClientControl.Instance.RegisterUIControlForAutoTheming(microphoneViewControl);

                InitClickEventListener();

                workSpaceStateChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(WorkSpaceStateChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.WorkSpaceStateChangedIndication));

                MicrophoneName.Text = microphone.Name;
                SetMicrophoneViewControlVisibility(ClientControl.Instance.WorkSpaceState);

                // Setting Selected last means a new item starts audible and shows the selected
                // header colours.
                Selected = true;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Runs the hosted control's own teardown first, then removes the click handler and the
        /// workspace receiver that Init registered.
        /// </summary>
        public override void Close()
        {
            try
            {
                MicrophoneViewUserControl microphoneViewControl = MicrophoneViewWinFormsHost.Child as MicrophoneViewUserControl;
                microphoneViewControl.KillUserControl();
                microphoneViewControl.Click -= MicrophoneViewItemUserControl_Click;
                EnvironmentManager.Instance.UnRegisterReceiver(workSpaceStateChangedReceiver);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void InitClickEventListener()
        {
            MicrophoneViewUserControl microphoneViewControl = MicrophoneViewWinFormsHost.Child as MicrophoneViewUserControl;
            microphoneViewControl.Click += MicrophoneViewItemUserControl_Click;
        }

        private void SetMicrophoneViewControlVisibility(WorkSpaceState workSpaceState)
        {
            bool isSetupMode = workSpaceState == WorkSpaceState.Setup;

            // Hidden stops drawing the host in setup mode but, unlike Collapsed, keeps its layout
            // space.
            MicrophoneViewWinFormsHost.Visibility = isSetupMode ? Visibility.Hidden : Visibility.Visible;
        }

        private void MicrophoneViewItemUserControl_Click(object sender, EventArgs e)
        {
            FireSelectRequestEvent();
        }

        private object WorkSpaceStateChangedIndicationHandler(Message message, FQID dest, FQID source)
        {
            try
            {
                // The message payload carries the new WorkSpaceState. A null message leaves
                // visibility unchanged.
                if (message != null)
                    SetMicrophoneViewControlVisibility((WorkSpaceState)message.Data);
            }
            catch (Exception sourceException)
            {
                Tracker.Instance.TrackException(sourceException, "Unhandled Exception at ApplicationModeChangedMessage");
            }

            return null;
        }
    }
}
