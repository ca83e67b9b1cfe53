/*
 * Runs the macOS registration dialog, where the user picks an enterprise trial, an enterprise
 * serial or a license taken from a data source, with Model.UseRDMO selecting the online-account
 * path. AwakeFromNib reads the current registration from RegistrationManager and OptionManager,
 * picks the starting edition and fills the Model, which the view reaches through the exported KVO
 * keys. OnBeforeOKClick checks and applies the choice, and returns false to keep the dialog open.
 * The add, edit and import actions change a private list of data sources that support licenses.
 * UpdateDataSourceList turns that list into the wrapper objects behind the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using AppKit;
using System.Windows.Forms;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Providers.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.DataSources.CredentialRepository;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Data.Providers;
using Daldevel.RemoteDesktopManager.AddOn.Password;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RegistrationOptionViewController")]
    public class RegistrationOptionViewController : BaseViewController
    {
        #region Fields

        /// <summary>
        /// Read-only label that shows the free-upgrade date. It is passed to the base class through
        /// AdditionalDialogControls, not placed from the XIB.
        /// </summary>
        private readonly NSTextField _trialLabel = new NSTextField();

        /// <summary>
        /// Data sources the user can pick a license from. AwakeFromNib fills it only when a license
        /// data source is already recorded; otherwise it stays empty until a data source is added
        /// or imported.
        /// </summary>
        private List<BaseConnectionDataSource> _dataSourceRegistrationDataSources = new List<BaseConnectionDataSource>();

        #endregion

        #region Outlets

        [Outlet]
        private NSBox boxRDMOOption { get; set; }

        [Outlet]
        private NSPopUpButton pButDataSource { get; set; }

        [Outlet]
        private NSButton rbxDataSourceRegistrationToggle { get; set; }

        [Outlet]
        private NSButton rbxEnterpriseToggle { get; set; }

        [Outlet]
        private NSButton rbxEnterpriseTrialToggle { get; set; }

        [Outlet]
        private NSTextField txtSerial { get; set; }

        /// <summary>
        /// Disposes each designer outlet that is still set and nulls it, so a second call does
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (boxRDMOOption != null)
            {
                boxRDMOOption.Dispose();
                boxRDMOOption = null;
            }

            if (pButDataSource != null)
            {
                pButDataSource.Dispose();
                pButDataSource = null;
            }

            if (rbxDataSourceRegistrationToggle != null)
            {
                rbxDataSourceRegistrationToggle.Dispose();
                rbxDataSourceRegistrationToggle = null;
            }

            if (rbxEnterpriseToggle != null)
            {
                rbxEnterpriseToggle.Dispose();
                rbxEnterpriseToggle = null;
            }

            if (rbxEnterpriseTrialToggle != null)
            {
                rbxEnterpriseTrialToggle.Dispose();
                rbxEnterpriseTrialToggle = null;
            }

            if (txtSerial != null)
            {
                txtSerial.Dispose();
                txtSerial = null;
            }
        }

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public RegistrationOptionViewController(nint handle) : base(handle)
        {

        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RegistrationOptionViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public RegistrationOptionViewController() : base("RegistrationOptionView", NSBundle.MainBundle)
        {
            // Only this constructor creates the Model. The handle and coder constructors leave it
            // null, yet AwakeFromNib and OnBeforeOKClick use it without a check.
            this.Model = new RegistrationOptionModel();
        }

        /// <summary>
        /// Hands the upgrade label to the base class as an extra control for the dialog.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSTextField[] { _trialLabel };

        /// <summary>
        /// Bound through the "canEditSerial" key. It becomes true only when a saved enterprise
        /// serial is shown locked, so the user can choose to replace it.
        /// </summary>
        [Export("canEditSerial")]
        public bool CanEditSerial
        {
            get { return _canEditSerial; }
            set
            {
                // The manual Will/DidChangeValue pair is what lets Cocoa bindings see the change;
                // setting the field directly would leave the view stale.
                this.WillChangeValue("canEditSerial");
                _canEditSerial = value;
                this.DidChangeValue("canEditSerial");
            }
        } bool _canEditSerial = false;

        /// <summary>
        /// False while a saved serial is shown read-only. butEditClick sets it back to true.
        /// </summary>
        [Export("editSerial")]
        public bool EditSerial
        {
            get { return _editSerial; }
            set
            {
                this.WillChangeValue("editSerial");
                _editSerial = value;
                this.DidChangeValue("editSerial");
            }
        } bool _editSerial = true;

        /// <summary>
        /// Text for the remaining trial days. It is set only when the dialog opens in trial mode.
        /// </summary>
        [Export("trialExpiration")]
        public string TrialExpiration
        {
            get { return _trialExpiration; }
            set
            {
                this.WillChangeValue("trialExpiration");
                _trialExpiration = value;
                this.DidChangeValue("trialExpiration");
            }
        } string _trialExpiration = string.Empty;

        /// <summary>
        /// Set to true only when the enterprise branch of OnBeforeOKClick stores a serial that
        /// differs from the current one.
        /// </summary>
        public bool HasChanged { get; set; }

        #endregion

        #region Properties

        [Export("model")] public RegistrationOptionModel Model { get; set; }

        /// <summary>
        /// Casts the base view, so the XIB's root view must be a RegistrationOptionView or this
        /// throws InvalidCastException.
        /// </summary>
        public new RegistrationOptionView View => (RegistrationOptionView)base.View;

        /// <summary>
        /// Items for the data-source popup, rebuilt on every UpdateDataSourceList. It holds at
        /// least one item after that call, because an empty list gets a placeholder.
        /// </summary>
        [Export("availableDataSource")] private RegistrationOptionModelInternalDataSource[] AvailableDataSource
        {
            get { return _availableDataSource; }
            set
            {
                this.WillChangeValue("availableDataSource");
                _availableDataSource = value;
                this.DidChangeValue("availableDataSource");
            }
        } RegistrationOptionModelInternalDataSource[] _availableDataSource = null;

        /// <summary>
        /// Exposed as "dataSourceEdit". It is false while the popup shows only the placeholder, so
        /// the view can tell real entries from the empty one.
        /// </summary>
        [Export("dataSourceEdit")] private bool DataSourceRegistrationDataSources_HasData
        {
            get { return _dataSourceRegistrationDataSources_HasData; }
            set
            {
                this.WillChangeValue("dataSourceEdit");
                this._dataSourceRegistrationDataSources_HasData = value;
                this.DidChangeValue("dataSourceEdit");
            }
        } bool _dataSourceRegistrationDataSources_HasData = false;

        /// <summary>
        /// A single space, the same text the placeholder data source uses as its name.
        /// </summary>
        [Export("placeholder")] private string PlaceHolder => " ";

        /// <summary>
        /// The popup choice. OnBeforeOKClick and butEditDB_Click match its id against
        /// _dataSourceRegistrationDataSources to find the real data source.
        /// </summary>
        [Export("selectedDataSource")] private RegistrationOptionModelInternalDataSource SelectedDataSource
        {
            get { return _selectedDataSource; }
            set
            {
                this.WillChangeValue("selectedDataSource");
                _selectedDataSource = value;
                this.DidChangeValue("selectedDataSource");
            }
        } RegistrationOptionModelInternalDataSource _selectedDataSource = null;
        #endregion

        #region Methods

        #region UI callbacks

        #region System
        public override void AwakeFromNib()
        {
            // Turns the text field into a plain static label with no border or background.
            _trialLabel.Editable = false;
            _trialLabel.Selectable = false;
            _trialLabel.Bordered = false;
            _trialLabel.DrawsBackground = false;

            // The online-account box is shown only in Remote Desktop Manager. Elsewhere it is
            // hidden and its height is taken off the preferred size so no empty gap is left.
            if (!ApplicationManager.IsRemoteDesktopManager)
            {
                boxRDMOOption.Hidden = true;
                View.PreferredSize = new CGSize(View.PreferredSize.Width, View.PreferredSize.Height - boxRDMOOption.Frame.Height);
            }

            // Ties each radio button to an edition value, so clicking a button writes
            // Model.Edition and a change to Model.Edition updates the buttons.
            Dictionary<NSButton, int> bindings = new Dictionary<NSButton, int>();
            bindings.Add(rbxEnterpriseTrialToggle, (int)RegistrationOptionModel.RegistrationOptionEdition.EnterpriseTrial);
            bindings.Add(rbxEnterpriseToggle, (int)RegistrationOptionModel.RegistrationOptionEdition.Enterprise);
            bindings.Add(rbxDataSourceRegistrationToggle, (int)RegistrationOptionModel.RegistrationOptionEdition.DataSource);
            
            ModelBinder.BindRadioButtonsToEnum(bindings, this, "Model.Edition");
            
            // The starting mode is chosen in this order: a recorded license data source wins, then
            // any sign of a trial, and enterprise serial is the fallback. A missing serial counts
            // as trial.
            if (RegistrationManager.LicenseDatasourceID != Guid.Empty)
            {
                Model.Edition = RegistrationOptionModel.RegistrationOptionEdition.DataSource;
                // Only data sources whose security supports licenses are offered.
                _dataSourceRegistrationDataSources = DataSourceManager.DataSources.Where(p => p.Security.IsLicensesSupported).ToList();
            }
            else if (string.IsNullOrEmpty(RegistrationManager.Serial) || OptionManager.Options.RegistrationName == RegistrationManager.TRIAL_SERIAL || RegistrationManager.IsTrial)
            {
                Model.Edition = RegistrationOptionModel.RegistrationOptionEdition.EnterpriseTrial;
                Model.SerialTrial = RegistrationManager.Serial;
                TrialExpiration = RegistrationManager.GetTrialRemainingDaysLabel();
            }
            else
            {
                Model.Edition = RegistrationOptionModel.RegistrationOptionEdition.Enterprise;
                Model.Email = OptionManager.Options.RegistrationEmail;
                Model.Name = OptionManager.Options.RegistrationName;
                Model.Serial = RegistrationManager.Serial;
                // When the default registration is not used and a serial exists, the serial is
                // shown locked (EditSerial false) with an edit button (CanEditSerial true).
                if (!OptionManager.Options.UseDefaultRegistration)
                {
                    if (!String.IsNullOrEmpty(RegistrationManager.Serial))
                    {
                        EditSerial = false;
                        CanEditSerial = true;
                    }
                }
            }

            // UpgradeExpiration is nullable, and the label text is set only when it has a value.
            if (RegistrationManager.UpgradeExpiration != null)
                _trialLabel.StringValue = string.Format(UIResources.lblFreeUpgradeUntilX, RegistrationManager.UpgradeExpiration.Value.ToLongDateString());

            if (this.AvailableDataSource != null)
            {
                DataSourceRegistrationDataSources_HasData = this.AvailableDataSource.Length >= 1;
            }

            // Rebuilds the popup from _dataSourceRegistrationDataSources, picks its first item and
            // sets DataSourceRegistrationDataSources_HasData itself.
            UpdateDataSourceList();

            base.AwakeFromNib();
        }

        /// <summary>
        /// Returns true to accept the dialog and false to keep it open. One branch runs, in this
        /// order: online account, data-source license, or enterprise serial or trial.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // Runs first so that a full key typed into the trial field changes the edition to
            // Enterprise before the branch is chosen.
            FixSerialTrialToSerialEnterprise();

            // Use RDM Online
            if (Model.UseRDMO)
            {
                // If applying the online license fails, the dialog stays open. Success also turns
                // the free-upgrade-over notice back on.
                if (RDMOManager.ApplyUserLicense())
                {
                    OptionManager.Options.DontShowFreeUpgradePeriodOver = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Use DataSourceRegistration
            else if (Model.IsDataSourceRegistration)
            {
                var selectedDataSource = this.SelectedDataSource;

                // A null selection rejects the OK. The placeholder item has Guid.Empty, which
                // matches no real data source.
                if (selectedDataSource == null) return false;

                var targetDataSource = this._dataSourceRegistrationDataSources.FirstOrDefault(ds => ds.ID == selectedDataSource.id);

                if (this._dataSourceRegistrationDataSources == null) return false;

                try
                {
                    // On success, a data source not yet in the saved options is cloned, added and
                    // saved, then made the current connection data source. A data source that is
                    // already saved is accepted unchanged.
                    if (RegistrationManager.TrySetSerialFromUser(targetDataSource.Engine))
                    {
                        // DataSource is new? Add it!
                        if (OptionManager.Options.DataSourceList.All(datasource => datasource.ID != targetDataSource.ID))
                        {
                            targetDataSource = targetDataSource.Clone();
                            OptionManager.Options.DataSourceList.Add(targetDataSource);

                            OptionManager.SaveOptions(true);

                            ConnectionManager.DataSource = targetDataSource;
                            targetDataSource.Engine.LoadSecurity();
                        }
                        return true;
                    }
                    else
                    {
                        // The answer is returned directly. Yes closes the dialog with
                        // LicenseDatasourceID pointing at this data source; No keeps it open.
                        bool retry = MessageBox.YesNo(MsgResources.UserHasNotBeenAssignedAValidSerial);
                        if (retry)
                        {
                            RegistrationManager.LicenseDatasourceID = targetDataSource.ID;
                        }
                        return retry;
                    }
                }
                catch (Exception ex)
                {
                    // A cancelled connection returns false with no message. Any other error is
                    // logged, reported and also returns false.
                    if (ErrorManager.IsException<UserCancelConnectionException>(ex)) return false;

                    LogManager.LogSilentError(ex);

                    MessageBox.OK(MsgResources.UnableToConnectToTheDataSource);
                }
                return false;
            }

            // Use RDM Enterprise serial
            else
            {
                // Choosing a serial drops any data-source license link.
                RegistrationManager.LicenseDatasourceID = Guid.Empty;

                string email = "";
                string name = "";
                string key = "";

                // A trial stores the trial constant as the name and leaves the email empty. For
                // example, key "ABC" from SerialTrial gives name TRIAL_SERIAL and email "".
                if (Model.IsEnterpriseTrialEdition)
                {
                    name = RegistrationManager.TRIAL_SERIAL;
                    key = Model.SerialTrial;
                }
                else
                {
                    if (!Model.IsDataSourceRegistration)
                    {
                        // A name that matches the trial constant in any letter case is cleared, so
                        // the name check below rejects it for an enterprise serial.
                        if (Model.Name.ToUpper() == RegistrationManager.TRIAL_SERIAL)
                        {
                            Model.Name = string.Empty;
                        }
                    }

                    if (String.IsNullOrEmpty(Model.Name))
                    {
                        MessageBox.OK(MsgResources.PleaseEnterAYourNameOrCompanyName);
                        return false;
                    }
                    else if (String.IsNullOrEmpty(Model.Email) || !ValidationHelper.IsValidEmail(Model.Email))
                    {
                        MessageBox.OK(MsgResources.PleaseEnterAValidEmail);
                        return false;
                    }

                    email = Model.Email;
                    name = Model.Name;
                    key = Model.Serial;
                }


                if (!RegistrationManager.IsValidLicense(key))
                {
                    // The reason for the rejection is looked up from Model.Serial. The text adds
                    // the type of key that was recognised and, for a Remote Desktop Manager key,
                    // which edition to download, adding the Enterprise suffix unless the type is
                    // already Enterprise.
                    ProductLicense product = RegistrationManager.GetProductLicense(Model.Serial);
                    string message = MsgResources.TheSerialNumberIsNotValid;
                    if (product != null)
                    {
                        message += "\n\n" + MsgResources.YouHaveEnteredAKeyOfType + product.GetDescription() + ".";
                        if (product.Product == ProductLicense.ProductNames.RemoteDesktopManager)
                        {
                            var productString = product.GetDescription();

                            if (product.Type != ProductLicense.ProductTypes.Enterprise)
                            {
                                productString += " " + BusinessResources.ApplicationEdition_Enterprise;
                            }

                            message += "\n\n" + string.Format(MsgResources.ToUseThisLicenseYouMustDownloadXFromOurWebsite, productString);
                        }
                    }

                    MessageBox.OK(message);
                    return false;
                }

                // Online checking is done only for non-trial enterprise keys. Trial keys skip it.
                if (this.Model.IsEnterpriseEdition)
                {
                    if (!RegistrationManager.IsTrialLicense(key))
                    {
                        if (!OnlineEnterpriseRegistrationVerification(key, Model.Email))
                        {
                            return false;
                        }
                    }
                }

                // The serial is stored and HasChanged raised only when the key actually differs.
                // Name and email are always written.
                if (key != RegistrationManager.Serial)
                {
                    RegistrationManager.Serial = key;
                    OptionManager.Options.RegistrationSerial = key;
                    HasChanged = true;
                }

                OptionManager.Options.RegistrationEmail = email;
                OptionManager.Options.RegistrationName = name;
                OptionManager.Options.DontShowFreeUpgradePeriodOver = false;

                return true;
            }
        }

        /// <summary>
        /// Returns true only when the key is non-empty and the online result is none of the four
        /// failure cases. Each failure shows its own message.
        /// </summary>
        private bool OnlineEnterpriseRegistrationVerification(String key, String email)
        {

            if (String.IsNullOrEmpty(key)) return false;

            switch (RDMOManager.SendRegistrationEnterprise(key, email))
            {
                case ValidateLicenseOnlineResult.NotFoundInvalidEmail:
                    MessageBox.OK(MsgResources.UnableToValidateSerialNumberOnlineInvalidEmail);
                    return false;

                case ValidateLicenseOnlineResult.NotFoundInvalidKey:
                    MessageBox.OK(MsgResources.UnableToValidateSerialNumberOnlineInvalidSerial);
                    return false;

                case ValidateLicenseOnlineResult.Blacklisted:
                    MessageBox.OK(MsgResources.UnableToValidateSerialNumberOnlineBlackListed);
                    return false;

                case ValidateLicenseOnlineResult.CouldNotFind:
                    MessageBox.OK(MsgResources.UnableToValidateSerialNumberOnlineSerialNotFound);
                    return false;

                // Every other result, including ones not listed here, counts as verified.
                default:
                    return true;
            }
        }

        #endregion

        #region Actions

        #region DataSource

        [Action("butAddDB_Click:")]
        private void butAddDB_Click(NSObject sender)
        {
            AddOrEditDataSource(null);
        }

        /// <summary>
        /// With null, the user first picks a license-capable type; a clone of that template with a
        /// fresh Guid becomes the new data source. Either way it is then edited in the
        /// DataSourceViewController sheet, and on OK it replaces any list entry with the same ID.
        /// </summary>
        private void AddOrEditDataSource(BaseConnectionDataSource selectedDataSource = null)
        {
            try
            {
                if (selectedDataSource == null)
                {
                    using (AddDataSourceViewController newView = new AddDataSourceViewController(Kernel.DataSourceTypeService.DataSourceTypes.Where(ds => ds.Security.IsLicensesSupported).ToArray()))
                    {
                        // Cancelling either sheet returns early, but the finally block still
                        // refreshes the popup.
                        if (DialogHelper.RunSheetForController(newView) != DialogResult.OK) return;

                        selectedDataSource = newView.CurrentDataSourceType.Clone();
                        selectedDataSource.ID = Guid.NewGuid();
                    }
                }

                using (DataSourceViewController newView = new DataSourceViewController(selectedDataSource))
                {
                    if (DialogHelper.RunSheetForController(newView) != DialogResult.OK) return;
                }

                // List.Remove returns false when FirstOrDefault finds nothing, so a new entry is
                // simply added.
                this._dataSourceRegistrationDataSources.Remove(this._dataSourceRegistrationDataSources.FirstOrDefault(p => p.ID == selectedDataSource.ID));
                this._dataSourceRegistrationDataSources.Add(selectedDataSource);
            }
            finally
            {
                // Selects the edited entry by ID. If it never reached the list, as when a new data
                // source's sheet is cancelled, no item matches and SelectedDataSource becomes
                // null.
                UpdateDataSourceList(selectedDataSource);
            }
        }

        [Action("butEditClick:")]
        void butEditClick(NSObject sender)
        {
            // Unlocks the serial field and clears it, so the saved serial has to be typed again.
            EditSerial = true;
            Model.Serial = string.Empty;
        }

        [Action("butEditDB_Click:")]
        private void butEditDB_Click(NSObject sender)
        {
            // Does nothing while the list is empty or the selection matches no real data source.
            if (this._dataSourceRegistrationDataSources.Count < 1) return;

            var selectedDataSource = this.SelectedDataSource;
            var currentDataSource = this._dataSourceRegistrationDataSources.FirstOrDefault(p => p.ID == selectedDataSource.id);

            if (currentDataSource == null) return;

            AddOrEditDataSource(currentDataSource);
        }

        [Action("butImportDB_Click:")]
        private void butImportDB_Click(NSObject sender)
        {
            var filePath = string.Empty;

            // Offers only .json files. filePath stays empty unless the callback gets at least one
            // path.
            DialogHelper.ShowOpenPanel(new[] { "json" }, false, s =>
            {
                if (s != null && s.Length > 0)
                    filePath = s[0];
            }, false, true);

            if (string.IsNullOrEmpty(filePath)) return;

            // Only the first data source from the file is used. It gets a new Guid and is cleared
            // as default, so it cannot clash with an existing entry.
            var importedDataSource = ImportExportManager.ImportDataSource(filePath)[0];
            importedDataSource.ID = Guid.NewGuid();
            importedDataSource.IsDefault = false;

            this._dataSourceRegistrationDataSources.Remove(this._dataSourceRegistrationDataSources.FirstOrDefault(p => p.ID == importedDataSource.ID));
            this._dataSourceRegistrationDataSources.Add(importedDataSource);

            // Refreshes with no selection, so the first item in the list is selected, not the
            // imported one.
            UpdateDataSourceList();
        }

        #endregion

        #region Help

        [Action("createAccount:")]
        private void createAccount(Foundation.NSObject sender)
        {
            ActionManager.CreateRDMOAccount();
        }

        [Action("requestTrial:")]
        private void requestTrial(Foundation.NSObject sender)
        {
            RegistrationManager.RequestTrial();
        }

        [Action("viewEnterpriseFeatures:")]
        private void viewEnterpriseFeatures(NSObject sender)
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteFeatures, TrackingManager.CampaignRegistration);
        }

        #endregion

        #endregion

        #endregion

        #region Intern Methods

        /// <summary>
        /// Wraps each data source for the popup. An empty list yields one placeholder and HasData
        /// false. The selection is the first item when none is given, otherwise the item with a
        /// matching ID, or null.
        /// </summary>
        private void UpdateDataSourceList(BaseConnectionDataSource selectedDataSource = null)
        {
            // fill Popup
            pButDataSource.RemoveAllItems();

            System.Collections.Generic.List<RegistrationOptionModelInternalDataSource> items = new System.Collections.Generic.List<RegistrationOptionModelInternalDataSource>();
            bool hasData = true;

            foreach (var connectionDataSource in this._dataSourceRegistrationDataSources)
            {
                items.Add(new RegistrationOptionModelInternalDataSource(connectionDataSource));
            }

            if (items.Count < 1)
            {
                items.Add(new RegistrationOptionModelInternalDataSource());
                hasData = false;
            }

            this.AvailableDataSource = items.ToArray();

            if (selectedDataSource == null)
            {
                this.SelectedDataSource = this.AvailableDataSource[0];
            }
            else
            {
                this.SelectedDataSource = this.AvailableDataSource.FirstOrDefault(c => c.id == selectedDataSource.ID);
            }

            this.DataSourceRegistrationDataSources_HasData = hasData;
        }

        /// <summary>
        /// Moves a valid non-trial key out of the trial field. For example, in trial mode with
        /// SerialTrial "K", if K is valid and not a trial license, Serial becomes "K", SerialTrial
        /// becomes empty and the edition becomes Enterprise.
        /// </summary>
        private void FixSerialTrialToSerialEnterprise()
        {
            if (Model.IsEnterpriseTrialEdition && !String.IsNullOrEmpty(Model.SerialTrial))
            {
                if (!RegistrationManager.IsTrialLicense(Model.SerialTrial))
                {
                    if (RegistrationManager.IsValidLicense(Model.SerialTrial))
                    {
                        Model.Serial = Model.SerialTrial;
                        Model.SerialTrial = string.Empty;
                        Model.Edition = RegistrationOptionModel.RegistrationOptionEdition.Enterprise;
                    }
                }
            }
        }

        #endregion

        #region Data classes

        /// <summary>
        /// NSObject wrapper so the popup can bind to a data source's "name" through KVC. Only name
        /// is exported; id is used from code for matching.
        /// </summary>
        private class RegistrationOptionModelInternalDataSource : NSObject
        {
            #region Fields

            private string _name;

            private Guid _id;

            #endregion

            #region Constructors

            public RegistrationOptionModelInternalDataSource(BaseConnectionDataSource dataSource)
            {
                id = dataSource.ID;
                _name = dataSource.Name;
            }

            /// <summary>
            /// Placeholder item with Guid.Empty and a single-space name, used when no data source
            /// is available.
            /// </summary>
            public RegistrationOptionModelInternalDataSource()
            {
                id = Guid.Empty;
                _name = " ";
            }

            #endregion

            #region Properties

            public Guid id
            {
                get { return _id; }
                set { _id = value; }
            }

            [Export("name")]
            public string name
            {
                get { return _name; }
                set
                {
                    // Raises KVO notices so a bound popup title follows renames.
                    WillChangeValue("name");
                    _name = value;
                    DidChangeValue("name");
                }
            }
            #endregion
        }

        #endregion

        #endregion
    }
}
