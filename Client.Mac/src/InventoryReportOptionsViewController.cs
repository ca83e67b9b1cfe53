/*
 * Holds two view/controller pairs. The options controller shows a header and the report sections.
 * It copies the section flags from a connection into its own model, which it exposes as
 * "inventoryReport" for bindings. The settings controller edits the host and password of a
 * connection model's inventory report. It enables the password field only while credentials are
 * inherited, which it tracks by observing CredentialSourceModeValue from AwakeFromNib until
 * Release.
 */
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;
using System.Dynamic;


namespace Daldevel.RemoteDesktopManager
{
    [Register ("InventoryReportOptionsView")]
    public class InventoryReportOptionsView : BaseView
    {
        public InventoryReportOptionsView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public InventoryReportOptionsView(NSCoder coder) : base(coder)
        {

        }

        void ReleaseDesignerOutlets()
        {
        }
    }


    [Register("InventoryReportOptionsViewController")]
    public class InventoryReportOptionsViewController : BaseViewController
    {

        HeaderView __hvHeaderView;
        /// <summary>
        /// Created on first access by the InventoryReport getter.
        /// </summary>
        InventoryReportConnectionModel _inventoryReport;


        public InventoryReportOptionsViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public InventoryReportOptionsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Copies the six Show flags into a model wrapping a new InventoryReportConnection. Toggles
        /// made here change only that copy, not the passed connection.
        /// </summary>
        public InventoryReportOptionsViewController(Connection connection) : base("InventoryReportOptionsViewController", NSBundle.MainBundle)
        {
            this.InventoryReport.ShowSystemInformations = connection.InventoryReport.ShowSystemInformations;
            this.InventoryReport.ShowLogicalDrives = connection.InventoryReport.ShowLogicalDrives;
            this.InventoryReport.ShowNetworkAdapters = connection.InventoryReport.ShowNetworkAdapters;
            this.InventoryReport.ShowLocalAccounts = connection.InventoryReport.ShowLocalAccounts;
            this.InventoryReport.ShowProducts = connection.InventoryReport.ShowProducts;
            this.InventoryReport.ShowWindowsHotFixs = connection.InventoryReport.ShowWindowsHotFixs;
        }

        /// <summary>
        /// With this constructor the flags start from the defaults of a new
        /// InventoryReportConnection.
        /// </summary>
        public InventoryReportOptionsViewController() : base()
        {
        }

        [Outlet]
        HeaderView hvHeaderView
        {
            get { return __hvHeaderView; }
            set { __hvHeaderView = value; }
        }

        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        /// <summary>
        /// Exported under "inventoryReport" so nib bindings can reach the model. The setter sends
        /// no change notifications, so bindings already in place keep the old model.
        /// </summary>
        [Export("inventoryReport")]
        public InventoryReportConnectionModel InventoryReport
        {
            // The first get creates the model. Assigning null makes the next get create a fresh
            // one with default flags.
            get { return this._inventoryReport ?? (this._inventoryReport = new InventoryReportConnectionModel(new InventoryReportConnection())); }
            set { this._inventoryReport = value; }
        }

        public new InventoryReportOptionsView View
        {
            get
            {
                return (InventoryReportOptionsView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Set after base.AwakeFromNib, when the outlet has been connected.
            this.hvHeaderView.Image = ImageResources.RibbonInventoryReportLarge;
            this.hvHeaderView.Title = UIResources.FrmInventoryReportOptions_WizardTitle;
        }
    }

    [Register ("InventoryReportConnectionSettingsView")]
    public class InventoryReportConnectionSettingsView : BaseView
    {
        public InventoryReportConnectionSettingsView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public InventoryReportConnectionSettingsView(NSCoder coder) : base(coder)
        {

        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [EditorForTypeDescriptor(typeof(InventoryReportConnectionTypeDescriptor))]
    [Register("InventoryReportConnectionSettingsViewController")]
    public class InventoryReportConnectionSettingsViewController : BaseSettingsViewController
    {
        RDMPasswordView __pvPassword;


        public InventoryReportConnectionSettingsViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public InventoryReportConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public InventoryReportConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "InventoryReportConnectionSettingsViewController", NSBundle.MainBundle)
        {
        }

        [Outlet]
        RDMPasswordView pvPassword
        {
            get { return __pvPassword; }
            set { __pvPassword = value; }
        }
        

        [Action("butBrowseClick:")]
        private void ButBrowseClick(NSObject sender)
        {
            // A null result leaves the current host unchanged.
            string selectHost = UIService.SelectHost(null);
            if (selectHost != null)
            {
                ConnectionModel.InventoryReport.Host = selectHost;
            }
        }

        /// <summary>
        /// Disposes the password outlet and nulls it so the disposed wrapper is not used again.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }

        public new InventoryReportConnectionSettingsView View
        {
            get
            {
                return (InventoryReportConnectionSettingsView)base.View;
            }
        }

        /// <summary>
        /// Starts true, but AwakeFromNib replaces it from the credential source.
        /// </summary>
        bool _loginEnabled = true;

        /// <summary>
        /// The Will/DidChangeValue pair notifies the password view's "enabled" binding.
        /// </summary>
        [Export("loginEnabled")]
        private bool LoginEnabled
        {
            get { return _loginEnabled; }
            set 
            {
                WillChangeValue("loginEnabled");
                _loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            var pView = (PasswordView)this.pvPassword;
            pView.ShowOptionButton = true;
            pView.ShowToggleButton = true;
            // The password text goes to InventoryReport.password, enabled follows LoginEnabled,
            // and the placeholder follows the model's hasCredentials.
            pView.TextField.Bind("value".ToNSString(), ConnectionModel.InventoryReport, "password".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pView.Bind("enabled".ToNSString(), this, "loginEnabled".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pView.Bind("hasCredentialPlaceHolder".ToNSString(), ConnectionModel, "hasCredentials".ToNSString(), ObjectHelper.NSDictionaryEmpty);

            // The New option makes the new value available to ObserveValue. Release must remove
            // this registration.
            ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Enabled only when the credential source is Inherit. Null or any other value disables
            // it.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null ? ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Inherit : false;
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Other objects and keys are passed to the base so its observations still work. A new
            // value that is not an EnumValueModel disables login.
            if (ofObject == ConnectionModel)
            {
                if ((string) keyPath == "CredentialSourceModeValue")
                {
                    var credentialSourceModeValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = credentialSourceModeValue != null && credentialSourceModeValue.Value == (int)CredentialSourceMode.Inherit;
                    return;
                }
            }
            base.ObserveValue(keyPath, ofObject, change, context);
        }

        /// <summary>
        /// The observer is removed only when the base release succeeds.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);

            return true;
        }
    } 
}
