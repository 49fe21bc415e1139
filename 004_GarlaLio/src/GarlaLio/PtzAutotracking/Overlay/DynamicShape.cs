/*
 * Builds and holds one WPF overlay shape, a rectangle or a polygon, drawn over an image viewer
 * add-on, and scales coordinates by the viewer's paint size. The constructor and UpdateShape both
 * go through CreateBoxShape or CreatePolygon, which replace the held Shape. Because of that,
 * callers need to call GetShape again after an update. Hover swaps the color, opacity and stroke
 * values from the MouseHoverEffect. IsHover hit-tests a point against the rectangle or the
 * polygon's bounding box.
 */
namespace GarlaLio.PtzAutotracking.Overlay
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using Telvonex.OptimizerCommon.UI.Util;

    using VideoOS.Platform.Client;

    using Point = System.Windows.Point;
    using Path = System.Windows.Shapes.Path;
    using Size = System.Windows.Size;

    public class DynamicShape
    {
        /// <summary>
        /// The current WPF element, replaced rather than changed each time the shape is recreated.
        /// </summary>
        private Shape shape;
        /// <summary>
        /// Pixel bounds of the last rectangle built, used by IsHover; it keeps its default value
        /// for polygons.
        /// </summary>
        private Rect rectangle;
        /// <summary>
        /// Flat coordinate list in which even indices are x and odd indices are y, so the loops
        /// read it two values at a time.
        /// </summary>
        private double[] pointList;
        /// <summary>
        /// Starts as the constructor's opacity; the first Hover call on a rectangle replaces it
        /// with 0.3 or 0.08.
        /// </summary>
        private double shapeOpacity = 0.5;
        private ImageViewerAddOn imageViewerAddOn;
        private MouseHoverEffect mouseHoverEffect;

        public DynamicShape(ImageViewerAddOn imageviewerToUse, int id, ShapeType shapeType, Point location = default, Size size = default, double[] pointArray = null, Color color = default, string tag = "", double opacity = 0.5)
        {
            this.Id = id;
            this.Location = location;
            this.Size = size;
            this.Color = color;
            this.shapeOpacity = opacity;
            this.Tag = tag;
            this.pointList = pointArray;
            this.imageViewerAddOn = imageviewerToUse;
            this.ShapeType = shapeType;

            this.mouseHoverEffect.DefaultColor = color;

            // Any other ShapeType leaves shape null, while Hover and ReCreateShape throw for it.
            switch (shapeType)
            {
                case ShapeType.Rectangle:
                    this.shape = this.CreateBoxShape(location, size, color, opacity);
                    break;
                case ShapeType.Polygon:
                    this.shape = this.CreatePolygon(this.pointList, color);
                    break;
            }
        }

        public int Id { get; set; }

        public Point Location { get; set; }

        public ShapeType ShapeType { get; set; }

        public Color Color { get; set; }

        public Size Size { get; set; }

        public string Tag { get; set; }

        public bool Visible { get; set; }

        public Shape GetShape()
        {
            return this.shape;
        }

        public void SetHoveringEffects(MouseHoverEffect mouseHoveringEffect)
        {
            this.mouseHoverEffect = mouseHoveringEffect;
            this.mouseHoverEffect.DefaultColor = this.Color;
        }

        /// <summary>
        /// Only updates stored values and redraws nothing. The next UpdateShape uses them: a
        /// rectangle takes the opacity and stroke thickness but its color from the ShapeData, while
        /// a polygon takes this Color.
        /// </summary>
        public void Hover(bool mouseHovering)
        {
            switch (this.ShapeType)
            {
                case ShapeType.Rectangle:
                    this.Color = mouseHovering ? this.mouseHoverEffect.OverlayColor : this.mouseHoverEffect.DefaultColor;
                    this.shapeOpacity = mouseHovering ? 0.3 : 0.08;
                    this.mouseHoverEffect.StrokeThickness = mouseHovering ? 2 : 1.4;
                    break;
                case ShapeType.Polygon:
                    this.Color = mouseHovering ? this.mouseHoverEffect.OverlayColor : this.mouseHoverEffect.DefaultColor;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Data for a different Id is ignored, so a caller can offer every ShapeData to every
        /// shape.
        /// </summary>
        public void UpdateShape(ShapeData shapeData)
        {
            if (shapeData.Id == this.Id)
            {
                this.ReCreateShape(shapeData);
            }
        }

        internal bool IsHover(Point location)
        {
            if (this.ShapeType == ShapeType.Polygon)
            {
                return this.IsInsidePolygon(location);
            }

            if (this.rectangle.Contains(location))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests only the axis-aligned bounding box of the points, with strict comparisons, so a
        /// point on the edge counts as outside. The starting bounds of 1 and 0 assume coordinates
        /// within 0..1. For example, points (0.2,0.3), (0.6,0.3) and (0.4,0.8) give the box x 0.2
        /// to 0.6 and y 0.3 to 0.8.
        /// </summary>
        private bool IsInsidePolygon(Point mouseLocation)
        {
            double xMin = 1, xMax = 0, yMin = 1, yMax = 0;
            // A pixel mouse position, where either coordinate is above 1, is converted here to the
            // same fractional scale as the points.
            mouseLocation = this.GetLocation(mouseLocation);
            for (int i = 0; i < this.pointList.Length; i += 2)
            {
                if (this.pointList[i] < xMin)
                {
                    xMin = this.pointList[i];
                }

                if (this.pointList[i] > xMax)
                {
                    xMax = this.pointList[i];
                }

                if (this.pointList[i + 1] < yMin)
                {
                    yMin = this.pointList[i + 1];
                }

                if (this.pointList[i + 1] > yMax)
                {
                    yMax = this.pointList[i + 1];
                }
            }

            if (mouseLocation.X > xMin && mouseLocation.X < xMax && mouseLocation.Y > yMin && mouseLocation.Y < yMax)
            {
                return true;
            }

            return false;
        }

        private void ReCreateShape(ShapeData shapeData)
        {
            switch (this.ShapeType)
            {
                case ShapeType.Rectangle:
                    this.shape = this.CreateBoxShape(shapeData.Location, shapeData.Size, shapeData.Color, this.shapeOpacity);
                    break;
                case ShapeType.Polygon:
                    this.pointList = shapeData.PointList;
                    this.shape = this.CreatePolygon(shapeData.PointList, this.Color);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// We currently get coordinates in two types.
        /// 0.1 and 0.15 values are percentage while
        /// 45.5, being an integer rate high and is coordinate.
        /// If coordinates supplied by percentage they unchanged
        /// and recalculate position in imageViewer. If get
        /// coordinate values they to be resize to percent values
        /// per size of shown image.
        /// </summary>
        private Point GetLocation(Point location)
        {
            if (this.imageViewerAddOn != null)
            {
                // With a PaintSize of 800×600, (400, 300) becomes (0.5, 0.5 − 0.2 = 0.3), while
                // (0.25, 0.5) becomes (200, 300). Without an add-on, the point is returned
                // unchanged.
                if (location.X > 1 || location.Y > 1)
                {
                    location.X /= this.imageViewerAddOn.PaintSize.Width;
                    location.Y /= this.imageViewerAddOn.PaintSize.Height;
                    location.Y -= 0.2;
                    return location;
                }

                location.X *= this.imageViewerAddOn.PaintSize.Width;
                location.Y *= this.imageViewerAddOn.PaintSize.Height;
            }

            return location;
        }

        /// <summary>
        /// Multiplies a fractional size by PaintSize. A default 0×0 argument counts as 1×1, so a
        /// call with no argument returns the full paint size, which CreatePolygon uses as its
        /// scale. For example, 0.1×0.2 on 800×600 gives 80×120. Without an add-on, the result is
        /// 0×0.
        /// </summary>
        private Size CalculateShapeSize(Size originalObjectSize = default)
        {
            if (originalObjectSize == default)
            {
                originalObjectSize = new Size(1, 1);
            }

            Size shapeSize = new Size(0, 0);
            if (this.imageViewerAddOn != null)
            {
                if (this.imageViewerAddOn.Size.Width == 0 || this.imageViewerAddOn.Size.Height == 0)
                {
                    shapeSize = new Size(1000, 1000);
                }

                shapeSize.Width = this.imageViewerAddOn.PaintSize.Width * originalObjectSize.Width;
                shapeSize.Height = this.imageViewerAddOn.PaintSize.Height * originalObjectSize.Height;
            }

            return shapeSize;
        }

        private Shape CreateBoxShape(Point location, Size size, Color color, double opacity)
        {
            // The location goes through GetLocation, so a fractional location becomes pixels. The
            // size is always multiplied by the paint size, so it is expected to be a fraction.
            this.rectangle = new Rect(this.GetLocation(location), new Size(this.CalculateShapeSize(size).Width, this.CalculateShapeSize(size).Height));

            var shape = new Path { Data = new RectangleGeometry(this.rectangle) };
            // The stroke opacity is fixed at 0.7; only the fill follows the opacity argument.
            shape.Stroke = new SolidColorBrush(color) { Opacity = 0.7 };
            shape.Fill = new SolidColorBrush(color) { Opacity = opacity };
            shape.StrokeThickness = this.mouseHoverEffect.StrokeThickness;
            // Location keeps the caller's unconverted point, not the pixel one.
            this.Location = location;

            return shape;
        }

        private Shape CreatePolygon(double[] pointArray, Color color)
        {
            Polygon polygon = new Polygon
                                  {
                                      Stroke = new SolidColorBrush(color),
                                      Fill = new SolidColorBrush(color) { Opacity = 0.1 },
                                      Opacity = 0.8,
                                      StrokeThickness = this.mouseHoverEffect.StrokeThickness,
                                      HorizontalAlignment = HorizontalAlignment.Left,
                                      VerticalAlignment = VerticalAlignment.Center,
                                  };

            // Each x,y pair is scaled by the full paint size, so (0.5, 0.25) on 800×600 becomes
            // (400, 150).
            for (int i = 0; i < pointArray.Length; i += 2)
            {
                polygon.Points.Add(new Point(pointArray[i] * this.CalculateShapeSize().Width, pointArray[i + 1] * this.CalculateShapeSize().Height));
            }

            return polygon;
        }
    }
}
