/*
 * Event data naming the feature whose toggle state or loading status just changed.
 */
using System;
using Telvonex.Osc.Data;

namespace Telvonex.Osc.Api
{
    public class FeatureChangedEventArgs : EventArgs
    {
        public FeatureChangedEventArgs(Feature feature)
        {
            Feature = feature;
        }

        public Feature Feature { get; }

    }
}
