// Tests of the search agents (part 001) through their own code as the host joins it: the plug-in
// definition hands out the agents, each agent makes a search definition that the host runs over the recorded
// metadata of the site (stubs/site.json, stubs/data/plates.xml and containers.xml: looped every 60 s; Gate
// holds ABC123 (two reads of one vehicle at +2 s and +3 s), Yard holds XYZ789 at +20 s and two containers at
// +5 s and +35 s).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.SearchAgents;
using Telvonex.SearchAgents.Container;
using Telvonex.SearchAgents.Lpv;
using Telvonex.SearchAgents.Properties;
using Telvonex.SearchAgents.UI;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.Search.FilterValues.Standard;
using Xunit;

namespace Telvonex.Tests
{
    /// <summary>
    /// Runs the search agents as the host does. Agent writes the LpvSearch feature flag,
    /// initialises the definition and one agent. Search makes a search definition from that agent,
    /// sets one value per filter from the names given, and collects the results, errors and Smart
    /// Client notices for that definition while RunSearch runs over a range measured from T0.
    /// Assertions mostly compare sorted result titles. Dispose puts back the flag value read when
    /// the test object was created. The "Registry" collection stops these tests from running
    /// alongside other tests in it.
    /// </summary>
    [Collection("Registry")]
    public class SearchTests : IDisposable
    {
        private const string FeaturesKey = @"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect\Features";
        private const string Gate = "Gate Brandon B200", Yard = "Yard TELVONEX P3807 panoramic", Lobby = "Lobby TELVONEX M3058 fisheye";
        // The start of a recorded minute (packets loop every 60 s from 2020-01-01 00:00:00 UTC).
        private static readonly DateTime T0 = new DateTime(DateTime.UtcNow.Ticks / TimeSpan.TicksPerMinute * TimeSpan.TicksPerMinute, DateTimeKind.Utc).AddMinutes(-2);
        /// <summary>
        /// Read when the test object is created; null when the key or the value is missing.
        /// </summary>
        private readonly object oldFlag = Registry.LocalMachine.OpenSubKey(FeaturesKey)?.GetValue("LpvSearch");

