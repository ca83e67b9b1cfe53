/*
 * A GTK grid lets the user choose which users hold a license. The constructor loads the license's
 * users sorted by name, pairs each primary linked account with its partner, records every user's
 * starting IsMember value, and fills storeUsers with one row per user. The toggle handler and the
 * three bulk buttons change IsMember on the entity stored in each row, write the assigned column,
 * and then recompute the count labels. ModifiedUsers compares current membership with the recorded
 * start values, and ValidateData sets serials on new assignments and can ask for confirmation
 * before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Client.Helpers;
using Client.Interfaces;
using Client.Utils;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data.Enums;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

using Gdk;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using ContextMenu = Daldevel.RemoteDesktopManager.ContextMenu;

namespace Client.Views.Management.License
{
    public class LicenseAssignUserSettingsView : Grid, IOptionChangeAware
    {
        [Builder.Object] Label lblAvailable;
        [Builder.Object] Label lblAssigned;
        [Builder.Object] Button butAssignAll;
        [Builder.Object] Button butAssignMissing;
        [Builder.Object] Button butClearAll;
        [Builder.Object] TreeView tvUsersList;
        [Builder.Object] ListStore storeUsers;

        private readonly DataSourceLicense license;
        private readonly BaseConnectionDataSource datasource;
        /// <summary>
        /// Each user's IsMember as it was at load time, keyed by UserId; ModifiedUsers compares
        /// against it.
        /// </summary>
        private readonly Dictionary<Guid, bool> cleanUsersIsMemberValues = new Dictionary<Guid, bool>();
        /// <summary>
        /// Maps each primary linked account to its partner account; it is filled once by
        /// IntializeLinkedUsers.
        /// </summary>
        private readonly Dictionary<LicenseAssignmentEntity, LicenseAssignmentEntity> linkedAccounts = new Dictionary<LicenseAssignmentEntity, LicenseAssignmentEntity>();

        private enum ValidationLicenseAction
        {
            Prompt,
            Label,
        }

        /// <summary>
        /// Row columns follow the AppendValues order in the constructor: name, description, admin
        /// icon, HasActiveLicenseForSameProduct, IsMember (4), entity (5), linked account name.
        /// </summary>
        private const int MODEL_ASSIGNED_COLUMN_ID = 4;
        private const int MODEL_ITEM_COLUMN_ID = 5;

        /// <summary>
        /// Creates a fresh builder and passes it to the private constructor.
        /// </summary>
        public LicenseAssignUserSettingsView(BaseConnectionDataSource dataSource, DataSourceLicense license, LicenseEditMethod licenseEditMethod = LicenseEditMethod.None) : this(dataSource, license, BuilderHelper.CreateBuilder(), licenseEditMethod)
        {
        }

        enum AssignLicenseType
        {
            All = 0,
            Missing,
            Clear,
        };

        LicenseAssignUserSettingsView(BaseConnectionDataSource dataSource, DataSourceLicense license, Builder builder, LicenseEditMethod licenseEditMethod = LicenseEditMethod.None) : base(builder.GetRawOwnedObject(nameof(LicenseAssignUserSettingsView)))
        {
            // Binds the [Builder.Object] fields, so it must run before storeUsers or the labels
            // are used.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.license = license;
            this.datasource = dataSource;

            var licenseUsers = dataSource.Context.User.GetLicenseUsers(this.license.Serial).OrderBy(e => e.Name).ToArray();
            // Runs before the rows are built, so each partner already carries its primary's
            // IsMember and HasActiveLicenseForSameProduct values when they are recorded and shown.
            IntializeLinkedUsers(licenseUsers);

            foreach (var licenseAssignment in licenseUsers)
            {
                linkedAccounts.TryGetValue(licenseAssignment, out var linkedAccount);

                if (linkedAccount == null)
                {
                    // A partner is a value, not a key, so this lookup returns its primary. For a
                    // primary A linked to B, A's row shows "B" and B's row shows "A"; an unlinked
                    // user shows an empty string.
                    linkedAccount = linkedAccounts.FirstOrDefault(pair => pair.Key == licenseAssignment || pair.Value == licenseAssignment).Key;
                }

                var linkedAccountName = linkedAccount == null ? string.Empty : linkedAccount.Name;

                // Dictionary.Add throws if two users share a UserId.
                cleanUsersIsMemberValues.Add(licenseAssignment.UserId, licenseAssignment.IsMember);

                storeUsers.AppendValues(licenseAssignment.Name
                    , licenseAssignment.Description
                    , licenseAssignment.IsAdministrator ? ImageResources.StatusSuccessSmall.ToPixbuf() : null
                    , licenseAssignment.HasActiveLicenseForSameProduct
                    , licenseAssignment.IsMember
                    , licenseAssignment
                    , linkedAccountName
                    );
            }

            UpdateCounts();
        }

        /// <summary>
        /// Lists rows whose IsMember differs from the load-time value. Only unlinked users and
        /// primaries are listed, so a toggled primary A and its partner B produce just A.
        /// </summary>
        public LicenseAssignmentEntity[] ModifiedUsers
        {
            get
            {
                List<LicenseAssignmentEntity> result = new List<LicenseAssignmentEntity>();

                storeUsers.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
                {
                    LicenseAssignmentEntity licenseAssignmentEntity = (LicenseAssignmentEntity)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);

                    if (cleanUsersIsMemberValues.TryGetValue(licenseAssignmentEntity.UserId, out bool isMember) && licenseAssignmentEntity.IsMember != isMember)
                    {
                        if (licenseAssignmentEntity.LinkedUserId == null || licenseAssignmentEntity.IsPrimaryLinkedAccountID)
                            result.Add(licenseAssignmentEntity);
                    }
                    // Returning false keeps Foreach visiting the remaining rows.
                    return false;
                });

                return result.ToArray();
            }
        }

        /// <summary>
        /// Only a change of the module-validation option to false recomputes the counts; other
        /// options are ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            if (optionName == nameof(DataSourceLicense.IsNewValidatedLicenseModule) && option is bool moduleValidated)
            {
                if (!moduleValidated)
                    UpdateCounts();
            }
        }

        /// <summary>
        /// Returns false for a missing license or blank serial, or when the user declines the
        /// no-assignment warning.
        /// </summary>
        public bool ValidateData(DataSourceLicense license, bool isNew)
        {
            if (license == null || string.IsNullOrWhiteSpace(license.Serial))
            {
                return false;
            }

            if (isNew) //update newly added license assignment with license serial
            {
                storeUsers.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
                {
                    LicenseAssignmentEntity licenseAssignment = (LicenseAssignmentEntity)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);

                    if (string.IsNullOrEmpty(licenseAssignment.Serial))
                    {
                        // Only entities without a serial get the passed license's serial; existing
                        // serials are kept.
                        licenseAssignment.Serial = license.Serial;
                    }
                    return false;
                });
            }

            List<LicenseAssignmentEntity> listUsers = new List<LicenseAssignmentEntity>();
            storeUsers.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
            {
                LicenseAssignmentEntity licenseAssignmentEntity = model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as LicenseAssignmentEntity;

                listUsers.Add(licenseAssignmentEntity);

                return false;
            });

            // This check reads the view's own license field, not the parameter, so the warning
            // depends on the license the view was built with.
            if (!this.license.IsModule && datasource.Security.IsUserSupported && !listUsers.Any(u => u.IsAssigned()))
            {
                System.Windows.Forms.DialogResult result = UIManager.ShowYesNoWarningMessage(MsgResources.YouDidntAssignTheLicenseToAnyUserDoYouWantToProceedAnyway);
                if (result != System.Windows.Forms.DialogResult.Yes)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For each primary whose partner is in the list, records the pair and copies the primary's
        /// membership and active-license flags onto the partner. A primary whose partner is absent
        /// is left unpaired.
        /// </summary>
        void IntializeLinkedUsers(LicenseAssignmentEntity[] users)
        {
            foreach (var user in users.Where(u => u.IsPrimaryLinkedAccountID))
            {
                var linkedUser = users.FirstOrDefault(u => u.UserId == user.LinkedUserId);

                if (linkedUser != null)
                {
                    linkedAccounts.Add(user, linkedUser);
                    linkedUser.IsMember = user.IsMember;
                    linkedUser.HasActiveLicenseForSameProduct = user.HasActiveLicenseForSameProduct;
                }
            }
        }

        /// <summary>
        /// Copies IsMember and HasActiveLicenseForSameProduct from the given user to the entity in
        /// its partner's row. It returns quietly when the user has no link or the partner row is
        /// absent.
        /// </summary>
        void SynchronizeLinkedAccountChange(LicenseAssignmentEntity user)
        {
            if (user?.LinkedUserId == null)
                return;

            var linkedLicenseAssign = storeUsers.FirstOrDefault<LicenseAssignmentEntity>(u => u.UserId == user.LinkedUserId, MODEL_ITEM_COLUMN_ID);

            if (linkedLicenseAssign == null)
                return;

            linkedLicenseAssign.IsMember = user.IsMember;
            linkedLicenseAssign.HasActiveLicenseForSameProduct = user.HasActiveLicenseForSameProduct;
        }

        /// <summary>
        /// Only Prompt shows a message; Label does nothing here.
        /// </summary>
        void ProcessErrorMessage(ValidationLicenseAction action, string error)
        {
            if (action == ValidationLicenseAction.Prompt)
            {
                UIManager.ShowValidationMessage(error);
            }
        }

        void AssignLicense(AssignLicenseType type)
        {
            switch (type)
            {
                case AssignLicenseType.All:
                    {
                        // Partners of already assigned users are synchronized first, and then
                        // every row's entity is set to member.
                        var assignedUser = tvUsersList.GetValues<LicenseAssignmentEntity>(MODEL_ITEM_COLUMN_ID).Where(u => u.IsAssigned()).ToArray();
                        foreach (var u in assignedUser)
                        {
                            SynchronizeLinkedAccountChange(u);
                        }

                        tvUsersList.ForEachItem<LicenseAssignmentEntity>(u => u.IsMember = true, storeUsers, MODEL_ITEM_COLUMN_ID);
                        break;
                    }
                case AssignLicenseType.Missing:
                    // Sets IsMember only on users who are not members and hold no active license
                    // for the same product, as selected by the last lambda.
                    tvUsersList.ForEachItem<LicenseAssignmentEntity>(u =>
                    {
                        if (u.NotMember())
                            u.IsMember = true;
                    },
                    storeUsers, MODEL_ITEM_COLUMN_ID, u => !u.IsMember && !u.HasActiveLicenseForSameProduct);
                    break;
                case AssignLicenseType.Clear:
                    // Clears membership on every row, including linked partners.
                    tvUsersList.ForEachItem<LicenseAssignmentEntity>(u => u.IsMember = false, storeUsers, MODEL_ITEM_COLUMN_ID);
                    break;
            }
            // Counts are refreshed after every bulk action.
            UpdateCounts();
        }

        void UpdateCounts()
        {
            // The assigned count comes from IsAssigned on each row's entity, not from the toggle
            // column.
            var countIsMember = this.storeUsers.Where<LicenseAssignmentEntity>(u => u.IsAssigned(), MODEL_ITEM_COLUMN_ID).Length;
            this.lblAssigned.Text = $"{UIResources.lblAssigned}: {countIsMember}";
            // For example, Count 10 with 3 assigned shows "Available: 7". Unlimited licenses show
            // their description instead of a number.
            this.lblAvailable.Text = this.license.IsUnlimited ? this.license.LicenseDescription : $"{UIResources.lblAvailable}: {this.license.Count - countIsMember}";
        }

        void OnAssignAll(object sender, EventArgs args)
        {
            AssignLicense(AssignLicenseType.All);
        }

        void OnAssignMissing(object sender, EventArgs args)
        {
            AssignLicense(AssignLicenseType.Missing);
        }

        void OnClearAll(object sender, EventArgs args)
        {
            AssignLicense(AssignLicenseType.Clear);
        }

        /// <summary>
        /// Flips the clicked user's membership and keeps a linked partner's row in step, enforcing
        /// MaximumUsers only when it would add an assignment.
        /// </summary>
        void OnToggleAssign(object sender, ToggledArgs args)
        {
            // The toggled cell's path string is resolved to a row; an unknown path is ignored.
            if (this.storeUsers.GetIterFromString(out TreeIter iter, args.Path) == false)
                return;

            var clickedValue = this.storeUsers.GetValue(iter, MODEL_ITEM_COLUMN_ID);

            if (!(clickedValue is LicenseAssignmentEntity assignment))
                return;

            // Counts rows whose entity reports IsAssigned before the click changes anything.
            var memberCount = 0;
            this.storeUsers.Foreach(((model, path, iter) =>
            {
                if (((LicenseAssignmentEntity)model.GetValue(iter, MODEL_ITEM_COLUMN_ID)).IsAssigned())
                    ++memberCount;
                return false;
            }));


            // Validate license count
            // validate reach maximum user only if license is not an unlimited one
            if (!assignment.IsAssigned() && !this.license.IsUnlimited)
            {
                // The limit counts rows already assigned, so with MaximumUsers 5 and 5 assigned,
                // assigning one more user is refused.
                if (this.license.MaximumUsers <= memberCount)
                {
                    // can be a linked users account
                    if (assignment.LinkedUserId != null)
                    {
                        // At the limit, a linked user is still flipped together with its partner,
                        // and both rows are redrawn.
                        var account = storeUsers.FirstOrDefault<LicenseAssignmentEntity>(u => u.UserId == assignment.LinkedUserId, MODEL_ITEM_COLUMN_ID); 

                        var accountIter = storeUsers.GetIterFromValue(account, MODEL_ITEM_COLUMN_ID);

                        // If the partner row is not found, the click changes nothing.
                        if (accountIter.Equals(TreeIter.Zero))
                            return;

                        account.IsMember = assignment.IsMember = !assignment.IsMember;

                        // Update UI
                        storeUsers.SetValue(accountIter, MODEL_ASSIGNED_COLUMN_ID, assignment.IsMember);
                        storeUsers.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, account.IsMember);
                        UpdateCounts();
                    }

                    // At the limit, an unlinked user is not changed at all.
                    return;
                }
            }
           
            // Update Business Logic
            assignment.IsMember = !assignment.IsMember;         
            
            // can be a linked users account
            if (assignment.LinkedUserId != null)
            {
                // The partner is looked up by LinkedUserId among the rows' entities and then
                // located as a row iterator.
                var account = storeUsers.FirstOrDefault<LicenseAssignmentEntity>(u => u.UserId == assignment.LinkedUserId, MODEL_ITEM_COLUMN_ID);

                var accountIter = storeUsers.GetIterFromValue(account, MODEL_ITEM_COLUMN_ID);

                // A missing partner row redraws only this user's row and updates the counts.
                if (accountIter.Equals(TreeIter.Zero))
                {
                    storeUsers.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, assignment.IsMember);
                    UpdateCounts();
                    return;
                }

                // Both accounts end with the same membership value.
                account.IsMember = assignment.IsMember;

                // Update UI
                storeUsers.SetValue(accountIter, MODEL_ASSIGNED_COLUMN_ID, assignment.IsMember);
                storeUsers.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, account.IsMember);
            }
            else
            {
                this.storeUsers.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, assignment.IsMember);
            }
            // Counts are refreshed after either path.
            UpdateCounts();
        }
    }
}
