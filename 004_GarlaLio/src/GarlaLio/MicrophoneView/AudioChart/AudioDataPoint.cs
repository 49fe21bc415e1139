/*
 * Immutable sample for the audio chart that holds a level, its position in a sequence and whether
 * a threshold was met, all fixed at construction.
 */
namespace GarlaLio.MicrophoneView.AudioChart
{
    internal class AudioDataPoint
    {
        public AudioDataPoint(double val, int sequenceIndex = 0, bool thresholdMet = false)
        {
            AudioLevel = val;
            ThresholdMet = thresholdMet;
            SequenceIndex = sequenceIndex;
        }

        public double AudioLevel { get; }

        public bool ThresholdMet { get; }

        public int SequenceIndex { get; }
    }
}
