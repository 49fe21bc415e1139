using System.Collections.Generic;
using GarlaLio.Options.SiteDesigner.Api;
using Telvonex.OptimizerCommon.Util;

namespace GarlaLio.Options.SiteDesigner
{
    /// <summary>
    /// One instance is shared by all five import steps, so values set on one page are seen by the
    /// later pages.
    /// </summary>
    internal class SiteDesignImportWizardData
    {
        public SdRoot SiteDesign { get; set; }


        /// <summary>
        /// Access code required for importing the settings
        /// </summary>
        public string AccessCode { get; set; }


        /// <summary>
        /// The selected Site Designer file content
        /// </summary>
        public string SiteDesignerFileContent { get; set; }


        /// <summary>
        /// All devices currently in the VMS
        /// </summary>
        public List<Device> VmsDevices { get; set; }


        /// <summary>
        /// A collection of devices that have been paired with a design device
        /// </summary>
        public List<PairedDevice> PairedDevices { get; set; }

        
        public bool ImportStepComplete { get; set; }
    }
}
