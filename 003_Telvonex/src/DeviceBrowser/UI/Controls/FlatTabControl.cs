/*
 * Shows a row of flat tab buttons above a content area. Each button's Tag holds its FlatTabPage,
 * and the content panel hosts the selected page's Content control. SetPages builds the buttons and
 * selects the first one. A button's OnSelected, HidePage and direct assignments all go through the
 * SelectededPage setter, which marks one button selected, swaps the content and raises
 * OnTabSelected. ApplyTheme sets the content color and derives a grey button palette, which
 * StyleButton applies to each button unless the page has its own Theme.
 */
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    internal class FlatTabControl : UserControl, ISupportTheme
    {
        /// <summary>
        /// Palette for the tab buttons, derived in ApplyTheme from the theme hint rather than
        /// copied from the theme passed in.
        /// </summary>
        Theme theme = new Theme();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.FlowLayoutPanel buttonFlowLayoutPanel;
        private System.Windows.Forms.Panel contentPanel;

        public FlatTabControl()
            :this(new Theme())
        { }

        /// <summary>
        /// ApplyTheme runs right after InitializeComponent because it needs both panels to exist.
        /// </summary>
        public FlatTabControl(Theme theme)
        {
            InitializeComponent();
            ApplyTheme(theme);
        }
        #region Event Handlers
        public event EventHandler OnTabSelected;
        #endregion
        #region Properties
        /// <summary>
        /// Returns a fresh list in button order, hidden pages included; each button's Tag must hold
        /// a FlatTabPage or the cast throws.
        /// </summary>
        public IEnumerable<FlatTabPage> Pages
        {
            get
            {
                List<FlatTabPage> pages = new List<FlatTabPage>();
                foreach (FlatTabControlButton btn in buttonFlowLayoutPanel.Controls)
                {
                    pages.Add((FlatTabPage)btn.Tag);
                }
                return pages;
            }
        }

        public FlatTabPage SelectededPage
        {
            get
            {
                // Returns the page of the first selected button, or null when no pages exist or
                // none is selected.
                foreach (FlatTabControlButton btn in buttonFlowLayoutPanel.Controls)
                {
                    if (btn.IsSelected)
                    {
                        return btn.Tag as FlatTabPage;
                    }
                }
                return null;
            }

            set
            {
                // The page is matched by reference or by Id, so a different object with a known Id
                // selects the existing tab.
                FlatTabControlButton selectedBtn = FindButton(value);
                selectedBtn.IsSelected = true;
                foreach (FlatTabControlButton btn in buttonFlowLayoutPanel.Controls)
                {
                    if (btn != selectedBtn)
                    {
                        btn.IsSelected = false;
                    }
                }
                // Selection, the content swap and OnTabSelected all happen on every assignment,
                // even when the page is already selected.
                UpdateContent(value);
                if (OnTabSelected != null)
                {
                    OnTabSelected.Invoke(this, EventArgs.Empty);
                }
            }
        }
        #endregion
        #region Methods
        public void ApplyTheme(Theme theme)
        {
            //update panel colors
            contentPanel.BackColor = theme.BackColor;
            // Only the content panel takes the caller's colors; the strip and the buttons get a
            // fixed dark or light grey palette chosen by ThemeHint.
            if (theme.ThemeHint == ThemeHint.Dark)
            {
                buttonFlowLayoutPanel.BackColor = BrandColors.Grey8;
                this.theme = new Theme()
                {
                    BackColor = BrandColors.Grey10,
                    ForeColor = BrandColors.Grey2,
                    SelectedBackColor = BrandColors.Grey9,
                    SelectedForeColor = BrandColors.Grey2,
                };
            }
            else
            {
                buttonFlowLayoutPanel.BackColor = BrandColors.Grey4;
                this.theme = new Theme()
                {
                    BackColor = BrandColors.Grey3,
                    ForeColor = BrandColors.Grey7,
                    SelectedBackColor = System.Drawing.Color.White,
                    SelectedForeColor = BrandColors.Grey7,
                };
            }
            //update existing tabs
            foreach (FlatTabControlButton btn in buttonFlowLayoutPanel.Controls)
            {
                // Restyles the buttons already present so that a theme change applies to them too.
                StyleButton(btn, btn.Tag as FlatTabPage);
            }
        }

        public void SetPages(IEnumerable<FlatTabPage> pages)
        {
            ClearPages();

            foreach (FlatTabPage page in pages)
            {
                FlatTabControlButton btn = CreateButton(page);
                // Each button takes the strip's height so that it fills the strip.
                btn.Height = buttonFlowLayoutPanel.Height;
                buttonFlowLayoutPanel.Controls.Add(btn);

                // This is true only right after the first button is added. With pages A, B and C,
                // only A is selected and shown. An empty sequence leaves no selection and raises
                // no event.
                if (buttonFlowLayoutPanel.Controls.Count == 1) //should select first page
                {
                    SelectededPage = page;
                }
            }
        }

        public void ClearPages()
        {
            contentPanel.Controls.Clear();
            buttonFlowLayoutPanel.Controls.Clear();
        }

        public void UpdatePage(FlatTabPage page)
        {
            FlatTabControlButton btn = FindButton(page);
            // Unknown pages are ignored. The new object replaces the Tag, but colors and the
            // content panel are left as they were.
            if (btn != null)
            {
                btn.Tag = page;
                btn.Text = page.Name;
                btn.Icon = page.Icon;
            }
        }

        public void ShowPage(FlatTabPage page)
        {
            FindButton(page).Show();
        }

        public void HidePage(FlatTabPage page)
        {
            FlatTabControlButton btn = FindButton(page);
            btn.Hide();

            //update selection 
            if (btn.IsSelected)
            {
                // Prefers the visible button whose TabIndex is one below the hidden one's;
                // otherwise it takes the first visible button found. With TabIndex 0, 1 and 2 and
                // button 1 hidden, button 0 is picked; hiding button 0 instead picks button 1. The
                // button just hidden no longer counts as visible.
                FlatTabControlButton suggestedBtn = null;
                foreach (FlatTabControlButton controls in buttonFlowLayoutPanel.Controls)
                {
                    if (controls.Visible)
                    {
                        if (controls.TabIndex == btn.TabIndex - 1)
                        {
                            suggestedBtn = controls;
                            break;
                        }
                        else if (suggestedBtn == null)
                        {
                            suggestedBtn = controls;
                        }
                    }
                }
                // If no visible button remains, the hidden button stays selected.
                if (suggestedBtn != null)
                {
                    SelectededPage = suggestedBtn.Tag as FlatTabPage;
                }
            }
        }
        #endregion

        #region Private Methods
        private void UpdateContent(FlatTabPage page)
        {
            // Skips the swap when the page's content is already shown, avoiding a clear and a
            // re-add.
            if (!contentPanel.Controls.Contains(page.Content))
            {
                contentPanel.Controls.Clear();
                page.Content.Dock = DockStyle.Fill;
                contentPanel.Controls.Add(page.Content);
            }
        }
        private FlatTabControlButton FindButton(FlatTabPage page)
        {
            foreach (FlatTabControlButton btn in buttonFlowLayoutPanel.Controls)
            {
                // Tries a reference match first, then an Id match, which lets UpdatePage swap in a
                // new page object for the same tab.
                if (btn.Tag == page || ((FlatTabPage)btn.Tag).Id == page.Id)
                {
                    return btn;
                }
            }
            return null;
        }
        private FlatTabControlButton CreateButton(FlatTabPage page)
        {
            FlatTabControlButton btn = new FlatTabControlButton();
            btn.Tag = page;
            btn.Text = page.Name;
            btn.Icon = page.Icon;
            StyleButton(btn, page);

            // Selection requests from the button come back through SelectededPage, which deselects
            // every other button.
            btn.OnSelected += Button_OnSelected;
            return btn;
        }

        private void StyleButton(FlatTabControlButton button, FlatTabPage page)
        {
            button.BackColor = theme.BackColor;
            button.ForeColor = theme.ForeColor;

            // A page's own Theme overrides the control palette for its selected and unselected
            // colors, while BackColor and ForeColor still come from the control palette.
            if (page.Theme != null)
            {
                button.UnselectedBackColor = page.Theme.BackColor;
                button.UnselectedForeColor = page.Theme.ForeColor;
                button.SelectedBackColor = page.Theme.SelectedBackColor;
                button.SelectedForeColor = page.Theme.SelectedForeColor;
            }
            else
            {
                button.UnselectedBackColor = theme.BackColor;
                button.UnselectedForeColor = theme.ForeColor;
                button.SelectedBackColor = theme.SelectedBackColor;
                button.SelectedForeColor = theme.SelectedForeColor;
            }

        }
        #endregion
        #region Event handlers
        private void FlatTabControl_Load(object sender, EventArgs e)
        {
            // Adds sample tabs in the designer only; at run time the pages come from SetPages.
            if (DesignMode)
            {
                IList<FlatTabPage> pages = new List<FlatTabPage>();
                pages.Add(new FlatTabPage("0", "Tab 1", new Control()));
                pages.Add(new FlatTabPage("1", "Tab 2 (support long names)", new Control()));
                SetPages(pages);
            }
        }

        private void Button_OnSelected(object sender, EventArgs e)
        {
            try
            {
                FlatTabControlButton button = sender as FlatTabControlButton;
                // Exceptions from selection go to the tracker instead of propagating out of the
                // button's event.
                SelectededPage = button.Tag as FlatTabPage;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        #endregion
        #region Protected Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// The button strip is docked to the top with a height of 43, and the content panel fills
        /// the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // buttonFlowLayoutPanel
            // 
            this.buttonFlowLayoutPanel.AutoScroll = true;
            this.buttonFlowLayoutPanel.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.buttonFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.buttonFlowLayoutPanel.ForeColor = System.Drawing.Color.White;
            this.buttonFlowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.buttonFlowLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonFlowLayoutPanel.Name = "buttonFlowLayoutPanel";
            this.buttonFlowLayoutPanel.Size = new System.Drawing.Size(652, 43);
            this.buttonFlowLayoutPanel.TabIndex = 0;
            // 
            // contentPanel
            // 
            this.contentPanel.BackColor = System.Drawing.Color.White;
            this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentPanel.Location = new System.Drawing.Point(0, 43);
            this.contentPanel.Margin = new System.Windows.Forms.Padding(0);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(652, 314);
            this.contentPanel.TabIndex = 1;
            // 
            // FlatTabControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.buttonFlowLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "FlatTabControl";
            this.Size = new System.Drawing.Size(652, 357);
            this.Load += new System.EventHandler(this.FlatTabControl_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
