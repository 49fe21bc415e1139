/*
 * Holds one PTZ preset: its name, position number and camera number, set once by the constructor
 * and read-only outside the class.
 */
namespace GarlaLio.Ptz
{
    internal class PtzPreset
    {
        public PtzPreset(string name, int positionNumber, int cameraNumber)
        {
            Name = name;
            PositionNumber = positionNumber;
            CameraNumber = cameraNumber;
        }


        public string Name { get; private set; }

        public int PositionNumber { get; private set; }

        public int CameraNumber { get; private set; }
    }
}
