/*
 * Abstract base for VPN settings pages: subclasses must implement SaveConnectionFromControls and
 * SetToDefault, and may override AdvancedView and SettingsView. Each constructor that takes a
 * descriptor casts it to a VPN type descriptor and copies its application and subtype. Bindings
 * reach the VPN and proxy-tunnel model objects through VpnConfiguration and VpnProxyType. These
 * pick the unified or Mac-specific objects by the connection's UseUnifiedVPN flag. An observer set
 * up in AwakeFromNib repeats that choice whenever the VPN type changes.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using VPNTypeDescriptors = Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager
{
	public abstract class VPNSettingsViewController : BaseSettingsViewController
	{
        public abstract void SaveConnectionFromControls(Connection connection);
        public abstract void SetToDefault();

        public VPNSettingsViewController (IntPtr handle) : base (handle)
		{
		}
        [Export("initWithCoder:")]
        public VPNSettingsViewController(NSCoder coder) : base(coder)
        {
        }
        public VPNSettingsViewController(IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle): base(descriptor, nibName, bundle)
        {
            // An explicit cast, so a descriptor of another type throws InvalidCastException, and a
            // null descriptor fails with NullReferenceException on the next line.
            var desc = (VPNTypeDescriptors.VPNTypeDescriptor)descriptor;

            this.Application = desc.Application;
            this.ApplicationSubType = desc.ApplicationSubType;
        }

        public VPNSettingsViewController(Managers.ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
            var desc = (VPNTypeDescriptors.VPNTypeDescriptor)descriptor;

            this.Application = desc.Application;
            this.ApplicationSubType = desc.ApplicationSubType;
        }

        public VPNSettingsViewController(Managers.ConnectionEngine engine, IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle) : base(engine, descriptor, nibName, bundle)
        {
            var desc = (VPNTypeDescriptors.VPNTypeDescriptor)descriptor;

            this.Application = desc.Application;
            this.ApplicationSubType = desc.ApplicationSubType;
        }

        /// <summary>
        /// Both views default to null, meaning the page offers no such view unless a subclass
        /// overrides it.
        /// </summary>
        public virtual NSView AdvancedView { get { return null; } }
        public virtual NSView SettingsView { get { return null; } }
        public VPNApplication Application { get; private set; }
        public string ApplicationSubType { get; private set; }

        /// <summary>
        /// The password list the page and its advanced page share (the SonicWall page binds the advanced page's to it).
        /// </summary>
        [Export("PasswordList")]
        public NSObject PasswordList { get; set; }

        /// <summary>
        /// Caches the chosen configuration object; null means the choice is made on the next read.
        /// </summary>
        private NSObject _vpnConfiguration;
        [Export("vpnConfiguration")]
        new public NSObject VpnConfiguration
        {
            get
            {
                // The choice is made once; a later change to UseUnifiedVPN is picked up only when
                // the observer in AwakeFromNib calls the setter.
                if (_vpnConfiguration == null)
                {
                    if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
                    {
                        _vpnConfiguration = ConnectionModel.VPN;
                    }
                    else
                    {
                        _vpnConfiguration = ConnectionModel.VPNMac;
                    }
                }
                return _vpnConfiguration;
            }
            set
            {
                this.WillChangeValue("vpnConfiguration");
                _vpnConfiguration = value;
                this.DidChangeValue("vpnConfiguration");
            }
        }

        /// <summary>
        /// Starts enabled; the setter notifies observers of "vpnEnabled".
        /// </summary>
        bool _vpnEnabled = true;
        [Export("vpnEnabled")]
        public bool VPNEnabled
        {
            get { return _vpnEnabled; }
            set
            {
                this.WillChangeValue("vpnEnabled");
                _vpnEnabled = value;
                this.DidChangeValue("vpnEnabled");
            }
        }

        private NSObject _vpnProxyType;
        [Export("vpnProxyType")]
        new public NSObject VpnProxyType
        {
            get
            {
                // Resolved lazily like VpnConfiguration: ProxyTunnel when UseUnifiedVPN is set,
                // otherwise ProxyTunnelMac, then cached.
                if (_vpnProxyType == null)
                {
                    if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
                    {
                        _vpnProxyType = ConnectionModel.ProxyTunnel;
                    }
                    else
                    {
                        _vpnProxyType = ConnectionModel.ProxyTunnelMac;
                    }
                }
                return _vpnProxyType;
            }
            set
            {
                this.WillChangeValue("vpnProxyType");
                _vpnProxyType = value;
                this.DidChangeValue("vpnProxyType");
            }
        }

        public override void AwakeFromNib()
        {
            // The base is awakened first so the connection model is in place before it is
            // observed.
            base.AwakeFromNib();
            (ConnectionModel.VPN).StartObserving("self.type", NSKeyValueObservingOptions.New, (name, model, changes) =>
            {
                // Reassigning through the setters rather than the fields sends change
                // notifications, so controls bound to "vpnConfiguration" and "vpnProxyType" rebind
                // to the newly chosen objects.
                if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
                {
                    this.VpnConfiguration = ConnectionModel.VPN;
                    this.VpnProxyType = ConnectionModel.ProxyTunnel;
                }
                else
                {
                    this.VpnConfiguration = ConnectionModel.VPNMac;
                    this.VpnProxyType = ConnectionModel.ProxyTunnelMac;
                }
            });
        }
    }
}
