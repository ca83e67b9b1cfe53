/*
 * Backs the SSH port forwarding panel with three key-value coded properties for bindings: the
 * location choices, the protocol choices and an array model of forwardings. Every constructor
 * calls InternalInit, so the forwardings model is a fresh SimpleArrayModel whichever path creates
 * the controller. The choice lists start empty and are filled from enum values in AwakeFromNib.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.Utils;
using SSHPortForwardingLocation = Daldevel.RemoteDesktopManager.PortForwardMode;

namespace Daldevel.RemoteDesktopManager
{
    /// <inherit cref="NSViewController"/>
    [Register("SSHPortForwardingConfigurationViewController")]
    public partial class SSHPortForwardingConfigurationViewController : NSViewController
    {
        BaseArrayModel portForwardingsModel;
        /// <summary>
        /// The Export attribute uses this same constant, so the exported key cannot drift from it.
        /// </summary>
        private const string PortForwardingsModel_KeyPath = "portForwardingsModel";
        private NSMutableArray _locations = new NSMutableArray();
        private NSMutableArray _protocols = new NSMutableArray();

        [Export("locations")]
        public NSMutableArray Locations
        {
            get
            {
                return _locations;
            }
        }

        [Export("protocols")]
        public NSMutableArray Protocols
        {
            get
            {
                return _protocols;
            }
        }

        [Export(PortForwardingsModel_KeyPath)]
        public BaseArrayModel PortForwardingsModel
        {
            get
            {
                return portForwardingsModel;
            }
            set
            {
                portForwardingsModel = value;
            }
        }

        public SSHPortForwardingConfigurationViewController(IntPtr handle) : base(handle)
        {
            this.InternalInit();
        }

        [Export("initWithCoder:")]
        public SSHPortForwardingConfigurationViewController(NSCoder coder) : base(coder)
        {
            this.InternalInit();
        }

        public SSHPortForwardingConfigurationViewController() : base("SSHPortForwardingConfigurationViewController", NSBundle.MainBundle)
        {
            this.InternalInit();
        }

        public override void AwakeFromNib()
        {
            var helper = new EnumHelper();
            // Each enum value is wrapped in an EnumValueModel. The arrays are never cleared, so
            // every AwakeFromNib call appends a full set again.
            helper.GetValues<SSHPortForwardingLocation>().ForEach((x) => { this.Locations.InsertObject("insertConfigurationObjectWithIsLocked:configurationOption:", this, new EnumValueModel(x)); });
            helper.GetValues<SSHPortForwardingProtocol>().ForEach(x => { var index = this.Protocols.InsertObject("insertConfigurationObjectWithIsLocked:configurationOption:", this, new EnumValueModel(x)); });

            base.AwakeFromNib();
        }

        private void InternalInit()
        {
            this.PortForwardingsModel = new SimpleArrayModel();
        }

        public new SSHPortForwardingConfigurationView View
        {
            get
            {
                // Throws InvalidCastException if the nib's root view is of any other class.
                return (SSHPortForwardingConfigurationView)base.View;
            }
        }
    }
}
