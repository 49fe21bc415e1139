/*
 * Kinds of release note change; Other is the default value 0.
 */
namespace GarlaLio.UpdateNotification
{
    public enum ReleaseNoteChangeType
    {
        Other,
        Fix,
        Feature,
        Improvement
    }
}
