/*
 * Forwards each IAudioPlayer member to an audio player control created by the running client. This
 * object owns that control and disposes it in Close.
 */
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.OptimizerCommon.Util.AudioPlayerService
{
    /// <summary>
    /// The client's own audio player control; it is hidden, as only its sound is wanted.
    /// </summary>
    internal class ClientAudioPlayer : IAudioPlayer
    {
        private readonly AudioPlayerControl control;

        public ClientAudioPlayer()
        {
            control = ClientControl.Instance.GenerateAudioPlayerControl();
            control.Visible = false;
        }

        public FQID MicrophoneFQID
        {
            get => control.MicrophoneFQID;
            set => control.MicrophoneFQID = value;
        }

        public bool Mute
        {
            get => control.Mute;
            set => control.Mute = value;
        }

        /// <summary>
        /// Always true: callers must add the control from GetControl to a form for the player to
        /// work.
        /// </summary>
        public bool HasControl => true;

        public Control GetControl() => control;

        public void Initialize() => control.Initialize();

        public void Connect() => control.Connect();

        public void Disconnect() => control.Disconnect();

        public void Close()
        {
            // Ends the player and then frees the control this object created, so no other member
            // is meant to be used after Close.
            control.Close();
            control.Dispose();
        }
    }
}
