/*
 * An immutable pair of a change's text and its type, both set once in the constructor.
 */
namespace GarlaLio.UpdateNotification
{
    public class ReleaseNoteChange
    {
        public ReleaseNoteChange(string text, ReleaseNoteChangeType type)
        {
            this.Text = text;
            this.Type = type;
        }

        public string Text { get; }

        public ReleaseNoteChangeType Type { get; }
    }
}
