/*
 * Controller for a dialog that shows one data-source licence and lets the user assign its seats to
 * users. On load it takes the licence's user assignments from the security manager into a working
 * list and fills the detail fields of an existing licence. It also watches the model so that a
 * newly entered serial is validated and its details filled in. Each refresh of the user list
 * records every user's membership, so ModifiedUsers can later report only the users whose
 * membership differs from that record. Seat limits apply both to the bulk buttons and to single
 * checkbox changes, and on OK the serial is validated again with errors shown in a message box.
 */
namespace Daldevel.RemoteDesktopManager
{
    using AppKit;
    using Business.Entities;
    using Client;
    using Client.Scaffolds;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Foundation;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Registers the class with the Objective-C runtime under this name, so a nib or storyboard can
    /// create it by that name.
    /// </summary>
    [Foundation.Register("LicenseInfoViewController")]
    public class LicenseInfoViewController : BaseViewController
    {
        /// <summary>
        /// Two tab descriptors, each with a caption under tabCaption and an image index under
        /// tabImageIndex; bindings read them through the exported tabs key.
        /// </summary>
        private readonly NSDictionary[] tabs;
        /// <summary>
        /// Maps each UserId to the IsMember value it had at the last RefreshUserList; ModifiedUsers
        /// compares current values against it.
        /// </summary>
        private readonly Dictionary<Guid, bool> _userObservingDictionary;
        private readonly ISecurityManager _licenseManager;
        private readonly DataSourceLicenseModel _model;
        private readonly int _tabIndex;
        /// <summary>
        /// Working list of assignments; it fills the user table and is the list the bulk buttons,
        /// seat counts and serial fill-in change.
        /// </summary>
        private readonly List<LicenseAssignmentEntity> ModifiedUsersList;
        private string _assigned;
        private string _available;
        private string _validLicenseMessage;
        private string _expirationMessage;
        private NSImage _isActiveImage;
        private bool _isValid;
        private string _licenseDescription;
        private bool _newLicense;
        private string _productName;
        private List<LicenseAssignmentEntityModel> LicenseUserList;

        /// <summary>
        /// Hides the base View with the nib's LicenseInfoView type; the cast fails if the loaded
        /// view is of another type.
        /// </summary>
        public new LicenseInfoView View => (LicenseInfoView)base.View;

