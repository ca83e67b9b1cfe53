using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The SQL Server data source's users: custom (database) logins whose password hash the data source
    /// checks and upgrades to DefaultUserEntityPasswordFormat, which DatabaseVersionInit sets from the
    /// database version.
    /// </summary>
    public class SQLServerSecuritySubDataSource : DatabaseSecuritySubDataSource
    {
        private const string HashAlgorithmName = "SHA256";

        public UserEntityPasswordFormat DefaultUserEntityPasswordFormat { get; set; } = UserEntityPasswordFormat.Hashed;

        /// <summary>
        /// Checks the password against the user's stored hash in its format. The IdentityV1/V2 formats
        /// are PBKDF2 hashes (marker byte 0: HMAC-SHA1, 1000 iterations, 16-byte salt; marker 1: the
        /// algorithm, iteration count and salt length stored in the hash).
        /// </summary>
        public static bool ValidateUserPassword(UserLoginData user, System.Security.SecureString securePassword, string userName = null)
        {
            var password = securePassword?.FromSecureString();
            if (user == null || password == null || user.PasswordHash == null)
                return false;

            switch (user.PasswordFormat)
            {
                case UserEntityPasswordFormat.Unhashed:
                    return user.PasswordHash == password;
                case UserEntityPasswordFormat.Hashed:
                    return user.PasswordHash == EncryptionManager.HashPassword(password, user.Salt, HashAlgorithmName);
                case UserEntityPasswordFormat.HashedWithUserNamePostfix:
                    return user.PasswordHash == EncryptionManager.HashPassword(password + userName, user.Salt, HashAlgorithmName);
                default:
                    return VerifyIdentityHash(user.PasswordHash, password);
            }
        }

        /// <summary>Stores a new hash of the password in DefaultUserEntityPasswordFormat.</summary>
        public void SavePassword(UserEntity user, string password, IDbTransaction dbTransaction)
        {
            var salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
            var format = this.DefaultUserEntityPasswordFormat;
            var hash = format switch
            {
                UserEntityPasswordFormat.Unhashed => password,
                UserEntityPasswordFormat.HashedWithUserNamePostfix => EncryptionManager.HashPassword(password + user.UserSecurity?.Name, salt, HashAlgorithmName),
                _ => EncryptionManager.HashPassword(password, salt, HashAlgorithmName),
            };
            if (format is UserEntityPasswordFormat.IdentityV1 or UserEntityPasswordFormat.IdentityV2)
                format = UserEntityPasswordFormat.Hashed;

            var dataSource = (DatabaseConnectionDataSource)this.Parent;
            dataSource.ExecuteNonQuery(
                $"UPDATE {dataSource.SQLTablePrefix}UserAccount SET PasswordHash = @PasswordHash, Salt = @Salt, PasswordFormat = @PasswordFormat WHERE ID = @ID",
                dbTransaction,
                new[]
                {
                    dataSource.CreateParameter("@PasswordHash", hash),
                    dataSource.CreateParameter("@Salt", salt),
                    dataSource.CreateParameter("@PasswordFormat", (int)format),
                    dataSource.CreateParameter("@ID", dataSource.GetGuidDBValue(user.ID)),
                });
            if (user.UserAccount != null)
                user.UserAccount.PasswordFormat = format;
        }

        private static bool VerifyIdentityHash(string storedHash, string password)
        {
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(storedHash);
            }
            catch (FormatException)
            {
                return false;
            }

            if (bytes.Length == 49 && bytes[0] == 0)
                return Matches(bytes.Skip(17).ToArray(), password, bytes.Skip(1).Take(16).ToArray(), HashAlgorithmNameFor(0), 1000);

            if (bytes.Length < 13 || bytes[0] != 1)
                return false;
            var prf = ReadNetworkOrder(bytes, 1);
            var iterations = ReadNetworkOrder(bytes, 5);
            var saltLength = ReadNetworkOrder(bytes, 9);
            if (saltLength < 16 || bytes.Length <= 13 + saltLength)
                return false;
            return Matches(bytes.Skip(13 + saltLength).ToArray(), password, bytes.Skip(13).Take(saltLength).ToArray(), HashAlgorithmNameFor(prf), iterations);
        }

        private static bool Matches(byte[] expected, string password, byte[] salt, System.Security.Cryptography.HashAlgorithmName algorithm, int iterations)
        {
            var actual = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, iterations, algorithm, expected.Length);
            return CryptographicOperations.FixedTimeEquals(actual, expected);
        }

        private static System.Security.Cryptography.HashAlgorithmName HashAlgorithmNameFor(int prf) => prf switch
        {
            1 => System.Security.Cryptography.HashAlgorithmName.SHA256,
            2 => System.Security.Cryptography.HashAlgorithmName.SHA512,
            _ => System.Security.Cryptography.HashAlgorithmName.SHA1,
        };

        private static int ReadNetworkOrder(byte[] bytes, int offset) => (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
    }
}
