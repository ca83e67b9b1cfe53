/*
 * Prompts for a password and uses it to decrypt the private key held in an EncryptionContext. The
 * password and the error flag are KVO-compliant properties bound to the view. OK runs the base
 * check and then DecryptPrivateKey, which derives an Argon2 key from the password and decrypts the
 * stored key with it. On success PrivateKeyBytes is set for the caller to read after the dialog
 * closes. On an exception the field is cleared, the error label is shown, and the dialog stays
 * open.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.Cryptography;
using Daldevel.Cryptography.AES;
using Daldevel.Cryptography.Argon2;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("HubOfflinePasswordView")]
	public class HubOfflinePasswordView : Client.BaseView
	{
		public HubOfflinePasswordView (IntPtr handle) : base (handle) {}
		
		[Export ("initWithCoder:")]
		public HubOfflinePasswordView (NSCoder coder) : base (coder) {}
	}
	
	[Register ("HubOfflinePasswordViewController")]
	public class HubOfflinePasswordViewController : Client.BaseViewController
	{
		private string passwordValue;
		private bool hideErrorMessageValue;

		/// <summary>
		/// The WillChangeValue and DidChangeValue calls around the assignment let the bound text
		/// field see programmatic changes, such as the clear after a failure.
		/// </summary>
		[Export ("password")]
		private string password {
			get {
				return passwordValue;
			}
			set {
				WillChangeValue ("password");
				passwordValue = value;
				DidChangeValue ("password");
			}
		}

		/// <summary>
		/// Raises the same change notifications, so anything bound to this key sees it flip when
		/// decryption throws.
		/// </summary>
		[Export ("hideErrorMessage")]
		private bool hideErrorMessage {
			get {
				return hideErrorMessageValue;
			}
			set {
				WillChangeValue ("hideErrorMessage");
				hideErrorMessageValue = value;
				DidChangeValue ("hideErrorMessage");
			}
		}

		private readonly EncryptionContext lucidEncryptionContext;
		public EncryptionContext LucidEncryptionContext => lucidEncryptionContext;
		/// <summary>
		/// Null until a decryption succeeds.
		/// </summary>
		public byte[] PrivateKeyBytes { get; set; }

		[Outlet]
		private Client.HeaderView hvHeader { get; set; }

		[Outlet]
		private NSTextField lblInvalidPassword { get; set; }

		[Outlet]
		private Client.Controls.RDMPasswordView pvPassword { get; set; }

		#region Constructors

		// Called when created from unmanaged code
		public HubOfflinePasswordViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public HubOfflinePasswordViewController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public HubOfflinePasswordViewController (EncryptionContext lucidEncryptionContext) : base ("HubOfflinePasswordView", NSBundle.MainBundle)
		{
			this.lucidEncryptionContext = lucidEncryptionContext;
		}
		
		#endregion

		//strongly typed view accessor
		public new HubOfflinePasswordView View {
			get {
				return (HubOfflinePasswordView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			hvHeader.Image = ImageResources.DashboardLockLarge;
			hvHeader.Title = UIResources.lblDaldevelAccount;

			// Continuous updates keep password in step with each keystroke, so DecryptPrivateKey
			// reads the current text.
			pvPassword.TextField.Bind ("value", this, "password", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = false;

			lblInvalidPassword.StringValue = MsgResources.InvalidPasswordEntered;
			lblInvalidPassword.TextColor = NSColor.Red;
			// Set through the property rather than the field so observers are notified that the
			// error starts hidden.
			hideErrorMessage = true;
		}

		public override bool OnBeforeOKClick ()
		{
			if (!base.OnBeforeOKClick ()) {
				return false;
			}

			// The OK result is the decryption result, so a wrong password keeps the dialog open.
			return DecryptPrivateKey ();
		}

		private bool DecryptPrivateKey()
		{
			try {
				// The password is turned into UTF-8 bytes, and the encrypted key and derivation
				// parameters are base64url-decoded. The parameters are parsed as Argon2 settings
				// and used to derive the key that decrypts the private key.
				var keyBytes = Daldevel.Cryptography.Utils.StringToUtf8ByteArray (this.password);
				var encryptedBytes = Daldevel.Cryptography.Utils.DecodeFromBase64Url (LucidEncryptionContext.EncryptedPrivateKey);
				var derivationParams = Argon2Parameters.FromByteArray (Daldevel.Cryptography.Utils.DecodeFromBase64Url (LucidEncryptionContext.DerivationParams));
				var derivedKey = Managed.DeriveKey (keyBytes, derivationParams);

				var privateKeyBytes = Managed.Decrypt (encryptedBytes, derivedKey, null);
				// A null result returns false without clearing the field or showing the error
				// label; only the exception path does those.
				if (privateKeyBytes == null) {
					return false;
				}

				PrivateKeyBytes = privateKeyBytes;
				return true;
			}
			catch {
				password = string.Empty;
				hideErrorMessage = false;

				return false;
			}
		}

		/// <summary>
		/// Disposes each outlet and nulls it; the null checks make a repeated call harmless.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (lblInvalidPassword != null) {
				lblInvalidPassword.Dispose ();
				lblInvalidPassword = null;
			}
		}
	}
}
