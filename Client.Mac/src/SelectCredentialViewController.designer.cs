using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using AppKit;
using Core.Graphics;
using Foundation;
using ObjCRuntime;
using Core.Controls;
using Core.Presentation;
using Core.Models;
using Core.Forms;
using Core.Localization;
using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Resources;
using Daldevel.RemoteDesktopManager.Business.Localization;
using Daldevel.RemoteDesktopManager.Business.Dialogs;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Attributes;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.Crypto;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectCredentialViewController")]
    public partial class SelectCredentialViewController : BaseViewController
    {
        private readonly Connection[] _credentials;
        private readonly string _groupName;
        private readonly bool _hideSharedCredentials;

        private string _credentialsFilter;
        private string _domain;
        private readonly NSButton _hideUseDefaultCredentialsButton = new NSButton();
        private bool _hideUseDefaultCredentials = true;
        private bool _hideUseMyPersonalCredentials;
        private bool _hideUseSessionCredentials = true;
        
        private readonly ConnectionTreeViewModel _ctvmCredentialsViewModel = new ConnectionTreeViewModel(ConnectionTreeMode.PasswordList);
        private readonly ConnectionTreeViewModel _ctvmPrivateVaultCredentialsViewModel = new ConnectionTreeViewModel(ConnectionTreeMode.PrivateVaultPasswordList);

        private readonly Dictionary<string, Connection> _connectionCache = new Dictionary<string, Connection>();

        private Connection[] _privateVaultCredentials;
        private string _privateVaultFilter;
        private string _password;
        private int _selectedTabIndex;
        private bool _useDefaultCredentials;
        private bool _useMyPersonalCredentials;
        private string _username;
        private bool _useSessionCredentials;

        #region properties

        /// <summary>
        /// Determines if the "Use Default Credentials" button was pressed.
        /// </summary>
        public bool UseDefaultCredentials
        {
            get => _useDefaultCredentials;
            private set => _useDefaultCredentials = value;
        }

        /// <summary>
        /// Determines if the "Use Session" button was pressed.
        /// </summary>
        public bool UseSessionCredentials
        {
            get => _useSessionCredentials;
            private set => _useSessionCredentials = value;
        }

        /// <summary>
        /// Determines if the "Use My Personal Credentials" button was pressed.
        /// </summary>
        public bool UseMyPersonalCredentials
        {
            get => _useMyPersonalCredentials;
            private set => _useMyPersonalCredentials = value;
        }

        public new SelectCredentialView View => (SelectCredentialView)base.View;

        /// <summary>
        /// Get the resulting <see cref="Connection"/> of the opened dialog
        /// </summary>
        public Connection SelectedConnection
        {
            get
            {
                if (UseMyPersonalCredentials)
                {
                    var myCredentials = TemplateManager.CreateMyPersonalCredentials(false);
                    if (myCredentials != null)
                    {
                        myCredentials.ID = new Guid("00000000-0000-0000-0000-000000000000");
                    }
                    return myCredentials;
                }

                if (tabSelectCredential.Selected == tpCredentials)
                {
                    return GetSelectedConnection(tcCredentials);
                }

                if (tabSelectCredential.Selected == tpCustom)
                {
                    return new Connection
                    {
                        ID = Guid.Parse("99999999-9999-9999-9999-999999999999"),
                        Name = "Custom Credentials",
                        ConnectionType = ConnectionType.CredentialEntry,
                        Credentials =
                        {
                            UserName = Username,
                            Domain = Domain,
                            Password = Password
                        }
                    };
                }

                if (tabSelectCredential.Selected == tpPrivateVault)
                {
                    return GetSelectedConnection(tcPrivateVaultCredentials);
                }

                return null;
            }
        }

        #endregion

        #region constructors

        public SelectCredentialViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectCredentialViewController(NSCoder coder) : base(coder)
        {
        }

        public SelectCredentialViewController(Connection[] credentials, string groupName, bool hideSharedCredentials, bool hideUseMyPersonalCredentials, bool hideUseSessionCredentials = true, bool hideUseDefaultCredentials = true) : base("SelectCredentialView", NSBundle.MainBundle)
        {
            _credentials = credentials;
            _groupName = groupName;
            _hideSharedCredentials = hideSharedCredentials;
            HideUseMyPersonalCredentials = hideUseMyPersonalCredentials;
            HideUseSessionCredentials = hideUseSessionCredentials;
            HideUseDefaultCredentials = hideUseDefaultCredentials;
        }

        #endregion

        #region designer outlets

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

        #endregion

        #region outlets

        [Export("hideUseDefaultCredentials")]
        private bool HideUseDefaultCredentials
        {
            get => _hideUseDefaultCredentials;
            set
            {
                WillChangeValue("hideUseDefaultCredentials");
                _hideUseDefaultCredentials = value;
                DidChangeValue("hideUseDefaultCredentials");
            }
        }
        
        [Export("hideUseMyPersonalCredentials")]
        private bool HideUseMyPersonalCredentials
        {
            get => _hideUseMyPersonalCredentials;
            set
            {
                WillChangeValue("hideUseMyPersonalCredentials");
                _hideUseMyPersonalCredentials = value;
                DidChangeValue("hideUseMyPersonalCredentials");
            }
        }
        
        [Export("hideUseSessionCredentials")]
        private bool HideUseSessionCredentials
        {
            get => _hideUseSessionCredentials;
            set
            {
                WillChangeValue("hideUseSessionCredentials");
                _hideUseSessionCredentials = value;
                DidChangeValue("hideUseSessionCredentials");
            }
        }

        [Export("credentialsFilter")]
        private string CredentialsFilter
        {
            get => _credentialsFilter;
            set
            {
                WillChangeValue("credentialsFilter");
                _credentialsFilter = value;
                DidChangeValue("credentialsFilter");

                _ctvmCredentialsViewModel.LoadConnectionList(GetFilteredCredentials(_credentialsFilter, _credentials));
                tcCredentials.Content = _ctvmCredentialsViewModel.TreeView.TreeNodes;
                ovCredentials.ExpandAll();
            }
        }

        [Export("domain")]
        public string Domain
        {
            get => _domain;
            set
            {
                WillChangeValue("domain");
                _domain = value;
                DidChangeValue("domain");
            }
        }

        [Export("password")]
        public string Password
        {
            get => _password;
            set
            {
                WillChangeValue("password");
                _password = value;
                DidChangeValue("password");
            }
        }
        
        [Export("privateVaultFilter")]
        private string PrivateVaultFilter
        {
            get => _privateVaultFilter;
            set
            {
                WillChangeValue("privateVaultFilter");
                _privateVaultFilter = value;
                DidChangeValue("privateVaultFilter");

                _ctvmPrivateVaultCredentialsViewModel.LoadConnectionList(GetFilteredCredentials(_privateVaultFilter, _privateVaultCredentials));
                tcPrivateVaultCredentials.Content = _ctvmPrivateVaultCredentialsViewModel.TreeView.TreeNodes;
                ovPrivateVaultCredentials.ExpandAll();
            }
        }
        
        [Export("selectedTabIndex")]
        private int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                WillChangeValue("selectedTabIndex");
                _selectedTabIndex = value;
                DidChangeValue("selectedTabIndex");
                
                SetControlState();
            }
        }

        [Export("username")]
        public string Username
        {
            get => _username;
            set
            {
                WillChangeValue("username");
                _username = value;
                DidChangeValue("username");
            }
        }

        #region Action

        [Action("butUseDefaultCredentialsClick:")]
        private void ButUseDefaultCredentialsClick(NSObject sender)
        {
            UseDefaultCredentials = true;
            DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
        }

        [Action("butUseSessionCredentialsClick:")]
        private void ButUseSessionCredentialsClick(NSObject sender)
        {
            UseSessionCredentials = true;
            DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
        }
        #endregion

        #endregion

        #region Release of outlets

        private void _dispose()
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
        #endregion

        #region Implementation of BaseViewController

        public override IEnumerable<NSControl> AdditionalDialogControls => new List<NSButton> { _hideUseDefaultCredentialsButton };

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonCredentialsLarge;
            hvHeaderView.Title = UIResources.FrmSelectPromptForCredential_WizardTitle;

            txtSearchCredentials.Delegate = new SearchFieldDelegate(ovCredentials);
            txtSearchPrivateVault.Delegate = new SearchFieldDelegate(ovPrivateVaultCredentials);

            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = true;
            pvPassword.TextField.Bind(new NSString("value"), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            _hideUseDefaultCredentialsButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _hideUseDefaultCredentialsButton.BezelStyle = NSBezelStyle.Rounded;
            _hideUseDefaultCredentialsButton.Title = UIResources.butUseMyDefaultCredentials;
            _hideUseDefaultCredentialsButton.Activated += _hideUseDefaultCredentialsButton_Click;
            _hideUseDefaultCredentialsButton.Bind(new NSString("hidden"), this, "hideUseMyPersonalCredentials", ObjectHelper.NSDictionaryEmpty);

            _ctvmCredentialsViewModel.UseOptionFilter = false;
            _ctvmPrivateVaultCredentialsViewModel.UseOptionFilter = false;

            var outlineViewDelegate = new OutlineViewDelegate(ImageManager.SmallImageList, _connectionCache);
            ovCredentials.Delegate = outlineViewDelegate;
            ovPrivateVaultCredentials.Delegate = outlineViewDelegate;

            if (_hideSharedCredentials)
            {
                tabSelectCredential.Remove(tpCredentials);
            }
            else
            {
                _ctvmCredentialsViewModel.LoadConnectionList(_credentials);
                tcCredentials.Content = _ctvmCredentialsViewModel.TreeView.TreeNodes;
                ovCredentials.ExpandAll();
            }

            if (!PrivateConnectionManager.IsSupported())
            {
                tabSelectCredential.Remove(tpPrivateVault);
            }
            else
            {
                _privateVaultCredentials = PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries.Where(cad => cad.Group.ToLowerInvariant().Contains(StringUtils.NullToEmpty(_groupName).ToLowerInvariant())).ToArray();
                if (_privateVaultCredentials.Length < 1)
                {
                    _privateVaultCredentials = PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries;
                }

                _ctvmPrivateVaultCredentialsViewModel.LoadConnectionList(_privateVaultCredentials);
                tcPrivateVaultCredentials.Content = _ctvmPrivateVaultCredentialsViewModel.TreeView.TreeNodes;
                ovPrivateVaultCredentials.ExpandAll();
            }

            ovCredentials.DoubleClick += OvCredentialsOnDoubleClick;
            ovPrivateVaultCredentials.DoubleClick += OvPrivateVaultCredentialsOnDoubleClick;

            ObservingHandler.StartObserving(tcCredentials, "selectionIndexPaths", NSKeyValueObservingOptions.New, AnyCredentialsControllerValueObserveCallback);
            ObservingHandler.StartObserving(tcPrivateVaultCredentials, "selectionIndexPaths", NSKeyValueObservingOptions.New, AnyCredentialsControllerValueObserveCallback);
        }
        
        public void SetControlState()
        {
            if (DialogHost == null)
            {
                return;
            }

            if (tabSelectCredential.Selected == tpCredentials)
            {
                DialogHost.OKButton.Enabled = GetSelectedConnection(tcCredentials) != null;
            }
            else if (tabSelectCredential.Selected == tpCustom)
            {
                DialogHost.OKButton.Enabled = true;
            }
            else if (tabSelectCredential.Selected == tpPrivateVault)
            {
                DialogHost.OKButton.Enabled = GetSelectedConnection(tcPrivateVaultCredentials) != null;
            }
        }

        private void _hideUseDefaultCredentialsButton_Click(object sender, EventArgs e)
        {
            UseMyPersonalCredentials = true;
            DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
        }

        private void AnyCredentialsControllerValueObserveCallback(string keypath, NSObject ofObject, NSDictionary change)
        {
            SetControlState();
        }

        private Connection[] GetFilteredCredentials(string name, Connection[] credentials)
        {
            name = StringUtils.NullToEmpty(name);

            var result = new List<Connection>();
            foreach (var connection in credentials)
            {
                if (connection.ConnectionType == ConnectionType.CredentialEntryFolder)
                {
                    continue;
                }

                if (connection.NameExpanded.ToLowerInvariant().Contains(name.ToLowerInvariant()))
                {
                    result.Add(connection);
                }
            }
            return result.ToArray();
        }

        private Connection GetSelectedConnection(NSTreeController treeController)
        {
            if (treeController.SelectedObjects == null || treeController.SelectedObjects.Length == 0)
            {
                return null;
            }

            if (!(treeController.SelectedObjects[0] is TreeListNode selectedTreeNode))
            {
                return null;
            }

            if (!(selectedTreeNode.Tag is Connection selectedConnection))
            {
                return null;
            }

            return selectedConnection;
        }

        private void OvCredentialsOnDoubleClick(object sender, EventArgs e)
        {
            if (DialogHost != null)
            {
                if (GetSelectedConnection(tcCredentials) != null)
                {
                    DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                }
            }
        }

        private void OvPrivateVaultCredentialsOnDoubleClick(object sender, EventArgs e)
        {
            if (DialogHost != null)
            {
                if (GetSelectedConnection(tcPrivateVaultCredentials) != null)
                {
                    DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                }
            }
        }

        private class OutlineViewDelegate : NSOutlineViewDelegate
        {
            private readonly TreeListNodeToColorTransformer _connectionToColorTransformer;
            private readonly ImageListIndexToImageTransformer _connectionToImageTransformer;

            public OutlineViewDelegate(ImageList smallImageList, Dictionary<string, Connection> connectionCache)
            {
                _connectionToImageTransformer = new ImageListIndexToImageTransformer(smallImageList);
                _connectionToColorTransformer = new TreeListNodeToColorTransformer(connectionCache);
            }

            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                bool isMainItem = ((NSTreeNode)item).IndexPath.Length == 1;
                var tableCellView = (NSTableCellView)outlineView.MakeView(isMainItem ? "_2" : "_1", this);

                tableCellView.TextField.Bind(new NSString("value"), item, "representedObject.nameExpanded", ObjectHelper.NSDictionaryEmpty);
                tableCellView.TextField.Bind(new NSString("textColor"), item, "representedObject", NSDictionary.FromObjectAndKey(_connectionToColorTransformer, AppkitConstants.NSValueTransformerBindingOption));

                if (!isMainItem)
                {
                    tableCellView.ImageView.Bind(new NSString("value"), item, "representedObject.iconID", NSDictionary.FromObjectAndKey(_connectionToImageTransformer, AppkitConstants.NSValueTransformerBindingOption));
                }

                return tableCellView;
            }

            public override NSTableRowView RowViewForItem(NSOutlineView outlineView, NSObject item)
            {
                if (item is NSTreeNode nsTreeNode)
                {
                    if (nsTreeNode.RepresentedObject is TreeListNode coreListNode)
                    {
                        return coreListNode.GetTableRowView();
                    }
                }

                return new NSTableRowView();
            }
        }

        private class SearchFieldDelegate : NSSearchFieldDelegate
        {
            private readonly NSOutlineView _outlineView;

            public SearchFieldDelegate(NSOutlineView outlineView)
            {
                _outlineView = outlineView;
            }

            public override bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
            {
                if (commandSelector.Name == PassDownString)
                {
                    _outlineView.SelectNext(false, false);
                    return true;
                }

                if (commandSelector.Name == PassUpString)
                {
                    _outlineView.SelectPrevious(false, false);
                    return true;
                }

                return false;
            }
        }

        #endregion
    }
}
