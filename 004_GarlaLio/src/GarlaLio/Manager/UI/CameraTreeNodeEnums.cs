/*
 * Camera tree node kinds and the image keys used for them.
 */
namespace GarlaLio.Manager.UI
{
    public enum CameraTreeViewNodeTypes
    {
        Camera,
        Folder,
        Root
    }

    public enum CameraTreeNodeImages
    {
        FolderKey,
        CameraKey,
        DisconnectedKey
    }
}
