using System.IO;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The unsafe encryption service Kernel hands out: hashes, salted and basic encryption, done by
    /// EncryptionManager. Obfuscating is its basic encryption, as ConnectionOverrideSaver's obfuscated strings are.
    /// </summary>
    public class UnsafeEncryptionService : IUnsafeEncryptionService
    {
        public string ServiceName => "UnsafeEncryptionService";

        public string CalculateMD5(byte[] image) => EncryptionManager.CalculateMD5(image);

        public string CalculateMD5(string value) => EncryptionManager.CalculateMD5(value);

        public string CreateHash(string value) => EncryptionManager.CreateHash(value);

        public byte[] Deobfuscate(byte[] data, string passPhrase) => EncryptionManager.DecryptBasic(data, passPhrase);

        public string Deobfuscate(string cipherText, string passPhrase) => EncryptionManager.DecryptBasic(cipherText, passPhrase);

        public string DecryptWithSalt(string cipherText, string passPhrase, string saltValue) => EncryptionManager.DecryptWithSalt(cipherText, passPhrase, saltValue);

        public byte[] DecryptWithSalt(byte[] cipherText, string passPhrase, string saltValue) => EncryptionManager.DecryptWithSalt(cipherText, passPhrase, saltValue);

        public byte[] GenerateKey() => EncryptionManager.GenerateKey();

        public string Obfuscate(string plainText, string passPhrase) => EncryptionManager.EncryptBasic(plainText, passPhrase);

        public Stream Obfuscate(Stream plainText, string passPhrase) => EncryptionManager.EncryptBasic(plainText, passPhrase);

        public string EncryptWithSalt(string plainText, string passPhrase, string saltValue) => EncryptionManager.EncryptWithSalt(plainText, passPhrase, saltValue);

        public byte[] EncryptWithSalt(byte[] plainText, string passPhrase, string saltValue) => EncryptionManager.EncryptWithSalt(plainText, passPhrase, saltValue);

        public T LoadObjectFromEncryptedFile<T>(string fileName, bool createAnInstanceIfNotExists, string machineName = null) => EncryptionManager.LoadObjectFromEncryptedFile<T>(fileName, createAnInstanceIfNotExists, machineName);
    }
}
