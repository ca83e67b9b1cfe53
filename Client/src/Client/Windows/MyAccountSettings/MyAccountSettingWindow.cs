/*
 * Shows a modal dialog for one kind of account-credential setting, picked by the type value passed
 * to the constructor. The constructor loads the dialog layout through a GTK builder and binds its
 * widgets. It then builds the header, title, type-specific credentials view and save-location
 * choices, puts the view's data into its controls and sets which buttons and settings are visible.
 * When the user confirms, the view's data is saved in memory under the chosen location, and the
 * user settings are then saved through the data source manager. The dialog answers Ok or Cancel
 * and hides itself, so callers can still read CredentialsConnection after Run returns.
 */
namespace Client.Windows.MyAccountSettings
{
    using System;
    using System.Collections.Generic;

    using Client.Helpers;
    using Client.Utils;
    using Client.Views.MyAccountSettings;
    using Client.Views.MyAccountSettings.Connections;
    using Client.Views.MyAccountSettings.Credentials;

    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Properties;

    using Gdk;

    using GLib;

    using Gtk;

    using Action = System.Action;

    public class MyAccountSettingWindow : BaseModalDialog
    {
        #region Fields

        /// <summary>
        /// Index of the list store column that holds the MyAccountSettingsSaveLocation value. The
        /// SaveLocation getter reads the enum from this column of the active row, so the store's
        /// column layout must keep the value at index 1.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

#pragma warning disable 649, 169
        [Builder.Object] private readonly Box boxCredentials;
        [Builder.Object] private readonly Grid gridSettings;
        [Builder.Object] private readonly Image imgHeader;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly Label lblSaveLocation;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butClear;
        [Builder.Object] private readonly ComboBox cbMASSaveLocation;
        [Builder.Object] private readonly ListStore storeMASSaveLocation;
#pragma warning restore 649, 169

        /// <summary>
        /// Type-specific credentials view created by InitializeFrame. Every handled type assigns it
        /// and an unhandled type throws, so a constructed dialog always has one. SetControlStates
        /// relies on that, because it reads the view without a null check.
        /// </summary>
        private BaseMyAccountSettingsView myAccountSettingsView;

        #endregion

        /// <summary>
        /// Public entry point: creates the builder through BuilderHelper from
        /// Compiler.SourceFilePath and hands it to the private constructor, which needs the same
        /// builder for both the base call and Autoconnect.
        /// </summary>
        public MyAccountSettingWindow(MyAccountSettingsType type, Managers.ConnectionEngine engine) : this(type, engine, BuilderHelper.CreateBuilder(Compiler.SourceFilePath))
        {
        }

