/*
 * Shows a data source's security groups in a table and lets the user add, edit, remove, refresh
 * and assign rights to them. RefreshDataList loads the groups from SecurityManager, wraps each one
 * in a TableRowObject and replaces ListModel while carrying the prior selection over. AwakeFromNib
 * wires the action bar buttons, double-click editing and sorting by name. Add and edit open a
 * GroupInfoViewController sheet, save through SecurityManager, log the outcome and reload the
 * list; adding then selects the new group and opens the rights sheet.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SecurityManagementGroupsTabView")]
	public class SecurityManagementGroupsTabView : BaseView
	{
		public SecurityManagementGroupsTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SecurityManagementGroupsTabView(NSCoder coder) : base(coder)
		{
		}
		
		void RelaseDesigner()
		{
		}
	}
	
	[Register("SecurityManagementGroupsTabViewController")]
	public class SecurityManagementGroupsTabViewController : BaseSecurityManagementViewController
	{
		/// <summary>
		/// Wraps a group for the array controller; contentObject exposes the model so key paths
		/// that start with contentObject, such as the sort key, can reach it.
		/// </summary>
		class TableRowObject : NSObject
		{
			public TableRowObject(GroupInfoEntity group)
			{
				Group = new GroupInfoEntityModel(group);
			}
			
			[Export("contentObject")]
			public GroupInfoEntityModel ContentObject
			{
				get { return Group; }
			}

			public GroupInfoEntityModel Group { get; private set; }
		}
		
		#region outlets

		[Outlet]
		ActionBar abActions {
			get;
			set;
		}

		[Outlet]
		NSArrayController acList {
			get;
			set;
		}

		[Outlet]
		NSTableView tvList {
			get;
			set;
		}

		#endregion

		public SecurityManagementGroupsTabViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SecurityManagementGroupsTabViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the controller from the nib of this name in the main bundle, with the management
		/// controller as its parent.
		/// </summary>
		public SecurityManagementGroupsTabViewController(SecurityManagementViewController parent) : base("SecurityManagementGroupsTabViewController", NSBundle.MainBundle, parent)
		{
		}

		void RelaseDesigner()
		{
			if (acList != null)
			{
				acList.Dispose();
				acList = null;
			}

			if (tvList != null)
			{
				tvList.Dispose();
				tvList = null;
			}

			if (abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}

		}

		/// <summary>
		/// Hides the base View with a hard cast, which throws if the loaded view is not a
		/// SecurityManagementGroupsTabView.
		/// </summary>
		public new SecurityManagementGroupsTabView View { get { return (SecurityManagementGroupsTabView)base.View; } }
		
		protected override NSArrayController arrayList {
			get { return acList; }
		}

		protected override NSTableView tableViewList {
			get { return tvList; }
		}

		/// <summary>
		/// Returns the entity behind the first selected row, or null when there is no array
		/// controller, nothing is selected, or the row is not a TableRowObject. With several rows
		/// selected, only the first one counts.
		/// </summary>
		GroupInfoEntity SelectedGroup
		{
			get
			{
				if (arrayList == null || arrayList.SelectedObjects == null || arrayList.SelectedObjects.Length == 0)
				{
					return null;
				}
				
				var tableRowObject = arrayList.SelectedObjects[0] as TableRowObject;
				return tableRowObject != null ? tableRowObject.Group.GroupInfoEntity : null;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Double-clicking a row runs the same edit path as the Edit button.
			this.tvList.DoubleClick += HandleEditAction;

			var abtn = abActions.AddActionButton(new EventHandler(addGroup), NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAddSecurityGroup);
			var rbtn = abActions.AddActionButton(new EventHandler(removeGroup), NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
			// Remove, Edit and Assign take their enabled state from the array controller's
			// selection through HasSelectionTransformer; their handlers still return early when
			// SelectedGroup is null.
			rbtn.Bind(new NSString(AppkitConstants.NSEnabledBinding), this.acList, "selection", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

			var ebtn = abActions.AddActionButton(new EventHandler(HandleEditAction), NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);
			ebtn.Bind(new NSString(AppkitConstants.NSEnabledBinding), this.acList, "selection", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			
			var gbtn = abActions.AddActionButton(new EventHandler(HandleAssignRights), NSImage.ImageNamed("assign-32"), UIResources.butAssignRights_ToolTip);
			gbtn.Bind(new NSString(AppkitConstants.NSEnabledBinding), this.acList, "selection", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

			abActions.AddActionButton(new EventHandler(refresh), NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

			// Rows sort ascending by the key path through contentObject.
			this.arrayList.SortDescriptors = new NSSortDescriptor[]  { new NSSortDescriptor("contentObject.Group.name", true) } ;
			
			// set the default selection
			this.arrayList.SelectionIndex = 0;
		}

		public override void RefreshDataList(bool forceRefresh)
		{
			// forceRefresh resets the ConnectionManager cache before the groups are fetched; every
			// caller in this class passes true.
			if (forceRefresh)
			{
				ConnectionManager.ResetCache();
			}
			
			var allGroups = SecurityManager.GetAllGroupInfos();

			var listModel = new SimpleArrayModel
			{
				ContentArray = allGroups.Select(group => new TableRowObject(group)).ToNSMutableArray(),
			};

			// The new model takes the old model's selection indexes, and the array controller's
			// indexes are reapplied after ListModel is replaced. These indexes are positions, so
			// after an add or a delete the same index can land on a different group.
			if (ListModel != null)
			{
				listModel.SelectionIndexes = ListModel.SelectionIndexes;
			}

			NSIndexSet indexSet = null;
			if (arrayList != null)
			{
				indexSet = arrayList.SelectionIndexes;
			}

			ListModel = listModel;
			if (indexSet != null)
			{
				arrayList.SelectionIndexes = indexSet;
			}
			
			// The column bindings are rebuilt on every refresh: a 20-wide icon column, then name
			// and description columns bound to the "name" and "description" keys.
			ColumnBindings = new[]
			{
				new ImageColumnBinding
				{
					Name = "imgGroup",
					HeaderText = string.Empty,
					DataPropertyName = "imgGroup",
					Width = 20,
				},
				new ColumnBinding
				{
					Name = "clName",
					HeaderText = UIResources.gbName,
					DataPropertyName = "name",
					Width = 190,
				},
				new ColumnBinding
				{
					Name = "clDescription",
					HeaderText = UIResources.gbDescription,
					DataPropertyName = "description",
					Width = 300,
				}
			};
		}

		public override bool Release()
		{
			// The double-click handler is detached only when the base release succeeds; otherwise
			// false is returned and nothing is detached.
			if (!base.Release())
			{
				return false;
			}

			this.tvList.DoubleClick -= HandleEditAction;

			return true;
		}

		/// <summary>
		/// Wraps the selected entity itself, not a clone, in a new model and runs
		/// GroupInfoAssignViewController as a sheet on this window; returns quietly when nothing is
		/// selected.
		/// </summary>
		void HandleAssignRights()
		{
			var groupInfoEntity = this.SelectedGroup;
			if (groupInfoEntity == null)
			{
				return;
			}

			var model = new GroupInfoEntityModel(groupInfoEntity);
			var rightsView = new GroupInfoAssignViewController(model, this.SecurityManager);
			if (DialogHelper.RunSheetForController(rightsView, this.View.Window) == System.Windows.Forms.DialogResult.OK)
			{
				// refresh parent i.e. the list of user because the groups may have change for the user
				this.Parent.RefreshData();
			}
		}

		void addGroup(object sender, EventArgs e)
		{
			// An expired data source shows the subscription message and creates nothing.
			if (this.SecurityManager.IsDataSourceExpired)
			{
				Kernel.UIService.ShowExpiredSubscriptionMessage();
				return;
			}
			
			var newGroupInfo = new GroupInfoEntity();
			var view = new GroupInfoViewController(new GroupInfoEntityModel(newGroupInfo));
			var result = DialogHelper.RunSheetForController(view, this.View.Window);

			//The view is cancelled
			if (result != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			// save change to group
			var saveResult = this.SecurityManager.SaveGroupInfo(newGroupInfo);
			// The return value of ProcessSaveDataRowResult is not used, so the list is still
			// reloaded and a selection attempted after an Aborted save.
			this.ProcessSaveDataRowResult(newGroupInfo, saveResult);
			
			this.RefreshDataList(true);
			
			// select the new group
			var rowEntity = this.ListModel.ContentArray.ToManagedArray<TableRowObject>().FirstOrDefault(row => row.Group.GroupInfoEntity.ID == newGroupInfo.ID);
			if (rowEntity != null)
			{
				this.arrayList.SelectedObjects = new[] { rowEntity };
				this.HandleAssignRights();
			}
		}

		void HandleAssignRights(object sender, EventArgs e)
		{
			if (this.SelectedGroup == null)
			{
				return;
			}

			this.HandleAssignRights();
		}

		void removeGroup(object sender, EventArgs e)
		{
			var group = this.SelectedGroup;
			if (group == null)
			{
				return;
			}
			
			// The group is deleted only after OK on the warning alert that names it; it is logged
			// and the list reloaded only when DeleteGroupInfo returns true.
			var result = DialogHelper.RunAlertForWindow(this.View.Window, NSAlertStyle.Warning, string.Format(MsgResources.DoYouReallyWantToDeleteTheGroupX, group.Name), "Confirm", "Cancel");
			if (result != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			if (this.SecurityManager.DeleteGroupInfo(group.ID))
			{
				this.SecurityManager.LogGroupDeleted(group);
				this.RefreshDataList(true);
			}
		}

		void HandleEditAction(object sender, EventArgs e)
		{
			var entity = this.SelectedGroup;
			if (entity == null)
			{
				return;
			}

			// Edits a clone, so cancelling leaves the listed entity untouched; only Cancel stops
			// here, and any other result goes on to save.
			var edit = new GroupInfoViewController(new GroupInfoEntityModel((GroupInfoEntity)entity.Clone()));
			var result = DialogHelper.RunSheetForController(edit, this.View.Window);
			//The view is cancelled
			if (result == System.Windows.Forms.DialogResult.Cancel)
			{
				return;
			}

			var saveResult = this.SecurityManager.SaveGroupInfo(edit.Model.GroupInfoEntity);
			// Only Modified counts as success here; Created or Aborted shows the unable-to-save
			// error and skips the reload.
			if (saveResult == SaveDataRowResult.Modified)
			{
				this.SecurityManager.LogGroupEdited(edit.Model.GroupInfoEntity);
				this.RefreshDataList(true);
			}
			else
			{
				bool show = Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveGroup, false);
			}
		}

		void refresh(object sender, EventArgs e)
		{
			this.RefreshDataList(true);
		}

		/// <summary>
		/// Maps a save result to logging: Aborted shows an error and returns false, Created logs an
		/// add, Modified logs an edit, and any other value returns true without logging.
		/// </summary>
		bool ProcessSaveDataRowResult(GroupInfoEntity groupInfo, SaveDataRowResult saveResult)
		{
			switch (saveResult)
			{
				case SaveDataRowResult.Aborted:
					bool show = Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveGroup, false);
					return false;

				case SaveDataRowResult.Created:
					this.SecurityManager.LogGroupAdded(groupInfo);
					break;

				case SaveDataRowResult.Modified:
					this.SecurityManager.LogGroupEdited(groupInfo);
					break;
			}

			return true;
		}
	}
}
