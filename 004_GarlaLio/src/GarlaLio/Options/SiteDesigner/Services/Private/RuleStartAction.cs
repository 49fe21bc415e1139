/*
 * Holds one action run when a rule starts: a name and its parameters, which default to an empty
 * dictionary when null is passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal class RuleStartAction : IRuleAction
    {
        public string Name { get; }
        public Dictionary<string, string> Parameters { get; }

        public RuleStartAction(string name, Dictionary<string, string> parameters = null)
        {
            Name = name;
            Parameters = parameters ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Joins only the parameter keys, not their values, with commas in enumeration order; keys
        /// "A" and "B" give "A,B", and an empty dictionary gives an empty string.
        /// </summary>
        public string GetFormattedActionList()
        {
            return $"{String.Join(",", Parameters.Keys)}";
        }
    }
}
