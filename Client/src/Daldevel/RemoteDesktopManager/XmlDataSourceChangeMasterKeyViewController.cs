/*
 * Runs a dialog that collects a new master key and its confirmation, shows the key's quality, and
 * blocks OK until both match. The key field feeds masterKey on every keystroke, and the quality
 * view and the host's OK button both observe that key. The confirm field feeds confirmMasterKey.
 * An extra dialog button sets the key to empty and closes the host without the match check.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Client.Controls;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("XmlDataSourceChangeMasterKeyViewController")]
    public class XmlDataSourceChangeMasterKeyViewController : BasePasswordViewController
    {
        [Outlet]
        PasswordQualityView pqvMasterKeyQuality { get; set; }

        [Outlet]
        RDMPasswordView pvConfirmMasterKey { get; set; }

        [Outlet]
        RDMPasswordView pvMasterKey { get; set; }

        /// <summary>
        /// Disposes each outlet and nulls it. The null checks let partly loaded or already cleared
        /// outlets pass.
        /// </summary>
        void ClearOutlets()
        {
            if (pvMasterKey != null)
            {
                pvMasterKey.Dispose();
                pvMasterKey = null;
            }

            if (pvConfirmMasterKey != null)
            {
                pvConfirmMasterKey.Dispose();
                pvConfirmMasterKey = null;
            }

            if (pqvMasterKeyQuality != null)
            {
                pqvMasterKeyQuality.Dispose();
                pqvMasterKeyQuality = null;
            }
        }

        readonly NSButton _btnClearMasterKey = new NSButton();
        string _confirmMasterKey;
        /// <summary>
        /// Starts empty rather than null. Initialize also sets the confirmation to empty, so the
        /// two start equal.
        /// </summary>
        string _masterkey = string.Empty;

        public XmlDataSourceChangeMasterKeyViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public XmlDataSourceChangeMasterKeyViewController(NSCoder coder) : base(coder)
        {
        }

        public XmlDataSourceChangeMasterKeyViewController() : base("XmlDataSourceChangeMasterKeyViewController")
        {
        }

        /// <summary>
        /// Handed to the dialog host to show with its own buttons.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _btnClearMasterKey };

        [Export("confirmMasterKey")]
        public string ConfirmMasterKey
        {
            get { return _confirmMasterKey; }
            // No KVO calls here; the value arrives through the confirm field's binding.
            set { _confirmMasterKey = value; }
        }

        [Export("masterKey")]
        public string MasterKey
        {
            get { return _masterkey; }
            // The will/did calls let the OK button and the quality view, which both bind to
            // masterKey, update.
            set { WillChangeValue("masterKey"); _masterkey = value; DidChangeValue("masterKey"); }
        }

        public new XmlDataSourceChangeMasterKeyView View => (XmlDataSourceChangeMasterKeyView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvMasterKey.ShowToggleButton = true;
            pvMasterKey.ShowOptionButton = true;
            // With continuous updates, masterKey changes on each keystroke. The confirm binding at
            // the next step has no such option.
            pvMasterKey.TextField.Bind("value", this, "masterKey", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            pvConfirmMasterKey.ShowOptionButton = false;
            pvConfirmMasterKey.ShowToggleButton = true;
            pvConfirmMasterKey.TextField.Bind("value", this, "confirmMasterKey", ObjectHelper.NSDictionaryEmpty);

            pqvMasterKeyQuality.Bind("maskInput", this, "masterKey", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // Without a dialog host there is no OK button to retitle or bind.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = Properties.UIResources.butSave;
                // OK's enabled state follows masterKey through the transformer, so it updates as
                // the key is typed.
                DialogHost.OKButton.Bind("enabled", this, "masterKey", NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }
        }

        public override bool OnBeforeOKClick()
        {
            // Ordinal string comparison. For example, "abc" against "abd" shows the message and
            // returns false, and the dialog stays open.
            if (MasterKey != ConfirmMasterKey)
            {
                Kernel.UIService.ShowValidationMessage(Properties.MsgResources.YourMasterKeysDonTMatch);
                return false;
            }

            return base.OnBeforeOKClick();
        }

        protected override void Initialize()
        {
            base.Initialize();

            ConfirmMasterKey = string.Empty;

            _btnClearMasterKey.Title = Properties.UIResources.butNoMasterKey;
            _btnClearMasterKey.BezelStyle = NSBezelStyle.Rounded;
            _btnClearMasterKey.Bordered = true;
            _btnClearMasterKey.Font = NSFont.SystemFontOfSize(13);
            _btnClearMasterKey.SetButtonType(NSButtonType.MomentaryPushIn);
            // Closes the host directly, so OnBeforeOKClick and its match check do not run.
            _btnClearMasterKey.Activated += (sender, e) =>
            {
                MasterKey = string.Empty;
                DialogHost.Close();
            };
        }
    }
}
