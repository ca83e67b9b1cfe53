/*
 * Controller for the IMAP settings tab that, once its view loads, wires the password and port
 * controls to the connection model through Cocoa bindings so edits reach the model's data entry.
 * The descriptor constructor passes a nib name and the main bundle to the base class, while the
 * handle and coder constructors let native code or nib decoding create it.
 */
namespace Daldevel.RemoteDesktopManager.EmailDataEntrySettings
{
    using System;
    using Foundation;
    using Daldevel.RemoteDesktopManager.Business;
    using global::Client;
    using global::Client.Controls;

    [Register("IMAPTabViewController")]
    public class IMAPTabViewController : BaseSettingsViewController
    {
        public IMAPTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IMAPTabViewController(NSCoder coder) : base(coder)
        {
        }

        public IMAPTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, ObfuscatedStrings.Get(172382), NSBundle.MainBundle)
        {
        }

        [Outlet]
        private PortSelectorView psPort { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// The cast throws InvalidCastException if the loaded view is not an IMAPTabView.
        /// </summary>
        public new IMAPTabView View => (IMAPTabView) base.View;

        public override void LoadView()
        {
            // The base load connects the outlets, so the password and port views must not be
            // touched before this call.
            base.LoadView();

            this.pvPassword.ShowOptionButton = false;
            this.pvPassword.ShowToggleButton = true;

            // The continuous-update option pushes each keystroke into the data entry instead of
            // waiting for editing to end.
            this.pvPassword.TextField.Bind(ObfuscatedStrings.Get(1416).ToNSString(), this.ConnectionModel.DataEntry, ObfuscatedStrings.Get(172300), NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassword.TextField.Bind(ObfuscatedStrings.Get(17774), this, ObfuscatedStrings.Get(2568), null);
            this.pvPassword.Bind(ObfuscatedStrings.Get(3834), this.ConnectionModel, ObfuscatedStrings.Get(3834), null);

            // The same continuous option makes every port change reach the connection model as it
            // is made.
            this.psPort.Bind(new NSString(ObfuscatedStrings.Get(8700)), this.ConnectionModel, ObfuscatedStrings.Get(172335), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
        }

        private void ReleaseDesignerOutlets()
        {
            if (this.psPort != null)
            {
                this.psPort.Dispose();
                this.psPort = null;
            }

            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }
        }
    }
}
