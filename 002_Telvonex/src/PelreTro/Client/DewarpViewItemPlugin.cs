/*
 * Plugs a dewarping view item into the VideoOS client, taking its id and icon from
 * VideoDewarpDefinition; Init and Close keep no state.
 */
using System;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace PelreTro.Client
{
    public class DewarpViewItemPlugin : ViewItemPlugin
    {
        public override void Init()
        {
        }

        public override void Close()
        {
        }

        public override Guid Id => VideoDewarpDefinition.VideoDewarpingViewItemPlugin;

        public override System.Drawing.Image Icon => VideoDewarpDefinition.TreeNodeImage;

        public override string Name => "Dewarping view";

        /// <summary>
        /// Each call builds a new manager, so no two view items share one through this plugin.
        /// </summary>
        public override ViewItemManager GenerateViewItemManager()
        {
            return new DewarpViewItemManager();
        }
    }
}
