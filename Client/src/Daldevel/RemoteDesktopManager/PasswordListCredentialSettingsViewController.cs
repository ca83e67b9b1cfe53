/*
 * Edits the list of password entries stored on a connection's credentials, shown in a table with
 * add, remove and edit action buttons. m_PasswordListSelection holds the full working copy, filled
 * from the connection on load, shrunk by removals, and written back when OK is accepted.
 * m_PasswordList is the visible subset rebuilt from it by the text filter and, for
 * non-administrators, a role check, and the nested data source reads it row by row. Typing into
 * the filter restarts a 250 ms timer, so the list is refreshed only after a pause. ViewDidLoad
 * registers for sort-priority changes before loading the connection into the controls.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(PasswordListResolverConnectionTypeDescriptor))]
	[Register("PasswordListCredentialSettingsViewController")]
	public partial class PasswordListCredentialSettingsViewController : BaseSettingsViewController
	{
		#region Variables
		/// <summary>
		/// Working copy of every entry for the connection; it is never filtered, and on OK it
		/// becomes the saved list.
		/// </summary>
		private readonly List<PasswordListItem> m_PasswordListSelection = new List<PasswordListItem>();
		/// <summary>
		/// Rows the table shows, rebuilt by RefreshPasswordList; table row numbers index this list,
		/// not the working copy.
		/// </summary>
		private readonly List<PasswordListItem> m_PasswordList = new List<PasswordListItem>();
		private Connection m_connection;
		private bool m_EnableEdit;
		private bool m_EnableDelete;
		private string m_filter;
		/// <summary>
		/// Debounce interval in milliseconds: typing "adm" quickly restarts the timer three times,
		/// so one refresh runs 250 ms after the last key.
		/// </summary>
		private readonly Timer m_timerFilter = new Timer(250);
		#endregion Variables

		#region Constructors

		public PasswordListCredentialSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PasswordListCredentialSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public PasswordListCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "PasswordListCredentialSettingsView", NSBundle.MainBundle)
		{
		}

		#endregion Constructors

		#region Properties
		/// <summary>
		/// Unlike edit and delete, adding does not depend on a table selection.
		/// </summary>
		[Export("enableAdd")]
		public bool EnableAdd => IsEditable;

		[Export("enableEdit")]
		public bool EnableEdit
		{
			get => m_EnableEdit;
			set
			{
				// Bracketing the assignment with the KVO change calls is what lets the buttons'
				// "enabled" bindings pick up the new value.
				WillChangeValue("enableEdit");
				m_EnableEdit = value;
				DidChangeValue("enableEdit");
			}
		}

		public new PasswordListCredentialSettingsView View => (PasswordListCredentialSettingsView)base.View;

		[Export("enableDelete")]
		private bool EnableDelete
		{
			get => m_EnableDelete;
			set
			{
				WillChangeValue("enableDelete");
				m_EnableDelete = value;
				DidChangeValue("enableDelete");
			}
		}

		[Export("filter")]
		private string Filter
		{
			get => m_filter;
			set
			{
				WillChangeValue("filter");
				m_filter = value;
				// Stopping before starting resets the countdown to the full interval instead of
				// keeping the remaining time.
				m_timerFilter.Stop();
				m_timerFilter.Start();
				DidChangeValue("filter");
			}
		}

		#endregion Properties

		public override void LoadConnectionInControls(Connection connection)
		{
			m_connection = connection;

			if (connection.Credentials.PasswordList != null)
			{
				// Appends to whatever the list already holds; a null list on the connection leaves
				// it empty.
				m_PasswordListSelection.AddRange(connection.Credentials.PasswordList);
			}

			RefreshPasswordList();

			var addButton = abActions.AddActionButton(OnAddClicked, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd);
			var removeButton = abActions.AddActionButton(OnRemoveClicked, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
			var editButton = abActions.AddActionButton(OnEditClicked, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);

			// The buttons follow the exported keys, so setting EnableEdit or EnableDelete is
			// enough to enable or disable them.
			addButton.Bind("enabled", this, "enableAdd", ObjectHelper.NSDictionaryEmpty);
			removeButton.Bind("enabled", this, "enableDelete", ObjectHelper.NSDictionaryEmpty);
			editButton.Bind("enabled", this, "enableEdit", ObjectHelper.NSDictionaryEmpty);

			tvPasswordList.DataSource = new PasswordListDataSource(this);
			tvPasswordList.DoubleClick += OnEditClicked;
			m_timerFilter.Elapsed += OnTimerFilterEvent;

			tvPasswordList.SelectionDidChange += (sender, e) =>
			{
				UpdateUI();
			};

			UpdateUI();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// An empty list is saved as null rather than an empty array, the same case the load
			// step skips.
			ConnectionModel.Connection.Credentials.PasswordList = m_PasswordListSelection.Count < 1 ? null : m_PasswordListSelection.ToArray();
			return true;
		}

		public void RefreshPasswordList()
		{
			m_PasswordList.Clear();
			if (m_PasswordListSelection != null)
			{
				// The query is lazy, so FilterPredicate reads m_filter as it stands when Any and
				// AddRange enumerate it.
				var list = m_PasswordListSelection.Where(FilterPredicate);

				if (list.Any())
				{
					if (SecurityManager.IsAdministrator)
					{
						m_PasswordList.AddRange(list);
					}
					else
					{
						// An entry without roles is visible to everyone; otherwise the current
						// user must hold one of its roles.
						m_PasswordList.AddRange(list.Where(i => i.Roles == null || i.Roles.Length == 0 || SecurityRoleManager.UserHasRole(i.Roles, SecurityManager.UserInfoIDValue, SecurityManager.CurrentLoggedUserName)));
					}
				}
			}
			tvPasswordList.ReloadData();
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			// The Initial option asks KVO for a notification at registration as well as on each
			// later change of the sort priority.
			ObservingHandler.StartObserving(this, "selectedSortPriority", NSKeyValueObservingOptions.Initial, ReadAndSetList);
			LoadConnectionInControls(ConnectionModel.Connection);
		}

		private void OnRemoveClicked(object sender, EventArgs e)
		{
			// The selected row indexes the visible, filtered list, and the item is then looked up
			// by equality in the working copy.
			var pwd = m_PasswordList[(int)tvPasswordList.SelectedRow];
			

			var result = m_PasswordListSelection.Remove(pwd);
			ReadAndSetList();
			tvPasswordList.ReloadData();
		}

		/// <summary>
		/// Read the config and set the m_PasswordList list and refresh the list
		/// </summary>
		private void ReadAndSetList()
		{
			RefreshPasswordList();
			// Only the visible rows are sorted, after filtering, using the connection's stored
			// sort priority.
			var list = PasswordListHelper.SortPasswordListItems(m_PasswordList.ToArray(), (PasswordListSortPriority)ConnectionModel.Credentials.PasswordListSortPriority.Value);
			m_PasswordList.Clear();
			m_PasswordList.AddRange(list);
			tvPasswordList.ReloadData();
		}

		private void UpdateUI()
		{
			EnableEdit = tvPasswordList.SelectedRowCount > 0;
			// Removal also needs the settings to be editable; editing only needs a selection.
			EnableDelete = tvPasswordList.SelectedRowCount > 0 && IsEditable;
		}

		private class PasswordListDataSource : NSTableViewDataSource
		{
			private readonly PasswordListCredentialSettingsViewController m_controller;

			public PasswordListDataSource(PasswordListCredentialSettingsViewController controller)
			{
				m_controller = controller;
			}

			public override NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				var item = m_controller.m_PasswordList[(int)row];

				// The column's shared data cell is recoloured on each request: red when the entry
				// expires and its expiration is before the local current time.
				if (item.Expire && item.ExpirationDateTime != null && item.ExpirationDateTime < DateTime.Now)
				{
					((NSTextFieldCell)tableColumn.DataCell).TextColor = NSColor.Red;
				}
				else
				{
					((NSTextFieldCell)tableColumn.DataCell).TextColor = NSColor.ControlText;
				}

				string value = string.Empty;

				// A column with any other identifier gets an empty string.
				switch (tableColumn.Identifier)
				{
					case "host":
						value = item.Host;
						break;
					case "user":
						value = item.User;
						break;
					case "description":
						value = item.Description;
						break;
				}

				return new NSString(StringUtils.NullToEmpty(value));
			}

			public override nint GetRowCount(NSTableView tableView)
			{
				return m_controller.m_PasswordList.Count;
			}
		}

		private void OnTimerFilterEvent(object sender, ElapsedEventArgs e)
		{
			// Elapsed is raised on a thread-pool thread, so the refresh, which reloads the table
			// view, is passed to Kernel.UIService.Invoke.
			m_timerFilter.Stop();

			Kernel.UIService.Invoke(UpdateFilter);
		}

		private void UpdateFilter()
		{
			RefreshPasswordList();
		}

		private bool FilterPredicate(PasswordListItem i)
		{
			// Matching is case-insensitive and looks only at User and Description, not Host; for
			// example the filter "Adm" matches the user "admin".
			if (!string.IsNullOrEmpty(m_filter))
			{
				if (StringUtils.NullToEmpty(i.User).ToLower().Contains(m_filter.ToLower()) || StringUtils.NullToEmpty(i.Description).ToLower().Contains(m_filter.ToLower()))
				{
					return true;
				}
			}
			else
			{
				// An empty or null filter lets every entry through.
				return true;
			}

			return false;
		}
	}
}
