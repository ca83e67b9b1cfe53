/*
 * Shows and manages SSH keys on two notebook pages: keys held by the key agent, and key files in
 * the local default directory. Load refreshes whichever page is showing and then the agent status.
 * RefreshStatus stores the agent state in isAgentRunning, which SetControlState and the start/stop
 * toggle read. Each action that changes the agent or the key files rebuilds the matching tree
 * store and re-evaluates which buttons and menu items are enabled. Every row keeps its key object
 * in a column, so handlers turn the current selection back into key objects.
 */
using System;
using System.Linq;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Protocols.DAgent;
using Client.Managers;
using Client.Helpers;
using Daldevel.Utils;

namespace Client.Windows.KeyAgent
{
    public class KeyAgentWindow : BaseModalDialog
    {
        const int TREE_VALUE = 5;           // tree-store column with the key instance
        const int SSH_KEY_AGENT_PAGE = 0;
        const int SSH_LOCAL_PAGE = 1;

        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Button butStartAgent;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Label lblStartAgent;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Image imgStartAgent;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Button butRemoveKey;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Button butRemoveAllKeys;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Button butAddKey;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Label lblKeyAgentStatus;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.LinkButton lblPath;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Image imgKeyAgentStatus;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.TreeStore storeKeys;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.TreeStore storeLocalKeys;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.TreeView tvKeys;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.TreeView tvLocalKeys;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Notebook notebook;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Menu menuLocalKeys;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.MenuItem mnuCopyPublicKey;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.MenuItem mnuViewPublicKey;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.MenuItem mnuCopyFingerprintMD5;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.MenuItem mnuCopyFingerprintSHA1;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.MenuItem mnuViewPrivateKey;
        [Gtk.Builder.ObjectAttribute]
        readonly Gtk.Menu menuKeys;

        /// <summary>
        /// Cached agent state, set only by RefreshStatus; the button sensitivity and the start/stop
        /// choice use this value rather than asking the manager again.
        /// </summary>
        bool isAgentRunning;

        //================================[Method]====
        public KeyAgentWindow() : this(BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/KeyAgent/KeyAgentWindow.cs"))
        {
        }

        KeyAgentWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject("KeyAgentWindow"))
        {
            // Autoconnect fills the builder-bound fields, so they are only usable after this call
            // and before anything below touches them.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(menuLocalKeys);

            tvKeys.ButtonPressEvent += OnButtonPressed;
            tvLocalKeys.ButtonPressEvent += OnButtonPressed;

            // Export entries go only into the agent page's menu; the local keys menu gets none.
            TreeViewExportHelper.AddTreeViewExportMenus(menuKeys, tvKeys);

            // Only the page shown at construction is filled here; the other page is filled when
            // the user switches to it.
            Load();
        }

        Key[] CurrentSshKeys
        {
            get
            {
                var keys = new System.Collections.Generic.List<Key>();
                // Supports multiple selection; rows whose value column does not hold a Key are
                // skipped, so an empty selection gives an empty array rather than null.
                tvKeys.Selection.SelectedForeach((_, _, iter) =>
                {
                    if (storeKeys.GetValue(iter, TREE_VALUE) is Key key)
                        keys.Add(key);
                });
                return keys.ToArray();
            }
        }

        SSHKeyInformation CurrentLocalSshKey
        {
            get
            {
                // Uses single-selection GetSelected and returns null when nothing is selected;
                // callers must handle that null.
                if (tvLocalKeys.Selection.GetSelected(out Gtk.ITreeModel _, out Gtk.TreeIter selectedIter))
                    return (SSHKeyInformation)storeLocalKeys.GetValue(selectedIter, TREE_VALUE);

                return null;
            }
        }

        int CurrentPage => notebook.CurrentPage;
        void SetControlState()
        {
            // Computed on both pages, although only the agent page branch uses it.
            bool anyKeySelected = CurrentSshKeys.Any();

            if (CurrentPage == SSH_KEY_AGENT_PAGE)
            {
                // Remove needs both a running agent and at least one selected key, while Remove
                // All and Add only need the agent running.
                butRemoveKey.Sensitive = isAgentRunning && anyKeySelected;
                butRemoveAllKeys.Sensitive = isAgentRunning;
                butAddKey.Sensitive = isAgentRunning;
            }
            else
            {
                bool positiveSelectedItem = CurrentLocalSshKey != null;
                // The five context-menu items on the local page are enabled or disabled together,
                // based only on whether a local key is selected.
                mnuCopyFingerprintSHA1.Sensitive = mnuViewPrivateKey.Sensitive = mnuCopyFingerprintMD5.Sensitive = mnuViewPublicKey.Sensitive = mnuCopyPublicKey.Sensitive = positiveSelectedItem;
            }
        }

