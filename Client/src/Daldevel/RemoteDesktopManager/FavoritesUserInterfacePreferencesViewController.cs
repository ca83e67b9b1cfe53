/*
 * Preferences page controller for favorites. It is built either from a coder or from its nib name,
 * shows the system computer image as its icon, exposes its view under the concrete view type and
 * sets its localized title during initialization.
 */
using System;using System.Collections.Generic;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
namespace Daldevel.RemoteDesktopManager
{
    [Register("FavoritesUserInterfacePreferencesViewController")]
    public partial class FavoritesUserInterfacePreferencesViewController : BasePreferencesViewController
    {
        #region Constructor

        [Export("initWithCoder:")]
        public FavoritesUserInterfacePreferencesViewController(NSCoder coder):base(coder)
        {
        }

        /// <summary>
        /// Loads the nib whose name matches the class name.
        /// </summary>
        public FavoritesUserInterfacePreferencesViewController():base("FavoritesUserInterfacePreferencesViewController")
        {
        }

        #endregion

        #region Properties

        public override NSImage Icon
        {
            get
            {
                return NSImage.ImageNamed (AppkitConstants.NSImageNameComputer);
            }
        }

        /// <summary>
        /// An explicit cast, so an InvalidCastException is thrown if the loaded view is of any
        /// other type.
        /// </summary>
        public new FavoritesUserInterfacePreferencesView View => (FavoritesUserInterfacePreferencesView)base.View;

        #endregion

        #region Methods

        protected override void Initialize()
        {
            Title = UIResources.lblFavorites;
            base.Initialize();
        }

        #endregion
    }
}
