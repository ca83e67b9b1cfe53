using System;
using System.Text;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How the master-key providers (certificate V2, shared passphrase V3, key file) encrypt an entry: the entry's
    /// XML under the master key, bound to the entry's ID; a value that doesn't decrypt is returned
    /// as it is.
    /// </summary>
    internal static class MasterkeyCipher
    {
        internal static string Decrypt(byte[] masterkey, Guid connectionID, string value)
        {
            try
            {
                return Encoding.UTF8.GetString(Managed.Decrypt(Convert.FromBase64String(value), masterkey, Encoding.UTF8.GetBytes(connectionID.ToString())));
            }
            catch
            {
                return value;
            }
        }

        internal static string Encrypt(byte[] masterkey, Connection connection)
        {
            var connectionString = SerializationManager.SaveObjectToString(connection);
            return Convert.ToBase64String(Managed.Encrypt(Encoding.UTF8.GetBytes(connectionString), masterkey, Encoding.UTF8.GetBytes(connection.ID.ToString())));
        }
    }
}
