/*
 * Lets the user pick any mix of security roles and users plus a set of rights, then exposes them
 * as Roles and Rights once OK is accepted. At nib load, sixteen checkboxes are tagged with their
 * right and observed, every role and user is wrapped in a BatchPermissionResult kept in _Results,
 * and the available array controller is filled with entries that are not selected and match the
 * search text. Entries move between the available and selected controllers by double-click, or by
 * dragging row indexes through the pasteboard. A change to any checkbox or to the selected list
 * re-checks whether OK may be enabled, and OnBeforeOKClick builds the final arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client
{
	[Register ("SecurityBatchPermissionsViewController")]
	public class SecurityBatchPermissionsViewController : BaseViewController
	{
		public SecurityBatchPermissionsViewController (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SecurityBatchPermissionsViewController (NSCoder coder) : base (coder)
		{
		}

		public SecurityBatchPermissionsViewController (ISecurityManager security) : base (nameof(SecurityBatchPermissionsViewController), NSBundle.MainBundle)
		{
			_security = security;
		}

		private readonly ISecurityManager _security;
		private string _searchText;
		/// <summary>
		/// Checkboxes registered by initializeChkButton; PopulateRights reads each one's Tag back
		/// into a right.
		/// </summary>
		private readonly List<NSButton> _access = new List<NSButton> ();
		/// <summary>
		/// Master list of every loaded role and user. RefreshData rebuilds acAvailables from it, so
		/// an entry is never lost even when the search filter hides it.
		/// </summary>
		private readonly List<BatchPermissionResult> _Results = new List<BatchPermissionResult> ();
		/// <summary>
		/// Used both as the pasteboard type written by WriteRows and as the only drag type both
		/// tables register for, so a table accepts drags only from these two tables.
		/// </summary>
		private readonly static string PasteboardItemType = "SecurityBatchPermissionsViewController";

		#region Public propertis
		public SecurityRoleRight[] Rights { get; private set; }

		public string[] Roles { get; private set; }

		public UserEntity[] Users { get; private set; }

		public new SecurityBatchPermissionsView View => (SecurityBatchPermissionsView) base.View;
		#endregion

		#region Properties
		/// <summary>
		/// Raises KVO notifications around the assignment so bound controls see the new value, then
		/// rebuilds the available list with the new filter.
		/// </summary>
		[Export("searchText")]
		string SearchText {
			get {
				return this._searchText;
			}
			set {
				this.WillChangeValue("searchText");
				this._searchText = value;
				this.DidChangeValue("searchText");
				this.RefreshData();
			}
		}
        #endregion

		#region Outlets
		[Outlet]
		NSArrayController acAvailables { get; set; }

		[Outlet]
		NSArrayController acSelected { get; set; }

		[Outlet]
		NSButton chkAdd { get; set; }

		[Outlet]
		NSButton chkConnectExecute { get; set; }

		[Outlet]
		NSButton chkDelete { get; set; }

		[Outlet]
		NSButton chkEdit { get; set; }

		[Outlet]
		NSButton chkEditAttachment { get; set; }

		[Outlet]
		NSButton chkEditDocumentation { get; set; }

		[Outlet]
		NSButton chkEditInformation { get; set; }

		[Outlet]
		NSButton chkEditPermissions { get; set; }

		[Outlet]
		NSButton chkEntryHistory { get; set; }

		[Outlet]
		NSButton chkInventory { get; set; }

		[Outlet]
		NSButton chkPasswordHistory { get; set; }

		[Outlet]
		NSButton chkRemoteTools { get; set; }

		[Outlet]
		NSButton chkView { get; set; }

		[Outlet]
		NSButton chkViewAttachment { get; set; }

		[Outlet]
		NSButton chkViewDocumentation { get; set; }

		[Outlet]
		NSButton chkViewPassword { get; set; }

		[Outlet]
		HeaderView hvHeader { get; set; }

		[Outlet]
		NSTableView tvSelected { get; set; }

		[Outlet]
		NSTableView tvUsersAndRoles { get; set; }
		#endregion


        public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            hvHeader.Title = UIResources.lblBatchGrantAccess;
            hvHeader.Image = ImageResources.DashboardRolesLarge;

			// Each call stores the right in the button's Tag; PopulateRights trusts that Tag, so
			// pairing a checkbox with another right would grant that other right.
			initializeChkButton(chkView, SecurityRoleRight.View);
			initializeChkButton(chkAdd, SecurityRoleRight.Add);
			initializeChkButton(chkEdit, SecurityRoleRight.Edit);
			initializeChkButton(chkDelete, SecurityRoleRight.Delete);
			initializeChkButton(chkViewPassword, SecurityRoleRight.ViewPassword);
			initializeChkButton(chkConnectExecute, SecurityRoleRight.ConnectExecute);
			initializeChkButton(chkEditPermissions, SecurityRoleRight.EditPermissions);
			initializeChkButton(chkEntryHistory, SecurityRoleRight.EntryHistory);
			initializeChkButton(chkPasswordHistory, SecurityRoleRight.PasswordHistory);
			initializeChkButton(chkViewAttachment, SecurityRoleRight.ViewAttachment);
			initializeChkButton(chkEditAttachment, SecurityRoleRight.EditAttachment);
			initializeChkButton(chkViewDocumentation, SecurityRoleRight.ViewDocumentation);
			initializeChkButton(chkEditDocumentation, SecurityRoleRight.EditDocumentation);
            initializeChkButton(chkEditInformation, SecurityRoleRight.EditInformation);
			initializeChkButton(chkRemoteTools, SecurityRoleRight.RemoteTools);
			initializeChkButton(chkInventory, SecurityRoleRight.Inventory);


			// PrepareData must run before RefreshData, because RefreshData builds acAvailables
			// only from _Results.
			PrepareData();
			PrepareHandlers();
			RefreshData();

			// Clears the selection that adding objects can leave in acAvailables, so no entry
			// starts selected.
			acAvailables.SelectionIndexes = new NSIndexSet();
		}


		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick()) return false;
			Roles = this.PopulateRole();
			Rights = this.PopulateRights();

			// Roles and Rights are assigned before this check, so after a rejected OK they still
			// hold the partial arrays.
			if (Roles.Count() < 1 || Rights.Count() < 1) return false;

			return true;
		}

		public override bool Release()
		{
			if (!base.Release()) return false;

			tvUsersAndRoles.DoubleClick -= TvUsersAvailable_DoubleClick;
			tvSelected.DoubleClick -= TvUsersAny_DoubleClick;
			tvUsersAndRoles.DataSource = null;
			tvSelected.DataSource = null;
			return true;
		}


        #region Private methodes

		private void PrepareHandlers() {
            this.tvUsersAndRoles.DoubleClick += this.TvUsersAvailable_DoubleClick;
            this.tvSelected.DoubleClick += this.TvUsersAny_DoubleClick;

            // Arguments are (controller, destination, source): a drop onto tvUsersAndRoles moves
            // entries from acSelected into acAvailables, and a drop onto tvSelected does the
            // reverse.
            this.tvUsersAndRoles.DataSource = new TableViewDataSource(this, acAvailables, acSelected);
            this.tvSelected.DataSource = new TableViewDataSource(this, acSelected, acAvailables);


            this.tvUsersAndRoles.RegisterForDraggedTypes(new string[] { SecurityBatchPermissionsViewController.PasteboardItemType });
            this.tvSelected.RegisterForDraggedTypes(new string[] { SecurityBatchPermissionsViewController.PasteboardItemType });


			// Observing arrangedObjects re-runs the OK check after every move into or out of the
			// selected list, whether by double-click or by drag.
			this.ObservingHandler.StartObserving(acSelected, "arrangedObjects", NSKeyValueObservingOptions.New, SecurityChange_Notification);

			// OK starts disabled because no entry is selected and every checkbox was just set to
			// Off.
			if (this.DialogHost != null)
				this.DialogHost.OKButton.Enabled = false;
		}

		private void RefreshData() {
			acAvailables.Clear();
			List<BatchPermissionResult> availables = new List<BatchPermissionResult>();

			
			List<BatchPermissionResult> selected = new List<BatchPermissionResult>();
			foreach (var e in acSelected.ArrangedObjects()) 
			{
				if (e is BatchPermissionResult result)
					selected.Add(result);
			}

			// Except relies on object equality. This works because the double-click and drop
			// handlers move the same BatchPermissionResult instances between the controllers.
			availables = _Results.Except(selected).ToList();
           

            // Case-insensitive substring match on name; for example, the search text "adm" keeps
            // an entry named "Administrators".
            if (!string.IsNullOrEmpty(_searchText)) {
				availables = availables.Where(e => e.name.ToLower().Contains(_searchText.ToLower())).ToList();
			}

			foreach(var a in availables)
				acAvailables.AddObject(a);
		}



        /// <summary>
        /// Moves entries directly without calling RefreshData. An entry moved back to the available
        /// list therefore shows even if it does not match the current search text.
        /// </summary>
        private void TvUsersAvailable_DoubleClick(object sender, EventArgs e)
        {
            if (acAvailables.SelectedObjects == null || acAvailables.SelectedObjects.Length == 0)
                return;

            foreach (NSObject item in acAvailables.SelectedObjects)
            {
                // Returns at the first object of another type, leaving the remaining selected
                // entries where they are.
                if (!(item is BatchPermissionResult result))
                    return;

                acAvailables.RemoveObject(result);
                acSelected.AddObject(result);
            }

        }

        private void TvUsersAny_DoubleClick(object sender, EventArgs e)
        {
            if (acSelected.SelectedObjects == null || acSelected.SelectedObjects.Length == 0)
                return;

            foreach (NSObject item in acSelected.SelectedObjects)
            {
                if (!(item is BatchPermissionResult result))
                    return;

                acSelected.RemoveObject(result);
                acAvailables.AddObject(result);
            }
        }


        private string[] PopulateRole()
		{
			List<string> roles = new List<string> ();

			NSObject[] arrayRole = acSelected.ArrangedObjects ();
			if (arrayRole == null || arrayRole.Length == 0) return new string[0];

			foreach (NSObject entry in arrayRole) {
				if (!(entry is BatchPermissionResult result)) continue;

                // User names get a trailing "-" so callers can tell them from role names; a user
                // entry named "user1" becomes "user1-".
                if (result.IsRole)
				{ roles.Add (result.name); }
				else
				{ roles.Add(result.name + "-"); }
			}

			return roles.ToArray ();
		}

		private SecurityRoleRight[] PopulateRights()
		{
			List<SecurityRoleRight> rights = new List<SecurityRoleRight>();
			foreach (NSButton access in _access)
			{
				if (access.State == NSCellStateValue.On)
				{
					// Reverses initializeChkButton's cast, turning the Tag back into the enum
					// value.
					var right = (SecurityRoleRight)(int)access.Tag;
					rights.Add(right);
				}
			}
			return rights.ToArray();
		}

		private void initializeChkButton(NSButton button, SecurityRoleRight right)
		{
			button.Tag = (nint)(int)right;
			button.Title = LocalizationManager.GetEnumText(right);
			button.State = NSCellStateValue.Off;
			// Watching the cell's state lets SecurityChange_Notification re-check the OK button on
			// every toggle.
			this.ObservingHandler.StartObserving(button.Cell, "state", NSKeyValueObservingOptions.New, SecurityChange_Notification);
			this._access.Add(button);
		}

		private void PrepareData()
		{
            RoleEntity[] roles;
            UserEntity[] users;
            // The injected manager is asked for roles with false, while the static fallback passes
            // true. Roles are added before users, which sets the order of _Results.
            if (_security != null)
            {
                roles = _security.GetAllRoles(false);
                users = _security.GetAllUsers(true);
            }
            else
            {
                roles = RoleManager.GetAllRoles(true);
                users = UserManager.GetAllUsers(true);
            }

            foreach (var role in roles)
                _Results.Add(new BatchPermissionResult(role));

            foreach(var user in users)
                _Results.Add(new BatchPermissionResult(user));
        }

        /// <summary>
        /// OK is enabled only when at least one right is checked and at least one role or user is
        /// selected, the same rule OnBeforeOKClick applies.
        /// </summary>
        private void SecurityChange_Notification(string keyPath, NSObject ofObj, NSDictionary change)
        {
            if (DialogHost != null)
                DialogHost.OKButton.Enabled = this.PopulateRights().Count() >= 1 && this.PopulateRole().Count() >= 1;
        }

		/// <summary>
		/// Disposes each outlet that is still set and nulls it.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (acAvailables != null) {
				acAvailables.Dispose ();
				acAvailables = null;
			}

			if (acSelected != null) {
				acSelected.Dispose ();
				acSelected = null;
			}

			if (chkAdd != null) {
				chkAdd.Dispose ();
				chkAdd = null;
			}

			if (chkConnectExecute != null) {
				chkConnectExecute.Dispose ();
				chkConnectExecute = null;
			}

			if (chkDelete != null) {
				chkDelete.Dispose ();
				chkDelete = null;
			}

			if (chkEdit != null) {
				chkEdit.Dispose ();
				chkEdit = null;
			}

			if (chkEditAttachment != null) {
				chkEditAttachment.Dispose ();
				chkEditAttachment = null;
			}

			if (chkEditDocumentation != null) {
				chkEditDocumentation.Dispose ();
				chkEditDocumentation = null;
			}

			if (chkEditInformation != null) {
				chkEditInformation.Dispose ();
				chkEditInformation = null;
			}

			if (chkEditPermissions != null) {
				chkEditPermissions.Dispose ();
				chkEditPermissions = null;
			}

			if (chkEntryHistory != null) {
				chkEntryHistory.Dispose ();
				chkEntryHistory = null;
			}

			if (chkInventory != null) {
				chkInventory.Dispose ();
				chkInventory = null;
			}

			if (chkPasswordHistory != null) {
				chkPasswordHistory.Dispose ();
				chkPasswordHistory = null;
			}

			if (chkRemoteTools != null) {
				chkRemoteTools.Dispose ();
				chkRemoteTools = null;
			}

			if (chkView != null) {
				chkView.Dispose ();
				chkView = null;
			}

			if (chkViewAttachment != null) {
				chkViewAttachment.Dispose ();
				chkViewAttachment = null;
			}

			if (chkViewDocumentation != null) {
				chkViewDocumentation.Dispose ();
				chkViewDocumentation = null;
			}

			if (chkViewPassword != null) {
				chkViewPassword.Dispose ();
				chkViewPassword = null;
			}

			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

			if (tvUsersAndRoles != null) {
				tvUsersAndRoles.Dispose ();
				tvUsersAndRoles = null;
			}

			if (tvSelected != null) {
				tvSelected.Dispose ();
				tvSelected = null;
			}
		}

        #endregion

		/// <summary>
		/// One selectable role or user. name, description and image are exported so table bindings
		/// can read them, and IsRole decides the role/user distinction used by image and
		/// PopulateRole.
		/// </summary>
		private class BatchPermissionResult : NSObject
		{
			private string _description;
			private string _name;

			public BatchPermissionResult(UserEntity entry)
			{
                key = entry.ID;
                _name = entry.Display;
                _description = entry.UserAccount.FullName;
                IsRole = false;

			}

			public BatchPermissionResult(RoleEntity entry)
			{
                key = entry.ID;
                _name = entry.Display;
                // For a role, the description is also taken from UserAccount.FullName.
                _description = entry.UserAccount.FullName;
                IsRole = true;
            }

			[Export("description")]
			public string description {
				get {
					return _description;
				}
				set {
					WillChangeValue("description");
					_description = value;
					DidChangeValue("description");
				}
			}

			[Export("image")]
			public NSImage image {
				get {
					// The icon is chosen only from IsRole, so roles and users are visually
					// distinct.
					return IsRole ? ImageResources.RibbonRolesSmall : ImageResources.RibbonUsersSmall;
				}
			}

			public bool IsRole { get; private set; }

			public Guid key { get; private set; }

			[Export("name")]
			public string name {
				get {
					return _name;
				}
				set {
					WillChangeValue("name");
					_name = value;
					DidChangeValue("name");
				}
			}
		}

		/// <summary>
		/// Drag-and-drop source and target for one table, with its own destination controller and
		/// the opposite table's controller as source.
		/// </summary>
		private class TableViewDataSource : NSTableViewDataSource
		{
            private readonly NSArrayController _source;
            private readonly NSArrayController _destination;
            private readonly SecurityBatchPermissionsViewController _controller;
			/// <summary>
			/// Static, so both instances share it: WriteRows records the dragged table's
			/// Identifier, and AcceptDrop compares it against the drop target.
			/// </summary>
			private static string pastIdentifier = string.Empty;
			public TableViewDataSource(SecurityBatchPermissionsViewController controller, NSArrayController destination, NSArrayController source)
			{
				this._controller = controller;
                this._source = source;
				this._destination = destination;
			}

            public override bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                var data = info.DraggingPasteboard.GetDataForType(PasteboardItemType);

                // A drop back onto the table the drag started from is refused. In that case
                // pastIdentifier is not reset here, and the next WriteRows overwrites it.
                if (pastIdentifier == tableView.Identifier)
                    return false;

                if (data == null)
                    return false;

                var rowIndexesFromPasteboard = NSKeyedUnarchiver.UnarchiveObject(data) as NSIndexSet;

                // The archived indexes are row positions in the source table, so selecting them in
                // _source recovers the dragged objects. For example, dragging rows 0 and 2 of
                // tvSelected selects those two entries in acSelected.
                _source.SelectionIndexes = rowIndexesFromPasteboard;


                NSObject[] selected = _source.SelectedObjects;
                NSObject[] all = _destination.ArrangedObjects();
                // Skips objects already present in the destination, so an entry cannot appear in
                // both lists or twice in one.
                NSObject[] result = selected.Except(all).ToArray();
                _source.Remove(result);
                foreach (var item in result)
                {
                    if (item is BatchPermissionResult r)
						_destination.AddObject(r);
                }

                // Reset only after a successful move, ready for the next drag.
                pastIdentifier = string.Empty;

                this._controller.tvSelected.ReloadData();
                this._controller.tvUsersAndRoles.ReloadData();

                return true;
            }

            public override NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                // Always proposes a move whatever the row or drop operation; AcceptDrop then
                // appends the entries instead of inserting them at the drop row.
                return NSDragOperation.Move;
            }

            public override bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard)
            {
                if (rowIndexes == null)
                    return false;

                // Only the row indexes go on the pasteboard, not the entries; AcceptDrop resolves
                // them against the source controller.
                var data = NSKeyedArchiver.ArchivedDataWithRootObject(rowIndexes);
                pboard.DeclareTypes(new string[] { PasteboardItemType }, this);
                if (!pboard.SetDataForType(data, PasteboardItemType))
                    return false;

                pastIdentifier = tableView.Identifier;

                return true;
            }

        }
	}
}
