/*
 * Lets the user choose where a play list is saved and records the choice in Location. AwakeFromNib
 * titles the header, leaves the dialog host one button labelled Cancel, and moves the Private
 * Vault button onto the Shared button's frame when Shared is hidden. Each button handler stores
 * its location before closing the host, so Location is set once the dialog closes.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace  Daldevel.RemoteDesktopManager
{
	public enum PlayListSaveLocation
	{
		Dismissed, // Close/Cancel the dialog
		Shared,
		PrivateVault,
		// The names the play list commands switch on: the Local button records Dismissed.
		Local = Dismissed,
		Standalone = Shared,
		Private = PrivateVault
	}

	[Register("PlayListSaveLocationViewController")]
	public partial class PlayListSaveLocationViewController : BaseViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public PlayListSaveLocationViewController(nint handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		public PlayListSaveLocationViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public PlayListSaveLocationViewController() : base("PlayListSaveLocation", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties
        [Export("hidePrivateVault")]
		public bool HidePrivateVault
		{
            get
            {
				return !Kernel.PrivateConnectionService.IsSupported();
            }
		}

        [Export("hideShared")]
		bool HideShared
		{
            get
            {
			    // Hidden while a private connection is current or when EnableAdd(null, true)
			    // returns false.
			    if (PrivateConnectionManager.IsCurrent)
				    return true;

			    return !SecurityManager.EnableAdd(null, true);
            }
		}

		public PlayListSaveLocation Location { get; private set; }

		public new PlayListSaveLocationView View
		{
			get { return (PlayListSaveLocationView)base.View; }
		}
		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

		    headerView.Title = Properties.UIResources.FrmPlayListManager_WizardTitle;
            headerView.Image = Managers.ImageResources.RibbonPlayListLarge;

		    // Location keeps its default, 0 (Dismissed), if the dialog ends without a location
		    // button being clicked.
		    if (DialogHost != null)
		    {
		        DialogHost.CancelButton.Hidden = true;
	            DialogHost.OKButton.Title = Properties.UIResources.butCancel;
		    }

		    if (HideShared)
		        butPrivateVault.Frame = butShared.Frame;
		}

		partial void butLocalClick(Foundation.NSObject sender)
		{
			Location = PlayListSaveLocation.Dismissed;
			DialogHost?.Close();
		}

		partial void butPrivateVaultClick(Foundation.NSObject sender)
		{
			Location = PlayListSaveLocation.PrivateVault;
			DialogHost?.Close();

		}

		partial void butSharedClick(Foundation.NSObject sender)
		{
			Location = PlayListSaveLocation.Shared;
			DialogHost?.Close();
		}
	}
}
