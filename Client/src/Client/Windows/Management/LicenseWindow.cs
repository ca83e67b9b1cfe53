/*
 * Runs a modal dialog where a license serial is typed or imported, its token validated, its
 * details shown, and the license assigned to users. Typing is reformatted by OnInsert, then
 * OnLicenseTextChanged calls SetControlStates. SetControlStates gets or reuses the token,
 * validates it and passes the decoded licenses to ManageLicenseDisplay, which rebuilds the license
 * list and calls LoadLicenceDescription to fill the detail cards and the user store. Toggles and
 * bulk assignment keep each row, its check column and any linked account in step, and
 * ModifiedUsers compares them with the membership snapshot taken at load. serialJwtValue is shared
 * state: the lookup, the import or the edited license sets it, and the validators read it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldevel.Licensing.Entities;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Licenses;
using Daldevel.RemoteDesktopManager.Enums;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Source.Exceptions;
using Daldevel.Utils;
using Gdk;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using Client.Utils;
using Client.Views.Management.License;
using Action = System.Action;
using Widget = Gtk.Widget;

namespace Client.Windows.Management
{
    public partial class LicenseWindow : BaseModalDialog
    {
        /// <summary>
        /// Bulk action picked by the three assignment buttons; AssignLicense switches on it.
        /// </summary>
        private enum AssignLicenseType
        {
            All,
            Missing,
            Clear,
        }

        /// <summary>
        /// Where ProcessErrorMessage reports an error: the inline error label, a validation message
        /// box, or both.
        /// </summary>
        private enum ValidationLicenseAction
        {
            Prompt,
            Label,
            Both,
        }
        

#pragma warning disable 649
#pragma warning disable 169
        [UI] readonly Label lblID;
        [UI] readonly Box LicenseGeneralSettingsView;
        [UI] readonly Label lblError;
        [UI] readonly Label lblDebugRegistration;
        [UI] readonly Label lblStaging;
        [UI] readonly Entry txtSerial;
        [UI] readonly CheckButton chkAutoAssign;
        [UI] readonly Button butImport;
        [UI] readonly Image imgInformation;
        [UI] readonly Image imgSoftwareIcon;
        [UI] readonly Frame frameDetails;
        [UI] readonly Box boxDetails;
        [UI] readonly Box LicenseAssignUserSettingsView;
        [UI] readonly Label lblAvailable;
        [UI] readonly Label lblAssigned;
        [UI] readonly Button butAssignAll;
        [UI] readonly Button butAssignMissing;
        [UI] readonly Button butClearAll;

        [UI] readonly TreeView tvUsersList;
        [UI] readonly ListStore storeUsers;
        [UI] readonly TreeViewColumn colLinkedAccount;
#pragma warning restore 169
#pragma warning restore 649
        /// <summary>
        /// Column indexes in storeUsers: column 4 holds the check state shown in the list and
        /// column 5 the LicenseAssignmentEntity itself. The AppendValues call in
        /// LoadLicenceDescription must keep this order.
        /// </summary>
        private const int MODEL_ASSIGNED_COLUMN_ID = 4;
        private const int MODEL_ITEM_COLUMN_ID = 5;

        private readonly LicenseEditMethod licenseEditMethod;
        private readonly IList<DataSourceLicense> dataSourceLicenses;
        /// <summary>
        /// Each user's IsMember at load, keyed by UserId; ModifiedUsers reports only users whose
        /// current flag differs from this value.
        /// </summary>
        private readonly Dictionary<Guid, bool> cleanUsersIsMemberValues = new Dictionary<Guid, bool>();
        /// <summary>
        /// Maps a primary linked account to the account it is linked to; IntializeLinkedUsers fills
        /// it, and the store uses it to show the partner's name.
        /// </summary>
        private readonly Dictionary<LicenseAssignmentEntity, LicenseAssignmentEntity> linkedAccounts = new Dictionary<LicenseAssignmentEntity, LicenseAssignmentEntity>();

        /// <summary>
        /// In New mode ManageLicenseDisplay replaces this with the last decoded license; its seat
        /// count limits assignment in AssignLicense and OnToggleAssign.
        /// </summary>
        private DataSourceLicense editedLicense;

        /// <summary>
        /// Licenses decoded from the current token; ManageLicenseDisplay narrows this to RDM
        /// products and their children.
        /// </summary>
        private JwtLicense[] jwtLicense;

        /// <summary>
        /// Raw token for the current serial. ValidateJwtLicense(JwtLicense) checks this token as a
        /// whole, not only the entry it receives.
        /// </summary>
        private string serialJwtValue;

        /// <summary>
        /// License whose card was added last, so AddLicenseInfoCard can skip an equal license.
        /// </summary>
        private DataSourceLicense loadedLicense;

        /// <summary>
        /// Opens the dialog for a new license on the caller's own list, which ManageLicenseDisplay
        /// clears and refills with the valid decoded licenses.
        /// </summary>
        public LicenseWindow(ref IList<DataSourceLicense> licenses) : this(null, licenses, LicenseEditMethod.New)
        {
            
        }
        
        /// <summary>
        /// Wraps one license in a fresh one-item list, so list changes stay inside the dialog while
        /// the license object itself is shared.
        /// </summary>
        public LicenseWindow(DataSourceLicense editedLicense, LicenseEditMethod licenseEditMethod = LicenseEditMethod.New) : this(editedLicense, new List<DataSourceLicense>(new[] { editedLicense}), licenseEditMethod)
        {
            
        }

        private LicenseWindow(DataSourceLicense editedLicense, IList<DataSourceLicense> licenses, LicenseEditMethod licenseEditMethod) : base(@"/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/Management/LicenseWindow.cs")
        {
            this.licenseEditMethod = licenseEditMethod;
            this.editedLicense = editedLicense;
            this.dataSourceLicenses = licenses;
            // The debug badge needs both a development computer and the debug-registration option.
            this.lblDebugRegistration.Visible = SystemService.IsDevelopmentComputer && OptionManager.Options.DebugRegistration;
            this.lblStaging.Visible = OptionManager.Options.RedirectLicenseToStaging;
            this.lblError.Text = string.Empty;

            try
            {
                // The info image appears only when adding a license without internet access, where
                // a typed serial cannot be looked up.
                this.imgInformation.Visible = this.IsNew && !SystemManager.AllowInternetAccess;

                // Avoids unwanted initial recalc.
                this.txtSerial.Changed -= this.OnLicenseTextChanged;
                this.txtSerial.TextInserted -= this.OnInsert;
                // Picks the first list entry, else the edited license, else a fresh auto-assigned
                // license, so the fields below never read null. Example: with [A, B] it shows A;
                // with an empty list and no edited license it shows a blank new license.
                var license = (this.dataSourceLicenses == null || this.dataSourceLicenses.Count < 1 ?
                  this.editedLicense : this.dataSourceLicenses[0]) ?? new DataSourceLicense
                {
                    IsAutoAssigned = true
                };

                this.lblID.Text = license.ID.ToString().ToUpper();
                // A null serial leaves the entry empty.
                this.txtSerial.Text = license.Serial?.ToUpper();
                this.serialJwtValue = license.SerialJwt;
                this.chkAutoAssign.Active = license.IsAutoAssigned;
            }
            finally
            {
                // Reattached in finally so the entry still reacts to typing even if filling the
                // fields throws.
                this.txtSerial.Changed += this.OnLicenseTextChanged;
                this.txtSerial.TextInserted += this.OnInsert;
            }

            // Import is offered only when adding a license.
            this.butImport.Sensitive = this.IsNew;
            // No online lookup happens here; only the tokens already stored on the licenses are
            // validated.
            this.LoadLicenceDescription(this.dataSourceLicenses);
        }

        /// <summary>
        /// Walks every row and compares each entity's IsMember with its snapshot by UserId. The
        /// secondary side of a linked pair is skipped, so the pair is reported once through its
        /// primary account. Rows missing from the snapshot are ignored. Example: user U loaded as a
        /// member and then cleared is returned; clearing and re-assigning U leaves it out.
        /// </summary>
        public LicenseAssignmentEntity[] ModifiedUsers
        {
            get
            {
                var users = new List<LicenseAssignmentEntity>();

                this.storeUsers.Foreach((model, path, iter) =>
                {
                    var user = (LicenseAssignmentEntity)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);

                    //For updates we only find license with modifications 
                    if (cleanUsersIsMemberValues.TryGetValue(user.UserId, out var initialValue))
                    {
                        if (user.IsMember != initialValue && (!user.LinkedUserId.HasValue || user.IsPrimaryLinkedAccountID))
                        {
                            users.Add(user);
                        }
                    }

                    // Returning false makes Foreach continue to the next row.
                    return false;
                });

                return users.ToArray();
            }
        }

        private bool IsNew => this.licenseEditMethod == LicenseEditMethod.New;

        /// <summary>
        /// In Modification mode it reuses the edited license's stored token and keeps only entries
        /// whose serial matches the typed text. Otherwise it resolves the serial through
        /// UpdateSerialJwtValue and stops on an environment or block-list failure. With no decoded
        /// license it clears the error for an incomplete serial or reports an invalid one, and
        /// hides the assignment view. A valid result goes to ManageLicenseDisplay.
        /// </summary>
        private void SetControlStates()
        {
            // Cleared first so a failed lookup leaves no token from an earlier serial.
            this.serialJwtValue = string.Empty;
            var serial = this.txtSerial.Text.ToUpper();

            if (this.licenseEditMethod == LicenseEditMethod.Modification)
            {
                this.serialJwtValue = this.editedLicense.SerialJwt;
                this.jwtLicense = RegistrationCommonManager.GetLicenseJwtModels(this.editedLicense.SerialJwt)
                    .Where(j => j.Serial == serial).ToArray();
            }
            else
            {
                // Also sets serialJwtValue as a side effect.
                var decodedSerialJwt = this.UpdateSerialJwtValue(serial);
                this.jwtLicense = RegistrationCommonManager.GetLicenseJwtModels(decodedSerialJwt);
                var validationResult = RegistrationManager.ValidateTokenJWT(decodedSerialJwt?.TokenMetadata);

                if (validationResult == LicenseValidationResult.InvalidEnvironment)
                {
                    this.ProcessErrorMessage(MsgResources.InvalidEnvironment, ValidationLicenseAction.Label);
                    return;
                }

                if (validationResult == LicenseValidationResult.LicenseIsBlockListed)
                {
                    this.ProcessErrorMessage(MsgResources.LicenseIsBlockListed, ValidationLicenseAction.Label);
                    return;
                }
            }

            // This branch runs only with internet access; offline, control falls through to
            // ManageLicenseDisplay.
            if (this.jwtLicense.IsNullOrEmpty() && SystemManager.AllowInternetAccess)
            {
                if (DataSourceLicense.IsIncompleteSerial(this.txtSerial.Text))
                {
                    this.lblError.Text = string.Empty;
                }
                else
                {
                    this.ProcessErrorMessage(MsgResources.YourSerialNumberIsNotValid, ValidationLicenseAction.Label);
                }

                this.LicenseAssignUserSettingsView.Visible = false;

                return;
            }

            //the license is valid 
            if(string.IsNullOrWhiteSpace(this.serialJwtValue))
            {
                serial = string.Empty;
            }
            
            this.ManageLicenseDisplay(this.jwtLicense);
        }

        /// <summary>
        /// For each primary linked account, finds its partner in the same array, records the pair
        /// and copies membership and the other-product flag onto the partner, so both rows start
        /// out agreeing. A primary whose partner is not in the array is skipped.
        /// </summary>
        private void IntializeLinkedUsers(LicenseAssignmentEntity[] users)
        {
            foreach (var user in users.Where(u => u.IsPrimaryLinkedAccountID))
            {
                var linkedUser = users.FirstOrDefault(u => u.UserId == user.LinkedUserId);

                if (linkedUser == null)
                {
                    continue;
                }

                this.linkedAccounts.Add(user, linkedUser);
                linkedUser.IsMember = user.IsMember;
                linkedUser.HasActiveLicenseForSameProduct = user.HasActiveLicenseForSameProduct;
            }
        }

        /// <summary>
        /// Copies membership and the other-product flag from a user to its linked partner's entity
        /// in the store. It does nothing for an unlinked user or a missing partner row, and the
        /// caller must still refresh the partner's column 4.
        /// </summary>
        private void SynchronizeLinkedAccountChange(LicenseAssignmentEntity user)
        {
            if (user?.LinkedUserId == null)
            {
                return;
            }

            var linkedUser = this.storeUsers.FirstOrDefault<LicenseAssignmentEntity>(u => u.UserId == user.LinkedUserId, MODEL_ITEM_COLUMN_ID);

            if (linkedUser == null)
            {
                return;
            }

            linkedUser.IsMember = user.IsMember;
            linkedUser.HasActiveLicenseForSameProduct = user.HasActiveLicenseForSameProduct;
        }


        /// <summary>
        /// Counts assigned rows in the store and shows the seats left. Example: Count 10 with 3
        /// assigned rows shows "Assigned: 3" and "Available: 7". An unlimited license shows its
        /// description instead of a number, and a null license blanks both labels.
        /// </summary>
        private void UpdateCounts(DataSourceLicense license)
        {
            if (license == null)
            {
                this.lblAssigned.Text = string.Empty;
                this.lblAvailable.Text = string.Empty;
                return;
            }

            var count = this.storeUsers.Where<LicenseAssignmentEntity>(u => u.IsAssigned(), MODEL_ITEM_COLUMN_ID).Count();

            this.lblAssigned.Text = $"{UIResources.lblAssigned}: {count}";
            this.lblAvailable.Text = license.IsUnlimited ? license.LicenseDescription : $"{UIResources.lblAvailable}: {license.Count - count}";
        }

        /// <summary>
        /// Each license is validated against its own serial inside its stored token, and an
        /// ExclusiveLicenseException stops the whole method, since the validator has already shown
        /// its message box. For a valid license it fetches the users of the edited license's
        /// serial, sets up linked pairs, and rebuilds the store and membership snapshot. Frame and
        /// auto-assign visibility are set again for each license, so the last license in the list
        /// decides their final state.
        /// </summary>
        private void LoadLicenceDescription(IList<DataSourceLicense> licenses)
        {
            // Resets all display state so the card, icon and error of a previous serial do not
            // linger.
            this.boxDetails.ClearWidgets();
            this.frameDetails.Visible = false;
            this.chkAutoAssign.Visible = false;
            this.lblError.Text = string.Empty;
            this.imgSoftwareIcon.Pixbuf = null;
            var action = ValidationLicenseAction.Label;
            // The serial can be typed only when adding and online, because a typed serial is
            // resolved online.
            this.txtSerial.IsEditable = this.IsNew && SystemManager.AllowInternetAccess;
            this.chkAutoAssign.Sensitive = !this.IsNew;
            this.LicenseAssignUserSettingsView.Visible = Engine.DataSource.Security.IsLinkedAccountSupported;
            var allowUserViewSupport = Engine.DataSource.Security.IsUserSupported;

            if (DataSourceLicense.IsIncompleteSerial(this.txtSerial.Text))
            {
                this.lblError.Text = string.Empty;
            }

            if (dataSourceLicenses == null)
            {
                return;
            }

            var multiLicence = licenses.Count > 1;

            foreach (var license in licenses)
            {
                if (license == null)
                {
                    continue;
                }

                bool licenseIsValid = false;
                try
                {
                    licenseIsValid = this.ValidateJwtLicense(license.SerialJwt, license.Serial);
                }
                catch (ExclusiveLicenseException)
                {
                    return;
                }

                // The user frame needs exactly one valid license that is a product or package
                // rather than a plain module, on a data source that supports users.
                this.frameDetails.Visible = !multiLicence && licenseIsValid &&(!license.IsModule || license.IsPackage)
                  && allowUserViewSupport;
                this.butAssignAll.Sensitive = licenseIsValid;
                this.butAssignMissing.Sensitive = licenseIsValid;
                this.butClearAll.Sensitive = licenseIsValid;

                if (licenseIsValid)
                {
                    this.imgSoftwareIcon.Pixbuf = license.LargeImage.ToPixbuf();

                    var users = Engine.Context.User.GetLicenseUsers(this.editedLicense.Serial);

                    this.IntializeLinkedUsers(users);

                    this.storeUsers.Clear();
                    this.cleanUsersIsMemberValues.Clear();

                    foreach (var licenseAssignment in users)
                    {
                        // A primary account finds its partner directly; any other entity takes the
                        // key of the pair that holds it as key or value, which gives a null name
                        // when it is in no pair.
                        if (!this.linkedAccounts.TryGetValue(licenseAssignment, out var linkedUser))
                        {
                            linkedUser = this.linkedAccounts.FirstOrDefault(pair =>
                                    pair.Key == licenseAssignment || pair.Value == licenseAssignment)
                                .Key;
                        }

                        // Dictionary.Add throws if two rows share a UserId.
                        this.cleanUsersIsMemberValues.Add(licenseAssignment.UserId, licenseAssignment.IsMember);

                        // Values follow the column order: name, description, admin icon,
                        // has-other-license, is-member (4), entity (5), linked name, is-admin.
                        storeUsers.AppendValues(licenseAssignment.Name, licenseAssignment.Description,
                            licenseAssignment.IsAdministrator
                                ? SvgNames.Administrator.GetSvgSmallImage(ImagePaletteType.Application1).ToPixbuf()
                                : null, licenseAssignment.HasActiveLicenseForSameProduct, licenseAssignment.IsMember,
                            licenseAssignment, linkedUser?.Name ?? string.Empty, licenseAssignment.IsAdministrator);
                    }

                    this.UpdateCounts(this.editedLicense);
                }
                else if (string.IsNullOrEmpty(this.lblError.Text))
                {
                    this.ProcessErrorMessage(MsgResources.YourSerialNumberIsNotValid, action);
                }

                this.frameDetails.Visible = !license.IsEmpty && license.IsValid;
                this.AddLicenseInfoCard(license);
                // A new license allows auto-assign only when it is unlimited or has more than one
                // seat; when editing, the check stays usable only if it was already on.
                this.chkAutoAssign.Sensitive = this.IsNew ? license.IsUnlimited || license.Count > 1 : license.IsAutoAssigned;
                this.chkAutoAssign.Visible = licenseIsValid && (!license.IsModule || license.IsPackage) && allowUserViewSupport;
            }
        }

        /// <summary>
        /// Keeps only RDM product and child licenses from the decoded set, and reports an
        /// unsupported license when none remain. In New mode it clears the shared list and refills
        /// it with the valid decoded licenses, each carrying the current token, and editedLicense
        /// ends as the last decoded license. In edit mode only the entry matching the edited serial
        /// receives the new token. The collected licenses are then shown through
        /// LoadLicenceDescription.
        /// </summary>
        private void ManageLicenseDisplay(JwtLicense[] jwtLicenses)
        {
            List<DataSourceLicense> licensesToDisplay = new ();
            var modulesAndPackages = jwtLicenses.Where(x => x.IsRdmOrChildProduct).ToList();

            this.jwtLicense = modulesAndPackages.ToArray();

            if (modulesAndPackages.Count < 1)
            {
                this.ProcessErrorMessage(MsgResources.LicenseNotSupported, ValidationLicenseAction.Label);
                return;
            }

            if (this.IsNew)
            {
                this.dataSourceLicenses.Clear();
            }

            //Modules
            foreach (var jwt in modulesAndPackages)
            {
                // Every decoded license gets the whole current token, not only its own part.
                var license = new DataSourceLicense(jwt.Serial, jwt)
                {
                    SerialJwt = this.serialJwtValue,
                    IsAutoAssigned = this.dataSourceLicenses.FirstOrDefault(x => x.Serial == jwt.Serial)?.IsAutoAssigned ?? false
                };

                if (this.IsNew)
                {
                    if (license.IsValid)
                    {
                        this.dataSourceLicenses.Add(license);
                    }

                    this.editedLicense = license;
                    licensesToDisplay.Add(license);
                }
                else if (jwt.Serial == this.editedLicense.Serial)
                {
                    this.editedLicense.SerialJwt = license.SerialJwt;
                    licensesToDisplay.Add(license);
                }

                licensesToDisplay.Add(license);
            }

            this.LoadLicenceDescription(licensesToDisplay);
        }

        /// <summary>
        /// Adds a detail card unless the license equals the last one carded, so repeated
        /// text-change events do not stack identical cards.
        /// </summary>
        private void AddLicenseInfoCard([NotNull] DataSourceLicense license)
        {
            if (this.loadedLicense?.Equals(license) ?? false)
            {
                return;
            }

            this.loadedLicense = license;

            this.boxDetails.Add(new LicenseDetailView
            {
                ImageStatus = license.IsValidJWT ? license.GetStatusImage() : null,
                ProductName = license.ProductDescription ?? string.Empty,
                Description = license.GetCalculatedDescription() ?? string.Empty,
                Expiration = RegistrationManager.GetExpirationLabel(license.EndDate, license.IsSubscription, license.IsModule) ?? string.Empty,
                ShowDescription = !license.IsEmpty && license.IsValidJWT && (!license.IsModule || license.IsPackage || license.Count > 1),
            });
        }

        /// <summary>
        /// Label shows the error inline without blocking; Prompt shows a validation message box;
        /// Both does the two.
        /// </summary>
        private void ProcessErrorMessage(string error, ValidationLicenseAction action)
        {
            if (action is ValidationLicenseAction.Label or ValidationLicenseAction.Both)
            {
                this.lblError.Text = error;
            }
            if (action is ValidationLicenseAction.Prompt or ValidationLicenseAction.Both)
            {
                UIManager.ShowValidationMessage(error);
            }
        }

        /// <summary>
        /// Resolves a complete serial to its token through RegistrationManager and stores the raw
        /// token, or an empty string when none is found. An empty serial, or one still containing
        /// '_', returns null with no lookup, so partial input sends no request.
        /// </summary>
        private DaldevelLicense UpdateSerialJwtValue(string serial)
        {
            if (string.IsNullOrEmpty(serial) || serial.Contains('_'))
            {
                return null;
            }

            var license = RegistrationManager.GetJwtLicenses(serial, false);

            this.serialJwtValue = license == null ? string.Empty : license.TokenMetadata.RawToken;

            return license;
        }

        /// <summary>
        /// Checks run before OK: the serial is present, then the stored token is valid. On a
        /// development computer, holding Control accepts a failed token anyway. When adding, users
        /// in the store without a serial receive serialJwtValue. The "no user assigned" question is
        /// asked only for a single non-module license on a user-capable data source where no row is
        /// assigned; answering No keeps the dialog open.
        /// </summary>
        private bool ValidateData()
        {
            if (string.IsNullOrWhiteSpace(this.txtSerial.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheSerialIsRequired);
                return false;
            }

            if (!this.ValidateJwtLicense(this.serialJwtValue))
            {
                if (SystemManager.IsDevelopmentComputer && Kernel.UIService.ControlPressed)
                {
                    LogManager.LogDebug("Allow devs to save expired licenses for tests", DebugLevel.Warning);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            var listUsers = new List<LicenseAssignmentEntity>();

            //Make sure we didn't forget some license assignment
            this.storeUsers.Foreach((model, _, iter) =>
            {
                listUsers.Add(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as LicenseAssignmentEntity);

                return false;
            });

            if (this.IsNew)
            {
                listUsers.Where(u => string.IsNullOrEmpty(u.Serial)).ForEach(u => u.Serial = this.serialJwtValue); //happen when we didn't select a license assignment
            }

            var moduleLicense = this.dataSourceLicenses.Any(x => x.IsModule && !x.IsPackage);

            // Short-circuits, so the question appears only when every earlier condition is false.
            if (this.dataSourceLicenses.Count > 1 || moduleLicense || !Engine.DataSource.Security.IsUserSupported || listUsers.Any(u => u.IsAssigned()) 
                || UIManager.ShowYesNoWarningMessage(MsgResources.YouDidntAssignTheLicenseToAnyUserDoYouWantToProceedAnyway) == System.Windows.Forms.DialogResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An empty token reports an invalid serial. With a serial, only the decoded entry matching
        /// it is checked, and no match counts as invalid. Without one, ValidateJwtLicenses accepts
        /// the token if any entry passes.
        /// </summary>
        private bool ValidateJwtLicense(string serialJwt, string serial = null)
        {
            if (string.IsNullOrWhiteSpace(serialJwt))
            {
                this.ProcessErrorMessage(MsgResources.YourSerialNumberIsNotValid, ValidationLicenseAction.Label);
                return false;
            }

            var liceJwt = RegistrationCommonManager.GetLicenseJwtModels(serialJwt);

            if (!string.IsNullOrWhiteSpace(serial))
            {
                return this.ValidateJwtLicense(liceJwt.FirstOrDefault(x => x.Serial == serial));
            }
            else
            {
                return this.ValidateJwtLicenses(liceJwt);
            }
        }

        /// <summary>
        /// Runs ordered checks on one decoded license and returns false with a label message at the
        /// first failure: expiry, token validity and block list, product type, expiry rules for new
        /// licenses, exclusivity, and duplicates. A null or serial-less entry only clears the
        /// label. An exclusivity conflict shows a message box and throws ExclusiveLicenseException,
        /// which callers catch to stop.
        /// </summary>
        private bool ValidateJwtLicense(JwtLicense licenseToValidate)
        {
            if (licenseToValidate == null || string.IsNullOrWhiteSpace(licenseToValidate.Serial))
            {
                this.lblError.Text = string.Empty;
                return false;
            }

            var action = ValidationLicenseAction.Label;

            if (RegistrationManager.IsExpiredJwt(licenseToValidate))
            {
                this.ProcessErrorMessage(MsgResources.YourSerialNumberIsExpired, action);
                return false;
            }

            // The whole current token is checked here, so it applies the same way to every entry
            // the token contains.
            switch (RegistrationManager.ValidateTokenJWT(this.serialJwtValue))
            {
                case LicenseValidationResult.NoLicense:
                    this.ProcessErrorMessage(MsgResources.OneOfYourSerialNumberIsNotValid, action);
                    return false;
                case LicenseValidationResult.LicenseIsBlockListed:
                    this.ProcessErrorMessage(MsgResources.LicenseIsBlockListed, action);
                    return false;
            }

            // Accepted types are a paid RDM product or child, or a CAL on an RDMS connection data
            // source; every other type is unsupported.
            if (licenseToValidate.IsRdmOrChildProduct)
            {
                if (licenseToValidate.IsFree)
                {
                    this.ProcessErrorMessage(MsgResources.LicenseNotSupported, action);
                    return false;
                }
            }
            else if (licenseToValidate.IsCal)
            {
                if (!(Engine.DataSource is RDMSConnectionDataSource))
                {
                    this.ProcessErrorMessage(MsgResources.LicenseNotSupported, action);
                    return false;
                }
            }
            else
            {
                this.ProcessErrorMessage(MsgResources.LicenseNotSupported, action);
                return false;
            }

            // For a new license past its date, a subscription is refused outright; other RDM
            // licenses are refused only once their free upgrade period is over.
            if (this.IsNew
                && licenseToValidate.IsExpired)
            {
                if (licenseToValidate.IsSubscription)
                {
                    this.ProcessErrorMessage(MsgResources.YourSerialNumberIsExpired, action);
                    return false;
                }

                if (RegistrationManager.CheckFreeUpgradePeriodOver(licenseToValidate.ExpirationDate) &&
                    licenseToValidate.IsRdmOrChildProduct)
                {
                    this.ProcessErrorMessage(MsgResources.YourSerialNumberIsExpired, action);
                    return false;
                }
            }

            if (!RegistrationManager.VerifyLicenseExclusivity(Engine.Licenses, licenseToValidate))
            {
                UIManager.ShowValidationMessage(MsgResources
                    .Exclusivelicensesmustbetheonlylicensesinthedatasource);
                throw new ExclusiveLicenseException();
            }

            // A serial already in the data source is a duplicate unless its ID matches the list
            // entry with the same serial. Example: editing license X keeps X's ID, so X passes. A
            // serial stored elsewhere with no matching entry in this list compares its ID with
            // null and is flagged.
            if (Engine.Licenses.Any(l => l.Serial == licenseToValidate.Serial &&
                                         l.ID != this.dataSourceLicenses.FirstOrDefault(x => x.Serial == l.Serial)?.ID))
            {
                this.ProcessErrorMessage(MsgResources.LicenseAlreadyExists, action);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true if at least one entry validates; an empty array is invalid. An exclusivity
        /// exception ends the loop and returns false.
        /// </summary>
        private bool ValidateJwtLicenses(JwtLicense[] licensesToValidate)
        {
            if (licensesToValidate.IsNullOrEmpty())
            {
                this.ProcessErrorMessage(MsgResources.YourSerialNumberIsNotValid, ValidationLicenseAction.Label);
                return false;
            }

            var valid = false;

            foreach (var license in licensesToValidate)
            {
                try
                {
                    if (this.ValidateJwtLicense(license))
                    {
                        valid = true;
                    }
                }
                catch (ExclusiveLicenseException)
                {
                    valid = false;
                    break;
                }
            }

            return valid;
        }

        /// <summary>
        /// Assigns the edited licence to every user (All) or to those without one for the same product
        /// (Missing), as far as its seats go, or takes it from everyone (Clear); linked accounts follow.
        /// </summary>
        private void AssignLicense(AssignLicenseType assignLicenseType)
        {
            var users = this.storeUsers.Where<LicenseAssignmentEntity>(u => u != null, MODEL_ITEM_COLUMN_ID).ToList();
            // int.MaxValue for an unlimited license means the decrements below never run out of
            // seats.
            var seatsLeft = this.editedLicense.IsUnlimited ? int.MaxValue : this.editedLicense.MaximumUsers;

            if (assignLicenseType == AssignLicenseType.Missing)
            {
                // Missing only fills seats not already used. Example: MaximumUsers 5 with 2
                // assigned leaves 3 seats for unassigned users.
                seatsLeft -= users.Count(u => u.IsAssigned());
            }

            foreach (var user in users)
            {
                switch (assignLicenseType)
                {
                    case AssignLicenseType.Clear:
                        user.IsMember = false;
                        break;
                    case AssignLicenseType.All:
                        // Post-decrement, so the first seatsLeft rows become members and later
                        // ones are cleared. Example: 3 seats and 5 users assign rows 1 to 3 and
                        // clear rows 4 and 5.
                        user.IsMember = seatsLeft-- > 0;
                        break;
                    case AssignLicenseType.Missing:
                        // Users who already hold an active license for the same product are left
                        // as they are.
                        if (!user.IsAssigned() && !user.HasActiveLicenseForSameProduct && seatsLeft > 0)
                        {
                            user.IsMember = true;
                            seatsLeft--;
                        }
                        break;
                }

                // The partner's entity follows this user; its check box is refreshed by the pass
                // below.
                this.SynchronizeLinkedAccountChange(user);
            }

            // Second pass writes every entity's IsMember into column 4 so the check boxes match
            // the entities.
            this.storeUsers.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is LicenseAssignmentEntity user)
                {
                    this.storeUsers.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, user.IsMember);
                }

                return false;
            });

            this.UpdateCounts(this.editedLicense);
        }

        private void OnAssignAll(object sender, EventArgs args)
        {
            this.AssignLicense(AssignLicenseType.All);
        }

        private void OnAssignMissing(object sender, EventArgs args)
        {
            this.AssignLicense(AssignLicenseType.Missing);
        }

        private void OnClearAll(object sender, EventArgs args)
        {
            this.AssignLicense(AssignLicenseType.Clear);
        }

        /// <summary>
        /// Counts assigned rows first. When the clicked user is unassigned and the license is full,
        /// an unlinked user is left unchanged, while a linked user and its partner are flipped
        /// together. Otherwise the user is flipped, the new state is mirrored to any linked partner
        /// row, column 4 is updated, and counts are refreshed for each license. Example:
        /// MaximumUsers 2 with 2 assigned rows ignores a click on an unassigned unlinked user.
        /// </summary>
        private void OnToggleAssign(object sender, ToggledArgs args)
        {
            if (!this.storeUsers.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            // Rows without an entity are ignored.
            var tmpItem = this.storeUsers.GetValue(iter, MODEL_ITEM_COLUMN_ID);
            if (!(tmpItem is LicenseAssignmentEntity assignment))
            {
                return;
            }

            var memberCount = 0;

            storeUsers.Foreach((model, _, iter) =>
            {
                if (((LicenseAssignmentEntity)model.GetValue(iter, MODEL_ITEM_COLUMN_ID)).IsAssigned())
                {
                    memberCount++;
                }

                return false;
            });

            //Prevent from finding more users assigned that we can
            if (!assignment.IsAssigned() && !editedLicense.IsUnlimited && editedLicense.MaximumUsers <= memberCount)
            {
                //Partie 2 du FIX du linkedaccount
                if (assignment.LinkedUserId != null)
                {
                    var selectedAssignedAccount = storeUsers.FirstOrDefault<LicenseAssignmentEntity>(u => u.UserId == assignment.LinkedUserId,
                        MODEL_ITEM_COLUMN_ID);
                    var selectedAssignedTreeIter =
                        storeUsers.GetIterFromValue(selectedAssignedAccount, MODEL_ITEM_COLUMN_ID);

                    // TreeIter.Zero means the partner row was not found, so nothing changes.
                    if (selectedAssignedTreeIter.Equals(TreeIter.Zero))
                    {
                        return;
                    }

                    // Chained assignment gives both accounts the same flipped value.
                    selectedAssignedAccount.IsMember = assignment.IsMember = !assignment.IsMember;

                    this.storeUsers.SetValue(selectedAssignedTreeIter, MODEL_ASSIGNED_COLUMN_ID,
                        assignment.IsMember);
                    this.storeUsers.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, selectedAssignedAccount.IsMember);
                    foreach (var license in this.dataSourceLicenses)
                    {
                        this.UpdateCounts(license);
                    }
                }

                return;
            }

            assignment.IsMember = !assignment.IsMember;

            if (assignment.LinkedUserId != null)
            {
                var user = storeUsers.FirstOrDefault<LicenseAssignmentEntity>(u => u.UserId == assignment.LinkedUserId, MODEL_ITEM_COLUMN_ID);
                var userTreeIter = storeUsers.GetIterFromValue(user, MODEL_ITEM_COLUMN_ID);

                // Returns before updating the clicked row when the partner row is missing,
                // although the entity's IsMember is already flipped.
                if (userTreeIter.Equals(TreeIter.Zero))
                {
                    return;
                }

                user.IsMember = assignment.IsMember;

                this.storeUsers.SetValue(userTreeIter, MODEL_ASSIGNED_COLUMN_ID, assignment.IsMember);
                this.storeUsers.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, user.IsMember);
            }
            else
            {
                this.storeUsers.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, assignment.IsMember);
            }

            foreach (var license in this.dataSourceLicenses)
            {
                this.UpdateCounts(license);
            }
        }

        /// <summary>
        /// Undo skips validation. Every license gets the single auto-assign value, then the dialog
        /// answers Ok and hides itself.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (this.licenseEditMethod != LicenseEditMethod.Undo && !this.ValidateData())
            {
                return;
            }

            foreach (var license in this.dataSourceLicenses)
            {
                license.IsAutoAssigned = this.chkAutoAssign.Active;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        /// <summary>
        /// Runs the full revalidation only when FormatSerial leaves the text length unchanged.
        /// While formatting would still change the length, the handler only clears the error.
        /// </summary>
        private void OnLicenseTextChanged(object sender, EventArgs args)
        {
            if (!(sender is Entry entry))
            {
                return;
            }

            var position = entry.Text.Length;
            var value = SerialFormatter.FormatSerial(entry.Text);
            if (position != value.Length)
            {
                this.lblError.Text = string.Empty;
                return;
            }

            this.SetControlStates();
        }

        /// <summary>
        /// Reformats the entry after each insertion and shifts the insertion position by the change
        /// in length, so the cursor stays after the typed text. Example: formatting that grows the
        /// text from 5 to 6 characters moves Position 5 to 6.
        /// </summary>
        private void OnInsert(object sender, TextInsertedArgs args)
        {
            if (!(sender is Entry entry))
            {
                return;
            }

            var length = entry.Text.Length; // Current length
            entry.Text = SerialFormatter.FormatSerial(entry.Text);
            if (length != entry.Text.Length)
            {
                args.Position = args.Position + entry.Text.Length - length;
            }
        }

        /// <summary>
        /// Imports a license file. It decodes the token, skipping the environment check when the
        /// data source redirects to staging, and rejects an invalid or block-listed token through
        /// both the label and a box. It then stores the raw token, shows the first license's serial
        /// and displays all decoded licenses.
        /// </summary>
        private void OnImport(object sender, EventArgs args)
        {
            var licensePath = string.Empty;
            // licensePath stays empty, and the import stops, unless the callback has run by the
            // time this call returns.
            UIManager.ShowOpenPanel(FilterConsts.LICENSE_FILTER, false, strings =>
            {
                licensePath = strings[0];
            });

            if (string.IsNullOrWhiteSpace(licensePath))
            {
                return;
            }

            this.lblError.Text = string.Empty;

            var jwt = FileUtils.ReadAllText(licensePath);
            var decodedLicense = RegistrationCommonManager.GetDecodedLicense(jwt, ConnectionManager.DataSource.MustRedirectLicenseToStaging 
                ? EnvironmentValidation.SkipEnv : EnvironmentValidation.Prod);
            var validationResult = RegistrationManager.ValidateTokenJWT(decodedLicense.TokenMetadata);

            if (validationResult == LicenseValidationResult.InvalidLicense)
            {
                this.ProcessErrorMessage(MsgResources.InvalidLicense, ValidationLicenseAction.Both);
                return;

            }  
            if (validationResult == LicenseValidationResult.LicenseIsBlockListed)
            {
                this.ProcessErrorMessage(MsgResources.LicenseIsBlockListed, ValidationLicenseAction.Both);
                return;
            }

            // Stored before display so the validators in LoadLicenceDescription and ValidateData
            // see the imported token.
            this.serialJwtValue = jwt;
            var jwtLicenses = RegistrationCommonManager.GetLicenseJwtModels(decodedLicense);

            if (jwtLicenses == null || jwtLicenses.Length < 1)
            {
                return;
            }

            try
            {
                // Detached so setting the serial does not start SetControlStates, which would
                // clear the imported token and look the serial up again.
                this.txtSerial.Changed -= this.OnLicenseTextChanged;
                this.txtSerial.TextInserted -= this.OnInsert;
                this.txtSerial.Text = jwtLicenses[0].OSC;
            }
            finally
            {
                this.txtSerial.Changed += this.OnLicenseTextChanged;
                this.txtSerial.TextInserted += this.OnInsert;
            }

            // The full decoded set is passed; ManageLicenseDisplay filters it to supported
            // products.
            this.ManageLicenseDisplay(jwtLicenses);
        }
    }
}
