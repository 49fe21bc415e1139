// Stand-in for the host SDK's search framework (namespaces VideoOS.Platform.Search and its FilterValues,
// FilterValues.Standard, FilterConfigurations, FilterCategories, Errors and Results): search agent and
// edit-control plug-ins, filter categories, filters with their values and configurations, and the search
// definition that the host runs over a time range and a set of cameras, collecting the results and errors
// that it reports. Only the members the product calls, plus the few the stand-in host needs to run a search.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.Search.Errors;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.Search.Results;

namespace VideoOS.Platform.Search
{
    /// <summary>Where a search runs from; the host makes one per search form.</summary>
    public class SearchScope
    {
    }

    /// <summary>A search agent offered by a plug-in: its filter category and a factory of search definitions.</summary>
    public abstract class SearchAgentPlugin
    {
        public abstract Guid Id { get; protected set; }
        public abstract string Name { get; protected set; }
        public abstract SearchFilterCategory SearchFilterCategory { get; protected set; }
        public abstract SearchDefinition CreateSearchDefinition(SearchScope searchScope);
        /// <summary>Called once after logon, before any search definition is created.</summary>
        public abstract void Init();
        public virtual void Close() { }
    }

    /// <summary>A plug-in that gives custom edit controls for filter configurations of its types.</summary>
    public abstract class SearchUserControlsPlugin
    {
        public abstract Guid Id { get; protected set; }
        public abstract string Name { get; protected set; }
        public abstract IEnumerable<Guid> SearchResultUserControlTypes { get; protected set; }
        public abstract IEnumerable<Type> SearchFilterConfigurationTypes { get; protected set; }

        /// <summary>The base gives no custom control: the host then uses its built-in editor (null).</summary>
        public virtual SearchFilterEditControl CreateSearchFilterEditControl(FilterConfigurationBase filterConfiguration)
        {
            return null;
        }
    }

    /// <summary>WPF control that edits one filter value; the host sets FilterValue, then calls Init, and Close when done.</summary>
    public class SearchFilterEditControl : System.Windows.Controls.UserControl
    {
        public FilterValueBase FilterValue { get; set; }
        /// <summary>True to keep the host's default width for the control.</summary>
        public bool SnapToDefaultWidth { get; set; }
        public virtual void Init() { }
        public virtual void Close() { }
    }

