/*
 * Shows permission sets in a Gtk tree, one row per set and one check or fail icon per right, and
 * lets the user add, edit and delete sets. The permissionSets list is the working copy: it is
 * filled once from generated defaults plus the sets stored in the data source's edit settings, and
 * the tree store is rebuilt from it. Each row also keeps the PermissionSet object itself in its
 * last column, so selection, sorting and removal all map rows back to that object. Generated
 * defaults are shown, but Edit and Delete are disabled for them and Save drops them.
 */
using Client.Helpers;
using Client.Views.SystemSettings;
using Client.Windows.Permissions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
	public class PermissionSetsSystemSettingsView : BaseSystemSettingsView
	{
		/// <summary>
		/// Column indices of storePermissionSets; they must follow the value order passed to
		/// AppendValues in AddPermissionSet. Columns 1 to 19 hold icons, and TREE_COL_VALUE holds
		/// the PermissionSet object that the sort functions, CurrentPermissionSet and
		/// RemovePermissionSet read.
		/// </summary>
		private const int TREE_COL_NAME						= 0;
		private const int TREE_COL_VIEW						= 1;
		private const int TREE_COL_ADD						= 2;
		private const int TREE_COL_EDIT						= 3;
		private const int TREE_COL_DELETE					= 4;
		private const int TREE_COL_MOVE						= 5;
		private const int TREE_COL_VIEW_PASSWORD			= 6;
		private const int TREE_COL_VIEW_SENSITIVE			= 7;
		private const int TREE_COL_EXECUTE					= 8;
		private const int TREE_COL_EDIT_PERMISSION			= 9;
		private const int TREE_COL_PASSWORD_HISTORY			= 10;
		private const int TREE_COL_ENTRY_HISTORY			= 11;
		private const int TREE_COL_VIEW_ATTACHMENT			= 12;
		private const int TREE_COL_ATTACHMENT				= 13;
		private const int TREE_COL_HANDBOOK					= 14;
		private const int TREE_COL_EDIT_HANDBOOK			= 15;
		private const int TREE_COL_DELETE_HANDBOOK			= 16;
		private const int TREE_COL_EDIT_ASSET				= 17;
		private const int TREE_COL_REMOTE_TOOLS				= 18;
		private const int TREE_COL_INVENTORY				= 19;
		private const int TREE_COL_VALUE					= 20;

		[Builder.Object] private readonly Button butEdit;
		[Builder.Object] private readonly Button butAdd;
		[Builder.Object] private readonly Button butDelete;
		[Builder.Object] private readonly TreeView tvPermissionSets;
		[Builder.Object] private readonly TreeStore storePermissionSets;
		/// <summary>
		/// Sorting wrapper over storePermissionSets; selected paths are resolved against this
		/// model, not the store, because sorted row order differs from insertion order.
		/// </summary>
		[Builder.Object] private readonly TreeModelSort sortedPermissionSets;

		[Builder.Object] private readonly TreeViewColumn colView;
		[Builder.Object] private readonly TreeViewColumn colAdd;
		[Builder.Object] private readonly TreeViewColumn colEdit;
		[Builder.Object] private readonly TreeViewColumn colDelete;
		[Builder.Object] private readonly TreeViewColumn colMove;
		[Builder.Object] private readonly TreeViewColumn colViewPassword;
		[Builder.Object] private readonly TreeViewColumn colViewSensitive;
		[Builder.Object] private readonly TreeViewColumn colConnectExecute;
		[Builder.Object] private readonly TreeViewColumn colEditPermission;
		[Builder.Object] private readonly TreeViewColumn colPasswordHistory;
		[Builder.Object] private readonly TreeViewColumn colEntryHistory;
		[Builder.Object] private readonly TreeViewColumn colViewAttachment;
		[Builder.Object] private readonly TreeViewColumn colAddEditDeleteAttachment;
		[Builder.Object] private readonly TreeViewColumn colViewHandbook;
		[Builder.Object] private readonly TreeViewColumn colEditHandbook;
		[Builder.Object] private readonly TreeViewColumn colDeleteHandbook;
		[Builder.Object] private readonly TreeViewColumn colEditAsset;
		[Builder.Object] private readonly TreeViewColumn colRemoteTools;
		[Builder.Object] private readonly TreeViewColumn colInventory;

		/// <summary>
		/// Holds generated defaults followed by stored sets; these are the same object references
		/// placed in TREE_COL_VALUE, which is how RemovePermissionSet finds a row.
		/// </summary>
		private readonly List<PermissionSet> permissionSets = new List<PermissionSet>();

		/// <summary>
		/// Creates a fresh builder and passes it to the private constructor, which looks up the
		/// view's root widget in it.
		/// </summary>
		public PermissionSetsSystemSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
		{
		}

		private PermissionSetsSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base((builder.GetRawOwnedObject("PermissionSetsSystemSettingsView")))
		{
			// Must run before the calls below, because they use the widget fields this binds from
			// the builder.
			builder.Autoconnect(this);
			this.Translate();
			CustomTranslate();
			// Loads from the edit settings copy returned by the data source; nothing is written
			// back until Save.
			LoadConnectionInControls(dataSource.GetEditDataSourceSettings());
		}

		/// <summary>
		/// Generated defaults are filtered out, so only user sets are stored;
		/// LoadConnectionInControls regenerates the defaults on every load. For example, 3 defaults
		/// and 2 user sets in the list give an array of 2. Always reports success.
		/// </summary>
		public override bool Save(DataSourceSettings dataSourceSettings)
		{
			dataSourceSettings.PermissionSets = permissionSets.Where(p => !PermissionSetManager.IsGeneratedDefaultPermissionSet(p.ID)).ToArray();
			return true;
		}

		/// <summary>
		/// Returns the object in the first selected row, or null when nothing is selected or the
		/// path does not resolve in the sorted model. Each read queries the selection again.
		/// </summary>
		private PermissionSet CurrentPermissionSet
		{
			get
			{
				var rows = tvPermissionSets.Selection.GetSelectedRows();

				if (rows.IsEmpty())
				{
					return null;
				}

				// Only the first selected path is used.
				var row = rows[0];

				if (row == null)
				{
					return null;
				}

				TreeIter iter;

				if (sortedPermissionSets.GetIter(out iter, row))
				{
					return (PermissionSet)sortedPermissionSets.GetValue(iter, TREE_COL_VALUE);
				}

				return null;
			}
		}

		/// <summary>
		/// Column titles come from the localized SecurityRoleRight names rather than the builder's
		/// translations; some columns use a right whose name differs from the column's, such as
		/// colEntryHistory with ConnectionHistory and colEditAsset with EditInformation.
		/// </summary>
		private void CustomTranslate()
		{
			colView.Title = LocalizationManager.GetEnumText(SecurityRoleRight.View);
			colAdd.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Add);
			colEdit.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Edit);
			colDelete.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Delete);
			colMove.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Move);
			colViewPassword.Title = LocalizationManager.GetEnumText(SecurityRoleRight.ViewPassword);
			colViewSensitive.Title = LocalizationManager.GetEnumText(SecurityRoleRight.ViewSensitiveInformation);
			colConnectExecute.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Execute);
			colEditPermission.Title = LocalizationManager.GetEnumText(SecurityRoleRight.EditSecurity);
			colPasswordHistory.Title = LocalizationManager.GetEnumText(SecurityRoleRight.PasswordHistory);
			colEntryHistory.Title = LocalizationManager.GetEnumText(SecurityRoleRight.ConnectionHistory);
			colViewAttachment.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Attachment);
			colAddEditDeleteAttachment.Title = LocalizationManager.GetEnumText(SecurityRoleRight.EditAttachment);
			colViewHandbook.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Handbook);
			colEditHandbook.Title = LocalizationManager.GetEnumText(SecurityRoleRight.EditHandbook);
			colDeleteHandbook.Title = LocalizationManager.GetEnumText(SecurityRoleRight.DeleteHandbook);
			colEditAsset.Title = LocalizationManager.GetEnumText(SecurityRoleRight.EditInformation);
			colRemoteTools.Title = LocalizationManager.GetEnumText(SecurityRoleRight.RemoteTools);
			colInventory.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Inventory);
		}

		/// <summary>
		/// With null settings the list stays empty and the tree and buttons are left as the builder
		/// created them.
		/// </summary>
		private void LoadConnectionInControls(DataSourceSettings dataSourceSettings)
		{
			if (dataSourceSettings == null)
			{
				return;
			}

			// Defaults go first, so before any sort they are the top rows, followed by the stored
			// sets in their saved order.
			permissionSets.AddRange(PermissionSetManager.GenerateDefaultPermissionSets());
			permissionSets.AddRange(dataSourceSettings.PermissionSets);

			RefreshTreeView();
			SetControlStates();
		}

		/// <summary>
		/// Sorts by name ascending by default and gives every right column a comparer. The
		/// comparers read the object in TREE_COL_VALUE rather than the icon, because pixbufs have
		/// no order.
		/// </summary>
		private void InitSort()
		{
			sortedPermissionSets.SetSortColumnId(TREE_COL_NAME, SortType.Ascending);

			sortedPermissionSets.SetSortFunc(TREE_COL_VIEW, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				// bool.CompareTo puts false before true, so an ascending sort lists sets lacking
				// the right first; for example, View false, true, false sorts as false, false,
				// true.
				return item1.View.CompareTo(item2.View);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_ADD, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);
				return item1.Add.CompareTo(item2.Add);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_ADD, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);
				return item1.Add.CompareTo(item2.Add);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_EDIT, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);
				return item1.Edit.CompareTo(item2.Edit);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_DELETE, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);
				return item1.Delete.CompareTo(item2.Delete);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_MOVE, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.Move.CompareTo(item2.Move);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_VIEW_PASSWORD, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.ViewPassword.CompareTo(item2.ViewPassword);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_VIEW_SENSITIVE, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.ViewSensitiveInformation.CompareTo(item2.ViewSensitiveInformation);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_EXECUTE, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.Execute.CompareTo(item2.Execute);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_EDIT_PERMISSION, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.EditSecurity.CompareTo(item2.EditSecurity);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_PASSWORD_HISTORY, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.PasswordHistory.CompareTo(item2.PasswordHistory);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_ENTRY_HISTORY, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.ConnectionHistory.CompareTo(item2.ConnectionHistory);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_VIEW_ATTACHMENT, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.Attachment.CompareTo(item2.Attachment);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_ATTACHMENT, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.EditAttachment.CompareTo(item2.EditAttachment);
			});
				
			sortedPermissionSets.SetSortFunc(TREE_COL_HANDBOOK, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.Handbook.CompareTo(item2.Handbook);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_EDIT_HANDBOOK, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.EditHandbook.CompareTo(item2.EditHandbook);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_DELETE_HANDBOOK, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.DeleteHandbook.CompareTo(item2.DeleteHandbook);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_EDIT_ASSET, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.EditInformation.CompareTo(item2.EditInformation);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_REMOTE_TOOLS, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.RemoteTools.CompareTo(item2.RemoteTools);
			});

			sortedPermissionSets.SetSortFunc(TREE_COL_INVENTORY, (model, iter1, iter2) => {
				var item1 = (PermissionSet)model.GetValue(iter1, TREE_COL_VALUE);
				var item2 = (PermissionSet)model.GetValue(iter2, TREE_COL_VALUE);

				return item1.Inventory.CompareTo(item2.Inventory);
			});

		}
		/// <summary>
		/// Clears the store and re-appends every set from the list, so each icon is recomputed from
		/// the objects' current values. AddPermissionSet finds each of these sets already in the
		/// list and does not add it again.
		/// </summary>
		private void RefreshTreeView()
		{
			storePermissionSets.Clear();

			foreach (var permissionSet in permissionSets)
			{
				AddPermissionSet(permissionSet);
			}
			// Reapplies the name sort and the column comparers after the rows are rebuilt.
			InitSort();
		}

		/// <summary>
		/// Edit and Delete are enabled only when a row is selected and it is not a generated
		/// default; the two checks are the same, so both buttons always share one state.
		/// </summary>
		private void SetControlStates()
		{
			if (CurrentPermissionSet == null)
			{
				butDelete.Sensitive = butEdit.Sensitive = false;
				return;
			}
			butEdit.Sensitive = !PermissionSetManager.IsGeneratedDefaultPermissionSet(CurrentPermissionSet.ID);
			butDelete.Sensitive = !PermissionSetManager.IsGeneratedDefaultPermissionSet(CurrentPermissionSet.ID);
		}

		/// <summary>
		/// Runs on every selection change, so the buttons track the selected row.
		/// </summary>
		private void OnSelectionChanged(object sender, EventArgs args)
		{
			SetControlStates();
		}

		private void OnAdd(object sender, EventArgs args)
		{
			// A new set gets a new GUID string as its ID, so it never matches a generated default.
			// The window is given the current list and true, while OnEdit passes false.
			var window = new EditPermissionSetWindow(new PermissionSet(Guid.NewGuid().ToString()), permissionSets, true);

			// Only on Ok is the set appended to the tree and the list; on any other response
			// nothing changes. The window is disposed in both cases.
			if (window.Run() == (int)ResponseType.Ok)
			{
				AddPermissionSet(window.CurrentPermissionSet);
				SetControlStates();
			}
			window.Dispose();
		}

		private void OnEdit(object sender, EventArgs args)
		{
			// Passes the selected object itself, not a copy. No row is added on Ok; the whole tree
			// is rebuilt, so changed rights show up in the icons.
			var window = new EditPermissionSetWindow(CurrentPermissionSet, permissionSets, false);

			if (window.Run() == (int)ResponseType.Ok)
			{
				RefreshTreeView();
			}
			window.Dispose();
		}

		/// <summary>
		/// Appends one row: the name, one icon per right (check when the flag is true, fail when
		/// false) in TREE_COL_VIEW to TREE_COL_INVENTORY order, then the object. Keeps the list in
		/// step with the store.
		/// </summary>
		private void AddPermissionSet(PermissionSet permissionSet)
		{
			storePermissionSets.AppendValues(permissionSet.Name,
				permissionSet.View ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.Add ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.Edit ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.Delete ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.Move ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.ViewPassword ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.ViewSensitiveInformation ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.Execute ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.EditSecurity ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.PasswordHistory ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.ConnectionHistory ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.Attachment ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.EditAttachment ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.Handbook ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.EditHandbook ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.DeleteHandbook ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.EditInformation ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.RemoteTools ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet.Inventory ? ImageResources.StatusCheckSmall.ToPixbuf() : ImageResources.StatusFailSmall.ToPixbuf(),
				permissionSet
			);

			// Guards against a second list entry when RefreshTreeView re-adds sets that are
			// already listed; the test uses List.Contains and so the type's Equals.
			if (!permissionSets.Contains(permissionSet))
			{
				permissionSets.Add(permissionSet);
			}
		}

		/// <summary>
		/// Finds the store row holding this exact object, removes it from the store, and then
		/// removes the object from the list.
		/// </summary>
		private void RemovePermissionSet(PermissionSet permissionSet)
		{
			TreeIter toRemove = TreeIter.Zero;

			// Walks the unsorted store, so the iter found is valid for storePermissionSets.Remove.
			storePermissionSets.Foreach((model, path, iter) =>
			{
				var perm = model.GetValue(iter, TREE_COL_VALUE) as PermissionSet;

				// Casting both sides to object forces a reference comparison, so only the row
				// holding this very instance matches, not another set that only compares equal to
				// it.
				if (perm != null && (object)perm == (object)permissionSet)
				{
					toRemove = iter;
					// Returning true stops the walk at the first match.
					return true;
				}

				return false;
			});

			storePermissionSets.Remove(ref toRemove);

			// List.Remove uses Equals and removes the first equal entry.
			permissionSets.Remove(permissionSet);
		}

		/// <summary>
		/// Deletes the selected set after a yes/no confirmation that shows its name. The Delete
		/// button is disabled for generated defaults, so this normally handles only user sets.
		/// </summary>
		private void OnDelete(object sender, EventArgs args)
		{
			if (CurrentPermissionSet == null)
			{
				return;
			}

			if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteX, CurrentPermissionSet.Name)))
			{
				RemovePermissionSet(CurrentPermissionSet);

				// Updates the buttons for whatever row is selected after the removal, or disables
				// them if no row is selected.
				SetControlStates();
			}
		}
	}
}
