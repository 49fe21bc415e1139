/*
 * Turns a failure into a SearchError: an exception becomes a Fatal error carrying its message, and
 * a plain string becomes a Warning.
 */
using VideoOS.Platform.Search.Errors;

namespace Telvonex.SearchAgents
{
    public class CustomSearchError : SearchError
    {
        public CustomSearchError(System.Exception ex)
        {
            this.ErrorType = SearchErrorType.Fatal;
            this.Message = ex.Message;
        }

        public CustomSearchError(string warning)
        {
            this.ErrorType = SearchErrorType.Warning;
            this.Message = warning;
        }
    }
}
