/*
 * Browses and edits the registry of a remote Windows host in an AppKit view: an outline of keys
 * backed by the exported KeysTree and a table of the selected key's values backed by acKeyValues.
 * Every remote read and write goes through RemoteCommandManager.Execute, with a ConnectionContext
 * built from the host text and the credentials captured by Initialize and then PrepareConnection.
 * Subkeys load lazily: each key node gets a shared placeholder child so it shows as expandable,
 * and expanding it calls updateNode, which swaps the placeholder for fetched subkeys and caches
 * them in UIRegistryKey.SubRemoteRegistryKeys. New subkeys and values are first appended locally
 * and put into in-place editing; the text field delegates' EditingEnded handlers then create or
 * rename them on the host. The KVO-exported flags for enabling controls are recomputed by
 * SetControlStates, either at once or after a 250 ms debounce.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Timers;
using System.Windows.Forms;
using AppKit;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Scaffolds;
using Daldevel.Drawing;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedRemoteRegistryViewController")]
	public class EmbeddedRemoteRegistryViewController : BaseEmbeddedViewController
	{
		/// <summary>
		/// One shared instance tags every placeholder child; updateNode recognises a placeholder by
		/// comparing the Tag against this reference, so it must never be replaced or copied.
		/// </summary>
		private static readonly UIRegistryKey placeholderRegistryKey = new UIRegistryKey { Name = "..." };

		private string _keyStatus;
		private bool _keyValuesListHasMultipleSelection;
		private bool _keyValuesListHasSelection;
		private bool _keyValuesListSelectionIsBinary;
		private bool _keyValuesListSelectionNameEmpty;
		private NSIndexPath[] _keysSelectionIndexPaths;
		private bool _keysTreeHasSelection;
		private bool _keysTreeRootChildSelected;
		private bool _keysTreeRootSelected;
		/// <summary>
		/// Defaults to hostText in Initialize when empty, and supplies the window title.
		/// </summary>
		private string connectionName;
		/// <summary>
		/// Host name passed in every ConnectionContext and shown in connection error messages;
		/// Initialize falls back to the connection name when it is empty.
		/// </summary>
		private string hostText;
		/// <summary>
		/// Debounce timer for DelayedSetControlStates. Restarting it on each call means a burst of
		/// calls produces a single SetControlStates about 250 ms after the last one.
		/// </summary>
		private readonly System.Timers.Timer _selectionChangeTimer = new System.Timers.Timer { Interval = 250 };
		private readonly TreeList _keysTree = new TreeList();

		public EmbeddedRemoteRegistryViewController(nint handle) : base(handle)
		{
		}

		/// <summary>
		/// Initialize runs before PrepareConnection, so when the prepared tool credentials have a
		/// user name they overwrite the host credentials that Initialize copied.
		/// </summary>
		public EmbeddedRemoteRegistryViewController(Connection connection) : base("EmbeddedRemoteRegistryView")
		{
			Connection = connection;
			Initialize(connection, connection.NameExpanded, connection.Host, false);
			PrepareConnection();
		}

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
		/// When true, exceptions from remote calls are only logged, with no message box. Non-zero
		/// result codes are still reported by remoteRegUnsuccessfulAlert, which does not check this
		/// flag.
		/// </summary>
		public bool IsSilent { get; set; }

		/// <summary>
		/// Each exported setter wraps the assignment in WillChangeValue/DidChangeValue under its
		/// export name, so controls bound to that key in the nib are notified.
		/// </summary>
		[Export("keyStatus")]
		public string KeyStatus
		{
			get { return _keyStatus; }
			set
			{
				this.WillChangeValue("keyStatus");
				_keyStatus = value;
				this.DidChangeValue("keyStatus");
			}
		}

		/// <summary>Gets or sets a value indicating whether the key values list has multiple selection.</summary>
		[Export("keyValuesListHasMultipleSelection")]
		public bool KeyValuesListHasMultipleSelection
		{
			get { return _keyValuesListHasMultipleSelection; }
			set
			{
				this.WillChangeValue("keyValuesListHasMultipleSelection");
				_keyValuesListHasMultipleSelection = value;
				this.DidChangeValue("keyValuesListHasMultipleSelection");
			}
		}

		/// <summary>Gets or sets a value indicating whether the key values list has selection.</summary>
		[Export("keyValuesListHasSelection")]
		public bool KeyValuesListHasSelection
		{
			get { return _keyValuesListHasSelection; }
			set
			{
				this.WillChangeValue("keyValuesListHasSelection");
				_keyValuesListHasSelection = value;
				this.DidChangeValue("keyValuesListHasSelection");
			}
		}

		/// <summary>Gets or sets a value indicating whether the key values list has binary selection.</summary>
		[Export("keyValuesListSelectionIsBinary")]
		public bool KeyValuesListSelectionIsBinary
		{
			get { return _keyValuesListSelectionIsBinary; }
			set
			{
				this.WillChangeValue("keyValuesListSelectionIsBinary");
				_keyValuesListSelectionIsBinary = value;
				this.DidChangeValue("keyValuesListSelectionIsBinary");
			}
		}

		[Export("keyValuesListSelectionNameEmpty")]
		public bool KeyValuesListSelectionNameEmpty
		{
			get { return _keyValuesListSelectionNameEmpty; }
			set
			{
				this.WillChangeValue("keyValuesListSelectionNameEmpty");
				_keyValuesListSelectionNameEmpty = value;
				this.DidChangeValue("keyValuesListSelectionNameEmpty");
			}
		}

		/// <summary>
		/// Setting the outline selection also loads the newly selected key's values into the table
		/// and puts its full path in KeyStatus.
		/// </summary>
		[Export("keysSelectionIndexPaths")]
		public NSIndexPath[] KeysSelectionIndexPaths
		{
			get { return _keysSelectionIndexPaths; }
			set
			{
				this.WillChangeValue("keysSelectionIndexPaths");
				_keysSelectionIndexPaths = value;
				this.DidChangeValue("keysSelectionIndexPaths");

				var node = keysTreeGetSelectedNode();

				// With no selection, or with the root connection node selected, there is no
				// registry key to read, so the values table is just cleared.
				if (node == null || node.ParentNode == null)
				{
					Daldevel.RemoteDesktopManager.Services.Extensions.Clear(acKeyValues);
					return;
				}

				var fullPath = node.FullPath;
				var remoteRegistryKey = node.Tag as UIRegistryKey;
				// force is false, so cached values are reused when the key already has some;
				// otherwise getKeyValues fetches them from the host.
				getKeyValues(remoteRegistryKey, fullPath, false);

				updateKeyStatus(fullPath);
			}
		}

		/// <summary>
		/// The tree model whose nodes the outline rows represent. Code that changes its structure
		/// goes through WillChangeAndDidChangeValue so the outline sees the change.
		/// </summary>
		[Export("keysTree")]
		public TreeList KeysTree
		{
			get { return _keysTree; }
		}

		[Export("keysTreeHasSelection")]
		public bool KeysTreeHasSelection
		{
			get { return _keysTreeHasSelection; }
			set
			{
				this.WillChangeValue("keysTreeHasSelection");
				_keysTreeHasSelection = value;
				this.DidChangeValue("keysTreeHasSelection");
			}
		}

		/// <summary>
		/// True when a hive node, a direct child of the root connection node, is selected.
		/// </summary>
		[Export("keysTreeRootChildSelected")]
		public bool KeysTreeRootChildSelected
		{
			get { return _keysTreeRootChildSelected; }
			set
			{
				this.WillChangeValue("keysTreeRootChildSelected");
				_keysTreeRootChildSelected = value;
				this.DidChangeValue("keysTreeRootChildSelected");
			}
		}

		[Export("keysTreeRootSelected")]
		public bool KeysTreeRootSelected
		{
			get { return _keysTreeRootSelected; }
			set
			{
				this.WillChangeValue("keysTreeRootSelected");
				_keysTreeRootSelected = value;
				this.DidChangeValue("keysTreeRootSelected");
			}
		}

		protected string Domain { get; set; }

		protected SecureString Password { get; set; }

		protected string UserName { get; set; }

		/// <summary>Awakes from nib.</summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Subscribed here rather than in a constructor, so the debounce only fires once the
			// nib is loaded.
			_selectionChangeTimer.Elapsed += OnSelectionChangedTimerElapsed;

			// Key values
			tvKeyValues.Delegate = new KeyValuesDelegate(this);

			svSplitView.Delegate = new SplitViewDelegate(this);

			// A single delegate instance serves both context menus; its callbacks do not depend on
			// which menu raised them.
			var delegateInstance = new ContextMenuDelegate(this);
			ovKeysMenu.Delegate = delegateInstance;
			tvKeyValuesMenu.Delegate = delegateInstance;
		}

		public EmbeddedRemoteRegistryView View
		{
			get { return (EmbeddedRemoteRegistryView) base.View; }
		}

		/// <summary>
		/// Disposes each outlet that is still set and nulls it, so a second call does nothing.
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

		/// <summary>Ons the selection changed timer elapsed.</summary>
		private void OnSelectionChangedTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// AutoReset is left at its default, so the timer is stopped here to get one-shot
			// behaviour. Elapsed runs on a thread-pool thread, hence the marshal through
			// UIService.Invoke before any AppKit property is touched.
			_selectionChangeTimer.Stop();

			Kernel.UIService.Invoke(() => SetControlStates());
		}

		/// <summary>Delayed set control states.</summary>
		public void DelayedSetControlStates()
		{
			// Stop followed by Start restarts the 250 ms countdown instead of queuing another
			// tick.
			_selectionChangeTimer.Stop();
			_selectionChangeTimer.Start();
		}

		/// <summary>Initializes the specified connection name.</summary>
		public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
		{
			// Reads base.View before the connection setup; the value is not used further in this
			// method.
			var view = View;

			if (connection != null)
			{
				// Works on a prepared copy, so the Connection passed in is not modified. Its host
				// user, domain and password become the credentials for every remote call.
				Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);

				UserName = Connection.HostUserName;
				Domain = Connection.HostDomain;
				Password = Connection.HostPassword.ToSecureString();
			}
			else
			{
				Connection = null;
			}

			hostText = host;
			this.connectionName = connectionName;

			// If host is null or empty, and we have a connection name
			if (string.IsNullOrEmpty(hostText))
			{
				hostText = this.connectionName;
			}

			if (string.IsNullOrEmpty(this.connectionName))
			{
				this.connectionName = hostText;
			}

			this.Text = UIResources.FreEmbeddedRemoteRegistryTitle + this.connectionName;

			// buildTree reads Connection.NameExpanded for the root node, so this method needs a
			// non-null connection to reach this point safely.
			buildTree();
			SetControlStates();
		}

		/// <summary>
		/// Prepares Connection again in place. Its prepared tool credentials override UserName,
		/// Domain and Password only when PreparedUserName is non-empty.
		/// </summary>
		public void PrepareConnection()
		{
			Connection = SessionToolManager.PrepareConnection(Connection, true);

			if (!string.IsNullOrEmpty(Connection.Tools.PreparedUserName))
			{
				UserName = Connection.Tools.PreparedUserName;
				Domain = Connection.Tools.PreparedDomain;
				Password = Connection.Tools.PreparedPassword.ToSecureString();
			}

			SetControlStates();
		}

		/// <summary>
		/// Recomputes every KVO flag from the current outline and table state. Each setter notifies
		/// its observers even when the value has not changed.
		/// </summary>
		public override void SetControlStates()
		{
			base.SetControlStates();

			var node = keysTreeGetSelectedNode();

			KeysTreeHasSelection = node != null;
			KeysTreeRootSelected = node != null && node.ParentNode == null;
			// A hive is a node whose parent is the root, so its grandparent is null.
			KeysTreeRootChildSelected = node != null && node.ParentNode != null && node.ParentNode.ParentNode == null;

			// Key values
			var kv = keyValuesListGetSelectedItem();
			var kvs = keyValuesListGetSelectedItems();

			KeyValuesListHasSelection = kv != null;
			KeyValuesListHasMultipleSelection = kvs != null && kvs.Length > 1;
			KeyValuesListSelectionNameEmpty = kv != null && string.IsNullOrEmpty(kv.Name);
			// kv.UIRegistryKeyValue is read without a null check whenever a value row is selected
			// or clicked.
			KeyValuesListSelectionIsBinary = kv != null && kv.UIRegistryKeyValue.Type == RemoteRegistryKeyValueType.Binary;
		}

		[Action("mnuKeyClick:")]
		private void MnuKeyClick(NSObject sender)
		{
			createSubkey();
		}

		[Action("mnuCopyKeyNameClick:")]
		private void MnuCopyKeyNameClick(NSObject sender)
		{
			var node = keysTreeGetSelectedNode();

			if (node == null)
			{
				return;
			}

			// FullPath is the path of the tree node, starting with the connection's display name.
			Kernel.ClipboardService.SetText(node.FullPath);
		}

		[Action("mnuRefreshKeyValuesClick:")]
		private void MnuRefreshKeyValuesClick(NSObject sender)
		{
			var node = keysTreeGetSelectedNode();

			if (node == null)
			{
				return;
			}

			var remoteRegistryKey = node.Tag as UIRegistryKey;
			// force is true, so the cached values are discarded and fetched again from the host.
			getKeyValues(remoteRegistryKey, node.FullPath, true);
		}

		[Action("mnuDeleteKeyClick:")]
		private void MnuDeleteKeyClick(NSObject sender)
		{
			deleteSubkey();
		}

		[Action("mnuRefreshKeysClick:")]
		private void MnuRefreshKeysClick(NSObject sender)
		{
			var selectedNode = keysTreeGetSelectedNode();

			if (selectedNode == null)
			{
				return;
			}

			bool updated = false;
			// updateNode runs inside the KeysTree change notification, because with force it
			// clears and rebuilds the node's children.
			WillChangeAndDidChangeValue(() => updated = updateNode(selectedNode, true));

			// A false result means the remote call threw. The values are then left as they are
			// rather than refetched.
			if (!updated)
			{
				return;
			}

			var remoteRegistryKey = selectedNode.Tag as UIRegistryKey;
			getKeyValues(remoteRegistryKey, selectedNode.FullPath, true);
		}

		[Action("mnuBinaryValueClick:")]
		private void MnuBinaryValueClick(NSObject sender)
		{
			createKeyValue(RemoteRegistryKeyValueType.Binary);
		}

		[Action("mnuDWORDValueClick:")]
		private void MnuDWORDValueClick(NSObject sender)
		{
			createKeyValue(RemoteRegistryKeyValueType.DWord);
		}

		[Action("mnuMultiStringValueClick:")]
		private void MnuMultiStringValueClick(NSObject sender)
		{
			createKeyValue(RemoteRegistryKeyValueType.MultiString);
		}

		[Action("mnuQWORDValueClick:")]
		private void MnuQwordValueClick(NSObject sender)
		{
			createKeyValue(RemoteRegistryKeyValueType.QWord);
		}

		[Action("mnuExpandableStringValueClick:")]
		private void MnuExpandableStringValueClick(NSObject sender)
		{
			createKeyValue(RemoteRegistryKeyValueType.ExpandString);
		}

		[Action("mnuStringValueClick:")]
		private void MnuStringValueClick(NSObject sender)
		{
			createKeyValue(RemoteRegistryKeyValueType.String);
		}

		[Action("mnuRenameKeyValueClick:")]
		private void MnuRenameKeyValueClick(NSObject sender)
		{
			// keyValuesListGetSelectedItem prefers the right-clicked row, so the rename applies to
			// the row the menu was opened on.
			var keyValue = keyValuesListGetSelectedItem();

			if (keyValue == null)
			{
				return;
			}

			var remoteRegistryKeyValue = keyValue.UIRegistryKeyValue;

			if (remoteRegistryKeyValue == null)
			{
				return;
			}

			// The unnamed entry is the key's default value, which is never offered for renaming.
			if (string.IsNullOrEmpty(remoteRegistryKeyValue.Name))
			{
				return;
			}

			// Selecting the model in the array controller makes SelectionIndex give its row in
			// arranged order, which is the table row to edit.
			acKeyValues.SelectedObjects = new NSObject[] { keyValue };
			nuint row = acKeyValues.SelectionIndex;
			NSTableRowView rowView = tvKeyValues.GetRowView((nint)row, true);

			if (rowView == null)
			{
				return;
			}

			NSTableCellView nameCell = rowView.ViewAtColumn(0) as NSTableCellView;

			// EditColumn takes an event argument. A synthetic right-mouse-up at the name cell's
			// origin is passed as that event.
			NSEvent mouseEvent = NSEvent.MouseEvent(NSEventType.RightMouseUp, nameCell.Frame.Location, NSEventModifierMask.AlphaShiftKeyMask,
			                                        0.0, 0, null, 0, 0, 0.0f);

			// The name field is made editable only for this edit. Both EditingEnded handlers set
			// it back to non-editable.
			nameCell.TextField.Editable = true;
			tvKeyValues.EditColumn(0, (nint)row, mouseEvent, true);
		}

		[Action("mnuModifyKeyValueClick:")]
		private void MnuModifyKeyValueClick(NSObject sender)
		{
			modifyKeyValue();
		}

		[Action("mnuDeleteKeyValueClick:")]
		private void MnuDeleteKeyValueClick(NSObject sender)
		{
			deleteKeyValue();
		}

		/// <summary>Creates the placeholder child node shown before a key is expanded.</summary>
		private ITreeListNode keysTreeCreateNode(ITreeListNode parentNode = null)
		{
			// Placeholder children show only "..." and make the parent expandable before its
			// subkeys are fetched.
			var node = KeysTree.AppendNode(new[] { placeholderRegistryKey.Name }, parentNode);
			node.ImageIndex = 0;
			node.Tag = placeholderRegistryKey;
			return node;
		}

		/// <summary>Creates a node for the registry key, with a placeholder child.</summary>
		private ITreeListNode keysTreeCreateNode(string name, UIRegistryKey registryKey, ITreeListNode parentNode = null)
		{
			var node = KeysTree.AppendNode(new[] { name }, parentNode);
			node.ImageIndex = 0;
			node.Tag = registryKey;
			// Every key node built from fetched data gets a placeholder child, so it can be
			// expanded later without knowing in advance whether it has subkeys.
			var placeholderNode = keysTreeCreateNode(node);
			return node;
		}

		/// <summary>Creates a node with the specified image.</summary>
		private ITreeListNode keysTreeCreateNode(string name, int imageIndex = 0, ITreeListNode parentNode = null)
		{
			var node = KeysTree.AppendNode(new[] { name }, parentNode);
			node.ImageIndex = imageIndex;
			// Used for the root and hive nodes. Their tags carry only a Name, with no Path or
			// FullPath.
			node.Tag = new UIRegistryKey { Name = name };
			return node;
		}

		/// <summary>Creates the registry key on the remote host.</summary>
		private bool remoteRegKeyCreate(uint defKey, string subKeyName)
		{
			// Returns true only when the host returns 0. A non-zero code is shown as a warning,
			// and an exception is logged and shown unless IsSilent, returning false.
			try
			{
				var regKey = new RemoteRegistryKey { DefKey = (RemoteRegistryHive)defKey, SubKeyName = subKeyName };

				var res = RemoteCommandManager.Execute<uint, RemoteRegistryKey>(Connection, RemoteCommands.RemoteRegistryKeyCreate, GetConnectionContext(), regKey);

				remoteRegUnsuccessfulAlert(res, MsgResources.UnableToCreateKey, subKeyName);

				return res == 0;
			}
			catch (Exception ex)
			{
				var silentError = LogManager.LogSilentError(ex);
				if (!IsSilent)
				{
					UIManager.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, hostText) + ": " + ex.Message);
				}
				return false;
			}
		}

		/// <summary>Adds a subkey.</summary>
		private void createSubkey()
		{
			// Verify key and registry key not null
			var selectedTreeNode = keysTreeGetSelectedNS();
			// The selected NSTreeNode is kept along with its ITreeListNode, because it is needed
			// later to find the new child's outline row.
			var parentNode = selectedTreeNode != null ? selectedTreeNode.RepresentedObject as ITreeListNode : null;

			if (parentNode == null)
			{
				return;
			}

			var parentKey = parentNode.Tag as UIRegistryKey;

			if (parentKey == null)
			{
				return;
			}

			// Expanding the parent first fires ItemWillExpand, which loads its subkeys.
			// SubRemoteRegistryKeys is then filled before a free "NewKeyN" name is chosen.
			ovKeys.ExpandItem(selectedTreeNode);

			// Create new subkey
			ITreeListNode newNode = null;
			// The new node has no Tag and nothing is sent to the host here. The key is created
			// only when the name edit ends, in OutlineViewDelegate.TextFieldDelegate.EditingEnded.
			WillChangeAndDidChangeValue(() =>
			{
				newNode = KeysTree.AppendNode(new[] { subkeyCreateNewSubkeyName(parentKey.SubRemoteRegistryKeys) }, parentNode);
				newNode.ImageIndex = 0;
			});

			NSTreeNode newTreeNode = null;

			// The tree controller wraps model nodes in NSTreeNode objects, so the wrapper for the
			// new node is found by comparing RepresentedObject by reference.
			foreach (NSTreeNode child in selectedTreeNode.Children)
			{
				if (ReferenceEquals(child.RepresentedObject, newNode))
				{
					newTreeNode = child;
					break;
				}
			}

			// If no child matched, newTreeNode is null and RowForItem returns -1.
			var rowIndex = ovKeys.RowForItem(newTreeNode);
			NSTableRowView rowView = ovKeys.GetRowView(rowIndex, true);

			if (rowView == null)
			{
				return;
			}

			NSTableCellView nameCell = rowView.ViewAtColumn(0) as NSTableCellView;

			NSEvent mouseEvent = NSEvent.MouseEvent(NSEventType.RightMouseUp, rowView.Frame.Location, NSEventModifierMask.AlphaShiftKeyMask,
			                                        0.0, 0, null, 0, 0, 0.0f);

			// The new row is selected before editing so the selection, and the actions that read
			// it, point at the new key.
			ovKeys.SelectRow(rowIndex, false);
			nameCell.TextField.Editable = true;
			ovKeys.EditColumn(0, rowIndex, mouseEvent, true);
		}

		/// <summary>Adds a key value.</summary>
		private void createKeyValue(RemoteRegistryKeyValueType type)
		{
			var node = keysTreeGetSelectedNode();
			if (node == null)
			{
				return;
			}

			var remoteRegistryKey = node.Tag as UIRegistryKey;
			if (remoteRegistryKey == null)
			{
				return;
			}
			
			// Only a local model is created here, marked IsNew with a free "NewValue#N" name.
			// KeyValuesTextFieldDelegate.EditingEnded writes it to the host or removes it again.
			var newUIRegistryKeyValue = new UIRegistryKeyValue();
			var newUIRegistryKeyValueModel = new UIRegistryKeyValueModel(newUIRegistryKeyValue)
			{
				FormattedName = makeUniqueKeyName(remoteRegistryKey.RemoteRegistryKeyValues),
				UIRegistryKeyValue = { Type = type },
				IsNew = true
			};

			// The new model is added to the array controller only, not to the key's cached
			// RemoteRegistryKeyValues; EditingEnded adds it to the cache after a successful write.
			acKeyValues.AddObject(newUIRegistryKeyValueModel);
			acKeyValues.SelectedObjects = new NSObject[] { newUIRegistryKeyValueModel };
			nuint row = acKeyValues.SelectionIndex;
			updateKeyValueSelection((int)row);
		}

		/// <summary>Deletes the subkey.</summary>
		private void deleteSubkey()
		{
			var node = keysTreeGetSelectedNode();

			if (node == null)
			{
				return;
			}

			// The user is asked to confirm before the selected node is checked for a registry key.
			var result = Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToPermanentlyDeleteThisKeyAndAllOfItsSubkeys);
			if (result == DialogResult.No)
			{
				return;
			}

			var remoteRegistryKey = node.Tag as UIRegistryKey;
			if (remoteRegistryKey == null)
			{
				return;
			}

			// The hive comes from the key's FullPath. For hive nodes that FullPath is null, which
			// gives defKey 0 and no remote call.
			var defKey = regKeyNameFullPathToDefKey(keyNameGetName(remoteRegistryKey.FullPath));

			if (defKey == 0)
			{
				return;
			}

			try
			{
				var regKey = new RemoteRegistryKey { DefKey = (RemoteRegistryHive)defKey, SubKeyName = remoteRegistryKey.Path };

				// Path is the key's path relative to its hive, as stored by updateNode or the
				// subkey creation handler.
				var res = RemoteCommandManager.Execute<uint, RemoteRegistryKey>(Connection, RemoteCommands.RemoteRegistryKeyDelete, GetConnectionContext(), regKey);

				remoteRegUnsuccessfulAlert(res, MsgResources.UnableToDeleteKey, remoteRegistryKey.Path);

				if (res != 0)
				{
					return;
				}
			}
			catch (Exception ex) 
			{
				var silentError = LogManager.LogSilentError(ex);
				if (!IsSilent)
				{
					UIManager.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, hostText) + ": " + ex.Message);
				}
				return;
			}

			// The deleted key is dropped from its parent's cached subkeys, so a later updateNode
			// without force does not bring it back.
			var parentNode = node.ParentNode.Tag as UIRegistryKey;
			if (parentNode != null)
			{
				parentNode.SubRemoteRegistryKeys.Remove(remoteRegistryKey);
			}
			
			// The node is removed inside the KeysTree change notification so the outline drops the
			// row.
			WillChangeAndDidChangeValue(() => this.KeysTree.RemoveNode(node, node.ParentNode));

			var fullPath = string.Empty;
			UIRegistryKey newRegistryKey = null;

			// After the removal, the outline's current selection, if any, decides which values are
			// shown. An empty path and a null key simply clear the table.
			var newNode = keysTreeGetSelectedNode();
			if (newNode != null)
			{
				fullPath = newNode.FullPath;
				newRegistryKey = newNode.Tag as UIRegistryKey;
			}
			
			getKeyValues(newRegistryKey, fullPath, false);
		}

		/// <summary>Deletes the key value.</summary>
		private void deleteKeyValue()
		{
			// The items are read before the question dialog, so the clicked row and the selection
			// are taken as they were when the menu action ran.
			var keyValues = keyValuesListGetSelectedItems();

			var result = Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DeletingCertainRegistryValuesCouldCauseSystemInstabilityAreYouSureYouWantToPermanentlyDeleteTheValuesSelected);
			if (result == DialogResult.No)
			{
				return;
			}

			var node = keysTreeGetSelectedNode();

			if (node == null)
			{
				return;
			}

			var remoteRegistryKey = node.Tag as UIRegistryKey;

			if (remoteRegistryKey == null)
			{
				return;
			}

			// Computed once for all selected values, since they all belong to the same key.
			var defKey = regKeyNameFullPathToDefKey(keyNameGetName(remoteRegistryKey.FullPath));
			
			foreach (var i in keyValues)
			{
				var remoteRegistryKeyValue = i.UIRegistryKeyValue;

				if (remoteRegistryKeyValue != null)
				{
					// An unnamed entry is the key's default value, so it is reset to an empty
					// string rather than deleted. The loop then moves on to the remaining
					// selected values.
					if (string.IsNullOrEmpty(remoteRegistryKeyValue.Name))
					{
						var aRegKey = new RemoteRegistryKeyValueData
						{
							DefKey = defKey,
							SubKeyName = remoteRegistryKey.Path,
							ValueName = remoteRegistryKeyValue.Name,
							ValueType = (int)RemoteRegistryKeyValueType.String,
							ValueDataString = String.Empty
						};

						var wasSuccessful = modifyKeyValueWithValueData(aRegKey);

						if (!wasSuccessful)
						{
							break;
						}

						remoteRegistryKeyValue.Data = String.Empty;

						i.SetData(String.Empty);
						continue;
					}
				}

				try
				{
					var regKeyVal = new RemoteRegistryKeyValue
					{
						DefKey = (RemoteRegistryHive)defKey,
						SubKeyName = remoteRegistryKey.Path,
						ValueName = i.FormattedName
					};

					var res = RemoteCommandManager.Execute<uint, RemoteRegistryKeyValue>(Connection, RemoteCommands.RemoteRegistryKeyValueDelete, GetConnectionContext(), regKeyVal);

					remoteRegUnsuccessfulAlert(res, MsgResources.UnableToDeleteKeyValue, i.FormattedName);

					if (res != 0)
					{
						break;
					}
				}
				catch (Exception ex)
				{
					// An exception stops the loop, and the value is kept in the list.
					var silentError = LogManager.LogSilentError(ex);
					if (!IsSilent)
					{
						UIManager.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, hostText) + ": " + ex.Message);
					}
					break;
				}

				// The entry is removed from the list and the cache only after the remote delete
				// succeeds.
				acKeyValues.RemoveObject(i);

				if (remoteRegistryKeyValue != null)
				{
					remoteRegistryKey.RemoteRegistryKeyValues.Remove(remoteRegistryKeyValue);
				}
			}

			return;
		}
		
		/// <summary>
		/// Built fresh for each remote call. The password is converted from the SecureString back
		/// to a plain string each time.
		/// </summary>
		private ConnectionContext GetConnectionContext()
		{
			return new ConnectionContext
			{
				Host = hostText,
				HostUsername = UserName,
				HostDomain = Domain,
				HostPassword = StringUtils.FromSecureString(Password)
			};
		}

		/// <summary>Makes a unique name for the new subkey.</summary>
		private string subkeyCreateNewSubkeyName(List<UIRegistryKey> keys)
		{
			int i;
			// Finds the smallest i from 1 up whose "NewKey"+i is unused. With NewKey1 and NewKey2
			// present it returns "NewKey3"; with an empty list it returns "NewKey1".
			for (i = 1; keys.Any(k => k.Name == "NewKey" + i); i++)
			{
			}

			return "NewKey" + i;
		}

		/// <summary>Make a unique name for the new key value.</summary>
		private string makeUniqueKeyName(List<UIRegistryKeyValue> keys)
		{
			int i;
			// Same search for value names. With "NewValue#1" taken it returns "NewValue#2".
			for (i = 1; keys.Any(k => k.Name == "NewValue#" + i); i++)
			{
			}

			return "NewValue#" + i;
		}

		/// <summary>Gets key value name.</summary>
		private string keyValueGetDataName(string keyValueName)
		{
			// Empty segments are dropped before skipping. For example
			// "Srv\HKEY_LOCAL_MACHINE\Software\Foo" becomes "Software\Foo", and "Srv\HKEY_USERS"
			// becomes the empty string.
			var parts = keyValueName.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			// We skip first two - hostname, registry name - so only remainder of path is shown.
			return string.Join(@"\", parts.Skip(2));
		}

		/// <summary>Gets the key name.</summary>
		private string keyNameGetName(string keyValueName)
		{
			if (keyValueName == null)
			{
				return string.Empty;
			}

			// Cuts the connection display name off the front and returns the next segment. For
			// "Srv\HKEY_CURRENT_USER\Console" the remainder "\HKEY_CURRENT_USER\Console" splits
			// into "", "HKEY_CURRENT_USER" and "Console", giving "HKEY_CURRENT_USER". It assumes
			// the path starts with Connection.NameExpanded.
			var parts = keyValueName.Substring(Connection.NameExpanded.Length).Split('\\');
			// If nothing is there, return empty string
			if (parts.Count() <= 1)
			{
				return string.Empty;
			}
			// Else, return rest of path
			return parts[1];
		}

		/// <summary>Reg key name full path to def key.</summary>
		private uint regKeyNameFullPathToDefKey(string regKeyNameFullPath)
		{
			// Maps a hive name to the Windows predefined hive handle value sent as DefKey. Any
			// other or empty text gives 0, which callers treat as "no hive" and skip the remote
			// call.
			if (string.IsNullOrEmpty(regKeyNameFullPath))
			{
				return 0;
			}
			else if (regKeyNameFullPath == @"HKEY_CLASSES_ROOT")
			{
				return 0x80000000u;
			}
			else if (regKeyNameFullPath == @"HKEY_CURRENT_USER")
			{
				return 0x80000001u;
			}
			else if (regKeyNameFullPath == @"HKEY_LOCAL_MACHINE")
			{
				return 0x80000002u;
			}
			else if (regKeyNameFullPath == @"HKEY_USERS")
			{
				return 0x80000003u;
			}
			else if (regKeyNameFullPath == @"HKEY_CURRENT_CONFIG")
			{
				return 0x80000005u;
			}

			return 0;
		}

		/// <summary>Gets the selected used in the registry TreeView.</summary>
		/// <returns>The keys tree get selected node.</returns>
		private ITreeListNode keysTreeGetSelectedNode()
		{
			// Returns the tree model node behind the clicked or selected outline row, or null when
			// neither exists.
			NSTreeNode node = keysTreeGetSelectedNS();
			return node == null ? null : node.RepresentedObject as ITreeListNode;
		}

		/// <summary>Gets the selected used in the registry TreeView.</summary>
		/// <returns>TreeNode set.</returns>
		private NSTreeNode keysTreeGetSelectedNS()
		{
			// ClickedRow is the row a context menu was opened on and is -1 otherwise. It takes
			// priority, so menu actions apply to the right-clicked row even when a different row
			// is selected.
			if (ovKeys.ClickedRow > -1)
			{
				return ovKeys.ItemAtRow(ovKeys.ClickedRow) as NSTreeNode;
			}
			else if (ovKeys.SelectedRow > -1)
			{
				return ovKeys.ItemAtRow(ovKeys.SelectedRow) as NSTreeNode;
			}
			return null;
		}

		/// <summary>Pretty self explanatory - gets the currently selected key value item.</summary>
		/// <returns>UIRegistryKeyValueModel KeyValue?</returns>
		private UIRegistryKeyValueModel keyValuesListGetSelectedItem()
		{
			NSObject[] arkvms = acKeyValues.ArrangedObjects();

			// A clicked row is used as an index into ArrangedObjects, so table rows must stay in
			// the array controller's arranged order.
			if (tvKeyValues.ClickedRow > -1 && arkvms.Length > 0)
			{
				return arkvms[tvKeyValues.ClickedRow] as UIRegistryKeyValueModel;
			}
			else if (tvKeyValues.SelectedRow > -1)
			{
				if (acKeyValues.SelectedObjects.Length > 0)
				{
					return acKeyValues.SelectedObjects[0] as UIRegistryKeyValueModel;
				}
			}

			return null;
		}

		/// <summary>Pretty self explanatory - gets the currently selected key value items.</summary>
		/// <returns>UIRegistryKeyValueModel KeyValue?</returns>
		private UIRegistryKeyValueModel[] keyValuesListGetSelectedItems()
		{
			NSObject[] arkvms = acKeyValues.ArrangedObjects();
			NSObject[] kvms = acKeyValues.SelectedObjects;

			// With a clicked row and at most one selected item, only the clicked row is returned.
			// With two or more selected, the whole selection is returned even when a different row
			// was clicked.
			if (tvKeyValues.ClickedRow > -1)
			{
				if (kvms == null || kvms.Length <= 1)
				{
					if (arkvms.Length > 0)
					{
						var ret = arkvms[tvKeyValues.ClickedRow] as UIRegistryKeyValueModel;
						return new[] {ret};
					}
				}
			}

			// The casts can yield null entries when a selected object is not a
			// UIRegistryKeyValueModel.
			if (kvms == null)
			{
				return new UIRegistryKeyValueModel[0];
			}

			return kvms.Select(k => k as UIRegistryKeyValueModel).ToArray();
		}

		/// <summary>Pretty self explanatory - builds the registry TreeView.</summary>
		private void buildTree()
		{
			// Image index 0 is the folder image used for hives and keys; index 1 is the session
			// image used only for the root node.
			var imagelist = new ImageList();

			imagelist.Images.Add(ImageResources.GroupFolderSmall);
			imagelist.Images.Add(ImageResources.RibbonSessionSmall);

			ovKeys.Delegate = new OutlineViewDelegate(this, imagelist);

			// The root node has no parent. SetControlStates, the KeysSelectionIndexPaths setter
			// and updateNode all use that to tell it apart from registry keys.
			var rootNode = keysTreeCreateNode(Connection.NameExpanded, 1);
			var crNode = keysTreeCreateNode(@"HKEY_CLASSES_ROOT", 0, rootNode);
			// Each hive gets a placeholder child so it shows as expandable before anything is
			// fetched.
			var crNode2 = keysTreeCreateNode(crNode);
			var cuNode = keysTreeCreateNode(@"HKEY_CURRENT_USER", 0, rootNode);
			var cuNode2 = keysTreeCreateNode(cuNode);
			var lmNode = keysTreeCreateNode(@"HKEY_LOCAL_MACHINE", 0, rootNode);
			var lmNode2 = keysTreeCreateNode(lmNode);
			var uNode = keysTreeCreateNode(@"HKEY_USERS", 0, rootNode);
			var uNode2 = keysTreeCreateNode(uNode);
			var ccNode = keysTreeCreateNode(@"HKEY_CURRENT_CONFIG", 0, rootNode);
			var ccNode2 = keysTreeCreateNode(ccNode);

			// Expanding row 0, the root, makes the five hives visible at once. The root itself is
			// never fetched, because updateNode returns early for it.
			ovKeys.ExpandItem(ovKeys.ItemAtRow(0));
		}

		/// <summary>Gets key values.</summary>
		private void getKeyValues(UIRegistryKey remoteRegistryKey, string remoteRegistryKeyFullPath, bool force)
		{
			// The table is cleared before any check, so a null key or an unknown hive leaves it
			// empty.
			Daldevel.RemoteDesktopManager.Services.Extensions.Clear(acKeyValues);

			if (remoteRegistryKey == null)
			{
				return;
			}

			var defKey = regKeyNameFullPathToDefKey(keyNameGetName(remoteRegistryKeyFullPath));

			if (defKey == 0)
			{
				return;
			}

			// Fills or refreshes the key's cached RemoteRegistryKeyValues. The list is then
			// rebuilt from that cache, sorted by value name.
			getKeyValues(remoteRegistryKey, defKey, remoteRegistryKeyFullPath, force);

			foreach (var j in remoteRegistryKey.RemoteRegistryKeyValues.OrderBy(x => x.Name).ToList())
			{
				acKeyValues.AddObject(new UIRegistryKeyValueModel(j));
			}
		}

		/// <summary>Gets key values.</summary>
		private void getKeyValues(UIRegistryKey remoteRegistryKey, uint defKey, string remoteRegistryKeyFullPath, bool force)
		{
			// Fetches only when the cache is empty or force is set. A key that really has no
			// values is therefore queried again each time it is selected.
			if (remoteRegistryKey.RemoteRegistryKeyValues.Count == 0 || force)
			{
				// The cache is cleared before the remote call, so if the call throws the key is
				// left with no cached values.
				remoteRegistryKey.RemoteRegistryKeyValues.Clear();

				try
				{
					var regKey = new RemoteRegistryKey
					{
						DefKey = (RemoteRegistryHive)defKey,
						SubKeyName = keyValueGetDataName(remoteRegistryKeyFullPath)
					};

					// The sub key name is the key's path with the connection and hive segments
					// removed, so the hive itself is addressed with an empty sub key name.
					var regKeyValData = RemoteCommandManager
						.Execute<RemoteRegistryKeyValueData[], RemoteRegistryKey>(Connection, RemoteCommands.RemoteRegistryKeyValueGetList, GetConnectionContext(), regKey);

					if (regKeyValData != null)
					{
						foreach (var i in regKeyValData)
						{
							var uirsv = new UIRegistryKeyValue
							{
								Name = i.ValueName,
								Type = (RemoteRegistryKeyValueType)i.ValueType,
								Data = i.GetValueData()
							};

							remoteRegistryKey.RemoteRegistryKeyValues.Add(uirsv);
						}
					}
				}
				catch (Exception ex)
				{
					var silentError = LogManager.LogSilentError(ex);
					if (!IsSilent)
					{
						UIManager.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, hostText) + ": " + ex.Message);
					}
				}
			}
		}

		/// <summary>Loads the subkeys of the node.</summary>
		private bool updateNode(ITreeListNode node, bool force)
		{
			// Returns false only when the remote call throws. Null and root nodes, cached subkeys
			// without force, unknown hives and empty results all count as success.
			if (node == null)
			{
				return true;
			}

			if (node.ParentNode == null)
			{
				return true;
			}

			var fullPath = node.FullPath;
			var regKeyData = node.Tag as UIRegistryKey;

			if (regKeyData != null)
			{
				// With cached subkeys and no force, the children built earlier are kept and
				// nothing is fetched.
				if (regKeyData.SubRemoteRegistryKeys.Count > 0 && !force)
				{
					return true;
				}
			}

			var defKey = regKeyNameFullPathToDefKey(keyNameGetName(fullPath));

			if (defKey == 0)
			{
				return true;
			}

			var keyName = keyValueGetDataName(fullPath);

			RemoteRegistryKey[] remoteRegistryKeys;

			try
			{
				var regKey = new RemoteRegistryKey
				{
					DefKey = (RemoteRegistryHive)defKey,
					SubKeyName = keyName
				};

				remoteRegistryKeys = RemoteCommandManager
					.Execute<RemoteRegistryKey[], RemoteRegistryKey>(Connection, RemoteCommands.RemoteRegistryKeyGetList, GetConnectionContext(), regKey);
			}
			catch (Exception ex)
			{
				var silentError = LogManager.LogSilentError(ex);
				if (!IsSilent)
				{
					Kernel.UIService.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, hostText) + ": " + ex.Message);
				}
				return false;
			}

			// No subkeys: only a leading placeholder is removed, so the node appears as a leaf.
			// Real children built earlier stay unless force is set.
			if (remoteRegistryKeys == null || remoteRegistryKeys.Length == 0)
			{
				if (node.Nodes.Nodes.Length > 0)
				{
					if (node.Nodes.Nodes[0].Tag == placeholderRegistryKey)
					{
						node.Nodes.RemoveNodeAt(0);
					}
				}

				// A forced refresh that finds no subkeys also drops children and cache entries
				// that no longer exist on the host.
				if (force)
				{
					node.Nodes.Clear();
					regKeyData?.SubRemoteRegistryKeys.Clear();
				}
				
				return true;
			}

			// All children, placeholder included, are replaced by one node per returned subkey.
			node.Nodes.Clear();

			if (regKeyData != null)
			{
				regKeyData.SubRemoteRegistryKeys.Clear();
			}

			foreach (var i in remoteRegistryKeys)
			{
				// The display name is the last segment of the hive-relative path, e.g.
				// "Software\Microsoft" gives "Microsoft". The full relative path is kept in Path,
				// and FullPath holds the parent node's path, which still starts with the hive
				// name.
				var nameString = i.SubKeyName.Split('\\').LastOrDefault();
				var childKeyData = new UIRegistryKey { Name = nameString, Path = i.SubKeyName, FullPath = fullPath };

				if (regKeyData != null)
				{
					regKeyData.SubRemoteRegistryKeys.Add(childKeyData);
				}

				var childNode = keysTreeCreateNode(nameString, childKeyData, node);
			}

			return true;
		}

		/// <summary>Modifies the selected key value.</summary>
		private void modifyKeyValue()
		{
			var kv = keyValuesListGetSelectedItem();

			if (kv == null)
			{
				return;
			}

			var rkv = kv.UIRegistryKeyValue;

			if (rkv == null)
			{
				return;
			}

			var node = keysTreeGetSelectedNode();

			if (node == null)
			{
				return;
			}

			var remoteRegistryKey = node.Tag as UIRegistryKey;

			if (remoteRegistryKey == null)
			{
				return;
			}

			// defKey is not checked for 0 here; the remote set call is made with whatever value
			// this returns.
			var defKey = regKeyNameFullPathToDefKey(keyNameGetName(remoteRegistryKey.FullPath));

			// ValueName is the stored name, so editing the default value writes to the unnamed
			// entry even though the dialog shows a display name.
			var regKeyVal = new RemoteRegistryKeyValueData
			{
				DefKey = defKey,
				SubKeyName = remoteRegistryKey.Path,
				ValueName = rkv.Name,
				ValueType = (int)rkv.Type
			};

			var type = rkv.Type;

			// Only string, DWORD, QWORD, multi-string and expandable string values open a dialog.
			// Binary and any other type do nothing.
			switch (type)
			{
				case RemoteRegistryKeyValueType.String:
					using (var msrkvs = new ModifyRemoteRegistryKeyStringValueViewController())
					{
						var kvName = rkv.Name;

						// The unnamed default value gets a readable label for the dialog only.
						if (string.IsNullOrEmpty(kvName))
						{
							kvName = Resources.StringDefaultValueName;
						}

						msrkvs.Name = kvName;
						msrkvs.Data = rkv.Data.ToString();				
						var dr = DialogHelper.RunSheetForController(msrkvs, View.Window);
						
						if (dr == DialogResult.OK)
						{
							regKeyVal.ValueDataString = msrkvs.Data;

							// The model is updated only after the host accepts the write, so a
							// failed write leaves the displayed data unchanged.
							if (modifyKeyValueWithValueData(regKeyVal))
							{
								kv.SetData(msrkvs.Data == null ? string.Empty : msrkvs.Data);
							}
						}
					}
					break;
				case RemoteRegistryKeyValueType.DWord:
					using (var msrkdq = new ModifyRemoteRegistryKeyDQWORDValueViewController())
					{
						msrkdq.IsDWORD = true;
						msrkdq.Name = rkv.Name;
						// The stored data is converted to a 32-bit unsigned number for the dialog,
						// and the edited value is cast back to uint for the write.
						msrkdq.SetDecimalValue(Convert.ToUInt32(rkv.Data));
						var dr = DialogHelper.RunSheetForController(msrkdq, View.Window);
						if (dr == DialogResult.OK)
						{
							regKeyVal.ValueDataDWORD = (uint)msrkdq.GetDecimalValue();

							if (modifyKeyValueWithValueData(regKeyVal))
							{
								kv.SetData(msrkdq.GetDecimalValue());
							}
						}
					}
					break;
				case RemoteRegistryKeyValueType.QWord:
					using (var msrkdq = new ModifyRemoteRegistryKeyDQWORDValueViewController())
					{
						msrkdq.Name = rkv.Name;
						msrkdq.SetDecimalValue(Convert.ToUInt64(rkv.Data));
						var dr = DialogHelper.RunSheetForController(msrkdq, View.Window);
						if (dr == DialogResult.OK)
						{
							regKeyVal.ValueDataQWORD = msrkdq.GetDecimalValue();

							if (modifyKeyValueWithValueData(regKeyVal))
							{
								kv.SetData(msrkdq.GetDecimalValue());
							}
						}
					}
					break;
				case RemoteRegistryKeyValueType.MultiString:
					using (var msrkmsvs = new ModifyRemoteRegistryKeyMultiStringValueViewController())
					{
						msrkmsvs.Name = rkv.Name;
						msrkmsvs.ValueData = rkv.Data as string[];
						var dr = DialogHelper.RunSheetForController(msrkmsvs, View.Window);
						if (dr == DialogResult.OK)
						{
							regKeyVal.ValueDataMultiString = msrkmsvs.ValueData != null ? msrkmsvs.ValueData.ToList() : new List<string>();
							
							if (modifyKeyValueWithValueData(regKeyVal))
							{
								kv.SetData(msrkmsvs.ValueData);
							}
						}
					}
					break;
				case RemoteRegistryKeyValueType.ExpandString:
					using (var msrkvs = new ModifyRemoteRegistryKeyStringValueViewController())
					{
						msrkvs.Name = rkv.Name;
						msrkvs.Data = rkv.Data.ToString();
						var dr = DialogHelper.RunSheetForController(msrkvs, View.Window);
						if (dr == DialogResult.OK)
						{
							regKeyVal.ValueDataString = msrkvs.Data;

							if (modifyKeyValueWithValueData(regKeyVal))
							{
								kv.SetData(msrkvs.Data);
							}
						}
					}
					break;
			}
		}

		/// <summary>Updates and sets data to the key status.</summary>
		private void updateKeyStatus(string remoteRegistryKeyFullPath)
		{
			KeyStatus = remoteRegistryKeyFullPath;
		}

		/// <summary>Modifies the key value with value data.</summary>
		private bool modifyKeyValueWithValueData(RemoteRegistryKeyValueData regKeyVal)
		{

			try
			{
				// The host's result code is reported through remoteRegUnsuccessfulAlert. True only
				// for 0; exceptions are logged, shown unless IsSilent, and return false.
				var res = RemoteCommandManager.Execute<uint, RemoteRegistryKeyValueData>(Connection, RemoteCommands.RemoteRegistryKeyValueSet, GetConnectionContext(), regKeyVal);

				remoteRegUnsuccessfulAlert(res, MsgResources.UnableToSetKeyValue, regKeyVal.ValueName);

				return res == 0;
			}
			catch (Exception ex)
			{
				var silentError = LogManager.LogSilentError(ex);
				if (!IsSilent)
				{
					UIManager.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, hostText) + ": " + ex.Message);
				}
				return false;
			}
		}

		/// <summary>
		/// A result of 0 shows nothing. Code 5 shows the access denied message. Any other code
		/// shows the system's text for it, or the unknown-error text if that is empty, with the
		/// code appended; for example code 2 gives "&lt;text&gt; (2)".
		/// </summary>
		private void remoteRegUnsuccessfulAlert(uint errorCode, string failureMessage, string failedItemName)
		{
			string message = null;
			if (errorCode != 0)
			{
				if (errorCode == 5)
				{
					message = MsgResources.AccessDenied;
				}
				else
				{
					// Win32Exception with an explicit code takes the system's message for that
					// code.
					string resultMessage = new Win32Exception((int)errorCode).Message;
					if (string.IsNullOrEmpty(resultMessage))
					{
						message = MsgResources.UnknownError;
					}
					else
					{
						message = resultMessage;
					}
					message += " (" + errorCode.ToString() + ")";
				}
			}

			if (message != null)
			{
				UIManager.ShowWarningMessage(failureMessage + " " + failedItemName + ": " + message);
			}
		}

		// Starts editing the name of the key value at the given row
		private void updateKeyValueSelection(int newSelectedIndex)
		{
			// makeIfNecessary is true, so a row view is created for a row that has not been
			// displayed yet.
			var rowView = tvKeyValues.GetRowView(newSelectedIndex, true);
			
			if (rowView == null)
			{
				return;
			}

			NSTableCellView nameCell = rowView.ViewAtColumn(0) as NSTableCellView;

			NSEvent mouseEvent = NSEvent.MouseEvent(NSEventType.RightMouseUp, nameCell.Frame.Location, NSEventModifierMask.AlphaShiftKeyMask,
			                                        0.0, 0, null, 0, 0, 0.0f);

			nameCell.TextField.Editable = true;
			tvKeyValues.EditColumn(0, newSelectedIndex, mouseEvent, true);
		}
		
		/// <summary>
		/// Notifies observers of "KeysTree" before and after the action, so changes made to the
		/// tree model inside the action are announced to them.
		/// </summary>
		private void WillChangeAndDidChangeValue(Action action)
		{
			this.WillChangeValue("KeysTree");
			action.Invoke();
			this.DidChangeValue("KeysTree");
		}

		/// <summary>Context menu delegate.</summary>
		private class ContextMenuDelegate : NSMenuDelegate
		{
			private readonly EmbeddedRemoteRegistryViewController owner;

			public ContextMenuDelegate(EmbeddedRemoteRegistryViewController owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// After a menu closes, control states are recomputed through the 250 ms debounce
			/// rather than at once.
			/// </summary>
			public override void MenuDidClose(NSMenu menu)
			{
				owner.DelayedSetControlStates();
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}

			/// <summary>
			/// States are recomputed at once when a menu opens, so its items reflect the row that
			/// was right-clicked.
			/// </summary>
			public override void MenuWillOpen(NSMenu menu)
			{
				owner.SetControlStates();
			}
		}

		/// <summary>Key values delegate.</summary>
		private class KeyValuesDelegate : NSTableViewDelegate
		{
			private readonly KeyValuesTextFieldDelegate textFieldDelegate;
			private readonly EmbeddedRemoteRegistryViewController owner;

			public KeyValuesDelegate(EmbeddedRemoteRegistryViewController owner)
			{
				this.owner = owner;
				this.textFieldDelegate = new KeyValuesTextFieldDelegate(this.owner);
			}
			
			/// <summary>
			/// Cells come from the nib by column identifier. Only the name column's text field gets
			/// the editing delegate, so only name edits reach EditingEnded.
			/// </summary>
			public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				var c = (NSTableCellView)tableView.MakeView(tableColumn.Identifier, this);

				if (c.Identifier == "nameCell")
				{
					c.TextField.Delegate = textFieldDelegate;
				}

				return c;
			}

			private class KeyValuesTextFieldDelegate : NSTextFieldDelegate
			{
				private readonly EmbeddedRemoteRegistryViewController owner;

				public KeyValuesTextFieldDelegate(EmbeddedRemoteRegistryViewController owner)
				{
					this.owner = owner;
				}

				/// <summary>Renames or creates the key value once its name has been edited.</summary>
				/// <param name="notification">The notification holding the edited text field.</param>
				public override void EditingEnded(Foundation.NSNotification notification)
				{
					var d = notification.Object as NSTextField;
					
					if (d == null)
					{
						return;
					}
					
					d.Editable = false;

					// The edited row is found from the text field itself, not from the selection,
					// and must be a valid index into ArrangedObjects.
					var row = owner.tvKeyValues.RowForView(d);

					var arkvms = owner.acKeyValues.ArrangedObjects();

					if (arkvms == null || row < 0 || row >= arkvms.Length)
					{
						return;
					}
					
					var kv = arkvms[(int)row] as UIRegistryKeyValueModel;
					var rkv = kv.UIRegistryKeyValue;

					var newName = d.StringValue;
					var node = owner.keysTreeGetSelectedNode();

					if (node == null)
					{
						return;
					}

					var rk = node.Tag as UIRegistryKey;

					if (rk == null)
					{
						return;
					}

					// An existing value whose name did not change only has its display name
					// restored, with no remote call.
					if (!kv.IsNew && newName == rkv.Name)
					{
						kv.FormattedName = rkv.Name;
						return;
					}

					// verify name not in use
					if (rk.RemoteRegistryKeyValues.Any(k => k.Name == newName))
					{
						// The duplicate check runs before an empty name is replaced. An empty name
						// therefore collides with the key's default value, if present, and shows
						// the empty-name warning.
						if (string.IsNullOrEmpty(newName))
						{
							Kernel.UIService.ShowWarningMessage(MsgResources.TheSpecifiedValueNameIsEmptyTypeAnotherNameAndTryAgain);
						}
						else
						{
							Kernel.UIService.ShowWarningMessage(string.Format(MsgResources.TheRegistryEditorCannotNameAValueXTheSpecifiedValueNameAlreadyExistsTypeAnotherNameAndTryAgain, newName));
						}

						if (kv.IsNew)
						{
							owner.acKeyValues.RemoveObject(kv);
						}
						else
						{
							kv.FormattedName = rkv.Name;
						}
						
						return;
					}

					// An empty name that passed the duplicate check gets a free "NewValue#N" name.
					if (string.IsNullOrEmpty(newName))
					{
						newName = owner.makeUniqueKeyName(rk.RemoteRegistryKeyValues);
					}

					var kvType = rkv.Type;

					// The hive comes from the selected key's FullPath. For a hive node that
					// FullPath is null, which gives 0.
					uint defKey = owner.regKeyNameFullPathToDefKey(owner.keyNameGetName(rk.FullPath));

					RemoteRegistryKeyValueData regKeyVal;

					object data = null;

					// A new value is written with an empty value of its type. For string types the
					// data is "", for DWORD and QWORD 0, and for binary and multi-string an empty
					// list.
					if (kv.IsNew)
					{
						regKeyVal = new RemoteRegistryKeyValueData
						{
							DefKey = defKey,
							SubKeyName = rk.Path,
							ValueName = newName,
							ValueType = (int)kvType,
							ValueDataString = string.Empty
						};

						// Types without a case leave data null, which makes the check below treat
						// the entry as failed and remove it.
						switch (kvType)
						{
							case RemoteRegistryKeyValueType.String:
							case RemoteRegistryKeyValueType.ExpandString:
								regKeyVal.ValueDataString = string.Empty;
								data = string.Empty;
								break;
							
							case RemoteRegistryKeyValueType.Binary:
								regKeyVal.ValueDataBinary = new List<int>();
								data = new int[0];
								break;
							
							case RemoteRegistryKeyValueType.DWord:
								regKeyVal.ValueDataDWORD = 0;
								data = (uint)0;
								break;

							case RemoteRegistryKeyValueType.QWord:
								regKeyVal.ValueDataQWORD = 0;
								data = (ulong)0;
								break;
								
							case RemoteRegistryKeyValueType.MultiString:
								regKeyVal.ValueDataMultiString = new List<string>();
								data = new string[0];
								break;
						}
					}
					else
					{
						// A rename writes the old data under the new name. The old name is deleted
						// only after that write succeeds.
						data = rkv.Data;
						regKeyVal = new RemoteRegistryKeyValueData
						{
							DefKey = defKey,
							SubKeyName = rk.Path,
							ValueName = newName,
							ValueType = (int)rkv.Type
						};
						regKeyVal.SetValueData(data);
					}
						
					// A null data value skips the remote write and takes the failure path.
					if (data != null && owner.modifyKeyValueWithValueData(regKeyVal))
					{
						string oldKvName = rkv.Name;

						// Name, type and data are committed to the model only after the host
						// accepts the write.
						kv.CommitNameChange();
						kv.SetKeyValueType(kvType);
						kv.SetData(data);
						if (!rk.RemoteRegistryKeyValues.Contains(kv.UIRegistryKeyValue))
						{
							rk.RemoteRegistryKeyValues.Add(kv.UIRegistryKeyValue);
						}
						
						// Only renames have an old name to delete. A failed delete is reported but
						// leaves the model under its new name.
						if (!kv.IsNew)
						{
							var regKeyValName = new RemoteRegistryKeyValue
							{
								DefKey = (RemoteRegistryHive)defKey,
								SubKeyName = rk.Path,
								ValueName = oldKvName
							};

							// The old name is deleted only after the new one is written, so a
							// failure, which is reported, leaves both names on the host rather
							// than neither.
							try
							{
								var res = RemoteCommandManager.Execute<uint, RemoteRegistryKeyValue>(owner.Connection, RemoteCommands.RemoteRegistryKeyValueDelete, owner.GetConnectionContext(), regKeyValName);
								owner.remoteRegUnsuccessfulAlert(res, MsgResources.UnableToDeleteKeyValue, oldKvName);
							}
							catch (Exception ex)
							{
								LogManager.LogSilentError(ex);
								if (!owner.IsSilent)
								{
									UIManager.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, owner.hostText) + ": " + ex.Message);
								}
							}
						}
					}
					else
					{
						// On failure, a new entry is removed from the list. A renamed one gets its
						// previous name back.
						if (kv.IsNew)
						{
							owner.acKeyValues.RemoveObject(kv);
						}
						else
						{
							kv.CancelNameChange();
						}
					}

					// Reached only on the paths that did not return early above. The entry is from
					// now on treated as an existing value.
					kv.IsNew = false;
				}
			}
		}

		/// <summary>Split view delegate.</summary>
		private class SplitViewDelegate : NSSplitViewDelegate
		{
			private readonly EmbeddedRemoteRegistryViewController owner;

			public SplitViewDelegate(EmbeddedRemoteRegistryViewController owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Returning false for the left pane keeps its width fixed while the split view
			/// resizes, so only the other pane grows or shrinks.
			/// </summary>
			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				if (view == owner.leftView)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>Outline view delegate.</summary>
		private class OutlineViewDelegate : NSOutlineViewDelegate
		{
			private readonly EmbeddedRemoteRegistryViewController owner;
			private readonly TextFieldDelegate textFieldDelegate;
			private readonly ImageListIndexToImageTransformer imageListIndexToImageTransformer;

			public OutlineViewDelegate(EmbeddedRemoteRegistryViewController owner, ImageList imagelist)
			{
				this.owner = owner;
				imageListIndexToImageTransformer = new ImageListIndexToImageTransformer(imagelist);
				textFieldDelegate = new TextFieldDelegate(this.owner);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				var c = (NSTableCellView)outlineView.MakeView(AppkitConstants.TableCellView, this);

				// The text is bound to the tree node through the Value binding and the
				// arranged-objects name key path. The image is bound to the node's image index and
				// converted to an image by the transformer built from buildTree's image list.
				c.TextField.Bind(UIResources.Value.ToNSString(), item, AppkitConstants.ArrangedObjectsName, ObjectHelper.NSDictionaryEmpty);
				c.TextField.Delegate = textFieldDelegate;

				c.ImageView.Bind(UIResources.Value.ToNSString(), item, AppkitConstants.ArangedImageIndexName, NSDictionary.FromObjectAndKey(imageListIndexToImageTransformer, AppkitConstants.NSValueTransformerBindingOption));

				return c;
			}

			/// <summary>Loads the subkeys of the item about to expand.</summary>
			/// <param name="notification">The notification holding the expanded item.</param>
			public override void ItemWillExpand(NSNotification notification)
			{
				// The item being expanded is in the notification's user info under "NSObject".
				var tn = notification.UserInfo.ObjectForKey(new NSString("NSObject")) as NSTreeNode;
				if (tn == null)
				{
					return;
				}

				var n = tn.RepresentedObject as ITreeListNode;
				if (n == null)
				{
					return;
				}

				// force is false, so the subkeys are fetched only once per key; later expansions
				// reuse the cache until a refresh.
				owner.updateNode(n, false);
			}

			/// <summary>Text field delegate.</summary>
			private class TextFieldDelegate : NSTextFieldDelegate
			{
				private readonly EmbeddedRemoteRegistryViewController owner;

				public TextFieldDelegate(EmbeddedRemoteRegistryViewController owner)
				{
					this.owner = owner;
				}

				/// <summary>Creates the subkey once its name has been edited.</summary>
				/// <param name="notification">The notification holding the edited text field.</param>
				public override void EditingEnded(NSNotification notification)
				{
					var d = notification.Object as NSTextField;

					if (d == null)
					{
						return;
					}

					// Editing is turned off first, so the row cannot be edited again until
					// createSubkey enables it.
					d.Editable = false;

					var row = owner.ovKeys.RowForView(d);
					var item = owner.ovKeys.ItemAtRow(row);

					var node = item as NSTreeNode;
					if (node == null)
					{
						return;
					}

					var tlNode = node.RepresentedObject as ITreeListNode;
					if (tlNode == null)
					{
						return;
					}

					// The root node has no parent key and cannot hold a new subkey.
					if (tlNode.ParentNode == null)
					{
						return;
					}

					var parentKey = tlNode.ParentNode.Tag as UIRegistryKey;
					if (parentKey == null)
					{
						return;
					}

					var keyName = d.StringValue;

					// An empty name is replaced with the next free "NewKeyN".
					if (string.IsNullOrEmpty(keyName))
					{
						keyName = owner.subkeyCreateNewSubkeyName(parentKey.SubRemoteRegistryKeys);
					}

					// Verify name not already in use with this parent item
					if (parentKey.SubRemoteRegistryKeys.Any(k => k.Name == keyName))
					{
						// The name is refused when the parent already has a subkey with that name,
						// and the unsaved node is removed. Nothing is sent to the host.
						Kernel.UIService.ShowWarningMessage(string.Format(MsgResources.TheRegistryEditorCannotNameAValueXTheSpecifiedValueNameAlreadyExistsTypeAnotherNameAndTryAgain, keyName));
						owner.WillChangeAndDidChangeValue(() => owner.KeysTree.RemoveNode(tlNode, tlNode.ParentNode));
						return;
					}

					// The parent's full path plus the new name, with the connection and hive
					// segments removed, gives the hive-relative path. For example
					// "Srv\HKEY_CURRENT_USER\Software" and "Test" give "Software\Test".
					var relativePath = owner.keyValueGetDataName(tlNode.ParentNode.FullPath + @"\" + keyName);
					var tag = new UIRegistryKey { Name = keyName, Path = relativePath, FullPath = tlNode.FullPath};

					// Attempt to Create the registry Key
					uint def = owner.regKeyNameFullPathToDefKey(owner.keyNameGetName(tag.FullPath));

					// Only after the host creates the key does the node get its tag and the
					// parent's cache its entry. Otherwise the node is removed, leaving tree and
					// cache unchanged.
					if (owner.remoteRegKeyCreate(def, tag.Path))
					{
						tlNode.Tag = tag;
						parentKey.SubRemoteRegistryKeys.Add(tag);
					}
					else
					{
						// Remove if failed
						owner.WillChangeAndDidChangeValue(() => owner.KeysTree.RemoveNode(tlNode, tlNode.ParentNode));
					}
				}
			}
		}
	}
}
