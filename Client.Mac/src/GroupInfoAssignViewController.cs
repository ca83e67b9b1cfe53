/*
 * Shows one group's security assignments in a table and lets the user set view, add, edit and
 * delete rights on the selected rows. AwakeFromNib loads the assignments from the security
 * manager, wraps each one in an observed model and adds it to the array controller behind the
 * table. The three button actions then change the selected models. Observers keep the four flags
 * consistent with each other. On OK, the array loaded at startup is handed back to the security
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("GroupInfoAssignViewController")]
	public class GroupInfoAssignViewController : BaseViewController
	{
		/// <summary>
		/// Read-only but selectable label that holds the model's ID and is returned from
		/// AdditionalDialogControls.
		/// </summary>
		readonly NSTextField _lblId = new NSTextField();
		readonly ISecurityManager _securityManager;
		[Outlet]
		HeaderView hvHeaderView { get; set; }
		/// <summary>
		/// Filled in AwakeFromNib and sent to UpdateSecurityGroupUsers on OK, so OK relies on the
		/// view having awoken first.
		/// </summary>
		SecurityGroupAssignment[] _currentItems;
		[Outlet]
		NSTableView tvList { get; set; }
		[Outlet]
		NSArrayController acValues { get; set; }

		public GroupInfoAssignViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public GroupInfoAssignViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Only this constructor sets the security manager that AwakeFromNib and OnBeforeOKClick
		/// call.
		/// </summary>
		public GroupInfoAssignViewController(GroupInfoEntityModel groupInfoModel, ISecurityManager manager) : base("GroupInfoAssignView", NSBundle.MainBundle)
		{
			Model = groupInfoModel;
			_securityManager = manager;
		}

		#region Actions
		[Action("butAddRights_Click:")]
		void butAddRights_Click(NSObject sender)
		{
			UpdateSelectedItems(true, true, true, true);
		}

		[Action("butRemoveRights_Click:")]
		void butRemoveRights_Click(NSObject sender)
		{
			UpdateSelectedItems(false, false, false, false);
		}

		[Action("butViewOnly_Click:")]
		void butViewOnly_Click(NSObject sender)
		{
			UpdateSelectedItems(true, false, false, false);
		}
		#endregion

		#region Override Base Methods

		void DisposeControls()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
			
			if (tvList != null)
			{
				tvList.Dispose();
				tvList = null;
			}
			
			if (acValues != null)
			{
				acValues.Dispose();
				acValues = null;
			}
		}
		#endregion

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new []{ _lblId };
			}
		}

		[Export("model")]
		public GroupInfoEntityModel Model { get; set; }

		public new GroupInfoAssignView View { get { return (GroupInfoAssignView) base.View; } }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.DashboardSecurityGroupLarge;
			hvHeaderView.Title = UIResources.FrmGroupInfoAssign_WizardTitle;

			_lblId.Editable = false;
			_lblId.Selectable = true;
			_lblId.Bordered = false;
			_lblId.DrawsBackground = false;
			_lblId.StringValue = Model.ID;
			_lblId.SizeToFit();

			_currentItems = _securityManager.GetSecurityGroupAssignments(Model.GroupInfoEntity.ID).ToArray();
			_currentItems.ForEach(AddSelectItem);

			acValues.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("name", true) };
		}

		public override bool OnBeforeOKClick()
		{
			_securityManager.UpdateSecurityGroupUsers(Model.GroupInfoEntity.ID, _currentItems);
			return base.OnBeforeOKClick();
		}

		/// <summary>
		/// Writes the same four flags to each selected row except administrators, whose rights stay
		/// as they are; with no selection nothing changes. Example: View only on a row that holds
		/// all four rights leaves view on and clears add, edit and delete.
		/// </summary>
		private void UpdateSelectedItems(bool view, bool add, bool edit, bool delete)
		{
			var selectedObjects = acValues.SelectedObjects;
			if (selectedObjects == null || selectedObjects.Length == 0)
			{
				return;
			}

			foreach (var x in selectedObjects.OfType<SecurityGroupAssignmentModel>().Where(item => !item.IsAdministrator))
			{
				x.View = view;
				x.Add = add;
				x.Edit = edit;
				x.Delete = delete;
			}
		}

		/// <summary>
		/// Runs when add, edit or delete changes: turning any of them on forces view on. That write
		/// fires FixAssignationValues, which sees view on and does nothing, so the two observers do
		/// not loop.
		/// </summary>
		private void FixViewValue(string keyPath, NSObject ofObject, NSDictionary change)
		{
			var assignmentModel = ofObject as SecurityGroupAssignmentModel;
			if (assignmentModel != null && (
				(keyPath == "add" && assignmentModel.Add) ||
				(keyPath == "edit" && assignmentModel.Edit) ||
				(keyPath == "delete" && assignmentModel.Delete)))
			{
				assignmentModel.View = true;
			}
		}

		/// <summary>
		/// Runs when view changes: with view off, it clears add, edit and delete. Each clear fires
		/// FixViewValue, which ignores a flag that is false.
		/// </summary>
		private void FixAssignationValues(string keyPath, NSObject ofObject, NSDictionary change)
		{
			var assignmentModel = ofObject as SecurityGroupAssignmentModel;
			if (assignmentModel != null && assignmentModel.View == false)
			{
				assignmentModel.Add = false;
				assignmentModel.Edit = false;
				assignmentModel.Delete = false;
			}
		}

		/// <summary>
		/// Observers are attached before the model joins the array controller, so every change made
		/// through the table passes through them.
		/// </summary>
		private void AddSelectItem(SecurityGroupAssignment item)
		{
			var selectItem = new SecurityGroupAssignmentModel(item);
			ObservingHandler.StartObserving(selectItem, "view", NSKeyValueObservingOptions.New, FixAssignationValues);

			ObservingHandler.StartObserving(selectItem, "add", NSKeyValueObservingOptions.New, FixViewValue);
			ObservingHandler.StartObserving(selectItem, "edit", NSKeyValueObservingOptions.New, FixViewValue);
			ObservingHandler.StartObserving(selectItem, "delete", NSKeyValueObservingOptions.New, FixViewValue);

			acValues.AddObject(selectItem);
		}
	}
}
