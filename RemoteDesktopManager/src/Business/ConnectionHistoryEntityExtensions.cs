/*
 * Gives connection-history records their type description, palette and SVG icon name. It does this
 * by passing the add-on name lookup and ImageManager methods to the record's delegate-taking
 * overloads.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class ConnectionHistoryEntityExtensions
    {
        public static string GetConnectionTypeDescription(this ConnectionHistoryEntity connectionHistoryEntity)
        {
            return connectionHistoryEntity.GetConnectionTypeDescription(AddOnManager.AddOnName);
        }

        public static ImagePaletteType GetImagePaletteType(this ConnectionHistoryEntity connectionHistoryEntity)
        {
            return connectionHistoryEntity.GetImagePaletteType(ImageManager.GetImagePaletteType);
        }

        public static string GetSvgName(this ConnectionHistoryEntity connectionHistoryEntity)
        {
            // Uses the default SVG name lookup, not the per-connection one.
            return connectionHistoryEntity.GetSvgName(ImageManager.GetDefaultSvgName);
        }
    }
}
