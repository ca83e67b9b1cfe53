/*
 * Holds one SSH key in memory and converts it between text formats. A key enters through
 * SetPublic, Set, SetPrivateAsPublic or Generate, each of which replaces the stored key. Each
 * Make*Text method then serializes that key into keyText, which GetKeyText returns. The getters
 * for fingerprint, type, algorithm, bit count and comment read the stored key and return empty or
 * zero values when none is set. Parsing and saving routines receive the Upper instance, whose
 * callbacks reach OnCallback, so their log lines are raised through Log and also collected for
 * GetLogText.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    public class KeyConverter : IDisposable
    {
        /// <summary>
        /// GetFormat maps values of SshKeyFormat onto these members by number, so each member here
        /// has to keep the same number as its counterpart there.
        /// </summary>
        public enum FileFormat
        {
            UNKNOWN = -1,
            PUTTY = 0,
            OPEN_SSH = 1,
            PKCS1_PEM = 2,
            PKCS8_PEM = 3,
            PUBLIC = 4,
            PUBLIC_OPEN_SSH = 5,
            PUBLIC_PKCS1_PEM = 7,
            PUBLIC_PKCS8_PEM = 8,
            CERTIFICATE = 9
        };

        public event LogEventHandler? Log;
        /// <summary>
        /// Collects every logged text in arrival order, with nothing inserted between entries;
        /// GetLogText reads it.
        /// </summary>
        readonly StringBuilder logText;
        /// <summary>
        /// True only after Set found that the key text could not be parsed without a password.
        /// </summary>
        private bool isCrypted;
        private PublicKey? key;
        /// <summary>
        /// Output of the most recent Make*Text call; it is null when that call ran with no key
        /// loaded.
        /// </summary>
        private string? keyText;
        /// <summary>
        /// Created in the constructor with OnCallback, so logging from the key routines flows back
        /// into this instance.
        /// </summary>
        private readonly Upper upper;

        public KeyConverter()
        {
            logText = new StringBuilder();
            upper = new Upper(OnCallback);
        }

        /// <summary>
        /// The finalizer path ends in Close through Dispose(false).
        /// </summary>
        ~KeyConverter ()
        {
            Dispose(false);
        }

        public void Close()
        {
        }

        /// <summary>
        /// Replaces the stored key with one parsed from public key text; a parsed public key is
        /// never marked encrypted.
        /// </summary>
        public CompletionCode SetPublic(string keyText)
        {
            ArgumentNullException.ThrowIfNull(keyText);

            try
            {
                key = PublicKey.ParsePublic(keyText, upper);
                isCrypted = false;
            }
            catch (Exception e)
            {
                // The exception's HResult is cast straight to CompletionCode; because the
                // assignment above did not complete, the previous key stays in place.
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// Tries the private key text first with no password, and a null result is read as an
        /// encrypted key. Example: encrypted text with a null password returns FAIL_NEED_PASSWORD,
        /// and the same text with a wrong password returns FAIL_PERMISSION_DENIED; in both cases
        /// key ends up null and isCrypted true.
        /// </summary>
        public CompletionCode Set(string keyText, SecretString? password)
        {
            ArgumentNullException.ThrowIfNull(keyText);

            try
            {
                key = PublicKey.ParsePrivate(keyText, null, upper, false);

                if (key is null)
                {
                    isCrypted = true;

                    if (password is null || password.Length == 0)
                    {
                        return CompletionCode.FAIL_NEED_PASSWORD;
                    }

                    // The secret is passed as plain text from ToString for the second attempt.
                    key = PublicKey.ParsePrivate(keyText, password.ToString(), upper, false);

                    if (key is null)
                    {
                        return CompletionCode.FAIL_PERMISSION_DENIED;
                    }
                }
                else
                {
                    isCrypted = false;
                }
            }
            catch (Exception e)
            {
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// Reads private key text with no password and with the last ParsePrivate argument set to
        /// true; a null result becomes plain FAIL, and isCrypted is not changed.
        /// </summary>
        public CompletionCode SetPrivateAsPublic(string keyText)
        {
            ArgumentNullException.ThrowIfNull(keyText);

            try
            {
                key = PublicKey.ParsePrivate(keyText, null, upper, true);

                if (key is null)
                {
                    return CompletionCode.FAIL;
                }
            }
            catch (Exception e)
            {
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// bitCount reaches only the RSA and ECDSA generators; DSA and Ed25519 ignore it. An
        /// unsupported type throws NotSupportedException instead of returning a code. On success
        /// the new key replaces any stored one, while keyText keeps the last output until a
        /// Make*Text call.
        /// </summary>
        public CompletionCode Generate(SshKeyType type, int bitCount)
        {
            key = type switch
            {
                SshKeyType.DSA => DsaKey.Generate(),
                SshKeyType.RSA => RsaKey.Generate(bitCount),
                SshKeyType.ECDSA => EcdsaKey.Generate(bitCount),
                SshKeyType.ED25519 => Ed25519Key.Generate(),
                _ => throw new NotSupportedException($"Unsupported key type {type}"),
            };

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// The Make*Text methods share one shape: with no key they clear keyText and return FAIL;
        /// otherwise the serializer's result replaces keyText.
        /// </summary>
        public CompletionCode MakePkcs1Text(SecretString? newPassword, SshPkcs1Encryption encryptionType = SshPkcs1Encryption.AES_128_CBC)
        {
            if (key is null)
            {
                keyText = null;
                return CompletionCode.FAIL;
            }

            try
            {
                keyText = key.SavePkcs1(newPassword?.ToString(), encryptionType, upper);
            }
            catch (Exception e)
            {
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// rounds and encryptionType pass straight to SavePkcs8, with the password as plain text or
        /// null.
        /// </summary>
        public CompletionCode MakePkcs8Text(SecretString? newPassword, SshPkcs8Encryption encryptionType = SshPkcs8Encryption.SHA1_3DES, int rounds = 2048)
        {
            if (key is null)
            {
                keyText = null;
                return CompletionCode.FAIL;
            }

            keyText = key.SavePkcs8(newPassword?.ToString(), encryptionType, rounds, upper);

            return CompletionCode.SUCCESS;
        }

        public CompletionCode MakeOpenSshText(SecretString? newPassword, int rounds = 64)
        {
            if (key is null)
            {
                keyText = null;
                return CompletionCode.FAIL;
            }

            try
            {
                keyText = PublicKey.SaveOpenSsh(newPassword?.ToString(), rounds, key, upper);
            }
            catch (Exception e)
            {
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        public CompletionCode MakePuttyText(SecretString? newPassword)
        {
            if (key is null)
            {
                keyText = null;
                return CompletionCode.FAIL;
            }

            try
            {
                keyText = PublicKey.SavePrivatePutty(newPassword?.ToString(), key, upper);
            }
            catch (Exception e)
            {
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        public CompletionCode MakePublicText()
        {
            if (key is null)
            {
                keyText = null;
                return CompletionCode.FAIL;
            }

            try
            {
                keyText = PublicKey.SavePublic(key, upper);
            }
            catch (Exception e)
            {
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        public CompletionCode MakePublicOpenSshText()
        {
            if (key is null)
            {
                keyText = null;
                return CompletionCode.FAIL;
            }

            try
            {
                keyText = PublicKey.SavePublicOpenSsh(key, upper);
            }
            catch (Exception e)
            {
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// Only an RsaKey has this output; any other loaded key returns FAIL, and keyText is not
        /// cleared in that case.
        /// </summary>
        public CompletionCode MakePublicPkcs1PemText()
        {
            if (key is null)
            {
                keyText = null;
                return CompletionCode.FAIL;
            }

            if (key is not RsaKey rsakey)
            {
                return CompletionCode.FAIL;
            }

            try
            {
                keyText = rsakey.SavePublicPkcs1();
            }
            catch (Exception e)
            {
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        public CompletionCode MakePublicPkcs8PemText()
        {
            if (key is null)
            {
                keyText = null;
                return CompletionCode.FAIL;
            }

            try
            {
                keyText = key.SavePublicPkcs8(upper);

            }
            catch (Exception e)
            {
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        public CompletionCode MakePublicBlobText()
        {
            if (key is null)
            {
                keyText = null;
                return CompletionCode.FAIL;
            }

            try
            {
                keyText = PublicKey.SavePublicBlob(key, upper);
            }
            catch (Exception e)
            {
                return (CompletionCode)e.HResult;
            }

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// Reads the whole file and classifies it from its text. A file longer than 32000
        /// characters throws InvalidDataException before classification, and a missing path throws
        /// from File.ReadAllText.
        /// </summary>
        public KeyConverter.FileFormat GetFormat(string path)
        {
            ArgumentNullException.ThrowIfNull(path);

            string text = File.ReadAllText(path);
            if (text.Length > 32000)
            {
                throw new InvalidDataException($"File too big to be a key: {text.Length}");
            }

            SshKeyFormat format = PublicKey.GetFileTypeFromText(text);
            // Known formats are cast by number, so a value of 1 in SshKeyFormat becomes OPEN_SSH;
            // only UNKNOWN is mapped by name.
            return format == SshKeyFormat.UNKNOWN ? KeyConverter.FileFormat.UNKNOWN : (KeyConverter.FileFormat)format;
        }

        /// <summary>
        /// Returns an empty string rather than null when no output has been made or the last
        /// Make*Text ran without a key.
        /// </summary>
        public string GetKeyText()
        {
            return keyText ?? string.Empty;
        }

        /// <summary>
        /// Writes the public blob into a work buffer and hashes it from offset 4, leaving out its
        /// first four bytes. MD5 is shown as colon-separated uppercase hex pairs, so bytes AB 01
        /// give AB:01. SHA1 and SHA256 are Base64 with padding removed, so a 32-byte SHA256 hash
        /// gives 43 characters instead of 44.
        /// </summary>
        public string GetFingerprintText(SshFingerprintType type)
        {
            if (key is null)
            {
                return string.Empty;
            }

            var blob = new WorkBuffer(100);
            key.AppendPublicBlob(blob);

            byte[] hash = type switch
            {
                SshFingerprintType.MD5 => new Md5().Compute(blob.AsSpan(4)),
                SshFingerprintType.SHA1 => new Sha1().Compute(blob.AsSpan(4)),
                SshFingerprintType.SHA256 => new Sha256().Compute(blob.AsSpan(4)),
                _ => throw new NotSupportedException($"Unsupported fingerprint type {type}"),
            };

            if (type == SshFingerprintType.MD5)
            {
                return string.Join(":", hash.Select(b => b.ToString("X2")));
            }

            string text = Convert.ToBase64String(hash);
            return text.TrimEnd('=');
        }

        /// <summary>
        /// GetKeyType, GetAlgo and GetBitCount each read one of the three outputs of the key's
        /// GetAlgo, and return UNKNOWN, empty or 0 when no key is loaded.
        /// </summary>
        public SshKeyType GetKeyType()
        {
            if (key is null)
            {
                return SshKeyType.UNKNOWN;
            }

            key.GetAlgo(out _, out _, out SshKeyType type);
            return type;
        }

        public string GetAlgo()
        {
            if (key is null)
            {
                return string.Empty;
            }

            key.GetAlgo(out string algo, out _, out _);
            return algo;
        }
        
        public int GetBitCount()
        {
            if (key is null)
            {
                return 0;
            }

            key.GetAlgo(out _, out int bitCount, out _);
            return bitCount;
        }

        /// <summary>
        /// Keeps the value set by the last SetPublic or Set call; SetPrivateAsPublic and Generate
        /// leave it as it was.
        /// </summary>
        public bool GetIsCrypted()
        {
            return isCrypted;
        }

        public string GetCommentText()
        {
            if (key is null)
            {
                return string.Empty;
            }

            return key.Comment;
        }

        /// <summary>
        /// Does nothing when no key is loaded; a null comment is stored as an empty string.
        /// </summary>
        public void SetCommentText(string? comment)
        {
            if (key is null)
            {
                return;
            }

            key.Comment = comment ?? string.Empty;
        }

        public string GetLogText()
        {
            return logText.ToString();
        }

        /// <summary>
        /// Suppressing finalization keeps the finalizer from running Dispose(false) after an
        /// explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            Close();
        }

        /// <summary>
        /// Only LOG callbacks are handled; any other method id is ignored.
        /// </summary>
        private void OnCallback(Callback args)
        {
            switch (args.MethodId)
            {
                case Callback.Method.LOG:
                    if (args is CallbackLog logArgs)
                    {
                        OnLog(logArgs.Type, logArgs.Text);
                    }
                    break;
            }
        }

        /// <summary>
        /// Raises Log first, then appends the same text to the collected log.
        /// </summary>
        private void OnLog(LogType logType, string text)
        {
            Log?.Invoke(this, logType, text);
            logText.Append(text);
        }
    }
}
