/*
 * Turns the presets loaded for a camera into menu items and moves the camera when one of them is
 * clicked. LoadAsync must run first: it replaces the preset list that HasPresets and PresetMenus
 * read, and before it runs both report nothing. Each menu item carries its preset in Tag, and the
 * shared click handler passes that preset back to the preset service.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.UI.Util;
using GarlaLio.Properties;


namespace GarlaLio.Ptz
{
    internal class PtzPresetMenuService
    {
        private readonly ITracker tracker;
        private IPtzPresetService ptzPresetService;

        private IList<PtzPreset> presetList = new List<PtzPreset>();


        public PtzPresetMenuService(IPtzPresetService ptzPresetService, ITracker tracker)
        {
            this.ptzPresetService = ptzPresetService;
            this.tracker = tracker;
        }


        /// <summary>
        /// Gets if there are any presets available.
        /// </summary>
        public bool HasPresets => presetList.Count > 0;

        /// <summary>
        /// Gets list of menus to display based on the preset list.
        /// </summary>
        public List<ToolStripMenuItem> PresetMenus
        {
            // Each read builds new menu items, each with its own click handler subscription, so
            // callers get fresh items every time.
            get
            {
                var presetMenus = new List<ToolStripMenuItem>();
                foreach (var preset in presetList)
                {
                    presetMenus.Add(CreateMenu(preset));
                }

                return presetMenus;
            }
        }


        public async Task LoadAsync(int cameraNumber = 1, CancellationToken ct = default)
        {
            // Replaces the whole list with the service's result; if the load throws, the previous
            // list stays. The camera defaults to 1.
            presetList = await ptzPresetService.LoadPresetsAsync(cameraNumber, ct);
        }

        private ToolStripMenuItem CreateMenu(PtzPreset ptzPreset)
        {
            var menuItem = new ToolStripMenuItem
            {
                Text = ptzPreset.Name,
                ToolTipText = Resources.PointPresetPos,
                Tag = ptzPreset
            };
            menuItem.Click += MenuItem_Click;
            menuItem.DropDown.Renderer = ThemeToolStripRenderer.Create();
            return menuItem;
        }

        private void MenuItem_Click(object sender, EventArgs e)
        {
            tracker.TrackEvent("PTZ Preset Clicked");
            // Tag holds the preset that CreateMenu stored.
            var preset = ((ToolStripMenuItem)sender).Tag as PtzPreset;
            // The move is not awaited. Its task is handed to LogError, so the click handler
            // returns at once.
            ptzPresetService.GoToPresetAsync(preset).LogError();
        }
    }
}
