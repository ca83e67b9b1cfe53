/*
 * Backs the general meta-information page. It exports the operating-system list and a cached list
 * of virtual machine type names for KVC bindings. It also offers a MAC-discovery action that
 * resolves the connection's host, looks up its MAC address, and stores the result in the meta
 * information. Both failure cases show a message and leave the stored MAC unchanged.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionMetaInfoGeneralViewController")]
    public class ConnectionMetaInfoGeneralViewController : BaseConnectionMetaInfoController
    {
        #region Variables
        /// <summary>
        /// Cache for VirtualMachineTypes, filled on the first read.
        /// </summary>
        private string[] _virtualMachineTypes;
        #endregion

        #region Constructors
        public ConnectionMetaInfoGeneralViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionMetaInfoGeneralViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionMetaInfoGeneralViewController()
            : base("ConnectionMetaInfoGeneralView")
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Exported as operatingSystems for bindings; each read returns OSManager.OSList.
        /// </summary>
        [Export("operatingSystems")]
        public string[] OperatingSystems => OSManager.OSList;

        public new ConnectionMetaInfoGeneralView View => (ConnectionMetaInfoGeneralView)base.View;

        /// <summary>
        /// Built once and then reused. It holds every VirtualMachineType name except None, in the
        /// order Enum.GetValues returns them.
        /// </summary>
        [Export("virtualMachineTypes")]
        public string[] VirtualMachineTypes
        {
            get
            {
                if (_virtualMachineTypes == null)
                {
                    var list = new List<string>();

                    foreach (var o in Enum.GetValues(typeof(Business.VirtualMachineType)))
                    {
                        if ((Business.VirtualMachineType)o != Business.VirtualMachineType.None)
                        {
                            list.Add(o.ToString());
                        }
                    }

                    _virtualMachineTypes = list.ToArray();
                }

                return _virtualMachineTypes;
            }
        }

        #endregion

        #region Actions
        [Action("butDiscoverMACClick:")]
        private void butDiscoverMACClick(NSObject sender)
        {
            // RDPConfigured connections use RDPHost directly; every other type asks
            // ConnectionTypeService for its host.
            var host = ConnectionModel.RDPHost;

            if (ConnectionModel.Connection.ConnectionType != ConnectionType.RDPConfigured)
            {
                host = Kernel.ConnectionTypeService.GetHost(ConnectionModel.Connection);
            }

            // An empty host stops here with a prompt to enter a server or IP address, before any
            // network lookup.
            if (string.IsNullOrEmpty(host))
            {
                Kernel.UIService.ShowMessage(MsgResources.PleaseEnterAnServerOrIPAddressInTheSessionConfiguration);
                return;
            }

            // An empty or null MAC shows an error and returns, so an existing MAC value is not
            // overwritten.
            var mac = PingManager.GetMACAddress(host);

            if (string.IsNullOrEmpty(mac))
            {
                Kernel.UIService.ShowMessage(MsgResources.UnableToDiscoverTheMACAddress);
                return;
            }

            ConnectionModel.MetaInformation.MAC = mac;

        }
        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
