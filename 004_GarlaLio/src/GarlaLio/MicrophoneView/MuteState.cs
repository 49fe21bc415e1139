/*
 * Three mute states: muted, unmuted and a separate default.
 */
namespace GarlaLio.MicrophoneView
{
    enum MuteState
    {
        Muted,
        Unmuted,
        Default,
    }
}
