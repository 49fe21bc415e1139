namespace Telvonex.OptimizerCommon.Util.AudioPlayerService
{
    /// <summary>
    /// Creates the audio player of the running client.
    /// </summary>
    internal static class AudioPlayerFactory
    {
        public static IAudioPlayer Create()
        {
            return new ClientAudioPlayer();
        }
    }
}
