/*
 * Runs a dialog for picking a credential from up to three tabs: shared entries, private vault
 * entries, or a custom username, domain and password. It can also pick from shortcut buttons for
 * default, session or personal credentials. AwakeFromNib loads both trees, wires the delegates and
 * removes the tabs the caller asked to hide. The exported filter properties rebuild a tree from
 * its full source array whenever they change. Selection and tab changes call SetControlState to
 * enable or disable OK. Both OnBeforeOKClick and a double-click run CanUserConnectToConnection,
 * which may check the entry out or ask the user first, and the caller then reads
 * SelectedConnection or the Use* flags.
 */
using System;
using Client;
using Client.Controls;
using AppKit;
using Core.Images;
using Foundation;
using System.Linq;
using ObjCRuntime;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name so a nib can refer to it.
    /// </summary>
    [Register("SelectCredentialViewController")]
    public class SelectCredentialViewController : BaseViewController
    {
        /// <summary>
        /// Full list of shared entries; every CredentialsFilter change reloads the tree from this
        /// array, not from the previous filtered result.
        /// </summary>
        private readonly Connection[] _credentials;
        private readonly string _groupName;
        private readonly bool _hideSharedCredentials;

        private readonly NSButton _btnUsePersonnalCredentials = new NSButton();
        private readonly ConnectionTreeViewModel _ctvmCredential = new ConnectionTreeViewModel(ConnectionTreeMode.Normal);
        /// <summary>
        /// Handed to the outline delegate, which passes it to the colour transformer.
        /// </summary>
        private readonly Dictionary<string, Connection> _credentialImageIndexToEntryMap = new Dictionary<string, Connection>();
        /// <summary>
        /// A separate view model in PrivateVault mode, so the two tabs keep independent trees.
        /// </summary>
        private readonly ConnectionTreeViewModel _ctvmPrivateVault = new ConnectionTreeViewModel(ConnectionTreeMode.PrivateVault);

        private string _credentialsFilter;
        private string _domain;
        private bool _hideCustom;
        /// <summary>
        /// Starts as true so the default and session shortcuts stay hidden; the main constructor
        /// then sets both from its parameters.
        /// </summary>
        private bool _hideUseDefaultCredentials = true;
        private bool _hideUseMyPersonalCredentials;
        private bool _hideUseSessionCredentials = true;
        private string _password;
        /// <summary>
        /// Not readonly because AwakeFromNib fills it from the vault engine when the caller passes
        /// null.
        /// </summary>
        private Connection[] _privateVaultCredentials;
        private string _privateVaultFilter;
        private int _selectedTabIndex;
        private string _username;

        /// <summary>
        /// Runtime constructors used when the controller is created from native code or a nib; they
        /// leave the credential arrays and flags at their field defaults.
        /// </summary>
        public SelectCredentialViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectCredentialViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle. The three Hide* flags are set
        /// through their properties, so anything observing the exported keys is notified.
        /// </summary>
        public SelectCredentialViewController(Connection[] credentials, Connection[] privateVaultCredentials, string groupName, bool hideSharedCredentials, bool hideUseMyPersonalCredentials, bool hideUseSessionCredentials = true, bool hideUseDefaultCredentials = true, bool hideCustom = false)
            : base(new NSString(nameof(SelectCredentialViewController)), NSBundle.MainBundle)
        {
            _credentials = credentials;
            _privateVaultCredentials = privateVaultCredentials;
            _groupName = groupName;
            _hideSharedCredentials = hideSharedCredentials;
            HideUseMyPersonalCredentials = hideUseMyPersonalCredentials;
            HideUseSessionCredentials = hideUseSessionCredentials;
            HideUseDefaultCredentials = hideUseDefaultCredentials;
            _hideCustom = hideCustom;
        }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSOutlineView ovCredentials { get; set; }

        [Outlet]
        private NSOutlineView ovPrivateVaultCredentials { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        [Outlet]
        private NSTabView tabSelectCredential { get; set; }

        [Outlet]
        private NSTreeController tcCredentials { get; set; }

        [Outlet]
        private NSTreeController tcPrivateVaultCredentials { get; set; }

        [Outlet]
        private NSTabViewItem tpCredentials { get; set; }

        [Outlet]
        private NSTabViewItem tpCustom { get; set; }

        [Outlet]
        private NSTabViewItem tpPrivateVault { get; set; }

        [Outlet]
        private NSSearchField txtSearchCredentials { get; set; }

        [Outlet]
        private NSSearchField txtSearchPrivateVault { get; set; }

        /// <summary>
        /// Sets the flag the caller reads after the dialog closes, then closes with OK; when there
        /// is no DialogHost, the flag is still set but the dialog stays open.
        /// </summary>
        [Action("butUseDefaultCredentialsClick:")]
        private void ButUseDefaultCredentialsClick(NSObject sender)
        {
            UseDefaultCredentials = true;
            DialogHost?.Close(DialogResult.OK);
        }

        [Action("butUseSessionCredentialsClick:")]
        private void ButUseSessionCredentialsClick(NSObject sender)
        {
            UseSessionCredentials = true;
            DialogHost?.Close(DialogResult.OK);
        }

        /// <summary>
        /// Disposes each outlet and then nulls it, so calling this again skips the outlets already
        /// released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (ovCredentials != null)
            {
                ovCredentials.Dispose();
                ovCredentials = null;
            }

            if (ovPrivateVaultCredentials != null)
            {
                ovPrivateVaultCredentials.Dispose();
                ovPrivateVaultCredentials = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (tabSelectCredential != null)
            {
                tabSelectCredential.Dispose();
                tabSelectCredential = null;
            }

            if (tcCredentials != null)
            {
                tcCredentials.Dispose();
                tcCredentials = null;
            }

            if (tcPrivateVaultCredentials != null)
            {
                tcPrivateVaultCredentials.Dispose();
                tcPrivateVaultCredentials = null;
            }

            if (tpCredentials != null)
            {
                tpCredentials.Dispose();
                tpCredentials = null;
            }

            if (tpPrivateVault != null)
            {
                tpPrivateVault.Dispose();
                tpPrivateVault = null;
            }

            if (txtSearchCredentials != null)
            {
                txtSearchCredentials.Dispose();
                txtSearchCredentials = null;
            }

            if (txtSearchPrivateVault != null)
            {
                txtSearchPrivateVault.Dispose();
                txtSearchPrivateVault = null;
            }

            if (tpCustom != null)
            {
                tpCustom.Dispose();
                tpCustom = null;
            }
        }

        /// <summary>
        /// The personal-credentials button is built in code, not in the nib, and is given to the
        /// base class as an extra dialog control.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _btnUsePersonnalCredentials };
        /// <summary>
        /// Raises the will/did-change notifications around the store so bindings on "domain" see
        /// every change; Password and Username follow the same pattern.
        /// </summary>
        [Export("domain")]
        public string Domain
        {
            get { return _domain; }
            set
            {
                WillChangeValue(nameof(Domain));
                _domain = value;
                DidChangeValue(nameof(Domain));
            }
        }

        [Export("password")]
        public string Password
        {
            get { return _password; }
            set
            {
                WillChangeValue(nameof(Password));
                _password = value;
                DidChangeValue(nameof(Password));
            }
        }

        /// <summary>
        /// Chooses the result in a fixed order. The personal-credentials flag wins over any tab;
        /// otherwise the selected tab decides, and the result is null when no tab matches or
        /// nothing is selected. UseDefaultCredentials and UseSessionCredentials are not consulted,
        /// so the caller must check those flags separately.
        /// </summary>
        public Connection SelectedConnection
        {
            get
            {
                if (UseMyPersonalCredentials)
                {
                    Connection myCredentials = TemplateManager.CreateMyPersonalCredentials();
                    if (myCredentials != null)
                    {
                        // Replaces the template's ID with the constant ID from GlobalConstants.
                        myCredentials.ID = new Guid(GlobalConstants.FakeMyPersonalCredentialId);
                    }

                    return myCredentials;
                }
                if (tabSelectCredential.Selected == tpCredentials)
                {
                    return GetSelectedConnectionFromOutline(tcCredentials);
                }
                // Builds a new Connection on each read from the current Username, Domain and
                // Password, so two reads return different objects with the same constant ID and
                // name.
                if (tabSelectCredential.Selected == tpCustom)
                {
                    return new Connection
                    {
                        ID = Guid.Parse(GlobalConstants.FakeCustomCredentialsId),
                        Name = GlobalConstants.FakeCustomCredentialsName,
                        ConnectionType = ConnectionType.Credential,
                        Credentials = { UserName = Username, Domain = Domain, Password = Password }
                    };
                }
                if (tabSelectCredential.Selected == tpPrivateVault)
                {
                    return GetSelectedConnectionFromOutline(tcPrivateVaultCredentials);
                }

                return null;
            }
        }

        public bool UseDefaultCredentials { get; private set; }
        public bool UseMyPersonalCredentials { get; private set; }

        [Export("username")]
        public string Username
        {
            get { return _username; }
            set
            {
                WillChangeValue(nameof(Username));
                _username = value;
                DidChangeValue(nameof(Username));
            }
        }

        public bool UseSessionCredentials { get; private set; }
        public SelectCredentialView View => (SelectCredentialView)base.View;

        /// <summary>
        /// Private, and reached through the exported key. After notifying, it reloads the tree with
        /// the entries of _credentials that match the new text, replaces the tree controller's
        /// content and expands every node so matches are visible.
        /// </summary>
        [Export("credentialsFilter")]
        private string CredentialsFilter
        {
            get { return _credentialsFilter; }
            set
            {
                WillChangeValue(nameof(CredentialsFilter));
                _credentialsFilter = value;
                DidChangeValue(nameof(CredentialsFilter));

                _ctvmCredential.LoadConnectionList(FilterCredentialsConnection(_credentialsFilter, _credentials));
                tcCredentials.Content = _ctvmCredential.TreeView.TreeNodes;
                ovCredentials.ExpandAll();
            }
        }

        [Export("hideUseDefaultCredentials")]
        private bool HideUseDefaultCredentials
        {
            get => _hideUseDefaultCredentials;
            set
            {
                WillChangeValue(nameof(HideUseDefaultCredentials));
                _hideUseDefaultCredentials = value;
                DidChangeValue(nameof(HideUseDefaultCredentials));
            }
        }

        [Export("hideUseMyPersonalCredentials")]
        private bool HideUseMyPersonalCredentials
        {
            get => _hideUseMyPersonalCredentials;
            set
            {
                WillChangeValue(nameof(HideUseMyPersonalCredentials));
                _hideUseMyPersonalCredentials = value;
                DidChangeValue(nameof(HideUseMyPersonalCredentials));
            }
        }

        [Export("hideUseSessionCredentials")]
        private bool HideUseSessionCredentials
        {
            get => _hideUseSessionCredentials;
            set
            {
                WillChangeValue(nameof(HideUseSessionCredentials));
                _hideUseSessionCredentials = value;
                DidChangeValue(nameof(HideUseSessionCredentials));
            }
        }

        /// <summary>
        /// Same flow as CredentialsFilter, but over _privateVaultCredentials, which AwakeFromNib
        /// may have filled from the vault engine.
        /// </summary>
        [Export("privateVaultFilter")]
        private string PrivateVaultFilter
        {
            get { return _privateVaultFilter; }
            set
            {
                WillChangeValue(nameof(PrivateVaultFilter));
                _privateVaultFilter = value;
                DidChangeValue(nameof(PrivateVaultFilter));

                _ctvmPrivateVault.LoadConnectionList(FilterCredentialsConnection(_privateVaultFilter, _privateVaultCredentials));
                tcPrivateVaultCredentials.Content = _ctvmPrivateVault.TreeView.TreeNodes;
                ovPrivateVaultCredentials.ExpandAll();
            }
        }

        /// <summary>
        /// After the index changes, SetControlState re-evaluates the OK button for the newly shown
        /// tab.
        /// </summary>
        [Export("selectedTabIndex")]
        private int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                WillChangeValue(nameof(SelectedTabIndex));
                _selectedTabIndex = value;
                DidChangeValue(nameof(SelectedTabIndex));
                SetControlState();
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonCredentialsLarge;
            hvHeaderView.Title = UIResources.FrmSelectPromptForCredential_WizardTitle;

            // Each search field gets its own delegate bound to its own outline, so Return and
            // Shift-Tab move the selection in the matching list.
            txtSearchCredentials.Delegate = new SelectCredentialOutlineViewSearchFieldDelegate(ovCredentials);
            txtSearchPrivateVault.Delegate = new SelectCredentialOutlineViewSearchFieldDelegate(ovPrivateVaultCredentials);


            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = true;

            // ContinuouslyUpdatesValue pushes every keystroke into Password, not only when editing
            // ends.
            pvPassword.TextField.Bind(new NSString("value"), this, nameof(Password), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            _btnUsePersonnalCredentials.SetButtonType(NSButtonType.MomentaryPushIn);
            _btnUsePersonnalCredentials.BezelStyle = NSBezelStyle.Rounded;
            _btnUsePersonnalCredentials.Title = UIResources.butUseMyDefaultCredentials;
            // After this flag is set, SelectedConnection returns the personal credentials no
            // matter which tab is showing.
            _btnUsePersonnalCredentials.Activated += (sender, e) =>
            {
                UseMyPersonalCredentials = true;
                DialogHost?.Close(DialogResult.OK);
            };

            // Binding "hidden" to the exported flag keeps the button's visibility in step with
            // HideUseMyPersonalCredentials.
            _btnUsePersonnalCredentials.Bind(new NSString("hidden"), this, nameof(HideUseMyPersonalCredentials), new NSDictionary());

            _ctvmCredential.UseOptionFilter = false;
            _ctvmPrivateVault.UseOptionFilter = false;

            // One delegate instance serves both outlines, so they share the same image and colour
            // transformers.
            var handler = new SelectCredentialOutlineViewDelegate(ImageManager.SmallImageList, _credentialImageIndexToEntryMap);
            ovCredentials.Delegate = handler;
            ovPrivateVaultCredentials.Delegate = handler;

            // A hidden shared tab is removed without ever loading its tree.
            if (_hideSharedCredentials)
            {
                tabSelectCredential.Remove(tpCredentials);
            }
            else
            {
                Connection[] arrayCredentials = _credentials;
                _ctvmCredential.LoadConnectionList(arrayCredentials);
                tcCredentials.Content = _ctvmCredential.TreeView.TreeNodes;
                ovCredentials.ExpandAll();
            }

            if (!PrivateConnectionManager.IsSupported())
            {
                tabSelectCredential.Remove(tpPrivateVault);
            }
            else
            {
                if (_privateVaultCredentials == null)
                {
                    // Keeps the vault entries whose Group contains the group name, compared in
                    // lower case. For example, the group "Servers/Prod" matches the name "prod". A
                    // null group name becomes "", which every group contains.
                    _privateVaultCredentials = PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries.Where(cad => cad.Group.ToLowerInvariant().Contains(_groupName?.ToLowerInvariant() ?? "")).ToArray();
                    // When no entry matches the group name, the tab falls back to every vault
                    // entry.
                    if (_privateVaultCredentials.Length < 1)
                    {
                        _privateVaultCredentials = PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries;
                    }
                } 
                
                _ctvmPrivateVault.LoadConnectionList(_privateVaultCredentials);
                tcPrivateVaultCredentials.Content = _ctvmPrivateVault.TreeView.TreeNodes;
                ovPrivateVaultCredentials.ExpandAll();
            }

            if (_hideCustom)
            {
                tabSelectCredential.Remove(tpCustom);
            }

            // A double-click accepts only when an entry is selected and the check-out step passes;
            // with no DialogHost it does nothing.
            ovCredentials.DoubleClick += (sender, e) =>
            {
                Connection selectedConnection = GetSelectedConnectionFromOutline(tcCredentials);
                if (DialogHost != null)
                {
                    if (selectedConnection != null && CanUserConnectToConnection(selectedConnection))
                    {
                        DialogHost.Close(DialogResult.OK);
                    }
                }
            };
            ovPrivateVaultCredentials.DoubleClick += (sender, e) =>
            {
                Connection selectedConnection = GetSelectedConnectionFromOutline(tcPrivateVaultCredentials);
                if (DialogHost != null)
                {
                    if (selectedConnection != null)
                    {
                        if (CanUserConnectToConnection(selectedConnection))
                        {
                            DialogHost.Close(DialogResult.OK);
                        }
                    }
                }
            };

            // Watching selectedObjects on both tree controllers keeps the OK button in step with
            // the selection in either list.
            ObservingHandler.StartObserving(tcCredentials, "selectedObjects", NSKeyValueObservingOptions.New, (s, o, c) => { SetControlState(); });
            ObservingHandler.StartObserving(tcPrivateVaultCredentials, "selectedObjects", NSKeyValueObservingOptions.New, (s, o, c) => { SetControlState(); });

        }

        /// <summary>
        /// The base class can refuse first. The candidate then comes from the selected tab only,
        /// without the personal-credentials flag, and CanUserConnectToConnection makes the final
        /// decision.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Stays null when no known tab is selected or the tree has no selection, and
            // CanUserConnectToConnection then refuses unless UseDefaultCredentials is set.
            Connection connection = null;
            if (tabSelectCredential.Selected == tpCredentials)
            {
                connection = GetSelectedConnectionFromOutline(tcCredentials);
            }
            if (tabSelectCredential.Selected == tpCustom)
            {
                connection = new Connection
                {
                    ID = Guid.Parse(GlobalConstants.FakeCustomCredentialsId),
                    Name = GlobalConstants.FakeCustomCredentialsName,
                    ConnectionType = ConnectionType.Credential,
                    Credentials = { UserName = Username, Domain = Domain, Password = Password }
                };
            }
            if (tabSelectCredential.Selected == tpPrivateVault)
            {
                connection = GetSelectedConnectionFromOutline(tcPrivateVaultCredentials);
            }
            
            return CanUserConnectToConnection(connection);
        }

        /// <summary>
        /// Enables OK only when the shown list has a selected entry; the custom tab always enables
        /// it. With no DialogHost, or any other tab showing, the button is left unchanged.
        /// </summary>
        public void SetControlState()
        {
            if (DialogHost != null)
            {
                if (tabSelectCredential.Selected == tpCredentials)
                {
                    DialogHost.OKButton.Enabled = (GetSelectedConnectionFromOutline(tcCredentials) != null);
                }
                else if (tabSelectCredential.Selected == tpCustom)
                {
                    DialogHost.OKButton.Enabled = true;
                }
                else if (tabSelectCredential.Selected == tpPrivateVault)
                {
                    DialogHost.OKButton.Enabled = (GetSelectedConnectionFromOutline(tcPrivateVaultCredentials) != null);
                }
            }
        }

        /// <summary>
        /// A null connection gets past the first guard only when UseDefaultCredentials is set. An
        /// entry set for automatic check-out is checked out without asking. If a required check-out
        /// is still not fulfilled, the user is asked: Yes checks it out and accepts, No refuses,
        /// and any other answer accepts. A UserCancelConnectionException from any step becomes a
        /// refusal.
        /// </summary>
        private bool CanUserConnectToConnection(Connection connection)
        {
            if (connection == null && !UseDefaultCredentials)
            {
                return false;
            }
            try
            {
                if (ConnectionStateManager.IsAutomaticCheckOut(connection))
                {
                    ActionManager.CheckOut(connection);
                }
                if (!ConnectionStateManager.IsRequiredCheckOutFulfilled(connection))
                {
                    // The entry name shown in the question has its variables replaced first.
                    DialogResult answer = Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.TheCredentialEntryXRequiresACheckOutDoYouWantToProceedByCheckingItOut, VariableManager.ReplaceVariables(connection.Name, connection)));
                        
                    if (answer == DialogResult.Yes)
                    {
                        ActionManager.CheckOut(connection);
                    }
                    if (answer == DialogResult.No)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (UserCancelConnectionException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the entries, other than folders, whose expanded name contains the specified filter.
        /// </summary>
        private static Connection[] FilterCredentialsConnection(string filter, Connection[] connections)
        {
            // A null filter becomes empty, which every name contains, so a cleared search lists
            // every non-group entry.
            filter = filter.NullToEmpty();

            List<Connection> listEntries = new List<Connection>();
            foreach (Connection connection in connections)
            {
                if (connection.ConnectionType != ConnectionType.Group)
                {
                    // Both sides are lower-cased, so the filter "SQL" matches the name
                    // "prod-sql-admin".
                    if (connection.NameExpanded.ToLowerInvariant().Contains(filter.ToLowerInvariant()))
                    {
                        listEntries.Add(connection);
                    }
                }
            }

            return listEntries.ToArray();
        }

        /// <summary>
        /// Only the first selected object is used. The result is null when nothing is selected,
        /// when that object is not a TreeListNode, or when its Tag is not a Connection.
        /// </summary>
        private Connection GetSelectedConnectionFromOutline(NSTreeController treeController)
        {
            if (treeController.SelectedObjects == null || treeController.SelectedObjects.Length == 0)
            {
                return null;
            }
            
            if (!(treeController.SelectedObjects[0] is TreeListNode node))
            {
                return null;
            }

            if (!(node.Tag is Connection con))
            {
                return null;
            }

            return con;
        }
    }
}
