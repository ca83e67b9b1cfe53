/*
 * Edits a connection's list of password entries in a table with Add, Remove and Edit buttons.
 * _passwordList holds every entry, while _filteredPasswordList is the sorted and filtered subset
 * that the table shows and that row indexes refer to. Typing a filter restarts a 250 ms timer, and
 * the list is rebuilt on the UI thread when it fires, so a burst of keystrokes gives one refresh.
 * Entries are edited in a PasswordListItemViewController sheet and then re-sorted by the
 * connection's sort priority. OnBeforeOKClick writes the full list back to the connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;
using Client.Localization;
using Daldevel.Mac;
using Daldevel.Utils;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.DotNet;
using System.Timers;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PasswordListCredentialSettingsViewController")]
	[EditorForTypeDescriptor(typeof(PasswordListResolverConnectionTypeDescriptor))]
	public partial class PasswordListCredentialSettingsViewController : BaseSettingsViewController
	{
		#region Members

		/// <summary>
		/// Debounce timer with a 250 ms interval; its Elapsed event runs on a thread-pool thread,
		/// which is why TimerElapsed invokes the refresh through the UI service.
		/// </summary>
		readonly System.Timers.Timer _timer = new System.Timers.Timer(250);
		/// <summary>
		/// Rows shown in the table; every selected-row index and every data-source row is looked up
		/// in this list, not in _passwordList.
		/// </summary>
		private readonly List<PasswordListItem> _filteredPasswordList = new List<PasswordListItem>();
		/// <summary>
		/// Every entry of the connection, including those hidden by the filter or by roles; this
		/// list is what OnBeforeOKClick saves.
		/// </summary>
		private readonly List<PasswordListItem> _passwordList = new List<PasswordListItem>();

		/// <summary>
		/// Connection handed to the item editor sheets in Add and Edit.
		/// </summary>
		private Connection _connection;

		private bool _enableDelete;

		private bool _enableEdit;

		private string _filter;

		#endregion

		#region Constructor

		public PasswordListCredentialSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PasswordListCredentialSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public PasswordListCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "PasswordListCredentialSettingsViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Bound to the Add button's Hidden binding through a negating transformer, so the value is
		/// used as "enabled".
		/// </summary>
		[Export("enableAdd")]
		public bool EnableAdd => IsEditable;

		/// <summary>
		/// Bound negated to the Edit button's Hidden; true whenever a row is selected, even when
		/// the settings are not editable, because Edit then opens the sheet read-only.
		/// </summary>
		[Export("enableEdit")]
		public bool EnableEdit
		{
			get
			{
				return _enableEdit;
			}
			set
			{
				WillChangeValue("enableEdit");
				_enableEdit = value;
				DidChangeValue("enableEdit");
			}
		}

		/// <summary>
		/// Bound negated to the Remove button's Hidden; true only when a row is selected and
		/// IsEditable is true.
		/// </summary>
		[Export("enableDelete")]
		private bool CanDelete
		{
			get
			{
				return _enableDelete;
			}
			set
			{
				WillChangeValue("enableDelete");
				_enableDelete = value;
				DidChangeValue("enableDelete");
			}
		}

		/// <summary>
		/// Each assignment stops and restarts the timer, so the refresh waits until 250 ms after
		/// the last change; three changes 100 ms apart give one refresh about 450 ms after the
		/// first.
		/// </summary>
		[Export("filter")]
		private string Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				WillChangeValue(nameof(Filter));
				_filter = value;
				_timer.Stop();
				_timer.Start();
				DidChangeValue(nameof(Filter));
			}
		}

		public new PasswordListCredentialSettingsView View => (PasswordListCredentialSettingsView)base.View;
		#endregion

		#region Methods

		/// <summary>
		/// Appends the connection's entries to _passwordList, shows them, adds the three action
		/// buttons, binds their visibility and hooks up table and timer events; ViewDidLoad calls
		/// it.
		/// </summary>
		public override void LoadConnectionInControls(Connection connection)
		{
			_connection = connection;

			if (connection.Credentials.PasswordList != null)
			{
				_passwordList.AddRange(connection.Credentials.PasswordList);
			}

			// Fills the table through the filter and role check only; no sort is applied at this
			// point.
			RefreshPasswordList();

			NSButton butAdd = abActions.AddActionButton(Add_OnClick, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd);
			NSButton butRemove = abActions.AddActionButton(Remove_OnClick, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
			NSButton butEdit = abActions.AddActionButton(Edit_OnClick, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);


			// Each button's Hidden is bound to the negated flag, so a false flag hides the button
			// rather than disabling it.
			butAdd.Bind(new NSString(BaseView.BindingKeyHidden), this, "enableAdd", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			butRemove.Bind(new NSString(BaseView.BindingKeyHidden), this, "enableDelete", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			butEdit.Bind(new NSString(BaseView.BindingKeyHidden), this, "enableEdit", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

			// The data source keeps a reference to this controller and reads _filteredPasswordList
			// for every row it serves.
			tvPasswordList.DataSource = new MyNSTableViewDataSource(this);
			tvPasswordList.DoubleClick += Edit_OnClick;

            _timer.Elapsed += TimerElapsed;
            tvPasswordList.SelectionDidChange += PasswordsList_SelectedItemChanged;

            // Sets the initial Edit and Remove visibility before any selection event arrives.
            UpdateSelectionButtons();
        }

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			// The full list is saved, not the filtered view, and an empty list is stored as null.
			ConnectionModel.Connection.Credentials.PasswordList = _passwordList.Count < 1 ? null : _passwordList.ToArray();

			return true;
		}

		public void RefreshPasswordList()
		{
			_filteredPasswordList.Clear();

			if (_passwordList != null)
			{
				_filteredPasswordList.AddRange(GetVisibleItems(_passwordList));
			}

			tvPasswordList.ReloadData();
		}

		private IEnumerable<PasswordListItem> GetVisibleItems(IEnumerable<PasswordListItem> items)
		{
			// Matching is a case-insensitive substring test on User or Description; Host is not
			// searched. A null User or Description counts as empty.
			var tmp = items.Where(item => string.IsNullOrEmpty(Filter) || StringUtils.NullToEmpty(item.User).ToLower().Contains(Filter.ToLower()) || StringUtils.NullToEmpty(item.Description).ToLower().Contains(Filter.ToLower()));

			// Administrators skip the role check; anyone else sees an entry only when its Roles is
			// null or empty or UserHasRole returns true for the current user.
			if (SecurityManager.IsAdministrator)
			{
				return tmp.ToList();
			}

			return tmp.Where(m => m.Roles == null || m.Roles.Length == 0 || SecurityRoleManager.UserHasRole(m.Roles, SecurityManager.UserInfoIDValue, SecurityManager.CurrentLoggedUserName)).ToList();
		}

		#endregion

		#region Events
		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			// Re-sorts whenever the connection's sort priority changes; the Initial option also
			// asks for one callback when observing starts.
			ObservingHandler.StartObserving(this, "PasswordListSortPriority", NSKeyValueObservingOptions.Initial, delegate ()
			{
				SortItems();
			});

			LoadConnectionInControls(ConnectionModel.Connection);
		}

		void Add_OnClick(object sender, EventArgs e)
		{
			// Only an OK result from the sheet creates an entry; on cancel the sheet values are
			// discarded.
			using (var vcPasswordListItem = new PasswordListItemViewController(_connection) { })
			{
				if (vcPasswordListItem.RunSheetForController() == DialogResult.OK)
				{
					var passwordItem = new PasswordListItem();

					passwordItem.Host = vcPasswordListItem.Host;
					passwordItem.User = vcPasswordListItem.User;
					passwordItem.Domain = vcPasswordListItem.Domain;
					passwordItem.Password = vcPasswordListItem.Password;
					passwordItem.Expire = vcPasswordListItem.Expire;
					if (passwordItem.Expire)
					{
						passwordItem.ExpirationDateTime = vcPasswordListItem.PasswordExpiration.ToDateTime();
					}
					else
					{
						// An entry that does not expire still gets the current time as its
						// expiration rather than no value.
						passwordItem.ExpirationDateTime = DateTime.Now;
					}
					passwordItem.Description = vcPasswordListItem.Description;
					passwordItem.Roles = vcPasswordListItem.Roles;
					passwordItem.SortPriority = vcPasswordListItem.SortPriority;

					// The entry goes into the full list, and SortItems then rebuilds the visible
					// list through the filter and the role check, so a new entry that fails either
					// one does not appear.
					_passwordList.Add(passwordItem);

					SortItems();
					tvPasswordList.ReloadData();
				}
			}
		}

		void Remove_OnClick(object sender, EventArgs e)
		{
			// The selected row indexes the filtered list; that item is then removed from the full
			// list with List.Remove. Remove is hidden without a selection, so a valid row is
			// expected here.
			var passwordItem = _filteredPasswordList[(int) tvPasswordList.SelectedRow];

			bool isRemoved = _passwordList.Remove(passwordItem);

			SortItems();
			tvPasswordList.ReloadData();
		}

		void Edit_OnClick(object sender, EventArgs e)
		{
			// A double-click also lands here, so an empty selection has to be tolerated.
			if (tvPasswordList.SelectedRows.Count == 0)
				return;

			using (var vcPasswordListItem = new PasswordListItemViewController(_connection) { })
			{
				// When the settings are not editable the sheet still opens, read-only, so the
				// entry can be viewed.
				vcPasswordListItem.ReadOnly = !IsEditable;
				// The item object is shared by both lists, so the edits below update it in place
				// in the full list as well.
				var passwordItem = _filteredPasswordList[(int)tvPasswordList.SelectedRow];

				vcPasswordListItem.Host = passwordItem.Host;
				vcPasswordListItem.User = passwordItem.User;
				vcPasswordListItem.Domain = passwordItem.Domain;
				vcPasswordListItem.Password = passwordItem.Password;
				vcPasswordListItem.Expire = passwordItem.Expire;
				// A missing expiration is shown as the current time in the sheet.
				vcPasswordListItem.PasswordExpiration = passwordItem.ExpirationDateTime.HasValue ? passwordItem.ExpirationDateTime.Value.ToNSDate() : DateTime.Now.ToNSDate();
				vcPasswordListItem.Description = passwordItem.Description;
				vcPasswordListItem.Roles = passwordItem.Roles;
				vcPasswordListItem.SortPriority = passwordItem.SortPriority;

				if (vcPasswordListItem.RunSheetForController() == DialogResult.OK)
				{
					passwordItem.Host = vcPasswordListItem.Host;
					passwordItem.User = vcPasswordListItem.User;
					passwordItem.Domain = vcPasswordListItem.Domain;
					passwordItem.Password = vcPasswordListItem.Password;
					passwordItem.Expire = vcPasswordListItem.Expire;
					if (passwordItem.Expire)
					{
						passwordItem.ExpirationDateTime = vcPasswordListItem.PasswordExpiration.ToDateTime();
					}
					else
					{
						passwordItem.ExpirationDateTime = DateTime.Now;
					}
					passwordItem.Description = vcPasswordListItem.Description;
					passwordItem.Roles = vcPasswordListItem.Roles;
					passwordItem.SortPriority = vcPasswordListItem.SortPriority;

					// Re-sorted because the sort priority or the filtered fields may have changed.
					SortItems();
					tvPasswordList.ReloadData();
				}
			}
		}

        /// <summary>
        /// Sorts a copy of the full list (ToArray creates a new array) by the connection's sort
        /// priority and refilters it into the visible list; _passwordList itself keeps its
        /// insertion order.
        /// </summary>
        void SortItems()
        {
            var items = PasswordListHelper.SortPasswordListItems(_passwordList.ToArray(), (PasswordListSortPriority)ConnectionModel.Credentials.PasswordListSortPriority.Value);
            _filteredPasswordList.Clear();
            _filteredPasswordList.AddRange(GetVisibleItems(items));
            tvPasswordList.ReloadData();
        }

		void UpdateSelectionButtons()
		{
			// Edit is shown for any selection, while Remove also needs IsEditable.
			EnableEdit = (tvPasswordList.SelectedRowCount > 0);
			CanDelete = (tvPasswordList.SelectedRowCount > 0) ? IsEditable : false;
		}

        void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            _timer.Stop();
            // The refresh touches the table view, so it is marshalled off the timer thread through
            // the UI service.
            Kernel.UIService.Invoke(() => RefreshPasswordList());
        }

        void PasswordsList_SelectedItemChanged(object sender, EventArgs e)
        {
            UpdateSelectionButtons();
        }

        #endregion

        #region Sub classes

        /// <summary>
        /// Serves table cells from the parent's filtered list, choosing the field by column
        /// identifier.
        /// </summary>
        private class MyNSTableViewDataSource : NSTableViewDataSource
		{
			readonly PasswordListCredentialSettingsViewController _parent;

			public MyNSTableViewDataSource(PasswordListCredentialSettingsViewController parent)
			{
				_parent = parent;
			}

			public override NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				var item = _parent._filteredPasswordList[(int) row];
				// Expiring entries past their date are drawn red. The column's shared data cell
				// color is reset on each fetch, so other rows return to the normal text color.
				if (item.Expire && item.ExpirationDateTime.HasValue && item.ExpirationDateTime.Value < DateTime.Now)
				{
					((NSTextFieldCell)tableColumn.DataCell).TextColor = NSColor.Red;
				}
				else
				{
					((NSTextFieldCell)tableColumn.DataCell).TextColor = NSColor.ControlText;
				}

				var str = string.Empty;

				// Column_02 gives Host, Column_01 gives User and Column_06 gives Description; any
				// other column yields an empty string.
				switch (tableColumn.Identifier)
				{
					case "Column_02":
						str = item.Host;
						break;
					case "Column_01":
						str = item.User;
						break;
					case "Column_06":
						str = item.Description;
						break;
				}

				// A null field is returned as an empty string.
				return new NSString(StringUtils.NullToEmpty(str));
			}

			public override nint GetRowCount(NSTableView tableView)
			{
				// The row count follows the filtered list, which keeps it consistent with the
				// indexes used in GetObjectValue.
				return _parent._filteredPasswordList.Count;
			}
		}
        #endregion
    }
}
