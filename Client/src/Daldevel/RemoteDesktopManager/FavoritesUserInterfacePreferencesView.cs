/*
 * Registered AppKit view for the favorites preferences page. It adds no behaviour and only
 * forwards the native-handle and initWithCoder: constructors to BaseView.
 */
using System;
using Foundation;
using AppKit;using Daldevel.RemoteDesktopManager.Managers;
using Client;
namespace Daldevel.RemoteDesktopManager
{
    [Register("FavoritesUserInterfacePreferencesView")]
    public partial class FavoritesUserInterfacePreferencesView : BaseView
    {
        
        public FavoritesUserInterfacePreferencesView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
		public FavoritesUserInterfacePreferencesView (NSCoder coder) : base (coder)
		{
		}

        

    }
}
