/*
 * Links a joystick started through WelviTor to a video overlay. It forwards button presses as
 * JoystickButtonClicked and uses the overlay's center point to hit-test DynamicShapes for hover
 * highlighting. The constructor starts the joystick, and Close must be called to unsubscribe and
 * stop it. The center is computed from the add-on's paint size and cached in shared fields after
 * the first call that sees a non-zero size.
 */
using Client.Application.Hotkey.Private;
using Client.Application.Hotkey;
using System;
using System.Collections.Generic;
using System.Windows;
using VideoOS.Platform.Client;
using Application = System.Windows.Application;

namespace GarlaLio.PtzAutotracking.Overlay
{
    [System.ComponentModel.Localizable(false)]
    public class JoystickController
    {
        private bool centerInitiated;
        private Point center = new Point(-1, -1);
        private Point centerPixel = new Point(-1, -1);
        private ImageViewerAddOn imageViewerAddOn;

        public JoystickController(ImageViewerAddOn viewerAddOn)
        {
            InitiateJoystick();

            imageViewerAddOn = viewerAddOn;
        }

        public event EventHandler JoystickButtonClicked;

        /// <summary>
        /// Runs on the thread of the first open Windows Forms form. Invoke is synchronous, so the
        /// joystick is started and subscribed before the constructor continues.
        /// </summary>
        public void InitiateJoystick()
        {
            if (System.Windows.Forms.Application.OpenForms[0].InvokeRequired)
            {
                System.Windows.Forms.Application.OpenForms[0].Invoke((Action)InitiateJoystick);
            }
            else
            {
                WelviTor.JoystickStart(Application.Current.MainWindow);
                WelviTor.JoystickButtonDown += WelviTor_JoystickButtonDown;
            }
        }

        public Point GetCenter(bool getPixel = true)
        {
            // Until the paint area has a size, (0.5, 0.5) is returned and nothing is cached. The
            // first sized call caches both points and returns the normalized one. Later calls
            // return centerPixel by default or center when getPixel is false.
            if (!centerInitiated)
            {
                if (imageViewerAddOn.PaintSize.Width == 0
                    || imageViewerAddOn.PaintSize.Height == 0)
                {
                    return new Point(0.5, 0.5);
                }

                // Example: a paint size of 800x621 gives a center pixel of (400, 300), since 21 is
                // subtracted from the height before halving.
                centerPixel = new Point(
                    imageViewerAddOn.PaintSize.Width * 0.5,
                    (imageViewerAddOn.PaintSize.Height - 21) * 0.5);

                // With a 32x32 target image, the top-left is (384, 284), which normalizes to about
                // (0.48, 0.457).
                var currentTop = new Point(
                     centerPixel.X - Properties.Resources.JoystickTarget.Width * 0.5,
                     centerPixel.Y - Properties.Resources.JoystickTarget.Height * 0.5);

                centerInitiated = true;

                return center = new Point(
                     currentTop.X / imageViewerAddOn.PaintSize.Width,
                     currentTop.Y / imageViewerAddOn.PaintSize.Height);
            }
            else
            {
                return getPixel ? centerPixel : center;
            }
        }

        public DynamicShape GetObjectClose(List<DynamicShape> dynamicShapeList)
        {
            // Joystick and tracking shapes are skipped. Shapes before the first hit are
            // un-hovered, the first hit is hovered and returned, and shapes after it are left
            // untouched.
            foreach (var dynamicShape in dynamicShapeList)
            {
                if (dynamicShape.Tag != ShapeManager.JoystickTag
                    && dynamicShape.Tag != ShapeManager.TrackingTag
                    && dynamicShape.IsHover(GetCenter()))
                {
                    dynamicShape.Hover(true);
                    return dynamicShape;
                }
                else
                {
                    dynamicShape.Hover(false);
                }
            }

            return null;
        }

        public void Close()
        {
            WelviTor.JoystickButtonDown -= WelviTor_JoystickButtonDown;
            WelviTor.JoystickStop();
        }

        public void JoystickHoveringObject(DynamicShape dynamicShape)
        {
            // A null shape is ignored. Otherwise the hover state follows whether the cached center
            // lies over the shape.
            dynamicShape?.Hover(dynamicShape.IsHover(GetCenter()));
        }

        private void WelviTor_JoystickButtonDown(object sender, JoystickEventArgs e)
        {
            JoystickButtonClicked?.Invoke(sender, e);
        }
    }
}
