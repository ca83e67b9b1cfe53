/*
 * Controller for the SMTP settings tab that, once the view loads, binds the password and port
 * controls to the connection model and its data entry so edits update the model as they happen.
 * Compared with the IMAP tab it adds two more password-view bindings to the data entry, one of
 * them inverted through a value transformer.
 */
namespace Daldevel.RemoteDesktopManager.EmailDataEntrySettings
{
    using System;
    using Foundation;
    using Daldevel.RemoteDesktopManager.Business;
    using global::Client;
    using global::Client.Controls;

    [Register("SMTPTabViewController")]
    public class SMTPTabViewController : BaseSettingsViewController
    {
        public SMTPTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SMTPTabViewController(NSCoder coder) : base(coder)
        {
        }

        public SMTPTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, ObfuscatedStrings.Get(172605), NSBundle.MainBundle)
        {
        }

        [Outlet]
        private PortSelectorView psPort { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        public new SMTPTabView View => (SMTPTabView) base.View;

        public override void LoadView()
        {
            // Outlets are connected only by the base load, and every binding below needs them to
            // be non-null.
            base.LoadView();

            this.pvPassword.ShowOptionButton = false;
            this.pvPassword.ShowToggleButton = true;

            // Continuous updates push each keystroke into the data entry rather than only when
            // editing ends.
            this.pvPassword.TextField.Bind(ObfuscatedStrings.Get(1416).ToNSString(), this.ConnectionModel.DataEntry, ObfuscatedStrings.Get(172405), NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassword.TextField.Bind(ObfuscatedStrings.Get(17774), this, ObfuscatedStrings.Get(2568), null);
            this.pvPassword.Bind(ObfuscatedStrings.Get(886), this.ConnectionModel.DataEntry, ObfuscatedStrings.Get(172440), null);
            // The negate transformer inverts the model boolean, so a true value in the data entry
            // shows as false on the password view and the reverse.
            this.pvPassword.Bind(ObfuscatedStrings.Get(4198).ToNSString(), this.ConnectionModel.DataEntry, ObfuscatedStrings.Get(172503), NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            // Binding name and key path are the same string here, and the target is the connection
            // model itself rather than its data entry.
            this.pvPassword.Bind(ObfuscatedStrings.Get(3834), this.ConnectionModel, ObfuscatedStrings.Get(3834), null);
            this.psPort.Bind(new NSString(ObfuscatedStrings.Get(8700)), this.ConnectionModel, ObfuscatedStrings.Get(172558), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
        }

        /// <summary>
        /// Each outlet is nulled after disposal, so a second call finds nothing left to dispose.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }

            if (this.psPort != null)
            {
                this.psPort.Dispose();
                this.psPort = null;
            }
        }
    }
}
