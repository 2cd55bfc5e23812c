/*
 * Lists whether a selection targets files, folders, or both.
 */
namespace RenderClient
{
    public enum FolderPattern
    {
        File = 0,
        Folder = 1,
        Both = 2
    }
}
