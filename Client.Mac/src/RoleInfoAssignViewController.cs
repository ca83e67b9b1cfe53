/*
 * Lets the user choose which users belong to a role. When the nib loads, it fetches the role's
 * assignments from the security manager and wraps each one in a RoleAssignmentModel. The models
 * are placed in an array controller sorted by FullDisplayName. The role's user-security ID is
 * shown in an extra read-only but selectable text field. Select all and unselect all set
 * membership on every listed non-administrator row, and OK passes the array fetched at load time
 * to UpdateRoleUsers.
 */
using AppKit;
using Client;
using Client.Interfaces;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RoleInfoAssignViewController")]
	public class RoleInfoAssignViewController : BaseViewController
	{
		/// <summary>
		/// Exposed through AdditionalDialogControls. It is not editable but stays selectable, so
		/// the upper-case ID can be selected and copied.
		/// </summary>
		readonly NSTextField cbTextField = new NSTextField();
		readonly ISecurityManager _manager;
		/// <summary>
		/// Filled once in AwakeFromNib and not reassigned, so OnBeforeOKClick sends the same
		/// objects the row models were built from.
		/// </summary>
		RoleAssignment[] _assignments;
		RoleEntityModel _roleModel;

		[Outlet]
		NSArrayController acValues { get; set; }

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		public override IEnumerable<NSControl> AdditionalDialogControls => new[] { cbTextField };

		[Export("model")]
		public RoleEntityModel Model {
			get { return _roleModel; }
			set { _roleModel = value; }
		}

		public RoleInfoAssignView View => (RoleInfoAssignView) base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.DashboardRolesLarge;
			hvHeaderView.Title = UIResources.FrmRoleInfoAssign_WizardTitle;

			cbTextField.Editable = false;
			cbTextField.Selectable = true;
			cbTextField.Bordered = false;
			cbTextField.DrawsBackground = false;
			// Model and its RoleEntity must be set before this runs. The IntPtr and coder
			// constructors leave Model and _manager null, so this line would throw for them.
			cbTextField.StringValue = Model.RoleEntity.UserSecurity.ID.ToString().ToUpper();
			cbTextField.SizeToFit();

			// ToArray enumerates the returned sequence once and keeps the result.
			_assignments = _manager.GetRoleAssignments(Model.RoleEntity.ID).ToArray();
			_assignments.ForEach(a =>
			{
				acValues.AddObject(new RoleAssignmentModel(a));
			});

			// Sorts rows ascending by the models' FullDisplayName key.
			acValues.SortDescriptors = new NSSortDescriptor[]
			{
				  new NSSortDescriptor("FullDisplayName", true)
			};
		}

		public override bool OnBeforeOKClick()
		{
			// The update runs before the base call, so it is sent even if the base then returns
			// false and the dialog doesn't accept.
			_manager.UpdateRoleUsers(Model.RoleEntity.ID, _assignments);

			return base.OnBeforeOKClick();
		}

		public RoleInfoAssignViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RoleInfoAssignViewController(NSCoder coder) : base(coder)
		{
		}

		public RoleInfoAssignViewController(
			RoleEntityModel roleEntityModel, 
			ISecurityManager manager
        ) : base
            (
				"RoleInfoAssignViewController",
				NSBundle.MainBundle
			)
		{
			Model = roleEntityModel;
			_manager = manager;
		}

		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
			if (acValues != null)
			{
				acValues.Dispose();
				acValues = null;
			}
		}


		[Action("butSelectAll_Click:")]
		void butSelectAll_Click(NSObject obj)
		{
			UpdateAssignments(true);
		}

		[Action("butUnselectAll_Click:")]
		void butUnselectAll_Click(NSObject obj)
		{
			UpdateAssignments(false);
		}

		void UpdateAssignments(bool isMember)
		{
			// ArrangedObjects holds the rows as the controller currently presents them, after
			// sorting.
			var objs = acValues.ArrangedObjects();

			if (objs == null || objs.Length == 0)
				return;

			// Administrator rows are skipped, so their membership stays as loaded, and OfType
			// ignores any other object type. For example, with three rows where the first is an
			// administrator, unselect all clears only the second and third.
			foreach (var item in objs.OfType<RoleAssignmentModel>().Where(a => !a.IsAdministrator))
			{
				item.IsMember = isMember;
			}
		}
	}
}
