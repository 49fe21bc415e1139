/*
 * Drives a five-star rating built from PictureBoxes: hovering a star shows yellow overlays on it
 * and on every star before it, and clicking one sets the rating and briefly wobbles the chosen
 * stars. The constructor hooks mouse events on each star and adds a hidden overlay as its first
 * child control, which the other methods reach as Controls[0]. A click fills spinImages and starts
 * the timer, and each tick moves those stars until ResetAnimation restores their images, size and
 * position. The rating is static, so all instances share the one value that GetStarRating returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GarlaLio.Properties;

namespace GarlaLio.Options
{
    public class StarRating : IDisposable
    {
        private readonly int defaultYLocation;
        private readonly Size defaultSize;
        private readonly List<PictureBox> starImages;
        private readonly List<PictureBox> spinImages = new List<PictureBox>();
        private readonly Timer rotationTimer = new Timer();
        /// <summary>
        /// Animation phase. It grows by 0.1 per tick and goes back to 0 once it passes 3, which
        /// takes about 30 ticks.
        /// </summary>
        private float spinFloat;

        public StarRating(PictureBox pictureStar1, PictureBox pictureStar2, PictureBox pictureStar3, PictureBox pictureStar4, PictureBox pictureStar5)
        {
            starImages = new List<PictureBox> {pictureStar1, pictureStar2, pictureStar3, pictureStar4, pictureStar5};

            rotationTimer.Tick += RotationTimer_Tick;
            rotationTimer.Interval = 1;

            // These are taken from the first star only, and ResetAnimation restores every spun
            // star to this size and Y position.
            defaultYLocation = pictureStar1.Location.Y;
            defaultSize = pictureStar1.Size;

            var starNumber = 0;
            foreach (var starPicture in starImages)
            {
                starPicture.MouseEnter += StarImage_MouseEnter;
                starPicture.MouseLeave += StarImage_MouseLeave;
                starPicture.MouseClick += StarImage_Click;

                starNumber++;
                // rating is the static field, which is 4 unless a click has changed it, so a new
                // instance shows the first four stars with the baseline image.
                if (starNumber <= rating)
                {
                    starPicture.Image = (Image)Resources.StarBorderWhiteBaseLine;
                }
                // The overlay must be the star's first child, because the hover, click and
                // animation code all cast Controls[0] to PictureBox.
                starPicture.Controls.Add(new PictureBox { Image = (Image)Resources.StarYellowBorder, Visible = false, Enabled = false, Location = new Point(0, 0), Width = 38, Height = 30, SizeMode = PictureBoxSizeMode.Zoom });
            }
        }

        private void StarImage_MouseLeave(object sender, EventArgs e)
        {
            HideAllOverlayImages();
        }

        private void HideAllOverlayImages()
        {
            starImages.ForEach(p => p.Controls[0].Visible = false);
        }

        private void StarImage_Click(object sender, MouseEventArgs e)
        {
            // Stars are identified by their Tag, not by list position, so each Tag must parse to a
            // number from 1 to 5.
            rating = GetStarIndex(((PictureBox)sender).Tag);
            // Resetting first returns any stars still spinning from an earlier click to their
            // defaults before the list is rebuilt.
            ResetAnimation();

            spinImages.Clear();
            var starNumber = 0;
            foreach (var starImage in starImages)
            {
                starNumber++;
                if (starNumber <= rating)
                {
                    ((PictureBox)starImage.Controls[0]).Visible = false;
                    starImage.Image = Resources.StarBorderWhiteBaseLine;
                    spinImages.Add(starImage);
                }
                else
                {
                    starImage.Image = Resources.StarBorderWhite;
                }
            }
            if (spinImages.Count > 0)
            {
                rotationTimer.Start();
            }
        }

        public static int GetStarRating()
        {
            return rating;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (rotationTimer != null)
                {
                    rotationTimer.Dispose();
                }
            }
        }

        private void RotationTimer_Tick(object sender, EventArgs e)
        {
            spinFloat += .1f;

            foreach (var spinImage in spinImages)
            {
                var sinus = (float)Math.Cos(spinFloat);
                // Cos falls from about 1 to about -1 over the run, so this value is 1, 0 or -1. At
                // spinFloat 0.1 it is (int)1.49 = 1, and the height shrinks by 1. Near 2.5 it is
                // (int)-1.2 = -1, and the height grows by 1. These changes add up from tick to
                // tick until ResetAnimation undoes them.
                int sinusSize = (int)(sinus * 1.5);
                spinImage.Image = ImageRotation.RotateImage(Resources.StarBorderWhiteBaseLine, sinus * 3);
                spinImage.Size = new Size(spinImage.Size.Width, spinImage.Size.Height - sinusSize);
                ((PictureBox)spinImage.Controls[0]).Image = ImageRotation.RotateImage(Resources.StarYellowBorder, sinus);
                ((PictureBox)spinImage.Controls[0]).Size = new Size(spinImage.Size.Width - sinusSize, spinImage.Size.Height - sinusSize);
                spinImage.Location = new Point(spinImage.Location.X, spinImage.Location.Y + (int)(sinus * 1.1));
            }

            if (spinFloat > 3)
            {
                ResetAnimation();
            }
        }

        private void ResetAnimation()
        {
            foreach (var spinImage in spinImages)
            {
                spinImage.Size = defaultSize;
                spinImage.Image = (Image)Resources.StarBorderWhiteBaseLine;
                spinImage.Location = new Point(spinImage.Location.X, defaultYLocation);
                ((PictureBox)spinImage.Controls[0]).Image = (Image)Resources.StarYellowBorder;
                ((PictureBox)spinImage.Controls[0]).Size = defaultSize;
            }
            rotationTimer.Stop();
            spinFloat = 0;
        }

        private static int rating = 4;

        /// <summary>
        /// A null Tag throws NullReferenceException, and a non-numeric one throws FormatException.
        /// </summary>
        private int GetStarIndex(object tag)
        {
            return int.Parse(tag.ToString());
        }

        private void StarImage_MouseEnter(object sender, EventArgs e)
        {
            SetOverlayImages(GetStarIndex(((PictureBox)sender).Tag));
        }

        private void SetOverlayImages(int overlayStarNumber)
        {
            // Shows overlays on stars 1 through the hovered number. A Tag above 5 would index past
            // the list and throw.
            for (var i = 0; i < overlayStarNumber; i++)
            {
                ((PictureBox)starImages[i].Controls[0]).Visible = true;
            }
        }
    }
}
