/*
 * A GTK window for granting data source rights to several users and groups in one go: the user
 * moves items from an available list to a selected list and ticks the rights to grant. The
 * constructor binds the builder widgets, pairs each check button with a right, loads both lists,
 * and wraps the available store in a filter and then a sort model, so its view shows only rows
 * flagged visible, sorted by name. Search text and the type combo both rerun FilterRoles, which
 * rewrites that visible flag on every store row. Row activation moves an item between the stores
 * and their backing lists. The handlers enable OK only when something is selected and at least one
 * right is ticked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using Client.Utils;

namespace Client.Windows
{
	public class BatchGrantDataSourcePermissionWindow : BaseGrantPermissionWindow
	{
		/// <summary>
		/// Column of the type combo's model that holds the PermissionFilterType value read by
		/// CurrentType.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;
		/// <summary>
		/// Indices into the rows appended by AddToList: 0 image, 1 name, 2 type label, 3
		/// description, 4 item, 5 visible flag; selected-list rows stop at column 4.
		/// </summary>
		private const int MODEL_NAME_COLUMN_ID = 1;
		private const int MODEL_ITEM_COLUMN_ID = 4;
		private const int MODEL_VISIBLE_COLUMN_ID = 5;

		[UI] private readonly Entry txtSearch = null;
		[UI] private readonly TreeView tvRolesList = null;
		[UI] private readonly TreeView tvSelectedRolesList = null;
		/// <summary>
		/// Its child model is storeRoles, as the iter conversion in OnRowActivated relies on.
		/// </summary>
		[UI] private readonly TreeModelFilter filteredModel = null;
		[UI] private readonly ListStore storeRoles = null;
		[UI] private readonly ListStore storeSelectedRoles = null;
		[UI] private readonly CheckButton chkImport = null;
		[UI] private readonly CheckButton chkExport = null;
		[UI] private readonly CheckButton chkAddInRoot = null;
		[UI] private readonly CheckButton chkRoot = null;
		[UI] private readonly CheckButton chkViewRecordings = null;
		[UI] private readonly CheckButton chkViewLogs = null;
		[UI] private readonly CheckButton chkReport = null;
		[UI] private readonly CheckButton chkViewDeleted = null;
		[UI] private readonly CheckButton chkViewServerLogs = null;
		[UI] private readonly CheckButton chkViewAdministrationLogs = null;
		[UI] private readonly CheckButton chkAllowCheckinOverride = null;
		[UI] private readonly CheckButton chkFlagAsClosed = null;
		[UI] private readonly CheckButton chkConsoleManagementTools = null;
		[UI] private readonly CheckButton chkMacroScriptTools = null;
		[UI] private readonly CheckButton chkMacroScriptToolsEntry = null;
		[UI] private readonly CheckButton chkRemoteTools = null;
		[UI] private readonly CheckButton chkWebManagementTools = null;
		[UI] private readonly CheckButton chkTemplate = null;
		[UI] private readonly CheckButton chkPasswordTemplate = null;
		[UI] private readonly CheckButton chkUser = null;
		[UI] private readonly CheckButton chkSecurityGroup = null;
		[UI] private readonly CheckButton chkVault = null;
		[UI] private readonly CheckButton chkRole = null;
		[UI] private readonly CheckButton chkLicense = null;
		[UI] private readonly CheckButton chkDataSourceSettings = null;
		[UI] private readonly ComboBox cbType = null;
		[UI] private readonly Button butOk = null;

		/// <summary>
		/// Sits above filteredModel, so an iter from tvRolesList must be converted twice to reach
		/// storeRoles.
		/// </summary>
		private readonly TreeModelSort sortedModel;
		private readonly TreeModelSort selectedSortedModel;

		public BatchGrantDataSourcePermissionWindow(BaseConnectionDataSource dataSource,
			List<Guid> excluded = null)
			: this(BuilderHelper.CreateBuilder(), dataSource, excluded)
		{ }

		/// <summary>
		/// Filled by RegisterCheckButton and read by GetRights to turn ticked boxes into rights.
		/// </summary>
		private readonly Dictionary<CheckButton, SecurityRoleDataSourceRight> checkButtons =
			new Dictionary<CheckButton, SecurityRoleDataSourceRight>();

		private BatchGrantDataSourcePermissionWindow(Gtk.Builder builder,
			BaseConnectionDataSource dataSource,
			List<Guid> excluded = null)
			: base(dataSource, builder.GetRawOwnedObject(nameof(BatchGrantDataSourcePermissionWindow)))
		{
			// Fills the [UI] fields and connects the handlers, so it must run before any widget is
			// touched.
			builder.Autoconnect(this);
			this.Translate();

			// buttons
			butOk.Sensitive = false;

			// permission tabs
			RegisterCheckButton(chkImport, SecurityRoleDataSourceRight.Import);
			RegisterCheckButton(chkExport, SecurityRoleDataSourceRight.Export);
			RegisterCheckButton(chkAddInRoot, SecurityRoleDataSourceRight.AddInRoot);
			RegisterCheckButton(chkRoot, SecurityRoleDataSourceRight.Root);
			RegisterCheckButton(chkViewRecordings, SecurityRoleDataSourceRight.ViewRecordings);
			RegisterCheckButton(chkViewLogs, SecurityRoleDataSourceRight.ViewLogsEntry);
			RegisterCheckButton(chkReport, SecurityRoleDataSourceRight.Report);
			RegisterCheckButton(chkViewDeleted, SecurityRoleDataSourceRight.ViewDeleted);
			RegisterCheckButton(chkViewServerLogs, SecurityRoleDataSourceRight.ViewServerLogs);
			RegisterCheckButton(chkViewAdministrationLogs, SecurityRoleDataSourceRight.ViewAdministrationLogs);
			RegisterCheckButton(chkAllowCheckinOverride, SecurityRoleDataSourceRight.AllowCheckinOverride);
			RegisterCheckButton(chkFlagAsClosed, SecurityRoleDataSourceRight.FlagAsClosed);
			RegisterCheckButton(chkConsoleManagementTools, SecurityRoleDataSourceRight.ConsoleManagementTools);
			RegisterCheckButton(chkMacroScriptTools, SecurityRoleDataSourceRight.MacroScriptTools);
			RegisterCheckButton(chkMacroScriptToolsEntry, SecurityRoleDataSourceRight.MacroScriptToolsEntry);
			RegisterCheckButton(chkRemoteTools, SecurityRoleDataSourceRight.RemoteTools);
			RegisterCheckButton(chkWebManagementTools, SecurityRoleDataSourceRight.WebManagementTools);
			RegisterCheckButton(chkTemplate, SecurityRoleDataSourceRight.TemplateCapabilities);
			RegisterCheckButton(chkPasswordTemplate, SecurityRoleDataSourceRight.PasswordTemplateCapabilities);
			RegisterCheckButton(chkUser, SecurityRoleDataSourceRight.User);
			RegisterCheckButton(chkSecurityGroup, SecurityRoleDataSourceRight.SecurityGroup);
			RegisterCheckButton(chkVault, SecurityRoleDataSourceRight.Vault);
			RegisterCheckButton(chkRole, SecurityRoleDataSourceRight.Role);
			RegisterCheckButton(chkLicense, SecurityRoleDataSourceRight.License);
			RegisterCheckButton(chkDataSourceSettings, SecurityRoleDataSourceRight.Datasource);

			FillLists(RolesList);

			// Done while the view still holds the builder's filter model; after the model is
			// replaced below, this type test would fail. Rows whose column 5 is false are then
			// hidden.
			if (tvRolesList.Model is TreeModelFilter filterTreeModel)
			{
				filterTreeModel.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
			}

			// Sorting wraps the filter, so only visible rows are sorted and shown.
			sortedModel = new(filteredModel);
			tvRolesList.Model = sortedModel;
			sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);
			selectedSortedModel = new(storeSelectedRoles);
			tvSelectedRolesList.Model = selectedSortedModel;
			selectedSortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

			// ToArray takes a copy because LoadList clears RolesList before re-adding; passing the
			// list itself would leave it empty.
			LoadList(RolesList.ToArray());
			LoadSelectedList(SelectedRolesList.ToArray());

			// A null result becomes an empty array, so the length test below is safe.
			var applications = Engine.DataSource.Context.User.GetApplications(true)?.ToArray() ?? Array.Empty<UserListItem>();

			// Applications is passed here only when the user has no applications; otherwise an
			// empty array is passed.
			cbType.PopulateLocalized(value => value == PermissionFilterType.All, applications.Length == 0 ? new[] { PermissionFilterType.Applications } : Array.Empty<PermissionFilterType>());
		}

		/// <summary>
		/// Recomputed from the check buttons on every read.
		/// </summary>
		public SecurityRoleDataSourceRight[] Rights => GetRights();

		/// <summary>
		/// Falls back to All when the combo has no active row.
		/// </summary>
		private PermissionFilterType CurrentType =>
			cbType.GetActiveIter(out var iter) ? (PermissionFilterType)cbType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : PermissionFilterType.All;

		/// <summary>
		/// Keeps RolesList and storeRoles in step. New rows start visible whatever the current
		/// filter, so callers that add while filtering must rerun FilterRoles.
		/// </summary>
		private void AddToList(UserRoleItem item)
		{
			RolesList.Add(item);
			storeRoles.AppendValues(item.Image, item.Name,
				item.IsRole ? UIResources.lblUserGroup : UIResources.lblUser, item.Description,
				item, true);
		}

		/// <summary>
		/// The selected store has no visible column, so rows get five values.
		/// </summary>
		private void AddToSelectedList(UserRoleItem item)
		{
			SelectedRolesList.Add(item);
			storeSelectedRoles.AppendValues(item.Image, item.Name,
				item.IsRole ? UIResources.lblUserGroup : UIResources.lblUser, item.Description, item);
		}

		/// <summary>
		/// Clears both the store and RolesList before adding; a null array leaves both empty.
		/// </summary>
		private void LoadList(UserRoleItem[] userListItems)
		{
			if (RolesList == null)
				return;

			storeRoles.Clear();
			RolesList.Clear();

			userListItems?.ForEach(AddToList);
		}

		/// <summary>
		/// Guards on the store rather than the list, then rebuilds both like LoadList.
		/// </summary>
		private void LoadSelectedList(UserRoleItem[] userSelectedListItems)
		{
			if (storeSelectedRoles == null)
				return;

			storeSelectedRoles.Clear();
			SelectedRolesList.Clear();

			userSelectedListItems?.ForEach(AddToSelectedList);
		}

		private void FilterRoles()
		{
			//We loop manually for performance
			storeRoles.Foreach((model, path, iter) =>
			{
				var item = (UserRoleItem)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);

				// Example: with Groups chosen, only items with IsRole pass; with Users, only items
				// that are neither role nor application pass.
				var filterType = CurrentType == PermissionFilterType.All ||
				                 (item.IsRole && CurrentType == PermissionFilterType.Groups) ||
				                 (item.IsApplication && CurrentType == PermissionFilterType.Applications) ||
				                 (!item.IsRole && !item.IsApplication && CurrentType == PermissionFilterType.Users);

				// Case-insensitive match on name, type name or description: "adm" matches "Admin".
				// Empty search text matches every row, since Contains of an empty string is true.
				var filterText =
					item.Name.Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) ||
					item.TypeName.Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase) ||
					item.Description.Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase);

				var visible = filterText && filterType;

				// Written to the store itself, and the filter model hides or shows the row from
				// this column; returning false lets Foreach visit every row.
				model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, visible);
				return false;
			});
		}

		private void OnFilterTextChanged(object sender, EventArgs args)
		{
			FilterRoles();
		}

		private void OnTypeChanged(object sender, EventArgs args)
		{
			FilterRoles();
		}

		private void OnCheckButton(object sender, EventArgs args)
		{
			// Same rule as after row activation: at least one selected item and at least one
			// ticked right.
			butOk.Sensitive = SelectedRolesList.Count > 0 && GetRights().Length > 0;
		}

		private void OnRowActivated(object sender, RowActivatedArgs args)
		{
			// The selection iter belongs to sortedModel and is converted through the filter to a
			// storeRoles iter.
			if (tvRolesList.Selection.GetSelected(out var model, out var treeIter))
			{
				var storeIter = filteredModel.ConvertIterToChildIter(sortedModel.ConvertIterToChildIter(treeIter));
				// The item is read before the row is removed, while treeIter is still valid.
				var selectedItem = (UserRoleItem)model.GetValue(treeIter, MODEL_ITEM_COLUMN_ID);
				var added = storeRoles.Remove(ref storeIter);
				RolesList.Remove(selectedItem);
				// Moves the item into the selected store and list after dropping it from both
				// available ones.
				AddToSelectedList(selectedItem);
			}

			butOk.Sensitive = SelectedRolesList.Count > 0 && GetRights().Length > 0;
		}

		private void OnSelectedRowActivated(object sender, RowActivatedArgs args)
		{
			if (tvSelectedRolesList.Selection.GetSelected(out var model, out var treeIter))
			{
				// The selected view has only a sort model, so one conversion reaches the store.
				var storeIter = selectedSortedModel.ConvertIterToChildIter(treeIter);
				var selectedItem = (UserRoleItem)model.GetValue(treeIter, MODEL_ITEM_COLUMN_ID);
				var added = storeSelectedRoles.Remove(ref storeIter);
				SelectedRolesList.Remove(selectedItem);
				// AddToList marks the returned row visible.
				AddToList(selectedItem);
			}

			// Reapplies the current search and type so the returned row is hidden if it does not
			// match.
			FilterRoles();
			butOk.Sensitive = SelectedRolesList.Count > 0 && GetRights().Length > 0;
		}

		private SecurityRoleDataSourceRight[] GetRights()
		{
			// Returns an empty array when no box is ticked, which keeps OK disabled.
			var rightList = new List<SecurityRoleDataSourceRight>();

			foreach (var kvp in checkButtons)
			{
				if (kvp.Key.Active)
					rightList.Add(kvp.Value);
			}

			return rightList.ToArray();
		}

		private void RegisterCheckButton(CheckButton chkButton, SecurityRoleDataSourceRight right)
		{
			// Labels the button from the right's localized enum text. Dictionary.Add throws if the
			// same button is registered twice.
			chkButton.Label = LocalizationManager.GetEnumText(right);
			checkButtons.Add(chkButton, right);
		}
	}
}
