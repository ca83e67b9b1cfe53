// Stand-in for the maker's crypto library: PEM documents and the private keys they hold (its PKCS#12 part is in
// PickyPkcs12.cs).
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

        public string ToRepr() => ToString();

        public byte[] ToData() => Data;
    }

    /// <summary>The PEM documents of a text, in order.</summary>
    public class PemCollection : List<Pem>
    {
    }

    /// <summary>Reads every PEM document of a text.</summary>
    public class PemReader
    {
        private readonly TextReader reader;

        public PemReader(TextReader reader) => this.reader = reader;

        public PemCollection Read()
        {
            var text = reader.ReadToEnd();
            var pems = new PemCollection();
            while (PemEncoding.TryFind(text, out var fields))
            {
                pems.Add(new Pem(text[fields.Label], Convert.FromBase64String(text[fields.Base64Data])));
                text = text[fields.Location.End..];
            }

            if (pems.Count == 0)
            {
                throw new FormatException("No PEM document found.");
            }

            return pems;
        }
    }

    /// <summary>An RSA or EC private key that signs tokens.</summary>
    public class PrivateKey : IDisposable
    {
        internal PrivateKey(AsymmetricAlgorithm key) => Key = key;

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

        /// <summary>The key as a PKCS#8 "PRIVATE KEY" document.</summary>
        public Pem ToPem() => new Pem("PRIVATE KEY", Key.ExportPkcs8PrivateKey());

        public void Dispose() => Key.Dispose();
    }
}
