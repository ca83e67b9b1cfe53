/*
 * Backs one custom menu-item view that shows a repository's image and a favorite toggle button.
 * The constructor copies the title, image and favorite/selected state from a FavoriteMenuItem.
 * AwakeFromNib then sets up the nib's outlets and hooks the button to UpdateFavoriteStatus. A
 * click on the toggle adds or removes the repository ID in RepositoryManager's shared favorites
 * list, saves it, flips the local flag and redraws the icon. A mouse-up elsewhere on the view
 * closes the menu and fires the item's action.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using AppKit;
using CoreAnimation;
using Foundation;
using CoreGraphics;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("FavoriteMenuItemViewController")]
	public partial class FavoriteMenuItemViewController : Client.BaseViewController
	{
        private NSImage image;
        private bool isFavorite;
        private bool isSelected;
        private readonly Client.Controls.FavoriteMenuItem item;
        private string stringTitle;

        #region Properties

        [Export("image")]
        public NSImage Image
        {
            get => image;

            set
            {
                // The Will/DidChangeValue pair raises key-value observing notifications under the
                // exported key, so nib bindings to "image" refresh; the key strings must match the
                // Export names.
                WillChangeValue("image");
                image = value;
                DidChangeValue("image");
            }
        }

        [Export("isSelected")]
        public bool IsSelected
        {
            get => isSelected;

            set
            {
                WillChangeValue("isSelected");
                isSelected = value;
                DidChangeValue("isSelected");
            }
        }

        [Export("stringTitle")]
        public string StringTitle
        {
            get => stringTitle;

            set
            {
                WillChangeValue("stringTitle");
                stringTitle = value;
                DidChangeValue("stringTitle");
            }
        }

        public new FavoriteMenuItemView View => (FavoriteMenuItemView)base.View;

        #endregion

        public FavoriteMenuItemViewController(NativeHandle handle) : base(handle)
		{
		}

        [Export("initWithCoder:")]
        public FavoriteMenuItemViewController(NSCoder coder) : base(coder)
        {
        }

        public FavoriteMenuItemViewController(Managers.ConnectionEngine engine, Client.Controls.FavoriteMenuItem item) : base(engine, "FavoriteMenuItemView", NSBundle.MainBundle)
        {
            StringTitle = item.Title;
            Image = item.Image;
            // Assigned to the field directly because there is no observable property for it; only
            // SetControlStates reads it.
            isFavorite = item.IsFavorite;
            IsSelected = item.IsSelected;
            this.item = item;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            buttonFavorite.ImageScaling = NSImageScale.ProportionallyDown;
            buttonFavorite.Bordered = false;
            
            EventSubscriptionHandler.RegisterEventHandler(UpdateFavoriteStatus, handler => buttonFavorite.Activated += handler, handler => buttonFavorite.Activated -= handler);

            // Copied once here; later Image assignments do not reach imageVault through this line.
            imageVault.Image = Image;
            
            SetControlStates();
        }

        public override void MouseUp(NSEvent theEvent)
        {
            base.MouseUp(theEvent);

            var item = this.item;
            var nsMenu = item.Menu;
            
            // A menu item with a custom view does not get AppKit's normal click handling, so this
            // closes the menu and then performs the item's action by looking up its index.
            nsMenu?.CancelTracking();
            nsMenu?.PerformActionForItem(nsMenu.IndexOf(item).ToInt32());
        }

        void SetControlStates()
        {
            NSImage img;

            // Picks the icon from the current favorite state at a size of 18; it runs again after
            // every toggle.
            if (this.isFavorite)
            {
                img = (NSImage)ImageResources.GetSvgImage("Favorites", ImagePaletteType.Dark, 18);
            }
            else
            {
                img = (NSImage)ImageResources.GetSvgImage(@"Favorites2", ImagePaletteType.LightText, 18);
            }

            buttonFavorite.Image = img;
        }
        
        void UpdateFavoriteStatus(object sender, EventArgs e)
        {
            // Acts only when the item represents a repository model and the favorites list is
            // loaded; otherwise the click changes nothing, including the icon.
            if (item.RepresentedObject is Client.Scaffolds.RepositoryEntityModel repoModel && RepositoryManager.FavoritesRepositoriesList != null)
            {
                if (this.isFavorite)
                {
                    // Add and Remove change the loaded list in place.
                    RepositoryManager.FavoritesRepositoriesList.Remove(repoModel.IDString);
                }
                else
                {
                    RepositoryManager.FavoritesRepositoriesList.Add(repoModel.IDString);
                }

                // Saves the list before flipping the local flag, so the flag and icon match the
                // list as it was saved.
                RepositoryManager.SaveFavoriteRepositories();
                this.isFavorite = !this.isFavorite;
                SetControlStates();
            }
        }
    }
}
