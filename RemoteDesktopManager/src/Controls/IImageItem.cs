/*
 * An item shown with an image and a display name.
 */
namespace Daldevel.RemoteDesktopManager.Controls;

using Drawing;

public interface IImageItem
{
    Image Image { get; }

    string DisplayName { get; }
}
