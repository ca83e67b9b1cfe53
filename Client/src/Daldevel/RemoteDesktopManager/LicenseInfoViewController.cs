/*
 * Drives a macOS dialog that shows one data source license and lets the user assign its seats to
 * users. Properties exported to Objective-C raise will/did change notifications so that bound
 * controls update. The users array controller is rebuilt from the _users list after each bulk
 * membership change. AwakeFromNib loads the users, snapshots their membership into _originalUsers
 * and starts watching the model's Serial. Later serial edits go through OnNotifyValueChange and
 * ValidateLicense and report errors in a label, OnBeforeOKClick repeats the checks with messages,
 * and ModifiedUsers yields the users whose membership differs from the snapshot.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client;
using Client.Scaffolds;
using ProductNames = Daldevel.RemoteDesktopManager.Business.ProductLicense.ProductNames;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LicenseInfoViewController")]
    public class LicenseInfoViewController : BaseViewController
    {
        /// <summary>
        /// Tab descriptors, each a dictionary with a "Title" string and a numeric "Type", 0 for the
        /// general tab and 1 for the users tab.
        /// </summary>
        private readonly NSDictionary[] _tabs;

        /// <summary>
        /// Membership per UserId captured once at load; ModifiedUsers compares the current flags
        /// against it.
        /// </summary>
        private readonly Dictionary<Guid, bool> _originalUsers;
        private readonly ISecurityManager _securityManager;
        private readonly DataSourceLicenseModel _model;
        private readonly int _defaultSelectedTabIndex;
        /// <summary>
        /// Entity list that every seat count is computed from; acUsers is refilled from it with
        /// fresh wrapper models.
        /// </summary>
        private readonly List<LicenseAssignmentEntity> _users;
        private string _assigned;
        private string _available;
        private string _errorMessage;
        private string _expirationMessage;
        private NSImage _isActiveImage;
        private bool _isValid;
        private string _licenseDescription;
        private bool _isNewLicense;
        private string _productName;
        private List<LicenseAssignmentEntityModel> _assignedUsers;

        /// <summary>
        /// Sets up the same tabs and empty collections as the initWithCoder constructor below, so
        /// the two must stay in step.
        /// </summary>
        public LicenseInfoViewController(IntPtr handle) : base(handle)
        {
            _tabs = new NSDictionary[]
            {
                NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbGeneral), new NSNumber(0) }, new NSObject[] { new NSString( "Title"), new NSString( "Type") } ),
                NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbUsers), new NSNumber(1) }, new NSObject[] { new NSString( "Title"), new NSString( "Type") } )
            };

            _originalUsers = new Dictionary<Guid, bool>();
            _users = new List<LicenseAssignmentEntity>();
            _errorMessage = string.Empty;
            _assignedUsers = new List<LicenseAssignmentEntityModel>();
        }

        [Export("initWithCoder:")]
        public LicenseInfoViewController(NSCoder coder) : base(coder)
        {
            _tabs = new NSDictionary[]
            {
                NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbGeneral), new NSNumber(0) }, new NSObject[] { new NSString( "Title"), new NSString( "Type") } ),
                NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbUsers), new NSNumber(1) }, new NSObject[] { new NSString( "Title"), new NSString( "Type") } )
            };

            _originalUsers = new Dictionary<Guid, bool>();
            _users = new List<LicenseAssignmentEntity>();
            _errorMessage = string.Empty;
            _assignedUsers = new List<LicenseAssignmentEntityModel>();
        }

        #region Properties

        /// <summary>
        /// WillChangeValue and DidChangeValue bracket the write so observers and bindings on the
        /// exported key see the new value; the other exported setters below follow the same
        /// pattern.
        /// </summary>
        [Export("isActiveImage")]
        public NSImage IsActiveImage
        {
            get => _isActiveImage;
            set
            {
                WillChangeValue("isActiveImage");
                _isActiveImage = value;
                DidChangeValue("isActiveImage");
            }
        }

        [Export("model")]
        public DataSourceLicenseModel Model => _model;

        /// <summary>
        /// Collects users whose IsMember flipped in either direction since the snapshot; users with
        /// no snapshot entry are skipped. E.g. snapshot {A: true, B: false} with both now false
        /// yields only A.
        /// </summary>
        public LicenseAssignmentEntity[] ModifiedUsers
        {
            get
            {
                var results = new List<LicenseAssignmentEntity>();

                foreach (var user in _users)
                {
                    if (_originalUsers.TryGetValue(user.UserId, out var value))
                    {
                        if (user.IsMember && !value)
                        {
                            results.Add(user);
                        }
                        else if (!user.IsMember && value)
                        {
                            results.Add(user);
                        }
                    }
                }

                return results.ToArray();
            }
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException if the loaded view is not a
        /// LicenseInfoView.
        /// </summary>
        public new LicenseInfoView View => (LicenseInfoView)base.View;

        [Export("isValid")]
        private bool IsValid
        {
            get => _isValid;
            set
            {
                WillChangeValue("isValid");
                _isValid = value;
                DidChangeValue("isValid");
            }
        }

        /// <summary>
        /// The getter recomputes the count from _users through GetAssignedCount, which also
        /// refreshes Available. A value passed to the setter is stored but never read back, so
        /// assigning this property mainly serves to raise the change notification.
        /// </summary>
        [Export("assigned")]
        private string Assigned
        {
            get => GetAssignedCount();
            set
            {
                WillChangeValue("assigned");
                _assigned = value;
                DidChangeValue("assigned");
            }
        }

        [Export("available")]
        private string Available
        {
            get => _available;
            set
            {
                WillChangeValue("available");
                _available = value;
                DidChangeValue("available");
            }
        }

        [Export("errorMessage")]
        private string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                WillChangeValue("errorMessage");
                _errorMessage = value;
                DidChangeValue("errorMessage");
            }
        }

        [Export("expirationMessage")]
        private string ExpirationMessage
        {
            get => _expirationMessage;
            set
            {
                WillChangeValue("expirationMessage");
                _expirationMessage = value;
                DidChangeValue("expirationMessage");
            }
        }

        [Export("licenseDescription")]
        private string LicenseDescriptionModel
        {
            get => _licenseDescription;
            set
            {
                WillChangeValue("licenseDescription");
                _licenseDescription = value;
                DidChangeValue("licenseDescription");
            }
        }

        /// <value>
        /// Selected when license is not registered
        /// </value>
        [Export("newLicense")]
        private bool IsNewLicense
        {
            get => _isNewLicense;
            set
            {
                WillChangeValue("newLicense");
                _isNewLicense = value;
                DidChangeValue("newLicense");
            }
        }

        [Export("productName")]
        private string ProductName
        {
            get => _productName;
            set
            {
                WillChangeValue("productName");
                _productName = value;
                DidChangeValue("productName");
            }
        }

        [Export("tabs")]
        NSDictionary[] Tabs => _tabs;

        #endregion

        #region Outlets

        [Outlet]
        AppKit.NSArrayController acTabs { get; set; }

        [Outlet]
        AppKit.NSArrayController acUsers { get; set; }

        [Outlet]
        HeaderView hvHeader { get; set; }

        [Outlet]
        AppKit.NSTabView tbsvLicense { get; set; }

        [Outlet]
        AppKit.NSTextField txtSerial { get; set; }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The users must be in _users before the snapshot loop and RefreshUserList below,
            // which both read it.
            _users.AddRange(_securityManager.GetLicenseUsers(Model.DataSourceLicense.Serial));

            acTabs.SelectionIndex = (nuint)_defaultSelectedTabIndex;
            hvHeader.Image = ImageResources.RibbonVaultLarge;
            hvHeader.Title = UIResources.gbLicense;

            // From here on, each change to the model's Serial re-runs validation through
            // OnNotifyValueChange.
            ObservingHandler.StartObserving(Model, nameof(DataSourceLicenseModel.Serial),
                NSKeyValueObservingOptions.New, OnNotifyValueChange);

            // A license that is not new is taken as valid at load, and only a new license gets an
            // editable serial field.
            IsValid = !IsNewLicense;
            txtSerial.Enabled = IsNewLicense;

            ProductName = IsValid ? Model.DataSourceLicense.ProductName.ToString() : string.Empty;
            LicenseDescriptionModel = IsValid ? Model.DataSourceLicense.LicenseDescription : string.Empty;
            IsActiveImage = IsValid ? Model.DataSourceLicense.GetStatusImage() : null;

            // The snapshot is taken before any assignment, so ModifiedUsers reports only changes
            // made in this dialog; Dictionary.Add throws ArgumentException if two users share a
            // UserId.
            foreach (var user in _users)
            {
                _originalUsers.Add(user.UserId, user.IsMember);
            }

            if (IsValid)
            {
                ExpirationMessage = Kernel.RegistrationService.GetExpirationLabel(
                    Model.DataSourceLicense.License.ExpirationDate,
                    Model.DataSourceLicense.IsSubscription);
            }
            else
            {
                ExpirationMessage = string.Empty;
            }

            RefreshUserList();
        }

        #region Overriden methods

        /// <summary>
        /// Each failed check returns false so the OK action does not proceed. The final
        /// ValidateLicense call uses its default Prompt mode, so its failures appear as a message
        /// rather than in the label.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (string.IsNullOrEmpty(Model.Serial))
            {
                UIManager.ShowErrorMessage(MsgResources.TheSerialIsRequired);
                return false;
            }

            if (!Model.IsValid) { return false; }

            if (IsNewLicense)
            {
                // An expired subscription is rejected here without a message when the license is
                // new; an expired non-subscription license goes on to the remaining checks.
                if (Model.IsExpired)
                {
                    if (Model.IsSubscription) { return false; }
                }
            }

            // The license to check is built from the entered serial alone rather than taken from
            // the loaded model.
            var license = new DataSourceLicense()
            {
                Serial = Model.Serial
            };

            if (!ValidateLicense(license))
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Clears the controller and adds a new wrapper model per user, then observes IsMember on
        /// each arranged wrapper so single membership changes reach OnUserMembershipChanged.
        /// Setting Assigned at the end recomputes both the assigned and available counts.
        /// </summary>
        public void RefreshUserList()
        {
            acUsers.Clear();
            foreach (var user in _users)
            {
                acUsers.AddObject(new LicenseAssignmentEntityModel(user));
            }

            foreach (var item in acUsers.ArrangedObjects())
            {
                if (item is LicenseAssignmentEntityModel consumer)
                {
                    ObservingHandler.StartObserving(consumer, nameof(LicenseAssignmentEntityModel.IsMember),
                        NSKeyValueObservingOptions.New, OnUserMembershipChanged);
                }
            }

            Assigned = GetAssignedCount();
        }

        private void AssignLicense(AssignLicenseType type)
        {
            // Despite its name this is the number of seats still free: license Count minus current
            // members. E.g. Count 5 with 3 members gives 2.
            var assignedCount = Model.DataSourceLicense.Count - _users.Count(c => c.IsMember);

            switch (type)
            {
                case AssignLicenseType.All:
                    if (Model.DataSourceLicense.IsInfinit)
                    {
                        _users.ForEach(l => l.IsMember = true);
                    }
                    else
                    {
                        // ToArray fixes the candidate set before any flag changes. The
                        // post-decrement hands out the free seats in list order: with 2 free seats
                        // and 4 non-members, the first two become members (2>0, 1>0) and the rest
                        // stay out (0>0, -1>0).
                        _users.Where(c => !c.IsMember).ToArray().ForEach(l => 
                        {
                            l.IsMember = assignedCount-- > 0;
                        });
                    }
                    break;
                case AssignLicenseType.Missing:
                    if (Model.DataSourceLicense.IsInfinit)
                    {
                        // Missing works like All but also skips users who already hold an active
                        // license for the same product; with an unlimited license every such user
                        // is added.
                        _users.Where(c => !c.IsMember && !c.HasActiveLicenseForSameProduct)
                        .ToArray().ForEach(l => l.IsMember = true);
                    }
                    else
                    {
                        _users.Where(c => !c.IsMember && !c.HasActiveLicenseForSameProduct)
                        .ToArray().ForEach(l => 
                        {
                            l.IsMember = assignedCount-- > 0;
                        });
                    }                    
                    break;
                case AssignLicenseType.Clear:
                    // Clear removes every user regardless of seat limits.
                    _users.ForEach(l => l.IsMember = false);
                    break;
            }

            // The rebuild shows the new flags and attaches observers to the new wrapper models.
            RefreshUserList();
        }

        #region Actions

        [Action("butAssignAll_Click:")]
        void butAssignAll_Click(NSObject sender)
        {
            AssignLicense(AssignLicenseType.All);
        }

        [Action("butAssignMissing_Click:")]
        void butAssignMissing_Click(NSObject sender)
        {
            AssignLicense(AssignLicenseType.Missing);
        }

        [Action("butClearAll_Click:")]
        void butClearAll_Click(NSObject sender)
        {
            AssignLicense(AssignLicenseType.Clear);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Prompt shows a validation message; Label puts the text into the bound errorMessage; any
        /// other value does nothing.
        /// </summary>
        void HandleOutput(ValidationLicenseAction validationLicenseAction, string outputMessage)
        {
            switch (validationLicenseAction)
            {
                case ValidationLicenseAction.Prompt:
                    UIManager.ShowValidationMessage(outputMessage);
                    return;
                case ValidationLicenseAction.Label:
                    ErrorMessage = outputMessage;
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Enforces the seat limit when one membership flag changes. The limit is checked only for
        /// a non-infinite license and only while the tab controller has a selection. When a user
        /// has just been made a member and members now outnumber Count, that user is switched back;
        /// e.g. Count 3 with 4 members reverts the fourth. Otherwise the counts are refreshed.
        /// </summary>
        void OnUserMembershipChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            if (!Model.IsInfinit
                && acTabs.SelectedObjects != null
                && acTabs.SelectedObjects.Length > 0)
            {
                var consumer = ofObject as LicenseAssignmentEntityModel;

                if (consumer.IsMember)
                {
                    if (Model.DataSourceLicense.Count < _users.Count(c => c.IsMember) && consumer != null)
                    {
                        // The revert is scheduled after a short delay through ThreadManager
                        // instead of being set inline, so it runs after this notification has
                        // returned. The revert fires this handler again with IsMember false, and
                        // that pass updates Assigned, which is why this pass returns early.
                        Task.Delay(5).ContinueWith(t =>
                        {
                            ThreadManager.Invoke(() => consumer.IsMember = false, false, false);
                        });
                        return;
                    }
                }
            }

            Assigned = GetAssignedCount();
        }

        /// <summary>
        /// Counts members and, as a side effect, sets Available: the license description for an
        /// infinite license, else the free seat count. E.g. Count 10 with 4 members sets Available
        /// to "6" and returns "4".
        /// </summary>
        string GetAssignedCount()
        {
            var count = _users.Count(c => c.IsMember);

            if (Model.DataSourceLicense.IsInfinit)
            {
                Available = Model.DataSourceLicense.LicenseDescription;
            }
            else
            {
                Available = (Model.DataSourceLicense.Count - count).ToString();
            }

            return count.ToString();
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, reporting it through
        /// HandleOutput in the requested mode. The checks are: overall validity, a supported
        /// product name, not free, not an expired subscription when new, and not already used by
        /// another license in the data source settings.
        /// </summary>
        bool ValidateLicense(DataSourceLicense license, ValidationLicenseAction validationLicenseAction = ValidationLicenseAction.Prompt)
        {
            if (license == null) return false;

            if (!license.IsValid)
            {
                HandleOutput(validationLicenseAction, MsgResources.LicenseIsNotValid);
                return false;
            }

            switch (license.License.ProductName)
            {
                // A BRAROVAN license is accepted only when the current data source is an
                // RDMSConnectionDataSource.
                case ProductNames.BRAROVAN:

                    if (DataSourceManager.DataSource is RDMSConnectionDataSource)
                    {
                        break;
                    }
                    else
                    {
                        HandleOutput(validationLicenseAction, MsgResources.LicenseNotSupportedOrNotValid);
                        return false;
                    }
                case ProductNames.RDMFree:
                case ProductNames.RDMProfessional:
                case ProductNames.RDMEnterprise:
                    break;
                default:
                    HandleOutput(validationLicenseAction, MsgResources.LicenseNotSupportedOrNotValid);
                    return false;
            }

            // A free license is refused even when its product name passed the switch above.
            if (license.License.IsFree)
            {
                HandleOutput(validationLicenseAction, MsgResources.LicenseNotSupportedOrNotValid);
                return false;
            }

            if (IsNewLicense)
            {
                if (license.IsExpired)
                {
                    if (license.IsSubscription)
                    {
                        HandleOutput(validationLicenseAction, MsgResources.LicenseIsExpired);
                        return false;
                    }
                }
            }

            if (IsNewLicense)
            {
                // For a new license, users without a serial are given this serial; users that
                // already have one keep theirs.
                _users.Where(a => string.IsNullOrEmpty(a.Serial)).ForEach(a => a.Serial = license.Serial);
            }

            // The match excludes the license with the current model's ID, so the license being
            // edited does not count as a duplicate of itself.
            if (ConnectionManager.DataSourceSettings.Licenses.Any(ca => ca.Serial == license.Serial && ca.ID != Model.DataSourceLicense.ID))
            {
                HandleOutput(validationLicenseAction, MsgResources.LicenseAlreadyExists);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on each change to the model's Serial and revalidates it in Label mode, so errors
        /// show inline instead of as a message on every edit.
        /// </summary>
        void OnNotifyValueChange(string keyPath, NSObject ofObject, NSDictionary change)
        {
            var license = new DataSourceLicense()
            {
                Serial = Model.Serial
            };

            IsValid = ValidateLicense(license, ValidationLicenseAction.Label);

            if (IsValid)
            {
                // Display fields are refreshed only for a new license; for an existing one only
                // IsValid changes. When validation fails, ErrorMessage keeps the text set through
                // HandleOutput until a later serial passes.
                if (IsNewLicense)
                {
                    ExpirationMessage = Kernel.RegistrationService.GetExpirationLabel(
                            Model.DataSourceLicense.License.ExpirationDate,
                            Model.DataSourceLicense.IsSubscription);

                    ProductName = Model.DataSourceLicense.ProductName.ToString();
                    LicenseDescriptionModel = Model.DataSourceLicense.LicenseDescription;
                    IsActiveImage = Model.DataSourceLicense.GetStatusImage();
                    ErrorMessage = string.Empty;
                    RefreshUserList();
                    // Writes the model's serial back into the field so the text shown matches what
                    // was validated.
                    this.txtSerial.StringValue = Model.Serial;
                }
            }
        }

        /// <summary>
        /// Disposes each outlet and nulls it; the null checks let the method run again without
        /// disposing an outlet twice.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acTabs != null)
            {
                acTabs.Dispose();
                acTabs = null;
            }

            if (acUsers != null)
            {
                acUsers.Dispose();
                acUsers = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (tbsvLicense != null)
            {
                tbsvLicense.Dispose();
                tbsvLicense = null;
            }

            if (txtSerial != null)
            {
                txtSerial.Dispose();
                txtSerial = null;
            }
        }
        #endregion    

        /// <summary>
        /// Selects how AssignLicense changes memberships: All fills free seats, Missing fills free
        /// seats for users lacking the product, and Clear removes every user.
        /// </summary>
        private enum AssignLicenseType
        {
            All = 0,
            Missing = 1,
            Clear = 2,
        }

        /// <summary>
        /// Chooses how ValidateLicense failures are reported through HandleOutput: as a message or
        /// in the error label.
        /// </summary>
        private enum ValidationLicenseAction
        {
            Prompt = 0,
            Label = 1,
        }
    }
}
