/*
 * Settings controller that lets a connection override its private key settings through an embedded
 * PrivateKeyView. The view's enabled state is bound to the override flag on
 * ConnectionOverrideModel, so the key fields are editable only while overriding is switched on.
 * The embedded view is initialised against this controller's "connection" and "descriptor" keys,
 * and the OK click is validated by it.
 */
using System;
using AppKit;
using CrossUI.macOS.Dialog;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Client.Controls;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Each OverrideSettingsViewForTypeDescriptor attribute names one of the five connection type
    /// descriptors this controller is tagged for.
    /// </summary>
    [Register("PrivateKeyConnectionOverrideViewController")]
    [OverrideSettingsViewForTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(NativeSshTunnelConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(NativePortForwardConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(PuttyConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(FtpConnectionTypeDescriptor))]
    public class PrivateKeyConnectionOverrideViewController : BaseOverrideController
    {
        public PrivateKeyConnectionOverrideViewController(IntPtr handle) : base(handle) { }
            
        [Export("initWithCoder:")]
        public PrivateKeyConnectionOverrideViewController(NSCoder coder) : base(coder)
        {
        }

        public PrivateKeyConnectionOverrideViewController() : base("PrivateKeyConnectionOverrideViewController") { }

        public new PrivateKeyConnectionOverrideView View => (PrivateKeyConnectionOverrideView)base.View;

        #region Bindable Properties

        /// <summary>
        /// Passes straight through to ConnectionOverrideModel.ShouldOverrideSettings. The
        /// notifications let the bound pkSettings "enabled" state follow changes made through this
        /// property.
        /// </summary>
        [Export("privateKeyEnabled")]
        private bool PrivateKeyEnabled
        {
            get => ConnectionOverrideModel.ShouldOverrideSettings;
            set
            {
                WillChangeValue("privateKeyEnabled");
                ConnectionOverrideModel.ShouldOverrideSettings = value;
                DidChangeValue("privateKeyEnabled");
            }
        }

        #endregion

        #region Actions

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The binding is made after base.AwakeFromNib, when the pkSettings outlet is
            // connected.
            pkSettings.Bind("enabled".ToNSString(), this, "privateKeyEnabled", ObjectHelper.NSDictionaryEmpty);

            // The embedded view receives this controller plus the key names "connection" and
            // "descriptor" to read its data from.
            pkSettings.Initialize(this, "connection", "descriptor");
        }

        [Outlet]
        private PrivateKeyView pkSettings { get; set; }

        /// <summary>
        /// Returns the embedded view's answer unchanged, so that view alone decides whether OK may
        /// proceed.
        /// </summary>
        public override Boolean OnBeforeOKClick()
        {
            return pkSettings.OnBeforeOKClick();
        }

        #endregion

        #region Methods

        private void ReleaseDesignerOutlets()
        {
            if (pkSettings != null)
            {
                pkSettings.Dispose();
                pkSettings = null;
            }
        }

        #endregion
    }
}
