/*
 * Builds and runs the modal editor for one connection's settings: a sidebar list of categories on
 * the left and a stack of settings pages on the right. The constructor decides which pages exist
 * from the connection type, the edit mode, the data source and role rights, and adds each page
 * through AddPage, which keeps the stack and the sidebar list in step. Selecting a sidebar row
 * shows the stack page with the same title. Pages talk to each other through DispatchSignal. Save
 * asks every page to store its values, then checks group permissions and the template's mandatory
 * properties before accepting the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Connections;
using Client.Views.Connections.AssetSettings;
using Client.Views.Connections.EventsSettings;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;
using Builder = Gtk.Builder;
using Type = System.Type;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using ConnectionRootSettingsView = Client.Views.Connections.ConnectionRootSettingsView;
using ConnectionSecuritySettingsView = Client.Views.Connections.ConnectionSecuritySettingsView;
using TypeDescriptorSelectionView = Client.Views.Connections.TypeDescriptorSelectionView;

namespace Client.Windows.ConnectionSettings
{
    using Extensions = Daldevel.RemoteDesktopManager.Extensions;
    /// <summary>
    /// Base window that subclasses extend by overriding GetGeneralSettings, GetDescriptors,
    /// GetTypeSelectionForm, AddCustomView and the type-change handler. It also acts as the
    /// option-change dispatcher for its own pages.
    /// </summary>
    public abstract class BaseConnectionSettingsWindow : BaseModalDialog, IPasswordGeneratorSettings, ITouchConnection, IOptionChangeDispatcher
    {
        /// <summary>
        /// Index of the sidebar store column that holds the page title. Column 0 holds the icon and
        /// column 1 holds the title, matching the order AddPage appends them. GetSettingPage reads
        /// this column to find the stack child to show.
        /// </summary>
        private const int COLUMN_SETTING_CATEGORY_NAME = 1;
        #region Fields

        /// <summary>
        /// Backing value for DisableChangeTypes. The setter also pushes it to the type selection
        /// view.
        /// </summary>
        private bool disableTypeChange = false;

        /// <summary>
        /// Type-specific page produced by AddCustomView. It is kept so a later type change can
        /// remove it from the stack, and so GetEmbeddedForm can move it into a notebook.
        /// </summary>
        protected Widget customizedView;
        /// <summary>
        /// Set only when the permissions page is added and the data source is not a hub. Reset uses
        /// it and tolerates null.
        /// </summary>
        protected ConnectionPermissionsSettingsView permissionsSettingsView;
        /// <summary>
        /// Type picker placed in frmChangeType. It stays null when the constructor receives no type
        /// descriptor, so callers use ?. on it.
        /// </summary>
        protected ITypeDescriptorSelection typeSelectionView;

        /// <summary>
        /// The Builder.Object fields are filled by builder.Autoconnect in the private constructor.
        /// They are null before that call, so nothing may touch them earlier in construction.
        /// </summary>
        [Builder.Object]
        private readonly Button butChangeType;
        [Builder.Object]
        private readonly Button butViewVariableList;
        [Builder.Object]
        private readonly Button butSave;
        [Builder.Object]
        private readonly Stack settingsStack;
        [Builder.Object]
        private readonly TreeView tvSettings;
        [Builder.Object]
        private readonly ListStore settingsStore;
        [Builder.Object]
        private readonly Frame frmChangeType;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Public entry point for subclasses. It creates a fresh builder and passes it to the
        /// private constructor, so the window and its widgets come from the same builder instance.
        /// </summary>
        protected BaseConnectionSettingsWindow(ConnectionEngine engine, Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionOverrideMode overrideMode, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false, bool isMyDefaultPrivateKeyMode = false, bool isMyDefaultPrivilegedAccountMode = false, bool isMyDefaultCredentialsMode = false, MyAccountSettingsCredentialMode myAccountSettingsCredentialMode = MyAccountSettingsCredentialMode.None)
            : this(engine, connection, typeDescriptor, overrideMode, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, isMyDefaultPrivateKeyMode, isMyDefaultPrivilegedAccountMode, isMyDefaultCredentialsMode, myAccountSettingsCredentialMode, BuilderHelper.CreateBuilder())
        {
            // Runs only after the whole chained constructor has finished. The dispatcher is
            // therefore signalled ready only once every page exists.
            OptionChangeManager.SignalDispatcherReady(this);
        }

        /// <summary>
        /// Takes the root window object from the builder for the base dialog, then wires widgets,
        /// labels and pages. Pages go into the sidebar in the order AddPage is called, and that
        /// order is the order the user sees.
        /// </summary>
        private BaseConnectionSettingsWindow(ConnectionEngine engine, Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionOverrideMode overrideMode, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral, bool canChangeType, bool isMyDefaultPrivateKeyMode, bool isMyDefaultPrivilegedAccountMode, bool isMyDefaultCredentialsMode, MyAccountSettingsCredentialMode myAccountSettingsCredentialMode, Builder builder) : base(engine, builder.GetRawOwnedObject("BaseConnectionSettingsWindow"))
        {
            this.Connection = connection;
            // Must run before any Builder.Object field is used, because it is what assigns them.
            builder.Autoconnect(this);
            this.Translate();
            // Registers this window to receive option changes. The Destroyed handler below undoes
            // it, so a destroyed window stays out of dispatch.
            OptionChangeManager.RegisterDispatcher(this, false);

            if (connectionEditMethod == ConnectionEditMethod.Edit)
            {
                this.butSave.Label = UIResources.lblUpdate;
            }
            else
            {
                this.butSave.Label = UIResources.lblAdd;
            }

            this.Destroyed += (sender, args) =>
            {
                OptionChangeManager.UnregisterDispatcher(this);
            };

            this.Title = connection.Name;
            this.Descriptor = typeDescriptor;
            this.OverrideMode = overrideMode;
            this.ConnectionEditMode = connectionEditMode;
            this.ConnectionEditMethod = connectionEditMethod;
            this.MyAccountSettingsCredentialMode = myAccountSettingsCredentialMode;
            // A duplicate counts as new, so pages and group checks treat it as an add even when
            // isNew is false.
            this.IsNew = isNew || connectionEditMethod == ConnectionEditMethod.Duplicate;
            this.IsDuplicate = connectionEditMethod == ConnectionEditMethod.Duplicate;
            // A duplicate is flagged as missing password rights when the user either cannot view
            // the source's password or cannot view its sensitive information. Either check alone
            // is enough.
            this.IsDuplicateAndMissingViewPassRights = this.IsDuplicate && (!engine.Security.CanViewPassword(connection, false, false) || !engine.Role.CanViewSensitiveInformation(connection));
            this.butChangeType.Visible = canChangeType;
            // The variable button appears only with no override mode and when the account
            // credential mode is neither Shared nor Imported.
            this.butViewVariableList.Visible = this.OverrideMode == ConnectionOverrideMode.None && this.MyAccountSettingsCredentialMode != MyAccountSettingsCredentialMode.Shared && this.MyAccountSettingsCredentialMode != MyAccountSettingsCredentialMode.Imported;

            BaseGeneralSettingsView generalView = null;
            // The general page comes first so it becomes the selected page. Subclasses that return
            // null from GetGeneralSettings get no general page.
            if (showGeneral)
            {
                generalView = this.GetGeneralSettings();
                if (generalView is not null)
                {
                    generalView.IsDuplicate = this.IsDuplicate;
                    generalView.IsDuplicateAndMissingViewPassRights = this.IsDuplicateAndMissingViewPassRights;
                    this.AddPage(generalView, UIResources.lblGeneral, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.General)));
                }
            }

            // Adds the type-specific page right after the general page.
            this.AddCustomView();

            // Root connections get neither the type-specific page shown nor a description page.
            if (Connection.ConnectionType != ConnectionType.Root)
            {
                this.customizedView?.Show();

                this.AddPage(new ConnectionMoreInformationSettingsView(Engine, connection, ConnectionEditMethod), UIResources.lblDescription, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Description)));
            }

            // When the type can be changed, only the general, type-specific and description pages
            // are built. Every other category below needs canChangeType to be false.
            if (!canChangeType)
            {
                if (Connection.ConnectionType != ConnectionType.Root)
                {
                    this.AddPage(new ConnectionUserInterfaceSettingsView(Engine, connection), UIResources.lblUserInterface, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.UserInterface)));
                    this.AddPage(new ConnectionCustomFieldsSettingsView(Engine, connection, ConnectionEditMode.Default), UIResources.gbCustomFields, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.CustomField)));
                }
                else
                {
                    this.AddPage(new ConnectionRootUserInterfaceSettingsView(Engine, connection), UIResources.lblUserInterface, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.UserInterface)));
                }

                // The template page appears only in Template, MyDefault or MyPrivilegedDefault
                // mode, and never in the event-list view.
                if (this.Connection != null && this.IsTemplateOrDefaultSettingsMode && this.ConnectionEditMode != ConnectionEditMode.EventListView)
                {
                    this.AddPage(new ConnectionTemplateSettingsView(Engine, connection, ConnectionEditMode), UIResources.gbTemplateSettings, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Template)));
                }

                // VPN settings go to sessions and groups, except playlist and VPN types
                // themselves.
                if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsGroupType(Connection))
                {
                    if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsVPNType(Connection))
                    {
                        this.AddPage(new ConnectionVPNSettingsView(Engine, connection), UIResources.gbVPNTunnelGateway, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.VPN)));
                    }
                }


                // Among session types, only SSHShell connections get a jump host page.
                if (Connection.ConnectionType != ConnectionType.Root && ConnectionDefinitionManager.IsSessionType(Connection) && this.Connection != null)
                {
                    if (this.Connection.ConnectionType == ConnectionType.SSHShell)
                    {
                        this.AddPage(new ConnectionJumpHostSettingsView(Engine, connection), UIResources.lblJumpHost, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Jump)));
                    }
                }


                if (this.IsPermissionCategoryVisible())
                {
                    Widget securitySettingsView;
                    // A non-hub data source uses the page kept in permissionsSettingsView so Reset
                    // can reach it. A hub uses a separate view that is not stored.
                    if (!DataSourceManager.IsHub)
                    {
                        this.permissionsSettingsView = new ConnectionPermissionsSettingsView(Engine, connection, connectionEditMethod, this.IsNew);
                        securitySettingsView = this.permissionsSettingsView;
                    }
                    else
                    {
                        securitySettingsView = new ConnectionPermissionsHubSettingsView(Engine, connection, connectionEditMethod, this.IsNew);
                    }
                    this.AddPage(securitySettingsView, UIResources.lblPermissions, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.SecurityPermissions)));
                }

                if ((ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsCredentialType(Connection) || ConnectionDefinitionManager.IsDataEntryType(Connection) || ConnectionDefinitionManager.IsGroupType(Connection)) && !ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection))
                {
                    this.AddPage(new ConnectionPasswordManagementSettingsView(Engine, connection), UIResources.gbPasswordManagement, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.PasswordManagement)));
                }

                // Root shows security settings only when the data source supports security. Every
                // other type always gets the page. The flags passed in pick the "my default"
                // variants of that page.
                if (Connection.ConnectionType != ConnectionType.Root || ConnectionManager.DataSource.IsSecuritySupported)
                {
                    this.AddPage(new ConnectionSecuritySettingsView(Engine, connection) { IsMyDefaultPrivateKeyMode = isMyDefaultPrivateKeyMode, IsMyDefaultPrivilegedAccountMode = isMyDefaultPrivilegedAccountMode, IsMyDefaultCredentialsMode = isMyDefaultCredentialsMode }, UIResources.lblSecuritySettings, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.SecuritySettings)));
                }

                // && binds tighter than ||. A session qualifies only when its type supports
                // recording, while any group or the root qualifies outright. The data source check
                // below still applies to all of them.
                if (ConnectionDefinitionManager.IsSessionType(this.Connection)
                    && ConnectionTypeManager.SupportSessionRecording(Engine, this.Connection.ConnectionType, this.Connection.ConnectionSubType)
                    || ConnectionDefinitionManager.IsGroupType(this.Connection) || Connection.ConnectionType == ConnectionType.Root)
                {

                    if (SessionRecordingManager.IsSupported(ConnectionManager.DataSource))
                    {
                        this.AddPage(new ConnectionSessionRecordingSettingsView(Engine, connection), UIResources.gbSessionRecording, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.SessionRecording)));
                    }
                }

                if (this.Connection.ConnectionType == ConnectionType.Root)
                {
                    this.AddPage(new ConnectionRootSettingsView(Engine, connection, ConnectionEditMode), UIResources.lblSettings, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Options)));
                }

                // The asset page is left out for the root, when the context cannot view
                // information, in private-key default mode, and for crypto-key data entries,
                // playlists, session script tools and sync types.
                if (!(this.Connection.ConnectionType == ConnectionType.Root || Engine.Context.CanViewInformations == false || isMyDefaultPrivateKeyMode || Connection.DataEntry.HasType(DataEntryConnectionType.CryptoKey) || ConnectionDefinitionManager.IsPlaylistType(this.Connection) || ConnectionDefinitionManager.IsSessionScriptToolType(this.Connection) || ConnectionDefinitionManager.IsSyncType(this.Connection)))
                {
                    this.AddPage(new ConnectionAssetSettingsView(Engine, connection), UIResources.lblAsset, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Asset)));
                }

                if (this.Connection.ConnectionType != ConnectionType.Root)
                {
                    if ((ConnectionDefinitionManager.IsSessionType(this.Connection) || ConnectionDefinitionManager.IsDataEntryType(this.Connection)))
                    {
                        if (!ConnectionDefinitionManager.IsPlaylistType(this.Connection) && !ConnectionDefinitionManager.IsSyncType(this.Connection))
                        {
                            this.AddPage(new ConnectionEventsSettingsView(Engine, this.Connection), UIResources.lblEvents, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Events)));
                        }
                    }
                }

                if ((ConnectionDefinitionManager.IsSessionType(this.Connection) || ConnectionDefinitionManager.IsDataEntryType(this.Connection) || ConnectionDefinitionManager.IsGroupType(this.Connection)))
                {
                    if (!ConnectionDefinitionManager.IsPlaylistType(this.Connection) && !ConnectionDefinitionManager.IsSyncType(this.Connection))
                    {
                        this.AddPage(new ConnectionOTPSettingsView(Engine, connection), StaticResources.OTP, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.OTP)));
                    }
                }

                if ((ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsContactType(Connection) || ConnectionDefinitionManager.IsDataEntryType(Connection)))
                {
                    if (SubConnectionManager.IsSupported && this.ConnectionEditMode == ConnectionEditMode.Default && !ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection) && Connection.ConnectionType != ConnectionType.Root)
                    {
                        this.AddPage(new ConnectionSubConnectionsSettingsView(Engine, connection), UIResources.gbSubConnections, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.SubConnection)));
                    }
                }

                // Log pages need log support on the data source. A private connection also needs
                // private vault logs to be included. Data entries and documents use the data-entry
                // log view, while sessions, credentials and groups use the session log view, under
                // the same title.
                if ((ConnectionDefinitionManager.IsSessionType(this.Connection) || ConnectionDefinitionManager.IsDataEntryType(this.Connection) || ConnectionDefinitionManager.IsDocumentType(connection) || ConnectionDefinitionManager.IsCredentialType(this.Connection) || ConnectionDefinitionManager.IsGroupType(this.Connection)))
                {
                    if (ConnectionManager.DataSource.Log.IsSupported && this.Connection != null)
                    {
                        if (!this.Connection.IsPrivate || ConnectionManager.DataSourceSettings.IncludePrivateVaultLogs)
                        {
                            if (!ConnectionDefinitionManager.IsPlaylistType(this.Connection) && !ConnectionDefinitionManager.IsSyncType(this.Connection))
                            {
                                if (ConnectionDefinitionManager.IsDataEntryType(connection) || ConnectionDefinitionManager.IsDocumentType(connection))
                                {
                                    this.AddPage(new ConnectionDataEntryLogSettingsView(Engine, connection), UIResources.lblLogs, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Log)));
                                }
                                else if (ConnectionDefinitionManager.IsSessionType(connection) || ConnectionDefinitionManager.IsCredentialType(connection) || ConnectionDefinitionManager.IsGroupType(connection))
                                {
                                    this.AddPage(new ConnectionSessionLogSettingsView(Engine, connection), UIResources.lblLogs, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Log)));
                                }
                            }
                        }
                    }
                }

                // Documentation needs a non-root connection, the documentation right, an online
                // data source and the tab permission resolved by
                // GetDocumentationTabVisibilityPermission. It also needs a non-private connection,
                // and handbook support either on the engine's data source or as an external
                // handbook.
                if (Connection.ConnectionType != ConnectionType.Root && Engine.Role.HasAccess(this.Connection, SecurityRoleRight.Documentation) && !ConnectionManager.DataSource.IsOffline && this.GetDocumentationTabVisibilityPermission(this.Connection))
                {
                    if (this.Connection is null || !(ConnectionManager.DataSource is RDMSConnectionDataSource) || this.Connection.IsChildLegacy == false)
                    {
                        if (this.Connection is not null && this.Connection.IsPrivate == false)
                        {
                            if (Engine.DataSource.Handbook.IsSupported || DataSourceManager.CurrentUIDataSource.Handbook.IsExternalSupported)
                            {
                                this.AddPage(new ConnectionDocumentationSettingsView(Engine, connection), UIResources.lblDocumentation, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Documentation)));
                            }
                        }
                    }
                }

                if (Connection.ConnectionType != ConnectionType.Root)
                    this.AddPage(new ConnectionAdvancedSettingsView(Engine, connection), UIResources.lblAdvanced, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Advanced)));

                if (ConnectionDefinitionManager.IsSessionType(Connection) && !ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection) && Connection.ConnectionType != ConnectionType.Root)
                {
                    this.AddPage(new ConnectionHomePageSettingsView(Engine, connection), UIResources.lblHomePage, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Home)));
                    this.AddPage(new ConnectionWakeOnLanSettingsView(Engine, connection), UIResources.lblWakeOnLAN, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.WakeOnLan)));
                }
            }

            // Built after AddCustomView because the default GetTypeSelectionForm stores
            // customizedView in the selection view.
            if (typeDescriptor is not null)
            {
                this.typeSelectionView = this.GetTypeSelectionForm(typeDescriptor);
                this.frmChangeType.Add(this.typeSelectionView as Widget);
            }

            // Selecting the first row raises the selection-changed handler, which makes the
            // matching stack page visible.
            this.SelectFirstPage();

            if (generalView is not null && showGeneral)
            {
                generalView.SetFocusName();
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Both interfaces expose the same engine through explicit implementations.
        /// </summary>
        IConnectionEngine ITouchConnection.Engine => Engine;

        IConnectionEngine IPasswordGeneratorSettings.Engine => this.Engine;

        protected bool IsDuplicateAndMissingViewPassRights { get; set; }

        public bool IsReady { get; set; }

        /// <summary>
        /// True only when the edit mode is View.
        /// </summary>
        public bool IsViewMode => ConnectionEditMode == ConnectionEditMode.View;

        /// <summary>
        /// Template, MyDefault and MyPrivilegedDefault modes skip the mandatory property check in
        /// Save and enable the template page.
        /// </summary>
        public bool IsTemplateOrDefaultSettingsMode => ConnectionEditMode is ConnectionEditMode.Template or ConnectionEditMode.MyDefault or ConnectionEditMode.MyPrivilegedDefault;

        /// <summary>
        /// Copied into the type selection view when the default GetTypeSelectionForm builds it.
        /// </summary>
        public virtual bool AllowChangeType => true;
        
        /// <summary>
        /// Setting this forwards the value to whichever of the two known selection view types is in
        /// use. Any other ITypeDescriptorSelection only keeps the local value.
        /// </summary>
        public virtual bool DisableChangeTypes
        {
            get => disableTypeChange;
            set
            {
                disableTypeChange = value;
                if (typeSelectionView is ConnectionTypeSelectionView connectionView)
                {
                    connectionView.DisableChangeTypes = value;
                }

                if (typeSelectionView is TypeDescriptorSelectionView descriptorView)
                {
                    descriptorView.DisableChangeTypes = value;
                }
            }
        }

        public bool AllowMultiEntryList { get; set; }

        public Connection Connection { get; }

        /// <summary>
        /// Null for a truly new entry, because nothing is stored yet. A duplicate returns the
        /// source connection. CanSaveInGroup passes this to the move-rights check.
        /// </summary>
        public Connection TouchConnection => this.IsNew && !this.IsDuplicate ? null : this.Connection;

        public bool IsDuplicate { get; set; }

        public bool IsNew { get; protected set; }

        /// <summary>
        /// Null by default. Subclasses override it to supply password generator rules.
        /// </summary>
        public virtual PasswordComplexity PasswordComplexity => null;

        protected IConnectionTypeDescriptor Descriptor { get; set; }

        protected ConnectionOverrideMode OverrideMode { get; set; }

        protected ConnectionEditMode ConnectionEditMode { get; set; }

        protected ConnectionEditMethod ConnectionEditMethod { get; set; }

        protected MyAccountSettingsCredentialMode MyAccountSettingsCredentialMode { get; set; }

        /// <summary>
        /// A fresh array of stack pages that derive from BaseConnectionSettingsView, in stack
        /// order. Pages that only implement interfaces are not included.
        /// </summary>
        protected BaseConnectionSettingsView[] SettingsViewList => settingsStack.Children.OfType<BaseConnectionSettingsView>().ToArray();

        #endregion Properties

        #region Methods


        /// <summary>
        /// Handles option changes raised by pages. "GoToPage" switches the visible page and stops
        /// there. Every other option, "SelectedTypeChanged" included, is forwarded to each page
        /// that implements IOptionChangeAware, except the page that raised it, so a page does not
        /// receive its own change back.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            if (optionName == "SelectedTypeChanged")
            {
                // Only a ContactTypeDescriptor payload updates the type picker. Any other payload
                // is still forwarded to the pages.
                if (option is ContactTypeDescriptor descriptor)
                {
                    this.typeSelectionView.SetActiveTypeDescriptor(descriptor);
                }
            }

            else if (optionName == "GoToPage")
            {
                // The option must be a page title, because AddPage names each stack child by its
                // title. A non-string option makes this cast throw.
                string pageName = (string)option;
                this.settingsStack.SetVisibleChildFull(pageName, StackTransitionType.None);
                return;
            }

            foreach (Widget widget in this.settingsStack.Children)
            {
                if (widget != sender)
                {
                    if (widget is IOptionChangeAware optionChangeAware)
                    {
                        optionChangeAware.OptionChanged(optionName, option);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a read-only notebook that another view can embed. The type-specific page is moved
        /// out of this window's stack into the notebook. New description and asset pages are
        /// created for it, and every settings page in the notebook is switched to view-only.
        /// </summary>
        public Notebook GetEmbeddedForm()
        {
            var notebook = new Notebook();

            if (this.customizedView != null)
            {
                // NoShowAll keeps a ShowAll on the host container from revealing widgets inside
                // these pages that the pages keep hidden.
                customizedView.NoShowAll = true;
                // A widget can have only one parent, so it has to leave the stack before the
                // notebook can take it.
                this.RemoveViewFromStack(this.customizedView);
                notebook.AppendPage(customizedView, new Label(this.Descriptor?.Name ?? string.Empty));
            }

            notebook.AppendPage(new ConnectionMoreInformationSettingsView(Engine, this.Connection, this.ConnectionEditMethod) { NoShowAll = true }, new Label(UIResources.lblDescription));
            notebook.AppendPage(new ConnectionAssetSettingsView(this.Engine, this.Connection) { NoShowAll = true }, new Label(UIResources.lblAsset));

            foreach (Widget child in notebook.Children)
            {
                if (child is BaseConnectionSettingsView connectionSettingsView)
                {
                    connectionSettingsView.SetViewOnly();
                }
            }

            return notebook;
        }

        /// <summary>
        /// Hides every revealed password in the window and resets the permissions page when one was
        /// kept.
        /// </summary>
        public virtual void Reset()
        {
            this.ForceHidePasswordReveal(this);
            this.permissionsSettingsView?.Reset();
        }

        /// <summary>
        /// Walks the widget tree depth first. Each PasswordEntry is switched back to hidden, and
        /// every Container's children are visited recursively, so entries nested at any depth are
        /// covered.
        /// </summary>
        public void ForceHidePasswordReveal(Widget widget)
        {
            if (widget is PasswordEntry passwordEntry)
            {
                passwordEntry.ForceReveal(false);
            }

            if (widget is Container container)
            {
                foreach (Widget containerWidget in container.Children)
                {
                    this.ForceHidePasswordReveal(containerWidget);
                }
            }
        }

        /// <summary>
        /// No general page by default. Subclasses return one, and the constructor sets its
        /// duplicate flags before adding it.
        /// </summary>
        protected virtual BaseGeneralSettingsView GetGeneralSettings()
        {
            return null;
        }

        /// <summary>
        /// Default type picker, showing the current descriptor's image and name. The selection
        /// handler is attached before the descriptors are loaded. The connection's SubMode is
        /// copied to the picker last.
        /// </summary>
        protected virtual ITypeDescriptorSelection GetTypeSelectionForm(IConnectionTypeDescriptor typeDescriptor)
        {
            var view = new TypeDescriptorSelectionView
            {
                Image = typeDescriptor.GetLargeImage(),
                Text = typeDescriptor.Name,
                TypeDescriptor = typeDescriptor,
                FrameUserControl = this.customizedView,
                AllowChangeType = AllowChangeType
            };

            IConnectionTypeDescriptor[] descriptors = this.GetDescriptors();

            view.SelectedChanged += this.TypeSelectionFormOnSelectedChanged;

            view.LoadDescriptors(descriptors);

            view.SubMode = this.Connection.SubMode;

            return view;
        }

        /// <summary>
        /// Empty by default, so the default picker has nothing to choose from unless a subclass
        /// overrides this.
        /// </summary>
        protected virtual IConnectionTypeDescriptor[] GetDescriptors()
        {
            IConnectionTypeDescriptor[] descriptors =
                new ConnectionTypeDescriptor[0];

            return descriptors;
        }

        /// <summary>
        /// Saves pages in stack order and stops at the first page whose Save returns false. The
        /// dialog is accepted and hidden only when nothing failed. Otherwise it stays open for the
        /// user to correct.
        /// </summary>
        protected virtual void Save()
        {
            bool hasError = false;

            foreach (Widget widget in this.settingsStack.Children)
            {
                // Widgets that do not implement IConnectionSettingPage are skipped and never
                // saved.
                if (widget is IConnectionSettingPage settingPage)
                {
                    if (widget is BaseGeneralSettingsView generalView)
                    {
                        // For the general page, group permissions are checked before that page
                        // saves. A refused group stops the loop without saving that page or any
                        // page after it.
                        if (!this.CanSaveInGroup(generalView.CurrentGroup, generalView.OldGroup))
                        {
                            hasError = true;
                            break;
                        }
                    }

                    if (!settingPage.Save())
                    {
                        hasError = true;
                        break;
                    }
                }
            }

            // Runs even after a page failed, because hasError is not tested first. It uses the
            // values the pages have just written to the connection.
            if (!this.IsTemplateOrDefaultSettingsMode)
            {
                if (!this.VerifyMandatoryProperties(this.Connection.Template.MandatoryProperties))
                {
                    hasError = true;
                }
            }

            if (!hasError)
            {
                this.Respond(ResponseType.Accept);
                this.Hide();
            }
        }

        /// <summary>
        /// Checks each mandatory property named by the template against the connection's current
        /// value and returns false at the first one that TemplateManager rejects. An empty array
        /// returns true. A "continue" skips the check for that entry, either because it does not
        /// apply or because a non-string value is already present.
        /// </summary>
        private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] templateMandatoryProperties)
        {
            foreach (MandatoryPropertyEntity entity in templateMandatoryProperties)
            {
                string valueToCheck = null;

                switch (entity.Property)
                {
                    case MandatoryProperty.Description:
                        valueToCheck = this.Connection.Description;
                        break;

                    case MandatoryProperty.ConnectionName:
                        valueToCheck = this.Connection.Name;
                        break;

                    case MandatoryProperty.CustomField1:
                        valueToCheck = this.Connection.MetaInformation.CustomField1Value;
                        break;

                    case MandatoryProperty.CustomField2:
                        valueToCheck = this.Connection.MetaInformation.CustomField2Value;
                        break;

                    case MandatoryProperty.CustomField3:
                        valueToCheck = this.Connection.MetaInformation.CustomField3Value;
                        break;

                    case MandatoryProperty.CustomField4:
                        valueToCheck = this.Connection.MetaInformation.CustomField4Value;
                        break;

                    case MandatoryProperty.CustomField5:
                        valueToCheck = this.Connection.MetaInformation.CustomField5Value;
                        break;

                    case MandatoryProperty.AlternateHosts:
                        // Alternate hosts are only checked in manual alternate name mode.
                        if (this.Connection.AlternateHostMode != AlternateHostMode.ManualAlternateName)
                        {
                            continue;
                        }

                        valueToCheck = this.Connection.AlternateHosts;

                        break;

                    case MandatoryProperty.Keywords:
                        valueToCheck = this.Connection.MetaInformation.Keywords;
                        break;

                    case MandatoryProperty.ServerPageURl:
                        valueToCheck = this.Connection.MetaInformation.ServerHomePageUrl;
                        break;

                    case MandatoryProperty.InventoryManagementURL:
                        valueToCheck = this.Connection.MetaInformation.InventoryManagementUrl;
                        break;

                    case MandatoryProperty.DocumentationLink:
                        valueToCheck = this.Connection.ConfluenceDocumentationUrl;
                        break;

                    case MandatoryProperty.IPAddress:
                        valueToCheck = this.Connection.MetaInformation.IP;
                        break;

                    case MandatoryProperty.MachineName:
                        valueToCheck = this.Connection.MetaInformation.MachineName;
                        break;

                    case MandatoryProperty.MACAddress:
                        valueToCheck = this.Connection.MetaInformation.MAC;
                        break;

                    case MandatoryProperty.Site:
                        valueToCheck = this.Connection.MetaInformation.Site;
                        break;

                    case MandatoryProperty.Version:
                        valueToCheck = this.Connection.MetaInformation.Version;
                        break;

                    case MandatoryProperty.VirtualMachineName:
                        // Virtual machine fields are only checked when the connection is marked as
                        // a virtual machine.
                        if (!this.Connection.MetaInformation.IsVirtualMachine)
                        {
                            continue;
                        }

                        valueToCheck = this.Connection.MetaInformation.VirtualMachineName;

                        break;

                    case MandatoryProperty.VirtualMachineType:
                        if (!this.Connection.MetaInformation.IsVirtualMachine)
                        {
                            continue;
                        }

                        valueToCheck = this.Connection.MetaInformation.VirtualMachineType;

                        break;

                    case MandatoryProperty.CPU:
                        valueToCheck = this.Connection.MetaInformation.Cpu;
                        break;

                    case MandatoryProperty.SocketCount:
                        // Counts are not strings. A count of 0 or less is sent as an empty string
                        // to the verifier, and a positive count skips the check. For example,
                        // SocketCount 0 sends "" and SocketCount 2 skips.
                        if (this.Connection.MetaInformation.SocketCount <= 0)
                        {
                            valueToCheck = string.Empty;
                            break;
                        }
                        continue;

                    case MandatoryProperty.SocketType:
                        valueToCheck = this.Connection.MetaInformation.SocketType;
                        break;

                    case MandatoryProperty.CoreCount:
                        if (this.Connection.MetaInformation.CPUCoreCount <= 0)
                        {
                            valueToCheck = string.Empty;
                            break;
                        }
                        continue;

                    case MandatoryProperty.LogicalCPUCount:
                        if (this.Connection.MetaInformation.LogicalCPUCount <= 0)
                        {
                            valueToCheck = string.Empty;
                            break;
                        }
                        continue;

                    case MandatoryProperty.Memory:
                        valueToCheck = this.Connection.MetaInformation.Memory;
                        break;

                    case MandatoryProperty.Manufacturer:
                        valueToCheck = this.Connection.MetaInformation.Manufacturer;
                        break;

                    case MandatoryProperty.ModelInformation:
                        valueToCheck = this.Connection.MetaInformation.ModelInformation;
                        break;

                    case MandatoryProperty.Drives:
                        valueToCheck = this.Connection.MetaInformation.Drives;
                        break;

                    case MandatoryProperty.PurchaseDate:
                        // A date that is set skips the check. A null date is sent as an empty
                        // string.
                        if (this.Connection.MetaInformation.PurchaseDate != null)
                        {
                            continue;
                        }

                        valueToCheck = string.Empty;

                        break;

                    case MandatoryProperty.Vendor:
                        // Falls back to VendorLinkID when the vendor name is null or empty. A
                        // linked vendor with no typed name can therefore still pass.
                        valueToCheck = !string.IsNullOrEmpty(this.Connection.MetaInformation.Vendor) ? this.Connection.MetaInformation.Vendor : this.Connection.MetaInformation.VendorLinkID;
                        break;

                    case MandatoryProperty.SerialNumber:
                        valueToCheck = this.Connection.MetaInformation.SerialNumber;
                        break;

                    case MandatoryProperty.Warranty:
                        if (this.Connection.MetaInformation.Warranty != null)
                        {
                            continue;
                        }

                        valueToCheck = string.Empty;

                        break;

                    default:
                        // A MandatoryProperty value with no case here throws instead of being
                        // skipped silently.
                        throw new ArgumentOutOfRangeException();
                }

                if (!TemplateManager.VerifyMandatoryProperty(entity, valueToCheck))
                {
                    return false;
                }
            }

            return true;
        }
        

        /// <summary>
        /// Rebuilds the type-specific page from the current Descriptor. Any earlier page is removed
        /// from the stack first, so a type change does not leave the old page behind. Nothing is
        /// added when the descriptor is null, and the missing descriptor is only logged.
        /// </summary>
        protected virtual void AddCustomView()
        {
            this.RemoveViewFromStack(this.customizedView);

            if (this.Descriptor is not null)
            {

                var hasAddOnWithDefaultSettingsView = false;
                if (this.Descriptor is AddOnConnectionTypeDescriptor addOnDefinition)
                {
                    // An add-on that is integrated uses the add-on settings factory. Every other
                    // descriptor uses the general factory, which also receives the edit mode.
                    hasAddOnWithDefaultSettingsView = AddOnManager.GetAddOnInfo(addOnDefinition.AddOn.AddOnID).IsIntegrated;
                }

                this.customizedView = hasAddOnWithDefaultSettingsView
                    ? SettingsViewFactories.AddOnSettingsView.Create(this.Descriptor, Engine, Connection)
                    : SettingsViewFactories.SettingsView.Create(Descriptor, Engine, Connection, ConnectionEditMode);

                if (this.customizedView is BaseConnectionSettingsView settingsView)
                {
                    // New and duplicate flags have to be set before Initialize so the page can
                    // initialize with them.
                    settingsView.IsNew = this.IsNew;
                    settingsView.IsDuplicateAndMissingViewPassRights = this.IsDuplicateAndMissingViewPassRights;
                    settingsView.Initialize();
                }

                if (this.customizedView is not null)
                {
                    this.AddPage(customizedView, this.Descriptor.Name, Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(this.Descriptor.SvgName)));
                }
            }
            else
            {
                LogManager.LogSilentError("Descriptor for connection \"" + this.Connection.Name + "\" does not exist.");
            }
        }

        /// <summary>
        /// Does nothing by default. The default type picker's SelectedChanged event is wired to it.
        /// </summary>
        protected virtual void TypeSelectionFormOnSelectedChanged(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Adds the page to the stack, using the title as its name, and appends an icon and title
        /// row to the sidebar. Since selection looks up the stack child by that title, titles act
        /// as page keys.
        /// </summary>
        protected void AddPage(Widget view, string title, Gdk.Pixbuf image)
        {
            this.settingsStack.AddNamed(view, title);
            this.settingsStore.AppendValues(image, title);
        }

        /// <summary>
        /// Null is ignored, so the first AddCustomView call, made before any custom page exists, is
        /// harmless.
        /// </summary>
        protected void RemoveViewFromStack(Widget view)
        {
            if (view != null)
            {
                this.settingsStack.Remove(view);
            }
        }

        /// <summary>
        /// Permissions appear only when the data source supports security, the private vault is not
        /// current, and the connection exists and is neither a legacy child nor a subconnection. A
        /// hub also needs rights to edit security, and the connection must not be the root
        /// connection.
        /// </summary>
        protected bool IsPermissionCategoryVisible()
        {
            var isVisible = ConnectionManager.DataSource.IsSecuritySupported
                         && !PrivateConnectionManager.IsCurrent
                         && (this.Connection is not null && !this.Connection.IsChildLegacy && !this.Connection.IsSubConnection);

            if (DataSourceManager.IsHub)
            {
                return Engine.Role.CanEditSecurity(this.Connection) && this.Connection != Engine.RootConnection && isVisible;
            }

            return isVisible;
        }

        /// <summary>
        /// Empties only the sidebar list. Stack pages stay where they are.
        /// </summary>
        private void ClearStore()
        {
            this.settingsStore.Clear();
        }

        /// <summary>
        /// Decides whether the general page's group choice may be saved, showing a message on
        /// refusal. Non-default edit modes and the private vault always pass. A group string with
        /// ";" goes to the multi-group check. Otherwise the department rules run, then move rights
        /// when an existing entry changes group, then the right to add at the root or in the target
        /// group.
        /// </summary>
        private bool CanSaveInGroup(string group, string oldGroup)
        {
            if (this.ConnectionEditMode != ConnectionEditMode.Default)
            {
                return true;
            }

            if (PrivateConnectionManager.IsCurrent)
            {
                return true;
            }

            if (group != null && group.Contains(";") || oldGroup != null && oldGroup.Contains(";"))
            {
                return this.CanSaveInGroupWithShortcuts(group, oldGroup);
            }

            if (ConnectionManager.DataSource.Filters.HasDepartments)
            {
                // With departments, an empty group, meaning the root, is refused even before any
                // change check.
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
                    UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edit, CanSaveResult.ValidationError.CrossDepartment, null));
                    return false;
                }
            }

            var saveMode = this.IsNew ? SaveMode.Add : SaveMode.Edit;

            // An existing entry kept in the same group needs no further rights. A new entry always
            // counts as changed, so it is checked.
            if (!this.IsNew)
            {
                if (!this.HasGroupChanged(group, oldGroup))
                {
                    return true;
                }
            }

            if (this.HasGroupChanged(group, oldGroup))
            {
                // Moving an existing entry needs move rights on it. TouchConnection is the stored
                // connection here, because IsNew is false.
                if (!this.IsNew && !Engine.Role.CanMove(TouchConnection))
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                    return false;
                }
            }

            // An empty group means the root, which needs the add-in-root right. For example,
            // moving "Servers" to "" checks CanMove and then CanAddInRoot.
            if (string.IsNullOrEmpty(group))
            {
                if (!Engine.Role.CanAddInRoot)
                {
                    UIManager.ShowAccessDenied(new CanSaveResult(saveMode, CanSaveResult.ValidationError.NoEditPermissionInSelectedGroup, null));
                    return false;
                }
                return true;
            }

            CanSaveResult result = Engine.Security.CanAddInGroup(group);

            if (result.Result)
            {
                return true;
            }

            UIManager.ShowAccessDenied(result);
            return false;
        }

        /// <summary>
        /// Handles a ";"-separated list of groups. Groups that are dropped need edit rights in that
        /// group, and groups that are added go through the department, move, root and add checks.
        /// Groups present in both lists are not checked. For example, old "A;B" and new "B;C" check
        /// edit rights in A and the add rules for C.
        /// </summary>
        private bool CanSaveInGroupWithShortcuts(string groups, string oldGroup)
        {
            if (this.ConnectionEditMode != ConnectionEditMode.Default)
            {
                return true;
            }

            if (PrivateConnectionManager.IsCurrent)
            {
                return true;
            }

            if (!this.IsNew)
            {
                if (!this.HasGroupChanged(groups, oldGroup))
                {
                    return true;
                }
            }
            else
            {
                // A new entry has no old groups. oldGroups is then the empty array, so every
                // listed group is treated as added.
                oldGroup = groups;
            }

            // StringSplitOptions.None keeps empty parts, so "A;" gives "A" and "", and the "" part
            // is checked as the root.
            string[] newGroups = groups.Split([";"], StringSplitOptions.None);
            string[] oldGroups = this.IsNew ? new string[0] : oldGroup.Split([";"], StringSplitOptions.None);

            foreach (string group in oldGroups)
            {
                if (!newGroups.Contains(group))
                {
                    var result = Engine.Security.CanEditInGroup(group);
                    if (!result.Result)
                    {
                        UIManager.ShowAccessDenied(result);
                        return false;
                    }
                }
            }

            //new group being added
            foreach (string group in newGroups)
            {
                if (!oldGroups.Contains(group))
                {
                    if (ConnectionManager.DataSource.Filters.HasDepartments)
                    {
                        if (string.IsNullOrEmpty(group))
                        {
                            UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                            return false;
                        }

                        if (GroupConnectionTypeManager.IsCrossDepartment(group))
                        {
                            UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edit, CanSaveResult.ValidationError.CrossDepartment, null));
                            return false;
                        }
                    }

                    var saveMode = IsNew ? SaveMode.Add : SaveMode.Edit;

                    if (!IsNew)
                    {
                        // Adding a group to an existing entry needs move rights on it, even if its
                        // other groups stay.
                        if (!Engine.Role.CanMove(Connection))
                        {
                            UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                            return false;
                        }
                    }

                    if (string.IsNullOrEmpty(group))
                    {
                        if (!Engine.Role.CanAddInRoot)
                        {
                            UIManager.ShowAccessDenied(
                                new CanSaveResult(saveMode, CanSaveResult.ValidationError.NoEditPermissionInSelectedGroup, null));
                            return false;
                        }
                    }
                    else
                    {
                        CanSaveResult result;
                        // A new entry only needs add rights in the group. An existing entry needs
                        // add rights and then edit rights, each refusal showing its own message.
                        if (saveMode == SaveMode.Add)
                        {
                            result = Engine.Security.CanAddInGroup(group);
                        }
                        else
                        {
                            result = Engine.Security.CanAddInGroup(group);
                            if (!result.Result)
                            {
                                UIManager.ShowAccessDenied(result);
                                return false;
                            }
                            result = Engine.Security.CanEditInGroup(group);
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
        /// Resolves whether the documentation tab is shown. An explicit Allow or Deny on the
        /// connection wins. Otherwise the inherited groups are scanned from the last element to the
        /// first, and the first Allow or Deny found decides. When nothing decides, including for a
        /// null connection, the tab is shown.
        /// </summary>
        private bool GetDocumentationTabVisibilityPermission(Connection connection)
        {
            if (connection is not null)
            {

                switch (connection.ShowDocumentationTab)
                {
                    case SecurityRoleOverride.Allow:
                        return true;

                    case SecurityRoleOverride.Deny:
                        return false;
                }

                // Parents are included in the inheritance lookup unless the connection's
                // credential mode is NoInheritance.
                var includeParent = connection.CredentialInheritedMode != CredentialInheritedMode.NoInheritance;
                Connection[] groups = GroupConnectionTypeManager.GetInheritedGroups(Engine, connection, includeParent);

                for (int i = groups.Length - 1; i > -1; i--)
                {
                    Connection parentConnection = groups[i];

                    if (parentConnection is not null && parentConnection.ShowDocumentationTab != SecurityRoleOverride.Inherited)
                    {
                        switch (parentConnection.ShowDocumentationTab)
                        {
                            case SecurityRoleOverride.Allow:
                                return true;

                            case SecurityRoleOverride.Deny:
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the title of the selected sidebar row, which is also the stack child name, or an
        /// empty string when no row is selected.
        /// </summary>
        private string GetSettingPage()
        {
            if (this.tvSettings.Selection.GetSelected(out ITreeModel treeModel, out TreeIter treeIter))
            {
                return (string)treeModel.GetValue(treeIter, BaseConnectionSettingsWindow.COLUMN_SETTING_CATEGORY_NAME);
            }

            return string.Empty;
        }

        /// <summary>
        /// A new entry always counts as changed. For example, IsNew with "A" and "A" gives true,
        /// and an existing entry with "A" and "A" gives false.
        /// </summary>
        private bool HasGroupChanged(string group, string oldGroup)
        {
            return this.IsNew || @group != oldGroup;
        }

        /// <summary>
        /// Does nothing when the sidebar is empty.
        /// </summary>
        private void SelectFirstPage()
        {
            if (this.settingsStore.GetIterFirst(out TreeIter iter))
            {
                this.tvSettings.Selection.SelectIter(iter);
            }
        }

        #endregion Methods

        #region Events Handlers

        /// <summary>
        /// Opens the type picker. When the user confirms, the descriptor is replaced and the
        /// type-specific page is rebuilt, and after that rebuild the sidebar lists only the new
        /// type page. The finally block reselects the first row and resyncs the embedded picker
        /// whether the dialog was confirmed, cancelled or threw.
        /// </summary>
        private void OnChangeType(object sender, EventArgs args)
        {
            using (TypeDescriptorSelectionWindow selectionWindow = new TypeDescriptorSelectionWindow(Connection.ConnectionType, this.Descriptor))
            {
                try
                {
                    if (selectionWindow.Run() == (int)ResponseType.Ok)
                    {
                        this.Descriptor = selectionWindow.SelectedDescriptor;
                        this.ClearStore();
                        this.AddCustomView();
                    }
                }
                finally
                {
                    this.SelectFirstPage();
                    this.typeSelectionView?.SetActiveTypeDescriptor(Descriptor);
                }
            }
        }

        private void OnVariables(object sender, EventArgs args)
        {
            // The focused widget is captured before the variable dialog opens, so the text goes
            // where the user's cursor was.
            var focus = base.Focus;

            // Custom-variable inclusion depends on the connection not being a Device. Parent
            // variables are offered in Duplicate edit mode or for subconnections.
            string result = UIManager.SelectVariable(new SelectVariableParameter(Connection.ConnectionType != ConnectionType.Device)
            {
                IncludeSession = true,
                IncludeParent = ConnectionEditMode == ConnectionEditMode.Duplicate || Connection.IsSubConnection,
                IncludeSite = true,
                IncludeCustom = true
            });

            if (string.IsNullOrEmpty(result) || focus == null)
            {
                return;
            }

            if (focus is IEditable editable)
            {
                // InsertText advances p past the inserted text. Copying it back to an Entry puts
                // the cursor after the variable, so inserting 6 characters at position 3 leaves
                // the cursor at 9.
                var p = editable.Position;
                editable.InsertText(result, ref p);
                if (editable is Entry entry)
                {
                    entry.Position = p;
                }
            }
            else if (focus is TextView textView)
            {
                textView.Buffer.InsertAtCursor(result);
            }
        }

        /// <summary>
        /// Shows the stack page whose name matches the selected row's title, with no animation.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.settingsStack.SetVisibleChildFull(this.GetSettingPage(), StackTransitionType.None);
        }

        private void OnSave(object sender, EventArgs args)
        {
            this.Save();
        }

        /// <summary>
        /// Hides without sending a response.
        /// </summary>
        private void OnCancel(object sender, EventArgs args)
        {
            this.Hide();
        }

        #endregion Events Handlers
    }
}
