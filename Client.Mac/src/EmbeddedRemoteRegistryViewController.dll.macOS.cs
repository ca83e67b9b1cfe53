/*
 * Drives an embedded remote registry editor: a keys outline and a value list for the selected key,
 * bound to Cocoa through key-value observing. Each unexpanded node holds a shared "None"
 * placeholder child. Expanding a node fetches its subkeys from the host, and selecting it loads
 * its values; both are cached in the UIRegistryKey kept in the node's Tag. New keys, new values
 * and renames reach the host only when in-place editing ends, in the nested text field delegates.
 * Every request goes through RemoteCommandManager.Execute with a ConnectionContext built from the
 * stored credentials, and non-zero result codes are shown by CheckError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Threading;
using System.Timers;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using ServiceProxy;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedRemoteRegistryViewController")]
	public class EmbeddedRemoteRegistryViewController : BaseEmbeddedViewController
	{
		/// <summary>
		/// NoKey is what ConvertKeyToUint returns for an empty or unknown hive name, and callers
		/// test for it and stop before sending a request. The other constants are the hive codes
		/// sent as DefKey, one for each root key name below.
		/// </summary>
		private const uint NoKey = 0;
		private const uint HkeyClassesRoot = 0x80000000;
		private const uint HkeyCurrentUser = 0x80000001;
		private const uint HkeyLocalMachine = 0x80000002;
		private const uint HkeyUsers = 0x80000003;
		private const uint HkeyCurrentConfig = 0x80000005;

		/// <summary>
		/// These are the names of the five hive nodes that LoadKeysTreeImages adds under the
		/// connection node. ConvertKeyToUint matches the hive segment of a path against exactly
		/// these strings, case included.
		/// </summary>
		private const string RootKeyClassesRootName = "HKEY_CLASSES_ROOT";
		private const string RootKeyCurrentUserName = "HKEY_CURRENT_USER";
		private const string RootKeyLocalMachineName = "HKEY_LOCAL_MACHINE";
		private const string RootKeyUsersName = "HKEY_USERS";
		private const string RootKeyCurrentConfigName = "HKEY_CURRENT_CONFIG";

		/// <summary>
		/// GetNextUntitledNameForArray appends the lowest free number, starting at 1, to these
		/// prefixes.
		/// </summary>
		private const string NewKeyNamePrefix = "New Key #";
		private const string NewValueNamePrefix = "New Value #";

		/// <summary>
		/// These are the backing fields of the exported properties below, and they are changed only
		/// through those setters so that bound controls are notified.
		/// </summary>
		private string _keyStatus;
		private bool _keyValuesListHasMultipleSelection;
		private bool _keyValuesListHasSelection;
		private bool _keyValuesListSelectionIsBinary;
		private bool _keyValuesListSelectionNameEmpty;
		/// <summary>
		/// Holds the last index paths pushed in by the tree controller's selection binding.
		/// </summary>
		private NSIndexPath[] _keysSelectionIndexPaths;
		private bool _keysTreeHasSelection;
		private bool _keysTreeRootChildSelected;
		private bool _keysTreeRootSelected;
		private string _connectionName;
		private string _connectionHost;

		/// <summary>
		/// This is the debounce timer for DelayedSetControlStates. It has a 250 ms interval, is
		/// restarted on each call and is stopped in its Elapsed handler, so it fires once after the
		/// last call. System.Timers.Timer raises Elapsed on a thread-pool thread.
		/// </summary>
		private readonly System.Timers.Timer _delayedSetControlStatesTimer = new System.Timers.Timer(250);

		/// <summary>
		/// This is the model of the keys outline. A node's Tag holds a UIRegistryKey or the shared
		/// RootKeyNone placeholder; a node added by EditKeyName gets no Tag until its name is
		/// committed.
		/// </summary>
		private readonly TreeList _keysTree = new TreeList();

		/// <summary>
		/// Used when the native side creates the controller from an existing Objective-C object.
		/// This constructor sets up no connection, credentials or tree.
		/// </summary>
		public EmbeddedRemoteRegistryViewController(nint handle) : base(handle)
		{
		}

		/// <summary>
		/// Passes the view name to the base constructor, then sets up credentials and the tree.
		/// Initialize stores the prepared connection and its host credentials. PrepareConnection
		/// then prepares it again and replaces the credentials with the prepared ones when a
		/// prepared user name exists.
		/// </summary>
		public EmbeddedRemoteRegistryViewController(Connection connection) : base("EmbeddedRemoteRegistryView")
		{
			Connection = connection;
			Initialize(connection, connection.NameExpanded, connection.Host, false);
			PrepareConnection();
		}

		/// <summary>
		/// This is the shared placeholder tag for the single child added under an unexpanded node.
		/// ClearOutChildrenNodes recognises the placeholder by reference to this instance, not by
		/// its name.
		/// </summary>
		private static readonly UIRegistryKey RootKeyNone = new UIRegistryKey { Name = "None" };

		#region Outlets

		/// <summary>
		/// The nib assigns these outlets when it loads. Everything that touches them (delegates,
		/// the tree, the value list) must run after that, which is why Initialize reads View first.
		/// </summary>
		[Outlet]
		private NSArrayController acKeyValues { get; set; }

		[Outlet]
		private NSView leftView { get; set; }

		[Outlet]
		private NSOutlineView ovKeys { get; set; }

		[Outlet]
		private NSMenu ovKeysMenu { get; set; }

		[Outlet]
		private NSSplitView svSplitView { get; set; }

		[Outlet]
		private NSTreeController tcKeys { get; set; }

		[Outlet]
		private NSTableView tvKeyValues { get; set; }

		[Outlet]
		private NSMenu tvKeyValuesMenu { get; set; }

		/// <summary>
		/// Disposes each outlet that is set and then sets it to null, so a second call finds
		/// nothing to dispose.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (acKeyValues != null)
			{
				acKeyValues.Dispose();
				acKeyValues = null;
			}

			if (leftView != null)
			{
				leftView.Dispose();
				leftView = null;
			}

			if (ovKeys != null)
			{
				ovKeys.Dispose();
				ovKeys = null;
			}

			if (svSplitView != null)
			{
				svSplitView.Dispose();
				svSplitView = null;
			}

			if (tcKeys != null)
			{
				tcKeys.Dispose();
				tcKeys = null;
			}

			if (tvKeyValues != null)
			{
				tvKeyValues.Dispose();
				tvKeyValues = null;
			}

			if (ovKeysMenu != null)
			{
				ovKeysMenu.Dispose();
				ovKeysMenu = null;
			}

			if (tvKeyValuesMenu != null)
			{
				tvKeyValuesMenu.Dispose();
				tvKeyValuesMenu = null;
			}
		}

		#endregion Outlets

		/// <summary>
		/// When true, exceptions from remote calls are only logged instead of shown. Error codes
		/// reported through CheckError are still shown.
		/// </summary>
		public bool IsSilent { get; set; }

		#region UI Bindings

		/// <summary>
		/// Each exported property raises WillChangeValue and DidChangeValue around its store so
		/// that Cocoa bindings on the exported key refresh. KeyStatus holds the tree path of the
		/// selected key and is set by SetKeyStatus.
		/// </summary>
		[Export("keyStatus")]
		public string KeyStatus
		{
			get { return _keyStatus; }
			set
			{
				WillChangeValue("keyStatus");
				_keyStatus = value;
				DidChangeValue("keyStatus");
			}
		}

		[Export("keyValuesListHasMultipleSelection")]
		public bool KeyValuesListHasMultipleSelection
		{
			get { return _keyValuesListHasMultipleSelection; }
			set
			{
				WillChangeValue("keyValuesListHasMultipleSelection");
				_keyValuesListHasMultipleSelection = value;
				DidChangeValue("keyValuesListHasMultipleSelection");
			}
		}

		[Export("keyValuesListHasSelection")]
		public bool KeyValuesListHasSelection
		{
			get { return _keyValuesListHasSelection; }
			set
			{
				WillChangeValue("keyValuesListHasSelection");
				_keyValuesListHasSelection = value;
				DidChangeValue("keyValuesListHasSelection");
			}
		}

		[Export("keyValuesListSelectionIsBinary")]
		public bool KeyValuesListSelectionIsBinary
		{
			get { return _keyValuesListSelectionIsBinary; }
			set
			{
				WillChangeValue("keyValuesListSelectionIsBinary");
				_keyValuesListSelectionIsBinary = value;
				DidChangeValue("keyValuesListSelectionIsBinary");
			}
		}

		[Export("keyValuesListSelectionNameEmpty")]
		public bool KeyValuesListSelectionNameEmpty
		{
			get { return _keyValuesListSelectionNameEmpty; }
			set
			{
				WillChangeValue("keyValuesListSelectionNameEmpty");
				_keyValuesListSelectionNameEmpty = value;
				DidChangeValue("keyValuesListSelectionNameEmpty");
			}
		}

		/// <summary>
		/// Bindings set this when the tree controller's selection changes. Besides storing the
		/// paths, the setter reloads the value list for the selected node, which it reads back from
		/// the outline view through GetSelectedKeysNode rather than from the paths.
		/// </summary>
		[Export("keysSelectionIndexPaths")]
		public NSIndexPath[] KeysSelectionIndexPaths
		{
			get { return _keysSelectionIndexPaths; }
			set
			{
				WillChangeValue("keysSelectionIndexPaths");
                _keysSelectionIndexPaths = value;
                DidChangeValue("keysSelectionIndexPaths");

                // When nothing is selected, or when the connection node itself (which has no
                // parent) is selected, the list is emptied and the status is left unchanged.
                var selectedNode = GetSelectedKeysNode();
                if (selectedNode == null || selectedNode.ParentNode == null)
                {
                    acKeyValues.Clear();
                    return;
                }

                // The node's tree path is used here, not the key's own FullPath. For a hive node
                // it yields an empty subkey path, so the hive's own values are listed.
                var fullPath = selectedNode.FullPath;
                var key = selectedNode.Tag as UIRegistryKey;
                RefreshKeyValues(key, fullPath);

                SetKeyStatus(fullPath);
			}
		}

		/// <summary>
		/// Exported under keysTree, the same key that TransformWillChangeValue announces around
		/// each structural change of the tree, so observers of that key reload.
		/// </summary>
		[Export("keysTree")]
		public TreeList KeysTree
		{
			get { return _keysTree; }
		}

		/// <summary>
		/// SetControlStates recomputes this and the two flags below from the clicked or selected
		/// outline row.
		/// </summary>
		[Export("keysTreeHasSelection")]
		public bool KeysTreeHasSelection
		{
			get { return _keysTreeHasSelection; }
			set
			{
				WillChangeValue("keysTreeHasSelection");
				_keysTreeHasSelection = value;
				DidChangeValue("keysTreeHasSelection");
			}
		}

		/// <summary>
		/// True when the selected node is a hive node, one level under the connection node.
		/// </summary>
		[Export("keysTreeRootChildSelected")]
		public bool KeysTreeRootChildSelected
		{
			get { return _keysTreeRootChildSelected; }
			set
			{
				WillChangeValue("keysTreeRootChildSelected");
				_keysTreeRootChildSelected = value;
				DidChangeValue("keysTreeRootChildSelected");
			}
		}

		/// <summary>
		/// True when the selected node is the connection node at the top of the tree.
		/// </summary>
		[Export("keysTreeRootSelected")]
		public bool KeysTreeRootSelected
		{
			get { return _keysTreeRootSelected; }
			set
			{
				WillChangeValue("keysTreeRootSelected");
				_keysTreeRootSelected = value;
				DidChangeValue("keysTreeRootSelected");
			}
		}

		#endregion UI Bindings

		/// <summary>
		/// Hides the base View with a typed cast. Reading it makes AppKit load the view if it is
		/// not loaded yet.
		/// </summary>
		public new EmbeddedRemoteRegistryView View
		{
			get { return (EmbeddedRemoteRegistryView)base.View; }
		}

		protected string Domain { get; set; }

		protected SecureString Password { get; set; }

		protected string UserName { get; set; }

		/// <summary>
		/// Runs once the outlets are connected. It hooks the debounce timer and installs the
		/// delegates of the value table, the split view and both context menus; the two menus share
		/// one MenuDelegate.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			_delayedSetControlStatesTimer.Elapsed += DelayedSetControlStatesTimer_Elapsed;

			tvKeyValues.Delegate = new TableValuesDelegate(this);
			svSplitView.Delegate = new SplitViewDelegate(this);
			var menuDelegate = new MenuDelegate(this);
			ovKeysMenu.Delegate = menuDelegate;
			tvKeyValuesMenu.Delegate = menuDelegate;
		}

		/// <summary>
		/// Restarts the 250 ms timer, so calls that come closer together than that collapse into
		/// one SetControlStates call after the last of them.
		/// </summary>
		public void DelayedSetControlStates()
		{
			_delayedSetControlStatesTimer.Stop();
			_delayedSetControlStatesTimer.Start();
		}

		/// <summary>
		/// Stores the prepared connection and its host credentials, resolves the display name and
		/// host, sets the title and builds the tree. The host falls back to the name, and the name
		/// to the host, when either is null or empty.
		/// </summary>
		public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
		{
			// Reading View first forces the view and its outlets to load, which LoadKeysTreeImages
			// and SetControlStates need.
			var view = View;

			if (connection != null)
			{
				Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);
				UserName = Connection.HostUserName;
				Domain = Connection.HostDomain;
				Password = Connection.HostPassword.ToSecureString();
			}
			else
			{
				Connection = null;
			}

			_connectionHost = host;
			_connectionName = connectionName;
			if (string.IsNullOrEmpty(_connectionHost))
			{
				_connectionHost = _connectionName;
			}

			if (string.IsNullOrEmpty(_connectionName))
			{
				_connectionName = _connectionHost;;
			}

			Text = UIResources.FreEmbeddedRemoteRegistryTitle + _connectionName;

			LoadKeysTreeImages();
			SetControlStates();
		}

		/// <summary>
		/// Runs the connection through SessionToolManager.PrepareConnection again. UserName, Domain
		/// and Password are replaced only when that produced a non-empty prepared user name;
		/// otherwise the host credentials from Initialize stay.
		/// </summary>
		public void PrepareConnection()
		{
			Connection = SessionToolManager.PrepareConnection(Connection, true);
			if (!string.IsNullOrEmpty(Connection.Tools.PreparedUserName))
			{
				UserName = Connection.Tools.PreparedUserName;
				Domain = Connection.Tools.PreparedDomain;
				Password = StringUtils.ToSecureString(Connection.Tools.PreparedPassword);
			}

			SetControlStates();
		}

		/// <summary>
		/// Adds the "None" placeholder under parentNode. It is tagged with the shared RootKeyNone
		/// so that ClearOutChildrenNodes can find and remove it once the real subkeys are known.
		/// </summary>
		private ITreeListNode GetKeysTreeAppendNode(ITreeListNode parentNode = null)
		{
			var node = KeysTree.AppendNode(new[] { RootKeyNone.Name }, parentNode);
			node.ImageIndex = 0;
			node.Tag = RootKeyNone;

			return node;
		}

		/// <summary>
		/// Adds a node for a fetched subkey, tagged with its UIRegistryKey, plus a placeholder
		/// child so that the subkey shows an expand arrow until it is opened.
		/// </summary>
		private ITreeListNode GetKeysTreeAppendNode(string rootKeyName, UIRegistryKey rootKey, ITreeListNode parentNode = null)
		{
			var node = KeysTree.AppendNode(new[] { rootKeyName }, parentNode);
			node.ImageIndex = 0;
			node.Tag = rootKey;

			GetKeysTreeAppendNode(node);

			return node;
		}

		/// <summary>
		/// Adds a node tagged with a new UIRegistryKey that holds only the name. It is used for the
		/// connection and hive nodes, so their keys have no Path or FullPath.
		/// </summary>
		private ITreeListNode GetKeysTreeAppendNode(string rootKeyName, int rootKeyImageIndex = 0, ITreeListNode parentNode = null)
		{
			var node = KeysTree.AppendNode(new[] { rootKeyName }, parentNode);
			node.ImageIndex = rootKeyImageIndex;
			node.Tag = new UIRegistryKey { Name = rootKeyName };

			return node;
		}

		/// <summary>
		/// Creates a subkey under the given hive code and returns true only when the host answers
		/// 0. A non-zero code is shown by CheckError. An exception is logged, shown unless IsSilent
		/// is set, and yields false.
		/// </summary>
		private bool CreateKey(uint keyUnderHive, string path)
		{
			try
			{
				var param = new RemoteRegistryKey
				{
					DefKey = (RemoteRegistryHive) keyUnderHive,
					SubKeyName = path
				};

				uint response = RemoteCommandManager.Execute<uint, RemoteRegistryKey>(Connection, RemoteCommands.RemoteRegistryKeyCreate,
					GetConnectionContext(), param);
				CheckError(response, MsgResources.UnableToCreateKey, path);
				return response == 0;
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				if (!IsSilent)
				{
					Kernel.UIService.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, _connectionHost) + ": " + ex.Message);
				}
				return false;
			}
		}

		/// <summary>
		/// A new context is built for each request from the current host and credentials, so
		/// changes made by PrepareConnection apply to later calls. The password is turned back into
		/// a plain string for the context.
		/// </summary>
		private ConnectionContext GetConnectionContext()
		{
			return new ConnectionContext
			{
				Host = _connectionHost,
				HostUsername = UserName,
				HostDomain = Domain,
				HostPassword = StringUtils.FromSecureString(Password)
			};
		}

		/// <summary>
		/// Returns the prefix with the lowest number, counting from 1, that no key in the list
		/// uses. Example: the names "New Key #1" and "New Key #3" give "New Key #2", and an empty
		/// list gives "New Key #1".
		/// </summary>
		private string GetNextUntitledNameForArray(List<UIRegistryKey> keys)
		{
			var index = 1;
			while (keys.Any(key => key.Name == NewKeyNamePrefix + index.ToString()))
			{
				index++;
			}

			return NewKeyNamePrefix + index.ToString();
		}

		/// <summary>
		/// Values use the same scheme: when "New Value #1" is taken and "New Value #2" is free, the
		/// result is "New Value #2".
		/// </summary>
		private string GetNextUntitledNameForArray(List<UIRegistryKeyValue> keyValues)
		{
			var index = 1;
			while (keyValues.Any(keyValue => keyValue.Name == NewValueNamePrefix + index.ToString()))
			{
				index++;
			}

			return NewValueNamePrefix + index.ToString();
		}

		/// <summary>
		/// Drops the first two backslash-separated segments, the connection and hive names, and
		/// keeps the subkey path relative to the hive. Empty segments are removed first. Example:
		/// "host\HKEY_USERS\Software\Env" gives "Software\Env", and a bare "host\HKEY_USERS" gives
		/// an empty string.
		/// </summary>
		private string ExtractSubKeyPath(string path)
		{
			var parts = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			return string.Join("\\", parts.Skip(2));
		}

		/// <summary>
		/// Returns the hive name, the segment right after the connection name. The path must begin
		/// with Connection.NameExpanded; that many characters are cut off and the rest is split on
		/// backslashes. Example: the remainder "\HKEY_CURRENT_USER\Software" splits into "",
		/// "HKEY_CURRENT_USER" and "Software", and the second part is returned. A null path, or one
		/// with nothing after the name, gives an empty string.
		/// </summary>
		private string ExtractRootKeyName(string path)
		{
			if (path == null)
			{
				return string.Empty;
			}

			var parts = path.Substring(Connection.NameExpanded.Length).Split('\\');
			if (parts.Count() <= 1)
			{
				return string.Empty;
			}

			return parts[1];
		}

		/// <summary>
		/// Translate root keys names to hive code.
		/// </summary>
		/// <param name="key">Root key's name.</param>
		/// <returns>Hive code.</returns>
		private uint ConvertKeyToUint(string key)
		{
			// An empty name or a name that matches no case gives NoKey. Matching is exact and
			// case-sensitive.
			if (string.IsNullOrEmpty(key))
			{
				return NoKey;
			}

			switch (key)
			{
				case RootKeyClassesRootName:
					return HkeyClassesRoot;
				case RootKeyCurrentUserName:
					return HkeyCurrentUser;
				case RootKeyLocalMachineName:
					return HkeyLocalMachine;
				case RootKeyUsersName:
					return HkeyUsers;
				case RootKeyCurrentConfigName:
					return HkeyCurrentConfig;
			}
			return NoKey;
		}

		/// <summary>
		/// A row clicked for a context menu takes precedence over the selected row. AppKit reports
		/// -1 when either is absent, and when both are absent null is returned.
		/// </summary>
		private NSTreeNode GetSelectedTreeNode()
		{
			if (ovKeys.ClickedRow > -1)
			{
				return ovKeys.ItemAtRow(ovKeys.ClickedRow) as NSTreeNode;
			}

			if (ovKeys.SelectedRow > -1)
			{
				return ovKeys.ItemAtRow(ovKeys.SelectedRow) as NSTreeNode;
			}

			return null;
		}

		/// <summary>
		/// Uses the same precedence as the tree. The clicked row is looked up in the arranged
		/// (displayed) objects, and otherwise the first selected object is used. A clicked row over
		/// an empty list falls through to the selection.
		/// </summary>
		private UIRegistryKeyValueModel GetSelectedKeyValue()
		{
			var arrangedObjects = acKeyValues.ArrangedObjects();
			if (tvKeyValues.ClickedRow > -1)
			{
				if (arrangedObjects.Length != 0)
				{
					return arrangedObjects[(int)tvKeyValues.ClickedRow] as UIRegistryKeyValueModel;
				}
			}

			if (tvKeyValues.SelectedRow > -1 && acKeyValues.SelectedObjects.Length != 0)
			{
				return acKeyValues.SelectedObjects[0] as UIRegistryKeyValueModel;
			}

			return null;
		}

		/// <summary>
		/// A right-click with at most one row selected acts on the clicked row only. With a
		/// multi-row selection, the whole selection is returned even if the click was on another
		/// row. A null selection gives an empty array.
		/// </summary>
		private UIRegistryKeyValueModel[] GetSelectedKeyValues()
		{
			var arrangedObjects = acKeyValues.ArrangedObjects();
			var selectedObjects = acKeyValues.SelectedObjects;
			if (tvKeyValues.ClickedRow > -1)
			{
				if (selectedObjects == null || selectedObjects.Length <= 1)
				{
					if (arrangedObjects.Length != 0)
					{
						var clickedValue = arrangedObjects[(int)tvKeyValues.ClickedRow] as UIRegistryKeyValueModel;
						return new[] { clickedValue };
					}
				}
			}

			if (selectedObjects == null)
			{
				return new UIRegistryKeyValueModel[0];
			}

			return selectedObjects.Select(obj => obj as UIRegistryKeyValueModel).ToArray();
		}

		/// <summary>
		/// Unwraps the clicked or selected NSTreeNode to the ITreeListNode it represents. It
		/// returns null when no row applies or when the row holds another kind of object.
		/// </summary>
		private ITreeListNode GetSelectedKeysNode()
		{
			var treeNode = GetSelectedTreeNode();
			if (treeNode == null)
			{
				return null;
			}

			return treeNode.RepresentedObject as ITreeListNode;
		}

		/// <summary>
		/// Builds the initial tree. The connection node, named Connection.NameExpanded so that
		/// ExtractRootKeyName can strip it, uses image 1; the hives use image 0. Each hive gets a
		/// placeholder child. Row 0, the connection node, is expanded so the hives are visible.
		/// </summary>
		private void LoadKeysTreeImages()
		{
			var imageList = new ImageList();
			imageList.Images.Add(ImageResources.GroupFolderSmall);
			imageList.Images.Add(ImageResources.RibbonSessionSmall);

			// The outline delegate is installed here because it needs the image list that maps
			// each node's ImageIndex to an image.
			ovKeys.Delegate = new OutlineViewDelegate(this, imageList);

			var rootNode = GetKeysTreeAppendNode(Connection.NameExpanded, 1, null);

			var classesRootNode = GetKeysTreeAppendNode(RootKeyClassesRootName, 0, rootNode);
			GetKeysTreeAppendNode(classesRootNode);

			var currentUserNode = GetKeysTreeAppendNode(RootKeyCurrentUserName, 0, rootNode);
			GetKeysTreeAppendNode(currentUserNode);

			var localMachineNode = GetKeysTreeAppendNode(RootKeyLocalMachineName, 0, rootNode);
			GetKeysTreeAppendNode(localMachineNode);

			var usersNode = GetKeysTreeAppendNode(RootKeyUsersName, 0, rootNode);
			GetKeysTreeAppendNode(usersNode);

			var currentConfigNode = GetKeysTreeAppendNode(RootKeyCurrentConfigName, 0, rootNode);
			GetKeysTreeAppendNode(currentConfigNode);

			ovKeys.ExpandItem(ovKeys.ItemAtRow(0));
		}

		/// <summary>
		/// Adds a row for a new value of the given type, selects it and starts editing its name.
		/// Nothing is sent to the host yet: when editing ends, IsNew makes TableValuesFieldDelegate
		/// create the value with empty data or drop the row. The untitled name is checked against
		/// the key's cached values.
		/// </summary>
		private void SetData(RemoteRegistryKeyValueType type)
		{
			var node = GetSelectedKeysNode();
			if (node == null)
			{
				return;
			}
			var key = node.Tag as UIRegistryKey;
			if (key == null)
			{
				return;
			}

			var newKeyValue = new UIRegistryKeyValueModel(new UIRegistryKeyValue())
			    {
					FormattedName = GetNextUntitledNameForArray(key.RemoteRegistryKeyValues),
					UIRegistryKeyValue =
					{
						Type = type
					},
					IsNew = true
			    };

			acKeyValues.AddObject(newKeyValue);
			acKeyValues.SelectedObjects = new[] { newKeyValue };

			// SelectionIndex is the row in the arranged order, which is the row that EditKeyValue
			// edits.
			var index = acKeyValues.SelectionIndex;

			EditKeyValue((int)index);
		}

		/// <summary>
		/// Deletes the selected key after confirmation. Hive and connection nodes carry keys
		/// without a FullPath, so ExtractRootKeyName returns empty and they are never sent for
		/// deletion. The tree and the parent's cached subkeys change only after the host answers 0.
		/// </summary>
		private void DeleteKey()
		{
			var keyToDelete = GetSelectedKeysNode();
			if (keyToDelete == null)
			{
				return;
			}

			if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources
					.AreYouSureYouWantToPermanentlyDeleteThisKeyAndAllOfItsSubkeys) == System.Windows.Forms.DialogResult.No)
			{
				return;
			}

			var regKey = keyToDelete.Tag as UIRegistryKey;
			if (regKey == null)
			{
				return;
			}

			var hKey = ConvertKeyToUint(ExtractRootKeyName(regKey.FullPath));
			if (hKey == NoKey)
			{
				return;
			}
			try
			{
				// Path is the subkey path relative to the hive, as set when the key was fetched or
				// created.
				var param = new RemoteRegistryKey
					{
						DefKey = (RemoteRegistryHive)hKey,
						SubKeyName = regKey.Path
					};

				var response = RemoteCommandManager.Execute<uint, RemoteRegistryKey>(Connection, RemoteCommands.RemoteRegistryKeyDelete,
					GetConnectionContext(), param);
				CheckError(response, MsgResources.UnableToDeleteKey, regKey.Path);
				if (response != 0)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				if (!IsSilent)
				{
					Kernel.UIService.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, _connectionHost) + ": " + ex.Message);
				}
				return;
			}

			{
				var parentRegKey = keyToDelete.ParentNode.Tag as UIRegistryKey;
				if (parentRegKey != null)
				{
					var subKeyDeleteResult = parentRegKey.SubRemoteRegistryKeys.Remove(regKey);
				}
			}

			// Removing the node inside TransformWillChangeValue lets the bound tree controller
			// reload. Afterwards the value list is rebuilt for the row that is now selected, or
			// cleared when none is.
			TransformWillChangeValue("keysTree", () => KeysTree.RemoveNode(keyToDelete, keyToDelete.ParentNode));

			var fullPath = string.Empty;
		    UIRegistryKey selectedRegKey = null;

			var selectedNode = GetSelectedKeysNode();
			if (selectedNode != null)
			{
                fullPath = selectedNode.FullPath;
			    selectedRegKey = selectedNode.Tag as UIRegistryKey;
			}

			RefreshKeyValues(selectedRegKey, fullPath);
		}

		/// <summary>
		/// Deletes the selected values one by one and stops at the first failure, so the values
		/// handled before it are already gone from both the host and the list. The confirmation is
		/// asked before the selected key is checked.
		/// </summary>
		private void DeleteKeyValues()
		{
			var keyValues = GetSelectedKeyValues();

			if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.
					DeletingCertainRegistryValuesCouldCauseSystemInstabilityAreYouSureYouWantToPermanentlyDeleteTheValuesSelected) == System.Windows.Forms.DialogResult.No)
			{
				return;
			}


			var selectedNode = GetSelectedKeysNode();

			if (selectedNode == null)
			{
				return;
			}

			var keyData = selectedNode.Tag as UIRegistryKey;
			if (keyData == null)
			{
				return;
			}

			var hKey = ConvertKeyToUint(ExtractRootKeyName(keyData.FullPath));

			foreach (var keyValue in keyValues)
			{
				var registryKeyValueModel = keyValue.UIRegistryKeyValue;
				if (registryKeyValueModel != null)
				{
					// An empty name marks the key's default value. Its row and cached entry stay,
					// and only their data is emptied after the host accepts the write.
					if (string.IsNullOrEmpty(registryKeyValueModel.Name))
					{
						var param = new RemoteRegistryKeyValueData
						{
							DefKey = hKey,
							SubKeyName = keyData.Path,
							ValueName = registryKeyValueModel.Name,
							ValueType = (int) RemoteRegistryKeyValueType.String,
							ValueDataString = string.Empty
						};

						var succeeded = SetKeyValue(param);
						if (!succeeded)
						{
							break;
						}

						// the default value is cleared instead of deleted
						registryKeyValueModel.Data = string.Empty;
						keyValue.SetData(string.Empty);
						continue;
					}
				}

				try
				{
					// The delete request names the value by its displayed FormattedName.
					var param = new RemoteRegistryKeyValue
					{
						DefKey = (RemoteRegistryHive)hKey,
						SubKeyName = keyData.Path,
						ValueName = keyValue.FormattedName
					};

					var response = RemoteCommandManager.Execute<uint, RemoteRegistryKeyValue>(Connection, RemoteCommands.RemoteRegistryKeyValueDelete,
						GetConnectionContext(), param);
					CheckError(response, MsgResources.UnableToDeleteKeyValue, keyValue.FormattedName);
					if (response != 0)
					{
						break;
					}
				}
				catch (Exception ex)
				{
					LogManager.LogSilentError(ex);
					// In silent mode the exception is only logged, and the row is kept in the
					// list.
					if (!IsSilent)
					{
						Kernel.UIService.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, _connectionHost) + ": " + ex.Message);
					}
					break;
				}
				// Reached only after the host answered 0: the row leaves the list and the value
				// leaves the key's cached list.
				acKeyValues.RemoveObject(keyValue);
				if (registryKeyValueModel != null)
				{
					var resultRemove = keyData.RemoteRegistryKeyValues.Remove(registryKeyValueModel);
				}
			}
		}

		/// <summary>
		/// Recomputes the bound flags from the clicked or selected rows. Example: with a hive node
		/// selected, KeysTreeHasSelection and KeysTreeRootChildSelected are true and
		/// KeysTreeRootSelected is false. A value with an empty name sets
		/// KeyValuesListSelectionNameEmpty.
		/// </summary>
		public override void SetControlStates()
		{
			base.SetControlStates();

			var keyNode = GetSelectedKeysNode();
			KeysTreeHasSelection = keyNode != null;
			KeysTreeRootSelected = keyNode != null && keyNode.ParentNode == null;
			KeysTreeRootChildSelected = keyNode != null && keyNode.ParentNode != null && keyNode.ParentNode.ParentNode == null;

			var keyValue = GetSelectedKeyValue();
			var keyValues = GetSelectedKeyValues();
			KeyValuesListHasSelection = keyValue != null;
			KeyValuesListHasMultipleSelection = keyValues != null && keyValues.Length > 1;
			KeyValuesListSelectionNameEmpty = keyValue != null && string.IsNullOrEmpty(keyValue.Name);
			KeyValuesListSelectionIsBinary = keyValue != null && keyValue.UIRegistryKeyValue.Type == RemoteRegistryKeyValueType.Binary;
		}

		/// <summary>
		/// Edits one value's data in a sheet chosen by its type. The dialog result is written with
		/// SetKeyValue and is copied into the row only when the host accepts it. Binary and any
		/// unlisted type have no case, so nothing happens for them.
		/// </summary>
		private void ModifyKey()
		{
			var keyValue = GetSelectedKeyValue();
			if (keyValue == null)
			{
				return;
			}

			var registryKeyValue = keyValue.UIRegistryKeyValue;
			if (registryKeyValue == null)
			{
				return;
			}

			var parentKeyNode = GetSelectedKeysNode();
			if (parentKeyNode == null)
			{
				return;
			}

			var parentKey = parentKeyNode.Tag as UIRegistryKey;
			if (parentKey == null)
			{
				return;
			}

			// The hive code comes from the parent key's FullPath and is carried as a plain number
			// in this request.
			var keyUnderPredefinedKey = ConvertKeyToUint(ExtractRootKeyName(parentKey.FullPath));

			var regKeyValueData = new RemoteRegistryKeyValueData
			    {
					DefKey = keyUnderPredefinedKey,
					SubKeyName = parentKey.Path,
					ValueName = registryKeyValue.Name,
					ValueType = (int) registryKeyValue.Type
			    };

			switch (registryKeyValue.Type)
			{
				case RemoteRegistryKeyValueType.String:
					{
						using (var modifyDialog = new ModifyRemoteRegistryKeyStringValueViewController())
						{
							// Only the String dialog shows the resource text for an unnamed
							// default value; the request still uses the empty name.
							var name = registryKeyValue.Name;
							if (string.IsNullOrEmpty(name))
							{
								name = UIResources.Default;
							}
							modifyDialog.Name = name;
							modifyDialog.Data = registryKeyValue.Data.ToString();
							if (DialogHelper.RunSheetForController(modifyDialog, View.Window) == System.Windows.Forms.DialogResult.OK)
							{
								regKeyValueData.ValueDataString = modifyDialog.Data;
								if (SetKeyValue(regKeyValueData))
								{
									keyValue.SetData(modifyDialog.Data ?? string.Empty);
								}
							}
						}
						break;
					}

				case RemoteRegistryKeyValueType.DWORD:
					{
						using (var modifyDialog = new ModifyRemoteRegistryKeyDQWORDValueViewController())
						{
						// DWORD and QWORD share one dialog. IsDWORD is set only here, and the
						// entered number is cast to uint for the request.
						modifyDialog.IsDWORD = true;
						modifyDialog.Name = registryKeyValue.Name;
						modifyDialog.SetDecimalValue(Convert.ToUInt32(registryKeyValue.Data));
						if (DialogHelper.RunSheetForController(modifyDialog, View.Window) == System.Windows.Forms.DialogResult.OK)
						{
							regKeyValueData.ValueDataDWORD = (uint) modifyDialog.GetDecimalValue();
							if (SetKeyValue(regKeyValueData))
							{
								keyValue.SetData(modifyDialog.GetDecimalValue());
							}
						}
						}
						break;
					}

				case RemoteRegistryKeyValueType.QWORD:
					{
						using (var modifyDialog = new ModifyRemoteRegistryKeyDQWORDValueViewController())
						{
							modifyDialog.Name = registryKeyValue.Name;
							modifyDialog.SetDecimalValue(Convert.ToUInt64(registryKeyValue.Data));
							if (DialogHelper.RunSheetForController(modifyDialog, View.Window) == System.Windows.Forms.DialogResult.OK)
							{
								regKeyValueData.ValueDataQWORD = modifyDialog.GetDecimalValue();
								if (SetKeyValue(regKeyValueData))
								{
									keyValue.SetData(modifyDialog.GetDecimalValue());
								}
							}
						}
						break;
					}

				case RemoteRegistryKeyValueType.MultiString:
					{
						using (var modifyDialog = new ModifyRemoteRegistryKeyMultiStringValueViewController())
						{
							modifyDialog.Name = registryKeyValue.Name;
							// The data is passed as a string array, so data of another type
							// reaches the dialog as null. A null result is sent as an empty list.
							modifyDialog.ValueData = registryKeyValue.Data as string[];
							if (DialogHelper.RunSheetForController(modifyDialog, View.Window) == System.Windows.Forms.DialogResult.OK)
							{
								regKeyValueData.ValueDataMultiString = modifyDialog.ValueData != null
									? modifyDialog.ValueData.ToList()
									: new List<string>();
								if (SetKeyValue(regKeyValueData))
								{
									keyValue.SetData(modifyDialog.ValueData);
								}
							}
						}
						break;
					}

				case RemoteRegistryKeyValueType.ExpandString:
					{
						using (var modifyDialog = new ModifyRemoteRegistryKeyStringValueViewController())
						{
							modifyDialog.Name = registryKeyValue.Name;
							modifyDialog.Data = registryKeyValue.Data.ToString();
							if (DialogHelper.RunSheetForController(modifyDialog, View.Window) == System.Windows.Forms.DialogResult.OK)
							{
								regKeyValueData.ValueDataString = modifyDialog.Data;
								if (SetKeyValue(regKeyValueData))
								{
									keyValue.SetData(modifyDialog.Data);
								}
							}
						}
						break;
					}
			}
		}

		/// <summary>
		/// Adds an untitled child key under the selected node and starts in-place editing of its
		/// name. The key is created on the host only when editing ends, in
		/// TextDelegate.EditingEnded, which removes the node again if the name clashes or creation
		/// fails.
		/// </summary>
		private void EditKeyName()
		{
			var selectedNode = GetSelectedTreeNode();
			var node = selectedNode != null ? selectedNode.RepresentedObject as ITreeListNode : null;

			if (node == null)
			{
				return;
			}

			var key = node.Tag as UIRegistryKey;
			if (key == null)
			{
				return;
			}

			// When the node is not yet expanded, this raises ItemWillExpand, which loads uncached
			// subkeys so that the untitled name is chosen against them.
			ovKeys.ExpandItem(selectedNode);

			ITreeListNode editedNode = null;
			TransformWillChangeValue("keysTree",
				() =>
				{
					// The new node gets no Tag; TextDelegate sets it to the created key on
					// success.
					editedNode = KeysTree.AppendNode(new[] { GetNextUntitledNameForArray(key.SubRemoteRegistryKeys) }, node);
					editedNode.ImageIndex = 0;
				});
			NSTreeNode childNode = null;
			// Finds the NSTreeNode that the tree controller created for the new node by comparing
			// represented objects.
			foreach (NSTreeNode child in selectedNode.Children)
			{
				if ((object)child.RepresentedObject == editedNode)
				{
					childNode = child;
					break;
				}
			}

			var index = ovKeys.RowForItem(childNode);
			var rowOutlineView = ovKeys.GetRowView(index, true);
			if (rowOutlineView == null)
			{
				return;
			}
			var cadidateTableCell = rowOutlineView.ViewAtColumn(0) as NSTableCellView;
			// EditColumn takes an event, so a synthetic mouse event at the row's origin is passed.
			// The row is selected and its text field made editable first, because the delegate
			// makes it read-only again when editing ends.
			var mouseDownEventToBeginEditing = NSEvent.MouseEvent(NSEventType.RightMouseUp, rowOutlineView.Frame.Location,
				NSEventModifierMask.AlphaShiftKeyMask,
				0,
				0,
				null, 0, 0, 0);

			ovKeys.SelectRow(index, false);
			cadidateTableCell.TextField.Editable = true;
			ovKeys.EditColumn(0, index, mouseDownEventToBeginEditing, true);
		}

		/// <summary>
		/// Starts an in-place rename of the clicked or selected value. The default value, which has
		/// an empty name, cannot be renamed. The new name is applied in
		/// TableValuesFieldDelegate.EditingEnded.
		/// </summary>
		private void ModifyKeyValueName()
		{
			var keyValue = GetSelectedKeyValue();
			if (keyValue == null)
			{
				return;
			}
			var registryKeyValue = keyValue.UIRegistryKeyValue;
			if (registryKeyValue == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(registryKeyValue.Name))
			{
				return;
			}
			// Selecting the value makes SelectionIndex its row in the displayed order.
			acKeyValues.SelectedObjects = new[] { keyValue };
			var selectedIndex = acKeyValues.SelectionIndex;
			var rowOutlineView = tvKeyValues.GetRowView((int)selectedIndex, true);
			if (rowOutlineView == null)
			{
				return;
			}
			var cadidateTableCell = rowOutlineView.ViewAtColumn(0) as NSTableCellView;
			var mouseDownEventToBeginEditing = NSEvent.MouseEvent(NSEventType.RightMouseUp, cadidateTableCell.Frame.Location,
				NSEventModifierMask.AlphaShiftKeyMask,
				0,
				0,
				null, 0, 0, 0);
			cadidateTableCell.TextField.Editable = true;
			tvKeyValues.EditColumn(0, (int)selectedIndex, mouseDownEventToBeginEditing, true);
		}

		/// <summary>
		/// These menu actions forward to the worker methods; the add-value items differ only in the
		/// type they pass to SetData.
		/// </summary>
		[Action("mnuBinaryValueClick:")]
		private void mnuBinaryValueClick(NSObject sender)
		{
			SetData(RemoteRegistryKeyValueType.Binary);
		}

		[Action("mnuCopyKeyNameClick:")]
		private void mnuCopyKeyNameClick(NSObject sender)
		{
			var selectedKeysNode = GetSelectedKeysNode();
			if (selectedKeysNode == null)
			{
				return;
			}
			// Copies the node's full tree path to the clipboard.
			var setText  = Kernel.ClipboardService.SetText(selectedKeysNode.FullPath);
		}

		[Action("mnuDeleteKeyClick:")]
		private void mnuDeleteKeyClick(NSObject sender)
		{
			DeleteKey();
		}

		[Action("mnuDeleteKeyValueClick:")]
		private void mnuDeleteKeyValueClick(NSObject sender)
		{
			DeleteKeyValues();
		}

		[Action("mnuDWORDValueClick:")]
		private void mnuDWORDValueClick(NSObject sender)
		{
			SetData(RemoteRegistryKeyValueType.DWORD);
		}

		[Action("mnuExpandableStringValueClick:")]
		private void mnuExpandableStringValueClick(NSObject sender)
		{
			SetData(RemoteRegistryKeyValueType.ExpandString);
		}

		[Action("mnuKeyClick:")]
		private void mnuKeyClick(NSObject sender)
		{
			EditKeyName();
		}

		[Action("mnuModifyKeyValueClick:")]
		private void mnuModifyKeyValueClick(NSObject sender)
		{
			ModifyKey();
		}

		[Action("mnuMultiStringValueClick:")]
		private void mnuMultiStringValueClick(NSObject sender)
		{
			SetData(RemoteRegistryKeyValueType.MultiString);
		}

		[Action("mnuQWORDValueClick:")]
		private void mnuQWORDValueClick(NSObject sender)
		{
			SetData(RemoteRegistryKeyValueType.QWORD);
		}

		/// <summary>
		/// Forces a reload of the selected node's subkeys and then of its values. A failed subkey
		/// request stops before the values are fetched.
		/// </summary>
		[Action("mnuRefreshKeysClick:")]
		private void mnuRefreshKeysClick(NSObject sender)
		{
			var selectedNode = GetSelectedKeysNode();
			if (selectedNode == null)
			{
				return;
			}

			var refreshed = false;
			TransformWillChangeValue("keysTree", () => refreshed = ClearOutChildrenNodes(selectedNode, true));
			if (!refreshed)
			{
				return;
			}

			var regKey = selectedNode.Tag as UIRegistryKey;
			RefreshKeyValues(regKey, selectedNode.FullPath, true);
		}

		/// <summary>
		/// Reloads the selected key's values from the host even when they are cached.
		/// </summary>
		[Action("mnuRefreshKeyValuesClick:")]
		private void mnuRefreshKeyValuesClick(NSObject sender)
		{
			var selectedKeysNode = GetSelectedKeysNode();
			if (selectedKeysNode == null)
			{
				return;
			}

			var regKey = selectedKeysNode.Tag as UIRegistryKey;
			RefreshKeyValues(regKey, selectedKeysNode.FullPath, true);
		}

		[Action("mnuRenameKeyValueClick:")]
		private void mnuRenameKeyValueClick(NSObject sender)
		{
			ModifyKeyValueName();
		}

		[Action("mnuStringValueClick:")]
		private void mnuStringValueClick(NSObject sender)
		{
			SetData(RemoteRegistryKeyValueType.String);
		}

		/// <summary>
		/// Replaces a node's children with the subkeys found on the host and returns false only
		/// when the request throws. It does nothing for the connection node, or when subkeys are
		/// cached and force is false. A key with no cached subkeys is queried again on each
		/// expansion.
		/// </summary>
		private bool ClearOutChildrenNodes(ITreeListNode rootKeyNode, bool force = false)
		{
			if (rootKeyNode == null)
			{
				return true;
			}

			if (rootKeyNode.ParentNode == null)
			{
				return true;
			}

			var fullPath = rootKeyNode.FullPath;
			var rootKey = rootKeyNode.Tag as UIRegistryKey;
			if (rootKey != null)
			{
				if (rootKey.SubRemoteRegistryKeys.Count > 0 && !force)
				{
					return true;
				}
			}
			// An unknown hive name leaves the node as it is.
			uint hKey = ConvertKeyToUint(ExtractRootKeyName(fullPath));
			if (hKey == NoKey)
			{
				return true; // nothing to do!
			}

			// Example: the tree path "host\HKEY_LOCAL_MACHINE\SOFTWARE" asks for the subkeys of
			// "SOFTWARE" under HkeyLocalMachine, and a hive node asks with an empty subkey path.
			var keyPath = ExtractSubKeyPath(fullPath);
			RemoteRegistryKey[] remoteKey;
			try
			{
				var param = new RemoteRegistryKey
				{
					DefKey = (RemoteRegistryHive)hKey,
					SubKeyName = keyPath
				};

				remoteKey = RemoteCommandManager.Execute<RemoteRegistryKey[], RemoteRegistryKey>(Connection, 
					RemoteCommands.RemoteRegistryKeyGetList, GetConnectionContext(), param);
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				if (!IsSilent)
				{
					Kernel.UIService.ShowMessage(String.Format(MsgResources.UnableToConnectToHostX, _connectionHost) + ": " + ex.Message);
				}
				return false;
			}

			// No subkeys returned means the "None" placeholder is taken out, and on a forced
			// refresh any old children too, so the node stops showing as expandable.
			if (remoteKey == null || remoteKey.Length == 0)
			{
				// no subkeys found: just remove the placeholder node
				if (rootKeyNode.Nodes.Nodes.Length != 0)
				{
					if (rootKeyNode.Nodes.Nodes[0].Tag == RootKeyNone)
					{
						rootKeyNode.Nodes.RemoveNodeAt(0);
					}
				}

				if (force)
				{
					rootKeyNode.Nodes.Clear();
					rootKey?.SubRemoteRegistryKeys.Clear();
				}

				return true;
			}

			// Existing children, the placeholder included, are dropped together with the cached
			// subkeys before the fetched subkeys are added.
			rootKeyNode.Nodes.Clear();
			rootKey?.SubRemoteRegistryKeys.Clear();

			foreach (var remKey in remoteKey)
			{
				// The last segment of the returned subkey path is the display name, and the whole
				// path becomes Path. FullPath is the parent's tree path, which the code only reads
				// to find the hive.
				var lastSubKeyName = remKey.SubKeyName.Split('\\').LastOrDefault();

				var ukey = new UIRegistryKey
				{
					Name = lastSubKeyName,
					Path = remKey.SubKeyName,
					FullPath = fullPath
				};

				rootKey?.SubRemoteRegistryKeys.Add(ukey);
				var node = GetKeysTreeAppendNode(lastSubKeyName, ukey, rootKeyNode);
			}

			return true;
		}

		/// <summary>
		/// Fills key.RemoteRegistryKeyValues from the host unless values are cached and forceLoad
		/// is false. The list is cleared before the request, so after an exception it stays empty
		/// and the next selection tries again.
		/// </summary>
		private void PopulateFromRegistry(UIRegistryKey key, uint hive, string path, bool forceLoad)
		{
			if (key.RemoteRegistryKeyValues.Count == 0 || forceLoad)
			{
				key.RemoteRegistryKeyValues.Clear();
				try
				{
					var param = new RemoteRegistryKey
					{
						DefKey = (RemoteRegistryHive)hive,
						SubKeyName = ExtractSubKeyPath(path)
					};

					var remoteValues =
						RemoteCommandManager.Execute<RemoteRegistryKeyValueData[], RemoteRegistryKey>(Connection,
							RemoteCommands.RemoteRegistryKeyValueGetList,
							GetConnectionContext(), param);
					if (remoteValues != null)
					{
						foreach (var remoteValue in remoteValues)
						{
							var ukey = new UIRegistryKeyValue
							{
								Name = remoteValue.ValueName,
								Type = (RemoteRegistryKeyValueType)remoteValue.ValueType,
								Data = remoteValue.GetValueData()
							};
							key.RemoteRegistryKeyValues.Add(ukey);
						}
					}
				}
				catch (Exception ex)
				{
					LogManager.LogSilentError(ex);
					if (!IsSilent)
					{
						Kernel.UIService.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, _connectionHost) + ": " + ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// If empty, the remote values must be retrieved from the remote host.
		/// </summary>
		/// <param name="key">The Registry key, normally is a subkey of hkey.</param>
		/// <param name="path">Path of the key starting from root</param>
		/// <param name="forceLoad">Force the UIRegistryKeyValue to reload the data when true.</param>
		private void RefreshKeyValues(UIRegistryKey key, string path, bool forceLoad = false)
		{
			// The list is cleared first in every case, so a null key or an unknown hive leaves it
			// empty.
			acKeyValues.Clear();

			if (key == null)
			{
				return;
			}

			// convert root key name to hive number
			uint hive = ConvertKeyToUint(ExtractRootKeyName(path));
			if (hive == NoKey)
			{
				return; // nothing to do
			}

			PopulateFromRegistry(key, hive, path, forceLoad);
			// list the values sorted by name
			foreach (var ukey in key.RemoteRegistryKeyValues.OrderBy(val => val.Name).ToList())
			{
				acKeyValues.AddObject(new UIRegistryKeyValueModel(ukey));
			}
		}

		private void SetKeyStatus(string path)
		{
			KeyStatus = path;
		}

		/// <summary>
		/// Writes one value and returns true only when the host answers 0. Error codes go to
		/// CheckError. Exceptions are logged, shown unless IsSilent is set, and yield false.
		/// </summary>
		private bool SetKeyValue(RemoteRegistryKeyValueData param)
		{
			try
			{
				var response = RemoteCommandManager.Execute<uint, RemoteRegistryKeyValueData>(Connection, RemoteCommands.RemoteRegistryKeyValueSet,
					GetConnectionContext(), param);
				CheckError(response, MsgResources.UnableToSetKeyValue, param.ValueName);
				return response == 0;
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				if (!IsSilent)
				{
					Kernel.UIService.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, _connectionHost) + ": " + ex.Message);
				}
				return false;
			}
		}

		/// <summary>
		/// Shows a message for a non-zero result code. Code 5 maps to the access-denied text. Any
		/// other code maps to the system message for that Win32 code, or to a generic text if that
		/// is empty, followed by the code in parentheses. Example: code 2 gives the title, the
		/// message, the system text for 2 and "  (2)". Code 0 shows nothing. The message appears
		/// even when IsSilent is set.
		/// </summary>
		private void CheckError(uint internalError, string title, string message)
		{
			string strError = null;

			switch (internalError)
			{
				case 0:
					// do nothing!
					break;
				case 5:
					strError = MsgResources.AccessDenied;
					break;
				default:
					{
						var strine = new Win32Exception((int)internalError).Message;
						strError = string.IsNullOrEmpty(strine) ? MsgResources.UnknownError : strine;
						strError += "  (" + internalError.ToString() + ")";
					}
					break;
			}

			if (strError != null)
			{
				Kernel.UIService.ShowMessage(title + ":  " + message + ":  " + strError);
			}
		}

		/// <summary>
		/// Starts in-place editing of the first column in the given row. GetRowView with true
		/// creates the row view if needed; if none comes back, the call ends.
		/// </summary>
		private void EditKeyValue(int index)
		{
			var rowView = tvKeyValues.GetRowView(index, true);
			if (rowView == null)
			{
				return;
			}
			var cadidateTableCell = rowView.ViewAtColumn(0) as NSTableCellView;
			var mouseDownEventToBeginEditing = NSEvent.MouseEvent(NSEventType.RightMouseUp, cadidateTableCell.Frame.Location,
				NSEventModifierMask.AlphaShiftKeyMask,
				0,
				0,
				null, 0, 0, 0);
			cadidateTableCell.TextField.Editable = true;
			tvKeyValues.EditColumn(0, index, mouseDownEventToBeginEditing, true);
		}

		/// <summary>
		/// Wraps a change to the named key in WillChangeValue and DidChangeValue so that bound
		/// controllers reload; the action runs between the two calls.
		/// </summary>
		private void TransformWillChangeValue(string context, Action action)
		{
			WillChangeValue(context);
			action();
			DidChangeValue(context);
		}

		/// <summary>
		/// The timer is stopped so that it fires once per restart. SetControlStates is handed to
		/// Kernel.UIService.Invoke rather than called on the timer's thread.
		/// </summary>
		private void DelayedSetControlStatesTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			_delayedSetControlStatesTimer.Stop();
			Kernel.UIService.Invoke(DelayedSetControlStatesTimerElapsedCallback);
		}

		private void DelayedSetControlStatesTimerElapsedCallback()
		{
			SetControlStates();
		}

		#region MenuDelegate

		/// <summary>
		/// Keeps the context menus' item states current. They are recomputed right before a menu
		/// opens, so they reflect the clicked row, and again after the debounce delay once it
		/// closes.
		/// </summary>
		private class MenuDelegate : NSMenuDelegate
		{
			private readonly EmbeddedRemoteRegistryViewController _helper;

			public MenuDelegate(EmbeddedRemoteRegistryViewController registryViewController)
			{
				_helper = registryViewController;
			}

			public override void MenuDidClose(NSMenu menu)
			{
				_helper.DelayedSetControlStates();
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
				// Not used
			}

			public override void MenuWillOpen(NSMenu menu)
			{
				_helper.SetControlStates();
			}
		}

		#endregion

		#region OutlineViewDelegate

		/// <summary>
		/// Supplies cell views for the keys outline and loads subkeys lazily on expansion. Cells
		/// bind their text to the node name and their image to the node's ImageIndex through the
		/// image-list transformer. Their text fields share one TextDelegate, which commits new key
		/// names.
		/// </summary>
		private class OutlineViewDelegate : NSOutlineViewDelegate
		{
			private readonly EmbeddedRemoteRegistryViewController _helper;
			private readonly ImageListIndexToImageTransformer _imageListIndexTransformer;
			private readonly TextDelegate _textDelegate;

			public OutlineViewDelegate(EmbeddedRemoteRegistryViewController registryViewController,
				ImageList imageList)
			{
				_helper = registryViewController;

				_imageListIndexTransformer = new ImageListIndexToImageTransformer(imageList);
				_textDelegate = new TextDelegate(_helper);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				var cellView = (NSTableCellView)outlineView.MakeView("ovKeysCell", this);
				cellView.TextField.Bind(Extensions.ToNSString("value"), item, "representedObject.name", ObjectHelper.NSDictionaryEmpty);
				cellView.TextField.Delegate = _textDelegate;
				cellView.ImageView.Bind(Extensions.ToNSString("value"), item, "representedObject.imageIndex",
					NSDictionary.FromObjectAndKey(_imageListIndexTransformer, AppkitConstants.NSValueTransformerBindingOption));
				return cellView;
			}

			public override void ItemWillExpand(NSNotification notification)
			{
				// AppKit puts the expanding item under the NSObject key of the notification's user
				// info.
				var expandingItem = notification.UserInfo.ObjectForKey(new NSString("NSObject")) as NSTreeNode;
				if (expandingItem == null)
				{
					return;
				}
				var expandingProject = expandingItem.RepresentedObject as ITreeListNode;
				if (expandingProject == null)
				{
					return;
				}
				// Loads subkeys without force, so cached subkeys are kept. The result is ignored
				// here because failures are reported inside.
				_helper.ClearOutChildrenNodes(expandingProject);
			}

			/// <summary>
			/// Commits the name typed into a new key's cell. An empty name becomes the next
			/// untitled name. A name already used by a sibling, or a failed create on the host,
			/// removes the node again. On success the node is tagged with the new key and the key
			/// joins the parent's cached subkeys.
			/// </summary>
			private class TextDelegate : NSTextFieldDelegate
			{
				private readonly EmbeddedRemoteRegistryViewController _helper;

				public TextDelegate(EmbeddedRemoteRegistryViewController registryViewController)
				{
					_helper = registryViewController;
				}

				public override void EditingEnded(NSNotification notification)
				{
					var textFiled = notification.Object as NSTextField;
					if (textFiled == null)
					{
						return;
					}
					// Made read-only again, so editing stays enabled only for the duration of one
					// edit.
					textFiled.Editable = false;
					
					var rowIndex = _helper.ovKeys.RowForView(textFiled);

					var nsTreeNode = _helper.ovKeys.ItemAtRow(rowIndex) as NSTreeNode;
					if (nsTreeNode == null)
					{
						return;
					}
					var node = nsTreeNode.RepresentedObject as ITreeListNode;
					if (node == null)
					{
						return;
					}
					if (node.ParentNode == null)
					{
						return;
					}

					var parentNode = node.ParentNode.Tag as UIRegistryKey;
					if (parentNode == null)
					{
						return;
					}

					var keyName = textFiled.StringValue;

					if (string.IsNullOrEmpty(keyName))
					{
						keyName = _helper.GetNextUntitledNameForArray(parentNode.SubRemoteRegistryKeys);
					}

					// The check runs against the parent's cached subkeys. The new node has no key
					// there yet, so it never clashes with itself.
					bool nameAlreadyExist = parentNode.SubRemoteRegistryKeys.Any(key => key.Name == keyName);

					if (nameAlreadyExist)
					{
						Kernel.UIService.ShowWarningMessage(string.Format(MsgResources.TheRegistryEditorCannotNameAValueXTheSpecifiedValueNameAlreadyExistsTypeAnotherNameAndTryAgain, keyName), false);
						_helper.TransformWillChangeValue("keysTree", () => _helper.KeysTree.RemoveNode(node, node.ParentNode));
						return;
					}

					// The new key's subkey path is its parent's tree path and its name, with the first two segments
					// dropped. For example, "host\HKEY_CURRENT_USER\Software\New Key #1" gives
					// "Software\New Key #1".
					var fullParentKeyPath = _helper.ExtractSubKeyPath(node.ParentNode.FullPath + "\\" + keyName);
					var remoteRegistryKey = new UIRegistryKey
						{
							Name = keyName,
							Path = fullParentKeyPath,
							FullPath = node.FullPath
						};

					// The hive comes from the new node's tree path, whose second segment is the
					// hive name.
					var hive = _helper.ConvertKeyToUint(_helper.ExtractRootKeyName(remoteRegistryKey.FullPath));

					if (_helper.CreateKey(hive, remoteRegistryKey.Path))
					{
						node.Tag = remoteRegistryKey;
						parentNode.SubRemoteRegistryKeys.Add(remoteRegistryKey);
					}
					else
					{
						_helper.TransformWillChangeValue("keysTree", () => _helper.KeysTree.RemoveNode(node, node.ParentNode));
					}
				}
			}
		}

		#endregion

		#region SplitViewDelegate

		/// <summary>
		/// Keeps the left pane's size when the split view is resized, and the other pane takes up
		/// the change.
		/// </summary>
		private class SplitViewDelegate : NSSplitViewDelegate
		{
			private readonly EmbeddedRemoteRegistryViewController _helper;

			public SplitViewDelegate(EmbeddedRemoteRegistryViewController registryViewController)
			{
				_helper = registryViewController;
			}

			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				if (view == _helper.leftView)
				{
					return false;
				}
				return true;
			}
		}

		#endregion SplitViewDelegate

		#region TableValuesDelegate

		/// <summary>
		/// Installs TableValuesFieldDelegate only on cells whose identifier is
		/// tvKeyValuesValueCell, so only edits in those cells are committed to the host.
		/// </summary>
		private class TableValuesDelegate : NSTableViewDelegate
		{
			private readonly EmbeddedRemoteRegistryViewController _helper;
			private readonly TableValuesFieldDelegate _fieldDelegate;

			public TableValuesDelegate(EmbeddedRemoteRegistryViewController registryViewController)
			{
				_helper = registryViewController;
				_fieldDelegate = new TableValuesFieldDelegate(_helper);
			}

			public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				var view = (NSTableCellView)tableView.MakeView(tableColumn.Identifier, this);
				if (view.Identifier == "tvKeyValuesValueCell")
				{
					view.TextField.Delegate = _fieldDelegate;
				}

				return view;
			}

			/// <summary>
			/// Commits the name typed into a value row. A new row from SetData is created on the
			/// host with empty data; an existing value is written under the new name and its old
			/// name is deleted. A clash or a failed write reverts an existing row's name and
			/// removes a new row.
			/// </summary>
			private class TableValuesFieldDelegate : NSTextFieldDelegate
			{
				private readonly EmbeddedRemoteRegistryViewController _helper;

                public TableValuesFieldDelegate(EmbeddedRemoteRegistryViewController registryViewController)
                {
					_helper = registryViewController;
				}

				/// <summary>
				/// An out-of-range row, a missing tree selection or a node without a key ends the
				/// call, and by then the text field is already read-only.
				/// </summary>
				public override void EditingEnded(NSNotification notification)
				{
					var textField = notification.Object as NSTextField;
					if (textField == null)
					{
						return;
					}

					textField.Editable = false;

					var index = _helper.tvKeyValues.RowForView(textField);

					var objects = _helper.acKeyValues.ArrangedObjects();
					if (objects == null || index < 0 || index >= objects.Length)
					{
						return;
					}

					var valueModel = objects[(int)index] as UIRegistryKeyValueModel;

					var registryKeyValue = valueModel.UIRegistryKeyValue;

					var keyName = textField.StringValue;

					var selectedNode = _helper.GetSelectedKeysNode();
					if (selectedNode == null)
					{
						return;
					}

					var keyValue = selectedNode.Tag as UIRegistryKey;
					if (keyValue == null)
					{
						return;
					}

					// Clashes are checked against the key's cached values.
					bool nameAlreadyExist = keyValue.RemoteRegistryKeyValues.Any(key => key.Name == keyName);
					// Ending a rename with the value's own name is not a clash; the row keeps its
					// name.
					if (!valueModel.IsNew && keyName == registryKeyValue.Name)
					{
						valueModel.FormattedName = registryKeyValue.Name;
						return;
					}
					if (nameAlreadyExist)
					{
						// An empty name clashes only when the cache holds a default value, hence
						// the separate empty-name message.
						if (string.IsNullOrEmpty(keyName))
						{
							Kernel.UIService.ShowWarningMessage(MsgResources.TheSpecifiedValueNameIsEmptyTypeAnotherNameAndTryAgain, false);
						}
						else
						{
							Kernel.UIService.ShowWarningMessage(string.Format(MsgResources.TheRegistryEditorCannotNameAValueXTheSpecifiedValueNameAlreadyExistsTypeAnotherNameAndTryAgain, keyName), false);
						}
						if (!valueModel.IsNew)
						{
							valueModel.FormattedName = registryKeyValue.Name;
							return;
						}
						_helper.acKeyValues.RemoveObject(valueModel);
						return;
					}

					// With no clash, an empty name becomes the next untitled name.
					if (string.IsNullOrEmpty(keyName))
					{
						keyName = _helper.GetNextUntitledNameForArray(keyValue.RemoteRegistryKeyValues);
					}

					var type = registryKeyValue.Type;

					var hKey = _helper.ConvertKeyToUint(_helper.ExtractRootKeyName(keyValue.FullPath));

					RemoteRegistryKeyValueData param;
					object data = null;
					// A new value is written with empty data of its type: an empty string, an
					// empty list or zero. Example: a new DWORD is written as 0, and the row's data
					// becomes (uint)0. For a type not listed, data stays null, so no write happens
					// and the row is removed.
					if (valueModel.IsNew)
					{
						param = new RemoteRegistryKeyValueData
						{
							DefKey = hKey,
							SubKeyName = keyValue.Path,
							ValueName = keyName,
							ValueType = (int) type,
							ValueDataString = string.Empty
						};
						switch (type)
						{
							case RemoteRegistryKeyValueType.String:
							case RemoteRegistryKeyValueType.ExpandString:
								param.ValueDataString = string.Empty;
								data = string.Empty;
								break;
							case RemoteRegistryKeyValueType.Binary:
								param.ValueDataBinary = new List<int>();
								data = new int[0];
								break;
							case RemoteRegistryKeyValueType.DWORD:
								param.ValueDataDWORD = 0;
								data = (uint)0;
								break;
							case RemoteRegistryKeyValueType.QWORD:
								param.ValueDataQWORD = 0;
								data = (ulong)0;
								break;
							case RemoteRegistryKeyValueType.MultiString:
								param.ValueDataMultiString = new List<string>();
								data = new string[0];
								break;
						}
					}
					else
					{
						// An existing value keeps its data. A null Data skips the write, and the
						// name change is cancelled.
						data = registryKeyValue.Data;
						param = new RemoteRegistryKeyValueData
						{
							DefKey = hKey,
							SubKeyName = keyValue.Path,
							ValueName = keyName,
							ValueType = (int) registryKeyValue.Type
						};
						param.SetValueData(data);
					}

					// The row's name, type and data change only after the host accepts the write.
					if (data != null && _helper.SetKeyValue(param))
					{
						var oldName = registryKeyValue.Name;
						valueModel.CommitNameChange();
						valueModel.SetKeyValueType(type);
						valueModel.SetData(data);
						// The committed value is appended only when the cached list does not
						// already hold the same object.
						if (!keyValue.RemoteRegistryKeyValues.Contains(valueModel.UIRegistryKeyValue))
						{
							keyValue.RemoteRegistryKeyValues.Add(valueModel.UIRegistryKeyValue);
						}
						// A rename is a write of the value under the new name followed by a delete
						// of the old name; a new value has no old name to delete. A failure of the
						// delete is reported, and both names then remain on the host.
						if (!valueModel.IsNew)
						{
							var registryKeyValue1 = new RemoteRegistryKeyValue
								{
									DefKey = (RemoteRegistryHive)hKey,
									SubKeyName = keyValue.Path,
									ValueName = oldName
								};
							try
							{
								var deleteResponse = RemoteCommandManager.Execute<uint, RemoteRegistryKeyValue>(_helper.Connection, RemoteCommands.RemoteRegistryKeyValueDelete,
									_helper.GetConnectionContext(), registryKeyValue1);
								_helper.CheckError(deleteResponse, MsgResources.UnableToDeleteKeyValue, oldName);
							}
							catch (Exception ex)
							{
								LogManager.LogSilentError(ex);
								if (!_helper.IsSilent)
								{
									Kernel.UIService.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, _helper._connectionHost) + ": " + ex.Message);
								}
							}
						}
					}
					else if (valueModel.IsNew)
					{
						_helper.acKeyValues.RemoveObject(valueModel);
					}
					else
					{
						valueModel.CancelNameChange();
					}
					// Cleared on every path that reaches here, so a later edit of this row is
					// treated as a rename.
					valueModel.IsNew = false;
				}
			}
		}

		#endregion TableValuesDelegate
	}
}