    /// <summary>One search filter: makes and resets its values and describes how they are edited.</summary>
    public abstract class SearchFilter
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>Edited in the filter row itself rather than in a drop-down.</summary>
        public bool UseInlineEdit { get; set; }
        public abstract FilterValueBase CreateValue();
        public abstract void ResetValue(FilterValueBase value);
        public abstract FilterConfigurationBase GetFilterConfiguration();
        public override string ToString() => Name;
    }

    /// <summary>A named group of filters shown together in the search form.</summary>
    public abstract class SearchFilterCategory
    {
        private readonly List<SearchFilter> filters = new List<SearchFilter>();

        protected SearchFilterCategory(string name, Image icon, IEnumerable<SearchFilter> filters)
        {
            Name = name;
            Icon = icon;
            if (filters != null) this.filters.AddRange(filters.Where(f => f != null));
        }

        public string Name { get; }
        public Image Icon { get; }
        public IReadOnlyList<SearchFilter> Filters => filters;

        protected void AddFilter(SearchFilter filter) => filters.Add(filter);
    }

    /// <summary>The filter values chosen in the search form, per filter.</summary>
    public class SearchCriteria
    {
        private readonly Dictionary<SearchFilter, IEnumerable<FilterValueBase>> values = new Dictionary<SearchFilter, IEnumerable<FilterValueBase>>();

        public IReadOnlyDictionary<SearchFilter, IEnumerable<FilterValueBase>> AllFilterValues => values;

        /// <summary>Sets (or with null removes) the values of a filter.</summary>
        public void SetFilterValues(SearchFilter filter, IEnumerable<FilterValueBase> filterValues)
        {
            if (filterValues == null) values.Remove(filter);
            else values[filter] = filterValues.ToList();
        }
    }

    /// <summary>Results reported by a search definition for one search session.</summary>
    public class SearchResultsReadyEventArgs : EventArgs
    {
        public SearchResultsReadyEventArgs(Guid sessionId, IEnumerable<SearchResultData> results)
        {
            SessionId = sessionId;
            Results = results.ToList();
        }
        public Guid SessionId { get; }
        public IReadOnlyList<SearchResultData> Results { get; }
    }

    /// <summary>An error reported by a search definition for one search session.</summary>
    public class SearchErrorEventArgs : EventArgs
    {
        public SearchErrorEventArgs(Guid sessionId, SearchError error)
        {
            SessionId = sessionId;
            Error = error;
        }
        public Guid SessionId { get; }
        public SearchError Error { get; }
    }

    /// <summary>
    /// One search of an agent. The host sets SearchCriteria and calls RunSearch; the definition reports
    /// results and errors through FireSearchResultsReadyEvent / FireErrorOccurredEvent, raised to the host
    /// as SearchResultsReady / ErrorOccurred.
    /// </summary>
    public abstract class SearchDefinition
    {
        protected SearchDefinition(SearchScope searchScope)
        {
            SearchScope = searchScope;
        }

        public SearchScope SearchScope { get; }
        public SearchCriteria SearchCriteria { get; set; } = new SearchCriteria();

        public event EventHandler<SearchResultsReadyEventArgs> SearchResultsReady;
        public event EventHandler<SearchErrorEventArgs> ErrorOccurred;

        /// <summary>Searches the items between from and to; runs on a worker thread of the host.</summary>
        protected abstract void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken);

        public virtual void Close() { }

        protected void FireSearchResultsReadyEvent(Guid sessionId, IEnumerable<SearchResultData> results)
        {
            if (results == null) return;
            SearchResultsReady?.Invoke(this, new SearchResultsReadyEventArgs(sessionId, results));
        }

        protected void FireErrorOccurredEvent(Guid sessionId, SearchError error)
        {
            ErrorOccurred?.Invoke(this, new SearchErrorEventArgs(sessionId, error));
        }

        /// <summary>Runs one search session to its end (host side).</summary>
        public void RunSearch(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
            Search(sessionId, from, to, (items ?? Enumerable.Empty<Item>()).ToList(), cancellationToken);
        }

        /// <summary>Runs one search session on a worker thread (host side).</summary>
        public Task RunSearchAsync(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
            return Task.Run(() => RunSearch(sessionId, from, to, items, cancellationToken), cancellationToken);
        }
    }

    /// <summary>One result: the camera and times, its title, and properties loaded on demand.</summary>
    public abstract class SearchResultData
    {
        protected SearchResultData(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }
        public string Title { get; set; }
        public Item Item { get; set; }
        public ICollection<Item> RelatedItems { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime TriggerTime { get; set; }
        public DateTime EndTime { get; set; }

        /// <summary>The result's properties shown in the result details.</summary>
        protected abstract Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token);

        /// <summary>Host side: loads the properties.</summary>
        public Task<ICollection<ResultProperty>> LoadPropertiesAsync(CancellationToken token) => GetPropertiesAsync(token);
    }
}

namespace VideoOS.Platform.Search.Results
{
    /// <summary>A name and value shown with a search result.</summary>
    public class ResultProperty
    {
        public ResultProperty(string displayName, string value)
        {
            DisplayName = displayName;
            Value = value;
        }
        public string DisplayName { get; }
        public string Value { get; }
        public override string ToString() => DisplayName + ": " + Value;
    }
}

namespace VideoOS.Platform.Search.Errors
{
    public enum SearchErrorType
    {
        Warning,
        Fatal
    }

    /// <summary>An error or warning reported by a search.</summary>
    public class SearchError
    {
        public SearchErrorType ErrorType { get; set; }
        public string Message { get; set; }
        public override string ToString() => ErrorType + ": " + Message;
    }
}

namespace VideoOS.Platform.Search.FilterConfigurations
{
    /// <summary>How the values of a filter are edited.</summary>
    public abstract class FilterConfigurationBase
    {
    }

    /// <summary>Pick from a list of options, keyed by id.</summary>
    public class ListSelectionFilterConfiguration : FilterConfigurationBase
    {
        public Dictionary<Guid, string> Items { get; } = new Dictionary<Guid, string>();
    }

    /// <summary>Free text in a text box.</summary>
    public class TextBoxFilterConfiguration : FilterConfigurationBase
    {
        public string Watermark { get; set; }
    }
}

