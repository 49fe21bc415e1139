/*
 * Pairs a display name fixed at construction with any caller object; only UserData can be changed
 * later.
 */
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    class TabLinkBarItem
    {
        public TabLinkBarItem(string name, object userData)
        {
            Name = name;
            UserData = userData;
        }

        public string Name { get; private set; }

        public object UserData { get; set; }
    }
}
