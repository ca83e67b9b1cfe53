/*
 * Supplies bindable data for a port-forwarding editor: the rows in PortForwardingsModel plus
 * Locations and Protocols lists built from enum values. Every constructor calls ctor, so the model
 * exists before any caller inserts rows, as the iTerm settings do right after creating the view.
 * AwakeFromNib fills both lists before calling base.
 */
using System;
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SSHPortForwardingConfigurationViewController")]
    public class SSHPortForwardingConfigurationViewController : NSViewController
    {
        NSMutableArray locations = new NSMutableArray();
        NSMutableArray protocols = new NSMutableArray();
        const string PortForwardingsModelString = "portForwardingsModel";
        BaseArrayModel portForwardingsModel;

        public SSHPortForwardingConfigurationViewController(IntPtr handle) : base(handle)
        {
            ctor();
        }

        [Export("initWithCoder:")]
        public SSHPortForwardingConfigurationViewController(NSCoder coder) : base(coder)
        {
            ctor();
        }

        public SSHPortForwardingConfigurationViewController() : base("SSHPortForwardingConfigurationView",
            NSBundle.MainBundle)
        {
            ctor();
        }

        /// <summary>
        /// Shared init for all three constructors; replaces any model already set.
        /// </summary>
        void ctor()
        {
            this.PortForwardingsModel = new SimpleArrayModel();
          
        }
        
        [Export("locations")]
        public NSMutableArray Locations => this.locations;

        [Export("protocols")]
        public NSMutableArray Protocols => this.protocols; 

        [Export("portForwardingsModel")]
        public BaseArrayModel PortForwardingsModel
        {
            get { return this.portForwardingsModel;}
            set { this.portForwardingsModel = value;}
        }

        public SSHPortForwardingConfigurationView View => (SSHPortForwardingConfigurationView) base.View;

        public override void AwakeFromNib()
        {
            var enumHelper = new EnumHelper();
            var locationValues = enumHelper.GetValues<SSHPortForwardingLocation>();
            locationValues.ForEach(value =>
            {
                // Each SSHPortForwardingLocation value becomes one EnumValueModel entry; the
                // returned index is not used.
                var index = this.Locations.InsertObject("locations", this, new Client.Scaffolds.EnumValueModel(value));
            });

            var protocolsValues = enumHelper.GetValues<SSHPortForwardingProtocol>();
            protocolsValues.ForEach(value =>
            {
                var index = this.Protocols.InsertObject("protocols", this,  new Client.Scaffolds.EnumValueModel(value));
            });

            // The lists are never cleared, so a second AwakeFromNib call would append duplicate
            // entries.
            base.AwakeFromNib();
        }
    }
}
