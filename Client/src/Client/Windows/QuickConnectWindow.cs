/*
 * Implements a modal quick-connect dialog that gathers a host, port, connection type, gateway and
 * credential choice, then passes them to QuickConnectManager as one QuickConnectParameter. The
 * constructor builds the connection-type and gateway menus, fills the host history and the
 * credential combos, and restricts which credential modes can be chosen. The selected connection
 * type and gateway ID are not kept in fields; they live in OptionManager.Options and are saved on
 * every change, so the menus, icons and the final parameter all read that shared state. Pressing
 * OK checks the host, hides the dialog and turns the connect result into Accept or Reject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.Utils;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    using UIHelper = Client.Helpers.UIHelper;

    public class QuickConnectWindow : BaseModalDialog
    {
        /// <summary>
        /// These [UI] fields are initialized to null and never assigned in this class, so they
        /// depend on the [UI] binding to be populated before any of them is used.
        /// </summary>
        [UI] private readonly ComboBox      cbHosts             = null;
        [UI] private readonly ListStore     storeHosts          = null;
        [UI] private readonly Button        butOk               = null;
        [UI] private readonly Menu          menuType            = null;
        [UI] private readonly Menu          menuGateway         = null;
        [UI] private readonly Entry         txtHost             = null;
        [UI] private readonly Label         lblUsername         = null;
        [UI] private readonly Entry         txtUsername         = null;
        [UI] private readonly Label         lblPassword         = null;
        [UI] private readonly Button        butPassword         = null;
        [UI] private readonly Image         imgType             = null;
        [UI] private readonly Image         imgGateway          = null;
        [UI] private readonly Label         lblDomain           = null;
        [UI] private readonly Entry         txtDomain           = null;
        [UI] private readonly ComboBox      cbCredentialMode    = null;
        [UI] private readonly Button        butBrowseMyCredentials = null;
        [UI] private readonly ComboBox      cbCredentialSession = null;
        [UI] private readonly ComboBox      cbPersonalCredentialSession = null;
        [UI] private readonly Button        butBrowsePersonalCredentialSession = null;
        [UI] private readonly Button        butBrowseCredentialSession = null;
        [UI] private readonly Button        butGateway          = null;

        #region Widgets

        /// <summary>
        /// Built in the constructor around a raw builder object and wired to butPassword, which is
        /// why butPassword is resolved first.
        /// </summary>
        private readonly Views.Controls.PasswordEntry        txtPassword       = null;

        /// <summary>
        /// Created in the constructor with 0 and added to the "boxPort" container when that
        /// container exists.
        /// </summary>
        private readonly PortSelectorButton  butPort            = null;

        #endregion
        public QuickConnectWindow() : base()
        {
            // The visibility toggle is created before txtPassword because the PasswordEntry on the
            // next line takes butPassword as its companion button.
            new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butPassword)));
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtPassword)), butPassword);
            
            // Port Button
            (Builder.GetObject("boxPort") as Container)?.Add(butPort = new PortSelectorButton(0));

            // Both menus are built before anything else reads the stored type or gateway, because
            // each initializer can correct and save those options.
            InitializeConnectTypes();
            InitializeGateways();

            // Every saved quick-connect history entry becomes one row of the host combo.
            OptionManager.Options.QuickConnect.ForEach(i => { storeHosts.AppendValues(i); });
            
            // These four modes are always hidden from the credential-mode combo; PersonalAccount
            // joins them only when private connections are unsupported.
            var excludedCredentialModes = new List<CredentialSourceMode> { CredentialSourceMode.None, CredentialSourceMode.Prompt, CredentialSourceMode.AutoTypedAccount, CredentialSourceMode.AutoTypedPersonalAccount };

            if (!PrivateConnectionManager.IsSupported(Engine))
            {
                excludedCredentialModes.Add(CredentialSourceMode.PersonalAccount);
            }
            else
            {
                // With a using declaration the profiler is disposed at the end of this else block,
                // so it times only the personal-session load.
                using var profilerPersonalCredentialSessions = DebugStopwatchManager.Create(name: "FreConnectionGeneralCredentials.LoadPersonalCredentialSessions");
                // The personal combo is filled only in this branch, so it stays empty whenever
                // PersonalAccount is excluded.
                UIHelper.LoadCredentialSessions(Engine, cbPersonalCredentialSession, PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries, true);
            }
            using (var profilerCredentialSessions = DebugStopwatchManager.Create(name: "FreConnectionGeneralCredentials.LoadCredentialSessions"))
            {
                UIHelper.LoadCredentialSessions(Engine, cbCredentialSession);
            }

            // UsernameAndPassword is passed as the default, so it is the mode shown first when
            // nothing else is chosen.
            cbCredentialMode.PopulateLocalizedFromList(CredentialTypeManager.CreateCredentialSourceModeDefault(true), CredentialSourceMode.UsernameAndPassword, excludedCredentialModes);

            // The gateway menu button is shown only when the data source's gateway reports
            // quick-connect support.
            butGateway.Visible = Engine.DataSource.DaldevelGateway.SupportQuickConnect;
        }

        /// <summary>
        /// Lets the user pick a credential and selects it in the given combo. CredentialSession
        /// reads entries from the data-source engine; every other mode reads from the private vault
        /// engine.
        /// </summary>
        private void BrowseCredentials(ComboBox comboBox, CredentialSourceMode mode)
        {
            var list = mode == CredentialSourceMode.CredentialSession ? EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;

            var selectedCredential = ActionManager.BrowseCredentials(Engine, list, false);

            // A cancelled browse returns null and leaves the combo's current selection unchanged.
            if (selectedCredential == null)
            {
                return;
            }
            
            // The match is by ID, so the combo must already hold a Connection with that ID for
            // anything to become selected.
            comboBox.SelectValue<Connection>(c => c.ID == selectedCredential.ID);
        }

        /// <summary>
        /// Shows only the widgets relevant to the chosen credential mode. Everything is hidden
        /// first so that switching modes never leaves widgets from the previous mode visible.
        /// </summary>
        private void SetCredentialsStates()
        {
            lblUsername.Visible = false;
            txtUsername.Visible = false;
            lblPassword.Visible = false;
            txtPassword.Visible = false;
            butPassword.Visible = false;
            txtDomain.Visible = false;
            lblDomain.Visible = false;
            cbPersonalCredentialSession.Visible = false;
            butBrowseMyCredentials.Visible = false;
            cbCredentialSession.Visible = false;
            butBrowseCredentialSession.Visible = false;
            butBrowsePersonalCredentialSession.Visible = false;

            // Modes with no case here (for example None or Prompt) leave every credential widget
            // hidden.
            switch (cbCredentialMode.GetSelectedValue<CredentialSourceMode>())
            {
                case CredentialSourceMode.CredentialSession:
                    cbCredentialSession.Visible = true;
                    butBrowseCredentialSession.Visible = true;
                    break;
                case CredentialSourceMode.UsernameAndPassword:
                    lblUsername.Visible = true;
                    txtUsername.Visible = true;
                    lblPassword.Visible = true;
                    txtPassword.Visible = true;
                    butPassword.Visible = true;
                    txtDomain.Visible   = true;
                    lblDomain.Visible   = true;
                    break;
                case CredentialSourceMode.PersonalAccount:
                    cbPersonalCredentialSession.Visible = true;
                    butBrowsePersonalCredentialSession.Visible = true;
                    break;
                // Both privileged modes share the single butBrowseMyCredentials button;
                // OnBrowseMyCredentials decides what it opens.
                case CredentialSourceMode.PrivilegedAccount:
                case CredentialSourceMode.PrivilegedAccountMapped:
                    butBrowseMyCredentials.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Bolds the gateway item whose tag equals the stored gateway ID, ignoring case; separators
        /// are skipped by the type check.
        /// </summary>
        private void RefreshGateways()
        {
            foreach (var child in menuGateway.Children)
            {
                if (child is not QuickConnectMenuItem menuItem) continue;
                menuItem.Bold = OptionManager.Options.QuickConnectGatewayID.Equals(menuItem.GetTag<string>(), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Same bolding rule as RefreshGateways, applied to the connection-type menu against the
        /// stored QuickConnectType.
        /// </summary>
        private void RefreshConnections()
        {
            foreach (var child in menuType.Children)
            {
                if (child is not QuickConnectMenuItem menuItem) continue;
                menuItem.Bold = OptionManager.Options.QuickConnectType.Equals(menuItem.GetTag<string>(), StringComparison.OrdinalIgnoreCase);
            }
        }

        #region Events

        /// <summary>
        /// Empties the saved history first and persists it, then resets the UI to match.
        /// </summary>
        private void OnButClearHistory(object sender, EventArgs args)
        {
            OptionManager.Options.QuickConnect.Clear();
            OptionManager.SaveOptions();

            txtHost.Text = string.Empty;
            storeHosts.Clear();
            // One empty row is put back so the host combo still has an entry after the store is
            // cleared.
            storeHosts.AppendValues(string.Empty);
        }

        /// <summary>
        /// Handles a gateway menu choice: updates the icon, persists the choice and re-bolds the
        /// menu.
        /// </summary>
        private void OnGatewaySelectorActivated(object sender, EventArgs args)
        {
            if (sender is not QuickConnectMenuItem menuItem) return;

            // The "None" item carries an empty tag, so an empty tag selects the uninstall icon and
            // any gateway ID selects the gateway icon.
            imgGateway.Pixbuf = ImageResources.GetSvgSmallImage(string.IsNullOrEmpty(menuItem.GetTag<string>()) ? SvgNames.DaldevelGatewayUninstall : SvgNames.DaldevelGateway, ImagePaletteType.Secondary);

            OptionManager.Options.QuickConnectGatewayID = menuItem.GetTag<string>();
            OptionManager.SaveOptions();

            RefreshGateways();
        }
        
        /// <summary>
        /// Handles a connection-type menu choice by copying its image to imgType, saving its tag as
        /// the quick-connect type and re-bolding the menu.
        /// </summary>
        private void OnQuickConnectSelectorActivated(object sender, EventArgs args)
        {
            if (sender is not QuickConnectMenuItem menuItem) return;

            imgType.Pixbuf = menuItem.Image;

            OptionManager.Options.QuickConnectType = menuItem.GetTag<string>();
            OptionManager.SaveOptions();

            RefreshConnections();
        }

        /// <summary>
        /// An empty host shows a validation message and returns without hiding, so the dialog stays
        /// open for correction.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtHost.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtHost);
                return;
            }

            // The dialog is hidden before OnConnect runs; the response then reports whether the
            // connection started, Accept for true and Reject for false.
            Hide();
            Respond(OnConnect() ? ResponseType.Accept : ResponseType.Reject);
        }

        /// <summary>
        /// Only a non-empty selection replaces the host text; cancelling the picker keeps what was
        /// typed.
        /// </summary>
        private void OnBrowseHosts(object sender, EventArgs args)
        {
            var host = UIManager.SelectHost();

            if (!string.IsNullOrEmpty(host))
            {
                this.txtHost.Text = host;
            }
        }

        private void OnCredentialModeChange(object sender, EventArgs args)
        {
            this.SetCredentialsStates();
        }

        /// <summary>
        /// PrivilegedAccountMapped edits the user's personal credentials and PrivilegedAccount
        /// edits the privileged account; any other mode does nothing.
        /// </summary>
        private void OnBrowseMyCredentials(object sender, EventArgs args)
        {
            switch (this.cbCredentialMode.GetSelectedValue<CredentialSourceMode>())
            {
                case CredentialSourceMode.PrivilegedAccountMapped:
                    ActionManager.EditMyPersonalCredentials(Engine);
                    break;
                case CredentialSourceMode.PrivilegedAccount:
                    ActionManager.EditMyPrivilegedAccount(Engine);
                    break;
            }
        }

        private void OnBrowseCredentialSession(object sender, EventArgs args)
        {
            BrowseCredentials(cbCredentialSession, CredentialSourceMode.CredentialSession);
        }

        private void OnBrowsePersonalCredentialSession(object sender, EventArgs args)
        {
            BrowseCredentials(cbPersonalCredentialSession, CredentialSourceMode.PersonalAccount);
        }
        #endregion

        #region Actions

        /// <summary>
        /// Builds the parameter from the widgets and from the saved type, gateway and embedded-mode
        /// options, then returns the connect result.
        /// </summary>
        private bool OnConnect()
        {
            var selectedCredentialMode = cbCredentialMode.GetSelectedValue<CredentialSourceMode>();

            // Port is clamped so negatives become 0: a selector value of -1 gives 0, while 3389
            // passes through unchanged.
            var qcParam = new QuickConnectParameter()
                            {
                                HostName   = this.txtHost.Text,
                                UserName   = this.txtUsername.Text,
                                Password   = this.txtPassword.Password.ToSecureString(),
                                Port       = (this.butPort.Port >= 0) ? this.butPort.Port : 0,
                                Domain     = this.txtDomain.Text,
                                QuickConnectType = OptionManager.Options.QuickConnectType,
                                ConnectionMode = OptionManager.Options.DefaultOpenEmbedded ? OpenConnectionMode.Embedded : OpenConnectionMode.External,

                                CredentialID = selectedCredentialMode switch
                                {
                                    CredentialSourceMode.PersonalAccount => cbPersonalCredentialSession.GetSelectedValue<Connection>()?.IDString ?? string.Empty,
                                    CredentialSourceMode.CredentialSession => cbCredentialSession.GetSelectedValue<Connection>()?.IDString ?? string.Empty,
                                    CredentialSourceMode.PrivilegedAccount => "0BCD4B51-1E29-4FCF-9B01-15684E1FA033",
                                    CredentialSourceMode.PrivilegedAccountMapped => "9F3C3BCF-068A-4927-B996-CA52154CAE3B",
                                    _ => string.Empty
                                },

                                GatewayID =  OptionManager.Options.QuickConnectGatewayID?.ToGuid() ?? Guid.Empty,
                            };

            return QuickConnectManager.QuickConnect(Engine, qcParam);
        }

        #endregion

        /// <summary>
        /// Fills the type menu with five built-in items, then adds one item per template that
        /// IsSessionType accepts. It finally resolves which item matches the stored type.
        /// </summary>
        private void InitializeConnectTypes()
        {
            var item = new QuickConnectMenuItem() { Image = ImageResources.GetSvgSmallImage(SvgNames.RDP, ImagePaletteType.Primary), Name = "RDP", Text = BusinessResources.ConnectionType_RDPConfigured };
            item.Activated += OnQuickConnectSelectorActivated;
            menuType.Add(item);

            item = new QuickConnectMenuItem() { Image = ImageResources.GetSvgSmallImage(SvgNames.SshShell, ImagePaletteType.Primary), Name = "SSH", Text = BusinessResources.ConnectionType_SSHShell };
            item.Activated += OnQuickConnectSelectorActivated;
            menuType.Add(item);

            item = new QuickConnectMenuItem() { Image = ImageResources.GetSvgSmallImage(SvgNames.Web, ImagePaletteType.Primary), Name = "WEB", Text = BusinessResources.ConnectionType_WebBrowser };
            item.Activated += OnQuickConnectSelectorActivated;
            menuType.Add(item);

            item = new QuickConnectMenuItem() { Image = ImageResources.GetSvgSmallImage(SvgNames.AppleRemoteDesktop, ImagePaletteType.Primary), Name = "ARD", Text = BusinessResources.ConnectionType_AppleRemoteDesktop };
            item.Activated += OnQuickConnectSelectorActivated;
            menuType.Add(item);

            item = new QuickConnectMenuItem() { Image = ImageResources.GetSvgSmallImage(SvgNames.VNC, ImagePaletteType.Primary), Name = "VNC", Text = BusinessResources.ConnectionType_VNC };
            item.Activated += OnQuickConnectSelectorActivated;
            menuType.Add(item);

            // Only templates accepted by IsSessionType(template, false) are listed.
            var templates = TemplateService.Templates.Where((template) => { return Kernel.ConnectionDefinitionService.IsSessionType(template, false); }).ToArray();
            var addedSeparator = false;

            foreach (var template in templates)
            {
                // The flag makes the separator appear once, and only when at least one template
                // passes the filter.
                if (!addedSeparator)
                {
                    addedSeparator = true;
                    menuType.Add(new SeparatorMenuItem() { Visible = true, Sensitive = true });
                }

                // Template items are named by the template ID string, while built-in items use
                // short names such as "RDP".
                item = new QuickConnectMenuItem() { Name = template.ID.ToString(), Image = ImageService.GetSmallImage(template).ToPixbuf(), Text = TemplateManager.GetTemplateName(template) };
                item.Activated += OnQuickConnectSelectorActivated;
                menuType.Add(item);
            }

            // Finds the first menu item whose tag equals the stored QuickConnectType.
            var quickConnectItem = menuType.Children.FirstOrDefault((widget) => { return (widget is QuickConnectMenuItem badge) && OptionManager.Options.QuickConnectType == badge.GetTag<string>(); }) as QuickConnectMenuItem;
            // When no item matches, the first menu child becomes the selection and its tag is
            // saved as the new type.
            if (quickConnectItem == null)
            {
                quickConnectItem = menuType.Children[0] as QuickConnectMenuItem;
                if (quickConnectItem != null)
                {
                    OptionManager.Options.QuickConnectType = quickConnectItem.GetTag<string>();
                    OptionManager.SaveOptions();
                }
            }

            // quickConnectItem can still be null here, in which case imgType gets a null image.
            imgType.Pixbuf = quickConnectItem?.Image;

            RefreshConnections();
        }

        /// <summary>
        /// Builds the gateway menu: a "None" item, a separator, then each gateway that allows
        /// dynamic connections. It then checks the stored gateway ID against these items.
        /// </summary>
        private void InitializeGateways()
        {
            var item = new QuickConnectMenuItem() { Name = "None", Text = UIResources.lblNone };
            // The empty-string tag marks "None"; OnGatewaySelectorActivated and the icon choice
            // below rely on that.
            item.SetTag(string.Empty);
            item.Activated += OnGatewaySelectorActivated;
            menuGateway.Add(item);

            menuGateway.Add(new SeparatorMenuItem());

            foreach (var gateway in Engine.DataSource.DaldevelGateway.GetGateways())
            {
                // Gateways without AllowDynamicConnections are left out of the menu.
                if (!gateway.Security.AllowDynamicConnections)
                {
                    continue;
                }

                item = new QuickConnectMenuItem() { Name = gateway.Name, Text = gateway.Name };
                // The tag is the gateway ID as a string, which OnConnect later turns back into a
                // Guid.
                item.SetTag(gateway.ID.ToString());
                item.Activated += OnGatewaySelectorActivated;
                menuGateway.Add(item);
            }

            // If the stored ID matches no item (for example a gateway that is no longer listed),
            // it is reset to empty and saved, which selects "None".
            if (menuGateway.Children.FirstOrDefault((widget) => { return (widget is QuickConnectMenuItem badge) && OptionManager.Options.QuickConnectGatewayID == badge.GetTag<string>(); }) == null)
            {
                OptionManager.Options.QuickConnectGatewayID = string.Empty;
                OptionManager.SaveOptions();
            }

            imgGateway.Pixbuf = ImageResources.GetSvgSmallImage(string.IsNullOrEmpty(OptionManager.Options.QuickConnectGatewayID) ? SvgNames.DaldevelGatewayUninstall : SvgNames.DaldevelGateway, ImagePaletteType.Secondary);

            RefreshGateways();
        }
    }
}
