/*
 * Sidebar content choices, with None first and so the default.
 */
namespace Avalonia.Controls;

public enum SidebarMode
{
    None,
    Thumbnails,
    TableOfContents,
    Bookmarks
}