        public void Dispose()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(FeaturesKey))
                if (oldFlag == null) key.DeleteValue("LpvSearch", false); else key.SetValue("LpvSearch", oldFlag, RegistryValueKind.DWord);
        }

        private static SearchAgentPlugin Agent<T>(bool flag) where T : SearchAgentPlugin
        {
            // The flag is written before the definition's Init, since with it the plate agent
            // offers its extra vehicle filters.
            using (var key = Registry.LocalMachine.CreateSubKey(FeaturesKey)) key.SetValue("LpvSearch", flag ? 1 : 0, RegistryValueKind.DWord);
            var definition = new SearchAgentsDefinition();
            definition.Init();
            // Single throws unless exactly one agent of type T is handed out.
            var agent = definition.SearchAgentPlugins.OfType<T>().Single();
            agent.Init();
            return agent;
        }

        private class Outcome
        {
            public readonly List<SearchResultData> Results = new List<SearchResultData>();
            public readonly List<string> Messages = new List<string>();
            public readonly List<SmartClientMessageData> Notices = new List<SmartClientMessageData>();
            /// <summary>
            /// Sorted, so the assertions do not depend on the order in which results arrive.
            /// </summary>
            public string[] Titles => Results.Select(r => r.Title).OrderBy(t => t).ToArray();
        }

        /// <summary>Runs one search as the host does: a value per filter (text, or option names for lists), then RunSearch.</summary>
        private static Outcome Search(SearchAgentPlugin agent, string[] cameras, double fromSeconds, double toSeconds, params (string Filter, object Value)[] given)
        {
            var outcome = new Outcome();
            var definition = agent.CreateSearchDefinition(new SearchScope());
            // Every filter gets a value, including those the test does not name; these keep the
            // value CreateValue gives them.
            foreach (var filter in agent.SearchFilterCategory.Filters)
            {
                var value = filter.CreateValue();
                // When no name matches, FirstOrDefault gives the default tuple, so set is null and
                // the value is left as created.
                var set = given.FirstOrDefault(g => g.Filter == filter.Name).Value;
                if (value is StringFilterValue text && set != null) text.Text = (string)set;
                if (value is VehicleLicensePlateFilterValue plate && set != null) plate.LicensePlate = (string)set;
                if (value is SelectionFilterValue selection && set != null)
                {
                    var config = filter.GetFilterConfiguration();
                    // For tag filters the option map is built from Id and Description, and list
                    // filters already map ids to names. The names the test gives are matched
                    // against the option names, and their ids are selected.
                    var options = config is TagFilterConfiguration tags ? tags.Items.ToDictionary(o => o.Id, o => o.Description) : ((ListSelectionFilterConfiguration)config).Items;
                    selection.SetSelectedIds(options.Where(o => ((string[])set).Contains(o.Value)).Select(o => o.Key));
                }
                definition.SearchCriteria.SetFilterValues(filter, new[] { value });
            }
            definition.SearchResultsReady += (s, e) => { lock (outcome) outcome.Results.AddRange(e.Results); };
            definition.ErrorOccurred += (s, e) => { lock (outcome) outcome.Messages.Add(e.Error.ToString()); };
            // Only notices sent for this definition and carrying text are kept. They go both into
            // Messages and into Notices, whose types and priorities one test checks.
            var receiver = EnvironmentManager.Instance.RegisterReceiver((m, d, snd) =>
            {
                if (m.Data is SmartClientMessageData n && n.MessageId == definition && n.Message != null) lock (outcome) { outcome.Messages.Add(n.Message); outcome.Notices.Add(n); }
                return null;
            }, new MessageIdFilter(MessageId.SmartClient.SmartClientMessageCommand));
            // Single requires each name to match exactly one camera of the site.
            var items = cameras.Select(name => Configuration.Instance.GetItem(StubSite.Current.Cameras.Single(c => c.Name == name).Id, Kind.Camera)).ToList();
            definition.RunSearch(Guid.NewGuid(), T0.AddSeconds(fromSeconds), T0.AddSeconds(toSeconds), items, CancellationToken.None);
            // The receiver is removed as soon as RunSearch returns, so only notices sent before
            // that point are collected.
            EnvironmentManager.Instance.UnRegisterReceiver(receiver);
            ((IDisposable)definition).Dispose();
            return outcome;
        }

        [Fact]
        public void DefinitionHandsBothAgentsAndTheTagEditPlugin()
        {
            var definition = new SearchAgentsDefinition();
            definition.Init();

            // Order matters: the plate agent comes first, then the container agent.
            Assert.Equal(new[] { typeof(LpvSearchAgentPlugin), typeof(ContainerSearchAgentPlugin) }, definition.SearchAgentPlugins.Select(p => p.GetType()));
            // The tag edit plug-in is WPF: handed out where WPF loads; under Mono its type cannot load.
            var error = Record.Exception(() => SearchUserControlFactory.Create().ToList());
            if (error == null) Assert.Equal(new[] { "TagUserControlPlugin" }, definition.SearchUserControlsPlugins.Select(p => p.Name));
            else Assert.Contains("TagUserControlPlugin", error.Message);
        }

        [Fact]
        public void TagFiltersCarryTheConfigurationOfTheTagEditControl()
        {
            // The host hands a filter's configuration to the edit plug-in that claims its type (TagUserControlPlugin
            // claims TagFilterConfiguration and builds TagControlWrapper with its Items).
            var agent = Agent<LpvSearchAgentPlugin>(true);
            // Only filters whose configuration is a tag configuration are kept here, which turns
            // out to be Country and Brand.
            var tagFilters = agent.SearchFilterCategory.Filters.Where(f => f.GetFilterConfiguration() is TagFilterConfiguration).ToList();

            Assert.Equal(new[] { "Country", "Brand" }, tagFilters.Select(f => f.Name));
            Assert.Contains("Sweden (SWE)", ((TagFilterConfiguration)tagFilters[0].GetFilterConfiguration()).Items.Select(i => i.Description));
        }

        [Fact]
        public void PlateSearchOverTwoCamerasFindsBothPlatesAndTheTextNarrowsIt()
        {
            var agent = Agent<LpvSearchAgentPlugin>(false);

            var all = Search(agent, new[] { Gate, Yard }, 0, 59);
            // The lower-case "xyz" still finds XYZ789, so the plate text filter ignores case and
            // matches part of the plate.
            var narrowed = Search(agent, new[] { Gate, Yard }, 0, 59, ("License plate", "xyz"));

            // Without the flag the plate agent offers only the plate filter.
            Assert.Equal(new[] { "License plate" }, agent.SearchFilterCategory.Filters.Select(f => f.Name));
            Assert.Equal(new[] { "ABC123", "XYZ789" }, all.Titles);
            // The two reads of one vehicle make one result, at its first read.
            var abc = all.Results.Single(r => r.Title == "ABC123");
            Assert.Equal(Gate, abc.Item.Name);
            // The vehicle is read at +2 s and +3 s; its one result is placed at the first read.
            Assert.Equal(T0.AddSeconds(2), abc.TriggerTime.ToUniversalTime());
            // Each result spans 5 s before and 5 s after its trigger time.
            Assert.All(all.Results, r => Assert.Equal((TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5)), (r.TriggerTime - r.BeginTime, r.EndTime - r.TriggerTime)));
            Assert.Empty(all.Messages);
            Assert.Equal(new[] { "XYZ789" }, narrowed.Titles);
        }

        [Fact]
        public void WithTheFlagTheVehicleFiltersNarrowThePlateSearch()
        {
            var agent = Agent<LpvSearchAgentPlugin>(true);
            string[] Titles(params (string, object)[] filters) => Search(agent, new[] { Gate, Yard }, 0, 59, filters).Titles;

            // With the flag on there are seven filters, in this order.
            Assert.Equal(new[] { "License plate", "Country", "Color", "Brand", "Model", "Type of vehicle", "Direction" }, agent.SearchFilterCategory.Filters.Select(f => f.Name));
            Assert.Equal(new[] { "ABC123", "XYZ789" }, Titles());
            Assert.Equal(new[] { "XYZ789" }, Titles(("Country", new[] { "Norway (NOR)" })));
            Assert.Equal(new[] { "ABC123" }, Titles(("Country", new[] { "Sweden (SWE)" })));
            // Color is a text filter, so a plain string is given rather than option names.
            Assert.Equal(new[] { "ABC123" }, Titles(("Color", "RED")));
            Assert.Equal(new[] { "ABC123" }, Titles(("Brand", new[] { "Volvo" })));
            // An option that no recorded vehicle has gives no results.
            Assert.Empty(Titles(("Brand", new[] { "Scania" })));
            // Direction values of one reader type are "1" and "-1": "in" must not match "-1" as a part of it.
            Assert.Equal(new[] { "ABC123" }, Titles(("Direction", new[] { "Moving closer / In" })));
            Assert.Equal(new[] { "XYZ789" }, Titles(("Direction", new[] { "Moving away / Out" })));
            Assert.Equal(new[] { "ABC123", "XYZ789" }, Titles(("Direction", new[] { "Moving closer / In", "Moving away / Out" })));
        }

        [Fact]
        public void ContainerSearchFindsTheRecordedCodesAndItsFiltersNarrowThem()
        {
            var agent = Agent<ContainerSearchAgentPlugin>(true);
            string[] Titles(params (string, object)[] filters) => Search(agent, new[] { Gate, Yard }, 0, 59, filters).Titles;

            // Only Yard holds containers, at +5 s and +35 s.
            var all = Search(agent, new[] { Yard }, 0, 59);
            Assert.Equal(new[] { "MAEU7654321", "MSCU1234565" }, all.Titles);
            // The owner appears among the properties, which are loaded on request and waited for
            // with Result.
            Assert.Contains("Owner: Maersk", all.Results.Single(r => r.Title == "MAEU7654321").LoadPropertiesAsync(CancellationToken.None).Result.Select(p => p.ToString()));
            Assert.Equal(new[] { "MSCU1234565" }, Titles(("Container code", "MSCU1234565")));
            // Two filters given together must both match.
            Assert.Equal(new[] { "MAEU7654321" }, Titles(("Owner", "Maersk"), ("Size", "20ft")));
            // A lower-case owner finds nothing, so the owner filter matches case, unlike the plate
            // text.
            Assert.Empty(Titles(("Owner", "maersk")));
            Assert.Equal(new[] { "MAEU7654321" }, Titles(("Validation", new[] { "Owner verified" })));
        }

        [Fact]
        public void CameraWithoutMetadataDeviceGivesTheNoMetadataWarning()
        {
            // Lobby has no metadata device, so neither agent can search it.
            var lobby = Search(Agent<LpvSearchAgentPlugin>(false), new[] { Lobby }, 0, 59);
            var containers = Search(Agent<ContainerSearchAgentPlugin>(false), new[] { Lobby }, 0, 59);

            Assert.Empty(lobby.Results);
            // Each message starts with the agent's name, then the shared no-metadata text.
            Assert.Equal(new[] { "Northwind License Plate Verifier: " + Resources.DevicesHaveNoMetadata }, lobby.Messages);
            Assert.Equal(new[] { "Container recognition: " + Resources.DevicesHaveNoMetadata }, containers.Messages);
            // Warnings that stay until the next search removes them.
            Assert.Equal(new[] { SmartClientMessageDataType.Exclamation, SmartClientMessageDataType.Warning }, lobby.Notices.Concat(containers.Notices).Select(n => n.MessageType).ToArray());
            Assert.All(lobby.Notices.Concat(containers.Notices), n => Assert.Equal(SmartClientMessageDataPriority.Sticky, n.Priority));
        }

        [Fact]
        public void SearchRangeIncludesPacketsAtBothEndsInEitherReadingOrder()
        {
            // Containers are read forward, plates backward; a packet exactly at From or To belongs to the range.
            Assert.Equal(new[] { "MAEU7654321", "MSCU1234565" }, Search(Agent<ContainerSearchAgentPlugin>(false), new[] { Yard }, 5, 35).Titles);
            // Moving each end inward by a millisecond drops both containers, so the matches above
            // came from the ends themselves.
            Assert.Empty(Search(Agent<ContainerSearchAgentPlugin>(false), new[] { Yard }, 5.001, 34.999).Titles);
            // A range of zero length still finds the plate read at exactly +20 s.
            Assert.Equal(new[] { "XYZ789" }, Search(Agent<LpvSearchAgentPlugin>(false), new[] { Yard }, 20, 20).Titles);
            // From between the two reads of one vehicle: only the later read is in range, and the result is there.
            Assert.Equal(T0.AddSeconds(3), Search(Agent<LpvSearchAgentPlugin>(false), new[] { Gate }, 2.5, 10).Results.Single().TriggerTime.ToUniversalTime());
        }

        [Fact]
        public void ConditionsMatchWholeValuesOrAnywhereWhenPartial()
        {
            // Two items to match against: direction "-1" and text "ABC123".
            var items = new SimpleItemList { Items = new List<SimpleItem> { new SimpleItem { Name = "direction", Value = "-1" }, new SimpleItem { Name = "text", Value = "ABC123" } } };

            // From these cases, the third argument allows a part match and the fourth ignores
            // case. Here "abc123" matches the whole value, ignoring case.
            Assert.True(new Condition("text", "abc123", false, true).MatchAny(items));
            // Ignoring case does not allow a part match, so "abc" fails.
            Assert.False(new Condition("text", "abc", false, true).MatchAny(items));
            Assert.False(new Condition("text", "123").MatchAny(items));
            // With a part match allowed, "123" is found inside "ABC123".
            Assert.True(new Condition("text", "123", true).MatchAny(items));
            // "1" is compared with the whole value "-1" and fails, which keeps "in" from matching
            // "out".
            Assert.False(new Condition("direction", "1").MatchAny(items));
            // No item is named "plate", so nothing can match.
            Assert.False(new Condition("plate", "ABC").MatchAny(items));
        }
    }
}
