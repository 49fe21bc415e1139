namespace Telvonex.Osc.Api
{
    /// <summary>
    /// The callback delegate for user input.
    /// </summary>
    /// <param name="userInputInfo">Describes the user input needed</param>
    /// <param name="result">The user's answer or input</param>
    /// <returns>True if user input was obtained, false if the callback is not supported by the client.</returns>
    public delegate bool UserInputNeededCallback(UserInputInfo userInputInfo, out object result);
}
