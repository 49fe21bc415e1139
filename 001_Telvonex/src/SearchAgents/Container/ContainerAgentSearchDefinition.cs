/*
 * Runs a container recognition search over the metadata devices tied to the chosen items and turns
 * each match into a search result. Search collects a value list for every container filter from
 * the user's criteria and keeps only filter types that have a set value. SetSearchFilter turns
 * those into event rules on the shared MetadataSearcher. Search then blocks until the searcher
 * finishes, while MetadataSearcher_OnMatch, wired in the constructor, raises a result for each
 * match. Afterwards a sticky warning is shown or hidden from the searcher's counts, and any
 * failure is reported as a search error for the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Container
{
    public class ContainerAgentSearchDefinition : SearchDefinition, IDisposable
    {
        /// <summary>
        /// Sticky warning banner set by CheckForConfigurationProblemsAsync, hidden on Close and
        /// disposed by Dispose(true).
        /// </summary>
        private readonly SmartClientNotification notification;

        /// <summary>
        /// One searcher per definition. SetSearchFilter replaces its EventRules before each search,
        /// and its MatchCount and AnalyticsCount are read after the search ends.
        /// </summary>
        private readonly MetadataSearcher metadataSearcher;

        public ContainerAgentSearchDefinition(SearchScope searchScope) : base(searchScope) 
        {
            notification = new SmartClientNotification(this, SmartClientMessageDataType.Warning, SmartClientMessageDataPriority.Sticky);
            metadataSearcher = new MetadataSearcher();
            // Subscribing here, before any search runs, lets matches found during StartAsync reach
            // MetadataSearcher_OnMatch.
            metadataSearcher.OnMatch += MetadataSearcher_OnMatch;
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

        /// <summary>
        /// Releases only the notification. A call with false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                notification.Dispose();
            }
        }

        /// <summary>
        /// Perform the actual search.
        /// We have a set of categorization filters and a date range. Fetch the metadata
        /// items from the camera and start comparing values.
        /// </summary>
        protected override void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
            try
            {
                // Holds an entry for every filter from ContainerSearchFilterList, including unset
                // ones. Entries with no set value are dropped further down.
                var filters = new Dictionary<SearchFilterType, List<FilterValueWrapper>>();

                foreach (var filter in ContainerSearchFilterList.GetList())
                {
                    var filterList = new List<FilterValueWrapper>();

                    // A multi-value filter gives one wrapper per selected option, possibly none. A
                    // single-value filter always adds one wrapper, which is unset when the user
                    // gave no value.
                    if (filter.AllowMultipleValues)
                    {
                        var values = GetFilterValues(filter);

                        if (values.Any())
                        {
                            filterList.AddRange(values);
                        }

                    }
                    else
                    {
                        filterList.Add(GetFilterValue(filter));
                    }

                    filters.Add(filter.FilterType, filterList);
                }

                // Keeps a filter type only when at least one of its wrappers IsSet, so filters
                // left blank add no conditions to the rules.
                var filterInput = filters
                    .Where(f => f.Value.Any(v => v.IsSet))
                    .ToDictionary(f => f.Key, f => f.Value);
                Log.Info("New container search: " + string.Join(", ", filterInput.Select(f => $"{f.Key}={f.Value}")));

                SetSearchFilter(filterInput);

                // Wait blocks this thread until the searcher finishes or the token cancels.
                // Matches arrive in the meantime through OnMatch.
                metadataSearcher.StartAsync(DeviceItem.GetMetadataDevices(items),
                                            new SearchParameters(from, to, ascendingOrder: true, sessionId),
                                            cancellationToken).Wait();

                Log.Info($"Container search complete. {metadataSearcher.GetSearchInfo()}");

                // Runs after the search, so the counts reflect this session. The task it returns
                // is already complete.
                CheckForConfigurationProblemsAsync(items).Track(Tracker.Instance, "Check For Metadata Configuration Problems");
            }
            catch (Exception e)
            {
                // Wait wraps failures in an AggregateException. Flatten followed by InnerException
                // yields the first underlying error instead of the wrapper.
                if (e is AggregateException ae)
                {
                    e = ae.Flatten().InnerException; // Report the precise exception to make error details more descriptive and informative.
                }
                Tracker.Instance.TrackError("Metadata Search Error", e);
                FireErrorOccurredEvent(sessionId, new CustomSearchError(e));
            }
        }

        /// <summary>
        /// Builds one EventRule for each metadata source that defines a key for every chosen filter
        /// type, so a source lacking any chosen filter gets no rule. With no filters set, All is
        /// true for every source, and each source gets a rule with an empty condition list.
        /// </summary>
        private void SetSearchFilter(Dictionary<SearchFilterType, List<FilterValueWrapper>> filterInput)
        {
            var analytics = ContainerAcapList.GetList().Where(a => filterInput.All(s => a.FilterDefinitions.Any(f => f.FilterType == s.Key)));
            List<EventRule> eventRules = new List<EventRule>();

            foreach (var analyticsInstance in analytics)
            {
                var conditionsList = new List<Condition>();
                foreach (var input in filterInput)
                {
                    // A source may map one filter type to several keys. Each of those keys gets
                    // its own condition with the same value list.
                    var metadataKeys = analyticsInstance.FilterDefinitions.Where(f => f.FilterType == input.Key)
                        .Select(f => f.MetadataKey);

                    foreach (var metadataKey in metadataKeys)
                    {
                        var matchValue = new List<string>();
                        foreach (var value in input.Value)
                        {
                            // Each wrapper yields the text for this source's DataSourceType, so
                            // one selection can match differently coded metadata from different
                            // sources.
                            matchValue.Add(value.GetValue(analyticsInstance.DataSourceType));
                        }
                            
                        if (matchValue.Any())
                        {
                            conditionsList.Add(new Condition(metadataKey, matchValue));
                        }
                    }
                }

                // Every rule is named "Container". It takes its topic from the source and holds
                // one condition per key for each chosen filter.
                eventRules.Add(new EventRule("Container", analyticsInstance.EventTopic, null, conditionsList));
            }

            // Assigning a new list drops the rules of any earlier search on this searcher.
            metadataSearcher.EventRules = eventRules;
        }
        

        private FilterValueWrapper GetFilterValue(CustomSearchFilter filter)
        {
            var searchCriteriaValues = SearchCriteria.AllFilterValues.ToList();
            // Filters are matched to criteria by Name. When no criterion matches, FirstOrDefault
            // yields a default pair whose Value is null.
            var filterValue = searchCriteriaValues.FirstOrDefault(f => f.Key.Name == filter.Name).Value;

            // An empty wrapper means "not set", and Search drops it through its IsSet check.
            if (filterValue == null)
            {
                return new FilterValueWrapper();
            }

            // Two-choice filters are stored as selections. The SelectedIds of the first value go
            // to TwoChoicesFilter.GetValue, which returns the wrapper for the chosen option.
            if (filter is TwoChoicesFilter)
            {
                IReadOnlyCollection<Guid> selectedIdsFirst = ((SelectionFilterValue)filterValue.First()).SelectedIds;
                return ((TwoChoicesFilter)filter).GetValue(selectedIdsFirst);
            }

            // Any other single-value filter is read as free text from its first value.
            return new FilterValueWrapper(((StringFilterValue)filterValue.First()).Text);
        }

        private List<FilterValueWrapper> GetFilterValues(CustomSearchFilter filter)
        {
            var searchCriteriaValues = SearchCriteria.AllFilterValues.ToList();
            var filterValue = searchCriteriaValues.FirstOrDefault(f => f.Key.Name == filter.Name).Value;

            // Only a SelectionFilter is read here. A missing value or any other filter kind gives
            // an empty list, which stays as an empty entry and is then dropped by the IsSet check.
            if (filterValue != null && filter is SelectionFilter)
            {
                IReadOnlyCollection<Guid> selectedIds = ((SelectionFilterValue)filterValue.First()).SelectedIds;
                return ((SelectionFilter)filter).GetValues(selectedIds);
            }

            return new List<FilterValueWrapper>();
        }

        /// <summary>
        /// Make a 128-bit hash out of the own device and the timestamp to
        /// uniquely identify a result. This will make future SearchResultData unique.
        /// </summary>
        private Guid MakeResultId(Item item, DateTime triggerTime)
        {
            // The "s" format keeps whole seconds only. Two matches from the same metadata device
            // at 10:00:05.2 and 10:00:05.9 therefore hash to the same id.
            string stringToHash = $"ContainerRecognition:{item.FQID.ObjectId}:{triggerTime:s}";
            var md5CryptoServiceProvider = new MD5CryptoServiceProvider();
            byte[] arrayToHash = Encoding.Default.GetBytes(stringToHash);
            // MD5 yields 16 bytes, exactly the length the Guid byte-array constructor needs.
            var resultId = new Guid(md5CryptoServiceProvider.ComputeHash(arrayToHash));
            return resultId;
        }

        private Task CheckForConfigurationProblemsAsync(IEnumerable<Item> items)
        {
            string statusMessage = string.Empty;

            // The no-metadata message applies only when nothing matched and the items map to no
            // metadata devices.
            if (metadataSearcher.MatchCount == 0 && DeviceItem.GetMetadataDevices(items).Count() == 0)
            {
                statusMessage = Resources.DevicesHaveNoMetadata;
            }

            // This check runs second, so when analytics were counted its warning replaces the
            // no-metadata message.
            if (metadataSearcher.AnalyticsCount > 0)
            {
                statusMessage = Resources.WarningAnalyticsOn;
            }

            // Hiding on an empty message clears a warning left over from an earlier search.
            if (!string.IsNullOrEmpty(statusMessage))
            {
                notification.Show("Container recognition: " + statusMessage);
            }
            else
            {
                notification.Hide();
            }

            return Task.CompletedTask;
        }

        private void MetadataSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            var triggerTime = e.Timestamp;
            Guid resultId = MakeResultId(e.MetadataItem, triggerTime);
            // The result title is the value of the ContainerCode simple item.
            var title = e.SimpleItems.FirstOrDefault(i => i.Name == "ContainerCode").Value;
            // The result spans ten seconds centred on the match. For example, a match at 14:30:20
            // gives a window from 14:30:15 to 14:30:25.
            var searchResultData = new AcapSearchResultData(resultId, e.SimpleItems, ContainerAcapList.GetList())
            {
                Title = title,
                Item = DeviceItem.GetFirstRelatedCamera(e.MetadataItem),
                RelatedItems = null,
                BeginTime = triggerTime - TimeSpan.FromSeconds(5),
                TriggerTime = triggerTime,
                EndTime = triggerTime + TimeSpan.FromSeconds(5)
            };

            // The match cookie is cast to a Guid and used as the session id under which the result
            // is reported.
            FireSearchResultsReadyEvent((Guid)e.Cookie, new[] { searchResultData });
        }
    }
}
