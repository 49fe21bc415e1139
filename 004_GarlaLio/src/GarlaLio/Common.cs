/*
 * Holds two process-wide static settings, a fixed Guid and a display name. Any code can read them
 * or replace them through public static properties, and a replacement affects every later reader.
 */
using System;

namespace GarlaLio
{
    public class Common
    {
        private static Guid sampleTopNode = new Guid("{8FC35013-44AF-4c89-9E37-6E6ADC8D3EE9}");
        private static string sampleNodeName = "TELVONEX Optimizer For Milestone XProtect";

        public static Guid SampleTopNode
        {
            get { return sampleTopNode; }
            set { sampleTopNode = value; }
        }

        public static string SampleNodeName
        {
            get { return sampleNodeName; }
            set { sampleNodeName = value; }
        }
    }
}
