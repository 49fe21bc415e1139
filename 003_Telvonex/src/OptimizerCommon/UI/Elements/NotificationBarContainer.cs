using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// Stacks notification bars top to bottom in the order shown. Its preferred height is the sum
    /// of the bars' heights, so in an auto-sized layout row it takes no space while empty.
    /// </summary>
    internal class NotificationBarContainer : UserControl, ISupportTheme
    {
        private readonly List<NotificationBar> notificationBars = new List<NotificationBar>();
        private Theme theme = new Theme();

        public NotificationBarContainer()
        {
            Height = 0;
            Margin = new Padding(0);
        }

        /// <summary>
        /// Shows a bar below those already shown. A bar already shown stays where it is.
        /// </summary>
        public void ShowNotificationBar(NotificationBar notificationBar)
        {
            if (notificationBar == null || notificationBars.Contains(notificationBar))
            {
                return;
            }

            notificationBar.ApplyTheme(theme);
            notificationBar.Dock = DockStyle.Top;
            notificationBars.Add(notificationBar);
            Controls.Add(notificationBar);
            // Docked controls fill from the end of the collection, so the newest bar goes to the front
            // of it to land at the bottom.
            Controls.SetChildIndex(notificationBar, 0);
            UpdateHeight();
        }

        /// <summary>
        /// Removes a bar. The bar is not disposed, so it can be shown again.
        /// </summary>
        public void HideNotificationBar(NotificationBar notificationBar)
        {
            if (notificationBar == null || !notificationBars.Remove(notificationBar))
            {
                return;
            }

            Controls.Remove(notificationBar);
            UpdateHeight();
        }

        /// <summary>
        /// Removes all bars without disposing them.
        /// </summary>
        public void ClearNotificationBars()
        {
            foreach (var notificationBar in notificationBars.ToList())
            {
                HideNotificationBar(notificationBar);
            }
        }

        /// <inheritdoc/>
        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;
            BackColor = theme.BackColor;
            notificationBars.ForEach(bar => bar.ApplyTheme(theme));
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(proposedSize.Width, notificationBars.Sum(bar => bar.Height));
        }

        private void UpdateHeight()
        {
            Height = notificationBars.Sum(bar => bar.Height);
            Parent?.PerformLayout();
        }
    }
}
