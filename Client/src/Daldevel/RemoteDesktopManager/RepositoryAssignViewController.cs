/*
 * Lets the user edit which users or which roles belong to a repository, chosen by the userMode
 * flag. The code constructor stores the repository model, the flag and the security manager.
 * AwakeFromNib then fetches the matching assignments by the repository's ID, wraps each one for
 * the array controller and sorts the list by name. The select and unselect buttons change IsMember
 * on the listed entries. On OK, the same array fetched at load time is passed to the matching
 * update call.
 */
using System;

using Foundation;
using AppKit;
using System.Linq;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RepositoryAssignViewController")]
	public class RepositoryAssignViewController : BaseViewController
	{
		private readonly ISecurityManager manager;
		private readonly RepositoryEntityModel repository;
		private readonly bool userMode;
		private RepositoryAssignmentEntity[] roles;
		private NSArrayController arrayController;
		private HeaderView headerView;

		/// <summary>
		/// Built in code rather than from the nib; AwakeFromNib turns it into a borderless,
		/// read-only but selectable label showing the model ID.
		/// </summary>
		private NSTextField txtGroupAssignementID = new NSTextField();

		/// <summary>
		/// Hands the ID label to the base controller as an extra dialog control; each read builds a
		/// new array.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new[]
				{
					this.txtGroupAssignementID,
				};
			}
		}

		public new RepositoryAssignView View
		{
			get
			{
				return (RepositoryAssignView)base.View;
			}
		}

		/// <summary>
		/// Exported under the key "model" so nib bindings can reach the repository model through
		/// key-value coding.
		/// </summary>
		[Export("model")]
		private RepositoryEntityModel model
		{
			get
			{
				return this.repository;
			}
		}

		[Outlet]
		private NSArrayController acValues
		{
			get
			{
				return this.arrayController;
			}
			set
			{
				this.arrayController = value;
			}
		}

		[Outlet]
		private HeaderView hvHeaderView
		{
			get
			{
				return this.headerView;
			}
			set
			{
				this.headerView = value;
			}
		}

		#region Constructors

		public RepositoryAssignViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RepositoryAssignViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// This is the only constructor that sets the repository, mode and manager, and
		/// AwakeFromNib and OnBeforeOKClick need all three.
		/// </summary>
		public RepositoryAssignViewController(RepositoryEntityModel repository, bool userMode, ISecurityManager manager): base("RepositoryAssignView", NSBundle.MainBundle)
		{
			this.repository = repository;
			this.userMode = userMode;
			this.manager = manager;
		}

		#endregion

        public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeaderView.Image = ImageResources.DashboardRolesLarge;
			this.hvHeaderView.Title = UIResources.FrmRepositoryAssign_WizardTitle;

			this.txtGroupAssignementID.Editable = false;
			this.txtGroupAssignementID.Selectable = true;
			this.txtGroupAssignementID.Bordered = false;
			this.txtGroupAssignementID.DrawsBackground = false;

			this.txtGroupAssignementID.StringValue = this.model.ID.ToUpper();
			this.txtGroupAssignementID.SizeToFit();

			// When userMode is true the repository's users are loaded; when it is false its roles
			// are loaded.
			this.roles = this.userMode ? this.manager.GetRepositoryUsers(model.Repository.ID) : this.manager.GetRepositoryRoles(model.Repository.ID);

			this.roles.ForEach(x => this.acValues.AddObject(new RepositoryAssignmentEntityModel(x)));
			// Sorts the displayed entries ascending by their Name key.
			this.acValues.SortDescriptors = new[] { new NSSortDescriptor("Name", true) };
		}

        public override bool OnBeforeOKClick()
		{
			// If the base check fails, the method returns false before any update is sent.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (this.userMode)
				this.manager.UpdateRepositoryUsers(this.model.Repository.ID, this.roles);
			else
				this.manager.UpdateRepositoryRoles(this.model.Repository.ID, this.roles);

			return true;
		}

		private void ToggleDisplayedItem(bool activate)
		{
			// ArrangedObjects holds the entries as currently arranged for display. Administrators
			// are skipped, so their IsMember value never changes here: with five arranged entries,
			// one of them an administrator, four are updated.
			var res = this.acValues.ArrangedObjects();
			if (res != null && res.Length > 0)
			{
				foreach (RepositoryAssignmentEntityModel role in res.OfType<RepositoryAssignmentEntityModel>().Where(x => !x.IsAdministrator))
				{
					role.IsMember = activate;
				}	
			}
		}

		[Action("butSelectAllClick:")]
		private void butSelectAllClick(NSObject sender)
		{
			this.ToggleDisplayedItem(true);
		}

		[Action("butUnselectAllClick:")]
		private void butUnselectAllClick(NSObject sender)
		{
			this.ToggleDisplayedItem(false);
		}

		/// <summary>
		/// Disposes each outlet that is set and clears its reference.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.acValues != null)
			{
				this.acValues.Dispose();
				this.acValues = null;
			}

			if (this.hvHeaderView != null)
			{
				this.hvHeaderView.Dispose();
				this.hvHeaderView = null;
			}
		}
	}
}
