using System;
using Telvonex.OptimizerCommon;


namespace GarlaLio
{
    public class CommonSamples
    {
        /// <summary>
        /// Static and settable, so a change here affects every user of SampleTopNode in the
        /// process.
        /// </summary>
        private static Guid sampleTopNode = new Guid("8fc35013-44af-4c89-9e37-6e6adc8d3ee9");
        /// <summary>
        /// Starts as the shared Telvonex node name but can be overwritten at runtime through
        /// SampleNodeName.
        /// </summary>
        private static string sampleNodeName = Definitions.CommonTelvonexNode;


        public static Guid SampleTopNode
        {
            get
            {
                return sampleTopNode;
            }
            set
            {
                sampleTopNode = value;
            }
        }
        public static string SampleNodeName
        {
            get
            {
                return sampleNodeName;
            }
            set
            {
                sampleNodeName = value;
            }
        }
    }
}
