/*
 * Runs an embedded Active Directory console: it connects to a directory over LDAP or LDAPS,
 * optionally tunnelled through a gateway WebSocket, then fills a container tree and an object list
 * from directory searches. Connect starts DoConnect on a worker thread; once it connects, reads
 * the root DSE and binds, the tree worker loads the top-level containers and the UI thread appends
 * them. Choosing a tree node or running a search sends a TreeIter or a string to the list worker,
 * which stores results in listObjects for the completion handler to show. Enable, disable, unlock,
 * password reset and delete write to the selected entry, log the action and then reload the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.ComponentModel;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Utils;
using Client.Helpers;
using Client.Windows.ActiveDirectory;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Embedded
{
	/// <summary>
	/// Holds one LDAP connection per view; every search and modification in this class goes through
	/// ldapConnection, so it must be set by DoConnect before any handler needs it.
	/// </summary>
	public class EmbeddedActiveDirectoryConsoleView : BaseEmbeddedView
	{
		/// <summary>
		/// Column indexes of storeActiveDirectory: LoadChildNodes appends an icon, the display name
		/// and the LDAPEntry in this order, so TV_AD_VALUE is where a container's entry is read
		/// back.
		/// </summary>
		const int TV_AD_IMAGE = 0;
		const int TV_AD_NAME = 1;
		const int TV_AD_VALUE = 2;
		/// <summary>
		/// Index of the ActiveDirectoryEntryObject in storeObjects: LoadListViewObjectsInTreeView
		/// appends twelve display values (0 to 11) and the object itself last, at 12.
		/// </summary>
		const int TV_OBJECTS_VALUE = 12;

		[UI] private readonly Menu menuNew = null;
		[UI] private readonly Button butBitLocker = null;
		[UI] private readonly Button butDelete = null;
		[UI] private readonly Button butDisable = null;
		[UI] private readonly Button butEnable = null;
		[UI] private readonly MenuButton butNew = null;
		[UI] private readonly MenuItem mnuNewGroup = null;
		[UI] private readonly MenuItem mnuNewUser = null;
		[UI] private readonly Button butProperties = null;
		[UI] private readonly Button butResetPassword = null;
		[UI] private readonly Button butUnlock = null;
		[UI] private readonly TreeStore storeActiveDirectory = null;
		[UI] private readonly ListStore storeObjects = null;
		[UI] private readonly TreeViewColumn colCommonName = null;
		[UI] private readonly TreeViewColumn colLastModified = null;
		[UI] private readonly TreeView tvActiveDirectory = null;
		[UI] private readonly TreeView tvObjects = null;
		[UI] private readonly SearchEntry txtSearch = null;

		/// <summary>
		/// Object classes that count as containers; the constructor folds them into
		/// filterContainers, which limits tree searches to these classes.
		/// </summary>
		private readonly string[] containers = IActiveDirectoryService.containers;
		private readonly string[] defaultAttributes;
		private readonly LDAPControl[] nameSortControls;
		private readonly LDAPFilter objectClassPresenceFilter;
		private readonly LDAPControl[] reverseDateSortControls;
		private readonly BackgroundWorker backgroundWorkerListViewObjects;
		private readonly BackgroundWorker backgroundWorkerTreeView;

		/// <summary>
		/// Default naming context of the domain, set at the end of DoConnect; searches given no
		/// explicit base use it.
		/// </summary>
		private string baseDN;
		private LDAPFilter filterContainers;
		private LDAPConnection ldapConnection;
		/// <summary>
		/// Result of the latest list search, written on the list worker thread by LoadObjects and
		/// read by the completion handler on the UI thread.
		/// </summary>
		private ActiveDirectoryEntryObject[] listObjects;
		/// <summary>
		/// Iterators of the fixed top-level tree nodes; Background_LoadListViewObjects compares the
		/// selected node against them to choose which search to run.
		/// </summary>
		private TreeIter nodeDisabled;
		private TreeIter nodeDomain;
		private TreeIter nodeLocked;
		private TreeIter nodeModified;
		private TreeIter nodePrinters;
		/// <summary>
		/// Top-level containers found by the tree worker and handed to LoadContainersInTreeView on
		/// the UI thread.
		/// </summary>
		private LDAPEntry[] rootEntries;
		private string userPrincipalName;

		public EmbeddedActiveDirectoryConsoleView(EmbeddedConnectionResult embeddedConnectionResult) : this(embeddedConnectionResult, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// Builds the widgets from the builder's "EmbeddedActiveDirectoryConsoleView" object, binds
		/// the [UI] fields with Autoconnect and then translates labels; Autoconnect must run first,
		/// or the fields used below are still null.
		/// </summary>
		private EmbeddedActiveDirectoryConsoleView(EmbeddedConnectionResult embeddedConnectionResult, Builder builder) : base(embeddedConnectionResult, builder.GetRawOwnedObject("EmbeddedActiveDirectoryConsoleView"))
		{
			builder.Autoconnect(this);
			this.Translate();
			menuNew.Translate();
			// The BitLocker button's label is set directly from a resource rather than through
			// Translate.
			butBitLocker.GetFirstChildOfType<Label>().Text = StaticResources.BitLocker;
			// Makes one objectClass equality test per container class and ORs them, so two classes
			// A and B give (|(objectClass=A)(objectClass=B)).
			List<LDAPFilter> filterList = new List<LDAPFilter>();
			foreach (string containerClass in containers)
			{
				filterList.Add(new LDAPFilter()
				{
					FilterType = LDAPFilterType.Equals,
					AttributeName = "objectClass",
					AttributeValue = containerClass
				});
			}

			filterContainers = new LDAPFilter()
			{
				FilterType = LDAPFilterType.Or,
				FilterComponents = filterList.ToArray()
			};
			// Clicking the clear icon, leaving the box and pressing Enter all start the same
			// search with the box's current text.
			txtSearch.IconRelease += OnSearchEditingDone;
			txtSearch.FocusOutEvent += OnSearchEditingDone;
			txtSearch.Activated += OnSearchEditingDone;
		}

		/// <summary>
		/// Markup tooltip naming the bound account, with the label coloured in the theme's blue;
		/// empty until LoadCurrentUser finds a principal name.
		/// </summary>
		public override string CustomTooltip
		{
			get
			{
				if (userPrincipalName == null) return string.Empty;
				string color = $"{ThemeManager.ColorBlue.R}, {ThemeManager.ColorBlue.G}, {ThemeManager.ColorBlue.B}";
				return $"<color={color}>{UIResources.lblUserPrincipalName}:</color> {userPrincipalName}";
			}
		}

		/// <summary>
		/// Entry behind the selected row of the object list, or null when nothing is selected or
		/// the row's column 12 does not hold an ActiveDirectoryEntryObject.
		/// </summary>
		private LDAPEntry SelectedEntry
		{
			get
			{
				return tvObjects.Selection.GetSelected(out TreeIter iter)
					? (tvObjects.Model.GetValue(iter, TV_OBJECTS_VALUE) as ActiveDirectoryEntryObject)?.Entry
					: null;
			}
		}

		/// <summary>
		/// Returns true at once while DoConnect runs on the thread pool; a later failure is
		/// reported through ShowFatalError, which closes the view.
		/// </summary>
		public override bool Connect()
		{
			base.Connect();
			Task.Run(() => DoConnect());
			return true;
		}

		/// <summary>
		/// A certificate is accepted when the application's validation passes; otherwise the user
		/// is prompted and the answer decides. The X509Certificate2 copy is disposed once the
		/// decision is made.
		/// </summary>
		private static bool SslCertificateCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslpolicyerrors)
		{
			using (X509Certificate2 certificate2 = new X509Certificate2(certificate))
			{
				return ApplicationManager.ValidateCertificate(certificate2, chain, false) || ApplicationManager.ShowCertificatePrompt(certificate2, chain);
			}
		}

		/// <summary>
		/// The worker's argument is either a tree node (TreeIter) or a search string, and the
		/// branch order sets the priority: a non-empty search string comes first, then the four
		/// fixed nodes, then an ordinary container.
		/// </summary>
		private void Background_LoadListViewObjects(object sender, DoWorkEventArgs e)
		{
			TreeIter selectedNode = TreeIter.Zero;
			// A string argument leaves selectedNode at TreeIter.Zero, so an empty search string
			// takes the last branch and lists the children of baseDN.
			switch (e.Argument)
			{
				case TreeIter iter:
					selectedNode = iter;
					break;
			}
			string searchTerm = e.Argument as string;
			if (!string.IsNullOrEmpty(searchTerm))
			{
				// A search term matches as a substring of displayName, cn, sAMAccountName or
				// UserPrincipalName, or through an anr equality; any one match is enough because
				// the five tests are ORed.
				LDAPFilter commonNameFilter = new LDAPFilter()
				{
					FilterType = LDAPFilterType.Substrings,
					AttributeName = "displayName",
					AttributeValue = searchTerm
				};
				LDAPFilter samAccountNameFilter = new LDAPFilter()
				{
					FilterType = LDAPFilterType.Substrings,
					AttributeName = "sAMAccountName",
					AttributeValue = searchTerm
				};
				LDAPFilter cnFilter = new LDAPFilter()
				{
					FilterType = LDAPFilterType.Substrings,
					AttributeName = "cn",
					AttributeValue = searchTerm
				};
				LDAPFilter userPrincipalNameFilter = new LDAPFilter()
				{
					FilterType = LDAPFilterType.Substrings,
					AttributeName = "UserPrincipalName",
					AttributeValue = searchTerm
				};
				LDAPFilter anrFilter = new LDAPFilter()
				{
					FilterType = LDAPFilterType.Equals,
					AttributeName = "anr",
					AttributeValue = searchTerm
				};
				LDAPFilter searchFilter = new LDAPFilter
				{
					FilterType = LDAPFilterType.Or,
					FilterComponents = new[] { commonNameFilter, cnFilter, samAccountNameFilter, userPrincipalNameFilter, anrFilter }
				};
				// A null base makes LoadObjects search under baseDN with its default subtree
				// scope, so a search covers the whole domain, capped at 1000 entries.
				LoadObjects(searchFilter, searchBaseDN: null, limit: 1000);
			}
			else if (selectedNode.Equals(nodeModified))
			{
				// Recently modified objects use the reverse-date sort controls and only the first
				// 100 results.
				LoadObjects(objectClassPresenceFilter, controls: reverseDateSortControls, limit: 100);
			}
			else if (selectedNode.Equals(nodeLocked))
			{
				LoadObjects(CreatedLockedUsersFilter(), controls: reverseDateSortControls, limit: 1000);
			}
			else if (selectedNode.Equals(nodeDisabled))
			{
				// Bitwise-AND match on userAccountControl with the value 2, using the matching
				// rule ID given, so entries with that bit set are returned.
				LDAPFilter disabledFilter = new LDAPFilter()
				{
					FilterType = LDAPFilterType.BitmaskAnd,
					AttributeName = "userAccountControl",
					MatchingRuleID = "1.2.840.113556.1.4.803",
					DNAttributes = true,
					AttributeValue = "2"
				};
				LoadObjects(disabledFilter, controls: reverseDateSortControls, limit: 1000);
			}
			else if (selectedNode.Equals(nodePrinters))
			{
				LoadObjects(new LDAPFilter()
				{
					FilterType = LDAPFilterType.Equals,
					AttributeName = "objectClass",
					AttributeValue = "printQueue"
				}, limit: 1000);
			}
			else
			{
				// A plain container lists only its direct children (OneLevel). The fixed nodes and
				// the domain node hold no LDAPEntry in column TV_AD_VALUE, so their lookup gives
				// null and the search falls back to baseDN.
				LoadObjects(objectClassPresenceFilter, LDAPScope.OneLevel, null, (selectedNode.Equals(TreeIter.Zero) ? null : storeActiveDirectory.GetValue(selectedNode, TV_AD_VALUE) as LDAPEntry)?.DistinguishedName ?? baseDN, 1000u);
			}
			// A cancel request is only checked after the search returns, and it marks the result
			// as cancelled so the completion handler leaves the list unchanged.
			if (backgroundWorkerListViewObjects.CancellationPending)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Runs when the list worker ends: the wait indicator is always hidden; an error clears the
		/// list before its message is shown, and a success shows listObjects. UI work is passed to
		/// ThreadManager.Invoke.
		/// </summary>
		private void Background_LoadListViewObjectsCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			UIManager.HideWaitProgress();
			if (e.Cancelled) return;
			if (e.Error != null)
			{
				ThreadManager.Invoke(() => { LoadListViewObjectsInTreeView(null); UIManager.ShowErrorMessage(e.Error.Message); });
				return;
			}
			ThreadManager.Invoke(() => { LoadListViewObjectsInTreeView(listObjects); });
		}

		/// <summary>
		/// Fetches only the first level of containers under baseDN on the worker thread, with the
		/// names needed for tree labels; deeper levels are fetched later by LoadChildNodes.
		/// </summary>
		private void Background_LoadTreeView(object sender, DoWorkEventArgs e)
		{
			// With no connection there is nothing to search, and rootEntries keeps its previous
			// value.
			if (ldapConnection == null) return;
			rootEntries = ldapConnection.Search(baseDN, LDAPScope.OneLevel, filterContainers, nameSortControls, 1000, new[] { "cn", "ou", "name" }).Entries;
			if (backgroundWorkerTreeView.CancellationPending)
				e.Cancel = true;
		}

		/// <summary>
		/// Tree nodes are appended on the UI thread after the worker finishes; a cancelled run
		/// appends nothing.
		/// </summary>
		private void Background_LoadTreeViewCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			UIManager.HideWaitProgress();
			if (e.Cancelled) return;
			ThreadManager.Invoke(LoadContainersInTreeView);
		}

		/// <summary>
		/// Builds a filter for person user objects whose lockoutTime is at or after the current UTC
		/// file time (100-nanosecond ticks) plus the connection's lockoutDuration. For example,
		/// with lockoutDuration at -18,000,000,000 ticks the threshold would be 30 minutes before
		/// now.
		/// </summary>
		private LDAPFilter CreatedLockedUsersFilter()
		{
			long lockoutTime = (DateTime.Now.ToFileTimeUtc() + ldapConnection.lockoutDuration);
			LDAPFilter lockedSearchFilter = new LDAPFilter
			{
				FilterType = LDAPFilterType.And,
				FilterComponents = new[]
				{
					new LDAPFilter()
					{
						FilterType = LDAPFilterType.Equals,
						AttributeName = "objectClass",
						AttributeValue = "user"
					},
					new LDAPFilter()
					{
						FilterType = LDAPFilterType.Equals,
						AttributeName = "objectCategory",
						AttributeValue = "person"
					},
					new LDAPFilter()
					{
						FilterType = LDAPFilterType.GreaterThanOrEqual,
						AttributeName = "lockoutTime",
						AttributeValue = lockoutTime.ToString()
					}
				}
			};
			return lockedSearchFilter;
		}

		/// <summary>
		/// Asks for confirmation, then sets the disable flag in the computer's userAccountControl
		/// and writes the whole value back with a Replace; all other flag bits are kept.
		/// </summary>
		private void DisableComputer(LDAPEntry obj)
		{
			if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDisableTheSelectedComputer)) return;
			UIManager.ShowWaitProgress(MsgResources.DisablingTheUser);
			try
			{
				// Reads the first value of userAccountControl as unsigned decimal text; the OR
				// changes nothing when the flag is already set.
				uint userAccountControl = uint.Parse(obj.Properties["userAccountControl"][0].StringValue);
				userAccountControl |= LDAPEntry.AccountDisabled;
				LDAPModification[] mods =
				{
					new LDAPModification()
					{
						ModificationType = LDAPModificationType.Replace,
						AttributeName = "userAccountControl",
						Values = new[] {userAccountControl.ToString()}
					}
				};
				LDAPResult result = ldapConnection.ModifyEntry(obj.DistinguishedName, mods, true);
				// Any non-zero LDAP result code is shown to the user and stops the action before
				// logging or reloading; the finally block still hides the wait indicator.
				if (result.ResultCode != 0)
				{
					ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
					return;
				}
				LogManager.LogConnectionInformation(new LogConnectionInformationInfo(Connection, ConnectionManager.DataSourceID, Connection.RepositoryID, string.Format(BusinessResources.LogMessage_DisabledComputerX, obj.Properties["cn"][0].StringValue)));
				UIManager.ShowMessage(MsgResources.TheComputerHasBeenSuccessfullyDisabled);
				// Reloads the list so the changed Disabled column and button states reflect the
				// directory.
				RefreshListViewObjects();
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		/// <summary>
		/// Same steps as DisableComputer but for user objects, with user wording in the prompt, log
		/// and message.
		/// </summary>
		private void DisableUser(LDAPEntry obj)
		{
			if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDisableTheSelectedUser)) return;
			UIManager.ShowWaitProgress(MsgResources.DisablingTheUser);
			try
			{
				uint userAccountControl = uint.Parse(obj.Properties["userAccountControl"][0].StringValue);
				userAccountControl |= LDAPEntry.AccountDisabled;
				LDAPModification[] mods =
				{
					new LDAPModification()
					{
						ModificationType = LDAPModificationType.Replace,
						AttributeName = "userAccountControl",
						Values = new[] {userAccountControl.ToString()}
					}
				};
				LDAPResult result = ldapConnection.ModifyEntry(obj.DistinguishedName, mods, true);
				if (result.ResultCode != 0)
				{
					ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
					return;
				}
				LogManager.LogConnectionInformation(new LogConnectionInformationInfo(Connection, ConnectionManager.DataSourceID, Connection.RepositoryID, string.Format(BusinessResources.LogMessage_DisabledUserX, obj.Properties["cn"][0].StringValue)));
				UIManager.ShowMessage(MsgResources.TheUserHasBeenSuccessfullyDisabled);
				RefreshListViewObjects();
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		/// <summary>
		/// Connects in a fixed order (TCP or TLS connect, root DSE read, bind), and any non-zero
		/// result ends the attempt through ShowFatalError. Only after all three succeed are the
		/// user, lockout duration and naming context loaded and the tree started.
		/// </summary>
		private void DoConnect()
		{
			string host = Connection.ActiveDirectoryConsole.Host;
			bool isLdaps = Connection.ActiveDirectoryConsole.IsLDAPS;
			string login = Connection.ActiveDirectoryConsole.UserName;
			string domain = Connection.ActiveDirectoryConsole.Domain;
			int ldapsPort = Connection.ActiveDirectoryConsole.LDAPSCustomPort;
			if (login.Contains('\\'))
			{
				domain = login.Split('\\').First();
				login = login.Split('\\').Last();
			}
			ldapConnection = new LDAPConnection()
			{
				Host = host,
				Login = login,
				Password = Connection.ActiveDirectoryConsole.Password,
				Domain = domain
			};
			ldapConnection.SSLCertificateCallback += SslCertificateCallback;
			if (isLdaps)
			{
				ldapConnection.UseSSL = true;
			}
			// A non-zero custom port is applied whether or not LDAPS is on; zero keeps the
			// connection's default port.
			if (ldapsPort != 0)
			{
				ldapConnection.Port = ldapsPort;
			}

			// When the connection goes through the gateway, LDAP traffic is sent over a WebSocket
			// forwarding URL built from the session metadata.
			if (Connection.UseVPN && Connection.VPN.Application == VPNApplication.DaldevelGateway)
			{
				DaldevelGatewayToken gatewayToken = Connection.DaldevelGatewaySessionMetadata;
				string gtwSessionId = gatewayToken.SessionID.ToString();
				string gtwToken = gatewayToken.Token;
				var gtwUrl = gatewayToken.GatewayUrl;

				string wsProtocol = "tcp";
				// An https gateway gives a wss URL and any other scheme gives ws; a trailing slash
				// is added to the path so "jet/fwd" joins it correctly.
				string wssProtocol = (gtwUrl.Scheme.ToLower() == "https" ? "wss" : "ws");
				string gtwHost = gtwUrl.Host;
				int gtwPort = gtwUrl.Port;
				string gtwPath = gtwUrl.LocalPath;

				if (!gtwPath.EndsWith("/", StringComparison.CurrentCulture))
				{
					gtwPath += "/";
				}

				if (isLdaps)
				{
					wsProtocol = "tls";
				}
				string gtwFwdUrl = $"{wssProtocol}://{gtwHost}:{gtwPort}{gtwPath}jet/fwd/{wsProtocol}/{gtwSessionId}?token={gtwToken}";
				ldapConnection.WebSocketProxyURL = gtwFwdUrl;
			}

			LDAPResult result = ldapConnection.Connect();
			if (result.ResultCode != 0)
			{
				ShowFatalError(result);
				return;
			}

			result = ldapConnection.LoadRootDSE();
			if (result.ResultCode != 0)
			{
				ShowFatalError(result);
				return;
			}

			result = ldapConnection.Bind();
			if (result.ResultCode != 0)
			{
				ShowFatalError(result);
				return;
			}

			LoadCurrentUser();
			ldapConnection.LoadLockoutTime();
			// baseDN must be set before the tree load starts, because Background_LoadTreeView
			// searches under it.
			baseDN = ldapConnection.DefaultNamingContext;
			// The worker is started through the UI thread because LoadTreeViewAsync also shows the
			// wait indicator.
			ThreadManager.Invoke(LoadTreeViewAsync);
		}

		/// <summary>
		/// Clears the disable flag with AND NOT and writes back the whole userAccountControl value;
		/// a computer that is already enabled is written back unchanged.
		/// </summary>
		private void EnableComputer(LDAPEntry obj)
		{
			if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToEnableTheSelectedComputer)) return;
			UIManager.ShowWaitProgress(MsgResources.EnablingTheUser);
			try
			{
				uint userAccountControl = uint.Parse(obj.Properties["userAccountControl"][0].StringValue);
				userAccountControl &= ~LDAPEntry.AccountDisabled;
				LDAPModification[] mods =
				{
					new LDAPModification()
					{
						ModificationType = LDAPModificationType.Replace,
						AttributeName = "userAccountControl",
						Values = new[] {userAccountControl.ToString()}
					}
				};
				LDAPResult result = ldapConnection.ModifyEntry(obj.DistinguishedName, mods, true);
				if (result.ResultCode != 0)
				{
					ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
					return;
				}
				LogManager.LogConnectionInformation(new LogConnectionInformationInfo(Connection, ConnectionManager.DataSourceID, Connection.RepositoryID, string.Format(BusinessResources.LogMessage_EnabledComputerX, obj.Properties["cn"][0].StringValue)));
				UIManager.ShowMessage(MsgResources.TheComputerHasBeenSuccessfullyEnabled);
				RefreshListViewObjects();
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		/// <summary>
		/// Same steps as EnableComputer but for user objects, with user wording in the prompt, log
		/// and message.
		/// </summary>
		private void EnableUser(LDAPEntry obj)
		{
			if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToEnableTheSelectedUser)) return;
			UIManager.ShowWaitProgress(MsgResources.EnablingTheUser);
			try
			{
				uint userAccountControl = uint.Parse(obj.Properties["userAccountControl"][0].StringValue);
				userAccountControl &= ~LDAPEntry.AccountDisabled;
				LDAPModification[] mods =
				{
					new LDAPModification()
					{
						ModificationType = LDAPModificationType.Replace,
						AttributeName = "userAccountControl",
						Values = new[] {userAccountControl.ToString()}
					}
				};
				LDAPResult result = ldapConnection.ModifyEntry(obj.DistinguishedName, mods, true);
				if (result.ResultCode != 0)
				{
					ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
					return;
				}
				LogManager.LogConnectionInformation(new LogConnectionInformationInfo(Connection, ConnectionManager.DataSourceID, Connection.RepositoryID, string.Format(BusinessResources.LogMessage_EnabledUserX, obj.Properties["cn"][0].StringValue)));
				UIManager.ShowMessage(MsgResources.TheUserHasBeenSuccessfullyEnabled);
				RefreshListViewObjects();
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		/// <summary>
		/// Runs one OneLevel container search per parent and recurses through the other overload,
		/// so the full container hierarchy below parentDN is loaded, one search per container.
		/// </summary>
		private void LoadChildNodes(TreeIter parentNode, string parentDN)
		{
			LDAPSearchResults results = ldapConnection.Search(parentDN, LDAPScope.OneLevel, filterContainers, nameSortControls, 1000, new[] { "cn", "ou", "name" });
			LoadChildNodes(parentNode, results.Entries);
		}

		private void LoadChildNodes(TreeIter parentNode, LDAPEntry[] entries)
		{
			// Each child is appended with its name and LDAPEntry in column TV_AD_VALUE and then
			// searched for its own children. This happens on the calling thread, which is the UI
			// thread when called from LoadContainersInTreeView.
			foreach (LDAPEntry childEntry in entries)
			{
				string name = childEntry.Properties["name"].First().StringValue;
				TreeIter node = storeActiveDirectory.AppendValues(parentNode, ImageResources.GetSvgSmallImage(SvgNames.Root).ToPixbuf(), name, childEntry);
				LoadChildNodes(node, childEntry.DistinguishedName);
			}
		}

		/// <summary>
		/// Reads msDS-principalName from the root DSE with a base-scope search on the empty DN;
		/// with no entry returned, userPrincipalName stays null and the tooltip stays empty.
		/// </summary>
		private void LoadCurrentUser()
		{
			LDAPSearchResults results = ldapConnection.Search("", LDAPScope.Base, objectClassPresenceFilter, null, 1, new[] { "msDS-principalName" });
			if (results.Entries.Length == 0) return;
			userPrincipalName = results.Entries[0].Properties["msDS-PrincipalName"].First().StringValue;
		}

		/// <summary>
		/// Appends the four fixed nodes and the domain node in display order; only the domain node
		/// gets the containers from rootEntries as children.
		/// </summary>
		private void LoadContainersInTreeView()
		{
			nodeModified = storeActiveDirectory.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Edit).ToPixbuf(), UIResources.lblRecentlyModified);
			nodeLocked = storeActiveDirectory.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.UnlockUser).ToPixbuf(), UIResources.lblRecentlyLockedUsers);
			nodeDisabled = storeActiveDirectory.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.DisableUser).ToPixbuf(), UIResources.lblRecentlyDisabled);
			nodePrinters = storeActiveDirectory.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Printer).ToPixbuf(), UIResources.lblAllPrinters);
			// The domain node is labelled with the canonical form of baseDN and, like the fixed
			// nodes, stores no LDAPEntry.
			nodeDomain = storeActiveDirectory.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Root).ToPixbuf(), ActiveDirectoryHelper.ConvertToCanonicalName(baseDN));
			this.LoadChildNodes(nodeDomain, rootEntries);
			tvActiveDirectory.ExpandRow(storeActiveDirectory.GetPath(nodeDomain), false);
			// Selects the recently modified node as the first selection once the tree is built.
			tvActiveDirectory.Selection.SelectIter(nodeModified);
		}

		/// <summary>
		/// Handlers are removed before being added so each is attached once however often this
		/// runs. While the worker is busy, the new argument is not started.
		/// </summary>
		private void LoadListViewObjectsAsync(object argument)
		{
			backgroundWorkerListViewObjects.DoWork -= Background_LoadListViewObjects;
			backgroundWorkerListViewObjects.RunWorkerCompleted -= Background_LoadListViewObjectsCompleted;
			backgroundWorkerListViewObjects.DoWork += Background_LoadListViewObjects;
			backgroundWorkerListViewObjects.RunWorkerCompleted += Background_LoadListViewObjectsCompleted;
			UIManager.ShowWaitProgress(UIResources.gbWaitProgressActiveDirectoryObjects);
			if (!backgroundWorkerListViewObjects.IsBusy)
				backgroundWorkerListViewObjects.RunWorkerAsync(argument);
		}

		/// <summary>
		/// Rebuilds the object list from scratch; null gives an empty list, which is how the error
		/// path clears it.
		/// </summary>
		private void LoadListViewObjectsInTreeView(IEnumerable<ActiveDirectoryEntryObject> objects)
		{
			storeObjects.Clear();
			if (objects == null) return;

			foreach (ActiveDirectoryEntryObject obj in objects)
				storeObjects.AppendValues(obj.ObjectImage.ToPixbuf(), obj.ObjectType, obj.CommonName, obj.AccountName, obj.WhenChanged.ToString(), obj.DisplayName, obj.DistinguishedName, obj.Description, obj.Disabled, FormatManager.FormatDateTime(obj.LastLogon), obj.IsLocked, obj.MustChangePasswordAtNextLogon, obj);
			// Recently modified and locked results are sorted newest first by the last-modified
			// column; other lists are sorted by common name when that column is visible.
			if (tvActiveDirectory.Selection.GetSelected(out TreeIter iter) && (iter.Equals(nodeModified) || iter.Equals(nodeLocked)))
			{
				colLastModified.SortOrder = SortType.Descending;
			}
			else
			{
				if (colCommonName.Visible)
					colCommonName.SortOrder = SortType.Ascending;
			}
			SetControlStates();
		}

		/// <summary>
		/// Runs one search and replaces listObjects with the wrapped entries; a null searchBaseDN
		/// searches under baseDN.
		/// </summary>
		private void LoadObjects(LDAPFilter filter, LDAPScope scope = LDAPScope.Subtree, LDAPControl[] controls = null, string searchBaseDN = null, uint limit = 1000)
		{
			LDAPSearchResults results = ldapConnection.Search(searchBaseDN ?? baseDN, scope, filter, controls, limit, defaultAttributes);
			List<ActiveDirectoryEntryObject> objects = new List<ActiveDirectoryEntryObject>();
			foreach (LDAPEntry entry in results.Entries) objects.Add(new ActiveDirectoryEntryObject() { Entry = entry });
			listObjects = objects.ToArray();
		}

		private void LoadTreeViewAsync()
		{
			backgroundWorkerTreeView.DoWork += Background_LoadTreeView;
			backgroundWorkerTreeView.RunWorkerCompleted += Background_LoadTreeViewCompleted;
			UIManager.ShowWaitProgress(UIResources.gbWaitProgressActiveDirectoryObjects);
			if (!backgroundWorkerTreeView.IsBusy) backgroundWorkerTreeView.RunWorkerAsync();
		}

		/// <summary>
		/// The search text takes priority over the tree selection, so a reload after an action
		/// repeats the search that produced the list; with neither, nothing is reloaded.
		/// </summary>
		private void RefreshListViewObjects()
		{
			if (!string.IsNullOrEmpty(txtSearch.Text))
				LoadListViewObjectsAsync(txtSearch.Text);
			else if (tvActiveDirectory.Selection.GetSelected(out TreeIter node)) LoadListViewObjectsAsync(node);
		}

		/// <summary>
		/// Connection-wide actions are enabled once a default naming context exists; entry actions
		/// depend on the selected row.
		/// </summary>
		private void SetControlStates()
		{
			butNew.Sensitive = ldapConnection?.DefaultNamingContext != null;
			mnuNewUser.Sensitive = ldapConnection?.DefaultNamingContext != null;
			mnuNewGroup.Sensitive = ldapConnection?.DefaultNamingContext != null;
			butBitLocker.Sensitive = ldapConnection?.DefaultNamingContext != null;
			txtSearch.Sensitive = ldapConnection?.DefaultNamingContext != null;
			LDAPEntry entry = SelectedEntry;
			butDelete.Sensitive = entry != null;
			butProperties.Sensitive = entry != null;
			// A null entry makes both comparisons false, so Disable and Enable are off with
			// nothing selected; a selected entry turns exactly one of them on.
			butDisable.Sensitive = entry?.IsDisabled == false;
			butEnable.Sensitive = entry?.IsDisabled == true;
			butResetPassword.Sensitive = entry?.ObjectClass == "user";
			butUnlock.Sensitive = entry != null && entry.ObjectClass == "user" && entry.IsLocked;
		}

		/// <summary>
		/// Shows the error and closes the view on the UI thread; with no connection object it does
		/// nothing.
		/// </summary>
		private void ShowFatalError(LDAPResult result)
		{
			if (ldapConnection == null) return;
			ThreadManager.Invoke(() =>
			{
				ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
				Close();
			});
		}

		#region Event Handlers

		/// <summary>
		/// The new user is created under the selected container. The fixed nodes and the domain
		/// node store no entry, so they fall back to the default naming context, and the local
		/// baseDN hides the field of the same name.
		/// </summary>
		private void OnNewUser(object sender, EventArgs args)
		{
			if (!tvActiveDirectory.Selection.GetSelected(out TreeIter node)) return;
			string baseDN = ldapConnection.DefaultNamingContext;
			LDAPEntry parentEntry = tvActiveDirectory.Model.GetValue(node, TV_AD_VALUE) as LDAPEntry;
			if (parentEntry != null)
				baseDN = parentEntry.DistinguishedName;
			using (ActiveDirectoryUserNewWindow window = new ActiveDirectoryUserNewWindow(baseDN, ldapConnection))
			{
				// The list is reloaded only when the dialog ends with OK.
				ResponseType result = (ResponseType)window.Run();
				if (result == ResponseType.Ok) RefreshListViewObjects();
			}
		}

		/// <summary>
		/// Same parent choice as OnNewUser, creating a group instead.
		/// </summary>
		private void OnNewGroup(object sender, EventArgs args)
		{
			if (!tvActiveDirectory.Selection.GetSelected(out TreeIter node)) return;
			string baseDN = ldapConnection.DefaultNamingContext;
			LDAPEntry parentEntry = tvActiveDirectory.Model.GetValue(node, TV_AD_VALUE) as LDAPEntry;
			if (parentEntry != null)
				baseDN = parentEntry.DistinguishedName;
			using (ActiveDirectoryGroupNewWindow window = new ActiveDirectoryGroupNewWindow(baseDN, ldapConnection))
			{
				ResponseType result = (ResponseType)window.Run();
				if (result == ResponseType.Ok) RefreshListViewObjects();
			}
		}

		/// <summary>
		/// Only user and computer objects are handled; for other classes nothing happens.
		/// </summary>
		private void OnEnable(object sender, EventArgs args)
		{
			LDAPEntry entry = SelectedEntry;
			switch (entry.ObjectClass)
			{
				case "user":
					EnableUser(entry);
					break;
				case "computer":
					EnableComputer(entry);
					break;
			}
		}

		private void OnDisable(object sender, EventArgs args)
		{
			LDAPEntry entry = SelectedEntry;
			switch (entry.ObjectClass)
			{
				case "user":
					DisableUser(entry);
					break;
				case "computer":
					DisableComputer(entry);
					break;
			}
		}

		/// <summary>
		/// Unlocks by replacing lockoutTime with 0 on the selected entry, then logs, confirms and
		/// reloads.
		/// </summary>
		private void OnUnlock(object sender, EventArgs args)
		{
			LDAPEntry entry = SelectedEntry;
			UIManager.ShowWaitProgress(MsgResources.UnlockingTheUser);
			try
			{
				List<LDAPModification> list = new List<LDAPModification>();
				list.Add(new LDAPModification()
				{
					ModificationType = LDAPModificationType.Replace,
					AttributeName = "lockoutTime",
					Values = new[] { "0" }
				});
				LDAPResult result = ldapConnection.ModifyEntry(entry.DistinguishedName, list.ToArray(), true);
				if (result.ResultCode != 0)
				{
					ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
					return;
				}
				LogManager.LogConnectionInformation(new LogConnectionInformationInfo(Connection, ConnectionManager.DataSourceID, Connection.RepositoryID, string.Format(BusinessResources.LogMessage_UnlockedUserX, entry.Properties["cn"][0].StringValue)));
				UIManager.ShowMessage(MsgResources.TheUserHasBeenSuccessfullyUnlocked);
				RefreshListViewObjects();
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		/// <summary>
		/// Opens the user editor in password mode and writes the new password only when the dialog
		/// returns OK.
		/// </summary>
		private void OnResetPassword(object sender, EventArgs args)
		{
			LDAPEntry entry = SelectedEntry;
			using (ActiveDirectoryUserEditorWindow window = new ActiveDirectoryUserEditorWindow(entry, true))
			{
				ResponseType result = (ResponseType)window.Run();
				if (result != ResponseType.Ok) return;
				UIManager.ShowWaitProgress(MsgResources.ResettingThePassword);
				try
				{
					// unicodePwd takes the password wrapped in double quotes and encoded as UTF-16
					// little-endian (Encoding.Unicode) as raw bytes.
					string newPassword = $"\"{window.Password}\"";
					byte[] toBytes = System.Text.Encoding.Unicode.GetBytes(newPassword);
					LDAPModification mod = new LDAPModification()
					{
						ModificationType = LDAPModificationType.Replace,
						AttributeName = "unicodePwd",
						ValueBytes = toBytes
					};
					LDAPResult result2 = ldapConnection.ModifyEntry(entry.DistinguishedName, new[] { mod }, true);
					// Result code 53 gets a message about length, complexity and history rules
					// instead of the generic LDAP error.
					if (result2.ResultCode == 53)
					{
						UIManager.ShowErrorMessage(MsgResources.ThePasswordDoesNotComplyWithThePasswordSecuritySettingsPleaseCheckTheMinimumPasswordLengthPasswordComplexityAndPasswordHistoryCriterias);
						return;
					}
					if (result2.ResultCode != 0)
					{
						ActiveDirectoryHelper.ShowLDAPErrorMessage(result2);
						return;
					}

					// pwdLastSet is replaced with 0 in a separate write after the password write;
					// if that write fails, the password has already been changed.
					if (window.MustChangePasswordAtNextLogon)
					{
						LDAPModification pwdLastSetMod = new LDAPModification()
						{
							ModificationType = LDAPModificationType.Replace,
							AttributeName = "pwdLastSet",
							Values = new[] { "0" }
						};
						result2 = ldapConnection.ModifyEntry(entry.DistinguishedName, new[] { pwdLastSetMod }, true);
						if (result2.ResultCode != 0)
						{
							ActiveDirectoryHelper.ShowLDAPErrorMessage(result2);
							return;
						}
					}

					LogManager.LogConnectionInformation(new LogConnectionInformationInfo(Connection, ConnectionManager.DataSourceID, Connection.RepositoryID, string.Format(BusinessResources.LogMessage_ResetPasswordForUserX, window.SelectedUser)));
					UIManager.ShowMessage(MsgResources.ThePasswordHasBeenSuccessfullyReset);
					RefreshListViewObjects();
				}
				finally
				{
					UIManager.HideWaitProgress();
				}
			}
		}

		/// <summary>
		/// Confirms with the entry's common name, deletes the entry by its distinguished name and
		/// reloads the list on success.
		/// </summary>
		private void OnDelete(object sender, EventArgs args)
		{
			LDAPEntry entry = SelectedEntry;
			if (!UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteX, entry.Properties["cn"][0].StringValue))) return;

			UIManager.ShowWaitProgress(MsgResources.EnablingTheUser);
			try
			{
				LDAPResult result = ldapConnection.DeleteEntry(entry.DistinguishedName, true);
				if (result.ResultCode != 0)
				{
					ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
					return;
				}
				LogManager.LogConnectionInformation(new LogConnectionInformationInfo(Connection, ConnectionManager.DataSourceID, Connection.RepositoryID, string.Format(BusinessResources.LogMessage_DeletedObjectX, entry.Properties["cn"][0].StringValue)));
				UIManager.ShowMessage(MsgResources.TheObjectHasBeenSuccessfullyDeleted);
				RefreshListViewObjects();
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		private void OnProperties(object sender, EventArgs args)
		{
			LDAPEntry entry = SelectedEntry;
			if (entry == null) return;
			// The dialog is chosen by object class: user, computer and group get their own
			// properties windows, and any other class gets the generic one.
			using (Dialog window = entry.ObjectClass switch
			{
				"user" => new ActiveDirectoryUserPropertiesWindow(entry, ldapConnection),
				"computer" => (Dialog)new ActiveDirectoryComputerPropertiesWindow(entry, ldapConnection),
				"group" => (Dialog)new ActiveDirectoryGroupPropertiesWindow(entry, ldapConnection),
				_ => new ActiveDirectoryObjectPropertiesWindow(entry, ldapConnection)
			})
			{
				if ((ResponseType)window.Run() == ResponseType.Ok)
					RefreshListViewObjects();
			}
		}

		/// <summary>
		/// Opens the BitLocker search window on the current connection; its result is not used.
		/// </summary>
		private void OnBitLocker(object sender, EventArgs args)
		{
			using (ActiveDirectoryBitLockerFindWindow window = new ActiveDirectoryBitLockerFindWindow(ldapConnection))
				window.Run();
		}

		/// <summary>
		/// Clearing the search box first makes a later RefreshListViewObjects follow the tree node
		/// rather than an old search.
		/// </summary>
		private void OnADSelectionChange(object sender, EventArgs args)
		{
			if (!tvActiveDirectory.Selection.GetSelected(out TreeIter iter)) return;
			txtSearch.Text = string.Empty;
			LoadListViewObjectsAsync(iter);
		}

		/// <summary>
		/// Activating a row opens the same properties dialog as the Properties button.
		/// </summary>
		private void OnObjectsRowSelected(object sender, RowActivatedArgs args)
		{
			OnProperties(sender, args);
		}

		private void OnObjectSelectionChange(object sender, EventArgs args)
		{
			SetControlStates();
		}

		private void OnSearchEditingDone(object sender, EventArgs args)
		{
			// Empty text still reloads, and lists the children of baseDN because the string
			// argument matches no tree node.
			LoadListViewObjectsAsync(txtSearch.Text);
			// The search box's focus-out handler is detached while focus moves to the object list, so
			// this move does not run the search a second time.
			txtSearch.FocusOutEvent -= OnSearchEditingDone;

			if (txtSearch.IsFocus || txtSearch.HasFocus)
				tvObjects.GrabFocus();
			txtSearch.FocusOutEvent += OnSearchEditingDone;
		}
		#endregion
	}
}
