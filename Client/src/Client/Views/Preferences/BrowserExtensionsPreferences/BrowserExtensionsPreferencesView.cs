/*
 * Builds the browser extension settings page: it loads the listener port, listener toggles,
 * application key and stored key associations from the option managers into Gtk widgets, and
 * writes them back in Save. Each stored association is a pipe-delimited record parsed into a
 * DwlKeyItem and shown as a row of the tree view's list store. Removing a row from the context
 * menu only queues the item, and the queued keys leave the sensitive options when Save runs.
 * Changing the port through the Port property refreshes the port button label and the
 * pending-changes label together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Preferences.BrowserExtensionsPreferences;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils.WebApi;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.Utils;
using Action = System.Action;

namespace Client.Views.Preferences.BrowserExtensionsPreferences {

    public class BrowserExtensionsPreferencesView : BasePreferencesView, ISettingPage {

        /// <summary>
        /// One parsed association record; a record that does not split into exactly five fields
        /// leaves every property null, which LoadDwlKeys uses to drop it.
        /// </summary>
        public class DwlKeyItem {
            private readonly string key;

            public DwlKeyItem(string data) {
                var items = data.Split('|');
                // For example "a|b|c|d|e" fills all five fields, while "a|b" returns here with Id
                // still null.
                if (items.Length is not 5) { return; }

                Id = items[0];
                key = items[1];
                FriendlyName = items[2];
                CreationDate = items[3];
                LastUsedDate = items[4];
            }

            public string CreationDate { get; private set; }
            public string FriendlyName { get; private set; }
            public string Id { get; private set; }
            /// <summary>
            /// Masks the stored key for display: the first four characters padded with '*' to
            /// eight, so "abcd1234" shows as "abcd****"; a null key gives an empty string.
            /// </summary>
            public string Key => key?.Substring(0, 4).PadRight(8, '*') ?? String.Empty;
            public string LastUsedDate { get; private set; }

            /// <summary>
            /// Removes the key from the options at once, unlike OnRemoveKey, which defers removal
            /// until Save.
            /// </summary>
            public void Delete() {
                OptionManager.OptionSensitive.RemoveDwlKey(Id);
            }
        }

        /// <summary>
        /// Index of the fifth store column, where LoadDwlKeys puts the DwlKeyItem itself so
        /// OnRemoveKey can get it back from a selected row.
        /// </summary>
        private const int COLUMN_VALUE = 4;
        /// <summary>
        /// The port button shows the default label at this value, and Save falls back to it for any
        /// port below 1024.
        /// </summary>
        private const int DEFAULT_EXTENSION_PORT = 19443;

        [Builder.Object] private Button butPort;
        [Builder.Object] private CheckButton chkHttpListener;
        [Builder.Object] private CheckButton chkNativeMessaging;
        [Builder.Object] private CheckButton chkUserVault;
        [Builder.Object] private Label lblChanges;
        [Builder.Object] private Menu mnuAssociations;
        [Builder.Object] private SizeGroup sgListener;
        [Builder.Object] private TreeView tvDwlAssociations;
        [Builder.Object] private Entry txtApplicationKey;

        /// <summary>
        /// Associations already removed from the tree view but still present in the options until
        /// Save runs.
        /// </summary>
        readonly List<DwlKeyItem> dwlKeyToDelete = new();
        /// <summary>
        /// Backing field read directly by the port handlers; assignments go through Port so the
        /// label and change notice stay current.
        /// </summary>
        private int port;

        public BrowserExtensionsPreferencesView() : this(BuilderHelper.CreateBuilder()) { }

        private BrowserExtensionsPreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(BrowserExtensionsPreferencesView))) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(mnuAssociations);

            Name = "browserExtensionsPreferences";
            Title = UIResources.lblBrowserExtensions;
            // Assigned through the Port property so the button label and change notice are set
            // from the saved port.
            Port = OptionManager.Options.HttpBrowserLinkerRDMPort;
            chkHttpListener.Active = !OptionManager.Options.DisableHttpLinker;
            chkUserVault.Active = !OptionManager.Options.DisableHttpLinkerPrivateVault;
            txtApplicationKey.Text = OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey;
            LoadDwlKeys();
        }

        private int Port {
            get => port;
            set {
                port = value;
                // 19443 shows the localized default label; 8080 shows "8080".
                butPort.Label = port == DEFAULT_EXTENSION_PORT ? UIResources.lblDefault : port.ToString();
                OnChanges(null, EventArgs.Empty);
            }
        }

        public bool Save() {
            // Ports under 1024 are not saved; 80, for example, is stored as 19443.
            OptionManager.Options.HttpBrowserLinkerRDMPort = Port < 1024 ? DEFAULT_EXTENSION_PORT : Port;
            OptionManager.Options.DisableHttpLinker = !chkHttpListener.Active;
            OptionManager.Options.DisableHttpLinkerPrivateVault = !chkUserVault.Active;

            // Queued deletions are applied only here, so rows removed without a later Save remain
            // in the options.
            foreach (var dwlKey in dwlKeyToDelete) {
                OptionManager.OptionSensitive.RemoveDwlKey(dwlKey.Id);
            }

            OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey = txtApplicationKey.Text;
            // Called after the application key is assigned, so the saved extension options include
            // the new key.
            OptionManager.SaveOptionExtension();

            return true;
        }

        private void LoadDwlKeys() {
            // If the model is not a ListStore, store is null and every parsed record is skipped by
            // the null-conditional append.
            var store = tvDwlAssociations.Model as ListStore;
            OptionManager.OptionSensitive
                .GetDwlData()
                .Select(x => new DwlKeyItem(x))
                .Where(x => x.Id != null)
                .ForEach(item => {
                    // Column order is name, masked key, creation date, last-used date, then the
                    // item at COLUMN_VALUE.
                    store?.AppendValues(new object[] {
                        item.FriendlyName,
                        item.Key,
                        item.CreationDate,
                        item.LastUsedDate,
                        item
                    });
                });
        }

        private void OnPortGenerator(object sender, EventArgs args) {
            // The local variable shadows the field, hence this.port; a result of -1 keeps the
            // current port.
            var port = UIManager.GeneratePort(this.Engine, this.port);
            Port = port == -1 ? this.port : port;
        }

        private void OnSelectPort(object sender, EventArgs args) {
            // The dialog starts from the default and current ports. Apply takes the chosen port,
            // Accept takes the default, and any other response leaves Port unchanged.
            var wnd = new PortSelectionWindow(DEFAULT_EXTENSION_PORT, port);

            var result = wnd.Run();
            if (result == (int)ResponseType.Apply) {
                Port = wnd.Port;
            } else if (result == (int)ResponseType.Accept) {
                Port = wnd.DefaultPort;
            }
            wnd.Dispose();
        }

        private void OnEnableHttpListenerToggle(object sender, EventArgs args) {
            // Every widget in the listener size group is enabled or disabled with the listener
            // checkbox.
            sgListener.Widgets.ForEach(w => w.Sensitive = chkHttpListener.Active);
        }

        private void OnChanges(object sender, EventArgs args) {
            // Only the listener toggle and port are compared with the saved options; with 19443
            // saved and 8080 chosen the notice shows, and returning to 19443 hides it.
            lblChanges.Visible = chkHttpListener.Active != !OptionManager.Options.DisableHttpLinker || Port != OptionManager.Options.HttpBrowserLinkerRDMPort;
        }

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs args) {
            // Button 3 is the right mouse button, which opens the association context menu.
            if (args.Event.Button == 3) {
                mnuAssociations.Popup();
            }
        }

        private void OnRemoveKey(object sender, EventArgs args) {
            // Nothing selected means nothing to remove.
            if (!tvDwlAssociations.Selection.GetSelected(out var model, out var iter)) { return; }
            if (model is not ListStore store) { return; }
            var dwl = store.GetValue(iter, COLUMN_VALUE) as DwlKeyItem;

            // The row leaves the view now; the key itself is deleted from the options only in
            // Save.
            store.Remove(ref iter);
            dwlKeyToDelete.Add(dwl);
        }
    }
}
