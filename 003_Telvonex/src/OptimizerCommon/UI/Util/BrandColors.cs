/*
 * Fixed, fully opaque brand palette. Styler uses Blue4 and Blue5 on the dark theme and Grey8 and
 * Grey11 on the light theme.
 */
using System.Drawing;

namespace Telvonex.OptimizerCommon.UI.Util
{
    internal static class BrandColors
    {
        /// <summary>
        /// The blue shades darken as the number rises, from (61,200,255) to (0,130,181).
        /// </summary>
        public static readonly Color Blue3 = Color.FromArgb(61, 200, 255);
        public static readonly Color Blue4 = Color.FromArgb(0, 157, 220);
        public static readonly Color Blue5 = Color.FromArgb(0, 130, 181);
        public static readonly Color Green = Color.FromArgb(141, 198, 63);
        /// <summary>
        /// The greys run from near white at Grey1 (250) down to near black at Grey11 (31), with
        /// equal channels throughout.
        /// </summary>
        public static readonly Color Grey1 = Color.FromArgb(250, 250, 250);
        public static readonly Color Grey2 = Color.FromArgb(244, 244, 244);
        public static readonly Color Grey3 = Color.FromArgb(230, 230, 230);
        public static readonly Color Grey4 = Color.FromArgb(205, 205, 205);
        public static readonly Color Grey5 = Color.FromArgb(178, 178, 178);
        public static readonly Color Grey6 = Color.FromArgb(140, 140, 140);
        public static readonly Color Grey7 = Color.FromArgb(102, 102, 102);
        public static readonly Color Grey8 = Color.FromArgb(77, 77, 77);
        public static readonly Color Grey9 = Color.FromArgb(55, 55, 55);
        public static readonly Color Grey10 = Color.FromArgb(43, 43, 43);
        public static readonly Color Grey11 = Color.FromArgb(31, 31, 31);
        public static readonly Color Red = Color.FromArgb(237, 26, 59);
        /// <summary>
        /// The yellows deepen as the number rises, from the pale (255,248,227) to the saturated
        /// (240,180,0).
        /// </summary>
        public static readonly Color Yellow1 = Color.FromArgb(255, 248, 227);
        public static readonly Color Yellow2 = Color.FromArgb(255, 233, 169);
        public static readonly Color Yellow3 = Color.FromArgb(255, 219, 110);
        public static readonly Color Yellow4 = Color.FromArgb(255, 204, 51);
        public static readonly Color Yellow5 = Color.FromArgb(240, 180, 0);
    }
}
