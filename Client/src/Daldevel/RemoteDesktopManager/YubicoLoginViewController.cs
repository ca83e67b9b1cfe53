/*
 * Backs a Yubikey login dialog. It holds the entered key and two trust-device flags as key-value
 * observable properties. In AwakeFromNib it fills the header and, when a dialog host exists,
 * enables the host's OK button only while the key is not null or empty.
 */
using System;
using System.Web;

using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("YubicoLoginViewController")]
    public partial class YubicoLoginViewController : BaseViewController
    {
        public YubicoLoginViewController (IntPtr handle) : base (handle)
        {
        }
        [Export("initWithCoder:")]
        public YubicoLoginViewController (NSCoder coder) : base (coder)
        {
        }

        public YubicoLoginViewController () : base (nameof(YubicoLoginViewController), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Starts empty rather than null, so the OK button starts disabled.
        /// </summary>
        private string yubikey = string.Empty;
        [Export("yubikey")]
        public string Yubikey {
            get { return yubikey; }
            set {
                // The Will/Did pair lets the OK button's enabled binding re-evaluate whenever the
                // key changes.
                WillChangeValue ("yubikey");
                yubikey = value;
                DidChangeValue ("yubikey");
            }

        }

        private Boolean showTrustThisDevice;
        /// <summary>
        /// Bindings and observers must use this exported key exactly as spelled here.
        /// </summary>
        [Export("showTrustThisDefice")]
        public Boolean ShowTrustThisDevice
        {
            get { return showTrustThisDevice; }
            set
            {
                WillChangeValue("showTrustThisDefice");
                showTrustThisDevice = value;
                DidChangeValue("showTrustThisDefice");
            }
        }

        private Boolean trustThisDevice;
        [Export("trustThisDevice")]
        public Boolean TrustThisDevice
        {
            get { return trustThisDevice; }
            set
            {
                WillChangeValue("trustThisDevice");
                trustThisDevice = value;
                DidChangeValue("trustThisDevice");
            }
        }

        public new YubicoLoginView View
        {
            get
            {
                // The cast throws if the loaded root view is not a YubicoLoginView.
                return (YubicoLoginView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            // By the time this runs, nib loading has connected the headerView outlet.
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmYubicoLogin_WizardTitle;
            headerView.Image = ImageResources.RibbonYubikeyLarge;
            // Without a dialog host, no OK button binding is made.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Bind(new NSString("enabled"), this, "yubikey", NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }
        }
    }
}
