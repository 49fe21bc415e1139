/*
 * Holds one action run when a rule stops: a name and its parameters. A null parameter dictionary
 * is replaced with an empty one, so callers can enumerate it without a null check.
 */
using System.Collections.Generic;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal class RuleEndAction : IRuleAction
    {
        public string Name { get; }
        public Dictionary<string, string> Parameters { get; }

        public RuleEndAction(string name, Dictionary<string, string> parameters = null)
        {
            Name = name;
            Parameters = parameters ?? new Dictionary<string, string>();
        }
    }
}
