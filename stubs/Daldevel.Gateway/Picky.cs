// Stand-in for the maker's crypto library: PEM documents and the private keys they hold.
using System.Security.Cryptography;

namespace Daldevel.Picky
{
    /// <summary>A PEM document: its label and the DER bytes between its BEGIN and END lines.</summary>
    public class Pem
    {
        public Pem(string label, byte[] data)
        {
            Label = label;
            Data = data;
        }

        public string Label { get; }

        public byte[] Data { get; }

        public static Pem Parse(string text)
        {
            var fields = PemEncoding.Find(text);
            return new Pem(text[fields.Label], Convert.FromBase64String(text[fields.Base64Data]));
        }

        public override string ToString() => new string(PemEncoding.Write(Label, Data));
    }

    /// <summary>An RSA or EC private key that signs tokens.</summary>
    public class PrivateKey
    {
        private PrivateKey(AsymmetricAlgorithm key) => Key = key;

        public AsymmetricAlgorithm Key { get; }

        /// <summary>Reads a PKCS#8, PKCS#1 RSA or SEC1 EC private key.</summary>
        public static PrivateKey FromPem(Pem pem)
        {
            var pemText = pem.ToString();
            if (pem.Label.Contains("EC"))
            {
                var ec = ECDsa.Create();
                ec.ImportFromPem(pemText);
                return new PrivateKey(ec);
            }

            try
            {
                var rsa = RSA.Create();
                rsa.ImportFromPem(pemText);
                return new PrivateKey(rsa);
            }
            catch (CryptographicException)
            {
                var ec = ECDsa.Create();
                ec.ImportFromPem(pemText);
                return new PrivateKey(ec);
            }
        }
    }
}
