/*
 * A rule action given as a name plus string key-value parameters.
 */
using System.Collections.Generic;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal interface IRuleAction
    {
        string Name { get; }

        Dictionary<string, string> Parameters { get; }
    }
}
