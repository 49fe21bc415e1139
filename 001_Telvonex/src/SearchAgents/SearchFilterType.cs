/*
 * Lists the attributes a search can filter on, such as vehicle details, container codes and
 * ownership, and gives each a Description attribute with its readable label.
 */
using System.ComponentModel;

namespace Telvonex.SearchAgents
{
  public enum SearchFilterType
  {
    /// <summary>
    /// The member is spelled LicencePlate, while its Description label reads License plate.
    /// </summary>
    [Description("License plate")]
    LicencePlate,

    [Description("Country")]
    Country,

    [Description("Vehicle color")]
    Color,

    [Description("Vehicle brand")]
    Brand,

    [Description("Vehicle model")]
    Model,

    [Description("Direction")]
    Direction,

    [Description("Vehicle type")]
    VehicleType,

    [Description("Container code")]
    ContainerCode,

    [Description("Owner")]
    Owner,

    [Description("Owner code")]
    OwnerCode,

    [Description("Size")]
    Size,

    [Description("Size code")]
    SizeCode,

    [Description("City or country")]
    CityCountry,

    [Description("Validation")]
    Validation
  }
}
