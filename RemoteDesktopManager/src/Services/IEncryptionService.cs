/*
 * Service contract for MD5 and other hashing, key generation, and passphrase-based encryption and
 * decryption, with or without a salt, over strings, byte arrays and streams, plus loading a typed
 * object from an encrypted file.
 */
using System.IO;
using System.Security.Cryptography;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IEncryptionService : IService
    {
        string CalculateMD5(byte[] image);
        string CalculateMD5(string value);
        string CreateHash(string value);
        byte[] DecryptBasic(byte[] data, string passPhrase);
        string DecryptBasic(string cipherText, string passPhrase);
        string DecryptWithSalt(string cipherText, string passPhrase, string saltValue);
        byte[] DecryptWithSalt(byte[] cipherText, string passPhrase, string saltValue);
        byte[] GenerateKey();
        string EncryptBasic(string plainText, string passPhrase);
        /// <summary>
        /// The Stream overload returns a new Stream instead of writing into one the caller
        /// supplies.
        /// </summary>
        Stream EncryptBasic(Stream plainText, string passPhrase);
        string EncryptWithSalt(string plainText, string passPhrase, string saltValue);
        byte[] EncryptWithSalt(byte[] plainText, string passPhrase, string saltValue);
        /// <summary>
        /// The machineName parameter is optional and defaults to null.
        /// </summary>
        T LoadObjectFromEncryptedFile<T>(string fileName, bool createAnInstanceIfNotExists, string machineName = null);
    }
}
