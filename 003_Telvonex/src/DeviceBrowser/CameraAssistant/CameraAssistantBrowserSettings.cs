/*
 * Holds two settings, whether device selection is shown and which view is current, and raises
 * PropertyChanged after every assignment, even when the value is unchanged, so bound UI can
 * refresh.
 */
using System.ComponentModel;

namespace Telvonex.DeviceBrowser.CameraAssistant
{
    public class CameraAssistantBrowserSettings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private CameraAssistantBrowserView view;
        private bool showDeviceSelection = true;

        public CameraAssistantBrowserSettings()
        {
            // Goes through the setter, but no handler can be attached during construction, so the
            // event reaches nobody.
            ShowDeviceSelection = true;
        }

        public bool ShowDeviceSelection
        {
            get => showDeviceSelection;
            set
            {
                showDeviceSelection = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowDeviceSelection)));
            }
        }

        public CameraAssistantBrowserView View
        {
            get => view;
            set
            {
                view = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(View)));
            }
        }
    }
}
