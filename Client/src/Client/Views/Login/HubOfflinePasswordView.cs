/*
 * Modal GTK dialog that unlocks an encrypted private key offline using a typed password. On OK,
 * the password is encoded as UTF-8 and stretched with Argon2, using parameters decoded from the
 * encryption context. The derived key then decrypts the base64url-decoded encrypted private key.
 * The dialog responds Ok only when decryption returns bytes, which callers then read from
 * PrivateKeyBytes. Cancel responds Cancel and leaves PrivateKeyBytes unset.
 */
using System;
using Client.Windows;
using Daldevel.Cryptography;
using Daldevel.Cryptography.Argon2;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Login
{
	public class HubOfflinePasswordView : BaseModalDialog
	{
		[Builder.Object] readonly Label lblInvalidPassword;
		[Builder.Object] readonly Entry txtPassword;
		readonly Controls.PasswordVisibilityButton visibilityButton;

		public HubOfflinePasswordView(EncryptionContext lucidEncryptionContext) : this(lucidEncryptionContext, Helpers.BuilderHelper.CreateBuilder())
		{
		}

		HubOfflinePasswordView(EncryptionContext lucidEncryptionContext, Builder builder) : base(builder.GetRawOwnedObject("HubOfflinePasswordView"))
		{
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);

			lblInvalidPassword.Text = MsgResources.InvalidPasswordEntered;

			LucidEncryptionContext = lucidEncryptionContext;
		}

		public byte[] PrivateKeyBytes { get; private set; }

		/// <summary>
		/// Write-only and inverted: setting false makes the invalid-password label visible.
		/// </summary>
		bool HideErrorMessage
		{
			set => lblInvalidPassword.Visible = !value;
		}

		private EncryptionContext LucidEncryptionContext { get; }

		string Password
		{
			get => this.txtPassword.Text;
			set => this.txtPassword.Text = value;
		}

		void OnCancel(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		void OnOk(object sender, EventArgs args)
		{
			// On failure the dialog neither responds nor hides, so the user can try again.
			if (!ValidatePassword())
			{
				return;
			}

			this.Respond(ResponseType.Ok);
			this.Hide();
		}

		private bool ValidatePassword()
		{
			try
			{
				var passwordBytes = Daldevel.Cryptography.Utils.StringToUtf8ByteArray(this.Password);
				var encryptedEncryptionKey = Daldevel.Cryptography.Utils.DecodeFromBase64Url(this.LucidEncryptionContext.EncryptedPrivateKey);
				var parameters = Argon2Parameters.FromByteArray(
					Daldevel.Cryptography.Utils.DecodeFromBase64Url(this.LucidEncryptionContext.DerivationParams)
				);

				var derivedKey = Managed.DeriveKeyArgon2(passwordBytes, parameters);
				var decryptedEncryptionKey = Managed.Decrypt(encryptedEncryptionKey, derivedKey, null);

				// A null result rejects the password but leaves the entry text and the error label
				// as they are; only the catch below clears and flags them.
				if (decryptedEncryptionKey == null)
				{
					return false;
				}

				this.PrivateKeyBytes = decryptedEncryptionKey;
				return true;
			}
			catch
			{
				// Any exception, such as undecodable base64url or bad parameters, empties the
				// entry and shows the invalid-password label.
				this.Password = string.Empty;
				this.HideErrorMessage = false;
				return false;
			}
		}
	}
}
