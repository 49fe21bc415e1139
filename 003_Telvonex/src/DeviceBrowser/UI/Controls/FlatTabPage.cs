/*
 * Holds the data for one tab: a fixed id, a display name, the control shown as its content, and
 * either a theme or an icon.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    class FlatTabPage
    {
        /// <summary>
        /// Passes a null theme to the theme constructor.
        /// </summary>
        public FlatTabPage(string id, string name, Control content):this(id, name, content, (Telvonex.OptimizerCommon.UI.Theme)null)
        {
        }

        public FlatTabPage(string id, string name, Control content, Telvonex.OptimizerCommon.UI.Theme theme)
        {
            Id = id;
            Name = name;
            Content = content;
            Theme = theme;
        }

        /// <summary>
        /// This constructor leaves Theme null, and the theme constructors leave Icon null.
        /// </summary>
        public FlatTabPage(string id, string name, Control content, Image icon )
        {
            Id = id;
            Name = name;
            Content = content;
            Icon = icon;
        }

        /// <summary>
        /// The id can only be set through a constructor.
        /// </summary>
        public string Id { get; private set; }

        public string Name { get; set; }

        public Image Icon { get; set; }

        public Control Content { get; set; }

        public Telvonex.OptimizerCommon.UI.Theme Theme { get; set; }
    }
}
