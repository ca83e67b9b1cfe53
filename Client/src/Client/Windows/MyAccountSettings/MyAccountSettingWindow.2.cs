/*
 * Shows a modal dialog that edits one provider's per-user account settings, such as a password
 * manager's or cloud drive's credentials. The constructor connects the widgets from the builder
 * layout, then InitializeFrame picks the header, title and provider-specific view for the given
 * type and preselects that provider's stored save location in the combo box. LoadFrameInControls
 * then passes that location and the engine to the view and embeds it, and SetControlStates decides
 * which buttons and settings are visible. The view raises ControlStatesChanged to re-run
 * SetControlStates. On OK the view validates, writes its data to the chosen location, and the user
 * settings are saved through DataSourceManager.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Client.Views.MyAccountSettings;
using Client.Views.MyAccountSettings.Connections;
using Client.Views.MyAccountSettings.Credentials;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using AzureKeyVaultMyAccountSettingsView = Client.Views.MyAccountSettings.AzureKeyVaultMyAccountSettingsView;
using CyberArkAimMyAccountSettingsView = Client.Views.MyAccountSettings.Credentials.CyberArkAimMyAccountSettingsView;
using CyberArkMyAccountSettingsView = Client.Views.MyAccountSettings.Credentials.CyberArkMyAccountSettingsView;
using DashlaneMyAccountSettingsView = Client.Views.MyAccountSettings.Credentials.DashlaneMyAccountSettingsView;
using GoogleDriveMyAccountSettingsView = Client.Views.MyAccountSettings.Connections.GoogleDriveMyAccountSettingsView;
using KeePassMyAccountSettingsView = Client.Views.MyAccountSettings.Credentials.KeePassMyAccountSettingsView;
using PMProMyAccountSettingsView = Client.Views.MyAccountSettings.Credentials.PMProMyAccountSettingsView;
using PasswordStateMyAccountSettingsView = Client.Views.MyAccountSettings.Credentials.PasswordStateMyAccountSettingsView;
using PleasantPasswordServerMyAccountSettingsView = Client.Views.MyAccountSettings.Credentials.PleasantPasswordServerMyAccountSettingsView;
using RSASecurIDMyAccountSettingsView = Client.Views.MyAccountSettings.Credentials.RSASecurIDMyAccountSettingsView;
using SecretServerMyAccountSettingsView = Client.Views.MyAccountSettings.Credentials.SecretServerMyAccountSettingsView;
using TeamPassMyAccountSettingsView = Client.Views.MyAccountSettings.Credentials.TeamPassMyAccountSettingsView;

namespace Client.Windows.MyAccountSettings
{
    public class MyAccountSettingWindow : BaseModalDialog
    {
        #region Constants

        /// <summary>
        /// Index of the store column that SaveLocation reads back and casts to
        /// MyAccountSettingsSaveLocation, so that column must hold values of that enum or the cast
        /// throws.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion

        #region Widgets

        /// <summary>
        /// These Builder.Object fields are null until builder.Autoconnect(this) runs in the
        /// constructor and fills them from the loaded layout, so no constructor step may touch a
        /// widget before that call.
        /// </summary>
        [Builder.Object]
        private readonly Box boxCredentials;
        [Builder.Object]
        private readonly Grid gridSettings;
        [Builder.Object]
        private readonly Image imgHeader;
        [Builder.Object]
        private readonly Label lblTitle;
        [Builder.Object]
        private readonly Label lblSaveLocation;
        [Builder.Object]
        private readonly Button butOk;
        [Builder.Object]
        private readonly Button butClear;
        [Builder.Object]
        private readonly ComboBox cbMASSaveLocation;
        [Builder.Object]
        private readonly ListStore storeMASSaveLocation;

        #endregion

        #region Variables

        /// <summary>
        /// Set by InitializeFrame for every handled settings type. For any other type
        /// InitializeFrame throws before the field is assigned, so the constructor never completes
        /// with it unset.
        /// </summary>
        private BaseMyAccountSettingsView myAccountSettingsView;

        /// <summary>
        /// Taken from the constructor argument or, if that is null, from
        /// EngineCurrencyManager.CurrentUIEngine. The code reads it through ?. or type patterns, so
        /// a null engine hides the save-location grid and forces LocalFile on OK.
        /// </summary>
        private readonly ConnectionEngine engine;

        #endregion

        #region Properties

        /// <summary>
        /// Public entry point: it creates the builder for this window's layout and chains to the
        /// private constructor, which does all the setup.
        /// </summary>
        public MyAccountSettingWindow(MyAccountSettingsType type, ConnectionEngine engine = null) : this(type, engine, BuilderHelper.CreateBuilder(
            "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/MyAccountSettings/MyAccountSettingWindow.cs"))
        {
        }

        /// <summary>
        /// The order matters. Widgets must be autoconnected before anything touches them, and the
        /// engine must be set before InitializeFrame passes it to the views. InitializeFrame must
        /// fill the combo before LoadFrameInControls reads SaveLocation from it. SetControlStates
        /// runs last because it reads the view's Support flags.
        /// </summary>
        private MyAccountSettingWindow(MyAccountSettingsType type, ConnectionEngine engine, Builder builder) : base(builder.GetRawOwnedObject("MyAccountSettingWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.engine = engine ?? EngineCurrencyManager.CurrentUIEngine;
            InitializeFrame(type);
            LoadFrameInControls();
            SetControlStates();
        }

        /// <summary>
        /// Stores nothing itself and forwards both get and set straight to the provider view, so
        /// the value always reflects the view's current state, including after the dialog is
        /// hidden.
        /// </summary>
        public CredentialsConnection CredentialsConnection
        {
            get
            {
                return myAccountSettingsView.CredentialsConnection;
            }
            set
            {
                myAccountSettingsView.CredentialsConnection = value;
            }
        }

        /// <summary>
        /// The getter maps the combo's active row to its enum value. The setter selects the row
        /// whose value equals the one assigned.
        /// </summary>
        private MyAccountSettingsSaveLocation SaveLocation
        {
            get
            {
                TreeIter iter;
                // With no active row, for example if PopulateLocalized found no row matching the
                // stored value, the getter falls back to UseGlobal instead of failing.
                if (!cbMASSaveLocation.GetActiveIter(out iter))
                    return MyAccountSettingsSaveLocation.UseGlobal;

                return (MyAccountSettingsSaveLocation)storeMASSaveLocation.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
            set
            {
                cbMASSaveLocation.SetValue<MyAccountSettingsSaveLocation>(location => location == value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Declared with new, not override, so the view's control states are refreshed only when
        /// Run is called through a MyAccountSettingWindow reference. A call through a
        /// BaseModalDialog reference goes straight to the base Run and skips the refresh.
        /// </summary>
        public new int Run()
        {
            myAccountSettingsView?.SetControlStates();
            return base.Run();
        }

        #endregion

        #region Events

        private void OnClear(object sender, EventArgs args)
        {
            // Clearing is entirely up to the view. The dialog stays open and no settings are saved
            // until OK.
            myAccountSettingsView?.ClearCredentials();
        }

        /// <summary>
        /// Validation runs before the try block, so a refusal from CanSaveFromControls returns
        /// early and leaves the dialog open. A failure past that point closes it with Cancel.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (myAccountSettingsView != null && !myAccountSettingsView.CanSaveFromControls())
                return;

            var response = ResponseType.Ok;
            try
            {
                // Without a data source, or with one that does not support database account
                // settings, the user's combo choice is overridden with LocalFile. The forced value
                // goes through the setter and is read back by the getter on the next statement, so
                // the view receives it through the combo's active row.
                if (engine?.DataSource == null || !engine.DataSource.SupportDatabaseAccountSettings)
                {
                    SaveLocation = MyAccountSettingsSaveLocation.LocalFile;
                }

                myAccountSettingsView?.SaveDataFromControls(SaveLocation);
                // The comparison with false is true both when the view reports true and when the
                // view is null, so user settings are skipped only when a view explicitly reports
                // that it cannot be saved in the database.
                if (myAccountSettingsView?.SupportSaveInDatabase != false)
                {
                    DataSourceManager.SaveUserSettings(engine);
                }
            }
            catch (Exception exception)
            {
                // Only the exception message is shown. The response becomes Cancel, so the caller
                // sees the same result as a dismissed dialog even if the view had already written
                // part of its data.
                UIManager.ShowErrorMessage(exception.Message);
                response = ResponseType.Cancel;
            }
            finally
            {
                // Hide rather than destroy, so the widgets and the view stay alive after Run
                // returns and CredentialsConnection can still be read from the view.
                Respond(response);
                Hide();
            }
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Each case sets the header icon, a title of the form gbMyAccountSettings + " - " + the
        /// provider name, the view, and the combo entries with that provider's stored location
        /// preselected. Some views take the engine and others take nothing. An unhandled type
        /// throws NotImplementedException out of the constructor.
        /// </summary>
        private void InitializeFrame(MyAccountSettingsType type)
        {
            switch (type)
            {
                case MyAccountSettingsType.KeePassFile:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Keepass, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.KeePass;
                    myAccountSettingsView = new KeePassMyAccountSettingsView();
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.KeePassSaveLocation);
                    break;
                case MyAccountSettingsType.OnePassword:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.OnePassword, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.OnePassword;
                    myAccountSettingsView = new OnePasswordMyAccountSettingsView(engine);
                    // Passing null for excludedValues lists every save location. The override
                    // relabels only UseGlobal so that it shows the global setting in parentheses:
                    // if the global setting prints as LocalFile, the entry reads "UseGlobal
                    // (LocalFile)". Only the OnePassword and HashiCorpVault cases pass this
                    // override.
                    cbMASSaveLocation.PopulateLocalized(value => value == DataSourceManager.UserSettings.OnePasswordSaveLocation,
                        excludedValues: null,
                        overridenStrings: new Dictionary<MyAccountSettingsSaveLocation, string>() { { MyAccountSettingsSaveLocation.UseGlobal, $"{MyAccountSettingsSaveLocation.UseGlobal} ({DataSourceManager.UserSettings.GlobalSaveLocation})" } });
                    break;
                case MyAccountSettingsType.Passwordstate:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Passwordstate, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.Passwordstate;
                    myAccountSettingsView = new PasswordStateMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.PasswordstateSaveLocation);
                    break;
                case MyAccountSettingsType.PleasantPasswordServer:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.PleasantPasswordServer, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.PleasantPasswordServer;
                    myAccountSettingsView = new PleasantPasswordServerMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.PleasantPasswordServerSaveLocation);
                    break;
                case MyAccountSettingsType.CyberArk:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.CyberArk, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.CyberArk;
                    myAccountSettingsView = new CyberArkMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.CyberArkSaveLocation);
                    break;
                case MyAccountSettingsType.PMPro:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.PMPro, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.PMProManager;
                    myAccountSettingsView = new PMProMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.PMProSaveLocation);
                    break;
                case MyAccountSettingsType.DPS:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.DPS, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.BRAROVAN;
                    myAccountSettingsView = new DPSMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.DPSSaveLocation);
                    break;
                case MyAccountSettingsType.Dashlane:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Dashlane, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.Dashlane;
                    myAccountSettingsView = new DashlaneMyAccountSettingsView();
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.DashlaneSaveLocation);
                    break;
                case MyAccountSettingsType.TeamPass:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Teampass, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.TeamPass;
                    myAccountSettingsView = new TeamPassMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.TeamPassSaveLocation);
                    break;
                case MyAccountSettingsType.Hub:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Hub, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.HubBusiness;
                    myAccountSettingsView = new HubMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.HubSaveLocation);
                    break;
                case MyAccountSettingsType.HubPersonal:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.HubPersonal, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.HubPersonal;
                    // This case builds HubPersonalLegacyMyAccountSettingsView with no engine,
                    // unlike the Hub case above, which passes it.
                    myAccountSettingsView = new HubPersonalLegacyMyAccountSettingsView();
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.HubPersonalSaveLocation);
                    break;
                case MyAccountSettingsType.CyberArkAim:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.CyberArkAim, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.CyberArkAim;
                    myAccountSettingsView = new CyberArkAimMyAccountSettingsView();
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.CyberArkAimSaveLocation);
                    break;
                case MyAccountSettingsType.Bitwarden:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Bitwarden, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.Bitwarden;
                    myAccountSettingsView = new BitwardenMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.BitwardenSaveLocation);
                    break;
                case MyAccountSettingsType.HashiCorpVault:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.HashiCorpVault, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.HashiCorpVault;
                    myAccountSettingsView = new HashiCorpVaultMyAccountSettingsView();
                    // Same UseGlobal relabeling as the OnePassword case, built from the same
                    // GlobalSaveLocation value.
                    cbMASSaveLocation.PopulateLocalized(value => value == DataSourceManager.UserSettings.HashiCorpVaultSaveLocation,
                        excludedValues: null,
                        overridenStrings: new Dictionary<MyAccountSettingsSaveLocation, string>() { { MyAccountSettingsSaveLocation.UseGlobal, $"{MyAccountSettingsSaveLocation.UseGlobal} ({DataSourceManager.UserSettings.GlobalSaveLocation})" } });
                    break;
                case MyAccountSettingsType.Keeper:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Keeper, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.Keeper;
                    myAccountSettingsView = new KeeperMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.KeeperSaveLocation);
                    break;
                case MyAccountSettingsType.DaldevelPasswordServerPAM:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.PAM, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.DaldevelPasswordServerPAM;
                    myAccountSettingsView = new BRAROVANPamMyAccountSettingsView();
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.DPSPamSaveLocation);
                    break;
                case MyAccountSettingsType.AzureKeyVault:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.AzureKeyVault, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.AzureKeyVault;
                    myAccountSettingsView = new AzureKeyVaultMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.AzureKeyVaultSaveLocation);
                    break;
                case MyAccountSettingsType.RSASecurID:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.RSASecurID, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.RSASecurID;
                    myAccountSettingsView = new RSASecurIDMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.RSASecurIDSaveLocation);
                    break;
                case MyAccountSettingsType.Kaspersky:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Kaspersky, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.KasperskyPasswordManager;
                    myAccountSettingsView = new KasperskyMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.KasperskySaveLocation);
                    break;
                case MyAccountSettingsType.SecretServer:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.SecretServer, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.SecretServer;
                    myAccountSettingsView = new SecretServerMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.SecretServerSaveLocation);
                    break;
                case MyAccountSettingsType.GoogleDriveAccount:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.GoogleDrive, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.GoogleDrive;
                    // The views that read the data source take the engine at construction.
                    myAccountSettingsView = new GoogleDriveMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.GoogleDriveSaveLocation);
                    break;
                case MyAccountSettingsType.BeyondTrustPasswordSafe:
                    imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.BeyondTrustPasswordSafe, ImagePaletteType.DarkPalette);
                    lblTitle.Text = UIResources.gbMyAccountSettings + " - " + StaticResources.BeyondTrustPasswordSafe;
                    myAccountSettingsView = new BeyondTrustPasswordSafeMyAccountSettingsView(engine);
                    cbMASSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>(value => value == DataSourceManager.UserSettings.BeyondTrustPasswordSafeSaveLocation);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The handler is subscribed before LoadDataInControls, so any ControlStatesChanged raised
        /// while loading already updates the buttons and grid. The view gets the location
        /// preselected by InitializeFrame and is added to boxCredentials only once it has been
        /// loaded.
        /// </summary>
        private void LoadFrameInControls()
        {
            if (myAccountSettingsView == null)
                return;

            myAccountSettingsView.ControlStatesChanged += SetControlStates;
            myAccountSettingsView.LoadDataInControls(SaveLocation, engine);

            boxCredentials.Add(myAccountSettingsView);
        }

        private void SetControlStates()
        {
            // Dereferences the view with no null check, so it relies on InitializeFrame having
            // assigned one. This holds because InitializeFrame throws for unknown types.
            butOk.Visible = myAccountSettingsView.SupportConfirm;
            butClear.Visible = myAccountSettingsView.SupportClear;
            // The save-location grid shows only when every condition holds, and the type patterns
            // make a null engine, data source or settings object count as false. For example, an
            // enterprise data source that supports database settings, but whose settings force a
            // location other than UseGlobal, keeps the grid hidden. So does a policy that forces
            // local settings.
            gridSettings.Visible = myAccountSettingsView.SupportSaveInDatabase &&
                                   engine?.DataSource is BaseConnectionDataSource baseConnectionDataSource  &&
                                   baseConnectionDataSource.SupportDatabaseAccountSettings &&
                                   engine.DataSourceSettings is DataSourceSettings settings  &&
                                   settings.ForcedMyAccountSettingsSaveLocation == MyAccountSettingsSaveLocation.UseGlobal &&
                                   !PolicyManager.Policy.ForceLocalMyAccountSettings &&
                                   engine.DataSource.IsEnterpriseDataSource;
        }

        #endregion
    }
}
