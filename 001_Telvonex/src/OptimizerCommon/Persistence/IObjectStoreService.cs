using Newtonsoft.Json;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence
{
  /// <summary>
  /// Stores one object of type T at a single location; Load returns null when nothing has been
  /// stored yet.
  /// </summary>
  interface IObjectStoreService<T>
  {
    /// <summary>
    /// Loads the stored data from the data store location.
    /// </summary>
    /// <returns>
    /// The stored object or null if there is no object stored
    /// </returns>
    T Load();

    /// <summary>
    /// Saves the provided data to the data store location.
    /// </summary>
    /// <param name="dataObject">The data object to be saved</param>
    /// <returns>
    /// Returns <c>true</c> if the save is success else <c>false</c>.
    /// </returns>
    bool Save(T dataObject);

    /// <summary>
    /// Determines if the data store location exists or not.
    /// </summary>
    /// <returns>
    /// Returns <c>true</c> if the data store location exists else <c>false</c>.
    /// </returns>
    bool Exists { get; }
  }
}
