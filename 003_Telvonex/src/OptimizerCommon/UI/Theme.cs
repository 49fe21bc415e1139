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
            BackColor = Color.White;
            ForeColor = DraraDex.Grey7;
            SelectedBackColor = DraraDex.Blue4;
            SelectedForeColor = Color.White;
            BorderColor = DraraDex.Grey5;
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
