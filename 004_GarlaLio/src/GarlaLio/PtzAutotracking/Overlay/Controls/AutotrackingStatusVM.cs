/*
 * Holds the bindable flags behind the autotracking status display and raises PropertyChanged with
 * the property's name on each set. Enabling autotracking, or a new connection error, turns
 * ShowHint on and restarts one shared five-second DispatcherTimer. When the timer ticks it clears
 * ShowHint and ShowConnectionError, while HasConnectionError keeps the underlying error state. The
 * timer ticks on the dispatcher of the thread that constructed the model.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace GarlaLio.PtzAutotracking.Overlay.Controls
{
    class AutotrackingStatusVM : INotifyPropertyChanged
    {
        private DispatcherTimer trackingHintTimer;
        private static readonly TimeSpan ShowHintDuration = TimeSpan.FromSeconds(5);

        public event PropertyChangedEventHandler PropertyChanged;

        private bool isTracking;
        private bool isAutotrackingEnabled;
        private bool showHint;
        private bool showConnectionError;
        private bool hasConnectionError;
        /// <summary>
        /// Starts visible, unlike the other flags, which default to false.
        /// </summary>
        private bool show = true;

        public AutotrackingStatusVM()
        {
            trackingHintTimer = new DispatcherTimer();
            trackingHintTimer.Tick += TrackingHintTimer_Tick;
            trackingHintTimer.Interval = ShowHintDuration;
        }

        public bool Show
        {
            get => show;
            set
            {
                show = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Show"));
            }
        }

        public bool IsTracking
        {
            get => isTracking;
            set
            {
                isTracking = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsTracking"));
            }
        }

        public bool IsAutotrackingEnabled
        {
            get => isAutotrackingEnabled;
            set
            {
                isAutotrackingEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAutotrackingEnabled"));

                // Only a value of true shows the hint, including true set again while it is
                // already true; setting false leaves a running hint to expire on its own.
                if (IsAutotrackingEnabled == true)
                {
                    ShowHint = true;
                    // Stopping and then starting resets the countdown, so re-enabling at 3 s hides
                    // the hint at 8 s rather than at 5 s.
                    trackingHintTimer.Stop();
                    trackingHintTimer.Start();
                }
            }
        }

        public bool ShowHint { get => showHint; private set { showHint = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowHint")); } }
        public bool ShowConnectionError {
            get => showConnectionError;
            private set
            {
                showConnectionError = value; 
                if (showConnectionError)
                {
                    ShowHint = true;
                    trackingHintTimer.Stop();
                    trackingHintTimer.Start();
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowConnectionError"));
            }
        }

        public bool HasConnectionError
        {
            get => hasConnectionError;
            set
            {
                // Equal values are ignored, so repeated reports of the same error neither restart
                // the timer nor re-show a banner that has already timed out.
                if (hasConnectionError != value)
                {
                    hasConnectionError = value;
                    ShowConnectionError = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasConnectionError"));
                }
            }
        }

        private void TrackingHintTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopping first makes the timer fire once; it runs again only when a setter
                // restarts it.
                trackingHintTimer.Stop();
                ShowHint = false;
                ShowConnectionError = false;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Autotracking Hint Timer", null, null);
            }
        }
    }
}