        void Load()
        {
            switch (CurrentPage)
            {
                case SSH_KEY_AGENT_PAGE:
                    RefreshKeys();
                    break;
                case SSH_LOCAL_PAGE:
                    RefreshLocalKeys();
                    // The link label and target are set again on each load of the local page,
                    // pointing at the manager's default directory.
                    string dir = LocalSSHKeyManager.DefaultDirectory;
                    lblPath.Uri = "file://" + dir;
                    lblPath.Label = dir;
                    break;
            }
            // Runs after the page refresh, so SetControlState is called again with the updated
            // isAgentRunning value.
            RefreshStatus();
        }

        void RefreshLocalKeys()
        {
            // The store is cleared before the list is rebuilt, so repeated refreshes never
            // duplicate rows.
            storeLocalKeys.Clear();

            foreach (var key in LocalSSHKeyManager.GetSSHKeyInformations(LocalSSHKeyManager.DefaultDirectory))
            {
                // The six values match the tree columns; the last one is the key object read back
                // through TREE_VALUE.
                storeLocalKeys.AppendValues(key.Name, key.KeyType.ToString(), key.KeyFormat.ToString(), key.Comment, key.PrivateKeyFullPath, key);
            }
        }

        void RefreshKeys()
        {
            storeKeys.Clear();

            // When the agent is stopped, the list is left empty but button states are still
            // updated.
            if (!KeyAgentManager.IsRunning)
            {
                SetControlState();
                return;
            }

            foreach (var key in KeyAgentManager.GetAllKeys())
            {
                storeKeys.AppendValues(key.Version, key.BitCount.ToString(), key.Algorithm, key.Comment, key.Fingerprint, key);
            }

            SetControlState();
        }

        void RefreshStatus()
        {
            // The label and icon of the toggle button show the action the next click will perform,
            // so they are the reverse of the status label and icon.
            isAgentRunning = KeyAgentManager.IsRunning;
            lblStartAgent.Text = isAgentRunning ? UIResources.butStopAgent : UIResources.butStartAgent;
            imgStartAgent.Pixbuf = (Gdk.Pixbuf)(isAgentRunning
                ? ImageResources.GetSvgSmallImage(SvgNames.Stop, ImagePaletteType.RdmDark)
                : ImageResources.GetSvgSmallImage(SvgNames.Run, ImagePaletteType.RdmDark));

            lblKeyAgentStatus.Text = isAgentRunning ? UIResources.lblAgentIsRunning : UIResources.lblAgentIsNotRunning;
            imgKeyAgentStatus.Pixbuf = (Gdk.Pixbuf)(isAgentRunning
                ? ImageResources.GetSvgSmallImage(SvgNames.Run, ImagePaletteType.RdmSuccess)
                : ImageResources.GetSvgSmallImage(SvgNames.Stop, ImagePaletteType.RdmError));

            SetControlState();
        }

        //================================[Events]====
        void OnStartKeyAgent(object sender, EventArgs args)
        {
            // Toggles according to the cached flag, then RefreshStatus runs before RefreshKeys so
            // the key list's SetControlState sees the new state.
            if (isAgentRunning)
                KeyAgentManager.StopAgent();
            else
                KeyAgentManager.StartAgent();

            RefreshStatus();
            RefreshKeys();
        }

        void OnAddLocalKey(object sender, EventArgs args)
        {
            // A null result means no key was generated, so the list is left unchanged.
            var key = UIManager.ShowSSHKeyGenerator();
            if (key == null)
                return;

            RefreshLocalKeys();
        }

        void OnAddKey(object sender, EventArgs args)
        {
            // Checks the manager directly instead of the cached flag, so an agent that stopped
            // since the last refresh is caught here.
            if (!KeyAgentManager.IsRunning)
            {
                UIService.ShowWarningMessage(MsgResources.TheKeyAgentIsntRunning, false);
                return;
            }

            // Starts empty and is replaced only if the open panel calls back with a selection;
            // both a cancelled panel and a null result end the handler below.
            string[] keys = [];
            UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, true,
                strings => keys = strings,
                false, true);
            if (ArrayUtils.IsNullOrEmpty(keys))
                return;

