namespace PlatformSamples
{
    using System;

    /// <summary>
    /// Defines the SampleTopNode GUID and the SampleNodeName string.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// The GUID of the TELVONEX Optimizer Node in the tree.
        /// </summary>
        public static Guid SampleTopNode = new Guid("2E97A474-123D-4F36-B454-92E1F27BA7DF");

        /// <summary>
        /// The name of the TELVONEX Optimizer Node in the tree.
        /// </summary>
        public static String SampleNodeName = "TELVONEX Optimizer";
    }
}
