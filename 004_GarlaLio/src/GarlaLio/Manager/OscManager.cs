using GarlaLio.Manager.UI;
using System;
using System.Windows.Forms;
using VideoOS.Platform.Admin;

namespace GarlaLio.Manager
{
    /// <summary>
    /// This class implement the ItemManager class. The ItemManager implements the integration direct into the XProtect Management Client
    /// </summary>
    public class OscManager : ItemManager, IDisposable
    {
        private UserControl userControl;

        public OscManager()
        {
        }

        public override UserControl GenerateDetailUserControl()
        {
            // A new control replaces the stored one on each call; only the latest one is disposed
            // by this manager.
            userControl = new OscManagerUserControl
            {
                Dock = DockStyle.Fill
            };
            return userControl;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the control is released here, and only when called from Dispose, since it is a
        /// managed object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && userControl != null)
                userControl.Dispose();
        }
    }
}
