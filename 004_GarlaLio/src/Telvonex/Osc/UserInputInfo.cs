/*
 * Immutable bundle of the dialog title, prompt text and parameter that ParameterDialog reads to
 * build its input form.
 */
using Telvonex.Osc.Data;

namespace Telvonex.Osc
{
    public class UserInputInfo
    {
        public UserInputInfo(string title, string description, Parameter parameter)
        {
            Title = title;
            Description = description;
            Parameter = parameter;
        }

        public string Title { get; private set; }
        public string Description { get; private set; }
        public Parameter Parameter { get; private set; }

    }
}
