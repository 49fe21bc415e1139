/*
 * An internal serializable exception with no members of its own; its four constructors only pass a
 * message, an inner exception or serialization data on to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Administration
{
    [Serializable]
    internal class ConfigApiClientConfigurationException : Exception
    {
        public ConfigApiClientConfigurationException()
        {
        }

        public ConfigApiClientConfigurationException(string message) : base(message)
        {
        }

        public ConfigApiClientConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// This protected constructor goes with the [Serializable] attribute so serialization can
        /// rebuild the exception; there are no extra fields to restore.
        /// </summary>
        protected ConfigApiClientConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
