/*
 * Value type describing one overlay shape: its kind, id, colour, position, size, optional point
 * list and opacity. Only the hover effect and the tag can be changed after construction.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace GarlaLio.PtzAutotracking.Overlay
{
    [Localizable(false)]
    public struct ShapeData
    {
        /// <summary>
        /// Chaining to this() zero-initialises every auto-property first, so HoveringEffect and Tag
        /// have values before the constructor returns, as struct rules require.
        /// </summary>
        public ShapeData(ShapeType shapeType, int id, Color color, Point location, Size size = new Size(), double[] pointList = null, double opacity = 0.5) : this()
        {
            ShapeType = shapeType;
            Id = id;
            Color = color;
            Location = location;
            Size = size;
            PointList = pointList;
            Opacity = opacity;

            // Only polygons get a tag here; other shapes keep Tag null until it is set.
            if (shapeType == ShapeType.Polygon)
            {
                Tag = "zone";
            }

        }

        public MouseHoverEffect HoveringEffect { get; set; }
        public ShapeType ShapeType { get; }
        public int Id { get; }
        public Point Location { get; }
        public Color Color { get; }
        public Size Size { get; }
        public double[] PointList { get; }
        public string Tag { get; set; }
        public double Opacity { get; }
    }
}
