/*
 * A serializable exception for configuration API failures that carries an optional message and
 * adds no state of its own.
 */
using System;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    [Serializable]
    public class ConfigApiException : Exception
    {
        public ConfigApiException()
        {
        }

        public ConfigApiException(string message)
            : base(message)
        {
        }
    }
}
