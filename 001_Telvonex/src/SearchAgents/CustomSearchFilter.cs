using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents
{

    /// <summary>
    /// This class models the search filters
    /// </summary>
    public abstract class CustomSearchFilter : SearchFilter
    {
        #region Property

        /// <summary>
        /// This gets or sets FilterType
        /// </summary>
        public SearchFilterType FilterType { get; set; }

        /// <summary>
        /// This gets or sets AllowMultipleValues
        /// </summary>
        public bool AllowMultipleValues{get; set;}


        #endregion

    }
}
