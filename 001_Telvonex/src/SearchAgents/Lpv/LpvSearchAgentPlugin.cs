using System;
using System.Linq;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;
using Telvonex.OptimizerCommon;

namespace Telvonex.SearchAgents.Lpv
{
  public class LpvSearchAgentPlugin : SearchAgentPlugin
  {
    private SearchFilterCategory searchFilterCategory;

    /// <summary>
    /// The getter returns a fixed GUID, so the plugin identity stays the same across runs; the
    /// setter ignores any assignment.
    /// </summary>
    public override Guid Id
    {
      get => new Guid("99ACDCF6-547B-48B7-9E55-EB8E0736A4AD");
      protected set { }
    }

    public override string Name
    {
      get => "TelvonexLPVSearchAgentPlugin";
      protected set { }
    }

    /// <summary>
    /// Stays null if Init fails while building the category, since that exception is tracked and
    /// not rethrown.
    /// </summary>
    public override SearchFilterCategory SearchFilterCategory
    {
      get => searchFilterCategory;
      protected set { }
    }

    /// <summary>
    /// Returns null when construction throws, after tracking the exception, so a failure does not
    /// stop the search host.
    /// </summary>
    public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
    {
      try
      {
        return new LpvAgentSearchDefinition(searchScope);
      }
      catch (Exception exception)
      {
        Tracker.Instance.TrackException(exception);
        return null;
      }
    }

    public override void Init()
    {
      try
      {
        Tracker.Init("LPV");
      }
      catch (Exception exception)
      {
        //The exception is swallowed because the behavior of tracking error is not defined yet, and the SearchAgent can continue to function without tracking.
        //Furthermore the tracker could not be created so the exception cannot be tracked with Tracker.Instance.TrackException(exception)
        LoggerRegistryConfig.Log.Error("Failed to init application tracking", exception);
      }
      // Runs even when tracker setup failed, so the filter category is still built without
      // tracking.
      try
      {
        // A null filter list leaves only the standard plate text search when the feature flag is
        // off.
        CustomSearchFilter[] filters = FeatureFlags.LpvSearch ? CustomLpvSearchFilterList.GetList().ToArray() : null;

        searchFilterCategory = new VehicleSearchFilterCategory("License plate",
          Properties.Resources.Optimizer,
          VehicleSearchFilterCategory.StandardSearchFilters.SearchText,
          filters
        );
      }
      catch (Exception exception)
      {
        Tracker.Instance.TrackException(exception);
      }
    }
  }
}
