/*
 * Edits a Wayk connection's settings for WaykConnectionTypeDescriptor. AwakeFromNib derives the
 * IsPfp and IsSrd flags from the auth type popup. It binds the port and password controls to the
 * Wayk model and the security option to the connection model. After that, the flags are derived
 * again whenever the user picks a popup item. The exported properties give bindings
 * controller-level keys, with Username and UseWaykDen forwarding to the Wayk model.
 * OnBeforeOKClick rewrites the den address according to the den source and never blocks the
 * dialog.
 */
using System;
using System.Linq;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using WaykAuthType = Daldevel.Hub.Interoperability.Common.WaykAuthType;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("WaykConnectionSettingsViewController")]
    [EditorForTypeDescriptor (typeof (WaykConnectionTypeDescriptor))]
	public partial class WaykConnectionSettingsViewController : BaseSettingsViewController
	{
        /// <summary>
        /// Backing fields for the exported properties; the two flags are set here only through
        /// HandleTypeSelection.
        /// </summary>
        bool _LoginEnabled;
        bool _isPfp;
        bool _isSrd;

        public WaykConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
            
        }

        [Export("initWithCoder:")]
        public WaykConnectionSettingsViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Uses the class name as the nib name, loaded from the main bundle.
        /// </summary>
        public WaykConnectionSettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, nameof(WaykConnectionSettingsViewController), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The picker lists every available den source except the first; a cancelled pick returns
        /// null and leaves DenSource unchanged.
        /// </summary>
        partial void butBrowseWaykDen_Click (Foundation.NSObject sender)
        {
            // Get Entry from EntryView
            var entry = Kernel.UIService.ShowSelectEntry (ConnectionModel.Wayk.AvailableDenSources.ToManagedArray<ConnectionModel> ().Skip (1).Select (t => t.Connection).ToArray (), true);
            if (entry == null)
                return;

            // Maps the picked connection back to its model by ID across all sources; if none
            // matches, DenSource becomes null.
            ConnectionModel.Wayk.DenSource = ConnectionModel.Wayk.AvailableDenSources.ToManagedArray<ConnectionModel> ().Where (t => t.Connection.ID == entry.ID).FirstOrDefault ();
        }

        #region Methods

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            // Runs before the Activated handler is attached, so the flags match the popup's
            // selection at load time.
            HandleTypeSelection ();

            psWaykPort.Bind (nameof(PortSelectorView.Port).ToNSString (), ConnectionModel.Wayk, "port", ObjectHelper.NSDictionaryEmpty);

            // bind password view and option
            pvWaykPassword.ShowToggleButton = true;
            pvWaykPassword.ShowOptionButton = true;
            // The continuous-update option pushes each keystroke into the model instead of waiting
            // for editing to end.
            pvWaykPassword.TextField.Bind (nameof(pvWaykPassword.TextField.StringValue).ToNSString (), ConnectionModel.Wayk, "password", NSDictionary.FromObjectAndKey (NSNumber.FromBoolean (true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // Security binds to the connection model itself, not to its Wayk settings.
            pvWaykPassword.Bind (nameof(pvWaykPassword.Security).ToNSString (), ConnectionModel, "security", ObjectHelper.NSDictionaryEmpty);
            // Each later pick runs HandleTypeSelection again through CbType_Activated.
            cbType.Activated += CbType_Activated;
        }

        public override bool OnBeforeOKClick()
        {
            // LocalDen and NotApplicable set the address to localhost, and CentralDen also turns
            // UseWaykDen off; any other source leaves both as entered. The method always returns
            // true.
            if (base.ConnectionModel.Connection.Wayk.WaykDenSource == WaykDenSource.LocalDen || base.ConnectionModel.Connection.Wayk.WaykDenSource == WaykDenSource.NotApplicable)
                base.ConnectionModel.Connection.Wayk.DenAddress = "localhost";
            else if (base.ConnectionModel.Connection.Wayk.WaykDenSource == WaykDenSource.CentralDen)
            {
                base.ConnectionModel.Connection.Wayk.UseWaykDen = false;
                base.ConnectionModel.Connection.Wayk.DenAddress = "localhost";
            }

            return true;
        }

        /// <summary>
        /// Relies on the popup's item order matching the WaykAuthType values. At most one of IsPfp and
        /// IsSrd is true, and any other index clears both.
        /// </summary>
        void HandleTypeSelection ()
        {
            // connection type
            if (cbType.IndexOfSelectedItem == (int)WaykAuthType.PromptForPermission)
            {
                IsPfp = true;
                IsSrd = false;
            }
            else if (cbType.IndexOfSelectedItem == (int)WaykAuthType.SecureRemotePassword)
            {
                IsSrd = true;
                IsPfp = false;
            }
            else
            {
                IsSrd = false;
                IsPfp = false;
            }
        }

        void CbType_Activated (object sender, EventArgs e)
        {
            HandleTypeSelection ();
        }

        #endregion

        #region Properties
        [Export ("loginEnabled")]
        public bool LoginEnabled {
            get {
                return _LoginEnabled;
            }

            set {
                // Unlike the S3 radio properties, these setters notify on every assignment, even
                // when the value is unchanged.
                WillChangeValue (nameof(LoginEnabled));
                _LoginEnabled = value;
                DidChangeValue (nameof(LoginEnabled));
            }
        }

        [Export ("isPfp")]
        public bool IsPfp {
            get {
                return _isPfp;
            }

            set {
                WillChangeValue (nameof(this.IsPfp));
                _isPfp = value;
                DidChangeValue (nameof(this.IsPfp));
            }
        }

        [Export ("isSrd")]
        public bool IsSrd {
            get {
                return _isSrd;
            }

            set {
                WillChangeValue (nameof(IsSrd));
                _isSrd = value;
                DidChangeValue (nameof(IsSrd));
            }
        }

        /// <summary>
        /// No backing field: the value lives on the Wayk model, and the change notices let controls
        /// bound to this controller's key refresh.
        /// </summary>
        [Export ("username")]
        public string Username {
            get {
                return this.ConnectionModel.Wayk.Username;
            }
            set {
                WillChangeValue (nameof(Username));
                this.ConnectionModel.Wayk.Username = value;
                DidChangeValue (nameof(Username));
            }
        }

        [Export ("useWaykDen")]
        public bool UseWaykDen
        {
            get
            {
                return this.ConnectionModel.Wayk.UseWaykDen;
            }
            set
            {
                WillChangeValue(nameof(UseWaykDen));
                this.ConnectionModel.Wayk.UseWaykDen = value;
                DidChangeValue(nameof(UseWaykDen));
            }
        }

        /// <summary>
        /// Typed cast of the base View; throws if the loaded view is another type.
        /// </summary>
        public new WaykConnectionSettingsView View {
            get { return (WaykConnectionSettingsView)base.View; }
        }

        #endregion
    }
}
