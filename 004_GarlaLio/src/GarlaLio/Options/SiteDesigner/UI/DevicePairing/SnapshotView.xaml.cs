/*
 * A WPF control that shows a snapshot of a device during pairing. It passes the bound Camera value
 * to a SnapshotViewModel. That view model is also the control's DataContext, and it does the
 * retrieval. Dispose forwards to the view model to stop any retrieval still running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Live;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.UI.Wpf;
using VideoOS.Platform.Messaging;
using GarlaLio.Properties;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Tracking;

namespace GarlaLio.Options.SiteDesigner.UI.DevicePairing
{
    /// <summary> Control showing a snapshot of a device being paired </summary>
    internal partial class SnapshotView : UserControl, IDisposable
    {
        /// <summary>
        /// Created on first access through ViewModel; because the constructor reads ViewModel, it
        /// is non-null once construction finishes.
        /// </summary>
        private SnapshotViewModel model;

        /// <summary>
        /// The change callback pushes each new value into the view model; the default is null.
        /// </summary>
        public static readonly DependencyProperty CameraProperty =
            DependencyProperty.Register(
                "Camera",
                typeof(Device),
                typeof(SnapshotView),
                new FrameworkPropertyMetadata(null, OnCameraChanged));

        /// <summary>
        /// Constructor.
        /// </summary>
        public SnapshotView()
        {
            InitializeComponent();

            // Reading ViewModel here creates the model before any Camera binding can fire
            // OnCameraChanged.
            DataContext = ViewModel;
        }

        /// <summary>
        /// The ViewModel associated with this control
        /// </summary>
        public SnapshotViewModel ViewModel
        {
            get
            {
                if (model == null)
                {
                    model = new SnapshotViewModel();
                }

                return model;
            }
        }

        public Device Camera
        {
            get
            {
                return (Device)GetValue(CameraProperty);
            }
            set
            {
                SetValue(CameraProperty, value);
            }
        }

        /// <summary>
        /// Dispose the underlying viewmodel using a synchronous call.
        /// </summary>
        public void Dispose()
        {
            // The model always exists after construction, so this forwards directly and stops the
            // live source and the timer.
            model.Dispose();
        }

        /// <summary>
        /// Event handler for when the preview device changes
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="e"></param>
        private static void OnCameraChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Exceptions are tracked and swallowed so that a failing snapshot start does not reach
            // the binding engine.
            try
            {
                var snapshotView = dependencyObject as SnapshotView;
                if (snapshotView != null)
                {
                    var device = snapshotView.Camera;
                    // A null camera is ignored by the view model's setter, so clearing the binding
                    // keeps the previous device.
                    snapshotView.ViewModel.Camera = device;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
