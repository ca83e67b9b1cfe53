/*
 * Static handlers behind the connection-list commands, plus the checks that decide whether each
 * command is enabled. Each add, edit or pick action runs a modal sheet through
 * DialogHelper.RunSheetForController and continues only on the expected dialog result. Only then
 * does it write through ConnectionManager or FavoriteManager and refresh the view. The CanX
 * predicates combine the entry's type, external-repository and credential flags with
 * SecurityManager and SecurityRoleManager answers. Most handlers read the current selection from
 * an IConnectionSource, so they act on whatever that source reports at the moment of the call.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

using AppKit;
using CoreGraphics;
using Foundation;

using Client;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Utils;

using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class ActionManager
	{
		static bool _CanClose;
		static bool _IsClosing;

		static readonly NSSound _ImportSound = NSSound.FromName("Mail Sent");

		/// <summary>
		/// Plain read/write flag with no checks; the value is whatever the last caller assigned.
		/// </summary>
		public static bool CanClose
		{
			get { return _CanClose; }
			set { _CanClose = value; }
		}

		/// <summary>
		/// Outside callers can only read this; only code inside this class can assign it.
		/// </summary>
		public static bool IsClosing
		{
			get { return _IsClosing; }
			private set { _IsClosing = value; }
		}

		/// <summary>
		/// True only when the user is an administrator or the private vault is current, and a data
		/// source is loaded that reports SupportReports. A missing data source gives false instead
		/// of throwing.
		/// </summary>
		public static bool SupportPasswordAnalyzer
		{
			get
			{
				if (SecurityManager.IsAdministrator || PrivateConnectionManager.IsCurrent)
				{
					if (ConnectionManager.DataSource != null)
					{
						return ConnectionManager.DataSource.SupportReports;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Returns true when the entry, or every entry of a template group, was handed to
		/// ConnectionManager. A null entry, an unsupported type or a cancelled sheet returns false,
		/// and nothing is saved in those cases.
		/// </summary>
		public static bool AddConnection(Business.Connection connection, bool refresh, bool prompt = true, bool isInBatch = false)
		{
			if (connection == null)
			{
				return false;
			}

			if (!CheckTypeSupported(connection.ConnectionType))
			{
				return false;
			}

			// Template entries expand into several new entries instead of being saved themselves.
			if (connection.ConnectionType ==Daldevel.RemoteDesktopManager.ConnectionType.Template)
			{
				// Takes the first backslash segment of the first template member's group, so
				// "Servers\Web" gives "Servers". This line needs TemplateGroup to have at least
				// one element.
				var groupName = connection.TemplateGroup[0].Group.Split(new[] {"\\"}, StringSplitOptions.None)[0];
				var addFromTemplateGroupController = new AddFromTemplateGroupViewController(connection.TemplateName, groupName);
				if (DialogHelper.RunSheetForController(addFromTemplateGroupController) != DialogResult.OK)
					return false;

				var name = addFromTemplateGroupController.GroupName;

				foreach (var groupConnection in connection.TemplateGroup)
				{
					var con = groupConnection.Clone(false, true);
					// Only the first occurrence of the old root is replaced. With the root
					// "Servers" and the chosen name "Prod", "Servers\Web" becomes "Prod\Web", and
					// that path is then merged with the template entry's own group.
					con.Group = con.Group.ReplaceFirst(groupName, name);
					con.Group = Business.GroupTypeDescriptor.Merge(connection.Group, con.Group);

					TemplateManager.InitializeTemplateInstance(con, true);

					ConnectionManager.AddConnection(ConnectionManager.DataSource, con);
				}

				if (refresh)
				{
					SortAndReloadInView(connection);
				}

				return true;
			}

			// With prompt false the entry is saved as given, without the editor sheet and without
			// setting IsPrivate.
			if (prompt)
			{
				connection.IsPrivate = PrivateConnectionManager.IsCurrent;

				var controller = ViewControllerFactories.ConnectionView.CreateController(connection);

				var hostController = new ConnectionHostViewController(controller, connection, ConnectionOverrideMode.None, ConnectionEditMode.New, true);

				// The finally releases both controllers on every exit, including the early return
				// on cancel.
				try
				{
					hostController.ShowSidebar = true;
					if (DialogHelper.RunSheetForController(hostController) != DialogResult.OK)
					{
						return false;
					}
				}
				finally
				{
					hostController.Release();
					controller.Release();
				}
				
			}

			ConnectionManager.AddConnection(ConnectionManager.DataSource, connection);

			if (refresh)
			{
				SortAndReloadInView(connection);
			}

			return true;
		}

		/// <summary>
		/// QuickConn bypasses every dialog below. Other types may first ask whether to add a child
		/// of the selected entry, then show the add-item picker.
		/// </summary>
		public static void AddEntry(IConnectionSource source, AddConnectionType addType = AddConnectionType.None)
		{
			if (addType == AddConnectionType.QuickConn)
			{
				AddQuickConnection(source);
				return;
			}

			var isChild = false;
			var currentConnection = source.CurrentConnection;
			var currentGroup = source.CurrentGroup;

			// Group creation and session import never offer the child choice, even when a child
			// could be added.
			if (CanAddChild(source) && addType != AddConnectionType.CreateGroup && addType != AddConnectionType.ImportSession)
			{
				var result = DialogHelper.RunSheetForController(new NewItemTypeSelectionViewController {CurrentConnectionName = currentConnection.NameExpanded});

				// A None result continues with isChild still false. OK makes the new item a child,
				// and any other result aborts the whole add.
				if (result != DialogResult.None)
				{
					if (result == DialogResult.OK)
					{
						isChild = true;
					}
					else
					{
						return;
					}
				}
			}

			var addConnectionController = new AddConnectionViewController
			(
				new ConnectionItemListViewModel
				{
					ImportOnly = addType == AddConnectionType.ImportSession,
					IsChild = isChild,
					CanLoadDocumentTypes = !Daldevel.RemoteDesktopManager.Kernel.PrivateConnectionService.IsCurrent,
					AddOnly = true,
				}
			);

			if (DialogHelper.RunSheetForController(addConnectionController) == DialogResult.Cancel)
			{
				return;
			}
			var stop = false;
			// The whole list is fetched and added AddBatch times, so a batch of 3 adds each picked
			// item three times. Each copy still goes through its own editor sheet.
			for (var i = 0; i < addConnectionController.AddBatch; i++)
			{
				var connections = addConnectionController.GetList();

				// An empty list returns straight away, and the source is not notified of any
				// change.
				if (ArrayUtils.IsNullOrEmpty(connections))
				{
					return;
				}

				foreach (var connection in connections)
				{
					if (isChild)
					{
						// A child is added under the entry that was selected before the dialogs
						// opened. The method then returns without notifying the source.
						AddSubConnection(currentConnection, connection, true);
						return;
					}

					// Items with no group are placed in the group selected when the action began.
					if (string.IsNullOrEmpty(connection.Group))
					{
						connection.Group = currentGroup;
					}

					PrepareAddConnection(source, connection);

					// The first refused or cancelled add sets stop, which ends both the inner and
					// the outer loop. The source is still notified afterwards.
					if (!AddConnection(connection, true, true, addConnectionController.AddBatch > 1))
					{
						stop = true;
						break;
					}
				}

				if (stop)
				{
					break;
				}
			}

			source.NotifyCurrentConnectionListChanged();
		}

		public static void AddFromImport(IConnectionSource source)
		{
			AddEntry(source, AddConnectionType.ImportSession);
		}

		public static void AddLogComment() => AddLogComment(ConnectionManager.CurrentSource.CurrentConnection);

		/// <summary>
		/// The sheet opens with the start and end dates set to the current time. The comment is
		/// written to the data source log only when the user confirms.
		/// </summary>
		public static void AddLogComment(Business.Connection connection)
		{
			if (connection == null)
			{
				return;
			}

			var controller = new ConnectionLogCommentViewController();
			controller.LoadDataInControls(connection.NameFormatted, DateTime.Now, DateTime.Now);

			if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
			{
				return;
			}

			var info = new LogConnectionCommentInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, controller.Message);

			info.StartDateTime = controller.StartDate.ToDateTime();
			info.StartDateTimeUtc = controller.StartDate.ToDateTimeUtc();

			// The end time is left unset unless the user enabled an end date.
			if (controller.HasEndDate)
			{
				info.EndDateTime = controller.EndDate.ToDateTime();
				info.EndDateTimeUtc = controller.EndDate.ToDateTimeUtc();
			}

			info.Comment = controller.Notes;

			Daldevel.RemoteDesktopManager.Kernel.ConnectionService.DataSource.Log.LogConnectionComment(info);
		}
		
		/// <summary>
		/// Returns false for a null child or a cancelled sheet. On an expired data source it opens
		/// the license prompt instead and returns that prompt's result, without adding anything.
		/// </summary>
		public static bool AddSubConnection(Business.Connection parent, Business.Connection connection, bool refresh)
		{
			if (connection == null)
			{
				return false;
			}

			if (ConnectionManager.DataSource.IsExpired)
			{
				return global::RemoteDesktopManager.MainWindowController.EnterDataSourceLicense();
			}

			// Parent is set before the editor is built, so the editor can see where the child will
			// live.
			connection.Parent = parent;

			var controller = ViewControllerFactories.ConnectionView.CreateController(connection);

			var hostController = new ConnectionHostViewController(controller, connection, ConnectionOverrideMode.None, ConnectionEditMode.NewChild, true);

			try
			{
				hostController.ShowSidebar = true;

				if (DialogHelper.RunSheetForController(hostController) == DialogResult.Cancel)
				{
					return false;
				}

				// The child is stored by saving its parent, not by adding it to the data source as
				// a separate entry.
				parent.AddChild(connection);

				ConnectionManager.SaveConnection(ConnectionManager.DataSource, parent);

				if (refresh)
				{
					SortAndReloadInView(connection);
				}

				return true;
			}
			finally
			{
				hostController.Release();
				controller.Release();
			}
		}
		
		/// <summary>
		/// Does nothing when offline or when nothing is selected.
		/// </summary>
		public static void AddToLocalFavorite(IConnectionSource source)
		{
			if (OfflineManager.IsOffline)
			{
				return;
			}

			if (source == null || source.CurrentConnection == null)
			{
				return;
			}

			var folderPath = string.Empty;

			// The folder picker appears only when more than one favorite folder exists. Otherwise
			// folderPath stays empty.
			if (FavoriteManager.Folders.Length > 1)
			{
				var folderController = new SelectFavoriteFolderViewController();

				if (DialogHelper.RunSheetForController(folderController) != DialogResult.OK)
				{
					return;
				}

				folderPath = folderController.FolderName;
			}

			// A selected group is added as one favorite. Otherwise every selected entry is added
			// and its cached favorite status is cleared.
			if (source.IsGroupSelected)
			{
				FavoriteManager.AddToFavorite(source.CurrentGroupConnection, folderPath);
			}
			else
			{
				foreach (var connection in source.CurrentConnections)
				{
					FavoriteManager.AddToFavorite(connection, folderPath);
					connection.ClearFavoriteStatus();
				}
			}
		
			source.RefreshView(false);
			// Both the source and the main form's all-connections view are reloaded so they show
			// the new favorite state.
			GlobalManager.MainForm.LoadAllConnectionView(true);
		}

		public static void BeginRename(IConnectionSource source)
		{
			if (source == null)
			{
				return;
			}

			source.BeginRename();
		}

		/// <summary>
		/// Without an explicit list, credential entries are searched in the private vault when it
		/// is current, else in the data source. The dialog receives Clone(false) results rather
		/// than the found objects.
		/// </summary>
		public static Business.Connection BrowseCredentials(Business.Connection[] connections = null)
		{
			if (connections == null)
			{
				connections = PrivateConnectionManager.IsCurrent ? EngineCurrencyManager.PrivateVaultEngine.FindConnections(ConnectionContent.Credentials) : EngineCurrencyManager.DataSourceEngine.FindConnections(ConnectionContent.Credentials);
			}

			if (connections != null)
			{
				connections = connections.Select(newConnection => newConnection.Clone(false)).ToArray();
			}

			var controller = new CredentialSelectionViewController();
			controller.Credentials = connections;

			if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
			{
				return null;
			}

			var node = controller.SelectedNode;

			// A selected folder is resolved by following its first child down until a leaf is
			// reached. Having no selection, or a folder with no usable child, returns null.
			while (node == null || !node.Leaf)
			{
				node = node?.Nodes.Nodes[0] as TreeListNode;

				if (node == null)
				{
					return null;
				}
			}

			// The chosen leaf's Tag is returned as a connection, or null when the Tag holds
			// something else.
			return node.Tag as Business.Connection;
		}

		/// <summary>
		/// Lets the user pick a contact (from the private vault when it is current, else the data source); null when cancelled.
		/// </summary>
		public static Business.Connection BrowseContacts(Business.Connection[] connections = null)
		{
			connections ??= PrivateConnectionManager.IsCurrent ? EngineCurrencyManager.PrivateVaultEngine.FindConnections(ConnectionContent.Contacts) : EngineCurrencyManager.DataSourceEngine.FindConnections(ConnectionContent.Contacts);

			var controller = new CredentialSelectionViewController();
			controller.Credentials = connections;
			if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
			{
				return null;
			}

			// Unlike BrowseCredentials, a selected folder is not descended into, so anything but a
			// leaf gives null.
			return (controller.SelectedNode is { Leaf: true } node) ? node.Tag as Business.Connection : null;
		}

		public static void BrowseHelpTypingMacro()
		{
			TrackingManager.OpenUrl("https://newcenturycomputers.net/index.php?cat=RDM%20Lab&page=Macros");
		}

		/// <summary>
		/// Every condition must hold: sub-connections are supported, the user can edit the current
		/// entry, a single non-group, non-root entry is selected, and that entry is a session, data
		/// entry, contact or session script tool.
		/// </summary>
		public static bool CanAddChild(IConnectionSource source)
		{
			if (source == null)
			{
				return false;
			}

			return SubConnectionManager.IsSupported && SecurityManager.CanEdit(source.CurrentConnection).Result && !source.IsGroupSelected && !source.IsConnectionRootSelected && source.CurrentConnection != null && (ConnectionDefinitionManager.IsSessionType(source.CurrentConnection) || ConnectionDefinitionManager.IsDataEntryType(source.CurrentConnection) || ConnectionDefinitionManager.IsContactType(source.CurrentConnection) || ConnectionDefinitionManager.IsSessionScriptToolType(source.CurrentConnection));
		}

		public static bool CanCopyConnectionString(Business.Connection currentConnection)
		{
			if (currentConnection == null)
			{
				return false;
			}

			if (!Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.IsSupported(currentConnection) || !Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.SupportConnectionString(currentConnection))
			{
				return false;
			}

			// Passes when clipboard use is allowed on the entry, or when the password may be
			// revealed.
			return currentConnection.AllowClipboard || SecurityManager.AllowRevealPassword(currentConnection, false);
		}

		public static bool CanCopyDomain(Business.Connection currentConnection)
		{
			// Entries from an external repository, and entries whose credential link is the PAM
			// one, never allow copying.
			if (currentConnection == null || (currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == Daldevel.RemoteDesktopManager.Business.ConnectionGuid.CredPAM))
			{
				return false;
			}

			if (!Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.IsSupported(currentConnection))
			{
				return false;
			}

			var descriptor = CredentialTypeManager.Find(currentConnection);
			if (descriptor != null && !descriptor.SupportCopyCredentials)
			{
				return false;
			}

			if (SecurityRoleManager.CanExecute(currentConnection, false) != CanExecuteResult.Ok)
			{
				return false;
			}

			// A data entry qualifies only if it actually stores a domain or a web domain.
			if (currentConnection.ConnectionType == ConnectionType.DataEntry)
			{
				return !string.IsNullOrEmpty(currentConnection.DataEntry.Domain) || !string.IsNullOrEmpty(currentConnection.DataEntry.WebDomain);
			}

			// Types other than the three listed always pass here. Those three need clipboard
			// permission, edit rights or password-view rights.
			return (currentConnection.ConnectionType != ConnectionType.RDPConfigured && currentConnection.ConnectionType != ConnectionType.RemoteDesktopManager && currentConnection.ConnectionType != ConnectionType.RemoteDesktopManagerFree) || currentConnection.AllowClipboard ||
			       SecurityManager.CanEdit(currentConnection).Result || SecurityManager.CanViewPassword(currentConnection);
		}

		/// <summary>
		/// The result is decided by the last entry whose type qualifies, so later entries override
		/// earlier ones. It is false when no entry qualifies or the array is empty, and a null
		/// element would throw.
		/// </summary>
		public static bool CanCopyHostName(Business.Connection[] currentConnections)
		{
			if (currentConnections == null)
			{
				return false;
			}

			var can = false;

			foreach (var con in currentConnections)
			{
				if (con.ConnectionType != ConnectionType.DataEntry &&
				    con.ConnectionType != ConnectionType.RDPConfigured &&
				    con.ConnectionType != ConnectionType.Group &&
				    con.ConnectionType != ConnectionType.VMWare)
				{
					can = !con.IsExternalRepository;
				}
			}

			return can;
		}

		public static bool CanCopyHostName(Business.Connection currentConnection)
		{
			if (currentConnection == null)
			{
				return false;
			}

			if (currentConnection.ConnectionType == ConnectionType.DataEntry || currentConnection.ConnectionType == ConnectionType.RDPConfigured || currentConnection.ConnectionType == ConnectionType.Group || currentConnection.ConnectionType == ConnectionType.VMWare)
			{
				return false;
			}

			return !currentConnection.IsExternalRepository;
		}

		public static bool CanCopyPassword(Business.Connection currentConnection)
		{
			if (currentConnection == null || (currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == Daldevel.RemoteDesktopManager.Business.ConnectionGuid.CredPAM))
			{
				return false;
			}

			var descriptor = CredentialTypeManager.Find(currentConnection);
			if (descriptor != null)
			{
				if (!descriptor.SupportCopyCredentials)
				{
					return false;
				}
			}

			if (SecurityRoleManager.CanExecute(currentConnection, false) != CanExecuteResult.Ok)
			{
				return false;
			}

			// The data-entry sub-types are tested in a fixed order: web password, password, email,
			// Wi-Fi. An entry is judged only by the first one it matches.
			if (currentConnection.ConnectionType == ConnectionType.DataEntry)
			{
				var dataEntry = currentConnection.DataEntry;

				if (dataEntry.HasType(DataEntryConnectionType.WebPassword))
				{
					// A web password counts as present when it is stored directly or linked
					// through a credential or personal entry. Administrator-only passwords need an
					// administrator.
					return (SecurityManager.CanViewPassword(currentConnection) && (!string.IsNullOrEmpty(dataEntry.WebPassword) || !string.IsNullOrEmpty(dataEntry.CredentialConnectionID) || !string.IsNullOrEmpty(dataEntry.PersonalConnectionID)) && (!dataEntry.WebPasswordForAdministrator || SecurityManager.IsAdministrator));
				}
				if (dataEntry.HasType(DataEntryConnectionType.Password))
				{
					return SecurityManager.CanViewPassword(currentConnection) && !string.IsNullOrEmpty(dataEntry.Password) && (!dataEntry.PasswordForAdministrator || SecurityManager.IsAdministrator);
				}
				if (dataEntry.HasType(DataEntryConnectionType.Email))
				{
					return SecurityManager.CanViewPassword(currentConnection) && (!string.IsNullOrEmpty(dataEntry.EmailPOP3Password) || !string.IsNullOrEmpty(dataEntry.EmailIMAPPassword) || !string.IsNullOrEmpty(dataEntry.EmailSMTPPassword));
				}
				if (dataEntry.HasType(DataEntryConnectionType.WiFiSetting))
				{
					return SecurityManager.CanViewPassword(currentConnection) && (!string.IsNullOrEmpty(dataEntry.WifiWirelessNetworkPassword) || !string.IsNullOrEmpty(dataEntry.WifiBaseStationPassword));
				}
				return false;
			}

			return currentConnection.AllowClipboard || SecurityManager.CanViewPassword(currentConnection);
		}

		public static bool CanCopySerial(Business.Connection currentConnection)
		{
			if (currentConnection == null || currentConnection.IsExternalRepository)
			{
				return false;
			}

			if (!Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.IsSupported(currentConnection))
			{
				return false;
			}

			if (currentConnection.ConnectionType == ConnectionType.DataEntry)
			{
				var dataEntry = currentConnection.DataEntry;

				// Only license entries with a non-empty serial can copy. Every other data entry
				// returns false.
				if (dataEntry.HasType(DataEntryConnectionType.License))
				{
					return !string.IsNullOrEmpty(dataEntry.SoftwareSerial);
				}

				return false;
			}

			return currentConnection.AllowClipboard || SecurityManager.AllowRevealPassword(currentConnection, false);
		}

		public static bool CanCopyUrl(Business.Connection currentConnection)
		{
			if (currentConnection == null || currentConnection.IsExternalRepository)
			{
				return false;
			}

			if (!Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.IsSupported(currentConnection))
			{
				return false;
			}

			// Any supported entry that passed the checks above qualifies, except configured RDP
			// entries, groups and VMware entries.
			return currentConnection.ConnectionType != ConnectionType.RDPConfigured && currentConnection.ConnectionType != ConnectionType.Group && currentConnection.ConnectionType != ConnectionType.VMWare;
		}

		public static bool CanCopyUserName(Business.Connection currentConnection)
		{
			if (currentConnection == null || (currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == Daldevel.RemoteDesktopManager.Business.ConnectionGuid.CredPAM))
			{
				return false;
			}

			if (!Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.IsSupported(currentConnection))
			{
				return false;
			}

			var descriptor = CredentialTypeManager.Find(currentConnection);
			if (descriptor != null && !descriptor.SupportCopyCredentials)
			{
				return false;
			}

			// For data entries this checks only that the matching user name or email field is
			// filled; no role check is made here.
			if (currentConnection.ConnectionType == ConnectionType.DataEntry)
			{
				var dataEntry = currentConnection.DataEntry;

				if (dataEntry.HasType(DataEntryConnectionType.WebPassword))
				{
					return !string.IsNullOrEmpty(dataEntry.WebUserName);
				}
				if (dataEntry.HasType(DataEntryConnectionType.Password))
				{
					return !string.IsNullOrEmpty(dataEntry.UserName);
				}
				if (dataEntry.HasType(DataEntryConnectionType.Email))
				{
					return !string.IsNullOrEmpty(dataEntry.Email);
				}
				return false;
			}
			return (currentConnection.ConnectionType != ConnectionType.RDPConfigured && currentConnection.ConnectionType != ConnectionType.RemoteDesktopManager && currentConnection.ConnectionType != ConnectionType.RemoteDesktopManagerFree) ||
			       currentConnection.AllowClipboard || SecurityManager.CanEdit(currentConnection).Result || SecurityManager.CanViewPassword(currentConnection);
		}

		public static bool CanEdit(Business.Connection connection)
		{
			if (connection == null || connection.IsExternalRepository)
			{
				return false;
			}

			// Edit rights alone are not enough; the client must also be online or have a writable
			// offline cache.
			return SecurityManager.EnableEdit(connection) && OfflineManager.IsOnlineOrWritableOffline;
		}

		public static bool CanViewPassword(Business.Connection currentConnection)
		{
			if (currentConnection == null || currentConnection.IsExternalRepository)
			{
				return false;
			}

			var descriptor = CredentialTypeManager.Find(currentConnection);
			if (descriptor != null && !descriptor.SupportCopyCredentials)
			{
				return false;
			}

			if (currentConnection.ConnectionType == ConnectionType.DataEntry)
			{
				var dataEntry = currentConnection.DataEntry;

				// The role check runs before any stored-password test. A denial is logged at debug
				// level and returns false.
				if (!SecurityRoleManager.CanViewPassword(currentConnection))
				{
					LogManager.LogDebug("User does not have sufficient privileges to view password.");
					return false;
				}

				if (dataEntry.HasType(DataEntryConnectionType.WebPassword))
				{
					// A general view-password right wins outright. Without it, a stored password
					// is enough unless it is marked administrator-only, and then only an
					// administrator passes.
					if (SecurityManager.CanViewPassword(currentConnection))
					{
						return true;
					}
					if (!string.IsNullOrEmpty(dataEntry.WebPassword))
					{
						if (dataEntry.WebPasswordForAdministrator)
						{
							return SecurityManager.IsAdministrator;
						}
						return true;
					}
					return false;
				}
				if (dataEntry.HasType(DataEntryConnectionType.Password))
				{
					if (SecurityManager.CanViewPassword(currentConnection))
					{
						return true;
					}
					if (!string.IsNullOrEmpty(dataEntry.Password))
					{
						if (dataEntry.PasswordForAdministrator)
						{
							return SecurityManager.IsAdministrator;
						}
						return true;
					}
					return false;
				}
				// Email and Wi-Fi entries depend only on a password being stored, with no further
				// rights check.
				if (dataEntry.HasType(DataEntryConnectionType.Email))
				{
					return !string.IsNullOrEmpty(dataEntry.EmailPOP3Password) || !string.IsNullOrEmpty(dataEntry.EmailIMAPPassword) || !string.IsNullOrEmpty(dataEntry.EmailSMTPPassword);
				}
				if (dataEntry.HasType(DataEntryConnectionType.WiFiSetting))
				{
					return !string.IsNullOrEmpty(dataEntry.WifiWirelessNetworkPassword) || !string.IsNullOrEmpty(dataEntry.WifiBaseStationPassword);
				}
				return false;
			}

			return SecurityManager.CanViewPassword(currentConnection);
		}

		public static bool CanViewPasswordHistory(Business.Connection connection)
		{
			if (connection == null || connection.IsExternalRepository)
			{
				return false;
			}

			// A PasswordHistory setting of 0, or missing settings, switches history off for every
			// entry.
			if (EngineCurrencyManager.DataSourceEngine.DataSourceSettings == null || EngineCurrencyManager.DataSourceEngine.DataSourceSettings.PasswordHistory == 0)
			{
				return false;
			}

			// Entries that take their credentials from a linked entry, and groups, have no history
			// of their own.
			if (!string.IsNullOrEmpty(connection.CredentialConnectionID) || connection.ConnectionType == ConnectionType.Group)
			{
				return false;
			}

			if (connection.ConnectionType == ConnectionType.RDPConfigured)
			{
				// Configured RDP entries keep history only when their credentials are inherited or
				// set to none.
				if (connection.Credentials.CredentialType != CredentialResolverConnectionType.Inherit && connection.Credentials.CredentialType != CredentialResolverConnectionType.None)
					return false;
			}

			// Private entries skip the role check entirely.
			if (connection.IsPrivate)
			{
				return true;
			}

			return SecurityRoleManager.CanViewPasswordHistory(connection);
		}

		public static void ChangeCurrentRepository()
		{
			RepositoryManager.ChangeRepository(SelectRepository(RepositoryManager.Repository).ID);
		}
	}
}
