/*
 * Shows the browser extension preferences: the HTTP listener switch, the private vault switch, the
 * listener port, the application key, and a list of stored key associations. Port changes pass
 * through the Port property, which updates the port button's label and the pending-changes notice.
 * Associations removed from the list are queued and deleted from storage only when Save runs. Save
 * also stores the application key and persists the extension options.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Windows.Select;
using Click = System.EventArgs;

namespace Client.Views.Preferences.BrowserExtensionsPreferences;

public class BrowserExtensionsPreferencesView : BasePreferencesView, ISettingPage
{
    /// <summary>
    /// Index of the store column that holds the DwlKeyItem itself; it is the fifth value appended
    /// per row in LoadDwlKeys.
    /// </summary>
    private const int COLUMN_VALUE = 4;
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
    /// Associations the user removed from the list. They stay in storage until Save runs.
    /// </summary>
    private readonly List<DwlKeyItem> dwlKeyToDelete = [];

    private int port;

    public BrowserExtensionsPreferencesView() : this(BuilderHelper.CreateBuilder())
    {
    }

    private BrowserExtensionsPreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(BrowserExtensionsPreferencesView)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        BuilderHelper.Translate(this.mnuAssociations);

        this.Name = "browserExtensionsPreferences";
        base.Title = UIResources.lblBrowserExtensions;

        this.Port = OptionManager.Options.HttpBrowserLinkerRDMPort;
        this.chkHttpListener.Active = !OptionManager.Options.DisableHttpLinker;
        this.chkUserVault.Active = !OptionManager.Options.DisableHttpLinkerPrivateVault;
        this.txtApplicationKey.Text = OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey;
        LoadDwlKeys();
    }

    /// <summary>
    /// The setter keeps the button label in sync. The default port shows the default label, and any
    /// other port shows its number, so 19443 shows the default label and 20000 shows "20000". It
    /// then refreshes the pending-changes notice.
    /// </summary>
    private int Port
    {
        get => this.port;
        set
        {
            this.port = value;
            this.butPort.Label = this.port == DEFAULT_EXTENSION_PORT ? UIResources.lblDefault : this.port.ToString();
            this.OnChanges(null, Click.Empty);
        }
    }

    public bool Save()
    {
        // Ports below 1024 are replaced by the default. For example, 80 is saved as 19443.
        OptionManager.Options.HttpBrowserLinkerRDMPort = this.Port < 1024 ? DEFAULT_EXTENSION_PORT : this.Port;
        OptionManager.Options.DisableHttpLinker = !this.chkHttpListener.Active;
        OptionManager.Options.DisableHttpLinkerPrivateVault = !this.chkUserVault.Active;

        foreach (var item in this.dwlKeyToDelete)
        {
            OptionManager.OptionSensitive.RemoveDwlKey(item.Id);
        }

        OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey = this.txtApplicationKey.Text;
        // Only the extension options are persisted here; the other options set above are only
        // assigned.
        OptionManager.SaveOptionExtension();
        return true;
    }
  
    #region Private Methods

    /// <summary>
    /// Adds one row per stored association. Data that does not split into exactly five fields
    /// leaves Id null, so those entries are skipped.
    /// </summary>
    private void LoadDwlKeys()
    {
        var store = this.tvDwlAssociations.Model as ListStore;
        OptionManager.OptionSensitive
            .GetDwlData()
            .Select(x => new DwlKeyItem(x))
            .Where(x => x.Id is not null)
            .ForEach(item => store?.AppendValues(item.FriendlyName, item.Key, item.CreationDate, item.LastUsedDate, item));
    }

    #endregion
    #region Events Handler

    private void OnPortGenerator(object sender, Click args)
    {
        var value = UIManager.GeneratePort([this.port]);
        // The generator returns -1 when it has no port to offer, and then the current port is
        // kept.
        this.Port = value == -1 ? this.port : value;
    }

    /// <summary>
    /// Apply takes the port the user picked and Accept takes the dialog's default. Any other
    /// response leaves the port unchanged.
    /// </summary>
    private void OnSelectPort(object sender, Click args)
    {
        var window = new PortSelectionWindow(DEFAULT_EXTENSION_PORT, this.port);
        int resp = window.Run();
        if (resp == (int)ResponseType.Apply)
        {
            this.Port = window.Port;
        }
        else if (resp == (int)ResponseType.Accept)
        {
            this.Port = window.DefaultPort;
        }

        window.Dispose();
    }

    private void OnEnableHttpListenerToggle(object sender, Click args) => this.sgListener.Widgets.ForEach(w => w.Sensitive = this.chkHttpListener.Active);

    private void OnChanges(object sender, Click args)
    {
        // Shows the notice when the listener switch or the port differs from the saved options.
        // The user vault switch is not part of this check.
        this.lblChanges.Visible = this.chkHttpListener.Active != !OptionManager.Options.DisableHttpLinker || this.Port != OptionManager.Options.HttpBrowserLinkerRDMPort;
    }

    private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
    {
        // Button 3 is the right mouse button, which opens the associations context menu.
        if (args.Event.Button == 3)
        {
            this.mnuAssociations.Popup();
        }
    }

    private void OnRemoveKey(object sender, Click args)
    {
        if (!this.tvDwlAssociations.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
            return;

        if (model is not ListStore store)
            return;

        var disconnectedDevice = store.GetValue(iter, COLUMN_VALUE) as DwlKeyItem;

        // The row leaves the list at once, but the item is only queued; Save removes it from
        // storage.
        store.Remove(ref iter);
        this.dwlKeyToDelete.Add(disconnectedDevice);
    }

    #endregion
    #region Subclasses

    public class DwlKeyItem
    {
        private readonly string key;

        /// <summary>
        /// Splits the stored string on '|' into id, key, friendly name, creation date and last-used
        /// date. Any other field count leaves every property null.
        /// </summary>
        public DwlKeyItem(string data)
        {
            var arrayData = data.Split('|');
            if (arrayData.Length == 5)
            {
                this.Id = arrayData[0];
                this.key = arrayData[1];
                this.FriendlyName = arrayData[2];
                this.CreationDate = arrayData[3];
                this.LastUsedDate = arrayData[4];
            }
        }

        public string CreationDate { get; private set; }

        public string FriendlyName { get; private set; }

        public string Id { get; private set; }
        /// <summary>
        /// Shows only the first four characters of the key, padded with '*' to eight. For example,
        /// "abcd1234xyz" shows as "abcd****". A null key gives an empty string.
        /// </summary>
        public string Key => this.key?[..4].PadRight(8, '*') ?? string.Empty;
        public string LastUsedDate { get; private set; }

        /// <summary>
        /// Removes the association from storage at once, unlike OnRemoveKey, which waits for Save.
        /// </summary>
        public void Delete()
        {
            OptionManager.OptionSensitive.RemoveDwlKey(this.Id);
        }
    }
    #endregion
}
