namespace GarlaLio.Structurals
{
    /// <summary>
    /// Handles some things about OSC features. This is where we build OSC requests. 
    /// </summary>
    public interface IFeatureService
    {
        /// <summary>
        /// The index selects one parameter of the given feature.
        /// </summary>
        Parameter GetParameter(Feature feature, int parameterIndex);

        /// <summary>
        /// Returns the feature's request body as a JSON string.
        /// </summary>
        string GetJsonRequestData(Feature feature);
    }
}
