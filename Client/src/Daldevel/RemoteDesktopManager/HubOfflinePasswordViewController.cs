/*
 * Asks for the account password and uses it to decrypt the encrypted private key held in the
 * supplied encryption context. OK succeeds only if decryption does, and the caller then reads the
 * plaintext key from PrivateKeyBytes. Password and HideErrorMessage send key-value change
 * notifications, so bound controls follow changes made in code, such as clearing the password
 * after a failure.
 */
using System;
using AppKit;
using Client;
using Daldevel.Cryptography;
using Daldevel.Cryptography.Argon2;
using Daldevel.Cryptography.Exceptions;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("HubOfflinePasswordViewController")]
    public class HubOfflinePasswordViewController : BaseViewController
    {
        #region Fields

        readonly EncryptionContext lucidEncryptionContext;

        string password;

        bool hideErrorMessage;

        #endregion

        #region Outlets

        [Outlet]
        HeaderView hvHeader { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        [Outlet]
        NSTextField lblInvalidPassword { get; set; }

        #endregion

        #region Constructors

        public HubOfflinePasswordViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HubOfflinePasswordViewController(NSCoder coder) : base(coder)
        {
        }

        public HubOfflinePasswordViewController(EncryptionContext lucidEncryptionContext) : base("HubOfflinePasswordView_" + Desktop.CurrentOSName, NSBundle.MainBundle)
        {
            this.lucidEncryptionContext = lucidEncryptionContext;
        }

        #endregion

        #region Properties

        public EncryptionContext LucidEncryptionContext { get { return this.lucidEncryptionContext; } }

        [Export("password")]
        string Password
        {
            get { return this.password; }
            set
            {
                // The Will/Did pair is what lets the bound text field see changes. Without it,
                // clearing Password in code would leave the old text showing.
                this.WillChangeValue("password");
                this.password = value;
                this.DidChangeValue("password");
            }
        }

        [Export("hideErrorMessage")]
        bool HideErrorMessage
        {
            get { return this.hideErrorMessage; }
            set
            {
                this.WillChangeValue("hideErrorMessage");
                this.hideErrorMessage = value;
                this.DidChangeValue("hideErrorMessage");
            }
        }

        /// <summary>
        /// Stays null until a decryption succeeds.
        /// </summary>
        public byte[] PrivateKeyBytes { get; set; }

        new public HubOfflinePasswordView View { get { return (HubOfflinePasswordView)base.View; } }
        #endregion

        #region Base Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeader.Image = ImageResources.DashboardLockLarge;

            this.hvHeader.Title = UIResources.lblDaldevelAccount;

            // Continuous updates keep Password in step with each keystroke, so OK always reads the
            // current text.
            this.pvPassword.TextField.Bind("value", this, "password", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });

            this.pvPassword.ShowToggleButton = true;
            this.pvPassword.ShowOptionButton = false;

            this.lblInvalidPassword.StringValue = MsgResources.InvalidPasswordEntered;
            this.lblInvalidPassword.TextColor = NSColor.Red;
            // The error label starts hidden and is shown only by the exception path in
            // DecrytPrivateKey.
            this.HideErrorMessage = true;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            return DecrytPrivateKey();
        }
        #endregion

        bool DecrytPrivateKey()
        {
            try
            {
                // The password is turned into UTF-8 bytes. The key and the Argon2 parameters are
                // decoded from Base64Url strings in the context. The derived key then decrypts the
                // private key.
                var passwordBytes = Daldevel.Cryptography.Utils.StringToUtf8ByteArray(Password);
                var decodedprivateKey = Daldevel.Cryptography.Utils.DecodeFromBase64Url(LucidEncryptionContext.EncryptedPrivateKey);
                var derivationParams = Argon2Parameters.FromByteArray(Daldevel.Cryptography.Utils.DecodeFromBase64Url(LucidEncryptionContext.DerivationParams));
                var derivedKey = Managed.DeriveKeyArgon2(passwordBytes, derivationParams);
                var decryptedPrivateKey = Managed.Decrypt(decodedprivateKey, derivedKey);

                // A null result fails without clearing the password or showing the error label,
                // unlike the exception path.
                if (decryptedPrivateKey == null)
                {
                    return false;
                }

                this.PrivateKeyBytes = decryptedPrivateKey;

                return true;
            }
            catch
            {
                // Any exception from decoding, derivation or decryption clears the field through
                // the bound property and shows the invalid password message.
                Password = string.Empty;
                this.HideErrorMessage = false;
                return false;
            }
        }
    }
}
