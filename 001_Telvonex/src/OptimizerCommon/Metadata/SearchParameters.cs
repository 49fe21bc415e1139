/*
 * Get-only inputs for one metadata read. They hold the From–To window, whether to walk forward
 * from From or backward from To, and a cookie echoed into each packet and match.
 */
using System;

namespace Telvonex.OptimizerCommon.Metadata
{
    class SearchParameters
    {
        public SearchParameters(DateTime from, DateTime to, bool ascendingOrder, object cookie = null)
        {
            this.From = from;
            this.To = to;
            this.AscendingOrder = ascendingOrder;
            this.Cookie = cookie;
        }

        public DateTime From { get; }
        public DateTime To { get; }
        public bool AscendingOrder { get; }
        public object Cookie { get; }

    }
}
