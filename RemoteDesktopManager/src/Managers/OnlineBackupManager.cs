/*
 * Saves, lists, restores, annotates and deletes connection backups kept by the cloud service, and
 * re-encrypts or removes older ones. Backup fetches the history first so that CleanBackups can
 * offer to delete or re-encrypt entries still stored in the older format. It then packs the new
 * data with ProtectBackup and uploads it. Restore downloads one entry and reverses the packing
 * through UnProtectBackup. Almost every call first checks EnsureLogged. Each call that takes a
 * tokenRefreshed flag repeats itself once on Failure or an empty answer, with the flag set so that
 * it cannot repeat again.
 */
using Daldevel.Cryptography.Argon2;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class OnlineBackupManager
    {
        /// <summary>
        /// Key given to EncryptionManager.DecryptBasic; a non-null result there is how CleanBackups
        /// and UnProtectBackup recognise an entry stored in the older format.
        /// </summary>
        private const string BACKUP_KEY = "{BACKUP-OBFUSCATION-KEY-PLACEHOLDER}";

        /// <summary>
        /// Needs a logged cloud session and a data source (else AuthFailure), an online backup data
        /// source name (else Failure) and a non-blank backup password (else AuthFailure);
        /// tokenRefreshed set to true turns off the single retry.
        /// </summary>
        public static RDMOSaveBackupResult Backup(BaseConnectionDataSource dataSource, string connections, int entryCount, int itemCount, bool manualBackup, bool tokenRefreshed = false)
        {
            if (!CloudManager.EnsureLogged() || dataSource == null)
                return RDMOSaveBackupResult.AuthFailure;

            if (string.IsNullOrEmpty(dataSource.OnlineBackupDataSourceName))
                return RDMOSaveBackupResult.Failure;

            var backupPassword = BackupManager.GetBackupPassword(dataSource);

            if (string.IsNullOrWhiteSpace(backupPassword))
                return RDMOSaveBackupResult.AuthFailure;

            // Runs before the new entry is saved; if the user cancels its prompt it throws
            // UserCancelConnectionException, so nothing is uploaded.
            CleanBackups(dataSource);

            // Packed with the backup password, so Restore must later be given that same password
            // as its masterKey.
            var protectedData = ProtectBackup(connections, backupPassword);

            var backupInfo = new RDMOSaveBackupInfo()
            {
                DataSourceName = dataSource.OnlineBackupDataSourceName,
                MachineName = EnvironmentUtils.MachineName,
                UserName = EnvironmentUtils.UserName,
                EntryCount = entryCount,
                ItemCount = itemCount,
                ManualBackup = manualBackup,
                Star = false
            };

            var result = CloudManager.WebProxy.SaveBackupHistory(backupInfo, protectedData);

            // Retries the save exactly once, without running the clean-up again.
            if (result == RDMOSaveBackupResult.Failure && !tokenRefreshed && CloudManager.EnsureLogged())
                result = CloudManager.WebProxy.SaveBackupHistory(backupInfo, protectedData);

            return result;
        }

        public static void CleanBackups(BaseConnectionDataSource dataSource)
        {
            var history = GetBackupHistory(dataSource.OnlineBackupDataSourceName);

            if (ArrayUtils.IsNullOrEmpty(history))
                return;

            // Only the first entry of the history is examined to decide whether older-format
            // entries exist.
            var backup = CloudManager.WebProxy.RestoreBackupHistory(dataSource.OnlineBackupDataSourceName, history[0].ID);

            if (ArrayUtils.IsNullOrEmpty(backup))
                return;

            // A null result means the entry is not in the older format, so no clean-up is offered.
            var data = Managers.EncryptionManager.DecryptBasic(backup, BACKUP_KEY);

            if (data == null)
                return;

            using (var msCompressed = new MemoryStream(data))
            {
                msCompressed.Position = 0;

                using (var uncompressedStream = msCompressed.GetUncompressedGZipStream())
                {
                    var uncompressedConnectionsData = uncompressedStream.ToArray();

                    if (ArrayUtils.IsNullOrEmpty(uncompressedConnectionsData))
                        return;

                    // The prompt appears only when that entry decodes and decompresses to a
                    // non-empty payload.
                    var (cancel, action) = UIService.ShowSelectBackupCleanUpOption();

                    if (cancel)
                        throw new UserCancelConnectionException();

                    switch (action)
                    {
                        case BackupCleanUpOptions.DeleteAll:
                            // The task is not awaited, so the clean-up runs on a pool thread while
                            // Backup goes on to save; the history was read before the save, so the
                            // new entry is not in the list.
                            Task.Run(() => { RemoveAllBackups(dataSource, history); });
                            break;
                        case BackupCleanUpOptions.EraseEntries:
                            // The password is read here and passed as the target password for
                            // re-encryption.
                            Task.Run(() => { EraseBackupHistory(dataSource, history, BackupManager.GetBackupPassword(dataSource)); });
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Envelope that ProtectBackup serializes; both fields hold Base64 text, and
        /// DerivationParams travels with the ciphertext so the same key can be derived on restore.
        /// </summary>
        public class EncryptionResult
        {
            public string Data;
            public string DerivationParams;
        }

        /// <summary>
        /// ToRDMODeleteResult maps the service answer, and any answer mapped to Failure triggers
        /// one recursive retry, so at most two requests are made; .Result blocks until the service
        /// replies.
        /// </summary>
        public static RDMODeleteResult DeleteBackup(string dataSourceName, bool tokenRefreshed = false)
        {
            if (!CloudManager.EnsureLogged())
                return RDMODeleteResult.Failure;

            var result = CloudManager.WebProxy.DeleteBackup(dataSourceName).Result.ToRDMODeleteResult();

            if (result == RDMODeleteResult.Failure && !tokenRefreshed)
                return DeleteBackup(dataSourceName, true);

            return result;
        }

        /// <summary>
        /// Same single-retry pattern as DeleteBackup, for one history entry chosen by selectedId.
        /// </summary>
        public static RDMODeleteResult DeleteBackupHistory(string dataSourceName, int selectedId, bool tokenRefreshed = false)
        {
            if (!CloudManager.EnsureLogged())
                return RDMODeleteResult.Failure;

            var result = CloudManager.WebProxy.DeleteBackupHistory(dataSourceName, selectedId).Result.ToRDMODeleteResult();

            if (result == RDMODeleteResult.Failure && !tokenRefreshed)
                return DeleteBackupHistory(dataSourceName, selectedId, true);

            return result;
        }

        /// <summary>
        /// A null or empty list counts as a failed call and is requested once more; a second empty
        /// answer is returned as it is, and null is returned when the login check fails.
        /// </summary>
        public static string[] GetBackupDataSources(bool tokenRefreshed = false)
        {
            if (!CloudManager.EnsureLogged(true))
                return null;

            var result = CloudManager.WebProxy.GetBackupDataSources();

            if (ArrayUtils.IsNullOrEmpty(result) && !tokenRefreshed)
                return GetBackupDataSources(true);

            return result;
        }

        /// <summary>
        /// Returns an empty array rather than null when not logged, so callers such as CleanBackups
        /// can test emptiness only.
        /// </summary>
        public static RDMOBackupHistory[] GetBackupHistory(string dataSourceName, bool tokenRefreshed = false)
        {
            if (!CloudManager.EnsureLogged())
                return Array.Empty<RDMOBackupHistory>();

            var result = CloudManager.WebProxy.GetBackupHistory(dataSourceName);

            if (ArrayUtils.IsNullOrEmpty(result) && !tokenRefreshed)
                return GetBackupHistory(dataSourceName, true);

            return result;
        }

        /// <summary>
        /// Builds a new Argon2Parameters, derives a key from the UTF-8 bytes of pw, GZip-compresses
        /// the text, encrypts it, and serializes the parameters and ciphertext together as an
        /// EncryptionResult; UnProtectBackup reverses each step in the opposite order.
        /// </summary>
        public static byte[] ProtectBackup(string data, string pw)
        {
            var parameters = new Argon2Parameters();

            var key = Cryptography.Managed.DeriveKey(Encoding.UTF8.GetBytes(pw), parameters);

            var encryptedData = Cryptography.Managed.Encrypt(data.CompressString(CompressionUtilsMode.DotNetGZipStream), key);

            var result = new EncryptionResult
            {
                DerivationParams = Convert.ToBase64String(parameters.ToByteArray()),
                Data = Convert.ToBase64String(encryptedData)
            };

            return SerializationManager.SaveObjectToBytes(result);
        }

        /// <summary>
        /// Returns null when not logged; the final as cast also yields null if the payload does not
        /// deserialize to a Connection array.
        /// </summary>
        public static Connection[] Restore(string dataSourceName, int historyId, string masterKey, bool promptInvalidMasterKey = true)
        {
            if (!CloudManager.EnsureLogged())
                return null;

            var backup = CloudManager.WebProxy.RestoreBackupHistory(dataSourceName, historyId);
            var data = UnProtectBackup(backup, masterKey, promptInvalidMasterKey);
            return SerializationManager.LoadObjectFromBytes(data, typeof(Connection[])) as Connection[];
        }

        /// <summary>
        /// Same single-retry pattern as DeleteBackup.
        /// </summary>
        public static RDMOSaveBackupResult SaveBackupHistoryNote(string dataSourceName, int selectedId, string note, bool tokenRefreshed = false)
        {
            if (!CloudManager.EnsureLogged())
                return RDMOSaveBackupResult.Failure;

            var result = CloudManager.WebProxy.SaveBackupHistoryNote(dataSourceName, selectedId, note);

            if (result == RDMOSaveBackupResult.Failure && !tokenRefreshed)
                return SaveBackupHistoryNote(dataSourceName, selectedId, note, true);

            return result;
        }

        /// <summary>
        /// Unlike Backup, performs no login check and no retry.
        /// </summary>
        public static RDMOSaveBackupResult SaveBackupInfo(RDMOSaveBackupInfo backupInfo, byte[] protectedData)
        {
            var result = CloudManager.WebProxy.SaveBackupHistory(backupInfo, protectedData);
            return result;
        }

        /// <summary>
        /// Same single-retry pattern as DeleteBackup.
        /// </summary>
        public static RDMOSaveBackupResult StarBackupHistory(string dataSourceName, int selectedId, bool star, bool tokenRefreshed = false)
        {
            if (!CloudManager.EnsureLogged())
                return RDMOSaveBackupResult.Failure;

            var result = CloudManager.WebProxy.StarBackupHistory(dataSourceName, selectedId, star);

            if (result == RDMOSaveBackupResult.Failure && !tokenRefreshed)
                return StarBackupHistory(dataSourceName, selectedId, star, true);

            return result;
        }

        /// <summary>
        /// Returns null or empty input unchanged, the decompressed bytes for older-format data, and
        /// the decrypted payload otherwise; it returns null when decryption fails with prompting
        /// off, and an empty array when the envelope cannot be read or the user enters no key.
        /// </summary>
        public static byte[] UnProtectBackup(byte[] data, string masterKey, bool promptInvalidMasterKey = true)
        {
            if (ArrayUtils.IsNullOrEmpty(data))
                return data;

            //removing legacy obfuscation since new versions are properly encrypting backups
            var deobfuscatedData = Managers.EncryptionManager.DecryptBasic(data, BACKUP_KEY);
            if (null != deobfuscatedData)
            {
                using (var msCompressed = new MemoryStream(deobfuscatedData))
                {
                    msCompressed.Position = 0;
                    using (var uncompressedStream = msCompressed.GetUncompressedGZipStream())
                    {
                        return uncompressedStream.ToArray();
                    }
                }
            }

            // Repeats only after the user has typed a new master key in the catch block below.
            while (true)
            {
                var encryptionResult = (EncryptionResult)SerializationManager.LoadObjectFromBytes(data, typeof(EncryptionResult));

                if (encryptionResult == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToDecryptTheDataPleaseMakeSureYouAreUsingTheRightMasterkey);
                    return Array.Empty<byte>();
                }

                try
                {
                    var parameters = Argon2Parameters.FromByteArray(Convert.FromBase64String(encryptionResult.DerivationParams));

                    var key = Cryptography.Managed.DeriveKey(Encoding.UTF8.GetBytes(masterKey), parameters);

                    var decryptedData = Cryptography.Managed.Decrypt(Convert.FromBase64String(encryptionResult.Data), key);

                    return decryptedData.Decompress(CompressionUtilsMode.DotNetGZipStream);
                }
                catch
                {
                    // Any failure in the try block lands here: bad Base64, bad parameters, a wrong
                    // key, or data that cannot be decompressed.
                    if (!promptInvalidMasterKey)
                        return null;

                    UIManager.ShowErrorMessage(MsgResources.UnableToDecryptTheData);

                    // The new key replaces masterKey, and the loop tries decryption again with it.
                    masterKey = UIService.ShowLoginPassword(UIResources.gbDataSourceBackup, ConnectionManager.DataSource.ImageLarge, UIResources.lblMasterKey);

                    if (string.IsNullOrEmpty(masterKey))
                        return Array.Empty<byte>();
                }
            }
        }

        /// <summary>
        /// ConcurrencyFailure, InvalidRequest, NotFound, VersionInvalid and any unlisted value all
        /// become Failure, which makes DeleteBackup and DeleteBackupHistory retry once on them.
        /// </summary>
        private static RDMODeleteResult ToRDMODeleteResult(this SaveResult source)
        {
            switch (source)
            {
                case SaveResult.AccessDenied:
                    return RDMODeleteResult.AccessDenied;
                case SaveResult.AlreadyExist:
                    return RDMODeleteResult.AlreadyExist;
                case SaveResult.AuthFailure:
                    return RDMODeleteResult.AuthFailure;
                case SaveResult.Busy:
                    return RDMODeleteResult.Busy;
                case SaveResult.ConcurrencyFailure:
                    return RDMODeleteResult.Failure;
                case SaveResult.InvalidRequest:
                    return RDMODeleteResult.Failure;
                case SaveResult.NotFound:
                    return RDMODeleteResult.Failure;
                case SaveResult.OverReplicationQuota:
                    return RDMODeleteResult.OverReplicationQuota;
                case SaveResult.OverSizeLimit:
                    return RDMODeleteResult.OverSizeLimit;
                case SaveResult.OverStorageQuota:
                    return RDMODeleteResult.OverStorageQuota;
                case SaveResult.Success:
                    return RDMODeleteResult.Success;
                case SaveResult.VersionInvalid:
                    return RDMODeleteResult.Failure;
                default:
                    return RDMODeleteResult.Failure;
            }
        }

        /// <summary>
        /// Re-encrypts every history entry in place: it downloads the entry, unpacks it with the
        /// current backup password, packs it again with pw, and overwrites it on the service.
        /// </summary>
        private static void EraseBackupHistory(BaseConnectionDataSource dataSource, RDMOBackupHistory[] backupHistory, string pw)
        {
            var dataSourceName = dataSource.OnlineBackupDataSourceName;

            foreach (var backup in backupHistory)
            {
                var backupDetails = new RDMOUpdateBackupInfo()
                {
                    DataSourceName = dataSourceName,
                    ID = backup.ID,
                };

                // Older-format entries go through the DecryptBasic branch of UnProtectBackup, so
                // they need no password to be read.
                var uncompressedConnectionsData = UnProtectBackup(CloudManager.WebProxy.RestoreBackupHistory(dataSourceName, backup.ID), BackupManager.GetBackupPassword(dataSource));

                // The unpacked bytes are turned back into UTF-8 text because ProtectBackup takes a
                // string.
                var data = ProtectBackup(Encoding.UTF8.GetString(uncompressedConnectionsData), pw);

                // There is no try/catch, so an exception stops the loop and leaves the remaining
                // entries as they were.
                CloudManager.WebProxy.UpdateBackupHistory(backupDetails, data);
            }
        }

        /// <summary>
        /// Deletes each history entry one at a time; a failed entry is logged and the loop moves on
        /// to the next.
        /// </summary>
        private static void RemoveAllBackups(BaseConnectionDataSource dataSource, RDMOBackupHistory[] backupHistory)
        {
            var dataSourceName = dataSource.OnlineBackupDataSourceName;

            foreach (var backup in backupHistory)
            {
                try
                {
                    var result = CloudManager.WebProxy.DeleteBackupHistory(dataSourceName, backup.ID).Result;

                    // A non-success answer is turned into an exception so that the catch below
                    // logs it the same way as a transport error.
                    if (result != SaveResult.Success)
                        throw new InvalidOperationException(result.ToString());
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                }
            }
        }
    }
}
