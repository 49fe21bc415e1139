/*
 * Holds a named set of colors and a hint for drawing UI controls; a new Theme starts as the
 * "Default" scheme built from white and BrandColors values, and every property can be changed
 * after construction.
 */
#region Using
using System.Drawing;
using Telvonex.OptimizerCommon.UI.Util;
#endregion

namespace Telvonex.OptimizerCommon.UI
{
    #region Theme class
    internal class Theme
    {
        #region Constructor
        public Theme()
        {
            Name = "Default";
            // Unselected items draw Grey7 text on white with a Grey5 border; selected items switch
            // to white text on Blue4.
            BackColor = Color.White;
            ForeColor = BrandColors.Grey7;
            SelectedBackColor = BrandColors.Blue4;
            SelectedForeColor = Color.White;
            BorderColor = BrandColors.Grey5;
            ThemeHint = ThemeHint.None;
        }
        #endregion

        #region	Public Properties
        public string Name { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Color SelectedBackColor { get; set; }
        public Color SelectedForeColor { get; set; }
        public Color BorderColor { get; set; }
        public ThemeHint ThemeHint { get; set; }
        #endregion
    }
    #endregion
}
