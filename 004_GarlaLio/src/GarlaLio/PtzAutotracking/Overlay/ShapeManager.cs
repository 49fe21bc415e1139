namespace GarlaLio.PtzAutotracking.Overlay
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using GarlaLio.PtzAutotracking.Shapes;

    using VideoOS.Platform.Client;

    /// <summary>
    /// Keeps the overlay shapes of one image viewer: each metadata frame replaces them, and they
    /// are drawn on one canvas that is laid over the viewer's image.
    /// </summary>
    [Localizable(false)]
    public class ShapeManager
    {
        /// <summary>
        /// Tag of the joystick's own marker; it is never a target.
        /// </summary>
        public const string JoystickTag = "joystick";

        /// <summary>
        /// Tag of the object that is being tracked; it is never offered as a new target.
        /// </summary>
        public const string TrackingTag = "tracking";

        private ImageViewerAddOn imageViewerAddOn;

        public ShapeManager()
        {
            this.Canvas = new Canvas { IsHitTestVisible = false };
        }

        /// <summary>
        /// The canvas the shapes are drawn on.
        /// </summary>
        public Canvas Canvas { get; }

        public List<DynamicShape> Shapes { get; } = new List<DynamicShape>();

        public void SetImageViewer(ImageViewerAddOn viewerAddOn)
        {
            this.imageViewerAddOn = viewerAddOn;
        }

        /// <summary>
        /// Replaces the shapes with those of a metadata frame; the tracked object gets the
        /// tracking tag. Must run on the canvas' thread.
        /// </summary>
        public void Update(MetadataData metadata)
        {
            this.Shapes.Clear();
            this.Canvas.Children.Clear();
            if (this.imageViewerAddOn == null || metadata == null)
            {
                return;
            }

            foreach (var data in metadata.ObjectData)
            {
                string tag = data.Tag;
                if (metadata.Tracking && data.ShapeType == ShapeType.Rectangle && data.Id == metadata.TrackedObjectId)
                {
                    tag = TrackingTag;
                }

                var dynamicShape = new DynamicShape(this.imageViewerAddOn, data.Id, data.ShapeType, data.Location, data.Size, data.PointList, data.Color, tag ?? string.Empty, data.Opacity);
                dynamicShape.SetHoveringEffects(data.HoveringEffect);
                dynamicShape.UpdateShape(data);
                dynamicShape.Visible = true;
                this.Shapes.Add(dynamicShape);
                this.Canvas.Children.Add(dynamicShape.GetShape());
            }
        }

        /// <summary>
        /// Returns the tracked object (rectangle) under a point in viewer pixels, or null.
        /// </summary>
        public DynamicShape GetObjectAt(Point location)
        {
            return this.Shapes.FirstOrDefault(s => s.ShapeType == ShapeType.Rectangle
                                                   && s.Tag != JoystickTag
                                                   && s.IsHover(location));
        }

        public void Clear()
        {
            this.Shapes.Clear();
            this.Canvas.Children.Clear();
        }
    }
}
