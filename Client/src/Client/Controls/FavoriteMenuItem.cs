/*
 * A menu item that carries favorite and selection flags and displays a custom view from
 * FavoriteMenuItemViewController instead of the standard title row.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Controls;

public class FavoriteMenuItem : NSMenuItem
{
    private readonly FavoriteMenuItemViewController favoriteMenuItemView;

    public FavoriteMenuItem(ConnectionEngine engine, String title, NSImage image = null, bool isFavorite = false, bool isSelected = false)
    {
        this.Title = title;
        this.Image = image;
        this.IsFavorite = isFavorite;
        this.IsSelected = isSelected;

        // Title, image and flags are set first, so they are already in place when the controller
        // is built with this item.
        favoriteMenuItemView = new FavoriteMenuItemViewController(engine, this);
        this.View = favoriteMenuItemView.View;
    }

    public bool IsFavorite { get; set; }
    public bool IsSelected { get; set; }
}
