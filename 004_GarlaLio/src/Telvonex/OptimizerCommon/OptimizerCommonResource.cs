using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Telvonex.OptimizerCommon
{
    /// <summary>
    /// Images embedded in the assembly under "Telvonex.OptimizerCommon.{folder}.{name}.png", e.g.
    /// folder "UI.Controls.Icons".
    /// </summary>
    [Localizable(false)]
    internal class OptimizerCommonResource
    {
        private readonly string prefix;

        public OptimizerCommonResource(string folder)
        {
            prefix = "Telvonex.OptimizerCommon." + folder + ".";
        }

        /// <summary>
        /// The image, or null when the assembly has none by that name.
        /// </summary>
        public Image GetImage(string name)
        {
            var assembly = Assembly.GetExecutingAssembly();
            string resourceName = prefix + name + ".png";
            if (!assembly.GetManifestResourceNames().Contains(resourceName))
            {
                return null;
            }

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                return new Bitmap(stream);
            }
        }
    }
}