        /// <summary>
        /// Of the three constructors, only the one taking a model sets the model, manager,
        /// new-licence flag and start tab; this one and the coder one build just the collections.
        /// </summary>
        public LicenseInfoViewController(IntPtr handle) : base(handle)
        {
            this.tabs = new[]
            {
                NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbGeneral), new NSNumber(0) }, new[] { new NSString("tabCaption"), new NSString("tabImageIndex") }),
                NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbUsers), new NSNumber(1) }, new[] { new NSString("tabCaption"), new NSString("tabImageIndex") })
            };

            this._userObservingDictionary = new Dictionary<Guid, bool>();
            this.ModifiedUsersList = new List<LicenseAssignmentEntity>();
            this._validLicenseMessage = string.Empty;
            this.LicenseUserList = new List<LicenseAssignmentEntityModel>();
        }

        /// <summary>
        /// Called when the controller is unarchived from a nib or coder.
        /// </summary>
        [Foundation.Export("initWithCoder:")]
        public LicenseInfoViewController(NSCoder coder) : base(coder)
        {
            this.tabs = new[]
            {
                NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbGeneral), new NSNumber(0) }, new[] { new NSString("tabCaption"), new NSString("tabImageIndex") }),
                NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbUsers), new NSNumber(1) }, new[] { new NSString("tabCaption"), new NSString("tabImageIndex") })
            };

            this._userObservingDictionary = new Dictionary<Guid, bool>();
            this.ModifiedUsersList = new List<LicenseAssignmentEntity>();
            this._validLicenseMessage = string.Empty;
            this.LicenseUserList = new List<LicenseAssignmentEntityModel>();
        }

        /// <summary>
        /// The licence to show or add, the security manager that lists and assigns its users, whether it is a new
        /// licence (its serial editable), and the tab to open on.
        /// </summary>
        public LicenseInfoViewController(DataSourceLicenseModel model, ISecurityManager licenseManager, bool newLicense, int tabIndex) : base("LicenseInfoView", NSBundle.MainBundle)
        {
            this.tabs = new[]
            {
                NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbGeneral), new NSNumber(0) }, new[] { new NSString("tabCaption"), new NSString("tabImageIndex") }),
                NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbUsers), new NSNumber(1) }, new[] { new NSString("tabCaption"), new NSString("tabImageIndex") })
            };

            this._userObservingDictionary = new Dictionary<Guid, bool>();
            this.ModifiedUsersList = new List<LicenseAssignmentEntity>();
            this._validLicenseMessage = string.Empty;
            this.LicenseUserList = new List<LicenseAssignmentEntityModel>();
            this._model = model;
            this._licenseManager = licenseManager;
            this._newLicense = newLicense;
            this._tabIndex = tabIndex;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The assignments are loaded first because RefreshUserList and the assigned and
            // available labels all read this list.
            this.ModifiedUsersList.AddRange(this._licenseManager.GetLicenseUsers(this.Model.DataSourceLicense.Serial));

            this.acTabs.SelectionIndex = (uint)this._tabIndex;

            this.hvHeader.Image = ImageResources.RibbonVaultLarge;
            this.hvHeader.Title = UIResources.gbLicense;

            // Any change to the model's DataSourceId runs ModelValueChangedHandler, which
            // revalidates the serial.
            this.ObservingHandler.StartObserving(this.Model, "DataSourceId", NSKeyValueObservingOptions.New, this.ModelValueChangedHandler);

            // An existing licence counts as valid from the start; a new one stays invalid until a
            // serial passes ValidateLicense, and only a new one has an editable serial.
            this.IsValid = !this.newLicense;
            this.txtSerial.Enabled = this.newLicense;
            // For a new licence the detail fields stay empty until ModelValueChangedHandler fills
            // them.
            this.productName = this.IsValid ? this.Model.DataSourceLicense.ProductName.ToString() : string.Empty;
            this.licenseDescription = this.IsValid ? this.Model.DataSourceLicense.LicenseDescription : string.Empty;
            this.IsActiveImage = (NSImage)(this.IsValid ? this.Model.DataSourceLicense.GetStatusImage() : null);
            this.expirationMessage = this.IsValid ? Kernel.RegistrationService.GetExpirationLabel(this.Model.DataSourceLicense.License.ExpirationDate, this.Model.DataSourceLicense.IsSubscription) : string.Empty;

            this.RefreshUserList();
        }

        #region Public Method

        /// <summary>
        /// Returning false keeps the dialog open; checks run in order and stop at the first
        /// failure.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (string.IsNullOrEmpty(this.Model.Serial))
            {
                // An empty or null serial is the only case here that explains itself before the
                // deeper checks.
                Kernel.MessageBoxService.Information(MsgResources.TheSerialIsRequired);
                return false;
            }

            if (!this.Model.IsValid)
            {
                return false;
            }

            // A new licence that is an expired subscription is refused with no message from this
            // method.
            if (this.newLicense && this.Model.IsExpired && this.Model.IsSubscription)
            {
                return false;
            }

            // A fresh DataSourceLicense carrying just the serial is what ValidateLicense checks,
            // in Prompt mode so any error appears in a message box.
            DataSourceLicense license = new DataSourceLicense
            {
                Serial = this.Model.Serial
            };

            return this.ValidateLicense(license, ValidationLicenseAction.Prompt);
        }

        #endregion


        #region private Method

        /// <summary>
        /// Rebuilds the table from ModifiedUsersList, sets each user's membership as the new
        /// baseline, and observes each row's IsMember checkbox.
        /// </summary>
        public void RefreshUserList()
        {
            this.acUsers.Clear();
            this._userObservingDictionary.Clear();

            foreach (var user in this.ModifiedUsersList)
            {
                this.acUsers.AddObject(new LicenseAssignmentEntityModel(user));
                // Dictionary.Add throws if two entries share a UserId.
                this._userObservingDictionary.Add(user.UserId, user.IsMember);
            }

            // Observers are attached after all rows are added, so adding the rows does not fire
            // UserListModelValueChangedHandler.
            foreach (NSObject item in this.acUsers.ArrangedObjects())
            {
                LicenseAssignmentEntityModel model = item as LicenseAssignmentEntityModel;
                if (model != null)
                {
                    this.ObservingHandler.StartObserving(model, "IsMember", NSKeyValueObservingOptions.New, this.UserListModelValueChangedHandler);
                }
            }

            // Setting assigned raises the change notification; UpdateAssignedLabel also refreshes
            // available as a side effect.
            this.assigned = this.UpdateAssignedLabel();
        }

        private void HandleLicenseAssignation(AssignLicenseType assignLicenseType)
        {
            // Seats still free, e.g. Count 5 with 3 current members gives 2; it can be zero or
            // negative when the licence is over-assigned.
            var seatToAssign = this.Model.DataSourceLicense.Count - this.ModifiedUsersList.Count(u => u.IsMember);

            switch (assignLicenseType)
            {
                case AssignLicenseType.All:

                    if (this.Model.DataSourceLicense.IsInfinit)
                    {
                        this.ModifiedUsersList.ForEach(u => u.IsMember = true);
                    }
                    else
                    {
                        // Each non-member in list order takes a seat while the pre-decremented
                        // count stays at or above zero: with 2 free and 4 non-members, the first
                        // two become members (1, 0) and the last two stay out (-1, -2); the array
                        // fixes the set before any IsMember changes.
                        this.ModifiedUsersList.Where(u => !u.IsMember).ToArray().ForEach(u => u.IsMember = --seatToAssign >= 0);
                    }

                    break;
                case AssignLicenseType.Missing:

                    if (this.Model.DataSourceLicense.IsInfinit)
                    {
                        // Same as All, except users who already hold an active licence for the
                        // same product are skipped.
                        this.ModifiedUsersList.Where(u => !u.IsMember && !u.HasActiveLicenseForSameProduct).ToArray().ForEach(u => u.IsMember = true);
                    }
                    else
                    {
                        // Seats are handed out as in the All case, but only among users without an
                        // active licence for the same product.
                        this.ModifiedUsersList.Where(u => !u.IsMember && !u.HasActiveLicenseForSameProduct).ToArray().ForEach(u => u.IsMember = --seatToAssign >= 0);
                    }

                    break;
                case AssignLicenseType.Clear:
                    // Clear removes every user regardless of the licence type.
                    this.ModifiedUsersList.ForEach(u => u.IsMember = false);
                    break;

            }

            // Rebuilding the table also resets the baseline in _userObservingDictionary to the new
            // memberships.
            this.RefreshUserList();
        }

        /// <summary>
        /// Routes a validation message either to an error message box (Prompt) or to the bound
        /// errorMessage label (Label).
        /// </summary>
        private void SetLicenseActionString(ValidationLicenseAction validationLicenseAction, string message)
        {
            switch (validationLicenseAction)
            {
                case ValidationLicenseAction.Prompt:
                    Kernel.MessageBoxService.Error(message);
                    break;
                case ValidationLicenseAction.Label:
                    this.errorMessage = message;
                    break;
            }
        }

        /// <summary>
        /// Runs whenever a row's IsMember changes; it enforces the seat limit on single checkbox
        /// changes.
        /// </summary>
        private void UserListModelValueChangedHandler(string changePath, NSObject changedObject, NSDictionary changeDictionary)
        {
            // With an unlimited licence, or with no tab selected, there is no limit to enforce, so
            // only the counts are refreshed.
            if (this.Model.IsInfinit || this.acTabs.SelectedObjects == null || this.acTabs.SelectedObjects.Length == 0)
            {
                this.assigned = this.UpdateAssignedLabel();
                return;
            }

            LicenseAssignmentEntityModel licenseAssignmentEntityModel = changedObject as LicenseAssignmentEntityModel;

            if (licenseAssignmentEntityModel.IsMember)
            {
                // Over the limit when members outnumber seats, e.g. Count 5 with 6 members after
                // this tick.
                if (this.Model.DataSourceLicense.Count < this.ModifiedUsersList.Count(lae => lae.IsMember) && licenseAssignmentEntityModel != null)
                {
                    // The tick is undone after a short delay on the thread that
                    // ThreadManager.Invoke targets, rather than inside the current notification;
                    // the reset runs this handler again with IsMember false, which refreshes the
                    // labels.
                    Task.Delay(5).ContinueWith(t =>
                    {
                        ThreadManager.Invoke(() => licenseAssignmentEntityModel.IsMember = false, false, false);
                    });
                    return;
                }
            }

            this.assigned = this.UpdateAssignedLabel();
        }

        /// <summary>
        /// Returns the member count as text and, as a side effect, sets available: the licence
        /// description when unlimited, otherwise free seats, e.g. Count 10 with 7 members gives
        /// "3".
        /// </summary>
        private string UpdateAssignedLabel()
        {
            var assigned = this.ModifiedUsersList.Count(u => u.IsMember == true);

            if (this.Model.DataSourceLicense.IsInfinit)
            {
                this.available = this.Model.DataSourceLicense.LicenseDescription;
            }
            else
            {
                this.available = (this.Model.DataSourceLicense.Count - assigned).ToString();
            }

            return assigned.ToString();
        }

        /// <summary>
        /// Entities whose IsMember now differs from the value recorded at the last refresh; users
        /// with no recorded value are left out.
        /// </summary>
        public LicenseAssignmentEntity[] ModifiedUsers
        {
            get
            {
                var ret = new List<LicenseAssignmentEntity>();
                foreach (var item in this.ModifiedUsersList)
                {
                    bool isMember;
                    if (this._userObservingDictionary.TryGetValue(item.UserId, out isMember))
                    {
                        if (item.IsMember != isMember)
                        {
                            ret.Add(item);
                        }
                    }
                }
                return ret.ToArray();

            }
        }

        #endregion

        #region Outlet

        [Outlet]
        private NSArrayController acTabs { get; set; }

        [Outlet]
        private NSArrayController acUsers { get; set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }

        [Outlet]
        private NSTabView tbsvLicense { get; set; }

        [Outlet]
        private NSTextField txtSerial { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and clears it, so later calls find null and skip it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.acTabs != null)
            {
                this.acTabs.Dispose();
                this.acTabs = null;
            }

            if (this.acUsers != null)
            {
                this.acUsers.Dispose();
                this.acUsers = null;
            }

            if (this.hvHeader != null)
            {
                this.hvHeader.Dispose();
                this.hvHeader = null;
            }

            if (this.tbsvLicense != null)
            {
                this.tbsvLicense.Dispose();
                this.tbsvLicense = null;
            }

            if (this.txtSerial != null)
            {
                this.txtSerial.Dispose();
                this.txtSerial = null;
            }
        }

        #endregion

        #region Observing

        /// <summary>
        /// Each exported property below calls WillChangeValue and DidChangeValue around its write
        /// so key-value observing bindings in the view update.
        /// </summary>
        [Export("isActiveImage")]
        public NSImage IsActiveImage
        {
            get
            {
                return this._isActiveImage;
            }
            set
            {
                this.WillChangeValue("isActiveImage");
                this._isActiveImage = value;
                this.DidChangeValue("isActiveImage");
            }
        }

        /// <summary>
        /// Read-only; the model is fixed when the controller is created.
        /// </summary>
        [Export("model")]
        public DataSourceLicenseModel Model => this._model;

        [Export("isValid")]
        private bool IsValid
        {
            get
            {
                return this._isValid;
            }
            set
            {
                this.WillChangeValue("isValid");
                this._isValid = value;
                this.DidChangeValue("isValid");
            }
        }

        [Export("assigned")]
        private string assigned
        {
            get
            {
                // The getter recomputes from the list instead of returning _assigned; the setter's
                // stored value only pairs with the change notification.
                return this.UpdateAssignedLabel();
            }
            set
            {
                this.WillChangeValue("assigned");
                this._assigned = value;
                this.DidChangeValue("assigned");
            }
        }

        [Export("available")]
        private string available
        {
            get
            {
                return this._available;
            }
            set
            {
                this.WillChangeValue("available");
                this._available = value;
                this.DidChangeValue("available");
            }
        }

        /// <summary>
        /// Backed by _validLicenseMessage; filled by Label-mode validation and cleared once a new
        /// serial validates.
        /// </summary>
        [Export("errorMessage")]
        private string errorMessage
        {
            get
            {
                return this._validLicenseMessage;
            }
            set
            {
                this.WillChangeValue("errorMessage");
                this._validLicenseMessage = value;
                this.DidChangeValue("errorMessage");
            }
        }

        [Export("expirationMessage")]
        private string expirationMessage
        {
            get
            {
                return this._expirationMessage;
            }
            set
            {
                this.WillChangeValue("expirationMessage");
                this._expirationMessage = value;
                this.DidChangeValue("expirationMessage");
            }
        }

        [Export("licenseDescription")]
        private string licenseDescription
        {
            get
            {
                return this._licenseDescription;
            }
            set
            {
                this.WillChangeValue("licenseDescription");
                this._licenseDescription = value;
                this.DidChangeValue("licenseDescription");
            }
        }

        /// <summary>
        /// Decides whether the serial is editable and whether the new-licence checks in
        /// ValidateLicense apply.
        /// </summary>
        [Export("newLicense")]
        private bool newLicense
        {
            get
            {
                return this._newLicense;
            }
            set
            {
                this.WillChangeValue("newLicense");
                this._newLicense = value;
                this.DidChangeValue("newLicense");
            }
        }

        [Export("productName")]
        private string productName
        {
            get
            {
                return this._productName;
            }
            set
            {
                this.WillChangeValue("productName");
                this._productName = value;
                this.DidChangeValue("productName");
            }
        }

        /// <summary>
        /// Exposes the tab descriptors to bindings under the key tabs.
        /// </summary>
        [Export("tabs")]
        private NSDictionary[] Tabs => this.tabs;
        #endregion

        #region User Interface

        /// <summary>
        /// Gives free seats to users without a seat, in list order.
        /// </summary>
        [Action("butAssignAll_Click:")]
        private void butAssignAll_Click(Foundation.NSObject sender)
        {
            this.HandleLicenseAssignation(AssignLicenseType.All);
        }

        /// <summary>
        /// Like Assign All but leaves out users already licensed for the same product.
        /// </summary>
        [Action("butAssignMissing_Click:")]
        private void butAssignMissing_Click(Foundation.NSObject sender)
        {
            this.HandleLicenseAssignation(AssignLicenseType.Missing);
        }

        /// <summary>
        /// Removes every user from the licence.
        /// </summary>
        [Action("butClearAll_Click:")]
        private void butClearAll_Click(Foundation.NSObject sender)
        {
            this.HandleLicenseAssignation(AssignLicenseType.Clear);
        }

        #endregion

        #region model

        /// <summary>
        /// Runs on a DataSourceId change; validates the current serial in Label mode so errors show
        /// inline rather than as a prompt.
        /// </summary>
        private void ModelValueChangedHandler(string changePath, NSObject changedObject, NSDictionary changeDictionary)
        {
            DataSourceLicense licenseKey = new DataSourceLicense
            {
                Serial = this.Model.Serial
            };

            this.IsValid = this.ValidateLicense(licenseKey, ValidationLicenseAction.Label);
            // The detail fields are only refilled for a new licence; an existing licence keeps
            // what AwakeFromNib set.
            if (this.IsValid && this.newLicense)
            {
                this.expirationMessage = Kernel.RegistrationService.GetExpirationLabel(this.Model.DataSourceLicense.License.ExpirationDate, this.Model.DataSourceLicense.IsSubscription);
                this.productName = this.Model.DataSourceLicense.ProductName.ToString();
                this.licenseDescription = this.Model.DataSourceLicense.LicenseDescription;
                this.IsActiveImage = (NSImage)this.Model.DataSourceLicense.GetStatusImage();

                this.errorMessage = string.Empty;

                // Refreshing here also rebuilds the table and baseline, so users whose serial
                // ValidateLicense just filled are shown again.
                this.RefreshUserList();

                // Writes the serial back to the text field so it shows the model's value.
                this.txtSerial.StringValue = this.Model.Serial;
            }
        }

        /// <summary>
        /// Returns true only when every check passes, reporting the first failure through the
        /// chosen action.
        /// </summary>
        private bool ValidateLicense(DataSourceLicense license, ValidationLicenseAction validationLicenseAction = ValidationLicenseAction.Prompt)
        {
            if (license == null)
            {
                return false;
            }

            if (!license.IsValid)
            {
                this.SetLicenseActionString(validationLicenseAction, MsgResources.LicenseIsNotValid);
                return false;
            }

            // Only RDM, RDPro, RCTools and RDMS are accepted; any other product name is refused.
            switch (license.License.ProductName)
            {
                case ProductLicense.ProductNames.RDM:
                    // An RDM licence is accepted only while the active data source is an
                    // RDMSConnectionDataSource.
                    if (!(DataSourceManager.DataSource is RDMSConnectionDataSource))
                    {
                        this.SetLicenseActionString(validationLicenseAction, MsgResources.LicenseNotSupportedOrNotValid);
                        return false;
                    }
                    break;
                case ProductLicense.ProductNames.RDPro:
                case ProductLicense.ProductNames.RCTools:
                case ProductLicense.ProductNames.RDMS:
                    break;
                default:
                    this.SetLicenseActionString(validationLicenseAction, MsgResources.LicenseNotSupportedOrNotValid);
                    return false;
            }

            // A free licence is refused even for an accepted product.
            if (license.License.IsFree)
            {
                this.SetLicenseActionString(validationLicenseAction, MsgResources.LicenseNotSupportedOrNotValid);
                return false;
            }
            // Expiry matters only for a new licence, and then only for a subscription; an expired
            // perpetual licence passes.
            if (this.newLicense)
            {
                if (license.IsExpired)
                {
                    if (license.IsSubscription)
                    {
                        this.SetLicenseActionString(validationLicenseAction, MsgResources.LicenseIsExpired);
                        return false;
                    }
                }
            }

            if (this.newLicense)
            {
                // Users with no serial get this licence's serial; this happens before the
                // duplicate check, so it is kept even if that check fails.
                this.ModifiedUsersList.Where(l => string.IsNullOrEmpty(l.Serial)).ForEach(a => a.Serial = license.Serial);
            }

            // A serial matching another stored licence with a different ID is a duplicate; the
            // licence being edited has the same ID, so it does not clash with itself.
            if (ConnectionManager.DataSourceSettings.Licenses.Any(l => l.Serial == license.Serial && l.ID != this.Model.DataSourceLicense.ID))
            {
                this.SetLicenseActionString(validationLicenseAction, MsgResources.LicenseAlreadyExists);
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Bulk actions behind the three assignment buttons.
        /// </summary>
        private enum AssignLicenseType
        {
            All,
            Missing,
            Clear,
        }

        /// <summary>
        /// Where validation messages go: a message box for Prompt, the inline errorMessage label
        /// for Label.
        /// </summary>
        private enum ValidationLicenseAction
        {
            Prompt,
            Label
        }
    }
}
