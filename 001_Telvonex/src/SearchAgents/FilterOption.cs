/*
 * Pairs a Guid id, a description and a FilterValueWrapper value. The setters are private and only
 * the constructor assigns them, so the values stay fixed after creation.
 */
using System;

namespace Telvonex.SearchAgents
{
    public class FilterOption
    {
        public FilterOption(Guid id, string description, FilterValueWrapper value)
        {
            Id = id;
            Description = description;
            Value = value;
        }
        public Guid Id { get; private set; }
        public string Description { get; private set; }
        public FilterValueWrapper Value { get; private set; }
    }
}
