/*
 * Exception for a device response that can't be read; the message prefixes the given text with a
 * fixed label.
 */
using System;
using System.ComponentModel;

namespace Telvonex.Osc.Api
{
    [Serializable]
    [Localizable(false)]
    public class ApiException : Exception
    {
        public ApiException(string jsonResponse) : base($"Corrupt JSON response: {jsonResponse}")
        {
        }
    }
}