        /// <summary>
        /// The base dialog wraps the builder object named after this class. The order of steps
        /// matters: Autoconnect must bind the widget fields before anything uses them.
        /// InitializeFrame must fill the save-location combo before LoadFrameInControls reads
        /// SaveLocation from it. SetControlStates comes last because it needs the view.
        /// </summary>
        private MyAccountSettingWindow(MyAccountSettingsType type, Managers.ConnectionEngine engine, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(MyAccountSettingWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            InitializeFrame(type);
            LoadFrameInControls();
            SetControlStates();
        }

        #region Properties

        /// <summary>
        /// Forwards to the credentials view in both directions. Callers normally read it after Run
        /// returns Ok, which works because OnOk hides the dialog instead of destroying it.
        /// </summary>
        public Business.CredentialsConnection CredentialsConnection
        {
            set => this.myAccountSettingsView.CredentialsConnection = value;
            get => this.myAccountSettingsView.CredentialsConnection;
        }

        private MyAccountSettingsSaveLocation SaveLocation
        {
            // Returns the enum from the active combo row. With no active row it returns 0 cast to
            // the enum, whichever member that is. The setter selects the row whose value equals
            // the assigned location.
            get => this.cbMASSaveLocation.GetActiveIter(out var iter) ? (MyAccountSettingsSaveLocation)this.storeMASSaveLocation.GetValue(iter, COMBOBOX_COLUMN_VALUE) : 0;
            set => this.cbMASSaveLocation.SelectValue(location => location == value);
        }

        #endregion

        /// <summary>
        /// Hides the base Run with 'new' rather than overriding it, so the view's control states
        /// are refreshed before the modal loop only when Run is called through this type. A call
        /// through a BaseModalDialog reference goes straight to the base Run.
        /// </summary>
        new public int Run()
        {
            this.myAccountSettingsView?.SetControlStates();
            return base.Run();
        }

        #region Private Methods

        /// <summary>
        /// Leaves clearing to the view; the dialog itself stays open and gives no response.
        /// </summary>
        private void OnClear(object sender, EventArgs args)
        {
            this.myAccountSettingsView?.ClearCredentials();
        }

        /// <summary>
        /// When the view rejects its current input, the method returns before Respond or Hide, so
        /// the dialog stays open for the user to correct it. Only input that passes validation
        /// reaches the try block.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (this.myAccountSettingsView != null && !this.myAccountSettingsView.CanSaveFromControls())
            {
                return;
            }

            var response = ResponseType.Ok;
            try
            {
                // With no engine, no data source, or a data source that cannot store account
                // settings, the combo is forced to Local before the view saves. This overrides
                // whatever the user picked, because SaveDataFromControls reads SaveLocation right
                // after.
                if (this.Engine?.DataSource == null || !this.Engine.DataSource.SupportDatabaseAccountSettings)
                {
                    // Local data source, we don't have the choice, save only locally
                    this.SaveLocation = MyAccountSettingsSaveLocation.Local;
                }

                // Keep in memory
                this.myAccountSettingsView?.SaveDataFromControls(this.SaveLocation);
                // Keep in file or database
                if (this.myAccountSettingsView?.SupportSaveInDatabase ?? true)
                {
                    // Runs when the view supports database save, and also when there is no view at
                    // all, because the null-conditional then yields null and '?? true' turns it
                    // into true. In that case SaveDataFromControls was skipped but the user
                    // settings are still saved.
                    Managers.DataSourceManager.SaveUserSettings(this.Engine);
                }
            }
            catch (Exception exception)
            {
                // The message is shown and the finally block responds Cancel, so the caller
                // can tell from the response that the save did not succeed.
                UIManager.ShowErrorMessage(exception.Message);
                response = ResponseType.Cancel;
            }
            finally
            {
                // Ok when saving succeeded, Cancel when it threw. Hide keeps the view
                // and its CredentialsConnection reachable after Run returns.
                this.Respond(response);
                this.Hide();
            }
        }

