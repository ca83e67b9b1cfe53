using System;
using System.Text;
using Daldevel.Cryptography;
using Daldevel.Cryptography.Argon2;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The third version of the shared passphrase: a random master key, kept encrypted with a key
    /// derived from the passphrase (Argon2id, with the parameters stored beside it). ProviderID
    /// names the key saved on this machine.
    /// </summary>
    public class SharedPasswordSecurityProviderConfigurationV3
    {
        public SharedPasswordSecurityProviderConfigurationV3()
        {
        }

        /// <summary>Null parameters take the default Argon2id costs with a new salt.</summary>
        public SharedPasswordSecurityProviderConfigurationV3(string passphrase, bool isLocalMachine, Argon2Parameters parameters)
        {
            parameters ??= new Argon2Parameters();
            this.ProviderID = Guid.NewGuid();
            this.IsLocalMachine = isLocalMachine;
            this.DerivationParameters = Convert.ToBase64String(parameters.ToByteArray());

            var masterkey = Managed.GenerateKey(32);
            this.EncryptedMasterkey = Convert.ToBase64String(Managed.Encrypt(masterkey, DeriveKey(passphrase)));
        }

        public string DerivationParameters { get; set; }

        public string EncryptedMasterkey { get; set; }

        public bool IsLocalMachine { get; set; }

        public Guid ProviderID { get; set; }

        /// <summary>The key the passphrase gives with these parameters.</summary>
        public byte[] DeriveKey(string passphrase)
        {
            return Managed.DeriveKey(Encoding.UTF8.GetBytes(passphrase ?? string.Empty), Argon2Parameters.FromByteArray(Convert.FromBase64String(this.DerivationParameters)));
        }
    }
}
