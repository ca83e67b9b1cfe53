/*
 * Manages an SSH key agent and the SSH key files in a local folder, shown on two notebook pages.
 * Page 0 lists the keys held by the running agent through KeyAgentManager. Page 1 lists the key
 * files that LocalSSHKeyManager finds in its default directory. Load refreshes only the current
 * page and then the agent status. RefreshStatus caches isAgentRunning, and SetControlState reads
 * that cached value to enable controls. Both tree stores keep the domain object in column
 * TREE_VALUE, and the selection properties read it back from there. The action handlers call
 * KeyAgentManager or the file system and then reload the affected list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Helpers;
using Client.Managers;
using Client.Utils;
using static Daldevel.Protocols.DAgent;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Key = Daldevel.Protocols.DAgent.Key;
using LocalSSHKeyManager = Daldevel.RemoteDesktopManager.LocalSSHKeyManager;

namespace Client.Windows.KeyAgent
{
    public class KeyAgentWindow : BaseModalDialog
    {
        /// <summary>
        /// This is the hidden column holding the Key or SSHKeyInformation object. Both stores
        /// append it as the sixth value, after five display columns (0–4).
        /// </summary>
        private const int TREE_VALUE = 5;
        /// <summary>
        /// These page indices are compared against notebook.CurrentPage. Any page that is not 0 is
        /// treated as the local page by SetControlState and OnButtonPressed.
        /// </summary>
        private const int SSH_KEY_AGENT_PAGE = 0;
        private const int SSH_LOCAL_PAGE = 1;
        
        /// <summary>
        /// Walks every selected row and keeps only values that are Key instances. With no selection
        /// it returns an empty array, never null.
        /// </summary>
        private Key[] CurrentSshKeys
        {
            get
            {
                var keys = new List<Key>();
                tvKeys.Selection.SelectedForeach((model, path, iter) =>
                {
                    if (storeKeys.GetValue(iter, TREE_VALUE) is Key key)
                    {
                        keys.Add(key);
                    }
                });
                return keys.ToArray();
            }
        }

        /// <summary>
        /// Uses single-selection GetSelected and returns null when no row is selected, so callers
        /// must check for null.
        /// </summary>
        private SSHKeyInformation CurrentLocalSshKey
        {
            get
            {
                if(tvLocalKeys.Selection.GetSelected(out _, out var iter))
                {
                    return (SSHKeyInformation)storeLocalKeys.GetValue(iter, TREE_VALUE);
                }

                return null;
            }
        }

        private int CurrentPage => notebook.CurrentPage;

        // ReSharper disable MemberHidesStaticFromOuterClass

        [Builder.Object] private readonly Button butStartAgent;

        [Builder.Object] private readonly Label lblStartAgent;

        [Builder.Object] private readonly Image imgStartAgent;

        [Builder.Object] private readonly Button butRemoveKey;

        [Builder.Object] private readonly Button butRemoveAllKeys;

        [Builder.Object] private readonly Button butAddKey;

        [Builder.Object] private readonly Label lblKeyAgentStatus;

        [Builder.Object] private readonly LinkButton lblPath;

        [Builder.Object] private readonly Image imgKeyAgentStatus;

        [Builder.Object] private readonly TreeStore storeKeys;

        [Builder.Object] private readonly TreeStore storeLocalKeys;

        [Builder.Object] private readonly TreeView tvKeys;

        [Builder.Object] private readonly TreeView tvLocalKeys;

        [Builder.Object] private readonly Notebook notebook;

        [Builder.Object] private readonly SpinButton sbVerboseLevel;

        [Builder.Object] private readonly Label lblVerboseLevel;

        [Builder.Object] private readonly Menu menuLocalKeys;

        [Builder.Object] private readonly MenuItem mnuCopyPublicKey;

        [Builder.Object] private readonly MenuItem mnuViewPublicKey;

        [Builder.Object] private readonly MenuItem mnuCopyFingerprintMD5;

        [Builder.Object] private readonly MenuItem mnuCopyFingerprintSHA1;

        [Builder.Object] private readonly MenuItem mnuViewPrivateKey;

        [Builder.Object] private readonly Menu menuKeys;

        /// <summary>
        /// This is set only by RefreshStatus. It can lag behind KeyAgentManager.IsRunning until the
        /// next status refresh.
        /// </summary>
        private bool isAgentRunning;
        public KeyAgentWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private KeyAgentWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(KeyAgentWindow))) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // The popup menu is translated separately from the window itself.
            BuilderHelper.Translate(menuLocalKeys);
            // Both tree views share one handler, which works out from the current page which view
            // and menu to use.
            tvKeys.ButtonPressEvent += OnButtonPressed;
            tvLocalKeys.ButtonPressEvent += OnButtonPressed;

            // Export entries are added only to the agent-keys popup menu.
            TreeViewExportHelper.AddTreeViewExportMenus(menuKeys, tvKeys);

            // Every change to the spin button is written straight into the options, with no save
            // step here.
            sbVerboseLevel.Changed += (_, _) => OptionManager.Options.DAgentVerboseLevel = sbVerboseLevel.ValueAsInt;

            // Load runs last because it reads the notebook page and the fields that Autoconnect
            // filled in.
            Load();

        }

        //ReSharper restore MemberHidesStaticFromOuterClass

        private void SetControlState()
        {
            // This is about selected rows, not about whether the store has any rows.
            var hasKeys = CurrentSshKeys.Any();

            switch (CurrentPage)
            {
                case SSH_KEY_AGENT_PAGE:
                    // Remove needs a running agent and at least one selected key. Remove-all and
                    // add need only a running agent.
                    butRemoveKey.Sensitive = isAgentRunning && hasKeys;
                    butRemoveAllKeys.Sensitive = isAgentRunning;
                    butAddKey.Sensitive = isAgentRunning;
                    break;
                default:
                    // On the local page, all five popup items follow one rule: a local key must be
                    // selected.
                    var r = CurrentLocalSshKey is not null;
                    mnuViewPublicKey.Sensitive = r;
                    mnuCopyPublicKey.Sensitive = r;
                    mnuCopyFingerprintMD5.Sensitive = r;
                    mnuCopyFingerprintSHA1.Sensitive = r;
                    mnuViewPrivateKey.Sensitive = r;
                    break;
            }
        }

        private void Load()
        {
            switch (CurrentPage)
            {
                case SSH_KEY_AGENT_PAGE:
                    RefreshKeys();
                    break;
                case SSH_LOCAL_PAGE:
                    RefreshLocalKeys();
                    var sshDirectory = LocalSSHKeyManager.DefaultDirectory;
                    lblPath.Uri = $"file://{sshDirectory}";
                    lblPath.Label = sshDirectory;
                    break;
            }

            sbVerboseLevel.Value = OptionManager.Options.DAgentVerboseLevel;

            RefreshStatus();
        }

        private void RefreshLocalKeys()
        {
            // The store is cleared before refilling so that repeated refreshes don't duplicate
            // rows.
            storeLocalKeys.Clear();

            foreach (var keyInfo in LocalSSHKeyManager.GetSSHKeyInformations(LocalSSHKeyManager.DefaultDirectory))
            {
                storeLocalKeys.AppendValues(
                    keyInfo.Name,
                    keyInfo.KeyType.ToString(),
                    keyInfo.KeyFormat.ToString(),
                    keyInfo.Comment,
                    keyInfo.PrivateKeyFullPath,
                    keyInfo
                );
            }
        }

        private void RefreshKeys()
        {
            storeKeys.Clear();

            // While the agent is stopped, the list stays empty and only the control state is
            // updated.
            if(!KeyAgentManager.IsRunning)
            {
                SetControlState();
                return;
            }

            foreach (var key in KeyAgentManager.GetAllKeys())
            {
                storeKeys.AppendValues(
                    key.Version,
                    key.BitCount.ToString(),
                    key.Algorithm,
                    key.Comment,
                    key.Fingerprint,
                    key
                );
            }

            // Clear dropped the selection, so Remove stays disabled until a row is selected again.
            SetControlState();
        }

        private void RefreshStatus()
        {
            // The flag is refreshed first because every label, image and sensitivity below depends
            // on it.
            isAgentRunning = KeyAgentManager.IsRunning;
            // The start button also serves as the stop button; its text and icon switch with the
            // agent state.
            lblStartAgent.Text = isAgentRunning ? UIResources.butStopAgent : UIResources.butStartAgent;
            imgStartAgent.Pixbuf = (Gdk.Pixbuf)(isAgentRunning
                ? ImageResources.GetSvgSmallImage(SvgNames.Stop, ImagePaletteType.Palette11)
                : ImageResources.GetSvgSmallImage(SvgNames.Run, ImagePaletteType.Palette11));

            lblKeyAgentStatus.Text = isAgentRunning ? UIResources.lblAgentIsRunning : UIResources.lblAgentIsNotRunning;
            imgKeyAgentStatus.Pixbuf = (Gdk.Pixbuf)(isAgentRunning
                ? ImageResources.GetSvgSmallImage(SvgNames.Run, ImagePaletteType.Palette32)
                : ImageResources.GetSvgSmallImage(SvgNames.Stop, ImagePaletteType.Palette35));

            // The verbose level can be edited only while the agent is stopped, since it is used
            // only when StartAgent is called.
            lblVerboseLevel.Sensitive = sbVerboseLevel.Sensitive = !isAgentRunning;

            SetControlState();
        }

        private void OnStartKeyAgent(object sender, EventArgs args)
        {
            // The toggle goes by the cached flag, not by a fresh IsRunning query.
            if(isAgentRunning)
            {
                KeyAgentManager.StopAgent();
            }
            else
            {
                KeyAgentManager.StartAgent(Engine, sbVerboseLevel.ValueAsInt);
            }

            // Status is refreshed before keys so that the SetControlState call inside RefreshKeys
            // sees the new isAgentRunning.
            RefreshStatus();
            RefreshKeys();
        }

        private void OnAddLocalKey(object sender, EventArgs args)
        {
            // A null result from the generator is treated as cancelled, and the local list is left
            // as it is.
            if(UIManager.ShowSSHKeyGenerator() == null)
            {
                return;
            }

            RefreshLocalKeys();
        }

        private void OnAddKey(object sender, EventArgs args)
        {
            // This checks the live agent state rather than the cached flag.
            if(!KeyAgentManager.IsRunning)
            {
                UIService.ShowWarningMessage(MsgResources.TheKeyAgentIsntRunning);
                return;
            }

            // The array starts empty, so if the panel never calls back there is nothing to add.
            var keys = Array.Empty<string>();

            UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, true, strings => keys = strings);

            // This also covers the callback passing null.
            if (keys.IsNullOrEmpty())
            {
                return;
            }

            foreach (var key in keys)
            {
                KeyAgentManager.AddKeyFromFile(key, true, null, false);
            }

            RefreshKeys();
        }

        private void OnRemoveKey(object sender, EventArgs args)
        {
            // The selection is read once, each selected key is removed from the agent, and then
            // the list is reloaded.
            CurrentSshKeys.ForEach(KeyAgentManager.RemoveKey);

            RefreshKeys();

        }

        private void OnRemoveAllKeys(object sender, EventArgs args)
        {
            KeyAgentManager.RemoveAllKeys();

            RefreshKeys();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnPageChanged(object sender, SwitchPageArgs args)
        {
            // Load is deferred to idle because CurrentPage can still report the old page while
            // switch-page is being handled. Returning false runs the callback only once.
            GLib.Idle.Add(() => { Load(); return false; });
        }

        private void OnRefreshLocal(object sender, EventArgs args)
        {
            Load();
        }

        private void OnCopyPublicKey(object sender, EventArgs args)
        {
            var keyInfo = CurrentLocalSshKey;

            // Returns silently when nothing is selected or the key has no public key file.
            if (keyInfo is not { HasPublicKey: true })
            {
                return;
            }

            // The whole public key file is read as text. A missing file makes File.ReadAllText
            // throw.
            var publicKey = File.ReadAllText(keyInfo.PublicKeyFullPath);
            ClipboardManager.Copy(Engine, publicKey, false, false, ClipboardCopyMethod.Human);
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PublicKeyWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.PrivateKey,ImagePaletteType.Palette11));
        }

        private void OnViewPublicKey(object sender, EventArgs args)
        {
            var keyInfo = CurrentLocalSshKey;

            // Shows nothing when no key is selected or the key file has no public key.
            if (keyInfo is not { HasPublicKey: true })
            {
                return;
            }

            var viewFileWindow = new ViewFileWindow(UIResources.butViewPublicKey, ImageResources.GetSvgLargeImage(SvgNames.SSHKey, ImagePaletteType.Palette11),keyInfo.PublicKeyFullPath);
            // Run blocks until the viewer closes, and the viewer is then destroyed.
            viewFileWindow.Run();
            viewFileWindow.Destroy();
        }

        private void OnViewPrivateKey(object sender, EventArgs args)
        {
            // Shows the selected key's private key file in the same viewer, which is destroyed
            // after Run returns.
            var viewFileWindow = new ViewFileWindow(UIResources.butViewPrivateKey, ImageResources.GetSvgLargeImage(SvgNames.SSHKey, ImagePaletteType.Palette11),CurrentLocalSshKey.PrivateKeyFullPath);
            viewFileWindow.Run();
            viewFileWindow.Destroy();
        }

        private void OnCopyFingerprintMD5(object sender, EventArgs args)
        {
            // The pattern binds keyInfo and skips both a missing selection and an empty
            // fingerprint.
            if (CurrentLocalSshKey is not { } keyInfo || string.IsNullOrEmpty(keyInfo.FingerprintMD5))
            {
                return;
            }

            ClipboardManager.Copy(Engine, keyInfo.FingerprintMD5, false, false, ClipboardCopyMethod.Human);
        }

        private void OnCopyFingerprintSHA1(object sender, EventArgs args)
        {
            if (CurrentLocalSshKey is not { } keyInfo || string.IsNullOrEmpty(keyInfo.FingerprintSHA1))
            {
                return;
            }

            ClipboardManager.Copy(Engine, keyInfo.FingerprintSHA1, false, false, ClipboardCopyMethod.Human);
        }

        private void OnSelectionChangedLocalKeys(object sender, EventArgs args)
        {
            SetControlState();
        }

        /// <summary>
        /// ConnectBefore runs this before the tree view's default handling of the click.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnButtonPressed(object sender, ButtonPressEventArgs arg)
        {
            TreeView tv;
            Menu menu;
            switch (CurrentPage)
            {
                case SSH_KEY_AGENT_PAGE:
                    tv = tvKeys;
                    menu = menuKeys;
                    break;
                default:
                    tv = tvLocalKeys;
                    menu = menuLocalKeys;
                    break;
            }
            
            // Only a right-click (button 3) with at least one selected row opens the menu.
            // Example: a right-click with nothing selected returns without a popup.
            if (arg.Event.Button != 3 || tv.Selection.GetSelectedRows().Length < 1)
                return;

            menu.Popup();
        }
    }
}
