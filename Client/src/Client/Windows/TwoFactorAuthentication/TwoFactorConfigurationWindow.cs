/*
 * Lets a user view and change the second factor of a data source. The dialog opens on the landing
 * view, which shows the current factor, and OnChange switches to the selection view. There OnApply
 * validates the chosen type, collects Duo keys when they are missing, prepares the descriptor,
 * runs its Configure and reloads the controls. OnCancel instead restores the descriptor captured
 * at construction. Info, Descriptor and PreviousDescriptor are shared state: Descriptor follows
 * Info.AuthenticationType after each reload, and PreviousDescriptor is the fallback when a
 * configuration is declined.
 */
namespace Client.Windows.TwoFactorAuthentication
{
    using System;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.View.Helpers;
    using Client.Helpers;
    using Client.Windows;
    using Gtk;
    using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;

    public class TwoFactorConfigurationWindow : BaseModalDialog
    {
        // Widgets
        #pragma warning disable CS0649, CS8618
        [Builder.Object]
        private readonly Label lblFactor;

        [Builder.Object]
        private readonly Button butSettings;

        [Builder.Object]
        private readonly Button butTwoFactorGeneralSettings;

        [Builder.Object]
        private readonly Button butClose;

        [Builder.Object]
        private readonly Stack stackFactor;

        [Builder.Object]
        private readonly ComboBox cbFactor;

        #pragma warning restore CS0649, CS8618

        private BaseTwoFactorDescriptor? initialDescriptor;

        // Constants
        private static readonly TwoFactorAuthenticationType[] INCLUDED_FACTORS;

        // Constructors
        public TwoFactorConfigurationWindow(BaseConnectionDataSource dataSource, TwoFactorInfo info) : this(dataSource, info, BuilderHelper.CreateBuilder())
        {
        }