            foreach (var fileName in keys)
            {
                // Each chosen file is added in turn, and the list is refreshed once after all of
                // them.
                KeyAgentManager.AddKeyFromFile(fileName, true, null, false);
            }

            RefreshKeys();
        }

        void OnRemoveKey(object sender, EventArgs args)
        {
            // Every selected key is removed in turn, then the store is rebuilt from what the agent
            // still holds.
            CurrentSshKeys.ForEach(KeyAgentManager.RemoveKey);
            RefreshKeys();
        }

        void OnRemoveAllKeys(object sender, EventArgs args)
        {
            KeyAgentManager.RemoveAllKeys();
            RefreshKeys();
        }

        void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        void OnPageChanged(object sender, Gtk.SwitchPageArgs args)
        {
            // Every page switch reloads the data of the newly shown page, once the switch is done.
            GLib.Idle.Add(() => { Load(); return false; });
        }

        void OnRefreshLocal(object sender, EventArgs args)
        {
            Load();
        }

        void OnCopyPublicKey(object sender, EventArgs args)
        {
            var key = CurrentLocalSshKey;
            if (key == null || !key.HasPublicKey)
                return;

            // Copies the full text of the public key file, not a fingerprint, then shows a
            // notification.
            ClipboardManager.Copy(File.ReadAllText(key.PublicKeyFullPath));
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PublicKeyWasCopiedInTheClipboard, ImageResources.RibbonPrivateKeyLarge);
        }

        void OnViewPublicKey(object sender, EventArgs args)
        {
            // Nothing is shown when there is no selection or no public key file.
            var key = CurrentLocalSshKey;
            if (key == null || !key.HasPublicKey)
                return;
            ViewFileWindow window = new ViewFileWindow(UIResources.butViewPublicKey,  ImageResources.GetSvgLargeImage(SvgNames.SSHKey, ImagePaletteType.RdmDark), key.PublicKeyFullPath);
            window.Run();
            window.Destroy();
        }

        void OnViewPrivateKey(object sender, EventArgs args)
        {
            // Opens the private key file of the selected local key in a modal viewer that is
            // destroyed once it closes.
            ViewFileWindow window = new ViewFileWindow(UIResources.butViewPrivateKey,  ImageResources.GetSvgLargeImage(SvgNames.SSHKey, ImagePaletteType.RdmDark), CurrentLocalSshKey.PrivateKeyFullPath);
            window.Run();
            window.Destroy();
        }

        void OnCopyFingerprintMD5(object sender, EventArgs args)
        {
            var key = CurrentLocalSshKey;
            // A missing or empty fingerprint leaves the clipboard unchanged; the SHA1 handler
            // below follows the same rule.
            if (key == null || string.IsNullOrEmpty(key.FingerprintMD5))
                return;

            ClipboardManager.Copy(key.FingerprintMD5);
        }

        void OnCopyFingerprintSHA1(object sender, EventArgs args)
        {
            var key = CurrentLocalSshKey;
            if (key == null || string.IsNullOrEmpty(key.FingerprintSHA1))
                return;

            ClipboardManager.Copy(key.FingerprintSHA1);
        }

        void OnSelectionChangedLocalKeys(object sender, EventArgs args)
        {
            SetControlState();
        }

        /// <summary>
        /// Connected before the default handler, so it runs before the tree view processes the
        /// click.
        /// </summary>
        [GLib.ConnectBefore]
        void OnButtonPressed(object sender, Gtk.ButtonPressEventArgs arg)
        {
            // The menu is chosen from the current page rather than from the sender, since both
            // tree views share this handler.
            var (treeView, menu) = (CurrentPage != SSH_KEY_AGENT_PAGE) ? (tvLocalKeys, menuLocalKeys) : (tvKeys, menuKeys);

            // Only the right mouse button (button 3) opens a menu, and only when at least one row
            // is selected.
            if (arg.Event.Button != 3
                || treeView.Selection.GetSelectedRows().Length < 1)
            {
                return;
            }

            menu.Popup();
        }
    }
}
