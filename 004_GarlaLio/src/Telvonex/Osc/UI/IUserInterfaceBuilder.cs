using Telvonex.Osc.Data;
using System;
using System.Windows.Forms;

namespace Telvonex.Osc.UI
{
    /// <summary>
    /// User interface builder.
    /// </summary>
    public interface IUserInterfaceBuilder
    {
        /// <summary>
        /// Gets or sets the theme provider.
        /// </summary>
        IThemeProvider ThemeProvider { get; set; }

        /// <summary>
        /// Gets the menu settings.
        /// </summary>
        MenuSettings MenuSettings { get; }

        /// <summary>
        /// Called when a feature on the cog menu is clicked.
        /// </summary>
        event EventHandler OnFeatureClicked;

        /// <summary>
        /// Called when a feature on the cog is shown.
        /// </summary>
        event EventHandler<FeaturesShownEventArgs> OnFeaturesShown;

        /// <summary>
        /// Creates the cog menu.
        /// </summary>
        /// <param name="featureDescription">The feature list to populate menu with.</param>
        /// <param name="showAdminFeatures">If admin features shoud be shown.</param>
        /// <returns>Context menu for cog</returns>
        ContextMenuStrip CreateMenu(FeatureGroup featureDescription, bool showAdminFeatures);
        
        /// <summary>
        /// Updates a feature.
        /// </summary>
        /// <param name="feature">The feature to update.</param>
        void UpdateFeature(Feature feature);

        /// <summary>
        /// Shows the parameter input dialog.
        /// </summary>
        /// <param name="userInputInfo">Information about this input.</param>
        /// <param name="result">The returned input.</param>
        /// <returns>True if an input was given.</returns>
        bool ShowParameterDialog(UserInputInfo userInputInfo, out object result);
    }
}
