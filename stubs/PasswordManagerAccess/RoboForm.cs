// Stand-in for PasswordManagerAccess.RoboForm (not served by NuGet): the RoboForm vault and its
// accounts. RoboForm's service can't be reached from here: opening the vault fails as not reachable.
using System;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.RoboForm
{
    /// <summary>Asks the user for the second factor while signing in.</summary>
    public abstract class Ui
    {
        public abstract SecondFactorPassword ProvideSecondFactorPassword(string kind);

        public class SecondFactorPassword
        {
            public SecondFactorPassword(string password, bool rememberDevice)
            {
                Password = password;
                RememberDevice = rememberDevice;
            }

            public string Password { get; }

            public bool RememberDevice { get; }
        }
    }

    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();

        public static Vault Open(string username, string password, string deviceId, Ui ui)
        {
            throw Service.NotReachable("RoboForm");
        }

        /// <summary>A new device id: "B" and 32 random hexadecimal digits.</summary>
        public static string GenerateRandomDeviceId()
        {
            return "B" + Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }
    }

    public class Account
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public string Url { get; set; }

        public string GuessedUsername { get; set; }

        public string GuessedPassword { get; set; }

        public Field[] Fields { get; set; } = Array.Empty<Field>();
    }

    /// <summary>A named value of an account; the default one has no name.</summary>
    public readonly struct Field
    {
        public Field(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
