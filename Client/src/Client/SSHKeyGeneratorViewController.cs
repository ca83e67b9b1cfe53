/*
 * Backs an AppKit sheet for creating SSH key pairs or loading a private key file, and for
 * exporting keys in a chosen format. The exported properties feed Cocoa bindings, and each setter
 * brackets its write with WillChangeValue/DidChangeValue so bound controls refresh. All key work
 * goes through one lazily created KeyConverter: Generate or LoadKeyFromFile puts a key into it and
 * shows the public line. GenerateOutputKeyText then serializes the private key using the selected
 * format, encryption, passphrase and rounds. The private text is built on demand, either when
 * saving or when the sheet's OK is accepted, and is exposed through PrivateKeyText.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using AppKit;
using Client.Scaffolds;
using Client.Controls;
using System.Windows.Forms;

namespace Client {

	[Register("SSHKeyGeneratorViewController")]
	public class SSHKeyGeneratorViewController : BaseViewController {

		/// <summary>
		/// Format choices for the popup. They are built once and cached until the setter clears
		/// them. ED25519 is offered only Pkcs1 and Pkcs8, while every other type gets all
		/// SSHKeyFormat values.
		/// </summary>
		[Export("availableKeyFormats")]
		private NSArray AvailableKeyFormats {
			get {
				if (this.availableKeyFormats == null) {
					if (selectedKeyType == SSHKeyType.ED25519) {
						availableKeyFormats = UIHelper.GetEnumValues(new[] { SSHKeyFormat.Pkcs1, SSHKeyFormat.Pkcs8 }, null);
					}
					else {
						availableKeyFormats = UIHelper.GetEnumValues<SSHKeyFormat>();
					}
				}

				return this.availableKeyFormats;
			}

			// Assigning null through this setter is how a key type change empties the cache and
			// notifies the bound popup to ask for the list again.
			set {
				WillChangeValue("availableKeyFormats");
				this.availableKeyFormats = value;
				DidChangeValue("availableKeyFormats");
			}
		}

		/// <summary>
		/// Bit sizes for the key size popup, cached like the formats. ECDSA gets 256, 384 and 521,
		/// and every other type gets 1024 up to 8192.
		/// </summary>
		[Export("availableKeySize")]
		private EncryptionLengthModel[] AvailableKeySize {

			get {

				if (this.availableKeySize == null) {
					List<EncryptionLengthModel> itemList = new List<EncryptionLengthModel>();

					if (selectedKeyType == SSHKeyType.ECDSA) {
						foreach (var bits in ECDSA_KEY_LENGTH) {
							itemList.Add(new EncryptionLengthModel(bits));
						}
					}
					else {
						foreach (var bits in DEFAULT_KEY_LENGTH) {
							itemList.Add(new EncryptionLengthModel(bits));
						}
					}

					availableKeySize = itemList.ToArray();
				}

				return this.availableKeySize;
			}

			set {
				WillChangeValue("availableKeySize");
				this.availableKeySize = value;
				DidChangeValue("availableKeySize");
			}
		}

		/// <summary>
		/// Unlike the format and size lists, this cache is never cleared, because the list of types
		/// does not depend on any other selection.
		/// </summary>
		[Export("availableKeyTypes")]
		private NSArray AvailableKeyTypes {
			get {
				if (this.availableKeyTypes == null)
					this.availableKeyTypes = UIHelper.GetEnumValues<SshKeyType>();

				return this.availableKeyTypes;
			}

		}

		[Export("availablePKCS1Encryption")]
		private NSArray AvailablePKCS1Encryption {
			get {
				if (this.availablePKCS1Encryption == null)
					this.availablePKCS1Encryption = UIHelper.GetEnumValues<SSHPkcs1EncryptionType>();

				return this.availablePKCS1Encryption;
			}

		}

		[Export("availablePKCS8Encryption")]
		private NSArray AvailablePKCS8Encryption {

			get {
				if (this.availablePKCS8Encryption == null) {
					this.availablePKCS8Encryption = UIHelper.GetEnumValues<SSHPkcs8EncryptionType>();
				}
				return this.availablePKCS8Encryption;
			}

		}

		/// <summary>
		/// Free text placed after the public key and handed to KeyConverter before private output.
		/// Generate rejects it if it holds a space.
		/// </summary>
		[Export("comment")]
		private string Comment {
			get { return this.comment; }
			set {
				WillChangeValue("comment");
				this.comment = value;
				DidChangeValue("comment");
			}
		}

		/// <summary>
		/// Set to true only after a key has been fully generated or loaded.
		/// </summary>
		[Export("enableSaveButtons")]
		private bool EnableSaveButtons {
			get { return this.enableSaveButtons; }
			set {
				WillChangeValue("enableSaveButtons");
				this.enableSaveButtons = value;
				DidChangeValue("enableSaveButtons");
			}
		}

		[Outlet]
		private NSTextField numRounds { get; set; }

		[Export("maximumRoundsValue")]
		private int MaximumRoundsValue {
			get {
				return this.maximumRoundsValue;
			}

			set {
				WillChangeValue("maximumRoundsValue");
				this.maximumRoundsValue = value;
				DidChangeValue("maximumRoundsValue");
			}

		}

		/// <summary>
		/// The MD5 and SHA1 fingerprints are both refreshed together after each successful generate
		/// or load.
		/// </summary>
		[Export("mD5Fingerprint")]
		private string MD5FingerPrint {
			get {
				return md5FingerPrint;
			}
			set {
				WillChangeValue("mD5Fingerprint");
				this.md5FingerPrint = value;
				DidChangeValue("mD5Fingerprint");
			}

		}

		/// <summary>
		/// Passphrase for the private key output. An empty value means no passphrase: null is
		/// passed to KeyConverter, after the user confirms.
		/// </summary>
		[Export("password")]
		private string Password {
			get {
				return password;
			}
			set {
				WillChangeValue("password");
				this.password = value;
				DidChangeValue("password");
			}

		}

		[Export("passwordConfirmation")]
		private string PasswordConfirmation {
			get {
				return this.passwordConfirmation;
			}
			set {
				WillChangeValue("passwordConfirmation");
				this.passwordConfirmation = value;
				DidChangeValue("passwordConfirmation");
			}

		}
		/// <summary>
		/// Writes above maximumRoundsValue are clamped down, and lower values are stored unchanged.
		/// For example, with a maximum of 100, writing 150 stores 100.
		/// </summary>
		[Export("rounds")]
		private int Rounds {
			get { return this.rounds; }

			set {
				WillChangeValue("rounds");
				if (value > this.maximumRoundsValue) {
					rounds = this.maximumRoundsValue;
				}
				else {
					rounds = value;
				}
				DidChangeValue("rounds");
			}

		}

		/// <summary>
		/// Write-only from the binding side. A null model or a value not defined in SSHKeyFormat
		/// falls back to OpenSsh, which GenerateOutputKeyText treats as its default branch.
		/// </summary>
		[Export("selectedKeyFormat")]
		private EnumValueModel SelectedKeyFormat {
			set {
				WillChangeValue("selectedKeyFormat");
				if (value != null && Enum.IsDefined(typeof(SSHKeyFormat), value.Value)) {
					selectedKeyFormat = (SSHKeyFormat)value.Value;
				}
				else {
					selectedKeyFormat = SSHKeyFormat.OpenSsh;
				}
				DidChangeValue("selectedKeyFormat");
			}
		}

		/// <summary>
		/// With nothing stored, this returns the first size in the current list. Otherwise it
		/// returns the list entry whose bit count matches the stored one, or null if no entry
		/// matches.
		/// </summary>
		[Export("selectedKeySize")]
		private EncryptionLengthModel SelectedKeySize {
			get {
				return this.selectedKeySize == null ? this.AvailableKeySize[0] : this.AvailableKeySize.FirstOrDefault(c => c.KeySizeValue == this.selectedKeySize.KeySizeValue);
			}
			// A null write selects the first entry of the current size list, so that list must be
			// non-empty.
			set {
				WillChangeValue("selectedKeySize");
				if (value == null) {
					this.selectedKeySize = this.AvailableKeySize[0];
				}
				else {
					this.selectedKeySize = value;
				}

				DidChangeValue("selectedKeySize");
			}

		}

		/// <summary>
		/// A null model or an undefined value falls back to RSA.
		/// </summary>
		[Export("selectedKeyType")]
		private EnumValueModel SelectedKeyType {
			set {
				WillChangeValue("selectedKeyType");
				if (value != null && Enum.IsDefined(typeof(SSHKeyType), value.Value))
					selectedKeyType = (SSHKeyType)value.Value;
				else {
					selectedKeyType = SSHKeyType.RSA;
				}

				// Clearing the caches makes the next read rebuild the format and size lists for the new type.
				// The setters raise the change notices so the bound popups reload.
				this.AvailableKeyFormats = null;
				this.AvailableKeySize = null;
				// This must run after the size cache is cleared: the setter reads
				// AvailableKeySize[0], which rebuilds the list for the new type. For example,
				// switching from RSA to ECDSA rebuilds the list as 256/384/521 and selects 256.
				this.SelectedKeySize = null;
				DidChangeValue("selectedKeyType");
			}

		}

		/// <summary>
		/// A null model, or a value that fails the IsDefined check, falls back to None.
		/// </summary>
		[Export("selectedPKCS1Encryption")]
		private EnumValueModel SelectedPKCS1Encryption {
			set {
				WillChangeValue("selectedPKCS1Encryption");
				if (value != null && Enum.IsDefined(typeof(SshPkcs1Encryption), value.Value))
					selectedPKCS1Encryption = (SSHPkcs1EncryptionType)value.Value;
				else {
					selectedPKCS1Encryption = SSHPkcs1EncryptionType.None;
				}
				DidChangeValue("selectedPKCS1Encryption");
			}
		}

		/// <summary>
		/// A null model, or a value that fails the IsDefined check, falls back to None. The
		/// selection is used only when the format is Pkcs8.
		/// </summary>
		[Export("selectedPKCS8Encryption")]
		private EnumValueModel SelectedPKCS8Encryption {
			set {
				WillChangeValue("selectedPKCS8Encryption");

				if (value != null && Enum.IsDefined(typeof(SshPkcs8Encryption), value.Value))
					selectedPKCS8Encryption = (SSHPkcs8EncryptionType)value.Value;
				else {
					selectedPKCS8Encryption = SSHPkcs8EncryptionType.None;
				}
				DidChangeValue("selectedPKCS8Encryption");
			}
		}

		[Export("sHA1Fingerprint")]
		private string SHA1FingerPrint {
			get {
				return sha1FingerPrint;
			}
			set {

				WillChangeValue("sHA1Fingerprint");
				this.sha1FingerPrint = value;
				DidChangeValue("sHA1Fingerprint");
			}

		}

		[Export("showEncryptionLabel")]
		private bool ShowEncryptionLabel {
			get { return this.showEncryptionLabel; }
			set {
				WillChangeValue("showEncryptionLabel");
				this.showEncryptionLabel = value;
				DidChangeValue("showEncryptionLabel");
			}

		}

		[Export("showKeySize")]
		private bool ShowKeySize {
			get { return this.showKeySize; }
			set {
				WillChangeValue("showKeySize");
				this.showKeySize = value;
				DidChangeValue("showKeySize");
			}
		}

		[Export("showPKCS1AvailableEncryptions")]
		private bool ShowPKCS1AvailableEncryptions {
			get { return this.showPKCS1AvailableEncryptions; }
			set {
				WillChangeValue("showPKCS1AvailableEncryptions");
				this.showPKCS1AvailableEncryptions = value;
				DidChangeValue("showPKCS1AvailableEncryptions");
			}

		}

		[Export("showPKCS8AvailableEncryptions")]
		private bool ShowPKCS8AvailableEncryptions {
			get { return this.showPKCS8AvailableEncryptions; }
			set {
				WillChangeValue("showPKCS8AvailableEncryptions");
				this.showPKCS8AvailableEncryptions = value;
				DidChangeValue("showPKCS8AvailableEncryptions");
			}

		}

		/// <summary>
		/// True when the sheet was opened with fromMainMenu. OnBeforeOKClick then accepts OK
		/// without building private key text.
		/// </summary>
		[Export("showPrivateKeyOptions")]
		private bool ShowPrivateKeyOptions {
			get { return this.showPrivateKeyOptions; }
			set {
				WillChangeValue("showPrivateKeyOptions");
				this.showPrivateKeyOptions = value;
				DidChangeValue("showPrivateKeyOptions");
			}
		}

		[Export("showRounds")]
		private bool ShowRounds {
			get { return this.showRounds; }
			set {
				WillChangeValue("showRounds");
				this.showRounds = value;
				DidChangeValue("showRounds");
			}
		}

		[Outlet]
		private RDMPasswordView pvConfirmPassword { get; set; }

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		/// <summary>
		/// Holds the public key line. A non-empty value is treated as proof that a key is present
		/// in KeyConverter.
		/// </summary>
		[Outlet]
		private NSTextView txtVsshKey { get; set; }

		/// <summary>
		/// ECDSA sizes are curve bit lengths, so they follow a different list than the other key
		/// types.
		/// </summary>
		private readonly int[] ECDSA_KEY_LENGTH = { 256, 384, 521 };
		private readonly int[] DEFAULT_KEY_LENGTH = { 1024, 2048, 3072, 4096, 5120, 6144, 8192 };

		private const int DEFAULT_ROUNDS = 1000;
		private const int MIN_ROUNDS = 64;
		private const int MAX_ROUNDS = 32768;

		private String comment = String.Empty;
		private NSArray availableKeyFormats;
		private EncryptionLengthModel[] availableKeySize;
		private NSArray availableKeyTypes;
		private NSArray availablePKCS1Encryption;
		private NSArray availablePKCS8Encryption;
		private Boolean enableSaveButtons;
		private KeyConverter keyConverter;
		private String md5FingerPrint;
		private String password;
		private String passwordConfirmation;
		private Int32 rounds;
		private Int32 maximumRoundsValue;
		private SSHKeyFormat selectedKeyFormat;
		private EncryptionLengthModel selectedKeySize;
		private SSHKeyType selectedKeyType;
		private SSHPkcs1EncryptionType selectedPKCS1Encryption;
		private SSHPkcs8EncryptionType selectedPKCS8Encryption;
		private String sha1FingerPrint;
		private Boolean showEncryptionLabel;
		private Boolean showKeySize;
		private Boolean showPKCS1AvailableEncryptions;
		private Boolean showPKCS8AvailableEncryptions;
		private Boolean showPrivateKeyOptions;
		private Boolean showRounds;
		/// <summary>
		/// Filled by GenerateOutputKeyText and read by SavePrivateKey and by callers through
		/// PrivateKeyText.
		/// </summary>
		private string privateKeyText;

		public SSHKeyGeneratorViewController(IntPtr handle) : base(handle) {
		}

		[Export("initWithCoder:")]
		public SSHKeyGeneratorViewController(NSCoder coder) : base(coder) {
		}

		/// <summary>
		/// Loads the view from the xib name derived from this type. The flag decides whether the
		/// private key options are shown.
		/// </summary>
		public SSHKeyGeneratorViewController(bool fromMainMenu) : base(UIHelper.CreateRdmXibName(typeof(SSHKeyGeneratorViewController)), NSBundle.MainBundle)
		{
			ShowPrivateKeyOptions = fromMainMenu;
		}

		/// <summary>
		/// Created on first access and reused afterwards, so the key generated or loaded last stays
		/// in it for the later output steps.
		/// </summary>
		public KeyConverter KeyConverter {
			get {
				if (keyConverter == null) {
					keyConverter = new KeyConverter();
				}

				return keyConverter;
			}
		}

		public string PrivateKeyText {
			get => privateKeyText;
			private set => privateKeyText = value;
		}

		public new SSHKeyGeneratorView View => (SSHKeyGeneratorView)base.View;

		/// <summary>
		/// When the sheet is not opened from the main menu, OK succeeds only if a key is present,
		/// the passphrases pass their checks and the private text is produced, leaving
		/// PrivateKeyText ready for the caller.
		/// </summary>
		public override bool OnBeforeOKClick() {
			if (base.OnBeforeOKClick() == false)
				return false;

			if (ShowPrivateKeyOptions)//this mean the window opening is from the main menu ex
				return true;

			if (!VerifyPrivateKeyEntries())
				return false;

			if (GenerateOutputKeyText() != CompletionCode.Success) {
				UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Maps the UI enum onto the protocol enum. Any value other than RSA, ECDSA or ED25519 maps
		/// to DSA.
		/// </summary>
		private static SshKeyType ConvertToKeyType(SSHKeyType type) {

			switch (type) {
				case SSHKeyType.RSA:
					return SshKeyType.RSA;
				case SSHKeyType.ECDSA:
					return SshKeyType.ECDSA;
				case SSHKeyType.ED25519:
					return SshKeyType.ED25519;

				default:
					return SshKeyType.DSA;
			}
		}

		/// <summary>
		/// Only Aes128Cbc has a counterpart, and every other value becomes None.
		/// </summary>
		private static SshPkcs1Encryption ConvertToPkcs1Encryption(SSHPkcs1EncryptionType type) {

			if (type == SSHPkcs1EncryptionType.Aes128Cbc)
				return SshPkcs1Encryption.AES_128_CBC;
			
			return SshPkcs1Encryption.None;
		}

		/// <summary>
		/// Four ciphers are mapped to their OpenSSH-suffixed counterparts, and any other value
		/// becomes None.
		/// </summary>
		private static SshPkcs8Encryption ConvertToPkcs8Encryption(SSHPkcs8EncryptionType type) {

			switch (type) {
				case SSHPkcs8EncryptionType.Aes256Gcm:
					return SshPkcs8Encryption.Aes256gcmOpenssh;
				case SSHPkcs8EncryptionType.Camellia128cbc:
					return SshPkcs8Encryption.Camellia128cbcOpenssh;
				case SSHPkcs8EncryptionType.Camellia256cbc:
					return SshPkcs8Encryption.Camellia256cbcOpenssh;
				case SSHPkcs8EncryptionType.Aes128Gcm:
					return SshPkcs8Encryption.Aes128gcmOpenssh;
				default:
					return SshPkcs8Encryption.None;
			}
		}

		/// <summary>
		/// A mismatch fails with an error. Matching empty passphrases ask for confirmation, and the
		/// user's answer becomes the result.
		/// </summary>
		private Boolean CheckPasswordEntries() {

			if (this.Password != this.PasswordConfirmation) {
				UIService.ShowErrorMessage(MsgResources.GivenPassphrasesDoNotMatch);
				return false;
			}

			if (string.IsNullOrEmpty(Password))
				return UIService.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToSaveThisKeyWithoutAPassphrase,false, MessageBoxIcon.Warning);

			return true;
		}

		/// <summary>
		/// Reads the whole file as text and hands it to KeyConverter with the passphrase, or with
		/// null when it is empty. On success it shows the public line using the key's own comment,
		/// refreshes both fingerprints and clears the passphrase fields. Any failing step returns
		/// its code at once, and the later steps are skipped.
		/// </summary>
		private CompletionCode LoadKeyFromFile(string filePath, string passphrase) {

			var fileText = File.ReadAllText(filePath);

			var passphraseStrin = string.IsNullOrEmpty(passphrase)?null: SecretStringUtils.FromString(passphrase);

			//Load key
			var completionCode = KeyConverter.Set(fileText, passphraseStrin);
			if (completionCode != CompletionCode.Success)
				return completionCode;

			//Update current generated text
			completionCode = GenerateOutputText(KeyConverter.GetCommentText());
			if (completionCode != CompletionCode.Success) {
				return completionCode;
			}

			//Update current
			this.MD5FingerPrint = this.KeyConverter.GetFingerprintText(SshFingerprintType.Md5);
			this.SHA1FingerPrint = this.KeyConverter.GetFingerprintText(SshFingerprintType.Sha1);

			this.Password = string.Empty;
			this.PasswordConfirmation = string.Empty;

			return completionCode;
		}

		/// <summary>
		/// Generate the complete private key text
		/// </summary>
		private CompletionCode GenerateOutputKeyText() {

			CompletionCode result;

			// An empty passphrase is passed as null rather than as an empty secret.
			var passphrase = string.IsNullOrEmpty(this.password) ? null : SecretStringUtils.FromString(this.password);

			KeyConverter.SetCommentText(this.Comment);

			// Pkcs1 and Pkcs8 take their own cipher selection. Pkcs8 and the OpenSSH default also
			// take Rounds, and Putty takes only the passphrase.
			switch (this.selectedKeyFormat) {
				case SSHKeyFormat.Pkcs1:
					result = KeyConverter.MakePkcs1Text(passphrase, ConvertToPkcs1Encryption(this.selectedPKCS1Encryption));
					break;
				case SSHKeyFormat.Pkcs8:
					result = KeyConverter.MakePkcs8Text(passphrase, ConvertToPkcs8Encryption(this.selectedPKCS8Encryption), this.Rounds);
					break;
				case SSHKeyFormat.Putty:
					result = KeyConverter.MakePuttyText(passphrase);
					break;
				default:
					result = KeyConverter.MakeOpenSshText(passphrase, this.Rounds);
					break;
			}

			// The key text is captured whatever the result, so PrivateKeyText may be replaced even
			// when serialization failed.
			PrivateKeyText = KeyConverter.GetKeyText();

			return result;
		}

		/// <summary>
		/// Generate the complete public key text
		/// </summary>
		private CompletionCode GenerateOutputText(string comment) {
			CompletionCode result;

			// Produces the public key in KeyConverter. Reading the keyConverter field directly
			// just below is valid because this property access has already created it.
			result = KeyConverter.MakePublicText();
			if (result != CompletionCode.Success)
				return result;

			// Builds "keytext comment" with a single space between them. An empty comment still
			// leaves a trailing space.
			var buf = string.Format("{0} {1}", this.keyConverter.GetKeyText(), comment);

			// On success the line is copied to the clipboard, announced to the user and shown in
			// the text view, which is what later marks a key as present.
			if (!string.IsNullOrEmpty(buf)) {
				ClipboardManager.Copy(buf);
				UIService.ShowMessage(MsgResources.NewPublicKeyHasBeenCopiedInTheClipboard);
				txtVsshKey.Value = buf;
			}

			return CompletionCode.Success;
		}

		private Boolean VerifyComment() {
			// Any space is refused because the comment is appended to the public line after a
			// single space separator.
			if (this.Comment.Contains(" ")) {
				UIService.ShowErrorMessage(MsgResources.CommentCannotContainAnySpaces);
				return false;
			}
			return true;
		}

		private Boolean VerifyPrivateKeyEntries() {

			// The text view stands in for "a key exists": it is filled only by GenerateOutputText.
			if (string.IsNullOrEmpty(txtVsshKey.Value)) {
				UIService.ShowErrorMessage(MsgResources.APrivateKeyMustBeGeneratedOrLoadedBeforeSaving);

				return false;
			}

			if (!CheckPasswordEntries())
				return false;

			return true;
		}

		/// <summary>
		/// Copies whatever the text view holds, so edits made in the view are included.
		/// </summary>
		[Action("butCopyClipboard_Click:")]
		private void CopyClipboard(NSObject sender) {
			ClipboardManager.Copy(txtVsshKey.Value);

			UIService.ShowMessage(MsgResources.NewPublicKeyHasBeenCopiedInTheClipboard);
		}

		/// <summary>
		/// Creates a new key pair in KeyConverter, replacing any loaded key, then shows its public
		/// line and fingerprints. On either failure the converter's log text is written silently
		/// and the save buttons are left unchanged.
		/// </summary>
		[Action("butGenerate_Click:")]
		private void Generate(NSObject sender) {
			if (!VerifyComment())
				return;

			// The size is passed only when the size control is shown, and 0 is passed otherwise.
			// For example, ECDSA with 384 selected and the control shown calls Generate(ECDSA,
			// 384).
			var encryptionLenght = this.showKeySize ? this.SelectedKeySize.KeySizeValue : 0;

			//Will generate private key
			if (KeyConverter.Generate(ConvertToKeyType(this.selectedKeyType), encryptionLenght) != CompletionCode.Success) {
				UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs);
				LogManager.LogSilentError(this.KeyConverter.GetLogText(), true);
				return;
			}

			//will generate public key
			if (GenerateOutputText(this.Comment) != CompletionCode.Success) {
				UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs);
				LogManager.LogSilentError(KeyConverter.GetLogText(), true);
				return;
			}

			this.MD5FingerPrint = this.KeyConverter.GetFingerprintText(SshFingerprintType.Md5);
			this.SHA1FingerPrint = KeyConverter.GetFingerprintText(SshFingerprintType.Sha1);

			this.EnableSaveButtons = true;
		}

		[Action("butLoadPrivateKey_Click:")]
		private void LoadPrivateKey(NSObject sender) {
			string filePath = string.Empty;

			// filePath is read right after ShowOpenPanel returns, so it is non-empty only if the
			// callback ran before that return. Only the first chosen file is used.
			DialogHelper.ShowOpenPanel(new string[] { }, false, (files)=>{
				if (files != null && files.Length > 0) {
					filePath = files[0];
				}
			}, false, true);


			if (!string.IsNullOrEmpty(filePath)) {
				// Loads with no passphrase.
				if (LoadKeyFromFile(filePath, null) != CompletionCode.Success) {
					UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorGeneratingTheKeyPleaseSeeLogs);
					LogManager.LogSilentError(KeyConverter.GetLogText(), true);
					return;
				}

				this.EnableSaveButtons = true;
			}
		}

		/// <summary>
		/// Rebuilds the private text from the current format, cipher, passphrase and rounds on
		/// every save, then asks where to write it. Nothing is written if no path is chosen.
		/// </summary>
		[Action("butSavePrivateKey_Click:")]
		private void SavePrivateKey(NSObject sender) {
			string filePath = string.Empty;
			if (!VerifyPrivateKeyEntries())
				return;

			if (GenerateOutputKeyText() != CompletionCode.Success) {
				UIService.ShowErrorMessage(MsgResources.ThereWasAnErrorSavingTheKeyPleaseSeeLogs);
				LogManager.LogSilentError(this.KeyConverter.GetLogText(), true);
				return;
			}

			DialogHelper.ShowSavePanel(new string[] { }, filePath, true, true, (file)=>{

				if (file != null && file.Length > 0) {

					filePath = file;
				}
			}, false);


			if (!string.IsNullOrEmpty(filePath)) {
				File.WriteAllText(filePath, this.PrivateKeyText);
				UIService.ShowMessage(MsgResources.ThePrivateKeyWasSuccessfulySaved);
			}
		}

		/// <summary>
		/// Writes the text view's current content as the public key file. Like the private key
		/// save, it relies on the panel callback having set filePath before ShowSavePanel returns.
		/// </summary>
		[Action("butSavePublicKey_Click:")]
		private void SavePublicKey(NSObject sender) {
			string filePath = string.Empty;

			if (string.IsNullOrEmpty(this.txtVsshKey.Value)) {
				UIService.ShowErrorMessage(MsgResources.APrivateKeyMustBeGeneratedOrLoadedBeforeSaving);
				return;
			}

			DialogHelper.ShowSavePanel(new string[] { }, filePath, true, true, (file)=>{

				if (file != null && file.Length > 0) {
					filePath = file;
				}
			}, false);

			if (!string.IsNullOrEmpty(filePath)) {
				File.WriteAllText(filePath, txtVsshKey.Value);
				UIService.ShowMessage(MsgResources.ThePublicKeyWasSuccessfulySaved);
			}
		}

		/// <summary>
		/// Disposes the four outlets and clears their references so they are not disposed twice.
		/// </summary>
		private void ReleaseDesignerOutlets() {
			if (this.pvConfirmPassword != null) {
				this.pvConfirmPassword.Dispose();
				this.pvConfirmPassword = null;
			}

			if (this.pvPassword != null) {
				this.pvPassword.Dispose();
				this.pvPassword = null;
			}

			if (this.txtVsshKey != null) {
				this.txtVsshKey.Dispose();
				this.txtVsshKey = null;
			}

			if (this.numRounds != null) {
				this.numRounds.Dispose();
				this.numRounds = null;
			}
		}

		/// <summary>
		/// These helpers match a list model against the stored selection by its numeric value.
		/// </summary>
		private bool IsSelectedKeyFormat(EnumValueModel keyFormatModel) => keyFormatModel.Value == (int)selectedKeyFormat;

		private bool IsSelectedPKCS1EncryptionNone(EnumValueModel pKCS1EncryptionModel) => pKCS1EncryptionModel.Value == (int)selectedPKCS1Encryption;

		/// <summary>
		/// selectedKeySize must be non-null here, as it is after any assignment through
		/// SelectedKeySize.
		/// </summary>
		private bool IsSelectedKeySize(EncryptionLengthModel encryptionLengthModel) => encryptionLengthModel.KeySizeValue == selectedKeySize.KeySizeValue;

		private bool IsSelectedKeyType(EnumValueModel keyTypeModel) => keyTypeModel.Value == (int)selectedKeyType;

		private bool IsSelectedPKCS8EncryptionNone(EnumValueModel pkcs8encryptionModel) => pkcs8encryptionModel.Value == (int)selectedPKCS8Encryption;

		/// <summary>
		/// An NSObject wrapper so a bit count can sit in a bound popup. The popup displays it
		/// through the encryptionLengthText key.
		/// </summary>
		private class EncryptionLengthModel : NSObject {
			public EncryptionLengthModel(int value) {
				this.KeySizeValue = value;
			}

			public int KeySizeValue { get; set; }

			[Export("encryptionLengthText")]
			private string EncryptionLengthText => KeySizeValue.ToString();

		}
	}
}
