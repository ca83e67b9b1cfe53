/*
 * Choices for handling a file that already exists at the destination: overwrite variants, skip,
 * rename, cancel or retry.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum FileExistsResult
    {
        Overwrite,
        OverwriteAll,
        OverwriteAllOlder,
        OverwriteIfSizeDiffer,
        Skip,
        SkipAll,
        Rename,
        Cancel,
        Retry,
        /// <summary>
        /// Alias sharing the value of OverwriteIfSizeDiffer, so both names compare equal and map to
        /// the same choice.
        /// </summary>
        OverwriteIfSizeDiffers = OverwriteIfSizeDiffer,
    }
}
