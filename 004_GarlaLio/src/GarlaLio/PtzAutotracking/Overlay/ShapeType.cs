/*
 * Two overlay shape kinds: rectangle, which is the default value 0, and polygon.
 */
namespace GarlaLio.PtzAutotracking.Overlay
{
    public enum ShapeType
    {
        Rectangle,
        Polygon
    }
}
