using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's encryption, reached through BusinessManager.EncryptionService: the
    /// passphrase-based ciphers of EncryptionManager.
    /// </summary>
    public class BusinessEncryptionService
    {
        public string CreateHash(string value) => EncryptionManager.CreateHash(value);

        public string DecryptBasic(string cipherText, string passPhrase) => EncryptionManager.DecryptBasic(cipherText, passPhrase);

        public string DecryptWithSalt(string cipherText, string passPhrase, string saltValue) => EncryptionManager.DecryptWithSalt(cipherText, passPhrase, saltValue);

        public byte[] DecryptWithSalt(byte[] cipherText, string passPhrase, string saltValue) => EncryptionManager.DecryptWithSalt(cipherText, passPhrase, saltValue);

        public byte[] GenerateKey() => EncryptionManager.GenerateKey();

        public string EncryptBasic(string plainText, string passPhrase) => EncryptionManager.EncryptBasic(plainText, passPhrase);

        public string EncryptWithSalt(string plainText, string passPhrase, string saltValue) => EncryptionManager.EncryptWithSalt(plainText, passPhrase, saltValue);

        public byte[] EncryptWithSalt(byte[] plainText, string passPhrase, string saltValue) => EncryptionManager.EncryptWithSalt(plainText, passPhrase, saltValue);
    }
}
