/*
 * Backs the macOS registration panel, where the user picks a trial, an enterprise serial or a data
 * source that supplies the licence, and the choice is then validated and saved. Properties marked
 * with Export raise WillChangeValue/DidChangeValue so the XIB bindings see each change.
 * AwakeFromNib reads the current registration state to choose an edition and fill the model, then
 * builds the data source popup. The _dataSources list is the shared state: the add, edit and
 * import actions change it and then call InitAvailableDataSources to rebuild the bound adapters.
 * OnBeforeOKClick checks the chosen path and writes the result to RegistrationManager and
 * OptionManager.Options.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Properties;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.ConnectionEntryTypes;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RegistrationOptionViewController")]
    public class RegistrationOptionViewController : BaseViewController
    {
        #region Properties

        /// <summary>
        /// Supplies the expiration label, which is built in code rather than loaded as an outlet,
        /// so the hosting dialog can place it among its own controls.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return new[] { txtExpiration }; }
        }

        /// <summary>
        /// Bound flag that AwakeFromNib sets to true only when a saved serial is shown locked.
        /// </summary>
        [Export("canEditSerial")]
        public bool CanEditSerial
        {
            get { return _canEditSerial; }
            set
            {
                WillChangeValue("canEditSerial");
                _canEditSerial = value;
                DidChangeValue("canEditSerial");
            }
        }

        /// <summary>
        /// Starts true from its field; AwakeFromNib sets it to false to lock a saved serial, and
        /// ButEditClick sets it back to true.
        /// </summary>
        [Export("editSerial")]
        public bool EditSerial
        {
            get { return _editSerial; }
            set
            {
                WillChangeValue("editSerial");
                _editSerial = value;
                DidChangeValue("editSerial");
            }
        }

        /// <summary>
        /// Holds the remaining-days text, filled only when AwakeFromNib chooses the trial edition.
        /// </summary>
        [Export("trialExpiration")]
        public string TrialExpiration
        {
            get { return _trialExpiration; }
            set
            {
                WillChangeValue("trialExpiration");
                _trialExpiration = value;
                DidChangeValue("trialExpiration");
            }
        }

        /// <summary>
        /// Set to true by OnBeforeOKClick only when the stored serial actually changes; a new name
        /// or email alone leaves it false.
        /// </summary>
        public bool HasChanged { get; set; }

        [Export("model")]
        public RegistrationOptionModel Model { get; set; }

        /// <summary>
        /// Hides the base View with a typed cast, so it throws if the loaded view is not a
        /// RegistrationOptionView.
        /// </summary>
        public new RegistrationOptionView View
        {
            get { return (RegistrationOptionView)base.View; }
        }

        #region Array binding

        /// <summary>
        /// Items for the data source popup; InitAvailableDataSources replaces the whole array on
        /// every rebuild.
        /// </summary>
        [Export("availableDataSource")]
        private RegistrationOptionAdapter[] AvailableDataSources
        {
            get { return _availableDataSources; }
            set
            {
                WillChangeValue("availableDataSource");
                _availableDataSources = value;
                DidChangeValue("availableDataSource");
            }
        }

        /// <summary>
        /// True only when at least one real data source is listed; with just the placeholder entry
        /// it is false.
        /// </summary>
        [Export("dataSourceEdit")]
        private bool DataSourceEdit
        {
            get { return _dataSourceEdit; }
            set
            {
                WillChangeValue("dataSourceEdit");
                _dataSourceEdit = value;
                DidChangeValue("dataSourceEdit");
            }
        }

        [Export("placeholder")]
        private string DataSourcePlaceHolder
        {
            // A single space, the same text the placeholder adapter shows as its name.
            get { return " "; }
        }

        /// <summary>
        /// The popup's current item; OnBeforeOKClick and ButEditDBClick map its id back to an entry
        /// in _dataSources.
        /// </summary>
        [Export("selectedDataSource")]
        private RegistrationOptionAdapter SelectedDataSources
        {
            get { return _historySelectedDataSources; }
            set
            {
                WillChangeValue("selectedDataSource");
                _historySelectedDataSources = value;
                DidChangeValue("selectedDataSource");
            }
        }

        #endregion Array binding

        #endregion Properties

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

        #endregion Outlets

        #region Constructors

        public RegistrationOptionViewController(IntPtr handle)
            : base(handle)
        {
        }

        // Called when created from unmanaged code
        [Export("initWithCoder:")]
        public RegistrationOptionViewController(NSCoder coder)
            : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public RegistrationOptionViewController()
            : base("RegistrationOptionViewController", NSBundle.MainBundle)
        {
            // Only this constructor creates a Model; the handle and coder constructors leave it
            // null until something else assigns it.
            Model = new RegistrationOptionModel();
        }

        #endregion Constructors

        #region Members

        private RegistrationOptionAdapter[] _availableDataSources = null;
        private bool _dataSourceEdit = false;
        private bool _editSerial = true;
        private RegistrationOptionAdapter _historySelectedDataSources = null;
        /// <summary>
        /// Created here, not in the XIB, and styled as a read-only label in AwakeFromNib.
        /// </summary>
        private readonly NSTextField txtExpiration = new NSTextField();
        /// <summary>
        /// Starts empty; AwakeFromNib fills it only when a licence data source ID is already
        /// stored.
        /// </summary>
        private List<BaseConnectionDataSource> _dataSources = new List<BaseConnectionDataSource>();
        private bool _canEditSerial = false;
        private string _trialExpiration = string.Empty;

        #endregion Members

        #region Methods

        /// <summary>
        /// Chooses the edition in a fixed order: a stored licence data source ID comes first, then
        /// an empty serial, the trial name or a trial licence, and otherwise an enterprise
        /// registration.
        /// </summary>
        public override void AwakeFromNib()
        {
            txtExpiration.Editable = false;
            txtExpiration.Selectable = false;
            txtExpiration.Bordered = false;
            txtExpiration.DrawsBackground = false;

            if (!ApplicationManager.IsRemoteDesktopManager)
            {
                // Once the box is hidden, its height is taken off the preferred size so no empty
                // gap is left; for example, 400 minus a 120-point box gives 280.
                boxRDMOOption.Hidden = true;

                View.PreferredSize = new CGSize(View.PreferredSize.Width, View.PreferredSize.Height  - boxRDMOOption.Frame.Height);
            }

            // Each radio button maps to one edition value, and clicks are routed to
            // editionSelected:.
            ModelBinder.BindRadioButtonsToEnum(new Dictionary<NSButton, int>()
            {
                { this.rbxEnterpriseTrialToggle, (int)RegistrationOptionModel.RegistrationOptionEdition.EnterpriseTrial },
                { this.rbxEnterpriseToggle, (int)RegistrationOptionModel.RegistrationOptionEdition.Enterprise },
                { this.rbxDataSourceRegistrationToggle, (int) RegistrationOptionModel.RegistrationOptionEdition.DataSource },
            }, this, "editionSelected:");

            if (RegistrationManager.LicenseDatasourceID != Guid.Empty)
            {
                Model.Edition = RegistrationOptionModel.RegistrationOptionEdition.DataSource;
                // Only data sources whose security supports licences are offered, and the same
                // filter applies when adding a new one.
                _dataSources = DataSourceManager.DataSources.Where(d => d.Security.IsLicensesSupported).ToList();
            }
            else if (string.IsNullOrEmpty(RegistrationManager.Serial) || OptionManager.Options.RegistrationName == RegistrationManager.TRIAL_SERIAL || RegistrationManager.IsTrial)
            {
                Model.Edition = RegistrationOptionModel.RegistrationOptionEdition.EnterpriseTrial;
                // The trial field shows the current serial, which may be empty.
                Model.SerialTrial = RegistrationManager.Serial;
                TrialExpiration = RegistrationManager.GetTrialRemainingDaysLabel();
            }
            else
            {
                Model.Edition = RegistrationOptionModel.RegistrationOptionEdition.Enterprise;
                Model.Email = OptionManager.Options.RegistrationEmail;
                Model.Name = OptionManager.Options.RegistrationName;
                Model.Serial = RegistrationManager.Serial;

                // A saved serial is shown locked, with editing allowed through ButEditClick, but
                // only when the default registration is not in use.
                if (!OptionManager.Options.UseDefaultRegistration)
                {
                    if (!string.IsNullOrEmpty(RegistrationManager.Serial))
                    {
                        EditSerial = false;
                        CanEditSerial = true;
                    }
                }
            }

            if (RegistrationManager.UpgradeExpiration.HasValue)
            {
                txtExpiration.StringValue = string.Format(UIResources.lblFreeUpgradeUntilX, RegistrationManager.UpgradeExpiration.Value.ToLongDateString());
            }

            if (_availableDataSources != null)
            {
                DataSourceEdit = _availableDataSources.Length >= 1;
            }

            // The popup is built last, after _dataSources has been filled for the data source
            // edition.
            InitAvailableDataSources();

            base.AwakeFromNib();
        }

        /// <summary>
        /// Returns false to reject the OK, after showing a message on most failures; returns true
        /// once the choice has been applied.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            #region Data Source

            // Runs first so that a full serial typed in the trial field turns the edition into
            // Enterprise before the edition checks below.
            ValidateSerialNumber();

            // The online account path ends the method here, whatever the other fields hold.
            if (Model.UseRDMO)
            {
                if (RDMOManager.ApplyUserLicense())
                {
	                OptionManager.Options.DontShowFreeUpgradePeriodOver = false;
	                return true;    
                }

                return false;
            }

            if (Model.IsDataSourceRegistration)
            {
                var selected = this.SelectedDataSources;

                if (selected == null)
                    return false;

                // The adapter holds only an id and a name, so the full data source is looked up
                // again; the placeholder's Guid.Empty matches nothing and ends the method with
                // false.
                var selectedDataSource = this._dataSources.FirstOrDefault(d => d.ID == selected.id);

                if (selectedDataSource == null)
                    return false;

                try
                {
                    if (RegistrationManager.TrySetSerialFromUser(selectedDataSource.Engine))
                    {
                        // A data source already in the options is not added again; otherwise a
                        // clone is stored, the options are saved, and the clone becomes the active
                        // connection data source.
                        if (OptionManager.Options.DataSources.All(d => d.ID != selectedDataSource.ID))
                        {
                            selectedDataSource = selectedDataSource.Clone();
                            OptionManager.Options.DataSourceList.Add(selectedDataSource);

                            OptionManager.SaveOptions(true);


                            ConnectionManager.DataSource = selectedDataSource;
                            var load = SecurityManager.LoadSecurity(selectedDataSource);
                        }

                        return true;
                    }

                    // When no valid serial comes from the data source, the user may still confirm;
                    // that keeps its ID as the licence source and accepts the dialog.
                    var confirm = UIManager.ShowConfirmationMessage(MsgResources.UserHasNotBeenAssignedAValidSerial);

                    if (confirm)
                    {
                        RegistrationManager.LicenseDatasourceID = selectedDataSource.ID;
                    }

                    return confirm;
                }
                catch (System.Exception e)
                {
                    // A cancelled connection fails quietly; any other error is logged and reported
                    // as a connection failure.
                    if (ErrorManager.IsException<UserCancelConnectionException>(e))
                        return false;
                    System.Boolean logSilentError = LogManager.LogSilentError(e, true);
                    UIManager.ShowValidationMessage(MsgResources.UnableToConnectToTheDataSource);
                    return false;
                }
            }

            #endregion Data Source

            #region Serial

            // Choosing a serial-based edition clears any earlier data source licence link.
            RegistrationManager.LicenseDatasourceID = Guid.Empty;

            var email = string.Empty;
            string username;
            String serial;

            if (Model.IsEnterpriseTrialEdition)
            {
                // Storing this value as the registration name is what makes AwakeFromNib pick the
                // trial edition next time.
                username = RegistrationManager.TRIAL_SERIAL;
                serial = Model.SerialTrial;
            }
            else
            {
                if (!Model.IsDataSourceRegistration)
                {
                    // The name is upper-cased before comparing, so any casing of the trial marker
                    // counts as an empty name and is rejected below.
                    if (Model.Name.ToUpper() == RegistrationManager.TRIAL_SERIAL)
                        Model.Name = String.Empty;
                }

                if (String.IsNullOrEmpty(Model.Name))
                {
                    UIManager.ShowValidationMessage(MsgResources.PleaseEnterAYourNameOrCompanyName);
                    return false;
                }

                if (String.IsNullOrEmpty(Model.Email) || !ValidationHelper.IsValidEmail(Model.Email))
                {
                    UIManager.ShowValidationMessage(MsgResources.PleaseEnterAValidEmail);
                    return false;
                }

                email = Model.Email;
                username = Model.Name;
                serial = Model.Serial;
            }

            if (!RegistrationManager.IsValidLicense(serial))
            {
                // The product is read from Model.Serial to explain which kind of key was entered;
                // for the Mac product the message names the edition to download, adding the
                // Enterprise label when the key is not of Enterprise type.
                var product = RegistrationManager.GetProductLicense(Model.Serial);
                var userMsg = MsgResources.TheSerialNumberIsNotValid;


                if (product != null)
                {
                    userMsg += Environment.NewLine + MsgResources.YouHaveEnteredAKeyOfType + product.GetDescription() + ".";

                    if (product.Product == ProductLicense.ProductNames.RemoteDesktopManagerMac)
                    {
                        var desc = product.GetDescription();

                        if (product.Type != ProductLicense.ProductTypes.Enterprise)
                        {
                            desc += " " + BusinessResources.ApplicationEdition_Enterprise;
                        }

                        userMsg += Environment.NewLine + String.Format(MsgResources.ToUseThisLicenseYouMustDownloadXFromOurWebsite, desc);

                    }
                }

                UIManager.ShowValidationMessage(userMsg);
                return false;
            }
            
            // Only non-trial enterprise serials are checked online; a trial licence entered under
            // Enterprise skips that call.
            if (Model.IsEnterpriseEdition)
            {
                if (!RegistrationManager.IsTrialLicense(serial))
                {
                    if (!ValidateRegistrationOnline(serial, email))
                        return false;
                }
            }
            #endregion Serial

            if (RegistrationManager.Serial != serial)
            {
                RegistrationManager.Serial = serial;
                OptionManager.Options.RegistrationSerial = serial;
                HasChanged = true;
            }

            // Email and name are written even when the serial is unchanged; on the trial path the
            // email is empty and the name is the trial marker.
            OptionManager.Options.RegistrationEmail = email;
            OptionManager.Options.RegistrationName = username;
            OptionManager.Options.DontShowFreeUpgradePeriodOver = false;
            return true;
        }

        /// <summary>
        /// Moves a serial from the trial field into the enterprise field when it is a valid licence
        /// but not a trial one, for example a full key pasted during a trial.
        /// </summary>
        private void ValidateSerialNumber()
        {
            if (Model.IsEnterpriseTrialEdition)
            {
                if (!String.IsNullOrEmpty(Model.SerialTrial))
                {
                    if (!RegistrationManager.IsTrialLicense(Model.SerialTrial))
                    {
                        if (RegistrationManager.IsValidLicense(Model.SerialTrial))
                        {
                            Model.Serial = Model.SerialTrial;
                            Model.SerialTrial = String.Empty;
                            Model.Edition = RegistrationOptionModel.RegistrationOptionEdition.Enterprise;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without a message for an empty serial; four result values each show their
        /// own message, and every other result counts as success.
        /// </summary>
        private bool ValidateRegistrationOnline(string serial, string emailToValidate)
        {
            if (string.IsNullOrEmpty(serial))
                return false;

            var regResult = RDMOManager.SendRegistrationEnterprise(serial, emailToValidate);
            if (regResult == ValidateLicenseOnlineResult.InvalidEmail)
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToValidateSerialNumberOnlineInvalidEmail);
                return false;
            }
            else if (regResult == ValidateLicenseOnlineResult.Invalid)
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToValidateSerialNumberOnlineInvalidSerial);
                return false;
            }
            else if (regResult == ValidateLicenseOnlineResult.Blacklisted)
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToValidateSerialNumberOnlineBlackListed);
                return false;
            }
            else if (regResult == ValidateLicenseOnlineResult.SerialNotExist)
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToValidateSerialNumberOnlineSerialNotFound);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Rebuilds the popup from _dataSources. With an empty list a single placeholder
        /// (Guid.Empty, name " ") is added and DataSourceEdit becomes false, so the array is never
        /// empty.
        /// </summary>
        private void InitAvailableDataSources(BaseConnectionDataSource selected = null)
        {
            // Items are removed here because the popup's contents come from the
            // AvailableDataSources binding.
            pButDataSource.RemoveAllItems();
            var outputDS = new List<RegistrationOptionAdapter>();
            bool containDefault = true;
            foreach (var f in _dataSources)
            {
                outputDS.Add(new RegistrationOptionAdapter(f));
            }

            if (outputDS.Count < 1)
            {
                outputDS.Add(new RegistrationOptionAdapter());
                containDefault = false;
            }

            this.AvailableDataSources = outputDS.ToArray();

            if (selected == null)
            {
                // With no data source given, the first item is selected, which is the placeholder
                // when the list is empty.
                this.SelectedDataSources = this.AvailableDataSources[0];
            }
            else
            {
                // If no adapter has the given ID, FirstOrDefault leaves the selection null.
                this.SelectedDataSources = this.AvailableDataSources.FirstOrDefault(w => w.id == selected.ID);
            }

            this.DataSourceEdit = containDefault;
        }

        /// <summary>
        /// With null, the user first picks a licence-capable data source type; a clone of it gets a
        /// new ID, and then its settings sheet runs. Cancelling either sheet returns without
        /// changing the list.
        /// </summary>
        private void AddDataSource(BaseConnectionDataSource dataSource = null)
        {
            try
            {
                if (dataSource == null)
                {
                    using (var addDS = new AddDataSourceViewController(Kernel.DataSourceTypeService.DataSourceTypes.Where(w => w.Security.IsLicensesSupported).ToArray()))
                    {
                        if (DialogHelper.RunSheetForController(addDS) != System.Windows.Forms.DialogResult.OK) return;

                        dataSource = addDS.CurrentDataSourceType.Clone();
                        dataSource.ID = Guid.NewGuid();
                    }
                }

                using (var dsVC = new DataSourceViewController(dataSource))
                {
                    if (DialogHelper.RunSheetForController(dsVC) != System.Windows.Forms.DialogResult.OK) return;
                }

                // Replaces any entry with the same ID; when none exists, Remove(null) returns
                // false and the list is unchanged.
                var datasourceRemoved = _dataSources.Remove(_dataSources.FirstOrDefault(d => d.ID == dataSource.ID));
                _dataSources.Add(dataSource);
            }
            finally
            {
                // Runs even after a cancel or an exception, so the popup always reflects
                // _dataSources; after a cancel at the first sheet dataSource is null and the first
                // item is selected.
                this.InitAvailableDataSources(dataSource);
            }
        }

        private void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and set to null, and the null checks make a second call do
            // nothing.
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


        #region Actions

        [Action("butAddDB_Click:")]
        private void ButAddDBClick(NSObject sender)
        {
            this.AddDataSource();
        }

        [Action("butEditClick:")]
        private void ButEditClick(NSObject sender)
        {
            // Unlocks the serial field and clears the saved serial, so a new one must be typed.
            this.EditSerial = true;
            Model.Serial = string.Empty;
        }

        [Action("butEditDB_Click:")]
        private void ButEditDBClick(NSObject sender)
        {
            // Does nothing when there are no data sources or the selection has no matching entry;
            // otherwise the existing object goes through the settings sheet.
            if (this._dataSources.Count < 1) return;
            var selected = this.SelectedDataSources;
            var dataSource = this._dataSources.FirstOrDefault(d => d.ID == selected.id);

            if (dataSource == null) return;

            this.AddDataSource(dataSource);
        }

        [Action("butImportDB_Click:")]
        private void ButImportDBClick(NSObject sender)
        {
            string filename = string.Empty;
            // The callback keeps only the first chosen path; the empty-name check below treats no
            // choice as a cancel.
            DialogHelper.ShowOpenPanel(new[] { "RDM Data Source file (*.xml)" },false, s =>
            {
                if (s != null && s.Length > 0)
                {
                    filename = s[0];
                }
            }, false, true);

            if (string.IsNullOrEmpty(filename))
                return;

            var ds = ImportExportManager.ImportDataSource(filename);

            // Of the imported data sources only the first is used.
            if (ds == null || ds.Length < 1)
            {
                return;
            }

			var new_ds = ds[0];

			// A fresh ID and IsDefault set to false keep the import from matching an existing
			// entry by ID or claiming the default role.
			new_ds.ID = Guid.NewGuid();
			new_ds.IsDefault = false;
			var removed = this._dataSources.Remove(this._dataSources.FirstOrDefault(d => d.ID == new_ds.ID));
			this._dataSources.Add(new_ds);
			// Called without an argument, so the first item is selected, not necessarily the
			// imported one.
			this.InitAvailableDataSources();
        }

        [Action("createAccount:")]
        private void CreateAccountClick(NSObject sender)
        {
            ActionManager.CreateRDMOAccount();
        }

        [Action("requestTrial:")]
        private void RequestTrial(NSObject sender)
        {
            RegistrationManager.RequestTrial();
        }

        [Action("viewEnterpriseFeatures:")]
        private void ViewEnterpriseFeaturesClick(NSObject sender)
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteFeatures, TrackingManager.CampaignRegistration);
        }

        #endregion Actions

        #endregion Methods

        #region Nested types

        /// <summary>
        /// Wraps a data source for the popup binding: the exported name is shown and id maps the
        /// choice back to _dataSources.
        /// </summary>
        private class RegistrationOptionAdapter : NSObject
        {
            private string _name;

            public RegistrationOptionAdapter(BaseConnectionDataSource dataSource)
            {
                id = dataSource.ID;
                _name = dataSource.Name;
            }

            /// <summary>
            /// The placeholder entry used when no data source exists; its Guid.Empty id matches no
            /// real entry.
            /// </summary>
            public RegistrationOptionAdapter()
            {
                id = Guid.Empty;
                _name = " ";
            }

            public Guid id { get; set; }

            [Export("name")]
            public string Name
            {
                get { return _name; }
                set
                {
                    WillChangeValue("name");
                    _name = value;
                    DidChangeValue("name");
                }
            }
        }

        #endregion Nested types
    }
}