namespace VideoOS.Platform.Search.FilterValues
{
    /// <summary>A value of a filter; raises Changed when it changes.</summary>
    public abstract class FilterValueBase
    {
        public event EventHandler Changed;
        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The ids selected from a list.</summary>
    public class SelectionFilterValue : FilterValueBase
    {
        private List<Guid> selectedIds = new List<Guid>();

        public IReadOnlyCollection<Guid> SelectedIds => selectedIds;

        public void SetSelectedIds(IEnumerable<Guid> ids)
        {
            var newIds = (ids ?? Enumerable.Empty<Guid>()).Distinct().ToList();
            if (newIds.SequenceEqual(selectedIds)) return;
            selectedIds = newIds;
            OnChanged();
        }

        public override string ToString() => string.Join(",", selectedIds);
    }

    /// <summary>A text.</summary>
    public class StringFilterValue : FilterValueBase
    {
        private string text = string.Empty;

        public string Text
        {
            get => text;
            set
            {
                if (text == value) return;
                text = value;
                OnChanged();
            }
        }

        public override string ToString() => text;
    }
}

namespace VideoOS.Platform.Search.FilterValues.Standard
{
    /// <summary>The licence plate text of the vehicle category's standard search text filter.</summary>
    public class VehicleLicensePlateFilterValue : FilterValueBase
    {
        private string licensePlate = string.Empty;

        public string LicensePlate
        {
            get => licensePlate;
            set
            {
                if (licensePlate == value) return;
                licensePlate = value;
                OnChanged();
            }
        }

        public override string ToString() => licensePlate;
    }
}

namespace VideoOS.Platform.Search.FilterCategories
{
    using VideoOS.Platform.Search.FilterValues.Standard;

    /// <summary>Vehicle searches: the chosen standard filters (licence plate text) plus the agent's own filters.</summary>
    public class VehicleSearchFilterCategory : SearchFilterCategory
    {
        [Flags]
        public enum StandardSearchFilters
        {
            None = 0,
            /// <summary>Licence plate text.</summary>
            SearchText = 1
        }

        public VehicleSearchFilterCategory(string name, Icon icon, StandardSearchFilters standardSearchFilters, IEnumerable<SearchFilter> filters)
            : base(name, icon?.ToBitmap(), null)
        {
            if ((standardSearchFilters & StandardSearchFilters.SearchText) != 0)
                AddFilter(new LicensePlateSearchFilter());
            if (filters != null)
                foreach (var filter in filters.Where(f => f != null))
                    AddFilter(filter);
        }

        /// <summary>The licence plate values set in the criteria's standard search text filter.</summary>
        public static IEnumerable<VehicleLicensePlateFilterValue> GetLicensePlateFilterValue(SearchCriteria searchCriteria)
        {
            if (searchCriteria == null) return Enumerable.Empty<VehicleLicensePlateFilterValue>();
            return searchCriteria.AllFilterValues
                .Where(f => f.Key is LicensePlateSearchFilter)
                .SelectMany(f => f.Value ?? Enumerable.Empty<FilterValueBase>())
                .OfType<VehicleLicensePlateFilterValue>()
                .ToList();
        }

        /// <summary>The standard licence plate text filter.</summary>
        public class LicensePlateSearchFilter : SearchFilter
        {
            public LicensePlateSearchFilter()
            {
                Id = new Guid("0B6E9A52-3C1F-4E7A-9D8B-5F2A61C4E001");
                Name = "License plate";
                Description = "Text of the licence plate";
                UseInlineEdit = true;
            }

            public override FilterValueBase CreateValue() => new VehicleLicensePlateFilterValue();

            public override void ResetValue(FilterValueBase value)
            {
                if (!(value is VehicleLicensePlateFilterValue plate))
                    throw new ArgumentException("Does not match expected type: " + nameof(VehicleLicensePlateFilterValue), nameof(value));
                plate.LicensePlate = string.Empty;
            }

            public override FilterConfigurationBase GetFilterConfiguration() => new TextBoxFilterConfiguration { Watermark = "Enter a license plate..." };
        }
    }

    /// <summary>A category made only of the agent's own filters.</summary>
    public class OtherSearchFilterCategory : SearchFilterCategory
    {
        public OtherSearchFilterCategory(string name, Icon icon, IEnumerable<SearchFilter> filters)
            : base(name, icon?.ToBitmap(), filters)
        {
        }
    }
}