        /// <summary>
        /// Each case sets the header image in the gray-medium palette and a title of the form
        /// "&lt;account settings label&gt; - &lt;name&gt;". It also creates the matching view with
        /// the engine and fills the save-location combo with the enum values. The predicate
        /// compares each value with that type's own stored location in UserSettings.
        /// LoadFrameInControls then reads SaveLocation from whichever row is active after this
        /// call.
        /// </summary>
        private void InitializeFrame(MyAccountSettingsType type)
        {
            switch (type)
            {
                case MyAccountSettingsType.KeePass:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.Keepass, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.KeePass;
                    this.myAccountSettingsView = new KeePassMyAccountSettingsView(this.Engine);
                    // The generic form passes no label overrides, so the combo labels are the enum
                    // values' localized names.
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.KeePassSaveLocation);
                    break;
                case MyAccountSettingsType.OnePassword:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.OnePassword, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.OnePassword;
                    this.myAccountSettingsView = new OnePasswordMyAccountSettingsView(this.Engine);
                    // Unlike most cases, this one passes a dictionary that relabels Default with
                    // the global save location appended. For example, a global value that prints
                    // as Local gives the label "Default (Local)", so the user sees what Default
                    // resolves to. exceptValues is null, so no enum value is left out.
                    this.cbMASSaveLocation.PopulateLocalized(value => value == Managers.DataSourceManager.UserSettings.OnePasswordSaveLocation, exceptValues: null, localieDict: new Dictionary<MyAccountSettingsSaveLocation, string>() { { MyAccountSettingsSaveLocation.Default, $"{MyAccountSettingsSaveLocation.Default} ({Managers.DataSourceManager.UserSettings.GlobalSaveLocation})" } });
                    break;
                case MyAccountSettingsType.PasswordState:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.Passwordstate, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.Passwordstate;
                    this.myAccountSettingsView = new PasswordStateMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.PasswordstateSaveLocation);
                    break;
                case MyAccountSettingsType.PleasantPasswordServer:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.PleasantPasswordServer, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.PleasantPasswordServer;
                    this.myAccountSettingsView = new PleasantPasswordServerMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.PleasantPasswordServerSaveLocation);
                    break;
                case MyAccountSettingsType.CyberArk:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.CyberArk, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.CyberArk;
                    this.myAccountSettingsView = new CyberArkMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.CyberArkSaveLocation);
                    break;
                case MyAccountSettingsType.PMPro:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.PMPro, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.PMProManager;
                    this.myAccountSettingsView = new PMProMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.PMProSaveLocation);
                    break;
                case MyAccountSettingsType.DPS:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.DPS, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.BRAROVAN;
                    this.myAccountSettingsView = new DPSMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.DPSSaveLocation);
                    break;
                case MyAccountSettingsType.Dashlane:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.Dashlane, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.Dashlane;
                    this.myAccountSettingsView = new DashlaneMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.DashlaneSaveLocation);
                    break;
                case MyAccountSettingsType.TeamPass:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.Teampass, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.TeamPass;
                    this.myAccountSettingsView = new TeamPassMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.TeamPassSaveLocation);
                    break;
                case MyAccountSettingsType.Hub:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.Hub, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.HubBusiness;
                    this.myAccountSettingsView = new HubMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.HubSaveLocation);
                    break;
                case MyAccountSettingsType.HubPersonal:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.HubPersonal, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.HubPersonal;
                    this.myAccountSettingsView = new HubPersonalMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.HubPersonalSaveLocation);
                    break;
                case MyAccountSettingsType.CyberArkAim:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.CyberArkAim, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.CyberArkAim;
                    this.myAccountSettingsView = new CyberArkAimMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.CyberArkAimSaveLocation);
                    break;
                case MyAccountSettingsType.Bitwarden:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.Bitwarden, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.Bitwarden;
                    this.myAccountSettingsView = new BitwardenMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.BitwardenSaveLocation);
                    break;
                case MyAccountSettingsType.HashiCorpVault:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.HashiCorpVault, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.HashiCorpVault;
                    this.myAccountSettingsView = new HashiCorpVaultMyAccountSettingsView(this.Engine);
                    // Same relabelling of Default as the other case that passes a dictionary. Here
                    // too Default is shown together with the current global save location.
                    this.cbMASSaveLocation.PopulateLocalized(value => value == Managers.DataSourceManager.UserSettings.HashiCorpVaultSaveLocation, exceptValues: null, localieDict: new Dictionary<MyAccountSettingsSaveLocation, string>() { { MyAccountSettingsSaveLocation.Default, $"{MyAccountSettingsSaveLocation.Default} ({Managers.DataSourceManager.UserSettings.GlobalSaveLocation})" } });
                    break;
                case MyAccountSettingsType.Keeper:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.Keeper, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.Keeper;
                    this.myAccountSettingsView = new KeeperMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.KeeperSaveLocation);
                    break;
                case MyAccountSettingsType.DpsPam:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.PAM, Managers.ImagePaletteType.GrayMedium);
                    // The title text comes from BusinessResources rather than StaticResources
                    // here. The stored location it compares against is DPSPamSaveLocation.
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + BusinessResources.CredentialResolverConnectionType_DpsPam;
                    this.myAccountSettingsView = new BRAROVANPamMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.DPSPamSaveLocation);
                    break;
                case MyAccountSettingsType.AzureKeyVault:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.AzureKeyVault, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.AzureKeyVault;
                    this.myAccountSettingsView = new AzureKeyVaultMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.AzureKeyVaultSaveLocation);
                    break;
                case MyAccountSettingsType.RSASecurID:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.RSASecurID, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.RSASecurID;
                    this.myAccountSettingsView = new RSASecurIDMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.RSASecurIDSaveLocation);
                    break;
                case MyAccountSettingsType.KasperskyPasswordManager:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.Kaspersky, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.KasperskyPasswordManager;
                    this.myAccountSettingsView = new KasperskyMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.KasperskySaveLocation);
                    break;
                case MyAccountSettingsType.SecretServer:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.SecretServer, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.SecretServer;
                    this.myAccountSettingsView = new SecretServerMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.SecretServerSaveLocation);
                    break;
                case MyAccountSettingsType.GoogleDrive:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.GoogleDrive, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.GoogleDrive;
                    this.myAccountSettingsView = new GoogleDriveMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.GoogleDriveSaveLocation);
                    break;

                case MyAccountSettingsType.BeyondTrustPasswordSafe:
                    this.imgHeader.Pixbuf = Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.BeyondTrustPasswordSafe, Managers.ImagePaletteType.GrayMedium);
                    this.lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.BeyondTrustPasswordSafe;
                    this.myAccountSettingsView = new BeyondTrustPasswordSafeMyAccountSettingsView(this.Engine);
                    this.cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == Managers.DataSourceManager.UserSettings.BeyondTrustPasswordSafeSaveLocation);
                    break;

                // An enum member with no case makes the constructor throw before any view exists.
                // A new MyAccountSettingsType therefore needs its own case here.
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The view's data is loaded before the view is added to the box. The event is subscribed
        /// first, so any ControlStatesChanged raised while LoadDataInControls runs already reaches
        /// SetControlStates. SaveLocation here is whatever row InitializeFrame left active in the
        /// combo.
        /// </summary>
        private void LoadFrameInControls()
        {
            if (this.myAccountSettingsView == null)
            {
                return;
            }

            this.myAccountSettingsView.ControlStatesChanged += this.SetControlStates;
            this.myAccountSettingsView.LoadDataInControls(this.SaveLocation, this.Engine);
            this.boxCredentials.Add(this.myAccountSettingsView);
        }

        private void SetControlStates()
        {
            // Runs at construction, in Run, and whenever the view raises ControlStatesChanged, so
            // the Ok and Clear buttons follow the view's current capability flags.
            this.butOk.Visible = this.myAccountSettingsView.SupportConfirm;
            this.butClear.Visible = this.myAccountSettingsView.SupportClear;
            // The settings grid is shown only when all five checks hold: the view supports
            // database save, the data source supports database account settings, the forced
            // location is Default, policy does not force local settings, and the data source is an
            // enterprise one. The second check gives false when the engine or data source is null.
            // A null DataSourceSettings makes the third check compare null with Default, which is
            // false. Because && stops at the first false, the last check only dereferences
            // Engine.DataSource once the second check has proved it non-null. For example, a
            // forced location of Local hides the grid, whatever the other checks give.
            this.gridSettings.Visible = this.myAccountSettingsView.SupportSaveInDatabase
                && (this.Engine?.DataSource?.SupportDatabaseAccountSettings ?? false)
                && (this.Engine?.DataSourceSettings?.ForcedMyAccountSettingsSaveLocation == MyAccountSettingsSaveLocation.Default
                && !Managers.PolicyManager.Policy.ForceLocalMyAccountSettings)
                && this.Engine.DataSource.IsEnterpriseDataSource;
        }

        #endregion
    }
}
