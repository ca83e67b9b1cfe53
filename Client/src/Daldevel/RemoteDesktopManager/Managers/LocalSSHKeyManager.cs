/*
 * Scans one folder for SSH key files and builds one record per key name, filling in format, type,
 * size, comment, fingerprints and encryption state from the file contents. GetSSHKeyInformations
 * drives the work. GetSSHKeyFileKind classifies each file by its extension, and UpdateLocalSSHKey
 * finds or creates the record through GetLocalSSHKey. SetSSHKeyInformationProperties then copies
 * details from a single KeyConverter shared by all records. Records whose format can't be
 * identified are left out of the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Daldevel.Protocols;
using Daldevel.Utils;
using Client.Objects;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class LocalSSHKeyManager
    {
        public static string DefaultPath
        {
            get
            {
                // An empty or null option falls back to the .ssh folder under the user profile.
                if (string.IsNullOrEmpty(OptionManager.Options.SSHKeyPath))
                    return $"{System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile)}{Path.DirectorySeparatorChar}.ssh";
                else
                    return OptionManager.Options.SSHKeyPath;
            }
        }

        public static SSHKeyInformation[] GetSSHKeyInformations(string path)
        {
            // Expands variables such as %USERPROFILE% in the given path. A folder that doesn't
            // exist yields an empty array rather than an exception.
            path = System.Environment.ExpandEnvironmentVariables(path);
            if (!Directory.Exists(path))
                return Array.Empty<SSHKeyInformation>();
            List<SSHKeyInformation> localSSHKeys = new List<SSHKeyInformation>();
            // Directory.GetFiles without a search option lists only the top-level folder, so keys
            // in subfolders are not found.
            foreach (string fileName in Directory.GetFiles(path))
            {
                SSHKeyFileKind kindOfKeyFile = LocalSSHKeyManager.GetSSHKeyFileKind(fileName);
                if (kindOfKeyFile != SSHKeyFileKind.None)
                    LocalSSHKeyManager.UpdateLocalSSHKey(fileName, kindOfKeyFile, localSSHKeys);
            }

            KeyConverter keyConverter = new KeyConverter();
            List<SSHKeyInformation> sshKeyInformationList = new List<SSHKeyInformation>();
            foreach (SSHKeyInformation localSSHKey in localSSHKeys)
            {
                // If GetFormat throws, the exception is swallowed and fileFormat keeps this -1
                // value, which the switch below maps to a format.
                KeyConverter.FileFormat fileFormat = unchecked((KeyConverter.FileFormat)(-1));
                try
                {
                    // When both files exist, the public file decides the format.
                    string fileName = localSSHKey.HasPublicKey ? localSSHKey.PublicKeyFullPath : localSSHKey.PrivateKeyFullPath;
                    fileFormat = keyConverter.GetFormat(fileName);
                }
                catch (Exception)
                {
                }
                switch (fileFormat)
                {
                    case KeyConverter.FileFormat.OPEN_SSH:
                    case KeyConverter.FileFormat.PUBLIC_OPEN_SSH:
                        localSSHKey.KeyFormat = SSHKeyFormat.OpenSSH;
                        break;
                    case KeyConverter.FileFormat.PUTTY:
                    case KeyConverter.FileFormat.PUBLIC:
                        localSSHKey.KeyFormat = SSHKeyFormat.Putty;
                        break;
                    case KeyConverter.FileFormat.PKCS1_PEM:
                    case KeyConverter.FileFormat.PKCS8_PEM:
                    case KeyConverter.FileFormat.PUBLIC_PKCS1_PEM:
                    case KeyConverter.FileFormat.PUBLIC_PKCS8_PEM:
                        localSSHKey.KeyFormat = SSHKeyFormat.PEM;
                        break;
                    case KeyConverter.FileFormat.UNKNOWN:
                    default:
                        localSSHKey.KeyFormat = SSHKeyFormat.None;
                        break;
                }
                // The state stays Unknown unless a private file exists.
                localSSHKey.IsCrypted = SSHKeyCrypted.Unknown;
                // Details from the private key take precedence. The public file is read only when
                // there is no private file or the private content couldn't be set.
                bool needPublicInfo = true;
                if (localSSHKey.HasPrivateKey)
                {
                    string privateKeyContent = FileUtils.ReadAllText(localSSHKey.PrivateKeyFullPath);
                    if (keyConverter.SetPrivateAsPublic(privateKeyContent) == CompletionCode.SUCCESS)
                    {
                        SetSSHKeyInformationProperties(localSSHKey, keyConverter);
                        needPublicInfo = false;
                    }
                    // The encryption state is read from the converter whether or not
                    // SetPrivateAsPublic succeeded.
                    localSSHKey.IsCrypted = keyConverter.GetIsCrypted() ? SSHKeyCrypted.Yes : SSHKeyCrypted.No;
                }
                if (localSSHKey.HasPublicKey && needPublicInfo)
                {
                    string publicKeyContent = FileUtils.ReadAllText(localSSHKey.PublicKeyFullPath);
                    if (keyConverter.SetPublic(publicKeyContent) == CompletionCode.SUCCESS)
                        SetSSHKeyInformationProperties(localSSHKey, keyConverter);
                }
                // Records with format None are dropped here, including files that were classified
                // only because they had no extension.
                if (localSSHKey.KeyFormat != SSHKeyFormat.None)
                    sshKeyInformationList.Add(localSSHKey);
            }

            return sshKeyInformationList.ToArray();
        }

        private static SSHKeyInformation GetLocalSSHKey(string name, List<SSHKeyInformation> result)
        {
            // Matches names exactly and case-sensitively, returning the first match or null.
            return result.FirstOrDefault(sshKey => sshKey.Name == name);
        }

        private static SSHKeyFileKind GetSSHKeyFileKind(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return SSHKeyFileKind.None;
            string extension = Path.GetExtension(fileName);
            // A file with no extension counts as private. For example, id_rsa and known_hosts both
            // become PrivateKey, and id_rsa.pub becomes PublicKey. The extension comparisons
            // ignore case, so .PPK is also private.
            if (string.IsNullOrEmpty(extension) || StringUtils.AreCaseInsensitiveEquals(extension, ".ppk") || (StringUtils.AreCaseInsensitiveEquals(extension, ".pri") || StringUtils.AreCaseInsensitiveEquals(extension, ".key")))
                return SSHKeyFileKind.PrivateKey;

            if (StringUtils.AreCaseInsensitiveEquals(extension, ".pub") || StringUtils.AreCaseInsensitiveEquals(extension, ".public"))
                return SSHKeyFileKind.PublicKey;
            return SSHKeyFileKind.None;
        }

        private static void SetSSHKeyInformationProperties(SSHKeyInformation key, KeyConverter converter)
        {
            key.KeyType = LocalSSHKeyManager.ToSSHKeyType(converter.GetKeyType());
            key.KeySize = converter.GetBitCount();
            key.Comment = converter.GetCommentText();
            key.FingerprintMD5 = converter.GetFingerprintText(SshFingerprintType.MD5);
            key.FingerprintSHA1 = converter.GetFingerprintText(SshFingerprintType.SHA1);
        }

        private static SSHKeyType ToSSHKeyType(SshKeyType type)
        {
            switch (type)
            {
                case SshKeyType.RSA: return SSHKeyType.Rsa;
                case SshKeyType.DSA: return SSHKeyType.Dsa;
                case SshKeyType.ECDSA: return SSHKeyType.Ecdsa;
                case SshKeyType.ED25519: return SSHKeyType.Ed25519;
                default: return SSHKeyType.Unknown;
            }
        }

        private static void UpdateLocalSSHKey(string fileName, SSHKeyFileKind keyFileKind, List<SSHKeyInformation> result)
        {
            // The name without extension pairs the files: id_rsa and id_rsa.pub both give id_rsa
            // and share one record. If both id_rsa and id_rsa.key exist, whichever is processed
            // later overwrites PrivateKeyFileName.
            string withoutExtension = Path.GetFileNameWithoutExtension(fileName);
            SSHKeyInformation localSshKey = LocalSSHKeyManager.GetLocalSSHKey(withoutExtension, result);
            if (localSshKey == null)
            {
                localSshKey = new SSHKeyInformation();
                localSshKey.Name = withoutExtension;
                result.Add(localSshKey);
            }
            // Every file comes from the same scanned folder, so overwriting Path on a second file
            // keeps the same value.
            localSshKey.Path = Path.GetDirectoryName(fileName);
            switch (keyFileKind)
            {
                case SSHKeyFileKind.PrivateKey:
                    localSshKey.PrivateKeyFileName = Path.GetFileName(fileName);
                    localSshKey.PrivateKeyCreateDateTime = new DateTime?(System.IO.File.GetCreationTime(fileName));
                    break;
                case SSHKeyFileKind.PublicKey:
                    localSshKey.PublicKeyFileName = Path.GetFileName(fileName);
                    localSshKey.PublicKeyCreateDateTime = new DateTime?(System.IO.File.GetCreationTime(fileName));
                    break;
            }
        }
    }
}
