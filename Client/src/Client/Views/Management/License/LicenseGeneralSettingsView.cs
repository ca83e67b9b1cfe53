/*
 * Provides a GTK grid for entering or importing a license serial for a data source, then
 * validating it and showing its product, expiration, description and status. The constructor loads
 * widgets from a builder and fills the serial with the text handlers detached. It then calls
 * LoadLicenceDescription, which every path ends in; that method runs the JWT validator and then
 * the legacy one, and fills the labels. Typing goes through OnInsert, which reformats the text,
 * and OnLicenseTextChanged, which calls SetControlStates to look up a token and rebuild the
 * license. OnImport reads a token from a file instead. The fields serialJwtValue and jwtLicense
 * are shared and rewritten by several of these methods, and ValidateData reads serialJwtValue for
 * its final check.
 */
using System;
using System.Linq;
using Client.Helpers;
using Daldevel.Licensing.Entities;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Licenses;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Security;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using CheckButton = Gtk.CheckButton;
using Entry = Gtk.Entry;
using Grid = Gtk.Grid;
using Image = Gtk.Image;
using Label = Gtk.Label;
using Window = Gtk.Window;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Views.Management.License
{
    public class LicenseGeneralSettingsView : Grid
    {
        /// <summary>
        /// Chooses where ProcessErrorMessage sends a message: Label writes it into lblError, Prompt
        /// shows it through UIManager.ShowValidationMessage, and Both does both.
        /// </summary>
        public enum ValidationLicenseAction
        {
            Prompt,
            Label,
            Both,
        }

        
#pragma warning disable 0169, 0649
        /// <summary>
        /// These fields are filled by builder.Autoconnect in the constructor and are never assigned
        /// in C#, which is why the unused and unassigned warnings are turned off around them.
        /// </summary>
        [Builder.Object] private readonly Image imgLicenseStatus;
        [Builder.Object] private readonly Label lblError;
        [Builder.Object] private readonly Label lblProductValue;
        [Builder.Object] private readonly Label lblExpirationValue;
        [Builder.Object] private readonly Label lblDescriptionValue;
        [Builder.Object] private readonly Label lblDebugRegistration;
        [Builder.Object] private readonly Label lblStaging;
        [Builder.Object] private readonly Entry txtSerial;
        [Builder.Object] private readonly CheckButton chkAutoAssign;
        [Builder.Object] private readonly CheckButton chkSaveAsOldLicense;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butImport;
        [Builder.Object] private readonly Image imgInformation;
        [Builder.Object] private readonly Image imgSoftwareIcon;
        [Builder.Object] private readonly Frame frameDetails;
#pragma warning restore 0169, 0649
        
        private readonly DataSourceLicense dataSourceLicense;
        private readonly BaseConnectionDataSource dataSource;
        /// <summary>
        /// Raw JWT token for the current serial. It is read by ValidateData, so whichever of
        /// SetControlStates, MakeLicense or OnImport last set it decides the final check.
        /// </summary>
        private string serialJwtValue;
        /// <summary>
        /// Last JWT model picked for one of the three supported products. Each call to
        /// ValidateJwtLicense(string) or SetControlStates overwrites it, and it is null when no
        /// supported product matched.
        /// </summary>
        private JwtLicense jwtLicense;

        /// <summary>
        /// Builds a new builder for each view; licenseEditMethod defaults to New, which makes IsNew
        /// true.
        /// </summary>
        public LicenseGeneralSettingsView(BaseConnectionDataSource dataSource, DataSourceLicense license,
            LicenseEditMethod licenseEditMethod = LicenseEditMethod.New) :
            this(dataSource, license, BuilderHelper.CreateBuilder(), licenseEditMethod)
        {
        }

        LicenseGeneralSettingsView(BaseConnectionDataSource dataSource, DataSourceLicense license,
            Builder builder, LicenseEditMethod licenseEditMethod = LicenseEditMethod.New) : base(builder.GetRawOwnedObject("LicenseGeneralSettingsView"))
        {
            // Must run before any widget field is touched, because the fields stay null until
            // Autoconnect binds them.
            builder.Autoconnect(this);

            this.Translate();

            this.IsNew = licenseEditMethod == LicenseEditMethod.New;
            this.dataSourceLicense = license;
            this.dataSource = dataSource;

            // These labels and the check box are only for development setups or debug options;
            // normal users never see them.
            chkSaveAsOldLicense.Visible = SystemManager.IsDevelopmentComputer;
            lblDebugRegistration.Visible = SystemService.IsDevelopmentComputer && OptionManager.Options.DebugRegistration;
            lblStaging.Visible = OptionManager.Options.RedirectLicenseToStaging;
            
            lblError.Text = String.Empty;

            // Importing a license file is only possible while creating a new license.
            butImport.Sensitive = this.IsNew;

            try
            {
                // The information image is shown only for a new license when internet access is
                // off, which is also the case where the serial entry becomes read-only.
                imgInformation.Visible = this.IsNew && !SystemManager.AllowInternetAccess;
                
                // The handlers are detached so that setting Text does not reformat the serial or
                // run SetControlStates, which would clear serialJwtValue and, for a new license,
                // overwrite the stored Serial and SerialJwt. The finally block reattaches them
                // even if an assignment throws.
                txtSerial.Changed -= OnLicenseTextChanged;
                txtSerial.TextInserted -= OnInsert;
                txtSerial.Text = this.dataSourceLicense.Serial?.ToUpper();
                serialJwtValue = this.dataSourceLicense.SerialJwt;
                chkAutoAssign.Active = this.dataSourceLicense.IsAutoAssigned;
            }
            finally
            {
                txtSerial.Changed += OnLicenseTextChanged;
                txtSerial.TextInserted += OnInsert;
            }

            // The first display comes from the stored license object, not from the text just
            // placed in the entry.
            LoadLicenceDescription(this.dataSourceLicense);
        }

        
        /// <summary>
        /// True only when built with LicenseEditMethod.New. It gates serial editing, import, the
        /// expiration checks and writing the serial back into the stored license.
        /// </summary>
        public bool IsNew { get; private set; }

        public DataSourceLicense License
        {
            get
            {
                return this.dataSourceLicense;
            }
        }

        /// <summary>
        /// Legacy validation is used whenever the DebugRegistration option is on.
        /// </summary>
        private static bool IsUsingLegacyValidation => OptionManager.Options.DebugRegistration;

        /// <summary>
        /// Accepts null, which ValidateData uses to clear the details. Error text is reset first,
        /// so any message left at the end comes from this pass.
        /// </summary>
        private void LoadLicenceDescription(DataSourceLicense license)
        {
            lblError.Text = String.Empty;
            imgSoftwareIcon.Pixbuf = null;
            var action = ValidationLicenseAction.Label;

            bool canHaveUserSecurity;
            // The legacy validator runs only when the JWT check fails. Both can write lblError, so
            // the last one to run wins. For example, a license with no token makes the JWT check
            // return false with lblError cleared, and ValidateLicoriceLicense then sets its own
            // message.
            var isValid = this.ValidateJwtLicense(license?.SerialJwt) ||
                          this.ValidateLicoriceLicense(license, action);
                
            // For an existing license, a validated license with a different serial updates the
            // stored serial in place.
            if (isValid && license != null && !this.IsNew && this.dataSourceLicense.Serial != license.Serial)
            {
                this.dataSourceLicense.Serial = license.Serial;
            }

            // Editable only while creating a license with internet access allowed, so existing
            // licenses cannot be retyped here.
            this.txtSerial.IsEditable = this.IsNew && SystemManager.AllowInternetAccess;
            canHaveUserSecurity = dataSource.Security.IsUserSupported;

            // The signalled value is always false here, because the condition requires
            // !license.IsModule.
            if (isValid && license != null && this.IsNew && !license.IsModule && canHaveUserSecurity)
            {
                OptionChangeManager.SignalChanges(this, "IsNewValidatedLicenseModule", license.IsModule);
            }

            if (isValid && license != null)
            {
                imgSoftwareIcon.Pixbuf = license.LargeImage.ToPixbuf();
            }
            else if (DataSourceLicense.IsIncompleteSerial(txtSerial.Text))
            {
                lblError.Text = String.Empty;
            }
            else if (String.IsNullOrEmpty(lblError.Text))
            {
                ProcessErrorMessage(MsgResources.YourSerialNumberIsNotValid, action);
            }

            // Details appear only for a non-empty license that reports itself valid.
            this.frameDetails.Visible = license != null && !license.IsEmpty && license.IsValid;
            
            // The status image needs both license.IsValid and a passing JWT check. Calling
            // ValidateJwtLicense again here can rewrite jwtLicense and lblError after the earlier
            // steps.
            this.imgLicenseStatus.Pixbuf = license is {IsValid: true} && ValidateJwtLicense(license.SerialJwt) ? license.GetStatusImage().ToPixbuf() : null;
            this.lblProductValue.Text = license != null ? license.ProductDescription : String.Empty;
            this.lblDescriptionValue.Visible = license != null && !license.IsEmpty && license.IsValid && !license.IsModule;
            this.lblDescriptionValue.Text = license != null ? license.GetCalculatedDescription() : String.Empty;
            this.lblExpirationValue.Text = license != null ?  RegistrationManager.GetExpirationLabel(license.License?.ExpirationDate, license.IsSubscription, license.IsModule) : String.Empty;
            // Auto-assign can be toggled only for unlimited licenses or those with Count above 1;
            // Count 1 leaves it disabled.
            this.chkAutoAssign.Sensitive = license != null && (license.IsUnlimited || license.Count > 1);
            this.chkAutoAssign.Visible = license != null && isValid && !license.IsModule && canHaveUserSecurity;
        }

        /// <summary>
        /// The two blocks are checked separately, so Both runs the label branch and then the prompt
        /// branch.
        /// </summary>
        private void ProcessErrorMessage(string error, ValidationLicenseAction action)
        {
            {
                var predicateRes =
                    action == ValidationLicenseAction.Label
                    ||
                    action == ValidationLicenseAction.Both
                    ;
                if (predicateRes)
                {
                    lblError.Text = error;
                }
            }

            {
                var predicateRes =
                    action == ValidationLicenseAction.Prompt
                    ||
                    action == ValidationLicenseAction.Both
                    ;
                if (predicateRes)
                {
                    UIManager.ShowValidationMessage(error);
                }
            }
        }

        /// <summary>
        /// Rebuilds the license from the typed text. serialJwtValue is cleared first so a token
        /// from a previous serial cannot remain if the lookup fails.
        /// </summary>
        private void SetControlStates()
        {
            serialJwtValue = String.Empty;
            var serial = txtSerial.Text.ToUpper();
            DataSourceLicense license;
            if (IsUsingLegacyValidation)
            {
                license = new DataSourceLicense(serial);
            }
            else
            {
                var licState = RegistrationManager.GetJwtLicenses(serial, false);

                this.serialJwtValue = licState != null ? licState.TokenMetadata.RawToken : string.Empty;

                // With no token, the serial is blanked, so the license built below is empty and
                // validates as empty rather than as the typed text.
                if (string.IsNullOrWhiteSpace(serialJwtValue))
                {
                    serial = String.Empty;
                }

                // Takes the first model for one of the three supported products; the combined
                // product is not picked here.
                this.jwtLicense = RegistrationCommonManager.GetLicenseJwtModels(licState)?.FirstOrDefault(x =>
                    x.ProductLicenseName == ProductLicense.ProductNames.RemoteDesktopManager
                    || x.ProductLicenseName == ProductLicense.ProductNames.RemoteDesktopManagerOffline
                    || x.ProductLicenseName == ProductLicense.ProductNames.SecretServer);
                
                license = new DataSourceLicense(serial, this.jwtLicense) {SerialJwt = serialJwtValue};
            
                // Only a new license records the looked-up serial and token; an existing license
                // object is left unchanged by typing.
                if (this.IsNew)
                {
                    this.dataSourceLicense.Serial = serial;
                    this.dataSourceLicense.SerialJwt = serialJwtValue;
                }
            }
            
            LoadLicenceDescription(license);
        }

        /// <summary>
        /// Returns false with a prompt for a blank serial. Otherwise legacy mode validates the
        /// typed text with prompts, and JWT mode checks the token from the last lookup or import.
        /// </summary>
        public bool ValidateData()
        {
            if (String.IsNullOrWhiteSpace(txtSerial.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheSerialIsRequired);
                return false;
            }

            var isValid =
                IsUsingLegacyValidation
                    ? this.ValidateLicoriceLicense(new DataSourceLicense(txtSerial.Text),
                        ValidationLicenseAction.Both)
                    : this.ValidateJwtLicense(serialJwtValue);
            
            
            if (!isValid)
            {
                // On a development computer, holding Control while saving accepts an invalid
                // license.
                if (SystemManager.IsDevelopmentComputer && Kernel.UIService.ControlPressed)
                {
                    LogManager.LogDebug("Allow devs to save expired licenses for tests");
                    return true;
                }

                // In legacy mode the result is accepted after ValidateLicoriceLicense has already
                // shown its prompt.
                if (IsUsingLegacyValidation)
                {
                    return true;
                }

                // Passing null makes both validators fail, clears the details and, unless the
                // serial is incomplete, puts the generic invalid message in lblError; no prompt is
                // shown.
                LoadLicenceDescription(null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A blank token returns false without touching lblError. Otherwise the token is parsed,
        /// the first supported product model is kept in jwtLicense, and the model overload decides.
        /// </summary>
        private bool ValidateJwtLicense(string serialJwt)
        {
            if (string.IsNullOrWhiteSpace(serialJwt))
            {
                return false;
            }

            this.jwtLicense = RegistrationCommonManager.GetLicenseJwtModels(serialJwt)?.FirstOrDefault(x =>
                x.ProductLicenseName == ProductLicense.ProductNames.RemoteDesktopManager
                || x.ProductLicenseName == ProductLicense.ProductNames.RemoteDesktopManagerOffline
                || x.ProductLicenseName == ProductLicense.ProductNames.SecretServer);
            
            return this.ValidateJwtLicense(this.jwtLicense);
        }

        /// <summary>
        /// Every message here goes to the label only. A missing model or blank serial clears the
        /// error and returns false.
        /// </summary>
        private bool ValidateJwtLicense(JwtLicense licenseToValidate)
        {
            if (licenseToValidate == null || String.IsNullOrWhiteSpace(licenseToValidate.Serial))
            {
                lblError.Text = String.Empty;
                return false;
            }

            var action = ValidationLicenseAction.Label;

            // Only ExpiredLicense and InvalidSignature stop or retry here; any other result goes
            // on to the product check.
            switch (licenseToValidate.IsValid)
            {
                case LicenseValidationResult.ExpiredLicense:
                    ProcessErrorMessage(MsgResources.YourSerialNumberIsExpired, action);
                    return false;
                case LicenseValidationResult.InvalidSignature:
                    if (string.IsNullOrWhiteSpace(this.dataSourceLicense?.SerialJwt))
                    {
                        ProcessErrorMessage(MsgResources.YourSerialNumberIsNotValid, action);
                        return false;
                    }
                    
                    // The retry checks the token stored on the edited license, not the one passed
                    // in, and overwrites the model's IsValid with that result.
                    licenseToValidate.IsValid = RegistrationManager.ValidateLicenseJwt(this.dataSourceLicense.SerialJwt);

                    if (licenseToValidate.IsValid == LicenseValidationResult.InvalidSignature)
                    {
                        ProcessErrorMessage(MsgResources.YourSerialNumberIsNotValid, action);
                        return false;
                    }
                    
                    break;
            }

            switch (licenseToValidate.ProductLicenseName)
            {
                // The combined product is accepted only when the current data source is an
                // RDMSConnectionDataSource; otherwise it falls to default.
                case ProductLicense.ProductNames.RemoteDesktopManagerAndSecretServer when ConnectionManager.DataSource is RDMSConnectionDataSource:
                case ProductLicense.ProductNames.RemoteDesktopManager:
                case ProductLicense.ProductNames.SecretServer:
                case ProductLicense.ProductNames.RemoteDesktopManagerOffline:       
                    // Expiration is checked only for new licenses. An expired subscription is
                    // always rejected, and an expired perpetual license is rejected only once the
                    // free upgrade period is over. The combined product is not in that list, so it
                    // passes this check.
                    if (this.IsNew
                        && licenseToValidate.ExpirationDate < DateTime.Now)
                    {
                        if (licenseToValidate.IsSubscription)
                        {
                            ProcessErrorMessage(MsgResources.YourSerialNumberIsExpired, action);
                            return false;
                        }

                        var freeUpgradePeriodOver = RegistrationManager.CheckFreeUpgradePeriodOver(licenseToValidate.ExpirationDate) 
                            && 
                                (licenseToValidate.ProductLicenseName
                                                          == ProductLicense.ProductNames.RemoteDesktopManager
                                                          || licenseToValidate.ProductLicenseName
                                                          == ProductLicense.ProductNames.SecretServer
                                                          || licenseToValidate.ProductLicenseName
                                                          == ProductLicense.ProductNames.RemoteDesktopManagerOffline
                                                      );

                        if (freeUpgradePeriodOver)
                        {
                            ProcessErrorMessage(MsgResources.YourSerialNumberIsExpired, action);
                            return false;
                        }
                    }

                    // The ID comparison keeps the record being edited from counting as its own
                    // duplicate.
                    if (ConnectionManager.DataSource.Engine.Licenses.Any(l =>
                        l.Serial == licenseToValidate.Serial && l.ID != this.dataSourceLicense.ID))
                    {
                        ProcessErrorMessage(MsgResources.LicenseAlreadyExists, action);
                        return false;
                    }

                    return true;
                default:
                    ProcessErrorMessage(MsgResources.LicenseNotSupportedOrNotValid, action);
                    return false;
            }
        }

        /// <summary>
        /// An empty or incomplete license clears the error quietly. An invalid one reports through
        /// the given action, and free editions are rejected.
        /// </summary>
        private bool ValidateLicoriceLicense(DataSourceLicense license, ValidationLicenseAction action)
        {
            if (license == null || license.IsEmpty || license.IsIncomplete)
            {
                this.lblError.Text = string.Empty;
                return false;
            }
            
            if (!license.IsValid)
            {
                ProcessErrorMessage(MsgResources.YourSerialNumberIsNotValid, action);
                return false;
            }
            
            switch (license.License.ProductName)
            {
                case ProductLicense.ProductNames.RemoteDesktopManagerAndSecretServer 
                    when ConnectionManager.DataSource is RDMSConnectionDataSource:
                case ProductLicense.ProductNames.RemoteDesktopManager:
                case ProductLicense.ProductNames.SecretServer:
                case ProductLicense.ProductNames.RemoteDesktopManagerOffline:
                    
                    if (license.License.IsFree)
                    {
                        ProcessErrorMessage(MsgResources.LicenseNotSupportedOrNotValid, action);
                        return false;
                    }

                    if (this.IsNew
                        && license.IsExpired
                    )
                    {
                        if (license.IsSubscription)
                        {
                            ProcessErrorMessage(MsgResources.YourSerialNumberIsExpired, action);
                            return false;
                        }

                        if (RegistrationManager.CheckFreeUpgradePeriodOver(license.EndDate) && license.IsRemoteDesktopManager)
                        {
                            ProcessErrorMessage(MsgResources.YourSerialNumberIsExpired, action);
                            return false;
                        }
                    }

                    // The duplicate message always uses Both, so a prompt appears even when called
                    // from LoadLicenceDescription with Label.
                    if (ConnectionManager.DataSource.GetLicenses().Any(l =>
                        l.Serial == license.Serial && l.ID != this.dataSourceLicense.ID))
                    {
                        ProcessErrorMessage(MsgResources.LicenseAlreadyExists, ValidationLicenseAction.Both);
                        return false;
                    }

                    return true;
                default:
                    ProcessErrorMessage(MsgResources.LicenseNotSupportedOrNotValid, action);
                    return false;
            }
        }

        /// <summary>
        /// Builds a license the same way as SetControlStates, but parses models from the token
        /// string into a local variable. It leaves the jwtLicense field and the stored license
        /// untouched, and in debug mode it leaves serialJwtValue unchanged.
        /// </summary>
        private DataSourceLicense MakeLicense()
        {
            var serial = txtSerial.Text.ToUpper();
            DataSourceLicense license;
            if (OptionManager.Options.DebugRegistration)
            {
                license = new DataSourceLicense(serial);
            }
            else
            {
                var licState = RegistrationManager.GetJwtLicenses(serial, false);

                this.serialJwtValue = licState != null ? licState.TokenMetadata.RawToken : string.Empty;

                if (string.IsNullOrWhiteSpace(serialJwtValue))
                {
                    serial = String.Empty;
                }
                
                var jwtLicense = RegistrationCommonManager.GetLicenseJwtModels(serialJwtValue)?.FirstOrDefault(x =>
                    x.ProductLicenseName == ProductLicense.ProductNames.RemoteDesktopManager
                    || x.ProductLicenseName == ProductLicense.ProductNames.RemoteDesktopManagerOffline
                    || x.ProductLicenseName == ProductLicense.ProductNames.SecretServer);
                
                license = new DataSourceLicense(serial, jwtLicense) {SerialJwt = serialJwtValue};
            }

            return license;
        }

        /// <summary>
        /// The lookup runs only when the text is already in formatted form, meaning formatting
        /// leaves its length unchanged. A length change means the text is not final yet, so only
        /// the error is cleared.
        /// </summary>
        private void OnLicenseTextChanged(object sender, EventArgs args)
        {
            var e = sender as Entry;

            if (e == null)
            {
                return;
            }

            var size = e.Text.Length;
            var formatedSerial = SerialFormatter.FormatSerial(e.Text);

            if (size != formatedSerial.Length)
            {
                lblError.Text = String.Empty;
                return;
            }

            SetControlStates();
        }

        /// <summary>
        /// Reformats the whole text and moves the insertion point by the length difference. For
        /// example, if formatting adds two separators, Position grows by 2 so the cursor stays
        /// after the inserted characters.
        /// </summary>
        private void OnInsert(object sender, TextInsertedArgs args)
        {
            var e = sender as Entry;

            if (e == null)
            {
                return;
            }

            var size = e.Text.Length;
            e.Text = SerialFormatter.FormatSerial(e.Text);

            if (size != e.Text.Length)
            {
                args.Position += e.Text.Length - size;
            }
        }

        /// <summary>
        /// Imports a license token from a file picked by the user, checks its signature and
        /// product, then fills the serial and the details from it.
        /// </summary>
        private void OnImport(object sender, EventArgs args)
        {
            string licensePath = string.Empty;
            // licensePath is read right after the call, so the import goes ahead only if the
            // callback has set it by then; otherwise the method returns at the next check.
            UIManager.ShowOpenPanel(FilterConsts.LICENSE_FILTER, false, strings => licensePath = strings[0], null);

            if (string.IsNullOrWhiteSpace(licensePath))
            {
                return;
            }

            lblError.Text = string.Empty;

            var jwtLicense = FileUtils.ReadAllText(licensePath);
            var isValid = RegistrationManager.ValidateLicenseJwt(jwtLicense);

            // Only an invalid signature stops the import at this point; other results are kept and
            // copied onto the model below.
            if (isValid == LicenseValidationResult.InvalidSignature)
            {
                this.ProcessErrorMessage(MsgResources.InvalidLicense, ValidationLicenseAction.Both);
                return;
            }

            serialJwtValue = jwtLicense;
            
            var licenses = RegistrationCommonManager.GetLicenseJwtModels(jwtLicense);

            // A token with no parseable models ends the import without any message.
            if (licenses == null)
            {
                return;
            }
            
            // Exactly one product is required. Otherwise an error is shown and the entry is
            // cleared, which also fires the text handlers.
            if (licenses.Length != 1)
            {
                UIManager.ShowErrorMessage(MsgResources.InvalidLicenseContainsMultipleProducts);
                this.txtSerial.Text = string.Empty;
                return;
            }

            var license = licenses.FirstOrDefault(x =>
                x.ProductLicenseName == ProductLicense.ProductNames.RemoteDesktopManager
                || x.ProductLicenseName == ProductLicense.ProductNames.RemoteDesktopManagerOffline
                || x.ProductLicenseName == ProductLicense.ProductNames.SecretServer);

            if (license == null)
            {
                UIManager.ShowErrorMessage(MsgResources.YourSerialNumberIsNotValid);
                return;
            }

            // An expired license is still imported; the expiry only produces a label message.
            if (RegistrationManager.IsExpiredJwt(license))
            {
                this.ProcessErrorMessage(MsgResources.LicenseIsExpired, ValidationLicenseAction.Label);
            }
            
            license.IsValid = isValid;
            
            try
            {
                // The handlers are detached so that setting the serial does not reformat it or run
                // SetControlStates, which would discard the imported token and look the serial up
                // again.
                txtSerial.Changed -= OnLicenseTextChanged;
                txtSerial.TextInserted -= OnInsert;
                txtSerial.Text = license.Serial ?? string.Empty;
            }
            finally
            {
                txtSerial.Changed += OnLicenseTextChanged;
                txtSerial.TextInserted += OnInsert;
            }

            var dataSrc = new DataSourceLicense(license.Serial, license) {SerialJwt = serialJwtValue};

            if (this.IsNew)
            {
                this.dataSourceLicense.Serial = license.Serial;
                this.dataSourceLicense.SerialJwt = serialJwtValue;
            }

            // On a development computer with the check box active, only the serial is kept and the
            // stored token is emptied.
            if (chkSaveAsOldLicense.Active && SystemManager.IsDevelopmentComputer)
            {
                this.dataSourceLicense.SerialJwt = string.Empty;
            }

            LoadLicenceDescription(dataSrc);
        }
    }
}
