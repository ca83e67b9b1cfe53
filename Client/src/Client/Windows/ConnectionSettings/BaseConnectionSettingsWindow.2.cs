/*
 * Builds a modal dialog that edits one connection through a sidebar of setting pages. Each page is
 * a widget added to a Gtk Stack under its title, with a matching icon-and-title row in a ListStore
 * shown by a TreeView; selecting a row shows the stack child of the same name. The constructor
 * decides which pages exist from the connection type, the edit mode and what the data source
 * supports. The dialog also acts as an option-change dispatcher: pages raise signals through
 * OptionChangeManager, and the dialog either handles them or forwards them to every other page.
 * Saving runs each page's own save, then group-permission and mandatory-property checks, and only
 * then answers Accept and hides.
 */
using System;
using System.Linq;
using Client.Interfaces;
using Client.Services;
using Client.Views.Connections;
using Client.Views.Connections.AssetSettings;
using Client.Views.Connections.EventsSettings;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.Hub.Clients.Enums;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using GLib;
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Windows.ConnectionSettings
{
    /// <summary>
    /// Subclasses shape the dialog by overriding GetGeneralSettings, AddCustomView,
    /// GetTypeSelectionForm, GetDescriptors, TypeSelectionFormOnSelectedChanged, Save and Reset.
    /// The base versions give no general page and an empty descriptor list.
    /// </summary>
    public class BaseConnectionSettingsWindow : BaseModalDialog, IOptionChangeDispatcher
    {
        /// <summary>
        /// The column index of the page title in settingsStore. AddPage appends the icon at index 0
        /// and the title at index 1. GetSettingPage reads this column to learn which stack child to
        /// show.
        /// </summary>
        private const int COLUMN_SETTING_CATEGORY_NAME = 1;

        /// <summary>
        /// Builder-bound fields stay null until builder.Autoconnect(this) runs in the private
        /// constructor, so no code may touch them before that call.
        /// </summary>
        [Builder.Object]
        private readonly Button butChangeType;

        [Builder.Object]
        private readonly Button butSave;

        [Builder.Object]
        private readonly Stack settingsStack;

        [Builder.Object]
        private readonly TreeView tvSettings;

        [Builder.Object]
        private readonly Gtk.ListStore settingsStore;

        [Builder.Object]
        private readonly Frame frmChangeType;

        /// <summary>
        /// The page built from the current type descriptor by AddCustomView. It can be null when
        /// the factory returns nothing, and it is replaced whenever the type changes.
        /// </summary>
        protected Widget customizedView;

        /// <summary>
        /// Only set when the data source is not a hub, so Reset clears permissions only in that
        /// case.
        /// </summary>
        protected ConnectionPermissionsSettingsView permissionsSettingsView;

        /// <summary>
        /// Created after all pages are added. It is placed in frmChangeType and is told the active
        /// descriptor after a type change or a SelectedTypeChanged signal.
        /// </summary>
        protected ITypeDescriptorSelection typeSelectionView;

        private bool disableTypeChange;

        public bool IsReady { get; set; }

        /// <summary>
        /// IsViewMode is true only for ConnectionEditMode.View.
        /// </summary>
        public bool IsViewMode => ConnectionEditMode == ConnectionEditMode.View;

        /// <summary>
        /// These three modes are treated as template or default-settings editing. In them the
        /// constructor adds a template page, and Save skips the mandatory-property check for
        /// exactly the same three modes.
        /// </summary>
        public bool IsTemplateOrDefaultSettingsMode => ConnectionEditMode == ConnectionEditMode.SpecificSetting
                                                    || ConnectionEditMode == ConnectionEditMode.GroupSettings
                                                    || ConnectionEditMode == ConnectionEditMode.LocalGroupSettings;

        public virtual bool AllowChangeType => true;

        /// <summary>
        /// The setter stores the flag and pushes it into whichever of the two known selection-view
        /// types typeSelectionView is. If the view is null or of another type, only the field
        /// changes, and the getter still returns the stored value.
        /// </summary>
        public virtual bool DisableChangeTypes
        {
            get => disableTypeChange;

            set
            {
                disableTypeChange = value;

                if (typeSelectionView is ConnectionTypeSelectionView connectionTypeSelectionView)
                {
                    connectionTypeSelectionView.DisableChangeTypes = value;
                }

                if (typeSelectionView is TypeDescriptorSelectionView typeDescriptorSelectionView)
                {
                    typeDescriptorSelectionView.DisableChangeTypes = value;
                }
            }
        }

        public bool AllowMultiEntryList { get; set; }

        /// <summary>
        /// Creates the builder and delegates all construction to the private constructor. It
        /// signals readiness only after every page has been built, but before any derived
        /// constructor body runs.
        /// </summary>
        protected BaseConnectionSettingsWindow(
            Connection connection,
            IConnectionTypeDescriptor typeDescriptor,
            ConnectionEditMode connectionEditMode,
            ConnectionEditMethod connectionEditMethod,
            bool isNew,
            bool showGeneral = true,
            bool canChangeType = false,
            bool isMyDefaultPrivateKeyMode = false,
            bool isMyDefaultPrivilegedAccountMode = false,
            bool isMyDefaultCredentialsMode = false)
            : this(connection, typeDescriptor, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, isMyDefaultPrivateKeyMode, isMyDefaultPrivilegedAccountMode, isMyDefaultCredentialsMode, Client.Helpers.BuilderHelper.CreateBuilder())
        {
            OptionChangeManager.SignalDispatcherReady(this);
        }

        /// <summary>
        /// The base dialog gets the engine for this connection and the raw window object named
        /// "BaseConnectionSettingsWindow" from the builder. The builder must be passed in so that
        /// Autoconnect can bind this instance's fields to that same object tree.
        /// </summary>
        private BaseConnectionSettingsWindow(
            Connection connection,
            IConnectionTypeDescriptor typeDescriptor,
            ConnectionEditMode connectionEditMode,
            ConnectionEditMethod connectionEditMethod,
            bool isNew,
            bool showGeneral,
            bool canChangeType,
            bool isMyDefaultPrivateKeyMode,
            bool isMyDefaultPrivilegedAccountMode,
            bool isMyDefaultCredentialsMode,
            Builder builder)
            : base(EngineCurrencyManager.EngineOrDefault(connection), builder.GetRawOwnedObject("BaseConnectionSettingsWindow"))
        {
            // Set first because later steps, including the page conditions and AddCustomView, read
            // Connection.
            this.Connection = connection;

            // Autoconnect must be call after all objects are bind to the builder.
            builder.Autoconnect(this);

            // Translation runs after Autoconnect because it works on the widgets that the bound
            // fields now reference.
            Client.Helpers.BuilderHelper.Translate(this);

            // Should be notified of any change to connection settings
            OptionChangeManager.RegisterDispatcher(this);

            // Only Update gets the update label. New, Duplicate and any other edit method show the
            // add label.
            if (connectionEditMethod == ConnectionEditMethod.Update)
            {
                this.butSave.Label = UIResources.lblUpdate;
            }
            else
            {
                this.butSave.Label = UIResources.lblAdd;
            }

            // Pairs with RegisterDispatcher above, so a destroyed dialog no longer receives option
            // signals.
            Destroyed += (sender, args) =>
            {
                OptionChangeManager.UnregisterDispatcher(this);
            };

            // Descriptor, the edit mode, the edit method and IsNew must all be assigned before
            // AddCustomView. It reads them to pick a factory and to initialise the custom page.
            Title = connection.Name;
            Descriptor = typeDescriptor;
            ConnectionEditMode = connectionEditMode;
            ConnectionEditMethod = connectionEditMethod;
            // A duplicate counts as new even when isNew is false. This makes HasGroupChanged
            // always true and makes the group checks use SaveMode.Add.
            IsNew = isNew || connectionEditMethod == ConnectionEditMethod.Duplicate;
            // The change-type button is only visible when canChangeType is true. In that case the
            // branch below is skipped, so the dialog holds at most the general page and the
            // type-specific page.
            butChangeType.Visible = canChangeType;

            // The general page, when a subclass supplies one, is added first. Pages appear in the
            // sidebar in the order AddPage is called.
            if (showGeneral)
            {
                var genreralSettings = GetGeneralSettings();

                if (genreralSettings != null)
                {
                    this.AddPage(genreralSettings, UIResources.lblGeneral, SvgNames.General.GetSvgSmallImage().ToPixbuf());
                }
            }

            // The type-specific page comes right after the general page, ahead of all the shared
            // pages below.
            this.AddCustomView();

            // Every shared page below is added only when the type cannot be changed in this
            // dialog.
            if (!canChangeType)
            {
                // The root connection gets its own user-interface page instead of the description,
                // user-interface and custom-fields pages.
                if (Connection.ConnectionType != ConnectionType.Root)
                {
                    this.AddPage(new ConnectionMoreInformationSettingsView(connection), UIResources.lblDescription, SvgNames.Description.GetSvgSmallImage().ToPixbuf());
                    this.AddPage(new ConnectionUserInterfaceSettingsView(connection), UIResources.lblUserInterface, SvgNames.UserInterface.GetSvgSmallImage().ToPixbuf());
                    this.AddPage(new ConnectionCustomFieldsSettingsView(connection, ConnectionEditMode.Connection), UIResources.gbCustomFields, SvgNames.CustomField.GetSvgSmallImage().ToPixbuf());
                }
                else
                {
                    this.AddPage(new ConnectionRootUserInterfaceSettingsView(connection), UIResources.lblUserInterface, SvgNames.UserInterface.GetSvgSmallImage().ToPixbuf());
                }

                // The template page appears in the three template or default modes. The Macro
                // check is kept as written.
                if (Connection != null && IsTemplateOrDefaultSettingsMode && ConnectionEditMode != ConnectionEditMode.Macro)
                {
                    this.AddPage(new ConnectionTemplateSettingsView(connection, ConnectionEditMode), UIResources.gbTemplateSettings, SvgNames.Template.GetSvgSmallImage().ToPixbuf());
                }

                // The VPN page is for session and group types, excluding playlists and connections
                // that are themselves of VPN type.
                if ((ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsGroupType(Connection)) && (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsVPNType(Connection)))
                {
                    this.AddPage(new ConnectionVPNSettingsView(connection), UIResources.gbVPNTunnelGateway, SvgNames.VPN.GetSvgSmallImage().ToPixbuf());
                }

                if (Connection.ConnectionType != ConnectionType.Root)
                {
                    // The jump-host page is only added for session connections whose type is
                    // Generic.
                    if (ConnectionDefinitionManager.IsSessionType(Connection) && Connection != null && (Connection.ConnectionType == ConnectionType.Generic))
                    {
                        this.AddPage(new ConnectionJumpHostSettingsView(connection), UIResources.lblJumpHost, SvgNames.Jump.GetSvgSmallImage().ToPixbuf());
                    }
                }

                // The hub and non-hub permission views differ. Only the non-hub view is kept in
                // permissionsSettingsView, so Reset can reach it.
                if (IsPermissionCategoryVisible())
                {
                    Widget permissionsView;

                    if (!DataSourceManager.IsHub)
                    {
                        permissionsSettingsView = new ConnectionPermissionsSettingsView(connection, connectionEditMethod, IsNew);
                        permissionsView = permissionsSettingsView;
                    }
                    else
                    {
                        permissionsView = new ConnectionPermissionsHubSettingsView(connection, connectionEditMethod, IsNew);
                    }

                    this.AddPage(permissionsView, UIResources.lblPermissions, SvgNames.SecurityPermissions.GetSvgSmallImage().ToPixbuf());
                }

                // Password management covers session, credential, data-entry and group types,
                // except playlists and sync types.
                if (ConnectionDefinitionManager.IsSessionType(Connection) ||
                    ConnectionDefinitionManager.IsCredentialType(Connection) ||
                    ConnectionDefinitionManager.IsDataEntryType(Connection) ||
                    ConnectionDefinitionManager.IsGroupType(Connection))
                {
                    if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection))
                    {
                        this.AddPage(new ConnectionPasswordManagementSettingsView(connection), UIResources.gbPasswordManagement, SvgNames.PasswordManagement.GetSvgSmallImage().ToPixbuf());
                    }
                }

                // Non-root connections always get the security page. The root gets it only when
                // the data source supports security. The three "my default" flags pass straight
                // into the view.
                if (Connection.ConnectionType != ConnectionType.Root || ConnectionManager.DataSource.IsSecuritySupported)
                {
                    this.AddPage(new ConnectionSecuritySettingsView(connection)
                    {
                        IsMyDefaultPrivateKeyMode = isMyDefaultPrivateKeyMode,
                        IsMyDefaultPrivilegedAccountMode = isMyDefaultPrivilegedAccountMode,
                        IsMyDefaultCredentialsMode = isMyDefaultCredentialsMode
                    }, UIResources.lblSecuritySettings, SvgNames.SecuritySettings.GetSvgSmallImage().ToPixbuf());
                }

                // Session recording needs the data source to support it, plus one of these: a
                // session type that supports recording for its type and subtype, a group, or the
                // root.
                if ((ConnectionDefinitionManager.IsSessionType(Connection) && ConnectionTypeManager.SupportSessionRecording(Connection.ConnectionType, Connection.ConnectionSubType)) || ConnectionDefinitionManager.IsGroupType(Connection) || Connection.ConnectionType == ConnectionType.Root)
                {
                    if (SessionRecordingManager.IsSupported(ConnectionManager.DataSource))
                    {
                        this.AddPage(new ConnectionSessionRecordingSettingsView(connection), UIResources.gbSessionRecording, SvgNames.SessionRecording.GetSvgSmallImage().ToPixbuf());
                    }
                }

                if (Connection.ConnectionType == ConnectionType.Root)
                {
                    this.AddPage(new ConnectionRootSettingsView(connection, ConnectionEditMode), UIResources.lblSettings, SvgNames.Options.GetSvgSmallImage().ToPixbuf());
                }

                // The asset page is skipped for the root, for users who cannot view information,
                // in private-key default mode, for private-key data entries, and for playlist,
                // session-script-tool and sync types.
                if (Connection.ConnectionType != ConnectionType.Root &&
                    Engine.Context.CanViewInformations &&
                    isMyDefaultPrivateKeyMode == false &&
                    Connection.DataEntry.HasType(DataEntryConnectionType.PrivateKey) == false &&
                    !ConnectionDefinitionManager.IsPlaylistType(Connection) &&
                    !ConnectionDefinitionManager.IsSessionScriptToolType(Connection) &&
                    !ConnectionDefinitionManager.IsSyncType(Connection))
                {
                    this.AddPage(new ConnectionAssetSettingsView(connection), UIResources.lblAsset, SvgNames.Asset.GetSvgSmallImage().ToPixbuf());
                }

                if (Connection.ConnectionType != ConnectionType.Root)
                {
                    // The events page is for session and data-entry types, again without playlists
                    // or sync types.
                    if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsDataEntryType(Connection))
                    {
                        if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection))
                        {
                            this.AddPage(new ConnectionEventsSettingsView(connection), UIResources.lblEvents, SvgNames.Events.GetSvgSmallImage().ToPixbuf());
                        }
                    }
                }

                // OTP
                if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsDataEntryType(Connection) || ConnectionDefinitionManager.IsGroupType(Connection))
                {
                    if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection))
                    {
                        this.AddPage(new ConnectionOTPSettingsView(connection), StaticResources.OTP, SvgNames.OTP.GetSvgSmallImage().ToPixbuf());
                    }
                }

                if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsContactType(Connection) || ConnectionDefinitionManager.IsDataEntryType(Connection))
                {
                    // Sub-connections are only offered when editing a plain connection (Connection
                    // edit mode) and sub-connections are supported at all.
                    if (SubConnectionManager.IsSupported && ConnectionEditMode == ConnectionEditMode.Connection && !ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection) && Connection.ConnectionType != ConnectionType.Root)
                    {
                        this.AddPage(new ConnectionSubConnectionsSettingsView(connection), UIResources.gbSubConnections, SvgNames.SubConnection.GetSvgSmallImage().ToPixbuf());
                    }
                }

                // Two log views exist. Data-entry and document types get the data-entry log view,
                // checked first. Session, credential and group types get the session log view. A
                // private connection shows logs only when the data-source setting includes private
                // vault logs.
                if (ConnectionDefinitionManager.IsSessionType(Connection) ||
                    ConnectionDefinitionManager.IsDataEntryType(Connection) ||
                    ConnectionDefinitionManager.IsDocumentType(connection) ||
                    ConnectionDefinitionManager.IsCredentialType(Connection) ||
                    ConnectionDefinitionManager.IsGroupType(Connection))
                {
                    if (ConnectionManager.DataSource.Log.IsSupported)
                    {
                        if (Connection != null)
                        {
                            if (!Connection.IsPrivate || ConnectionManager.DataSourceSettings.IncludePrivateVaultLogs)
                            {
                                if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection))
                                {
                                    if (ConnectionDefinitionManager.IsDataEntryType(connection) || ConnectionDefinitionManager.IsDocumentType(connection))
                                    {
                                        this.AddPage(new ConnectionDataEntryLogSettingsView(connection), UIResources.lblLogs, SvgNames.Log.GetSvgSmallImage().ToPixbuf());
                                    }
                                    else if (ConnectionDefinitionManager.IsSessionType(connection) || ConnectionDefinitionManager.IsCredentialType(connection) || ConnectionDefinitionManager.IsGroupType(connection))
                                    {
                                        this.AddPage(new ConnectionSessionLogSettingsView(connection), UIResources.lblLogs, SvgNames.Log.GetSvgSmallImage().ToPixbuf());
                                    }
                                }
                            }
                        }
                    }
                }

                if (Connection.ConnectionType != ConnectionType.Root)
                {
                    // The documentation page needs all of these: the role right, an online data
                    // source, and the visibility override resolved by
                    // GetDocumentationTabVisibilityPermission. It must also not be a legacy child
                    // on an RDMS data source, must not be private, and needs handbook support,
                    // internal or external.
                    if (Engine.Role.HasAccess(Connection, SecurityRoleRight.Documentation_Enabled) && !ConnectionManager.DataSource.IsOffline && GetDocumentationTabVisibilityPermission(Connection))
                    {
                        if (Connection == null || !(ConnectionManager.DataSource is RDMSConnectionDataSource) || !Connection.IsChildLegacy)
                        {
                            if (Connection != null && !Connection.IsPrivate)
                            {
                                if (EngineCurrencyManager.EngineOrDefault(Connection).DataSource.Handbook.IsSupported || DataSourceManager.CurrentUIDataSource.Handbook.IsExternalSupported)
                                {
                                    this.AddPage(new ConnectionDocumentationSettingsView(connection), UIResources.lblDocumentation, SvgNames.Documentation.GetSvgSmallImage().ToPixbuf());
                                }
                            }
                        }
                    }
                }

                if (Connection.ConnectionType != ConnectionType.Root)
                {
                    // Every non-root connection gets the advanced page. Only non-playlist,
                    // non-sync session types also get the home-page and Wake-on-LAN pages.
                    this.AddPage(new ConnectionAdvancedSettingsView(connection), UIResources.lblAdvanced, SvgNames.Advanced.GetSvgSmallImage().ToPixbuf());
                    if (ConnectionDefinitionManager.IsSessionType(Connection) && !ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection))
                    {
                        if (Connection.ConnectionType != ConnectionType.Root)
                        {
                            this.AddPage(new ConnectionHomePageSettingsView(connection), UIResources.lblHomePage, SvgNames.Home.GetSvgSmallImage().ToPixbuf());
                            this.AddPage(new ConnectionWakeOnLanSettingsView(connection), UIResources.lblWakeOnLAN, SvgNames.WakeOnLan.GetSvgSmallImage().ToPixbuf());
                        }
                    }
                }
            }

            // The selection view is built after the pages, so its FrameUserControl points at the
            // customizedView that AddCustomView produced.
            this.typeSelectionView = this.GetTypeSelectionForm(typeDescriptor);
            this.frmChangeType.Add(typeSelectionView as Widget);

            // Selects the first sidebar row when one exists. With an empty store nothing is
            // selected.
            this.SelectFirstPage();
        }

        protected Connection Connection { get; }

        protected IConnectionTypeDescriptor Descriptor { get; set; }

        protected ConnectionEditMode ConnectionEditMode { get; set; }

        protected ConnectionEditMethod ConnectionEditMethod { get; set; }

        public bool IsNew { get; protected set; }

        /// <summary>
        /// A fresh array on each read, holding the stack children that are
        /// BaseConnectionSettingsView. Pages moved out by GetEmbeddedForm are no longer included.
        /// </summary>
        protected BaseConnectionSettingsView[] SettingsViewList => settingsStack.Children
                                                                                 .OfType<BaseConnectionSettingsView>()
                                                                                 .ToArray();

        /// <summary>
        /// "GoToPage" shows the stack child named by the string option (a page title) and returns
        /// without forwarding; a non-string option throws on the cast. "SelectedTypeChanged"
        /// updates the selection view when the option is a ContactTypeDescriptor, and is then still
        /// forwarded. Every other name is only forwarded.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            if (optionName == "SelectedTypeChanged")
            {
                if (option is ContactTypeDescriptor typeDescriptor)
                {
                    this.typeSelectionView.SetActiveTypeDescriptor(typeDescriptor);
                }
            }
            else if (optionName == "GoToPage")
            {
                var pageName = (string)option;
                this.settingsStack.SetVisibleChildFull(pageName, StackTransitionType.None);
                return;
            }


            // Forwarding reaches only direct stack children that implement IOptionChangeAware, and
            // skips the sender so a page is not re-notified of its own change.
            foreach (var child in this.settingsStack.Children)
            {
                if (child != sender)
                {
                    if (child is IOptionChangeAware optionChangeAware)
                    {
                        optionChangeAware.OptionChanged(optionName, option);
                    }
                }
            }
        }

        /// <summary>
        /// Moves customizedView out of the stack into a new notebook and adds fresh description and
        /// asset pages. Every page in the notebook is set to view-only. NoShowAll keeps a later
        /// ShowAll on a parent from changing these pages. After this call, Save no longer reaches
        /// the type-specific page. It requires customizedView to be non-null.
        /// </summary>
        public Notebook GetEmbeddedForm()
        {
            var notebook = new Notebook();

            this.customizedView.NoShowAll = true;
            this.RemoveViewFromStack(this.customizedView);

            notebook.AppendPage(this.customizedView, new Label(Descriptor.Name));
            notebook.AppendPage(new ConnectionMoreInformationSettingsView(Connection) { NoShowAll = true }, new Label(UIResources.lblDescription));
            notebook.AppendPage(new ConnectionAssetSettingsView(Connection) { NoShowAll = true }, new Label(UIResources.lblAsset));

            foreach (var child in notebook.Children)
            {
                if (child is BaseConnectionSettingsView settingsView)
                {
                    settingsView.SetViewOnly();
                }
            }

            return notebook;
        }

        /// <summary>
        /// Hides every revealed password in the dialog's widget tree, then resets the non-hub
        /// permissions view if there is one.
        /// </summary>
        public virtual void Reset()
        {
            ForceHidePasswordReveal(this);
            permissionsSettingsView?.Reset();
        }

        /// <summary>
        /// Walks the tree depth first: a PasswordEntry stops revealing, and any Container has each
        /// child visited recursively.
        /// </summary>
        public void ForceHidePasswordReveal(Widget widget)
        {
            if (widget is PasswordEntry passwordEntry)
            {
                passwordEntry.ForceReveal(false);
            }

            if (widget is Container container)
            {
                foreach (var child in container.Children)
                {
                    ForceHidePasswordReveal(child);
                }
            }
        }

        /// <summary>
        /// Returning null means no general page is added.
        /// </summary>
        protected virtual BaseGeneralSettingsView GetGeneralSettings()
        {
            return null;
        }

        /// <summary>
        /// Builds the default selection view: it shows the current descriptor's large image and
        /// name, hooks SelectedChanged to TypeSelectionFormOnSelectedChanged, and loads the list
        /// from GetDescriptors. The list is empty in this base class.
        /// </summary>
        protected virtual ITypeDescriptorSelection GetTypeSelectionForm(IConnectionTypeDescriptor typeDescriptor)
        {
            IConnectionTypeDescriptor[] descriptors = this.GetDescriptors();

            var descriptorView = new TypeDescriptorSelectionView
            {
                Image = typeDescriptor.GetLargeImage(),
                Text = typeDescriptor.Name,
                TypeDescriptor = typeDescriptor,

                FrameUserControl = this.customizedView,
                AllowChangeType = this.AllowChangeType
            };
            descriptorView.SelectedChanged += this.TypeSelectionFormOnSelectedChanged;
            descriptorView.LoadDescriptors(descriptors);

            // The view takes its sub-mode from the connection being edited.
            descriptorView.SubMode = Connection.SubMode;

            return descriptorView;
        }

        /// <summary>
        /// The base class offers no alternative descriptors.
        /// </summary>
        protected virtual IConnectionTypeDescriptor[] GetDescriptors()
        {
            IConnectionTypeDescriptor[] descriptors = new ConnectionTypeDescriptor[] { };

            return descriptors;
        }

        /// <summary>
        /// Pages are saved in stack order. The first failure stops the loop, so earlier pages have
        /// already written their values and later ones are left unsaved. The dialog closes with
        /// Accept only when the pages, the group check and the mandatory properties all pass.
        /// Otherwise it stays open.
        /// </summary>
        protected virtual void Save()
        {
            bool error = false;

            // Save Each Page
            foreach (Widget widget in settingsStack.Children)
            {
                if (widget is IConnectionSettingPage settingPage)
                {
                    // The general page's group change is checked before that page writes anything.
                    // A refused group aborts the loop the same way a failed page save does.
                    if (widget is BaseGeneralSettingsView baseGeneralSettingsView)
                    {
                        if (!CanSaveInGroup(baseGeneralSettingsView.CurrentGroup, baseGeneralSettingsView.OldGroup))
                        {
                            error = true;
                            break;
                        }
                    }

                    // Any returning error make the save propagation fail
                    if (!settingPage.Save())
                    {
                        error = true;
                        break;
                    }
                }
            }

            // Outside the three template or default modes, the values the pages just wrote into
            // Connection are checked against the template's mandatory properties. This check runs
            // even when a page save already failed.
            if (ConnectionEditMode != ConnectionEditMode.SpecificSetting && ConnectionEditMode != ConnectionEditMode.GroupSettings && ConnectionEditMode != ConnectionEditMode.LocalGroupSettings)
            {
                // If Required Property IsNot Set
                if (!VerifyMandatoryProperties(Connection.Template.MandatoryProperties))
                {
                    error = true;
                }
            }

            // Save was valid
            if (!error)
            {
                // Respond comes before Hide, so whoever runs the dialog gets Accept.
                this.Respond(ResponseType.Accept);
                this.Hide();
            }
        }

        /// <summary>
        /// Maps each mandatory property to a string value taken from Connection and lets
        /// TemplateManager judge it. The first failing property returns false. Properties that do
        /// not apply in the current state are skipped with continue. Fields that are not strings
        /// pass string.Empty when unset. For example, NumberOfSocket with SocketCount 0 sends
        /// string.Empty, while SocketCount 2 skips the check.
        /// </summary>
        private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] templateMandatoryProperties)
        {
            foreach (MandatoryPropertyEntity property in templateMandatoryProperties)
            {
                string verifyValue;

                switch (property.Property)
                {
                    case MandatoryProperty.Description:
                        verifyValue = this.Connection.Description;
                        break;
                    case MandatoryProperty.Name:
                        verifyValue = this.Connection.Name;
                        break;
                    case MandatoryProperty.CustomField1:
                        verifyValue = this.Connection.MetaInformation.CustomField1Value;
                        break;
                    case MandatoryProperty.CustomField2:
                        verifyValue = this.Connection.MetaInformation.CustomField2Value;
                        break;
                    case MandatoryProperty.CustomField3:
                        verifyValue = this.Connection.MetaInformation.CustomField3Value;
                        break;
                    case MandatoryProperty.CustomField4:
                        verifyValue = this.Connection.MetaInformation.CustomField4Value;
                        break;
                    case MandatoryProperty.CustomField5:
                        verifyValue = this.Connection.MetaInformation.CustomField5Value;
                        break;
                    case MandatoryProperty.AlternateServers:
                        // Alternate servers are not required when the alternate host is used
                        // instead of the main one.
                        if (Connection.AlternateHostMode == AlternateHostMode.UseAlternateHostInstead)
                        {
                            continue;
                        }

                        verifyValue = this.Connection.AlternateHosts;
                        break;
                    case MandatoryProperty.Keywords:
                        verifyValue = this.Connection.MetaInformation.Keywords;
                        break;
                    case MandatoryProperty.ServerHomePageUrl:
                        verifyValue = this.Connection.MetaInformation.ServerHomePageUrl;
                        break;
                    case MandatoryProperty.InventoryManagementUrl:
                        verifyValue = this.Connection.MetaInformation.InventoryManagementUrl;
                        break;
                    case MandatoryProperty.ConfluenceDocumentationUrl:
                        verifyValue = this.Connection.ConfluenceDocumentationUrl;
                        break;
                    case MandatoryProperty.IP:
                        verifyValue = this.Connection.MetaInformation.IP;
                        break;
                    case MandatoryProperty.MachineName:
                        verifyValue = this.Connection.MetaInformation.MachineName;
                        break;
                    case MandatoryProperty.MAC:
                        verifyValue = this.Connection.MetaInformation.MAC;
                        break;
                    case MandatoryProperty.Site:
                        verifyValue = this.Connection.MetaInformation.Site;
                        break;
                    case MandatoryProperty.Version:
                        verifyValue = this.Connection.MetaInformation.Version;
                        break;
                    case MandatoryProperty.VirtualMachineName:
                        // The virtual machine name and type are only required when the connection
                        // is marked as a virtual machine.
                        if (!this.Connection.MetaInformation.IsVirtualMachine)
                        {
                            continue;
                        }

                        verifyValue = this.Connection.MetaInformation.VirtualMachineName;
                        break;
                    case MandatoryProperty.VirtualMachineType:
                        if (!this.Connection.MetaInformation.IsVirtualMachine)
                        {
                            continue;
                        }

                        verifyValue = this.Connection.MetaInformation.VirtualMachineType;
                        break;
                    case MandatoryProperty.CPU:
                        verifyValue = this.Connection.MetaInformation.Cpu;
                        break;
                    case MandatoryProperty.NumberOfSocket:
                        // A socket count above zero satisfies the rule directly. Otherwise
                        // string.Empty goes to TemplateManager. The CPU-count, logical-CPU,
                        // purchase-date and warranty cases below follow the same pattern.
                        if (this.Connection.MetaInformation.SocketCount > 0)
                        {
                            continue;
                        }

                        verifyValue = string.Empty;
                        break;
                    case MandatoryProperty.SocketType:
                        verifyValue = this.Connection.MetaInformation.SocketType;
                        break;
                    case MandatoryProperty.NumberOfCPU:
                        if (this.Connection.MetaInformation.CPUCoreCount > 0)
                        {
                            continue;
                        }

                        verifyValue = string.Empty;
                        break;
                    case MandatoryProperty.NumberOfLogicalCPU:
                        if (this.Connection.MetaInformation.LogicalCPUCount > 0)
                        {
                            continue;
                        }

                        verifyValue = string.Empty;
                        break;
                    case MandatoryProperty.Memory:
                        verifyValue = this.Connection.MetaInformation.Memory;
                        break;
                    case MandatoryProperty.Manufacturer:
                        verifyValue = this.Connection.MetaInformation.Manufacturer;
                        break;
                    case MandatoryProperty.Model:
                        verifyValue = this.Connection.MetaInformation.ModelInformation;
                        break;
                    case MandatoryProperty.Drives:
                        verifyValue = this.Connection.MetaInformation.Drives;
                        break;
                    case MandatoryProperty.PurchaseDate:
                        if (this.Connection.MetaInformation.PurchaseDate.HasValue)
                        {
                            continue;
                        }
                        verifyValue = string.Empty;
                        break;
                    case MandatoryProperty.Vendor:
                        // Vendor text takes priority. When it is null or empty, the vendor link ID
                        // is checked instead.
                        verifyValue = !string.IsNullOrEmpty(this.Connection.MetaInformation.Vendor) ? this.Connection.MetaInformation.Vendor : this.Connection.MetaInformation.VendorLinkID;
                        break;
                    case MandatoryProperty.SerialNumber:
                        verifyValue = this.Connection.MetaInformation.SerialNumber;
                        break;
                    case MandatoryProperty.Warranty:
                        if (this.Connection.MetaInformation.Warranty.HasValue)
                        {
                            continue;
                        }
                        verifyValue = string.Empty;
                        break;
                    default:
                        // A property value without a case here throws instead of being silently
                        // accepted.
                        throw new ArgumentOutOfRangeException();
                }

                if (!TemplateManager.VerifyMandatoryProperty(property, verifyValue))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces the type-specific page. The previous view leaves the stack, and a new one comes
        /// from the add-on factory for integrated add-ons or from the regular factory otherwise.
        /// IsNew and IsDuplicate are set before Initialize so the view can use them. A null result
        /// adds no page.
        /// </summary>
        protected virtual void AddCustomView()
        {
            RemoveViewFromStack(customizedView);

            customizedView = Descriptor.IsIntegratedAddOn ? SettingsViewFactories.AddOnSettingsView.Create(Descriptor, Connection) : SettingsViewFactories.SettingsView.Create(Descriptor, Connection, ConnectionEditMode);

            if (customizedView is BaseConnectionSettingsView baseSettingsView)
            {
                baseSettingsView.IsNew = IsNew;
                baseSettingsView.IsDuplicate = ConnectionEditMethod == ConnectionEditMethod.Duplicate;
                baseSettingsView.Initialize();
            }

            if (customizedView != null)
            {
                // The page title is the descriptor's name, which also becomes the stack child
                // name.
                this.AddPage(customizedView, Descriptor.Name, Descriptor.SvgName.GetSvgSmallImage().ToPixbuf());
            }
        }

        protected virtual void TypeSelectionFormOnSelectedChanged(object sender, EventArgs args)
        { }

        /// <summary>
        /// The title is both the stack child name and the text in column 1 of the store. Row
        /// selection and GoToPage find pages by this title, and store rows follow the order of the
        /// calls.
        /// </summary>
        protected void AddPage(Widget view, string title, Pixbuf image)
        {
            settingsStack.AddNamed(view, title);

            settingsStore.AppendValues(image, title);
        }

        /// <summary>
        /// Null is ignored, so AddCustomView can call this before any custom view exists.
        /// </summary>
        protected void RemoveViewFromStack(Widget view)
        {
            if (view != null)
            {
                settingsStack.Remove(view);
            }
        }

        /// <summary>
        /// The base rule needs all of these: security support, no private vault as the current one,
        /// a non-null connection, and a connection that is neither a legacy child nor a
        /// sub-connection. On a hub the user must also be able to edit security on this connection,
        /// and the connection must not be the root.
        /// </summary>
        protected bool IsPermissionCategoryVisible()
        {
            bool canViewSecurityTab = ConnectionManager.DataSource.IsSecuritySupported
                                      && !PrivateConnectionManager.IsCurrent
                                      && Connection != null
                                      && (!Connection.IsChildLegacy // The Connection can't be a child of a Legacy Connection
                                          && !Connection.IsSubConnection); // The Connection can't be an SubConnection

            if (DataSourceManager.IsHub)
            {
                return EngineCurrencyManager.EngineOrDefault(Connection).Role.CanEditSecurity(Connection)
                       && Connection != RootConnectionManager.RootConnection && canViewSecurityTab; // The Connection can't be a Root Connection
            }

            return canViewSecurityTab;
        }

        /// <summary>
        /// Clears only the sidebar rows. Stack children stay in place.
        /// </summary>
        private void ClearStore()
        {
            this.settingsStore.Clear();
        }

        /// <summary>
        /// Decides whether the connection may be saved into its target group, showing a message
        /// when it may not. Non-Connection edit modes and the private vault always pass. Values
        /// containing ";" go to the multi-group path. Otherwise the checks run in order: department
        /// rules, unchanged-group shortcut, move right, root placement, then add rights in the
        /// target group.
        /// </summary>
        private bool CanSaveInGroup(string group, string oldGroup)
        {
            if (ConnectionEditMode != ConnectionEditMode.Connection || PrivateConnectionManager.IsCurrent)
            {
                return true;
            }

            // A ";" in either value means several groups, so each added and removed group must be
            // checked on its own.
            if (group?.Contains(";") == true || oldGroup?.Contains(";") == true) // Handle Shortcut with XOR(;)
            {
                return CanSaveInGroupWithShortcuts(group, oldGroup);
            }

            // With departments, an empty group (the root) is refused outright. An unchanged group
            // passes. Moving into a group that spans departments is refused.
            if (ConnectionManager.DataSource.Filters.HasDepartments)
            {
                if (string.IsNullOrEmpty(group))
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                    return false;
                }

                if (!this.HasGroupChanged(group, oldGroup))
                {
                    return true;
                }

                if (GroupConnectionTypeManager.IsCrossDepartment(group))
                {
                    UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edit, CanSaveResult.ValidationError.CrossDepartment));
                    return false;
                }
            }

            // New entries, including duplicates, are checked as additions and existing ones as
            // edits.
            SaveMode mode = IsNew ? SaveMode.Add : SaveMode.Edit;

            // Editing without moving needs no further group check.
            if (!IsNew && !this.HasGroupChanged(group, oldGroup))
            {
                return true;
            }

            if (this.HasGroupChanged(group, oldGroup))
            {
                // Moving an existing connection needs the move right in its current engine.
                if (!IsNew && !EngineCurrencyManager.EngineOrDefault(Connection).Role.CanMove(Connection))
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                    return false;
                }
            }

            // An empty group means the root, which is allowed only when root additions are
            // permitted.
            if (string.IsNullOrEmpty(group))
            {
                if (!RootConnectionManager.CanAddInRoot)
                {
                    UIManager.ShowAccessDenied(new CanSaveResult(mode, CanSaveResult.ValidationError.RootNotAllowed));
                    return false;
                }

                return true;
            }

            // Any other target group must grant add rights. A refusal shows the returned result.
            CanSaveResult result = Engine.Security.CanAddInGroup(group);

            if (result.Result)
            {
                return true;
            }

            UIManager.ShowAccessDenied(result);

            return false;
        }

        /// <summary>
        /// Compares the old and new ";"-separated lists. Every group removed from the list needs
        /// edit rights, and every group added needs the full placement checks. Groups in both lists
        /// are not checked. For example, old "A;B" and new "B;C" check edit rights in A and
        /// placement in C. Split keeps empty entries, so "A;" yields "A" and an empty root entry.
        /// </summary>
        private bool CanSaveInGroupWithShortcuts(string groups, string oldGroup)
        {
            if (ConnectionEditMode != ConnectionEditMode.Connection || PrivateConnectionManager.IsCurrent)
            {
                return true;
            }

            if (!IsNew)
            {
                if (!this.HasGroupChanged(groups, oldGroup))
                {
                    return true;
                }
            }
            else
            {
                // A new entry has no real previous groups. The old list is treated as empty, so
                // every target group is seen as newly added and gets its per-group check.
                oldGroup = string.Empty;
            }

            var saveGroups = groups.Split(new[] { ";" }, StringSplitOptions.None);
            // For a new entry the old list is empty, so there are no removed groups and every
            // target group counts as added.
            var addOnGroups = IsNew ? new string[0] : oldGroup.Split(new[] { ";" }, StringSplitOptions.None);

            // Verify rights in all removed groups.
            foreach (var addOnGroup in addOnGroups)
            {
                if (!saveGroups.Contains(addOnGroup))
                {
                    CanSaveResult result = Engine.Security.CanEditInGroup(addOnGroup);
                    if (!result.Result)
                    {
                        UIManager.ShowAccessDenied(result);
                        return false;
                    }
                }
            }

            // Verify rights in all new groups as if there had none. 
            // Further bussiness logic already exist for editing group rights.
            foreach (var saveGroup in saveGroups)
            {
                if (!addOnGroups.Contains(saveGroup))
                {
                    if (ConnectionManager.DataSource.Filters.HasDepartments)
                    {
                        if (string.IsNullOrEmpty(saveGroup))
                        {
                            UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                            return false;
                        }

                        if (GroupConnectionTypeManager.IsCrossDepartment(saveGroup))
                        {
                            UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edit, CanSaveResult.ValidationError.CrossDepartment));
                            return false;
                        }
                    }

                    // The mode follows IsNew, as in CanSaveInGroup. It decides which rights the
                    // added group must grant.
                    SaveMode mode = IsNew ? SaveMode.Add : SaveMode.Edit;

                    // For an existing entry, the move right is checked for each added group, so
                    // one refusal stops the whole save.
                    if (!IsNew && !EngineCurrencyManager.EngineOrDefault(Connection).Role.CanMove(Connection))
                    {
                        UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                        return false;
                    }

                    if (string.IsNullOrEmpty(saveGroup))
                    {
                        if (!RootConnectionManager.CanAddInRoot)
                        {
                            UIManager.ShowAccessDenied(new CanSaveResult(mode, CanSaveResult.ValidationError.RootNotAllowed));
                            return false;
                        }
                    }
                    else
                    {
                        CanSaveResult result;

                        // An addition needs add rights. An edit needs add rights and then edit
                        // rights in the same group, and the first refusal is shown.
                        if (mode == SaveMode.Add)
                        {
                            result = Engine.Security.CanAddInGroup(saveGroup);
                        }
                        else
                        {
                            result = Engine.Security.CanAddInGroup(saveGroup);
                            if (!result.Result)
                            {
                                UIManager.ShowAccessDenied(result);
                                return false;
                            }

                            result = Engine.Security.CanEditInGroup(saveGroup);
                        }

                        if (!result.Result)
                        {
                            UIManager.ShowAccessDenied(result);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The connection's own Always or Never setting decides first. Otherwise the inherited
        /// groups are scanned from the last array element to the first, and the first group whose
        /// setting is not Inherit decides. When nothing decides, or the connection is null, the tab
        /// is shown.
        /// </summary>
        private bool GetDocumentationTabVisibilityPermission(Connection connection)
        {
            if (connection != null)
            {
                // By inheritance
                switch (connection.ShowDocumentationTab)
                {
                    case SecurityRoleOverride.Always:
                        return true;
                    case SecurityRoleOverride.Never:
                        return false;
                }

                // Unless the connection uses credential inheritance, the lookup is restricted to
                // groups only.
                var isInheritanceFromGroupsOnly = connection.CredentialInheritedMode != CredentialInheritedMode.CredentialWithInheritance;
                var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, isInheritanceFromGroupsOnly);

                for (int i = groups.Length - 1; i > -1; i--)
                {
                    Connection groupConnection = groups[i];

                    if (groupConnection != null && groupConnection.ShowDocumentationTab != SecurityRoleOverride.Inherit)
                    {
                        switch (groupConnection.ShowDocumentationTab)
                        {
                            case SecurityRoleOverride.Always:
                                return true;
                            case SecurityRoleOverride.Never:
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the title in the selected sidebar row, or string.Empty when no row is selected.
        /// </summary>
        private string GetSettingPage()
        {
            if (this.tvSettings.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
            {
                return (string)model.GetValue(iter, COLUMN_SETTING_CATEGORY_NAME);
            }

            return string.Empty;
        }

        /// <summary>
        /// New and duplicated entries always count as changed, so they never take the
        /// unchanged-group shortcut.
        /// </summary>
        private bool HasGroupChanged(string group, string oldGroup)
        {
            return IsNew || group != oldGroup;
        }

        private void SelectFirstPage()
        {
            if (this.settingsStore.GetIterFirst(out TreeIter treeIter))
            {
                this.tvSettings.Selection.SelectIter(treeIter);
            }
        }

        /// <summary>
        /// Runs the type selection window modally. On Ok, the new descriptor is stored, the sidebar
        /// is cleared and the type-specific page is rebuilt. The finally block reselects the first
        /// row and syncs the selection view with Descriptor, on cancel and on errors as well.
        /// </summary>
        private void OnChangeType(object sender, EventArgs args)
        {
            using (var select = new TypeDescriptorSelectionWindow(Connection.ConnectionType, Descriptor))
            {
                try
                {
                    ResponseType response = (ResponseType)select.Run();

                    if (response == ResponseType.Ok)
                    {
                        Descriptor = select.SelectedDescriptor;

                        this.ClearStore();

                        this.AddCustomView();
                    }
                }
                finally
                {
                    select.Dispose();
                    this.SelectFirstPage();
                    this.typeSelectionView.SetActiveTypeDescriptor(this.Descriptor);
                }
            }
        }

        /// <summary>
        /// Lets the user pick a variable and inserts its text into the widget that had focus. Focus
        /// is read before the picker opens, so it refers to the field being edited. Parent
        /// variables are offered for new siblings and for sub-connections.
        /// </summary>
        private void OnVariables(object sender, EventArgs args)
        {
            var currentWidget = this.Focus;

            string text = UIManager.SelectVariable(new SelectVariableParameter(Connection.ConnectionType != ConnectionType.MultipleEntryList)
            {
                IncludeSession = true,
                IncludeParent = ConnectionEditMode == ConnectionEditMode.NewSibling
                                || Connection.IsSubConnection,
                IncludeSite = true,
                IncludeCustom = true
            });

            // Nothing happens if the picker returned no text or no widget had focus.
            if (string.IsNullOrEmpty(text) || currentWidget == null)
            {
                return;
            }

            // Any IEditable gets the text at its current position. For an Entry, the caret is
            // moved to the updated position. A TextView inserts at its buffer's cursor instead.
            // Other widgets are left unchanged.
            if (currentWidget is IEditable widget)
            {
                var position = widget.Position;

                // InsertText moves position past the inserted text, so the caret is placed right
                // after it.
                widget.InsertText(text, ref position);

                if (widget is Entry entry)
                {
                    entry.Position = position;
                }
            }
            else if (currentWidget is TextView textView)
            {
                textView.Buffer.InsertAtCursor(text);
            }
        }

        /// <summary>
        /// Shows the stack child whose name matches the selected row's title, without a transition
        /// animation.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.settingsStack.SetVisibleChildFull(this.GetSettingPage(), StackTransitionType.None);
        }

        /// <summary>
        /// Goes through the virtual Save, so subclass overrides apply to the save button.
        /// </summary>
        private void OnSave(object sender, EventArgs args)
        {
            this.Save();
        }

        /// <summary>
        /// Cancel only hides the dialog. It sends no response and saves no page.
        /// </summary>
        private void OnCancel(object sender, EventArgs args)
        {
            this.Hide();
        }
    }
}
