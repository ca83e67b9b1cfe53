using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using KeeperSecurity.Vault;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Loads a Keeper vault through the front end's sign-in window and lists its records for the
    /// credential entries.
    /// </summary>
    public static partial class KeeperManager
    {
        // The protection that guards Keeper's stored device configuration; the key is the one
        // KeeperJsonConfigurationLoader uses.
        private const string ProtectionName = "aes-v2";
        private const string EncryptionKey = "<ENCRYPTION_KEY_PLACEHOLDER>";

        /// <summary>
        /// Signs in and loads the vault. A cancelled sign-in throws UserCancelConnectionException;
        /// a failed one throws its error.
        /// </summary>
        public static (VaultOnline vault, IKeeperRecord[] records) GetAccounts(KeeperLoginType loginType, string username, string password, bool useAlternatePassword, Connection connection)
        {
            var (result, vault, exception) = Kernel.UIService.ShowKeeperResolving(loginType, ProtectionName, EncryptionKey, username, password, useAlternatePassword, connection);
            if (exception != null)
                throw exception;

            if (result != DialogResult.OK || vault == null)
                throw new UserCancelConnectionException();

            return (vault, GetRecords(vault));
        }

        /// <summary>
        /// Password records and typed records, each with the folder that holds it (the root when
        /// none does).
        /// </summary>
        public static IKeeperRecord[] GetRecords(VaultOnline vault)
        {
            var records = new List<IKeeperRecord>();
            foreach (var item in vault.KeeperRecords)
            {
                IKeeperRecord record = item switch
                {
                    PasswordRecord passwordRecord => new KeeperPasswordRecord(passwordRecord),
                    TypedRecord typedRecord => new KeeperLoginRecord(typedRecord),
                    _ => null,
                };

                if (record == null)
                    continue;

                record.Folder = vault.Folders.FirstOrDefault(f => f.Records.Contains(record.Uid)) ?? vault.RootFolder;
                records.Add(record);
            }

            return records.ToArray();
        }

        /// <summary>
        /// The front end's name of the SDK's data key share channel (matched by name; the first
        /// channel when the SDK names one this version doesn't know).
        /// </summary>
        public static KeeperDataKeyShareChannel ConvertDataKeyShareChannel(KeeperSecurity.Authentication.DataKeyShareChannel channel)
        {
            return Enum.IsDefined(typeof(KeeperDataKeyShareChannel), channel.ToString()) ? Enum.Parse<KeeperDataKeyShareChannel>(channel.ToString()) : default;
        }

        /// <summary>
        /// The front end's name of the SDK's device approval channel (matched by name, as above).
        /// </summary>
        public static KeeperDeviceApprovalChannel ConvertDeviceApprovalChannel(KeeperSecurity.Authentication.DeviceApprovalChannel channel)
        {
            return Enum.IsDefined(typeof(KeeperDeviceApprovalChannel), channel.ToString()) ? Enum.Parse<KeeperDeviceApprovalChannel>(channel.ToString()) : default;
        }

        /// <summary>
        /// Clears the Keeper vault cache. This version keeps no vault between sign-ins (GetAccounts
        /// signs in and loads the vault each time), so there is nothing to remove.
        /// </summary>
        public static void ClearCache()
        {
        }

        /// <summary>
        /// Tells Keeper that the record was opened. A failure is only logged: the credential is
        /// already resolved.
        /// </summary>
        public static void AuditLogRecordOpen(VaultOnline vault, string recordUid)
        {
            try
            {
                vault.AuditLogRecordOpen(recordUid).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }
    }
}
