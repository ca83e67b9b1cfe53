/*
 * Drives the security page of the connection editor, where the user sets permissions,
 * security-group inheritance, checkout and time-based rules, password complexity and the
 * pwned-password policy. AwakeFromNib does the setup in order: it removes tabs that do not apply,
 * binds the permission editors, embeds the sub-permission controller, fills the security-group
 * list, copies the default and inherited complexity into the model, and registers key-value
 * observers. The observers and the exported properties keep the bound labels and enabled states in
 * step with the ConnectionModel. When the user clicks OK, OnBeforeOKClick validates the main
 * password, the permission editors and the child controller, and only then writes their changes.
 * Password validation runs in a fixed order: forbidden-password list, then complexity (which may
 * ask the user whether to save anyway), then the pwned check.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Linq;
    using AppKit;
    using Foundation;
    using Core.Graphics;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Managers;
    using CredentialInfo = global::RemoteDesktopManager.AddOn.CredentialInfo;

    [Register("ConnectionSecurityViewController")]
    public partial class ConnectionSecurityViewController : ConnectionModelViewController
    {
        /// <summary>
        /// A connection or data entry whose credential ID equals this fixed value skips the
        /// complexity check entirely, as the first test in CanSaveWithPasswordComplexity shows.
        /// </summary>
        const string NoComplexityCheckCredentialConnectionID = "00000000-0000-0000-0000-000000000002";

        /// <summary>
        /// These three fields cache the display strings for the inherited-value labels. Each is
        /// null until its getter or a Set*Value method first fills it. They are only written
        /// through the Change*Value methods, so the key-value notifications always fire.
        /// </summary>
        string _inheritedPasswordTemplateValue;
        string _inheritedPasswordUsageValue;
        string _inheritedPwnedPasswordValue;
        /// <summary>
        /// This child controller is created in AwakeFromNib and must exist before OnBeforeOKClick,
        /// which validates it and saves it.
        /// </summary>
        ConnectionPermissionViewController connectionPermissionViewController;

        public ConnectionSecurityViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionSecurityViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionSecurityViewController(ConnectionEditMode connectionEditMode) : base("ConnectionSecurityView")
        {
            this.ConnectionEditMode = connectionEditMode;
            // Only ReadOnly mode makes the page non-editable. LoadPermissionEditorView binds
            // IsEditable to each permission editor's "enabled" binding.
            IsEditable = this.ConnectionEditMode != ConnectionEditMode.ReadOnly;
        }

        /// <summary>
        /// Exported for Cocoa bindings and bound to the permission editors' "editable". When
        /// ConnectionModel is null, null is passed on to the service.
        /// </summary>
        [Export("canEditSecurity")]
        public bool CanEditSecurity => Kernel.SecurityRoleService.CanEditSecurity(ConnectionModel?.Connection);

        [Export("canViewPassword")]
        public bool CanViewPassword => SecurityRoleManager.CanViewPassword(ConnectionModel?.Connection);

        [Export("disablePasswordVariable")]
        public bool DisablePasswordVariable => Kernel.ConnectionService.DataSourceSettings.DisablePasswordVariable;

        /// <summary>
        /// The day-name properties expose localized strings under exported keys so the time-based
        /// usage controls in the nib can bind to them.
        /// </summary>
        [Export("friday")]
        public string Friday => Daldevel.RemoteDesktopManager.Properties.BusinessResources.Days_Friday;

        /// <summary>
        /// This backing field is written only through the property setter below, which wraps the
        /// change in WillChangeValue/DidChangeValue so that bound controls refresh.
        /// UpdateCanChangePermissions recomputes it.
        /// </summary>
        bool canChangeAllowOffline;
        [Export("canChangeAllowOffline")]
        public bool CanChangeAllowOffline
        {
            get
            {
                return canChangeAllowOffline;
            }
            set
            {
                WillChangeValue("canChangeAllowOffline");
                canChangeAllowOffline = value;
                DidChangeValue("canChangeAllowOffline");
            }
        }

        /// <summary>
        /// Recomputed by UpdateCanChangePermissions. It is false exactly when the effective
        /// checkout mode is Prompt.
        /// </summary>
        bool canChangeCheckOutCommentMode;
        [Export("canChangeCheckOutCommentMode")]
        public bool CanChangeCheckOutCommentMode
        {
            get
            {
                return canChangeCheckOutCommentMode;
            }
            set
            {
                WillChangeValue("canChangeCheckOutCommentMode");
                canChangeCheckOutCommentMode = value;
                DidChangeValue("canChangeCheckOutCommentMode");
            }
        }

        /// <summary>
        /// Hands the model's Security object to bindings as an NSObject. It returns null while
        /// there is no model or connection, so bindings resolve to nothing instead of throwing.
        /// </summary>
        [Export("checkoutSettings")]
        NSObject CheckoutSettings
        {
            get
            {
                if (ConnectionModel == null || ConnectionModel.Connection == null)
                {
                    return null;
                }

                return ConnectionModel.Security;
            }
        }

        /// <summary>
        /// True when the time-based hours setting is Custom. It is set from
        /// UpdateCanChangePermissions each time the hours observer fires.
        /// </summary>
        bool isCustomTimeOfDay;
        [Export("isCustomTimeOfDay")]
        public bool IsCustomTimeOfDay
        {
            get
            {
                return isCustomTimeOfDay;
            }
            set
            {
                WillChangeValue("isCustomTimeOfDay");
                isCustomTimeOfDay = value;
                DidChangeValue("isCustomTimeOfDay");
            }
        }

        /// <summary>
        /// True when the time-based days setting is Custom. It is kept in step the same way as
        /// isCustomTimeOfDay.
        /// </summary>
        bool isCustomTimeOfWeek;
        [Export("isCustomTimeOfWeek")]
        public bool IsCustomTimeOfWeek
        {
            get
            {
                return isCustomTimeOfWeek;
            }
            set
            {
                WillChangeValue("isCustomTimeOfWeek");
                isCustomTimeOfWeek = value;
                DidChangeValue("isCustomTimeOfWeek");
            }
        }

        /// <summary>
        /// Set from the constructor according to ConnectionEditMode. The setter raises key-value
        /// notifications for the "isEditable" binding.
        /// </summary>
        bool isEditable;
        [Export("isEditable")]
        public bool IsEditable
        {
            get
            {
                return isEditable;
            }
            set
            {
                WillChangeValue("isEditable");
                isEditable = value;
                DidChangeValue("isEditable");
            }
        }

        [Export("monday")]
        public string Monday => Daldevel.RemoteDesktopManager.Properties.BusinessResources.Days_Monday;

        [Export("saturday")]
        public string Saturday => Daldevel.RemoteDesktopManager.Properties.BusinessResources.Days_Saturday;

        [Export("sunday")]
        public string Sunday => Daldevel.RemoteDesktopManager.Properties.BusinessResources.Days_Sunday;

        /// <summary>
        /// Feeds the time-based section height. UpdateCanChangePermissions sets the constraint to
        /// 150 when this is true and to 0 when it is false.
        /// </summary>
        [Export("supportTimeBasedUsage")]
        public bool SupportTimeBasedUsage => Kernel.DataSourceService.DataSource.SupportTimeBasedAccess;

        [Export("thursday")]
        public string Thursday => Daldevel.RemoteDesktopManager.Properties.BusinessResources.Days_Thursday;

        [Export("tuesday")]
        public string Tuesday => Daldevel.RemoteDesktopManager.Properties.BusinessResources.Days_Tuesday;

        /// <summary>
        /// Narrows the base View to the concrete view type loaded from the "ConnectionSecurityView"
        /// nib.
        /// </summary>
        public new ConnectionSecurityView View => (ConnectionSecurityView)base.View;

        [Export("wednesday")]
        public string Wednesday => Daldevel.RemoteDesktopManager.Properties.BusinessResources.Days_Wednesday;

        /// <summary>
        /// Gives the connection's own checkout mode unless it is Default, in which case it falls
        /// back to the root connection's mode. Without a model or connection it yields Default.
        /// </summary>
        CheckOutMode CheckOutMode
        {
            get
            {
                if (ConnectionModel == null || ConnectionModel.Connection == null)
                    return CheckOutMode.Default;

                if (ConnectionModel.Security.SecurityConnection.CheckOutMode != CheckOutMode.Default)
                    return ConnectionModel.Security.SecurityConnection.CheckOutMode;

                return Kernel.RootConnectionService.RootConnection.Security.CheckOutMode;
            }
        }

        /// <summary>
        /// This is a fixed value. CanSaveWithPasswordComplexity and the template label resolution
        /// pass it to PasswordComplexityManager.
        /// </summary>
        private CredentialInheritedMode CredentialInheritedMode => CredentialInheritedMode.Default;


        ConnectionEditMode ConnectionEditMode { get; set; }

        /// <summary>
        /// The getter is lazy: on the first read it computes the label from the current complexity
        /// ID. SetInheritedPasswordTemplateValue first stores string.Empty, so after one call the
        /// field is never null again. Later updates arrive only through the PasswordComplexityId
        /// observer.
        /// </summary>
        [Export("inheritedPasswordTemplateValue")]
        string InheritedPasswordTemplateValue
        {
            get
            {
                if (_inheritedPasswordTemplateValue == null)
                {
                    SetInheritedPasswordTemplateValue(ConnectionModel.Security.PasswordComplexityId);
                }
                return _inheritedPasswordTemplateValue;
            }
        }

        /// <summary>
        /// This works the same lazy way as the template label, but it is driven by
        /// PasswordComplexityUsageOverride.
        /// </summary>
        [Export("inheritedPasswordUsageValue")]
        string InheritedPasswordUsageValue
        {
            get
            {
                if (_inheritedPasswordUsageValue == null)
                {
                    SetInheritedPasswordUsageValue(ConnectionModel.Security.SecurityConnection.PasswordComplexityUsageOverride);
                }
                return _inheritedPasswordUsageValue;
            }
        }

        /// <summary>
        /// This is the only place the pwned label is first filled, since AwakeFromNib does not
        /// prime it. Later changes come from the observer on the connection's own
        /// PasswordPwnedUsage.
        /// </summary>
        [Export("inheritedPwnedPasswordValue")]
        string InheritedPwnedPasswordValue
        {
            get
            {
                if (_inheritedPwnedPasswordValue == null)
                {
                    SetInheritedPwnedPasswordValue(ConnectionModel.Security.SecurityConnection.PasswordPwnedUsage);
                }
                return _inheritedPwnedPasswordValue;
            }
        }

        /// <summary>
        /// True only when a connection exists and its type is Root. It decides which permission
        /// sub-tab stays and how checkout mode is interpreted in UpdateCanChangePermissions.
        /// </summary>
        [Export("isConnectionRoot")]
        bool IsConnectionRoot => ConnectionModel?.Connection != null && ConnectionModel.Connection.ConnectionType == ConnectionType.Root;

        /// <summary>
        /// Evaluates to false when there is no data source, so the general group collapses in that
        /// case too.
        /// </summary>
        [Export("isDataSourceStateSupported")]
        bool IsDataSourceStateSupported => Kernel.DataSourceService.DataSource?.State.IsSupported ?? false;

        /// <summary>
        /// True only when the pwned-check option is disabled and the data source is not an advanced
        /// one. This is the same condition under which CheckPwned skips the lookup.
        /// </summary>
        [Export("isPwnedPasswordAllowed")]
        bool IsPwnedPasswordAllowed => OptionManager.Options.DisablePwnedCheck
                                                && !DataSourceManager.DataSource.IsAdvancedDataSource;

        /// <summary>
        /// Another fixed mode value, used when resolving inherited usage and inherited complexity.
        /// </summary>
        private CredentialInheritedMode CustomPasswordComplexityInheritedMode => CredentialInheritedMode.Default;

        /// <summary>
        /// The order matters here. Tabs are pruned before the editors are bound, the model is
        /// primed before the observers start, and UpdateCanChangePermissions runs last so the flags
        /// and the constraint reflect the loaded values.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (!IsDataSourceStateSupported)
            {
                // Collapsing the constraint to zero hides the general group without removing its
                // views.
                this.gbGeneralHeight.Constant = 0;
            }

            // Without security support the whole permissions tab is dropped. Otherwise exactly one
            // of the root or security-group sub-tabs is kept: root connections keep tpRoot and the
            // others keep tpSecurityGroup.
            if (Kernel.DataSourceService.DataSource == null || !Kernel.DataSourceService.DataSource.IsSecuritySupported)
            {
                this.tabView.Remove(this.tpPermissions);
            }
            else if (IsConnectionRoot)
            {
                this.tabViewPermissions.Remove(this.tpSecurityGroup);
            }
            else
            {
                this.tabViewPermissions.Remove(this.tpRoot);
            }

            // The General tab stays only for session types that are not cards.
            if (!Kernel.ConnectionDefinitionService.IsSessionType(ConnectionModel.Connection) || ConnectionModel.Connection.ConnectionType == ConnectionType.Card)
            {
                this.tabView.Remove(this.tpGeneral);
            }

            // This local function is defined here so the CredentialSourceModeValue observer below
            // can reuse it. It reads ConnectionModel each time it is called, so a change of
            // credential source to Inherited is picked up when the observer fires.
            bool IsPasswordComplexityNotSupported(Connection c) {
                return Kernel.ConnectionDefinitionService.IsContactType(c)
                        || Kernel.ConnectionDefinitionService.IsSessionScriptToolType(c)
                        || Kernel.ConnectionDefinitionService.IsDocumentType(c)
                        || c.ConnectionType == ConnectionType.Card
                        || ConnectionModel.CredentialSourceModeValue?.Value == (int)CredentialSourceMode.Inherited;
            }

            // Decides the initial visibility of the complexity tab. From then on the observer adds
            // or removes the tab as the credential source changes.
            if (IsPasswordComplexityNotSupported(ConnectionModel.Connection))
            {
                tabView.Remove(tpPasswordComplexity);
            }

            /* Bindings */

            LoadPermissionEditorView(this.peAddInRoot, SecurityRoleDataSourceRight.AddInRootDefaultRight);
            // Both root permission editors are configured through LoadPermissionEditorView, each
            // with its own default data-source right.
            LoadPermissionEditorView(this.peRoot, SecurityRoleDataSourceRight.RootDefaultRight);

            // The child controller's view is pinned to all four edges of the sub-permissions tab,
            // with multiplier 1 and offset 0, so it fills the tab.
            connectionPermissionViewController = new ConnectionPermissionViewController(ConnectionModel.Connection);

            this.tpSubPermissions.View.AddSubview(connectionPermissionViewController.View);

            this.tpSubPermissions.View.AddConstraints(new[]
            {
				NSLayoutConstraint.Create(connectionPermissionViewController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.tpSubPermissions.View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(connectionPermissionViewController.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.tpSubPermissions.View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(connectionPermissionViewController.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.tpSubPermissions.View, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(connectionPermissionViewController.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.tpSubPermissions.View, NSLayoutAttribute.Left, 1, 0)
            });

            // The names of the inherited security groups are shown through the acSecurity array
            // controller.
            NSDictionary[] dics = LoadSecurityGroup(ConnectionModel.Connection);

            NSObject[] securityObjects = this.acSecurity.ArrangedObjects();
            // The controller's current contents are cleared before the new dictionaries are added,
            // so repeated loads do not pile up entries. A null ArrangedObjects array gives a range
            // of length 0.
            this.acSecurity.Remove(NSIndexSet.FromNSRange(new NSRange(0, securityObjects == null ? 0 : securityObjects.Length)));

            foreach (NSDictionary dic in dics)
            {
                this.acSecurity.AddObject(dic);
            }

            if (ConnectionModel != null)
            {
                // Looks up the template whose ID matches the data source's
                // DefaultPasswordTemplate. When no template matches, DefaultComplexity keeps
                // whatever values it already had.
                var passwordConfiguration = Kernel.DataSourceService.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(c => c.ID == Kernel.DataSourceService.DataSourceSettings.DefaultPasswordTemplate);

                if (passwordConfiguration != null)
                {
                    ConnectionModel.Security.DefaultComplexity.MinimumLengthCount = passwordConfiguration.Length;
                    ConnectionModel.Security.DefaultComplexity.MinimumLowerCaseCount = passwordConfiguration.LowerCaseMin;
                    ConnectionModel.Security.DefaultComplexity.MinimumUpperCaseCount = passwordConfiguration.UpperCaseMin;
                    ConnectionModel.Security.DefaultComplexity.MinimumNumericCount = passwordConfiguration.DigitsMin;
                    ConnectionModel.Security.DefaultComplexity.MinimumSymbolCount = passwordConfiguration.SpecialCharMin;
                }

                // Resolves the complexity this connection would inherit, starting from the default
                // complexity entry, and copies its five minimum counts into InheritedComplexity
                // for display. A null result leaves InheritedComplexity unchanged.
                var inheritedComplexity = PasswordComplexityManager.ResolvePasswordComplexity(ConnectionModel.Connection, PasswordComplexityManager.GetPasswordComplexity(Connection.DefaultPasswordComplexityID), CustomPasswordComplexityInheritedMode, false);

                if (inheritedComplexity != null)
                {
                    ConnectionModel.Security.InheritedComplexity.MinimumLengthCount = inheritedComplexity.MinimumLengthCount;
                    ConnectionModel.Security.InheritedComplexity.MinimumLowerCaseCount = inheritedComplexity.MinimumLowerCaseCount;
                    ConnectionModel.Security.InheritedComplexity.MinimumUpperCaseCount = inheritedComplexity.MinimumUpperCaseCount;
                    ConnectionModel.Security.InheritedComplexity.MinimumNumericCount = inheritedComplexity.MinimumNumericCount;
                    ConnectionModel.Security.InheritedComplexity.MinimumSymbolCount = inheritedComplexity.MinimumSymbolCount;
                }

                // ConnectionDidChange sets the same flag, so it stays correct if the model's
                // connection is replaced later.
                ConnectionModel.Security.IsRoot = IsConnectionRoot;

                // These calls prime the template and usage labels. The pwned label is left to its
                // lazy getter.
                SetInheritedPasswordTemplateValue(ConnectionModel.Security.PasswordComplexityId);
                SetInheritedPasswordUsageValue(ConnectionModel.Security.SecurityConnection.PasswordComplexityUsageOverride);
            }

            /* Observer */

            ObservingHandler.StartObserving(this, "ConnectionModel.Security.PasswordComplexityId", NSKeyValueObservingOptions.New, delegate (string keyPath, NSObject obj, NSDictionary change)
            {
                // Each change of the selected complexity ID recomputes the template label. That in
                // turn raises the notifications for "inheritedPasswordTemplateValue".
                SetInheritedPasswordTemplateValue(ConnectionModel.Security.PasswordComplexityId);
            });

            ObservingHandler.StartObserving(this, "ConnectionModel.Security.SecurityConnection.PasswordComplexityUsageOverride", NSKeyValueObservingOptions.New, delegate (string keyPath, NSObject obj, NSDictionary change)
            {
                // Recomputes the usage label whenever the override changes, for example from an
                // explicit value to Default or Inherited.
                SetInheritedPasswordUsageValue(ConnectionModel.Security.SecurityConnection.PasswordComplexityUsageOverride);
            });

            // This observer watches the connection's own security object rather than
            // ConnectionModel.Security. CheckPwnedPassword writes WarningIgnored to that same
            // object, so the label refreshes after the user picks "always ignore".
            ObservingHandler.StartObserving(this, "ConnectionModel.Connection.Security.PasswordPwnedUsage", NSKeyValueObservingOptions.New, delegate (string keyPath, NSObject obj, NSDictionary change)
            {
                SetInheritedPwnedPasswordValue(ConnectionModel.Connection.Security.PasswordPwnedUsage);
            });

            ObservingHandler.StartObserving(this, "ConnectionModel.Security.SecurityConnection.CheckOutMode", NSKeyValueObservingOptions.New, delegate (string keyPath, NSObject obj, NSDictionary change)
            {
                // Changes to the checkout mode, the days or the hours all go through
                // UpdateCanChangePermissions, so the flags derived from them are recomputed
                // together.
                UpdateCanChangePermissions();
            });

            ObservingHandler.StartObserving(this, "ConnectionModel.Security.SecurityConnection.TimeBasedUsageDays", NSKeyValueObservingOptions.New, delegate (string keyPath, NSObject obj, NSDictionary change)
            {
                UpdateCanChangePermissions();
            });

            ObservingHandler.StartObserving(this, "ConnectionModel.Security.SecurityConnection.TimeBasedUsageHours", NSKeyValueObservingOptions.New, delegate (string keyPath, NSObject obj, NSDictionary change)
            {
                UpdateCanChangePermissions();
            });

            ObservingHandler.StartObserving(this, "ConnectionModel.CredentialSourceModeValue", NSKeyValueObservingOptions.New, delegate (string keyPath, NSObject obj, NSDictionary change)
            {
                // The Contains checks keep this handler idempotent, so repeated notifications
                // never remove a missing tab or insert the tab twice.
                if (IsPasswordComplexityNotSupported(this.ConnectionModel.Connection))
                {
                    if (this.tabView.Items.Contains(tpPasswordComplexity))
                        this.tabView.Remove(tpPasswordComplexity);
                }
                else
                {
                    if (!this.tabView.Items.Contains(tpPasswordComplexity))
                        this.tabView.Insert(this.tpPasswordComplexity, this.tabView.Count);
                }
            });

            // The flags and the time-based height need an initial value before any observer fires.
            UpdateCanChangePermissions();
        }

        /// <summary>
        /// When the base refuses to release, the model is kept. Otherwise ConnectionModel is
        /// cleared and true is returned.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            ConnectionModel = null;

            return true;
        }

        #region Methods

        /// <summary>
        /// Builds one dictionary per inherited group that has a SecurityGroup set and is flagged
        /// SecurityGroupInherited. Each dictionary holds the group's name under "Description" and
        /// the connection's ToString() under "Value". It returns null for a null connection and an
        /// empty array when nothing matches.
        /// </summary>
        NSDictionary[] LoadSecurityGroup(Connection connection)
        {
            if (connection == null)
                return null;
            // All group infos are fetched once and passed to every name lookup in the loop, so
            // there is no per-group fetch.
            GroupInfoEntity[] gs = GroupInfoManager.GetAllGroupInfos();

            Connection[] inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, true);
            List<NSDictionary> items = new List<NSDictionary>();

            foreach (Connection inherited in inheritedGroups)
            {
                if (inherited.SecurityGroup != Guid.Empty)
                {
                    if(inherited.SecurityGroupInherited)
                        items.Add(NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(Kernel.SecurityService.GetSecurityGroupName(inherited.SecurityGroup, gs)), new NSString(inherited.ToString()) }, new NSObject[] { new NSString("Description"), new NSString("Value") }));
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// DataSourceRight is assigned before LoadPermission, so the permissions load with that
        /// right in place. The binding key paths "isEditable" and "canEditSecurity" must match the
        /// exported property names.
        /// </summary>
        void LoadPermissionEditorView(PermissionEditorView permissionEditorView, SecurityRoleDataSourceRight dataSourceRight)
        {
            permissionEditorView.DataSourceRight = dataSourceRight;
            permissionEditorView.LoadPermission(ConnectionModel.Connection, true);
            permissionEditorView.Bind(new NSString("enabled"), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
            permissionEditorView.Bind(new NSString("editable"), this, "canEditSecurity", ObjectHelper.NSDictionaryEmpty);
        }
        #endregion

        /// <summary>
        /// Verifies if the connection can be saved with the new password.
        /// </summary>
        /// <returns>True if this connection can be saved, False otherwise</returns>
        public bool CanSaveFromControls()
        {
            // Validation runs on the result of Clone. PersonalConnectionID, which the complexity
            // check may assign, is therefore set on this clone rather than on
            // ConnectionModel.Connection.
            Connection connection = this.ConnectionModel.Connection.Clone(false, true);
            CredentialInfo credentialInfoDataEntry = null;

            if (connection.ConnectionType == ConnectionType.DataEntry)
            {

                // For data entries the credential is resolved from the data entry's own credential
                // ID. When the ApplicationSendKey type is also present, the send-key credential
                // resolved next replaces it, because it runs second.
                if (connection.DataEntry.HasType(DataEntryConnectionType.Credential)
                    || connection.DataEntry.HasType(DataEntryConnectionType.WebBrowser))
                {
                    credentialInfoDataEntry = CredentialTypeManager.GetCredentialResolved(connection, connection.DataEntry.CredentialConnectionID, CredentialRepositoryDestination.DataEntry, CredentialResolveMode.Default);
                }

                if (connection.DataEntry.HasType(DataEntryConnectionType.ApplicationSendKey))
                {
                    credentialInfoDataEntry = CredentialTypeManager.GetCredentialResolved(connection, connection.DataEntry.SendKeyCredentialConnectionID, CredentialRepositoryDestination.SendKey, CredentialResolveMode.Default);
                }
                
            }

            // When the credential ID equals this fixed string, the method returns true before any
            // password check, although the data-entry resolution above has already run.
            if (connection.CredentialConnectionID == "00000000-0000-0000-0000-000000000000")
            {
                return true;
            }

            // This falls back to the connection's main credential only when no data-entry
            // credential was resolved.
            CredentialInfo credentialInfo = credentialInfoDataEntry;
            if (credentialInfo == null)
            {
                credentialInfo = CredentialTypeManager.GetCredentialResolved(connection, connection.CredentialConnectionID);
            }

            string password;

            if (credentialInfo != null)
            {
                password = credentialInfo.Password;
                
            }
            else
            {
                // With no resolved credential, the host password is used instead.
                password = BusinessManager.ConnectionService.GetHostPassword(connection, false);
            }

            // The forbidden-password test runs only when the data source settings exist, the
            // forbidden usage is not Disabled and the password is non-empty. A hit shows a warning
            // and blocks the save.
            if (DataSourceManager.DataSourceSettings != null
                && DataSourceManager.DataSourceSettings.ForbiddenPasswordUsage != ForbiddenPasswordUsage.Disabled
                && !string.IsNullOrEmpty(password)
                && PasswordQualityHelper.IsForbiddenPassword(password))
            {
                Kernel.UIService.ShowWarningMessage(Properties.MsgResources.ThePasswordIsForbidden, false);
                return false;
            }

            // The pwned check is reached only after the complexity check accepts the password, so
            // at most one of them interrupts the user about the password.
            if (this.CanSaveWithPasswordComplexity(connection, password))
            {
                return this.CheckPwned(connection, password);
            }

            return false;
        }

        #region IViewValidation

        /// <summary>
        /// The checks run in order and the first failure stops the chain. Nothing below the checks
        /// is written unless all of them pass, so a failed validation leaves the permission editors
        /// and the child controller unsaved.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (!CanSaveFromControls())
                return false;

            if (!this.peAddInRoot.CanSaveFromControls())
                return false;

            if (!this.peRoot.CanSaveFromControls())
                return false;

            if (!this.connectionPermissionViewController.OnBeforeOKClick())
                return false;

            // Reads the complexity currently selected in the model so that an empty selection can
            // be normalised before saving.
            Business.PasswordComplexity passwordComplexity = ConnectionModel.Security.GetPasswordComplexity();

            // Clear empty complexity id
            if (passwordComplexity == null || passwordComplexity.IsEmpty())
            {
                ConnectionModel.Security.PasswordComplexityId = string.Empty;
            }

            // Clear custom complexity if not checked
            if (!ConnectionModel.Security.CustomPasswordComplexity)
            {
                // When the custom option is off, all five custom minimums are reset to 0, so stale
                // custom values are not stored with the connection.
                ConnectionModel.Security.PasswordComplexityCustomMinimumLength = 0;
                ConnectionModel.Security.PasswordComplexityCustomMinimumLowerCase = 0;
                ConnectionModel.Security.PasswordComplexityCustomMinimumUpperCase = 0;
                ConnectionModel.Security.PasswordComplexityCustomMinimumNumeric = 0;
                ConnectionModel.Security.PasswordComplexityCustomMinimumSymbol = 0;
            }

            // The editors and the child controller write into ConnectionModel.Connection, not the
            // clone used for validation.
            this.peAddInRoot.SavePermission(this.ConnectionModel.Connection);
            this.peRoot.SavePermission(this.ConnectionModel.Connection);
            this.connectionPermissionViewController.Save();

            return true;
        }

        #endregion

        protected override void ConnectionDidChange()
        {
            base.ConnectionDidChange();
            if (ConnectionModel != null)
            {
                // Keeps the IsRoot flag in step when the edited connection is swapped.
                ConnectionModel.Security.IsRoot = IsConnectionRoot;
            }
        }

        /// <summary>
        /// Returns true early in three cases: a connection or data-entry credential ID equal to
        /// NoComplexityCheckCredentialConnectionID, a host that prompts for credentials, or an
        /// effective usage of None. An Inherited usage is resolved from the parents first. Example:
        /// CurrentUsage Inherited, and the parents resolve to None, so the method returns true.
        /// </summary>
        private bool CanSaveWithPasswordComplexity(Connection connection, string password)
        {
            if (connection.CredentialConnectionID == NoComplexityCheckCredentialConnectionID
                || connection.DataEntry.CredentialConnectionID == NoComplexityCheckCredentialConnectionID
                || connection.HostHasPromptForCredentials)
            {
                return true;
            }

            // For any usage other than the two authentication usages, this empty complexity is
            // what the later checks and AskForForceSave receive.
            PasswordComplexity newPasswordComplexity = new PasswordComplexity();
            var usage = this.ConnectionModel.Security.CurrentUsage;

            if (usage == PasswordComplexityUsage.Inherited)
            {
                usage = PasswordComplexityManager.ResolveInheritedUsage(connection, this.CustomPasswordComplexityInheritedMode);
            }

            bool hasHostPasswordChecker = false;
            PasswordConfiguration inheritedPasswordTemplate = null;

            if (usage == PasswordComplexityUsage.None)
            {
                return true;
            }

            if (usage == PasswordComplexityUsage.Authentification || usage == PasswordComplexityUsage.AuthenticationWarning)
            {
                // Gets this connection's complexity
                newPasswordComplexity = ConnectionModel.Security.GetPasswordComplexity();

                if (newPasswordComplexity == null)
                {
                    // Nothing to check, so valid
                    return true;
                }

                // If inherit, take inherited settings
                if ((PasswordComplexityManager.IsPasswordComplexityDefault(newPasswordComplexity.ID) || PasswordComplexityManager.IsPasswordComplexityList(newPasswordComplexity.ID))
                    && !string.IsNullOrEmpty(DataSourceManager.DataSourceSettings.DefaultPasswordTemplate))
                {
                    inheritedPasswordTemplate = DataSourceManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(password_configuration => password_configuration.ID == (PasswordComplexityManager.IsPasswordComplexityDefault(newPasswordComplexity.ID) ? DataSourceManager.DataSourceSettings.DefaultPasswordTemplate : newPasswordComplexity.ID));
                    hasHostPasswordChecker = true;
                }
                else
                {
                    // If custom, apply custom settings over inherited settings
                    bool customComplexities = !PasswordComplexityManager.IsPasswordComplexityCustom(newPasswordComplexity.ID);
                    newPasswordComplexity = PasswordComplexityManager.ResolvePasswordComplexity(connection, newPasswordComplexity, this.CredentialInheritedMode, customComplexities);
                }
            }

            // When the credential ID equals this fixed string, the vault search string has its
            // variables replaced, and the matching private connection ID is stored on the
            // connection before the data-entry credentials are resolved.
            if (connection.CredentialConnectionID == "00000000-0000-0000-0000-000000000001")
            {
                string credentialPrivateVaultSearchString = VariableManager.ReplaceVariables(connection.CredentialPrivateVaultSearchString, connection, 0, true);
                connection.PersonalConnectionID = PrivateConnectionManager.FindConnectionIDByName(credentialPrivateVaultSearchString, true);
            }

            // This collects the localized label of each data-entry type whose password fails, for
            // the message in AskForForceSave.
            List<string> invalidDataEntryType = new List<string>();

            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                CredentialInfo credentialInfo1;
                // The web-browser and credential types resolve the same data-entry credential ID
                // and are checked separately. When both fail, both labels are listed.
                if (connection.DataEntry.HasType(DataEntryConnectionType.WebBrowser))
                {
                    credentialInfo1 = CredentialTypeManager.GetCredentialResolved(connection, connection.DataEntry.CredentialConnectionID, CredentialRepositoryDestination.DataEntry, CredentialResolveMode.OnlyDataEntry);
                    if (!CanSaveWithPasswordComplexity(connection, credentialInfo1, newPasswordComplexity, hasHostPasswordChecker, inheritedPasswordTemplate))
                        invalidDataEntryType.Add(Daldevel.RemoteDesktopManager.Properties.UIResources.butDataEntryWeb);
                }
                if (connection.DataEntry.HasType(DataEntryConnectionType.Credential))
                {
                    credentialInfo1 = CredentialTypeManager.GetCredentialResolved(connection, connection.DataEntry.CredentialConnectionID, CredentialRepositoryDestination.DataEntry, CredentialResolveMode.OnlyDataEntry);
                    if (!CanSaveWithPasswordComplexity(connection, credentialInfo1, newPasswordComplexity, hasHostPasswordChecker, inheritedPasswordTemplate))
                        invalidDataEntryType.Add(Daldevel.RemoteDesktopManager.Properties.BusinessResources.DataEntryConnectionType_Credential);
                }
                if (connection.DataEntry.HasType(DataEntryConnectionType.ApplicationSendKey))
                {
                    credentialInfo1 = CredentialTypeManager.GetCredentialResolved(connection, connection.DataEntry.SendKeyCredentialConnectionID, CredentialRepositoryDestination.SendKey, CredentialResolveMode.OnlyDataEntry);
                    if (!CanSaveWithPasswordComplexity(connection, credentialInfo1, newPasswordComplexity, hasHostPasswordChecker, inheritedPasswordTemplate))
                        invalidDataEntryType.Add(Daldevel.RemoteDesktopManager.Properties.BusinessResources.DataEntryConnectionType_ApplicationSendKey);
                }

                // When every data-entry type present passes, the save is allowed without checking
                // the main password.
                if(!invalidDataEntryType.Any())
                {
                    return true;
                }
            }

            // If any data-entry type failed, the main password is still checked here. When it
            // passes, the method returns true despite the failed types.
            if (this.CanSaveWithPasswordComplexity(connection, password, newPasswordComplexity, hasHostPasswordChecker, inheritedPasswordTemplate))
            {
                return true;
            }

            // Only when the main password fails is the user shown the result, which includes the
            // failing data-entry types.
            return this.AskForForceSave(newPasswordComplexity, connection, password, invalidDataEntryType.ToArray(), hasHostPasswordChecker, inheritedPasswordTemplate);
        }

        /// <summary>
        /// The password comes from the same source as in CanSaveFromControls: the credential's
        /// password when one was resolved, otherwise the host password.
        /// </summary>
        private bool CanSaveWithPasswordComplexity(Connection connection, CredentialInfo credentialInfo, PasswordComplexity passwordComplexity, bool hasHostPasswordChecker, PasswordConfiguration inheritedPasswordTemplate)
        {
            string password;

            if (credentialInfo != null)
            {
                password = credentialInfo.Password;
            }
            else
            {
                password = BusinessManager.ConnectionService.GetHostPassword(connection, false);
            }

            return this.CanSaveWithPasswordComplexity(connection, password, passwordComplexity, hasHostPasswordChecker, inheritedPasswordTemplate);
        }

        private bool CanSaveWithPasswordComplexity(Connection connection, string password, PasswordComplexity passwordComplexity, bool hasHostPasswordChecker, PasswordConfiguration inheritedPasswordTemplate)
        {
            // The validation level is resolved from CurrentUsage. Warning and Question both run
            // the actual check, Forbidden rejects without checking, and any other level accepts.
            switch (PasswordComplexityManager.ResolveInheritedValidation(connection, ConnectionModel.Security.CurrentUsage))
            {
                case PasswordComplexityValidation.Warning:
                case PasswordComplexityValidation.Question:
                    // The choice of checker follows the branch taken in the main overload: a
                    // template when the default or list path was used, otherwise the resolved
                    // complexity object.
                    if (!hasHostPasswordChecker)
                    {
                        return PasswordComplexityManager.CheckPasswordComplexity(password, passwordComplexity);
                    }
                    return PasswordComplexityManager.CheckPasswordComplexityFromTemplate(password, inheritedPasswordTemplate);
                case PasswordComplexityValidation.Forbidden:
                    return false;
                default:
                    return true;
            }
        }

        private bool CheckPwned(Connection connection, string password)
        {
            // The lookup is skipped under the same condition as IsPwnedPasswordAllowed. An empty
            // password is also accepted without a lookup.
            if (OptionManager.Options.DisablePwnedCheck && !DataSourceManager.DataSource.IsAdvancedDataSource)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(password))
            {
                return this.CheckPwnedPassword(connection, password);
            }

            return true;
        }

        private bool CheckPwnedPassword(Connection connection, string password)
        {
            // Resolves the effective usage in two steps, first Inherited through the parents and
            // then Default through the data source settings. Example: selected Inherited, the
            // parents resolve to Default, and the data source says Error, so the Error branch
            // runs.
            var usage = (PasswordPwnedUsage)ConnectionModel.Security.SelectedPasswordPwnedUsage.Value;

            if (usage == PasswordPwnedUsage.Inherited)
            {
                usage = PasswordComplexityManager.ResolveInheritedPwnedUsage(connection);
            }

            if (usage == PasswordPwnedUsage.Default)
            {
                usage = ConnectionManager.DataSourceSettings.PasswordPwnedUsage;
            }

            PasswordPwnedResult result;

            switch (usage)
            {
                case PasswordPwnedUsage.Warning:
                    // Any result other than Safe, including a timeout or an error, leads to the
                    // dialog. Only the message text distinguishes a pwned password from a failed
                    // lookup.
                    result = PwnedManager.IsPasswordPwned(password);
                    if (result == PasswordPwnedResult.Safe)
                    {
                        return true;
                    }

                    string message = result == PasswordPwnedResult.Pwned
                        ? Properties.UIResources.lblPasswordPwnedFound
                        : Properties.UIResources.lblPasswordPwnedTimeoutOrError;

                    // The three buttons map to Yes (ignore and save), No (change the password and
                    // block the save) and Cancel (always ignore). Any other dialog result breaks
                    // out of the switch and ends in the final return true.
                    switch (Kernel.UIService.ShowYesNoCancelMessage((Drawing.Image)null, message, Properties.UIResources.butIgnore, Properties.UIResources.butChange, Properties.UIResources.butAlwaysIgnore))
                    {
                        case DialogResult.Yes:
                            return true;
                        case DialogResult.No:
                            return false;
                        case DialogResult.Cancel:
                            // Always-ignore is written to the connection's own security object,
                            // which the PasswordPwnedUsage observer watches, and the save goes
                            // ahead.
                            ConnectionModel.Connection.Security.PasswordPwnedUsage = PasswordPwnedUsage.WarningIgnored;
                            return true;
                    }
                    break;
                case PasswordPwnedUsage.Error:
                    result = PwnedManager.IsPasswordPwned(password);
                    if (result == PasswordPwnedResult.Pwned)
                    {
                        Kernel.UIService.ShowErrorMessage(Properties.MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword, false);
                        return false;
                    }

                    // Under Error usage a failed lookup does not block the save. The failure is
                    // logged and the method returns true.
                    if (result == PasswordPwnedResult.Timeout || result == PasswordPwnedResult.Error)
                    {
                        LogManager.LogPwnedCheckFailed(connection);
                    }
                    break;
            }

            // Usages other than Warning and Error, such as WarningIgnored, accept the password
            // without any lookup.
            return true;
        }

        /// <summary>
        /// Decides whether a password that failed complexity may still be saved. Under Warning the
        /// user chooses, Question shows an informational sheet and blocks the save, Forbidden shows
        /// an error and blocks it, and any other level allows the save.
        /// </summary>
        private bool AskForForceSave(PasswordComplexity passwordComplexity, Connection connection, string password, string[] invalidDataEntryType, bool hasHostPasswordChecker, PasswordConfiguration inheritedPasswordTemplate)
        {
            // The detail text comes from the template when the template path was used, otherwise
            // from the complexity object. It stays empty when the complexity is null.
            string warningDetail = "";

            PasswordComplexityValidation inheritedValidation = PasswordComplexityManager.ResolveInheritedValidation(connection, ConnectionModel.Security.CurrentUsage);

            if (hasHostPasswordChecker)
            {
                warningDetail = Daldevel.Server.Managers.PasswordValidationManager.GetWarningDetails(password, inheritedPasswordTemplate);
            }
            else if (passwordComplexity != null)
            {
                warningDetail = Daldevel.Server.Managers.PasswordValidationManager.GetWarningDetails(password, passwordComplexity);
            }

            // The data-entry labels are joined with single spaces. An empty list selects the
            // message about the session's own password instead of the per-type message.
            string invalidDataEntryTypeString = string.Join(" ", invalidDataEntryType);

            switch (inheritedValidation)
            {
                case PasswordComplexityValidation.Warning:
                    var question = string.Empty;
                    if (string.IsNullOrEmpty(invalidDataEntryTypeString))
                    {
                        question = Properties.MsgResources.TheSessionsPasswordDoesNotComplyWithThePasswordSecuritySettingsWhatWillYouDo;
                    }
                    else
                    {
                        var question2 = Properties.MsgResources.ThePasswordsForTheFollowingTypesDoNotComplyWithThePasswordSecuritySettingsX;
                        question = string.Format(question2, invalidDataEntryTypeString);
                    }
                    var result = DialogHelper.RunAlertSheet(
                        NSAlertStyle.Informational,
                        question,
                        Properties.UIResources.butContinue,
                        Properties.UIResources.butEdit,
                        null,
                        warningDetail,
                        null);

                    // Only OK, which here is the Continue button, lets the save proceed. Edit or
                    // any other result returns false so the user can change the password.
                    if (result != DialogResult.OK)
                    {
                        return false;
                    }
                    break;
                case PasswordComplexityValidation.Question:
                    var question1 = string.Empty;
                    if (string.IsNullOrEmpty(invalidDataEntryTypeString))
                    {
                        question1 = Properties.MsgResources.TheSessionsPasswordDoesNotComplyWithThePasswordSecuritySettings;
                    }
                    else
                    {
                        question1 = string.Format(Properties.MsgResources.ThePasswordsForTheFollowingTypesDoNotComplyWithThePasswordSecuritySettingsX, invalidDataEntryTypeString);
                    }
                    // The Question level offers only an OK button and then returns false, so the
                    // save is blocked even though the check in the other overload treated Question
                    // like Warning.
                    DialogHelper.RunAlertSheet(NSAlertStyle.Informational, question1, Properties.UIResources.butOk, null, null, warningDetail, null);
                    return false;
                case PasswordComplexityValidation.Forbidden:
                    // Forbidden means the inherited validation rejects any password here, so the
                    // save is refused with a message about the parent's settings.
                    Kernel.UIService.ShowErrorMessage(Properties.MsgResources.TheParentYoureTryingToInheritFromHasInvalidSecuritySettings);
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The label is reset to an empty string first, so a null ID or an ID matched by neither
        /// branch leaves it blank. The default ID shows the name of the resolved inherited
        /// complexity. The listed values show the data source's default template, and nothing
        /// changes if that template is not found.
        /// </summary>
        private void SetInheritedPasswordTemplateValue(string value)
        {
            ChangeInheritedPasswordTemplateValue(string.Empty);

            if (value != null)
            {
                if (value == Connection.DefaultPasswordComplexityID)
                {
                    PasswordComplexity resolvePasswordComplexity = PasswordComplexityManager.ResolvePasswordComplexity(ConnectionModel.Connection, PasswordComplexityManager.GetPasswordComplexity(value), this.CredentialInheritedMode, false);
                    SetInheritedPasswordTemplateValue(resolvePasswordComplexity);
                }
                else if (value == "" || value == GlobalPasswordComplexity.Custom.ToString()) // custom and empty guid = global template
                {
                    var passwordConfiguration = Kernel.DataSourceService.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(c => c.ID == Kernel.DataSourceService.DataSourceSettings.DefaultPasswordTemplate);
                    if (passwordConfiguration != null)
                    {
                        SetInheritedPasswordTemplateValue(passwordConfiguration.ToComplexity());
                    }
                }
            }
        }

        /// <summary>
        /// Null or blank names show "None". The placeholder names and the default ID are mapped to
        /// localized labels, and any other name is shown as it stands.
        /// </summary>
        private void SetInheritedPasswordTemplateValue(PasswordComplexity value)
        {
            if (value == null || string.IsNullOrWhiteSpace(value.Name))
            {
                ChangeInheritedPasswordTemplateValue(Properties.UIResources.lblNone);
                return;
            }

            switch (value.Name)
            {
                case "{None}":
                    ChangeInheritedPasswordTemplateValue(Properties.UIResources.lblNone);
                    break;
                case "{Custom}":
                    ChangeInheritedPasswordTemplateValue(Properties.UIResources.lblCustom);
                    break;
                case Business.Connection.DefaultPasswordComplexityID:
                    ChangeInheritedPasswordTemplateValue(Properties.UIResources.lblInherited);
                    break;
                default:
                    ChangeInheritedPasswordTemplateValue(value.Name);
                    break;
            }
        }

        /// <summary>
        /// Only Default and Inherited produce text: the data source's usage or the usage resolved
        /// from the parents. An explicit override leaves the label empty, since the selection
        /// itself then shows the value.
        /// </summary>
        private void SetInheritedPasswordUsageValue(PasswordComplexityUsage value)
        {
            ChangeInheritedPasswordUsageValue(string.Empty);

            if (value == PasswordComplexityUsage.Default)
            {
                ChangeInheritedPasswordUsageValue(LocalizationManager.GetEnumText(Kernel.DataSourceService.DataSourceSettings.PasswordComplexityUsage));
            }
            else if (value == PasswordComplexityUsage.Inherited)
            {
                ChangeInheritedPasswordUsageValue(LocalizationManager.GetEnumText(PasswordComplexityManager.ResolveInheritedUsage(ConnectionModel.Connection, this.CustomPasswordComplexityInheritedMode)));
            }
        }

        /// <summary>
        /// Default shows the localized text of the data source's pwned usage, and Inherited shows
        /// the usage resolved from the parents. Explicit values leave the label empty.
        /// </summary>
        private void SetInheritedPwnedPasswordValue(PasswordPwnedUsage value)
        {
            ChangeInheritedPwnedPasswordValue(string.Empty);

            switch (value)
            {
                case PasswordPwnedUsage.Default:
                    if (Kernel.DataSourceService.DataSourceSettings.PasswordPwnedUsage == PasswordPwnedUsage.WarningIgnored)
                    {
                        ChangeInheritedPwnedPasswordValue(LocalizationManager.GetEnumText(PasswordPwnedUsage.WarningIgnored));
                    }
                    else
                    {
                        ChangeInheritedPwnedPasswordValue(LocalizationManager.GetEnumText(Kernel.DataSourceService.DataSourceSettings.PasswordPwnedUsage));
                    }
                    break;
                case PasswordPwnedUsage.Inherited:
                    ChangeInheritedPwnedPasswordValue(LocalizationManager.GetEnumText(PasswordComplexityManager.ResolveInheritedPwnedUsage(ConnectionModel.Connection)));
                    break;
            }
        }

        /// <summary>
        /// The key strings must match the Export names of the matching properties, or the bound
        /// labels will not refresh.
        /// </summary>
        private void ChangeInheritedPasswordTemplateValue(string value)
        {
            WillChangeValue("inheritedPasswordTemplateValue");
            this._inheritedPasswordTemplateValue = value;
            DidChangeValue("inheritedPasswordTemplateValue");
        }

        private void ChangeInheritedPasswordUsageValue(string value)
        {
            WillChangeValue("inheritedPasswordUsageValue");
            this._inheritedPasswordUsageValue = value;
            DidChangeValue("inheritedPasswordUsageValue");
        }

        private void ChangeInheritedPwnedPasswordValue(string value)
        {
            WillChangeValue("inheritedPwnedPasswordValue");
            this._inheritedPwnedPasswordValue = value;
            DidChangeValue("inheritedPwnedPasswordValue");
        }

        /// <summary>
        /// Derives the control states from the current checkout and time-based settings. On the
        /// root connection, Default and Inherited are treated as Prompt. Example: root with Default
        /// gives Prompt, which disables checkout-comment editing while keeping allow-offline
        /// enabled.
        /// </summary>
        private void UpdateCanChangePermissions()
        {
            var mode = ConnectionModel.Security.SecurityConnection.CheckOutMode;

            if (IsConnectionRoot)
            {
                if (mode == CheckOutMode.Default || mode == CheckOutMode.Inherited)
                {
                    mode = CheckOutMode.Prompt;
                }
            }

            CanChangeCheckOutCommentMode = mode != CheckOutMode.Prompt;
            // Allow-offline can be changed unless checkout is Forbidden or Force.
            CanChangeAllowOffline = mode != CheckOutMode.Forbidden && mode != CheckOutMode.Force;
            IsCustomTimeOfWeek = ConnectionModel.Security.SecurityConnection.TimeBasedUsageDays == TimeBasedConnectionUsageDays.Custom;
            IsCustomTimeOfDay = ConnectionModel.Security.SecurityConnection.TimeBasedUsageHours == TimeBasedConnectionUsageHours.Custom;
            
            // The time-based section is shown at 150 points when the data source supports it and
            // collapsed to 0 otherwise. It is recomputed on every call.
            this.timeBasedHeightConstraint.Constant = SupportTimeBasedUsage ? 150 : 0;
        }
    }
}
