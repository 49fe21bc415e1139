/*
 * Pairs a feedback text with a rating, both fixed once the object is constructed.
 */
namespace GarlaLio.Options
{
    public class FeedbackData
    {
        public FeedbackData(string text, int rating)
        {
            Text = text;
            // The rating is stored as given, without any range check.
            Rating = rating;
        }

        public string Text { get; }
        public int Rating { get; }
    }
}
