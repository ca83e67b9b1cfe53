/*
 * Sidebar placement choices, with Auto first and so the default.
 */
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls;

public enum SidebarPlacement
{
    Auto,
    Overlay,
    Offset
}
