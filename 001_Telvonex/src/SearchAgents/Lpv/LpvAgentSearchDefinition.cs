/*
 * Runs a licence-plate search over a time range by turning the search criteria into event rules
 * for a metadata searcher. Search reads the plate text and each custom filter's values and keeps
 * only the filter types that have a set value. SetLprFilter then builds one rule for each ACAP
 * that supports all of those types, and it must run before StartAsync because matching reads
 * EventRules. The search is waited on synchronously, and each match comes back through
 * LpvMetadataSearcher_OnMatch as a result with an ID derived from the device and the time.
 * Afterwards a configuration check shows or hides a sticky notification, and any failure is
 * tracked and reported as a search error for the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;
using VideoOS.Platform.Search.FilterCategories;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.Search.FilterValues.Standard;

namespace Telvonex.SearchAgents.Lpv
{
    public class LpvAgentSearchDefinition : SearchDefinition, IDisposable
    {
        /// <summary>
        /// Sticky warning reused across searches: CheckForConfigurationProblemsAsync shows or hides
        /// it, Close hides it and Dispose releases it.
        /// </summary>
        private readonly SmartClientNotification notification;
        private readonly MetadataSearcher metadataSearcher;

        public LpvAgentSearchDefinition(SearchScope searchScope)
            : base(searchScope)
        {
            notification = new SmartClientNotification(this, SmartClientMessageDataType.Warning, SmartClientMessageDataPriority.Sticky);
            metadataSearcher = new LpvMetadataSearcher();
            // Results are not returned by Search; they are raised from this handler for each match
            // the searcher reports.
            metadataSearcher.OnMatch += LpvMetadataSearcher_OnMatch;
        }

        public override void Close()
        {
            notification.Hide();
            base.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                notification.Dispose();
            }
        }


        protected override void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
            try
            {
                // The plate entry is always present and holds an empty string when the criteria
                // have no plate value; the IsSet check below decides whether it is kept.
                Dictionary<SearchFilterType, List<FilterValueWrapper>> filterInput = new Dictionary<SearchFilterType, List<FilterValueWrapper>>
                {
                    { SearchFilterType.LicencePlate, new List<FilterValueWrapper> { new FilterValueWrapper(GetLpTextFilter()) }},
                };
                foreach (CustomSearchFilter filter in CustomLpvSearchFilterList.GetList())
                {
                    List<FilterValueWrapper> values = new List<FilterValueWrapper>();
                    // Multi-value filters give zero or more values, while single-value filters
                    // always give one wrapper, which is unset when the criteria lack the filter.
                    if (filter.AllowMultipleValues)
                    {
                        var filterValues = GetFilterValues(filter);
                        if (filterValues.Any())
                        {
                            values.AddRange(filterValues);
                        }
                    }
                    else
                    {
                        values.Add(GetFilterValue(filter));
                    }
                    // Add throws on a repeated FilterType, including LicencePlate, and the catch
                    // below reports that as a search error.
                    filterInput.Add(filter.FilterType, values);
                }

                // If no filter is set the dictionary is empty, every ACAP then qualifies in
                // SetLprFilter, and each rule gets no conditions.
                var filters = filterInput.Where(f => f.Value.Any(v => v.IsSet)).ToDictionary(f => f.Key, f => f.Value);
                Log.Info("New LPV search: " + string.Join(", ", filters.Select(f => string.Format("{0}={1}", f.Key, f.Value))));
                
                SetLprFilter(filters);

                // Wait wraps any failure in an AggregateException, which the catch flattens. The
                // session id goes into the search parameters, and the match handler casts the
                // cookie to a Guid.
                metadataSearcher.StartAsync(DeviceItem.GetMetadataDevices(items), new SearchParameters(from, to, false, sessionId), cancellationToken)
                                .Wait();

                Log.Info("LPV search complete. " + metadataSearcher.GetSearchInfo());
#pragma warning disable 4014 

                CheckForConfigurationProblemsAsync(items).Track(Tracker.Instance, "Check For LPV Configuration Problems");

#pragma warning restore 4014
            }
            catch (Exception ex)
            {
                // For an AggregateException only the first inner exception is tracked and
                // reported; other exceptions pass through unchanged.
                var flattened = (ex as AggregateException)?.Flatten();
                if (flattened != null)
                    ex = flattened.InnerException;

                Tracker.Instance.TrackError("LPV Search Error", ex);
                FireErrorOccurredEvent(sessionId, new CustomSearchError(ex));
            }
        }

        /// <summary>
        /// Replaces the searcher's rules. For each qualifying ACAP, every filter type becomes one
        /// condition per metadata key the ACAP maps it to, holding all that filter's values
        /// converted by GetValue for the ACAP's data source type.
        /// </summary>
        private void SetLprFilter(Dictionary<SearchFilterType, List<FilterValueWrapper>> filterInput)
        {
            IEnumerable<MetadataAcap> acaps = LpvAcapList.GetList().Where(a => filterInput.All(s => a.FilterDefinitions.Any(f => f.FilterType == s.Key))); // only include ACAP if all filters can be used
            var eventRules = new List<EventRule>();
            foreach (MetadataAcap acap in acaps)
            {
                List<Condition> conditions = new List<Condition>();
                foreach (var input in filterInput)
                {
                    foreach (string metadataKey in acap.FilterDefinitions.Where(f => f.FilterType == input.Key).Select(f => f.MetadataKey))
                    {
                        List<string> valueList = new List<string>();
                        foreach (FilterValueWrapper fw in input.Value)
                        {
                            valueList.Add(fw.GetValue(acap.DataSourceType));
                        }

                        // A filter type with no values adds no condition, so an empty multi-select
                        // does not exclude every event.
                        // Direction is never matched partially: "1" (in) is part of "-1" (out).
                        if (valueList.Any())
                            conditions.Add(new Condition(metadataKey, valueList, input.Key != SearchFilterType.Direction, true));
                    }
                }
                // One rule per qualifying ACAP, on that ACAP's event topic; when no ACAP qualifies
                // the rule list is empty.
                eventRules.Add(new EventRule("LPR", acap.EventTopic, null, conditions));
            }
            metadataSearcher.EventRules = eventRules;
        }

        private string GetLpTextFilter()
        {
            VehicleLicensePlateFilterValue VehicleLicensePlateFilterValue = VehicleSearchFilterCategory.GetLicensePlateFilterValue(SearchCriteria)?.FirstOrDefault();
            return VehicleLicensePlateFilterValue != null ? VehicleLicensePlateFilterValue.LicensePlate : string.Empty;
        }

        private FilterValueWrapper GetFilterValue(CustomSearchFilter filter)
        {
            // Looks the filter up by name; when it is absent, FirstOrDefault yields a default pair
            // whose Value is null.
            var filterValue = SearchCriteria.AllFilterValues.ToList().FirstOrDefault(f => f.Key.Name == filter.Name).Value;
            if (filterValue != null)
            {
                // TwoChoicesFilter values are read as a selection and every other single-value
                // filter as text; a value of another type throws InvalidCastException, which
                // Search catches.
                if (filter is TwoChoicesFilter)
                {
                    IReadOnlyCollection<Guid> selectedIds = ((SelectionFilterValue)filterValue.First()).SelectedIds;
                    return ((TwoChoicesFilter)filter).GetValue(selectedIds);
                }
                return new FilterValueWrapper(((StringFilterValue)filterValue.First()).Text);
            }
            return new FilterValueWrapper();
        }

        private List<FilterValueWrapper> GetFilterValues(CustomSearchFilter filter)
        {
            var filterValue = SearchCriteria.AllFilterValues.ToList().FirstOrDefault(f => f.Key.Name == filter.Name).Value;
            if (filterValue != null)
            {
                // Selection and tag filters both map the selected ids to values; any other
                // multi-value filter, or a missing entry, gives an empty list.
                if (filter is SelectionFilter)
                {
                    IReadOnlyCollection<Guid> selectedIds = ((SelectionFilterValue)filterValue.First()).SelectedIds;
                    return ((SelectionFilter)filter).GetValues(selectedIds);
                }
                else if (filter is TagFilter)
                {
                    IReadOnlyCollection<Guid> selectedIds = ((SelectionFilterValue)filterValue.First()).SelectedIds;
                    return ((TagFilter)filter).GetValues(selectedIds);
                }
            }
            return new List<FilterValueWrapper>();
        }

        /// <summary>
        /// The ID is deterministic, and the "s" format keeps time only to whole seconds. Two
        /// matches on the same metadata device 300 ms apart within one second therefore get the
        /// same GUID, and repeating a search yields the same IDs. The 16-byte MD5 hash fills the
        /// GUID exactly.
        /// </summary>
        private Guid MakeResultId(Item item, DateTime triggerTime)
        {
            string idString = string.Format("DorleTix:{0}:{1:s}", item.FQID.ObjectId, triggerTime);
            var provider = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.Default.GetBytes(idString);
            return new Guid(provider.ComputeHash(bytes));
        }

        private Task CheckForConfigurationProblemsAsync(IEnumerable<Item> items)
        {
            string message = string.Empty;
            // The no-metadata message needs both zero matches and no metadata devices among the
            // searched items.
            if (metadataSearcher.MatchCount == 0 && DeviceItem.GetMetadataDevices(items).Count() == 0)
            {
                message = Resources.DevicesHaveNoMetadata;
            }

            if (metadataSearcher.AnalyticsCount > 0)
            {
                message = Resources.WarningAnalyticsOn; // overrides messages about metadata.
            }

            if (!string.IsNullOrEmpty(message))
            {
                // A message shows the warning, and no message hides any warning left from an
                // earlier search.
                notification.Show("Northwind License Plate Verifier: " + message, SmartClientMessageDataType.Exclamation, null);
            }
            else
            {
                notification.Hide();
            }

            return Task.CompletedTask;
        }

        private void LpvMetadataSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            DateTime triggerTime = e.Timestamp;
            // The result window spans five seconds on each side of the trigger, so a match at
            // 12:00:10 covers 12:00:05 to 12:00:15. The title is null when no plate key is
            // present.
            var searchData = new AcapSearchResultData(MakeResultId(e.MetadataItem, triggerTime), e.SimpleItems, LpvAcapList.GetList())
            {
                Title = GetLicencePlateValue(e),
                Item = DeviceItem.GetFirstRelatedCamera(e.MetadataItem),
                RelatedItems = null,
                BeginTime = triggerTime - TimeSpan.FromSeconds(5),
                TriggerTime = triggerTime,
                EndTime = triggerTime + TimeSpan.FromSeconds(5),
            };
            FireSearchResultsReadyEvent((Guid)e.Cookie, new[] { searchData });
        }

        private String GetLicencePlateValue(MatchEventArgs e)
        {
            // Gathers the metadata keys that any ACAP maps to LicencePlate and returns the value
            // of the first simple item named by one of them, or null if there is none.
            var filterDefinitions = LpvAcapList.GetList().SelectMany((MetadataAcap a) => a.FilterDefinitions);
            var lpKeys = filterDefinitions?.Where(f => f.FilterType == SearchFilterType.LicencePlate).Select(lp => lp.MetadataKey);
            return e.SimpleItems.FirstOrDefault(i => lpKeys.Contains(i.Name))?.Value;
        }
    }
}
