/*
 * A bar of TabLinkButtons in a flow panel, one for each TabLinkBarItem, with each button linked to
 * its item through Tag. The selected button is kept in one field. Setting SelectedTabLinkBarItem
 * clears the old button, marks the new one and raises OnTabLinkSelected. Button clicks go through
 * that setter. HideItem moves the selection away from a hidden tab. Subscribers of the event
 * switch the page content themselves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// A control that emulates a simple TabControl but only with the TabButtons. The tabpages has to be handled by the user of the control.
    /// The purpose is to ober greater control about the Tab controls look and feel.
    /// </summary>
    internal class TabLinkBar : UserControl, ISupportTheme
    {
        public TabLinkBar()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Triggered when a TabButton has been clicked.
        /// </summary>
        public event EventHandler OnTabLinkSelected;

        /// <summary>
        /// Null until SetItems adds a first item, or after selecting an item that has no button.
        /// </summary>
        private TabLinkButton selectedTabLinkButton;
        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel tabButtonsFlowLayoutPanel;
        private Theme theme = new Theme();

        /// <summary>
        /// The currently selected <c>TabBarItem</c>
        /// </summary>
        public TabLinkBarItem SelectedTabLinkBarItem
        {
            // Assumes a button is selected, since it reads that button's Tag.
            get
            {
                return ((TabLinkBarItem)this.selectedTabLinkButton.Tag);
            }
            set
            {
                // Tag is an object, so this check compares references. Reselecting the same item
                // returns early and raises no event.
                if (this.selectedTabLinkButton != null)
                {
                    if (this.selectedTabLinkButton.Tag == value)
                        return;
                    this.selectedTabLinkButton.IsSelected = false;
                }

                // If the item has no button, the old button is already cleared, the selection
                // becomes null and no event is raised.
                this.selectedTabLinkButton = this.FindButton(value);
                if (this.selectedTabLinkButton != null)
                {
                    this.selectedTabLinkButton.IsSelected = true;
                    if (this.OnTabLinkSelected != null)
                        this.OnTabLinkSelected(this, EventArgs.Empty);                    
                }
            }
        }

        /// <summary>
        /// Applies a theme to the TabButton.
        /// </summary>
        /// <param name="theme"></param>
        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;
            this.tabButtonsFlowLayoutPanel.BackColor = theme.BackColor;
            // Each child of the flow panel is cast to TabLinkButton, so the panel must contain
            // only buttons.
            foreach (TabLinkButton button in this.tabButtonsFlowLayoutPanel.Controls)
            {
                button.ApplyTheme(theme);
            }
        }

        /// <summary>
        /// Sets the items used to generate the TabButtons. The designer can practically show how it looks with two tabs.
        /// </summary>
        /// <param name="items"></param>
        public void SetItems(IEnumerable<TabLinkBarItem> items)
        {
            // The first item is always selected and raises OnTabLinkSelected. An empty sequence
            // leaves no selection.
            this.tabButtonsFlowLayoutPanel.Controls.Clear();
            this.selectedTabLinkButton = null;
            foreach (TabLinkBarItem item in items)
            {
                TabLinkButton tabButton = CreateButton(item);
                this.tabButtonsFlowLayoutPanel.Controls.Add(tabButton);
                if (this.tabButtonsFlowLayoutPanel.Controls.Count == 1)
                {
                    this.SelectedTabLinkBarItem = item;
                }
            }
        }

        /// <summary>
        /// Shows/adds a previously hidden <c>TabLinkBarItem</c>.
        /// </summary>
        /// <param name="item"></param>
        public void ShowItem(TabLinkBarItem item)
        {
            // The item must already have a button from SetItems. Showing a button does not change
            // the selection.
            TabLinkButton button = FindButton(item);
            button.Show();
        }

        /// <summary>
        /// Hides an <c>TabLinkBarItem</c>. If it's currently selected it will move the selection to it's left and if none could be found the will focus would be lost.
        /// </summary>
        /// <param name="item"></param>
        public void HideItem(TabLinkBarItem item)
        {
            // If the hidden button was selected, the visible button whose TabIndex is one lower
            // wins. Otherwise the first visible button in panel order is chosen. If no button is
            // visible, the hidden button stays selected. Visible also reads false while the bar
            // itself is not shown.
            TabLinkButton tabButton = FindButton(item);
            tabButton.Hide();
            if (tabButton.IsSelected)
            {
                TabLinkButton toTheLeft = null;
                foreach (TabLinkButton button in this.tabButtonsFlowLayoutPanel.Controls)
                {
                    if (button.Visible)
                    {
                        if (button.TabIndex == tabButton.TabIndex - 1)
                        {
                            toTheLeft = button;
                            break;
                        }
                        else if (toTheLeft == null)
                        {
                            toTheLeft = button;
                        }
                    }
                }
                if (toTheLeft != null)
                {
                    SelectedTabLinkBarItem = (TabLinkBarItem)toTheLeft.Tag;
                }
            }
        }

        /// <summary>
        /// The current theme is applied here, so a theme set before SetItems also reaches the new
        /// buttons.
        /// </summary>
        private TabLinkButton CreateButton(TabLinkBarItem item)
        {
            TabLinkButton tabButton = new TabLinkButton();
            tabButton.Label = item.Name;
            tabButton.Tag = item;
            tabButton.Anchor = AnchorStyles.Bottom;
            tabButton.Margin = new Padding(10, 0, 10, 0);

            tabButton.ApplyTheme(this.theme);
            tabButton.MouseClick += TabLinkButton_MouseClick;
            return tabButton;
        }

        /// <summary>
        /// Matches by reference and returns null when no button carries the item.
        /// </summary>
        private TabLinkButton FindButton(TabLinkBarItem value)
        {
            foreach (TabLinkButton button in this.tabButtonsFlowLayoutPanel.Controls)
            {
                if (button.Tag == value)
                    return button;
            }
            return null;
        }

        /// <summary>
        /// Clicks go through the selection setter, so clicking the selected tab raises no event.
        /// Exceptions go to Tracker.
        /// </summary>
        private void TabLinkButton_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                TabLinkButton tabButton = (TabLinkButton)sender;
                this.SelectedTabLinkBarItem = (TabLinkBarItem)tabButton.Tag;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Adds two sample tabs only at design time, so the designer shows a preview.
        /// </summary>
        private void TabLinkBar_Load(object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                this.SetItems(new List<TabLinkBarItem> { new TabLinkBarItem("Tab 1 (support long names)", null), new TabLinkBarItem("Tab 2", null) });
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabButtonsFlowLayoutPanel = new FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // tabButtonsFlowLayoutPanel
            // 
            this.tabButtonsFlowLayoutPanel.BackColor = Color.White;
            this.tabButtonsFlowLayoutPanel.Dock = DockStyle.Fill;
            this.tabButtonsFlowLayoutPanel.Location = new Point(0, 0);
            this.tabButtonsFlowLayoutPanel.Name = "tabButtonsFlowLayoutPanel";
            this.tabButtonsFlowLayoutPanel.Size = new Size(497, 31);
            this.tabButtonsFlowLayoutPanel.TabIndex = 3;
            // 
            // TabLinkBar
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabButtonsFlowLayoutPanel);
            this.Name = "TabLinkBar";
            this.Size = new Size(497, 31);
            this.Load += new EventHandler(this.TabLinkBar_Load);
            this.ResumeLayout(false);
        }
    }
}
