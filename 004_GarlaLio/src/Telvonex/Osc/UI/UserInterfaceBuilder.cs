/*
 * Builds themed context menus from a tree of feature groups and keeps their items in step with
 * feature state. CreateMenu turns groups into submenus through the recursive BuildMenu and
 * features into items through CreateMenusForFeatures, then indexes every item by its Tag in
 * featureMenuItemMap. UpdateFeature later uses that map to relabel one item through
 * UpdateFeatureMenu. ShowParameterDialog runs a ParameterDialog modally and returns its value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Telvonex.Osc.Data;
using Telvonex.Osc.UI.Components;

namespace Telvonex.Osc.UI
{
    /// <summary>
    /// Passed to OnFeaturesShown when a built menu opens, carrying the group the menu was built
    /// from.
    /// </summary>
    public class FeaturesShownEventArgs : EventArgs
    {
        public FeaturesShownEventArgs(FeatureGroup featureGroup)
        {
            FeatureGroup = featureGroup;
        }

        public FeatureGroup FeatureGroup { get; }
    }

    /// <summary>
    /// Layout options read as items are made: the drop-down direction for every submenu, and
    /// whether a single plain group is flattened into the root menu.
    /// </summary>
    public class MenuSettings
    {
        public MenuSettings()
        {
            DropDownDirection = ToolStripDropDownDirection.Default;
            CompactMenu = false;
        }

        public ToolStripDropDownDirection DropDownDirection { get; set; }

        public bool CompactMenu { get; set; }
    }
    
    public class UserInterfaceBuilder : IUserInterfaceBuilder
    {
        /// <summary>
        /// Set by each CreateMenu call and read by the rights check while that menu's items are
        /// made.
        /// </summary>
        private bool showAdminFeatures;
        /// <summary>
        /// Maps each feature to its item in the most recently built menu. It is cleared on every
        /// CreateMenu, so items of older menus are no longer updated.
        /// </summary>
        private readonly Dictionary<Feature, ToolStripItem> featureMenuItemMap = new Dictionary<Feature, ToolStripItem>();

        public event EventHandler<FeaturesShownEventArgs> OnFeaturesShown;
        /// <summary>
        /// Hooked to each feature item when the item is created, so only handlers attached before
        /// CreateMenu run. The sender is the clicked item, whose Tag holds its Feature.
        /// </summary>
        public event EventHandler OnFeatureClicked;

        public UserInterfaceBuilder()
        {
            MenuSettings = new MenuSettings();
        }

        public IThemeProvider ThemeProvider { get; set; }

        public MenuSettings MenuSettings { get; }

        public ContextMenuStrip CreateMenu(FeatureGroup featureDescription, bool showAdminFeatures)
        {
            this.showAdminFeatures = showAdminFeatures;
            var cmsMenu = new ContextMenuStrip
            {
                Renderer = ThemeProvider?.ToolStripRenderer,
                ShowCheckMargin = false,
                ShowImageMargin = false
            };

            if (featureDescription != null)
            {
                var groups = featureDescription.FeatureGroups;
                var isCompactMenuBuilt = false;
                // Compact mode applies only to exactly one group that has no subgroups and a
                // non-null feature list. For example, a root holding group "Audio" with features
                // "Mute" and "Reset" gets those two items directly instead of an "Audio" submenu.
                if (MenuSettings.CompactMenu && groups != null && groups.Count < 2 && groups.Count > 0)
                {
                    if (groups[0].FeatureGroups == null || groups[0].FeatureGroups.Count == 0)
                    {
                        if (groups[0].Features != null)
                        {
                            cmsMenu.Items.AddRange(CreateMenusForFeatures(groups[0].Features));
                            isCompactMenuBuilt = true;
                        }
                    }
                }

                if (!isCompactMenuBuilt)
                {
                    if (groups != null)
                    {
                        foreach (var group in groups)
                        {
                            var menuItem = CreateToolStripMenuItem();
                            menuItem.Text = group.NiceName;
                            menuItem.DropDownItems.AddRange(BuildMenu(group));
                            cmsMenu.Items.Add(menuItem);
                            // A top-level group with no subgroups and no visible features,
                            // including one whose features were all hidden by the rights check,
                            // gets a single placeholder item.
                            if (menuItem.DropDownItems.Count == 0)
                            {
                                var noFeaturesMenuItem = CreateToolStripMenuItem();
                                noFeaturesMenuItem.Text = ResourcesOsc.Empty;
                                noFeaturesMenuItem.ToolTipText = ResourcesOsc.NoFeatures;
                                menuItem.DropDownItems.Add(noFeaturesMenuItem);
                            }
                        }
                    }
                }

                // Top-level features go after the group submenus or the compact group's features.
                // Outside compact mode this assumes Features is not null, since
                // CreateMenusForFeatures iterates it directly.
                if (!isCompactMenuBuilt || featureDescription.Features != null)
                {
                    cmsMenu.Items.AddRange(CreateMenusForFeatures(featureDescription.Features));
                }
            }

            // The handler reads OnFeaturesShown when the menu opens, so subscribers added after
            // CreateMenu are still called.
            cmsMenu.Opened += (s, e) => OnFeaturesShown?.Invoke(s, new FeaturesShownEventArgs(featureDescription));
            featureMenuItemMap.Clear();
            UpdateFeatureMenuMap(cmsMenu.Items);
            return cmsMenu;
        }

        public void UpdateFeature(Feature feature)
        {
            // Features not in the latest menu, including those hidden by the rights check, are
            // ignored.
            if (featureMenuItemMap.TryGetValue(feature, out ToolStripItem menuItem))
            {
                UpdateFeatureMenu(menuItem, feature);
            }
        }

        public bool ShowParameterDialog(UserInputInfo userInputInfo, out object result)
        {
            ParameterDialog dialog = null;
            dialog = new ParameterDialog(userInputInfo, ThemeProvider);
            // Returns true only for OK with a non-null value. Cancel, or OK with an empty
            // multi-option list, gives false and a null result.
            if (DialogResult.OK == dialog.ShowDialog())
            {
                result = dialog.Result;
                return result != null;
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Recursively builds one submenu level: child groups first, each as a nested submenu, then
        /// this group's own features. Unlike top-level groups, an empty child group gets no
        /// placeholder.
        /// </summary>
        private ToolStripItem[] BuildMenu(FeatureGroup featureGroup)
        {
            var list = new List<ToolStripItem>();

            if (featureGroup.FeatureGroups != null)
            {
                foreach (var childGroup in featureGroup.FeatureGroups)
                {
                    var childMenu = CreateToolStripMenuItem();
                    childMenu.Text = childGroup.NiceName;
                    childMenu.DropDownItems.AddRange(BuildMenu(childGroup));
                    list.Add(childMenu);
                }
            }

            if (featureGroup.Features != null)
            {
                list.AddRange(CreateMenusForFeatures(featureGroup.Features));
            }

            return list.ToArray();
        }

        private ToolStripItem[] CreateMenusForFeatures(IEnumerable<Feature> features)
        {
            var items = new List<ToolStripItem>();
            foreach (var feature in features)
            {
                // Features failing the rights check get no item, so they never reach the map
                // either.
                if (HasUserAdequateRightsForFeature(feature))
                {
                    var childItem = CreateToolStripMenuItem();
                    childItem.Click += OnFeatureClicked;
                    UpdateFeatureMenu(childItem, feature);
                    items.Add(childItem);
                }
            }

            return items.ToArray();
        }

        private ToolStripMenuItem CreateToolStripMenuItem()
        {
            var toolStripMenuItem = new ToolStripMenuItem
            {
                DropDownDirection = MenuSettings.DropDownDirection,
            };

            toolStripMenuItem.DropDown.Renderer = ThemeProvider?.ToolStripRenderer;
            ((ToolStripDropDownMenu)toolStripMenuItem.DropDown).ShowImageMargin = false;
            ((ToolStripDropDownMenu)toolStripMenuItem.DropDown).ShowCheckMargin = false;

            return toolStripMenuItem;
        }

        private void UpdateFeatureMenu(ToolStripItem menuItem, Feature feature)
        {
            // The toggle-state parameter is found by comparing each parameter's type text with the
            // ToggleState description. Features without one just show their name and info, and
            // Parameters must be non-null.
            var state = feature.Parameters.FirstOrDefault(p => EnumHelper.IsEqual(p.Type, ParameterType.ToggleState));
            if (state != null)
            {
                var currentState = state.CurrentState;
                switch (currentState.LoadingStatus)
                {
                    case LoadingStatus.Unknown:
                        menuItem.Enabled = false;
                        menuItem.Text = feature.NiceName;
                        menuItem.ToolTipText = feature.Info;
                        break;

                    // The loading text names the first possible state, so States must hold at
                    // least one entry here.
                    case LoadingStatus.Loading:
                        menuItem.Enabled = false;
                        menuItem.Text = string.Format(ResourcesOsc.StateLoading, currentState.States.First().NiceName);
                        menuItem.ToolTipText = feature.Info;
                        break;

                    case LoadingStatus.Ok:
                        menuItem.Enabled = true;
                        menuItem.Text = currentState.NextState.NiceName;
                        menuItem.ToolTipText = currentState.NextState.Info;
                        break;

                    case LoadingStatus.Updating:
                        menuItem.Enabled = false;
                        menuItem.Text = currentState.NextState.NiceName;
                        menuItem.ToolTipText = currentState.NextState.Info;
                        break;

                    // The item stays clickable only if a next state is known. For example, an
                    // empty NextState name on feature "Mute" gives a disabled item whose label is
                    // the StateUnknown text formatted with "Mute".
                    case LoadingStatus.Error:
                        menuItem.Enabled = !string.IsNullOrEmpty(currentState.NextState.NiceName);
                        var niceName = !string.IsNullOrEmpty(currentState.NextState.NiceName) ? currentState.NextState.NiceName : feature.NiceName;
                        menuItem.Text = string.Format(ResourcesOsc.StateUnknown, niceName);
                        menuItem.ToolTipText = string.Format(ResourcesOsc.StateUnknownTooltip, currentState.NextState.Info, currentState.ErrorInfo);
                        break;
                }
            }
            else
            {
                menuItem.Text = feature.NiceName;
                menuItem.ToolTipText = feature.Info;
            }

            // Set in every case so the menu map and the click handlers can recover the feature
            // from the item.
            menuItem.Tag = feature;
        }

        [Localizable(false)]
        private bool HasUserAdequateRightsForFeature(Feature feature)
        {
            // A feature is hidden only when its users include admin but not operator and admin
            // features are off. A feature open to both admin and operator is always shown.
            if (feature.User.Contains("admin") &&
                !feature.User.Contains("operator") &&
                !showAdminFeatures)
            {
                return false;
            }

            return true;
        }

        private void UpdateFeatureMenuMap(ToolStripItemCollection menuItems)
        {
            // Every item this builder creates is a ToolStripMenuItem, so the cast holds. The walk
            // recurses into submenus to map features at any depth.
            foreach (ToolStripMenuItem menuItem in menuItems)
            {
                if (menuItem.Tag is Feature feature)
                {
                    featureMenuItemMap[feature] = menuItem;
                }

                if (menuItem.DropDownItems.Count > 0)
                {
                    UpdateFeatureMenuMap(menuItem.DropDownItems);
                }
            }
        }
    }
}
