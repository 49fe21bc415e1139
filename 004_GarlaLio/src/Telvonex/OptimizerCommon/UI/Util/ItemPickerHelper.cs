using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.UI;

namespace Telvonex.OptimizerCommon.UI.Util
{
    /// <summary>
    /// Asks the user for one item of the given kinds from the site's item tree.
    /// </summary>
    internal class ItemPickerHelper
    {
        /// <summary>
        /// Kinds that may be picked; the first one is offered (empty allows any kind).
        /// </summary>
        public List<Guid> FilterKinds { get; set; } = new List<Guid>();

        /// <summary>
        /// A double-click on a pickable item picks it and closes the dialog.
        /// </summary>
        public bool AutoAcceptOnSingleSelection { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Text shown above the item tree.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// Shows the picker; returns the picked item, or null when the user cancels.
        /// </summary>
        public Item GetItem()
        {
            using (var form = new ItemPickerForm())
            {
                form.KindFilter = FilterKinds?.FirstOrDefault() ?? Guid.Empty;
                form.AutoAccept = AutoAcceptOnSingleSelection;
                form.Text = Title;
                form.StartPosition = FormStartPosition.CenterParent;
                if (!string.IsNullOrEmpty(Header))
                {
                    form.Controls.Add(new Label { Text = Header, Dock = DockStyle.Top, AutoSize = false, Height = 24, TextAlign = System.Drawing.ContentAlignment.MiddleLeft });
                }

                form.Init(Configuration.Instance.GetItems());
                return form.ShowDialog() == DialogResult.OK ? form.SelectedItem : null;
            }
        }
    }
}
