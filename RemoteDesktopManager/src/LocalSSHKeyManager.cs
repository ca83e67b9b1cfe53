/*
 * Scans a folder for SSH key files and builds one SSHKeyInformation record per base name, pairing
 * a private key file with its public key file. A single Protocols.KeyConverter then reads each
 * record to fill in the format, type, size, comment, fingerprints and encryption state, and
 * records whose format cannot be identified are dropped. Other helpers read OpenSSH public key
 * text to get the comment and fingerprints, classify file names by extension, and flag keys that
 * are unencrypted or weak. Plain data holders for SQL grants and roles sit alongside.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    public static class LocalSSHKeyManager
    {
        /// <summary>
        /// IsVulnerable flags RSA keys with fewer bits than this, so a 768-bit key is flagged and a
        /// 1024-bit key is not.
        /// </summary>
        public static readonly int MinimumRSAKeySize = 1024;

        /// <summary>
        /// Returns everything after the key type and the base64 body of an OpenSSH public key line,
        /// rejoined with single spaces: "ssh-rsa AAAA user@host work" gives "user@host work".
        /// RemoveEmptyEntries drops runs of spaces, and null, empty or fewer-than-three-token input
        /// yields an empty string.
        /// </summary>
        public static string GetComment(string publicKey)
        {
            if (string.IsNullOrEmpty(publicKey))
            {
                return string.Empty;
            }

            try
            {
                var arr = publicKey.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length > 2)
                {
                    return string.Join(" ", arr, 2, arr.Length - 2);
                }
            }
            catch (Exception ex)
            {
                BusinessManager.LogService.LogDebug(ex);
            }
            
            return string.Empty;
        }    

        /// <summary>
        /// Decodes the base64 second token of the key line and hashes the raw bytes with MD5, SHA-1
        /// and SHA-256, each formatted by FormatFingerprint. Input with no space hashes zero bytes
        /// instead of failing, while an invalid base64 token makes Convert.FromBase64String throw,
        /// and nothing here catches it.
        /// </summary>
        public static FingerprintInfo GetFingerprintInfo(string publicKey)
        {
            var keyData = PreparePublicKey(publicKey);
            var md5Hash = System.Security.Cryptography.MD5.HashData(keyData);
            var sha1Hash = System.Security.Cryptography.SHA1.HashData(keyData);
            var sha256Hash = System.Security.Cryptography.SHA256.HashData(keyData);

            var comment = GetComment(publicKey);

            return new FingerprintInfo(FormatFingerprint(md5Hash), FormatFingerprint(sha1Hash), FormatFingerprint(sha256Hash), comment);
        }

        /// <summary>
        /// Builds the two candidate public key paths beside a key file by swapping its extension,
        /// so "id.ppk" in a folder gives "id.pub" and "id.public" in that same folder. Null or
        /// empty input yields an empty array.
        /// </summary>
        public static string[] GetPublicKeyFileNames(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return Array.Empty<string>();
            }

            var fullNameWithoutExtension = FileUtils.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName));

            return new[]{ fullNameWithoutExtension + ".pub", fullNameWithoutExtension + ".public"};
        }

        /// <summary>
        /// True only when a private key is present and its state is explicitly NotCrypted; an
        /// Unknown encryption state or a public-only key counts as not unsecure.
        /// </summary>
        public static bool IsUnsecure(SSHKeyInformation keyInformation)
        {
            if (keyInformation is null)
            {
                return false;
            }

            return keyInformation.HasPrivateKey && keyInformation.IsCrypted == SSHKeyCrypted.NotCrypted;
        }

        /// <summary>
        /// DSA keys are flagged at any size and RSA keys only below MinimumRSAKeySize; every other
        /// type, including Unknown, is not flagged.
        /// </summary>
        public static bool IsVulnerable(SSHKeyInformation keyInformation)
        {
            if (keyInformation is null)
            {
                return false;
            }

            var keyType = keyInformation.KeyType;
            if (keyType == SSHKeyType.DSA || (keyType == SSHKeyType.RSA && keyInformation.KeySize < MinimumRSAKeySize))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes each byte as two hex digits with colons between bytes, then uppercases the whole
        /// string, so bytes 0xab and 0x01 become "AB:01"; an empty hash gives an empty string.
        /// </summary>
        private static string FormatFingerprint(byte[] hash)
        {
            var result = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                result.Append(hash[i].ToString("x2"));
                if (i < (hash.Length - 1))
                {
                    result.Append(":");
                }
            }
            return result.ToString().ToUpperInvariant();
        }

        /// <summary>
        /// Recognizes private key files by extension alone, ignoring case; unlike
        /// GetSSHKeyFileKind, a file with no extension does not count as private here.
        /// </summary>
        public static bool IsPrivateKey(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            var extensions = Path.GetExtension(fileName);

            if (string.IsNullOrEmpty(extensions))
            {
                return false;
            }

            return extensions.AreCaseInsensitiveEquals(".ppk") || extensions.AreCaseInsensitiveEquals(".pri") || extensions.AreCaseInsensitiveEquals(".key");
        }

        public static bool IsPublicKey(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            var extensions = Path.GetExtension(fileName);

            return extensions.AreCaseInsensitiveEquals(".pub") || extensions.AreCaseInsensitiveEquals(".public");
        }

        /// <summary>
        /// Takes the token after the first space, which holds the base64 body in an OpenSSH public
        /// key line, and decodes it to the raw key bytes that get hashed.
        /// </summary>
        private static byte[] PreparePublicKey(string publicKey)
        {
            if (string.IsNullOrEmpty(publicKey) || !publicKey.Contains(' '))
            {
                return Array.Empty<byte>();
            }

            var base64Data = publicKey.Split(' ')[1];
            return Convert.FromBase64String(base64Data);
        }

        /// <summary>
        /// Resolves to the .ssh folder under the current user's profile and is rebuilt on every
        /// read.
        /// </summary>
        public static string DefaultDirectory => $"{Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)}{Path.DirectorySeparatorChar}.ssh";

        /// <summary>
        /// Builds the key records for a folder in two passes. The first groups files by base name
        /// so that a private key and its public file share one record. The second reuses a single
        /// KeyConverter for every record, so each read from the converter must follow the Set call
        /// for the same key. Environment variables in the path are expanded first, and a missing
        /// folder yields an empty array.
        /// </summary>
        public static SSHKeyInformation[] GetSSHKeyInformations(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);

            if (!Directory.Exists(path))
            {
                return Array.Empty<SSHKeyInformation>();
            }

            var result = new List<SSHKeyInformation>();

            foreach (var file in Directory.GetFiles(path))
            {
                var keyFileKind = GetSSHKeyFileKind(file);

                if (keyFileKind == SSHKeyFileKind.Unknown)
                {
                    continue;
                }

                UpdateLocalSSHKey(file, keyFileKind, result);
            }

            var converter = new Protocols.KeyConverter();

            var resultFiltered = new List<SSHKeyInformation>();

            foreach (var sshKeyInformation in result)
            {
                // Format detection uses the public file when the record has one. Any exception
                // leaves the format at UNKNOWN, and the record is then dropped at the end of the
                // loop.
                var inputFileFormat = Protocols.KeyConverter.FileFormat.UNKNOWN;
                try
                {
                    inputFileFormat = converter.GetFormat(sshKeyInformation.HasPublicKey ? sshKeyInformation.PublicKeyFullPath : sshKeyInformation.PrivateKeyFullPath);
                }
                catch (Exception)
                {
                }

                switch (inputFileFormat)
                {
                    case Protocols.KeyConverter.FileFormat.PUBLIC_OPEN_SSH:
                    case Protocols.KeyConverter.FileFormat.PUBLIC:
                        sshKeyInformation.KeyFormat = SSHKeyFormat.OpenSSH;
                        break;

                    case Protocols.KeyConverter.FileFormat.PUBLIC_PKCS1_PEM:
                    case Protocols.KeyConverter.FileFormat.PUBLIC_PKCS8_PEM:
                        sshKeyInformation.KeyFormat = SSHKeyFormat.RFC4716;
                        break;

                    case Protocols.KeyConverter.FileFormat.PUTTY:
                    case Protocols.KeyConverter.FileFormat.PKCS1_PEM:
                    case Protocols.KeyConverter.FileFormat.PKCS8_PEM:
                        sshKeyInformation.KeyFormat = SSHKeyFormat.Putty;
                        break;

                    case Protocols.KeyConverter.FileFormat.OPEN_SSH:
                        sshKeyInformation.KeyFormat = SSHKeyFormat.ED25519;
                        break;

                    default:
                        sshKeyInformation.KeyFormat = SSHKeyFormat.Unknown;
                        break;
                }

                sshKeyInformation.IsCrypted = SSHKeyCrypted.Unknown;

                // isPrimary turns false once the private key has filled in the properties, so the
                // public file is not read afterwards; it stays true when there is no private key
                // or the private key fails to load.
                var isPrimary = true;

                if (sshKeyInformation.HasPrivateKey)
                {
                    if (converter.SetPrivateAsPublic(FileUtils.ReadAllText(sshKeyInformation.PrivateKeyFullPath)) == Protocols.CompletionCode.Success)
                    {
                        SetSSHKeyInformationProperties(sshKeyInformation, converter);
                        isPrimary = false;
                    }

                    // The encryption state is read from the converter after the private key load
                    // attempt, so it reflects whatever the converter holds at that point.
                    sshKeyInformation.IsCrypted = converter.GetIsCrypted() ? SSHKeyCrypted.Crypted : SSHKeyCrypted.NotCrypted;
                }

                if (sshKeyInformation.HasPublicKey & isPrimary)
                {
                    if (converter.SetPublic(FileUtils.ReadAllText(sshKeyInformation.PublicKeyFullPath)) == Protocols.CompletionCode.Success)
                        SetSSHKeyInformationProperties(sshKeyInformation, converter);
                }

                // Records whose format stayed Unknown are left out, including files without an
                // extension that were taken as private keys but that the converter does not
                // recognize.
                if (sshKeyInformation.KeyFormat != SSHKeyFormat.Unknown)
                {
                    resultFiltered.Add(sshKeyInformation);
                }
            }

            return resultFiltered.ToArray();
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name; returns null when no record has that name
        /// yet.
        /// </summary>
        private static SSHKeyInformation GetLocalSSHKey(string name, List<SSHKeyInformation> result)
        {
            return result.FirstOrDefault(sshKey => sshKey.Name == name);
        }

        /// <summary>
        /// Maps extensions without regard to case. No extension, .ppk, .pri or .key count as
        /// Primary (for example "id_rsa"), and .pub or .public count as Public. Anything else, such
        /// as "notes.txt", is Unknown and skipped by the scan.
        /// </summary>
        private static SSHKeyFileKind GetSSHKeyFileKind(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return SSHKeyFileKind.Unknown;
            }

            var extensions = Path.GetExtension(fileName);

            if (string.IsNullOrEmpty(extensions) || extensions.AreCaseInsensitiveEquals(".ppk") || extensions.AreCaseInsensitiveEquals(".pri") || extensions.AreCaseInsensitiveEquals(".key"))
            {
                return SSHKeyFileKind.Primary;
            }
            else if (extensions.AreCaseInsensitiveEquals(".pub") || extensions.AreCaseInsensitiveEquals(".public"))
            {
                return SSHKeyFileKind.Public;
            }

            return SSHKeyFileKind.Unknown;
        }

        /// <summary>
        /// Copies the type, bit count, comment, and MD5 and SHA-1 fingerprints from whichever key
        /// the converter last loaded; the SHA-256 fingerprint and the key format are not set here.
        /// </summary>
        private static void SetSSHKeyInformationProperties(SSHKeyInformation key, Protocols.KeyConverter converter)
        {
            key.KeyType = ToSSHKeyType(converter.GetKeyType());
            key.KeySize = converter.GetBitCount();
            key.Comment = converter.GetCommentText();
            key.FingerprintMD5 = converter.GetFingerprintText(Protocols.SshFingerprintType.MD5);
            key.FingerprintSHA1 = converter.GetFingerprintText(Protocols.SshFingerprintType.SHA1);
        }

        /// <summary>
        /// Any converter key type outside the four listed maps to Unknown.
        /// </summary>
        private static SSHKeyType ToSSHKeyType(Protocols.SshKeyType type)
        {
            return type switch
            {
                Protocols.SshKeyType.DSA => SSHKeyType.DSA,
                Protocols.SshKeyType.ECDSA => SSHKeyType.ECDSA,
                Protocols.SshKeyType.ED25519 => SSHKeyType.ED25519,
                Protocols.SshKeyType.RSA => SSHKeyType.RSA,
                _ => SSHKeyType.Unknown,
            };
        }

        /// <summary>
        /// Finds or creates the record keyed by the file name without its extension, so "id_rsa"
        /// and "id_rsa.pub" land in one record. Path is overwritten on each call, which is
        /// consistent because all the files come from one folder. If two private files share a base
        /// name, such as "k.ppk" and "k.key", the one enumerated last wins.
        /// </summary>
        private static void UpdateLocalSSHKey(string fileName, SSHKeyFileKind keyFileKind, List<SSHKeyInformation> result)
        {
            var name = Path.GetFileNameWithoutExtension(fileName);
            var localSSHKey = GetLocalSSHKey(name, result);

            if (localSSHKey == null)
            {
                localSSHKey = new SSHKeyInformation();
                localSSHKey.Name = name;

                result.Add(localSSHKey);
            }

            localSSHKey.Path = Path.GetDirectoryName(fileName);

            switch (keyFileKind)
            {
                case SSHKeyFileKind.Primary:
                    localSSHKey.PrivateKeyFileName = Path.GetFileName(fileName);
                    localSSHKey.PrivateKeyCreateDateTime = File.GetCreationTime(fileName);
                    break;
                case SSHKeyFileKind.Public:
                    localSSHKey.PublicKeyFileName = Path.GetFileName(fileName);
                    localSSHKey.PublicKeyCreateDateTime = File.GetCreationTime(fileName);
                    break;
            }
        }

        /// <summary>
        /// Result of GetFingerprintInfo; the constructor sets each value once, and outside code can
        /// only read them.
        /// </summary>
        public class FingerprintInfo
        {
            public FingerprintInfo(string md5Fingerprint, string sha1Fingerprint, string sha256Fingerprint, string comment)
            {
                SHA1Fingerprint = sha1Fingerprint;
                MD5Fingerprint = md5Fingerprint;
                SHA256Fingerprint = sha256Fingerprint;
                Comment = comment;
            }
            
            public string Comment { get; private set; }
            public string MD5Fingerprint { get; private set; }
            public string SHA1Fingerprint { get; private set; }
            public string SHA256Fingerprint { get; private set; }
        }
    }

    /// <summary>
    /// Groups SQL grant and role entries as arrays, both null until assigned.
    /// </summary>
    public class SQLPermissionEntity
    {
        public SQLPermissionEntity()
        {
        }
        
        public SQLPermissionGrantEntity[] Grants { get; set; }
        public SQLPermissionRoleEntity[] Roles { get; set; }
    }

    public class SQLPermissionGrantEntity
    {
        public SQLPermissionGrantEntity()
        {
        }
        
        public string DatabaseObject { get; set; }
        public string Permission { get; set; }
        public string ReverseStatement { get; set; }
        public string State { get; set; }
        public string Statement { get; set; }
        public string Username { get; set; }
    }

    public class SQLPermissionRoleEntity
    {
        public SQLPermissionRoleEntity()
        {
        }
        
        public string Role { get; set; }
        public string Username { get; set; }
    }
}
