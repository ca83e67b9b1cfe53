/*
 * Lets the user choose which vaults count as their default vaults. The constructor fetches every
 * repository once and keeps the incoming default IDs. AwakeFromNib sets up the header and two
 * extra checkbox-style buttons, then BuildTable fills the array controller with one
 * RepositoryWrapper per repository, checked when its ID is among the defaults. The two buttons
 * flip the IsAllowed flag on the displayed rows. When OK is accepted, the IDs of the checked rows
 * replace UserDefaultVaultIDs, and Release later detaches the button handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;

namespace Client
{
	/// <summary>
	/// View subclass registered under this name so the nib can create it; it adds nothing to
	/// BaseView.
	/// </summary>
	[Register ("SelectUserDefaultVaultView")]
	public class SelectUserDefaultVaultView : BaseView
	{
		public SelectUserDefaultVaultView (NativeHandle handle) : base (handle){}

		[Export ("initWithCoder:")]
		public SelectUserDefaultVaultView (NSCoder coder) : base (coder)
		{
		}
    }


	[Register ("SelectUserDefaultVaultViewController")]
	public class SelectUserDefaultVaultViewController : BaseViewController
    {
		/// <summary>
		/// Set once in the constructor, so BuildTable always shows the list fetched when the dialog
		/// was built, not a later one.
		/// </summary>
		readonly RepositoryEntity[] repositoryEntities;
		readonly NSButton butSelectAll = new NSButton();
		readonly NSButton butUnSelectAll = new NSButton();

		public SelectUserDefaultVaultViewController(NativeHandle handle) : base (handle) {}

	    [Export ("initWithCoder:")]
		public SelectUserDefaultVaultViewController (NSCoder coder) : base (coder)
		{
		}

		public SelectUserDefaultVaultViewController(ConnectionEngine engine, Guid[] userDefaultVaultIDs) : base(engine, "SelectUserDefaultVaultView", NSBundle.MainBundle)
		{
			// Repositories are fetched once, when the dialog is built; Item1 holds the entity
			// array.
			repositoryEntities = ConnectionManager.DataSource.Security.GetRepositories(true).Item1;
			// BuildTable calls Any on this array, so a null argument would throw when the nib
			// awakes.
			UserDefaultVaultIDs = userDefaultVaultIDs;
		}

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get {
				return new NSControl[]{butUnSelectAll, butSelectAll};
			}
		}

		/// <summary>
		/// Holds the incoming defaults until OK is accepted, then the checked IDs. For example,
		/// with A and B passed in, unchecking B and checking C gives A and C.
		/// </summary>
		public Guid[] UserDefaultVaultIDs { get; private set; }

		public new SelectUserDefaultVaultView View
		{
			get
			{
				return (SelectUserDefaultVaultView)base.View;
			}
		}

		[Outlet] HeaderView hvHeader { get; set; }
		[Outlet] NSArrayController acRepositories { get; set; }


		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			hvHeader.Title = UIResources.gbSelectUserDefaultVault;

			butUnSelectAll.Title = UIResources.butUnselectAll;
			butUnSelectAll.BezelStyle = NSBezelStyle.Rounded;
			butUnSelectAll.Bordered = true;
			butUnSelectAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			butUnSelectAll.SetButtonType(NSButtonType.Switch);
			butUnSelectAll.Activated += butUnSelectAll_Activated;

			butSelectAll.Title = UIResources.lblSelectAll;
			butSelectAll.BezelStyle = NSBezelStyle.Rounded;
			butSelectAll.Bordered = true;
			butSelectAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			butSelectAll.SetButtonType(NSButtonType.Switch);
			butSelectAll.Activated += butSelectAll_Activated;

			// BuildTable runs here rather than in the constructor because it writes to the
			// acRepositories outlet, which is only connected once the nib has loaded.
			BuildTable();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}
			// Only the arranged (currently displayed) objects are looked at, and the IDs of those
			// marked allowed become the result. Rows without a wrapper are skipped.
			var data = acRepositories.ArrangedObjects();
			var ids = new List<Guid> ();

			foreach (var d in data)
			{
				var re = d as RepositoryWrapper;
				if (re == null) continue;

				if (re.IsAllowed)
				{
					ids.Add (re.Repository.Repository.ID);
				}
			}

			// With no checked row this becomes an empty array, not null, so callers always get an
			// array back.
			UserDefaultVaultIDs = ids.ToArray ();
			return true;
		}

		public override bool Release()
		{
			// If the base refuses the release, the handlers stay attached and the buttons keep
			// working.
			if (!base.Release()) {
				return false;
			}
		
			butUnSelectAll.Activated -= butUnSelectAll_Activated;
			butSelectAll.Activated -= butSelectAll_Activated;

			return true;
		}

		void BuildTable()
		{
			var mainArray = new NSMutableArray ();
			foreach (var r in repositoryEntities)
			{
				// Each wrapper is a fresh object, so toggling IsAllowed only changes the dialog's
				// copy until OnBeforeOKClick reads it.
				var wrapper = new RepositoryWrapper (Engine, r);
				// A vault starts checked only if its ID is among the defaults passed in; IDs
				// matching no repository are simply dropped.
				wrapper.IsAllowed = UserDefaultVaultIDs.Any (id => id == wrapper.Repository.Repository.ID);

				mainArray.Add (wrapper);
			}

			acRepositories.Content = mainArray;
		}

		/// <summary>
		/// Select-all and unselect-all act only on the arranged objects, so rows hidden by a filter
		/// on the controller keep their state.
		/// </summary>
		void butSelectAll_Activated(object sender, EventArgs e)
		{
			var data = acRepositories.ArrangedObjects();
           
			foreach (var d in data)
			{
				var re = d as RepositoryWrapper;
				if (re == null) continue;
				re.IsAllowed = true;
			}
		}

		void butUnSelectAll_Activated(object sender, EventArgs e)
		{
			var data = acRepositories.ArrangedObjects ();

            foreach (var d in data) 
			{
				var re = d as RepositoryWrapper;
				if (re == null) 
					continue;
				
				re.IsAllowed = false;
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (acRepositories != null )
			{
				acRepositories.Dispose ();
				acRepositories = null;
			}

			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}
        }
	}       
}
