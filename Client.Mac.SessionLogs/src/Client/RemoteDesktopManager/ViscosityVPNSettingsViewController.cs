/*
 * Edits the connection name of a Viscosity VPN add-on and round-trips it through the add-on's XML
 * properties. AwakeFromNib parses the stored XML into ConnectionName. OnBeforeOKClick and
 * SaveConnectionFromControls each build a fresh ViscosityConfiguration from that field and write
 * its XML back to the VPN add-on of ConnectionModel. The property is exported under the key
 * connectionName so the view can observe it.
 */
using System;
using System.Xml.Serialization;

using Foundation;
using AppKit;
using ObjCRuntime;

using RemoteDesktopManager.AddOn;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.RemoteDesktopManager
{
    [EditorForAddOn(typeof(ViscosityAddOn))]
    [Register("ViscosityVPNSettingsViewController")]
    public class ViscosityVPNSettingsViewController : VPNSettingsViewController
    {
        #region Variables

        /// <summary>
        /// Backing field of ConnectionName; it is only written through the property setter, so
        /// change notifications always fire.
        /// </summary>
        private string _connectionName;
        #endregion

        #region Constructors

        public ViscosityVPNSettingsViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public ViscosityVPNSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Passes the descriptor to the base together with a resource name and the main bundle.
        /// </summary>
        public ViscosityVPNSettingsViewController(AddOnVPNTypeDescriptor descriptor) : base(descriptor, "AddOns.ViscosityAddOn.ViscosityVPNSettingsViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties
        
        public new ViscosityVPNSettingsView View
        {
            get { return (ViscosityVPNSettingsView)base.View; }
        }

        [Export("connectionName")]
        private string ConnectionName
        {
            get
            {
                return _connectionName;
            }
            set
            {
                // The will/did pair brackets the write so key-value observers of connectionName
                // see the change.
                WillChangeValue("connectionName");
                _connectionName = value;
                DidChangeValue("connectionName");
            }
        }
        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The stored XML is read only here, so the field reflects the saved name once the nib
            // has loaded.
            ViscosityConfiguration conf = ViscosityConfiguration.FromXml(ConnectionModel.Connection.VPN.AddOn.Properties);

            this.ConnectionName = conf.ConnectionName;
        }

        public override bool OnBeforeOKClick()
        {
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

            // A null or empty name shows an error and blocks acceptance. The base check runs
            // first, so a rejection from the base returns before this point.
            if (String.IsNullOrEmpty(this.ConnectionName))
            {
				bool result = UIService.ShowErrorMessage(MsgResources.SessionNameIsRequired, false);
                return false;
            }

            ViscosityConfiguration properties = new ViscosityConfiguration();

            properties.ConnectionName = this.ConnectionName;


            // The add-on version string is written only on OK, not in SaveConnectionFromControls.
            this.ConnectionModel.Connection.VPN.AddOn.AddOnVersion = "1.11.9";

            this.ConnectionModel.Connection.VPN.AddOn.Properties = properties.ToXml();

            return true;
        }

        public override void SaveConnectionFromControls(Connection connection)
        {
            ViscosityConfiguration properties = new ViscosityConfiguration();

            properties.ConnectionName = this.ConnectionName;

            this.ConnectionModel.Connection.VPN.AddOn.Properties = properties.ToXml();
        }

        public override void SetToDefault()
        {

        }

		#endregion
    }
}
