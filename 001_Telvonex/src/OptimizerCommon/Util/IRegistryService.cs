using System.Linq;

namespace Telvonex.OptimizerCommon.Util
{
  /// <summary>
  /// Reads and writes named registry values. Each call can target either the user-specific or the
  /// shared location, chosen by isUserSpecific.
  /// </summary>
  interface IRegistryService
  {
    /// <summary>
    /// Reads a string value from the specified registry name and returns its value
    /// </summary>
    /// <param name="name">The name of the key.</param>
    /// <param name="defaultValue">The value to be returned if registry doesn't exist.</param>
    /// <returns>The value of the registry or default value if registry doesn't exist.</returns>
    string ReadString(string name, string defaultValue = null, bool isUserSpecific = false);

    /// <summary>
    /// Writes a string value to the specified registry name.
    /// </summary>
    /// <param name="name">The name of the key.</param>
    /// <param name="value">The value to be written to the key.</param>
    void WriteString(string name, string value, bool isUserSpecific = false);

    /// <summary>
    /// Reads a boolean value from the specified registry name and returns its value.
    /// </summary>
    /// <param name="name">The name of the key.</param>
    /// <param name="defaultValue">The value to be returned if registry doesn't exist.</param>
    /// <returns>The value of the registry or default value if registry doesn't exist.</returns>
    bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false);

    /// <summary>
    /// Writes a boolean value to the specified registry name.
    /// </summary>
    /// <param name="name">The name of the key.</param>
    /// <param name="boolean">The value to be written to the key.</param>
    void WriteBool(string name, bool boolean, bool isUserSpecific = false);

    /// <summary>
    /// Deletes the specified registry.
    /// </summary>
    /// <param name="name">The name of the key.</param>
    void DeleteValue(string name, bool isUserSpecific = false);
  }
}
