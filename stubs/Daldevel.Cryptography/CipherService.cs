// Stand-in for the maker's cryptography library: text encrypted with a text key, as Base64.
using System.Text;

namespace Daldevel.Cryptography
{
    /// <summary>
    /// Encrypts text with a key given as text (see Managed for the format); Decrypt gives null for text that isn't
    /// cipher text for that key.
    /// </summary>
    public static class CipherService
    {
        public static string Encrypt(string plainText, string key) => plainText.EncryptWithKeyAsBase64String(Encoding.UTF8.GetBytes(key));

        public static string Decrypt(string cipherText, string key) => cipherText.DecryptWithKeyAsUtf8String(Encoding.UTF8.GetBytes(key));
    }
}
