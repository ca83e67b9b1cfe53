/*
 * Turns an array of connections into stored text and back, as a base for XML-backed data sources.
 * WriteXml serializes the connections, optionally gzip-compresses them behind the CompressToken
 * prefix, encrypts them with a master key when one is set, and applies an overridable second pass.
 * ReadXml undoes those steps in reverse order. MasterKey, OldMasterKey and the saved
 * MasterKeyPassword decide which key is used; when none is available, the user is prompted for
 * one. Unprotect allows up to four attempts before giving up with UserCancelConnectionException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Xml.Serialization;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract class BaseXmlConnectionDataSource : BaseConnectionDataSource
    {
        /// <summary>
        /// Prefix placed in front of compressed Base64 content so that readers can tell it apart
        /// from encrypted or plain XML.
        /// </summary>
        public const string CompressToken = "<?comp";

        private bool loaded;

        /// <summary>
        /// MasterKey is stored only after Decrypt returns, so a wrong key entered at the prompt is
        /// not kept for later calls.
        /// </summary>
        private string PromptAndDecrypt(string content)
        {
            var loginDialog = Kernel.UIService.ShowXmlMasteyKeyLogin();

            if (loginDialog.Canceled)
            {
                throw new UserCancelConnectionException();
            }

            var value = Decrypt(content, loginDialog.MasterKey);
            MasterKey = loginDialog.MasterKey.ToSecureString();

            return value;
        }

        [DefaultValue(false)]
        public bool CompressContent { get; set; }

        public override DataSourceCategory DataSourceCategory
        {
            get { return DataSourceCategory.Xml; }
        }

        public override bool IsDataSourceSettingsSupported
        {
            get { return false; }
        }

        [XmlIgnore]
        public SecureString MasterKey { get; set; }

        /// <summary>
        /// Only the encrypted form, SafeMasterKeyPassword, is serialized. An empty value on either
        /// side maps to an empty string rather than being encrypted.
        /// </summary>
        [XmlIgnore]
        public virtual string MasterKeyPassword
        {
            get
            {
                if (string.IsNullOrEmpty(SafeMasterKeyPassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeMasterKeyPassword, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeMasterKeyPassword = string.Empty;
                    return;
                }
                SafeMasterKeyPassword = Managers.EncryptionManager.EncryptBasic(value, Key());
            }
        }

        [XmlIgnore]
        public SecureString OldMasterKey { get; set; }

        public string SafeMasterKeyPassword { get; set; }

        public override bool SupportDatabaseDiagnostic
        {
            get
            {
                return true;
            }
        }

        public override bool SupportSubConnectionMigration
        {
            get
            {
                return true;
            }
        }

        protected bool Loaded
        {
            get { return loaded; }
            // IsReady follows Loaded, so the source reports ready only after ReadXml has
            // deserialized content successfully.
            private set { loaded = value; IsReady = value; }
        }

        [DefaultValue(true)]
        public bool PromptForMasterKeyPassword { get; set; } = true;

        /// <summary>
        /// The base members are assigned first. This instance's XML settings are then copied into
        /// the given source; a source of another type receives only the base assignment.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            var ds = dataSource as BaseXmlConnectionDataSource;

            if (ds == null)
            {
                return;
            }

            ds.PromptForMasterKeyPassword = PromptForMasterKeyPassword;
            ds.MasterKeyPassword = MasterKeyPassword;
            ds.CompressContent = CompressContent;
        }

        /// <summary>
        /// Clears the saved password and turns prompting back on, so the next Unprotect has to ask
        /// for the key.
        /// </summary>
        public override void DisableDataSourcePassword()
        {
            base.DisableDataSourcePassword();
            PromptForMasterKeyPassword = true;
            SafeMasterKeyPassword = string.Empty;
        }

        protected virtual string Compress(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return CompressionUtils.CompressStringBase64(value, CompressionUtilsMode.DotNetGZipStream);
        }

        protected virtual string Decompress(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return CompressionUtils.DecompressBase64AsString(value, CompressionUtilsMode.DotNetGZipStream);
        }

        protected virtual bool IsCompressed(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }

            return content.StartsWith(CompressToken, StringComparison.Ordinal);
        }

        /// <summary>
        /// Reverses WriteXml. The second pass is undone first, then decryption, then decompression.
        /// Unprotect is skipped when the content already starts with the token, because compressed
        /// content without a key was never encrypted.
        /// </summary>
        protected Connection[] ReadXml(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return Array.Empty<Connection>();
            }

            content = SecondPassDecrypt(content);
            if (!IsCompressed(content))
            {
                content = Unprotect(content);
            }
            // Checked again because decryption may have produced token-prefixed content.
            if (IsCompressed(content))
            {
                content = Decompress(content.Remove(0, CompressToken.Length));
            }
            // On invalid content an error is shown and an empty array is returned, with Loaded
            // left unchanged.
            if (!SerializationManager.IsXml(content))
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.InvalidContentForXFileData, "XML"));
                return Array.Empty<Connection>();
            }

            var connections = (Connection[])SerializationManager.LoadObjectFromString(content, typeof(Connection[]), false);
            Loaded = true;
            return connections;
        }

        /// <summary>
        /// Second Pass Decryption. Meaning, the second pass of encryption will be first
        /// </summary>
        protected virtual string SecondPassDecrypt(string value)
        {
            return value;
        }

        /// <summary>
        /// Second Pass Encryption. Applied over the whole protected content.
        /// </summary>
        protected virtual string SecondPassEncrypt(string value)
        {
            return value;
        }

        /// <summary>
        /// Compression happens before encryption, so ReadXml can see the token only after
        /// decrypting.
        /// </summary>
        protected string WriteXml(Connection[] connections)
        {
            var content = SerializationManager.SaveObjectToString(connections);

            if (CompressContent)
            {
                var compressedContent = Compress(content);
                // The token is added only when compression changed the text. For example, an empty
                // string is returned unchanged and is therefore stored without a prefix.
                if (content != compressedContent)
                {
                    content = CompressToken + compressedContent;
                }
            }

            var protect = Protect(content);

            return SecondPassEncrypt(protect);
        }

        /// <summary>
        /// Base64 that cannot be decoded is treated as unencrypted text. Content with the versioned
        /// text header is decrypted with 10000 iterations; if that yields nothing, the salted
        /// fallback is tried.
        /// </summary>
        private static string Decrypt(string ciphertext, string key)
        {
            var bytes = Daldevel.Cryptography.Utils.DecodeFromBase64(ciphertext);

            if (bytes == null)
            {
                return ciphertext; // not encrypted. Just return the content
            }

            string plainText = null;

            if (Daldevel.Cryptography.Utils.ValidateHeader(bytes, DataType.Text))  // try the new encryption
            {
                plainText = Managed.DecryptWithPasswordAsUtf8String(ciphertext, key, 10000, null);
            }

            if (string.IsNullOrEmpty(plainText))
            {
                return Managers.EncryptionManager.DecryptWithSalt(ciphertext, key, GuidExtensions.EmptyGuidString);
            }

            return plainText;
        }

        private static string Encrypt(string plaintext, string key)
        {
            return Managed.EncryptWithPasswordAsBase64String(plaintext, key, 10000, null, CipherTextVersion.Version2);
        }

        private static string Key()
        {
            return "{OBFUSCATION-KEY-PLACEHOLDER}";
        }

        /// <summary>
        /// A MasterKey from the session takes precedence over the saved password. With neither, the
        /// content stays in plain text.
        /// </summary>
        private string Protect(string plainText)
        {
            if (!MasterKey.IsNullOrEmpty())
            {
                return Encrypt(plainText, MasterKey.FromSecureString());
            }

            if (!string.IsNullOrEmpty(MasterKeyPassword))
            {
                return Encrypt(plainText, MasterKeyPassword);
            }

            return plainText;
        }

        private string Unprotect(string content)
        {
            // XML text, or text with a space after its first character, cannot be Base64
            // ciphertext, so it is returned as is.
            if (string.IsNullOrEmpty(content) ||
                SerializationManager.IsXml(content) ||
                content.IndexOf(' ') > 0)
            {
                return content;
            }

            if (IsCompressed(content))
            {
                return content;
            }

            for (int i = 0; i < 4; i++)
            {
                try
                {
                    // OldMasterKey is tried before any other key.
                    if (!OldMasterKey.IsNullOrEmpty())
                    {
                        return Decrypt(content, OldMasterKey.FromSecureString());
                    }

                    // A saved password is promoted to MasterKey, so later Protect calls reuse it.
                    if (MasterKey.IsNullOrEmpty() && !string.IsNullOrEmpty(MasterKeyPassword))
                    {
                        MasterKey = MasterKeyPassword.ToSecureString();
                    }

                    if (MasterKey.IsNullOrEmpty())
                    {
                        return PromptAndDecrypt(content);
                    }

                    return Decrypt(content, MasterKey.FromSecureString());
                }
                catch (Exception ex)
                {
                    if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                    {
                        throw;
                    }

                    LogManager.LogDebug(ex);
                    // A wrong saved password ends the read at once instead of retrying, since
                    // retrying would use the same key again.
                    if (!string.IsNullOrEmpty(MasterKeyPassword))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheSavedDataSourceMasterKeyIsIinvalidPleaseVerify);
                        throw new UserCancelConnectionException();
                    }

                    UIManager.ShowErrorMessage(MsgResources.TheEnteredMasterkeyIsInvalid + "\r\n\r\n" + ex.Message);
                    // Clearing MasterKey makes the next attempt prompt the user again.
                    if (OldMasterKey.IsNullOrEmpty())
                    {
                        MasterKey = null;
                    }
                    continue;
                }
            }

            // Reached after four failed attempts; it is reported the same way as a cancel by the
            // user.
            throw new UserCancelConnectionException();
        }
    }
}
