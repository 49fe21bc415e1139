using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.AudioPlayerService
{
    /// <summary>
    /// Plays the live audio of one microphone. Set MicrophoneFQID, then Initialize and Connect;
    /// Disconnect and Close end it.
    /// </summary>
    internal interface IAudioPlayer
    {
        FQID MicrophoneFQID { get; set; }

        bool Mute { get; set; }

        /// <summary>
        /// True when the player is a control that must sit in a form to play.
        /// </summary>
        bool HasControl { get; }

        Control GetControl();

        void Initialize();

        void Connect();

        void Disconnect();

        void Close();
    }
}