        private TwoFactorConfigurationWindow(BaseConnectionDataSource dataSource, TwoFactorInfo info, Builder builder) : base(builder.GetRawOwnedObject("TwoFactorConfigurationWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            stackFactor.SetVisibleChildFull("landingView", StackTransitionType.None);
            InitializeDataSourceMode(dataSource, info);

            // The snapshot is taken after loading, so it holds the factor the data source already
            // had, and OnCancel restores it.
            initialDescriptor = Descriptor;
        }

        // Public properties
        public BaseTwoFactorDescriptor? PreviousDescriptor { get; private set; }

        public BaseTwoFactorDescriptor Descriptor { get; private set; }

        public BaseConnectionDataSource? DataSource { get; private set; }

        public TwoFactorAuthenticationType DefaultAuthenticationType { get; private set; }

        public TwoFactorInfo Info { get; private set; }

        public bool IsEmailTwoFactorAvailable { get; private set; }

        public TwoFactorUsageMode TwoFactorUsageMode { get; private set; }

        public UserEntity? User { get; set; }

        public Guid UserInfoID { get; private set; }

        private string? UserName { get; set; }

        private TwoFactorAuthenticationType CurrentTwoFactorType
        {
            get
            {
                // Column 1 of the combo model holds the TwoFactorAuthenticationType and column 0
                // holds the name. With no active row, the type reads as None.
                if (!this.cbFactor.GetActiveIter(out var iter))
                {
                    return TwoFactorAuthenticationType.None;
                }

                return (TwoFactorAuthenticationType)this.cbFactor.Model.GetValue(iter, 1);
            }

            set
            {
                // Returning true stops Foreach at the first row whose type matches. If no row
                // matches, the current selection stays as it was.
                this.cbFactor.Model.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, 1) is not TwoFactorAuthenticationType authenticationType || authenticationType != value)
                    {
                        return false;
                    }

                    this.cbFactor.SetActiveIter(iter);

                    return true;
                });
            }
        }

        // Private methods
        private void InitializeDataSourceMode(BaseConnectionDataSource? dataSource, TwoFactorInfo info)
        {
            // Without a data source nothing is loaded, so Info, Descriptor and the usage mode keep
            // their defaults.
            if (dataSource is null)
            {
                return;
            }

            this.DataSource = dataSource;
            this.Info = info;
            // The mode is set before LoadDataInControls because LoadTwoFactorCombo lists
            // descriptors only in DataSource mode.
            this.TwoFactorUsageMode = TwoFactorUsageMode.DataSource;
            this.LoadDataInControls();
            this.SetUIFactorInfo();
        }

        private void SetUIFactorInfo()
        {
            // This runs after every load and apply. It overwrites the label with the localized
            // enum text, and it hides the Settings button only for None.
            var twoFactorType = this.Info.AuthenticationType;
            this.lblFactor.Text = LocalizationManager.GetEnumText(twoFactorType);
            this.butSettings.Visible = twoFactorType != TwoFactorAuthenticationType.None;

            // Only Duo has a general settings button; every other factor hides
            // it.
            switch (twoFactorType)
            {
                case TwoFactorAuthenticationType.Duo:
                    this.butTwoFactorGeneralSettings.Label = string.Format(UIResources.butTwoFactorGeneralSettings, twoFactorType);
                    this.butTwoFactorGeneralSettings.Visible = true;
                    break;
                default:
                    this.butTwoFactorGeneralSettings.Visible = false;
                    break;

            }
            this.CurrentTwoFactorType = twoFactorType;
        }

        private void LoadTwoFactorCombo()
        {
            var model = (ListStore)this.cbFactor.Model;
            model.Clear();

            var selectedDesc = TwoFactorManager.Find(this.Info.AuthenticationType);
            // Rows are matched by the descriptor's runtime type, not by name. If no row matches,
            // TreeIter.Zero is passed to SetActiveIter.
            var activeIter = TreeIter.Zero;
            foreach (var desc in TwoFactorManager.Descriptors)
            {
                // Only descriptors that support data-source mode are listed, and only while the
                // window is in DataSource mode.
                if (this.TwoFactorUsageMode != TwoFactorUsageMode.DataSource || !desc.SupportDataSourceMode)
                {
                    continue;
                }

                var iter = model.AppendValues(desc.Name, desc.AuthenticationType);
                if (desc.GetType() == selectedDesc.GetType())
                {
                    activeIter = iter;
                }
            }

            this.cbFactor.SetActiveIter(activeIter);
        }

        private void LoadDataInControls()
        {
            this.LoadTwoFactorCombo();
            // On the first load Descriptor is still null, so PreviousDescriptor and Descriptor
            // both become the descriptor for Info's type. On later loads, PreviousDescriptor keeps
            // the descriptor being replaced.
            this.PreviousDescriptor = this.Descriptor ?? TwoFactorManager.Find(this.Info.AuthenticationType);
            this.Descriptor = TwoFactorManager.Find(this.Info.AuthenticationType);
            this.lblFactor.Text = this.Descriptor.Name;
        }

        private void OnStackChanged(object sender, FocusChildSetArgs args)
        {
            // Close works only on the landing view, so the user must leave the selection view
            // through Apply or Cancel.
            this.butClose.Sensitive = this.stackFactor.VisibleChildName == "landingView";
        }

        private void OnChange(object sender, EventArgs args)
        {
            this.stackFactor.SetVisibleChildFull("twoFactorSelectView", StackTransitionType.None);
        }

        private void OnSettings(object sender, EventArgs args)
        {
            // Configuration runs on a clone, and Info is replaced only when Configure returns
            // true. A cancelled settings dialog therefore leaves Info untouched.
            var info = this.Info.Clone();
            if (TwoFactorService.Find(info.AuthenticationType).Configure(info))
            {
                this.Info = info;
            }
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Descriptor = this.initialDescriptor!;
            this.stackFactor.SetVisibleChildFull("landingView", StackTransitionType.None);
        }

        private void OnApply(object sender, EventArgs args)
        {
            var newType = CurrentTwoFactorType;
            var desc = TwoFactorService.Find(newType);

            // Email is refused before anything changes while IsEmailTwoFactorAvailable is false.
            if (desc.AuthenticationType == TwoFactorAuthenticationType.Email && !IsEmailTwoFactorAvailable)
            {
                UIService.ShowValidationMessage(MsgResources.TheEmailIsRequired);
                return;
            }

            // If the user declines the Duo settings prompt, Descriptor reverts and the method
            // stops before Configure runs.
            if (!ShowDuoSettings(desc))
            {
                this.Descriptor = PreviousDescriptor!;
                return;
            }
            if (TwoFactorUsageMode == TwoFactorUsageMode.DataSource)
            {
                desc.InitializeDataSourceMode(Info);
            }

            if (desc is DuoTwoFactorDescriptor duo)
            {
                // UserName falls back to the Duo username stored in Info when nothing set it
                // earlier.
                if (string.IsNullOrEmpty(this.UserName))
                {
                    this.UserName = Info.DuoUsername;
                }
                duo.Initialize(UserName);
            }
            //AccountName is used to populate the account name on the new two factor GMA and DUO setup window
            if (desc is GoogleAuthenticatorTwoFactorDescriptor)
            {
                // The account name prefers a non-blank data source name and then UserName. If both
                // are empty, Info.AccountName keeps its current value.
                if ((DataSource != null) && !String.IsNullOrWhiteSpace(DataSource.Name))
                {
                    Info.AccountName = DataSource.Name;
                }
                else if (!string.IsNullOrEmpty(this.UserName))
                {
                    Info.AccountName = UserName;
                }
            }
            if (desc is DuoTwoFactorDescriptor )
            {
                Info.AccountName = UserName;
            }

            // On success the controls are reloaded; on failure the type reverts to the one
            // last applied.
            if (desc.Configure(Info))
            {
                // Switching to any factor other than Duo erases the Duo integration key, secret
                // key, API host and user name on the data source. For example, moving from Duo to
                // Google Authenticator leaves all four fields empty.
                if (newType != TwoFactorAuthenticationType.Duo && DataSource != null)
                {
                    DataSource.DuoIntegrationKey = string.Empty;
                    DataSource.DuoSecretKey = string.Empty;
                    DataSource.DuoApiHostname = string.Empty;
                    DataSource.DuoUsername = string.Empty;
                }

                this.LoadDataInControls();
                // LoadDataInControls set PreviousDescriptor to the descriptor being replaced. Here
                // it is set again to the newly applied one, so a later declined apply falls back
                // to this factor.
                this.PreviousDescriptor = TwoFactorManager.Find(Info.AuthenticationType);
            }
            else
            {
                // Reverting both Info's type and Descriptor lets the SetUIFactorInfo call below
                // select the old factor's combo row again.
                Info.AuthenticationType = PreviousDescriptor!.AuthenticationType;
                this.Descriptor = PreviousDescriptor!;
            }

            if (Info.AuthenticationType == TwoFactorAuthenticationType.None)
            {
                // With no factor there is nothing pre-configured, so the flag is cleared.
                this.Info.IsPreConfigured = false;
            }

            this.SetUIFactorInfo();
            this.stackFactor.SetVisibleChildFull("landingView", StackTransitionType.None);
        }

        private void OnGeneralSettings(object sender, EventArgs args)
        {
            // The general settings button acts only when Duo is selected in the combo, and the
            // settings dialog's result is not used here.
            if (CurrentTwoFactorType == TwoFactorAuthenticationType.Duo)
            {
                ShowDuoSettings();
            }
        }

        private bool ShowDuoSettings(BaseTwoFactorDescriptor? descriptor)
        {
            // This prompts only in DataSource mode, for Duo, when the integration key, secret key
            // or API host is empty. Every other case returns true, so OnApply continues.
            if (this.TwoFactorUsageMode == TwoFactorUsageMode.DataSource && descriptor.AuthenticationType == TwoFactorAuthenticationType.Duo)
            {
                if (string.IsNullOrEmpty(this.DataSource.DuoIntegrationKey) || string.IsNullOrEmpty(this.DataSource.DuoSecretKey) || string.IsNullOrEmpty(this.DataSource.DuoApiHostname))
                {
                    return ShowDuoSettings();
                }
            }

            return true;
        }

        private bool ShowDuoSettings()
        {
            // The dialog is seeded with the data source's current Duo values. The values are
            // copied back only on Accept, and the window is disposed in finally on every path.
            var window = new DuoSettingsWindow(new DuoData(this.DataSource.DuoIntegrationKey, this.DataSource.DuoSecretKey, this.DataSource.DuoApiHostname, this.DataSource.DuoUsername), this.DataSource.IsDataSourceSettingsSupported);
            try
            {
                if (window.Run() != (int)ResponseType.Accept)
                {
                    return false;
                }

                this.DataSource.DuoIntegrationKey = window.DuoIntegrationKey;
                this.DataSource.DuoSecretKey = window.DuoSecretKey;
                this.DataSource.DuoApiHostname = window.DuoApiHostname;
                this.DataSource.DuoUsername = window.DuoUsername;

                return true;
            }
            finally
            {
                window.Dispose();
            }
        }
    }
}
