// Stand-in for the maker's crypto library (not to be had): its PKCS#12 part, over .NET's System.Security.Cryptography.Pkcs.
// A PFX is parsed into its safe bags (keys and certificates), and built from bags gathered into safe contents, each
// encrypted with the chosen cipher or left plain, then sealed with a MAC under the password (none without one).
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.Picky
{
    public enum SafeBagKind
    {
        Unknown,
        Key,
        Cert,
    }

    public enum Pbes1Cipher
    {
        Sha1AndTripleDes,
    }

    public enum Pbes2Cipher
    {
        Aes256,
    }

    public enum Pkcs12HashAlgorithm
    {
        Sha256,
    }

    /// <summary>A certificate (its DER form).</summary>
    public class Cert : IDisposable
    {
        internal Cert(X509Certificate2 certificate) => Certificate = certificate;

        public X509Certificate2 Certificate { get; }

        public static Cert FromDer(byte[] der) => new Cert(X509CertificateLoader.LoadCertificate(der));

        public byte[] ToDer() => Certificate.RawData;

        public void Dispose() => Certificate.Dispose();
    }

    /// <summary>The password a PFX is read or written with (none: plain contents and no MAC).</summary>
    public class Pkcs12CryptoContext : IDisposable
    {
        private Pkcs12CryptoContext(string password) => Password = password;

        public string Password { get; }

        public static Pkcs12CryptoContext NoPassword() => new Pkcs12CryptoContext(null);

        public static Pkcs12CryptoContext WithPassword(string password) => new Pkcs12CryptoContext(password);

        public void Dispose()
        {
        }
    }

    public class Pkcs12ParsingParams : IDisposable
    {
        /// <summary>Contents that can't be decrypted are skipped instead of failing the parse.</summary>
        public bool SkipDecryptionErrors { get; set; }

        /// <summary>The MAC isn't checked.</summary>
        public bool SkipMacValidation { get; set; }

        public static Pkcs12ParsingParams New() => new Pkcs12ParsingParams();

        public void Dispose()
        {
        }
    }

    /// <summary>The cipher the key bags and encrypted contents are written with.</summary>
    public class Pkcs12Encryption : IDisposable
    {
        private Pkcs12Encryption(PbeParameters parameters) => Parameters = parameters;

        public PbeParameters Parameters { get; }

        public static Pkcs12Encryption NewPbes1(Pbes1Cipher cipher) => new Pkcs12Encryption(new PbeParameters(PbeEncryptionAlgorithm.TripleDes3KeyPkcs12, HashAlgorithmName.SHA1, 2048));

        public static Pkcs12Encryption NewPbes2(Pbes2Cipher cipher, Pkcs12HashAlgorithm hashAlgorithm) => new Pkcs12Encryption(new PbeParameters(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 2048));

        public void Dispose()
        {
        }
    }

    public class Pkcs12Attribute : IDisposable
    {
        private Pkcs12Attribute(AsnEncodedData value) => Value = value;

        public AsnEncodedData Value { get; }

        public static Pkcs12Attribute NewLocalKeyId(byte[] keyId) => new Pkcs12Attribute(new Pkcs9LocalKeyId(keyId));

        public void Dispose()
        {
        }
    }

    /// <summary>One bag of a PFX: a private key or a certificate.</summary>
    public class SafeBag : IDisposable
    {
        private SafeBag(Pkcs12SafeBag bag, SafeBagKind kind, PrivateKey privateKey, Cert certificate)
        {
            Bag = bag;
            Kind = kind;
            PrivateKey = privateKey;
            Certificate = certificate;
        }

        internal Pkcs12SafeBag Bag { get; }

        public SafeBagKind Kind { get; }

        public PrivateKey PrivateKey { get; }

        public Cert Certificate { get; }

        /// <summary>The key, encrypted with the context's password (a plain key bag without one).</summary>
        public static SafeBag NewEncryptedKey(PrivateKey privateKey, Pkcs12Encryption encryption, Pkcs12CryptoContext context)
        {
            Pkcs12SafeBag bag = context.Password is null
                ? new Pkcs12KeyBag(privateKey.Key.ExportPkcs8PrivateKey())
                : new Pkcs12ShroudedKeyBag(privateKey.Key.ExportEncryptedPkcs8PrivateKey(context.Password, encryption.Parameters));
            return new SafeBag(bag, SafeBagKind.Key, privateKey, null);
        }

        public static SafeBag NewCertificate(Cert certificate)
        {
            // an X.509 certificate bag holds the certificate's DER as an OCTET STRING
            var value = new AsnWriter(AsnEncodingRules.DER);
            value.WriteOctetString(certificate.ToDer());
            return new SafeBag(new Pkcs12CertBag(new Oid("1.2.840.113549.1.9.22.1"), value.Encode()), SafeBagKind.Cert, null, certificate);
        }

        internal static SafeBag FromBag(Pkcs12SafeBag bag, string password) => bag switch
        {
            Pkcs12CertBag cert when cert.IsX509Certificate => new SafeBag(bag, SafeBagKind.Cert, null, new Cert(cert.GetCertificate())),
            Pkcs12ShroudedKeyBag key => new SafeBag(bag, SafeBagKind.Key, ImportKey(algorithm => algorithm.ImportEncryptedPkcs8PrivateKey(password, key.EncryptedPkcs8PrivateKey.Span, out _)), null),
            Pkcs12KeyBag key => new SafeBag(bag, SafeBagKind.Key, ImportKey(algorithm => algorithm.ImportPkcs8PrivateKey(key.Pkcs8PrivateKey.Span, out _)), null),
            _ => new SafeBag(bag, SafeBagKind.Unknown, null, null),
        };

        public void AddAttribute(Pkcs12Attribute attribute) => Bag.Attributes.Add(attribute.Value);

        /// <summary>Releases the bag; its key and certificate stay with whoever took them.</summary>
        public void Dispose()
        {
        }

        private static PrivateKey ImportKey(Action<AsymmetricAlgorithm> import)
        {
            foreach (AsymmetricAlgorithm algorithm in new AsymmetricAlgorithm[] { RSA.Create(), ECDsa.Create() })
            {
                try
                {
                    import(algorithm);
                    return new PrivateKey(algorithm);
                }
                catch (CryptographicException)
                {
                    algorithm.Dispose();
                }
            }

            throw new CryptographicException("The private key is neither RSA nor EC.");
        }
    }

    /// <summary>Hands out a PFX's bags one by one; null after the last.</summary>
    public class SafeBagIterator : IDisposable
    {
        private readonly IEnumerator<SafeBag> bags;

        internal SafeBagIterator(IEnumerable<SafeBag> bags) => this.bags = bags.GetEnumerator();

        public SafeBag Next() => bags.MoveNext() ? bags.Current : null;

        public void Dispose() => bags.Dispose();
    }

    public class Pfx : IDisposable
    {
        private readonly byte[] der;
        private readonly List<SafeBag> bags;

        private Pfx(byte[] der, List<SafeBag> bags)
        {
            this.der = der;
            this.bags = bags;
        }

        public static Pfx FromDer(byte[] der, Pkcs12CryptoContext context, Pkcs12ParsingParams parsingParams)
        {
            var info = Pkcs12Info.Decode(der, out _);
            if (info.IntegrityMode == Pkcs12IntegrityMode.Password && !parsingParams.SkipMacValidation && !info.VerifyMac(context.Password))
            {
                throw new CryptographicException("The PFX's MAC doesn't match the password.");
            }

            var bags = new List<SafeBag>();
            foreach (var contents in info.AuthenticatedSafe)
            {
                if (contents.ConfidentialityMode == Pkcs12ConfidentialityMode.Password)
                {
                    try
                    {
                        contents.Decrypt(context.Password);
                    }
                    catch (CryptographicException) when (parsingParams.SkipDecryptionErrors)
                    {
                        continue;
                    }
                }

                foreach (var bag in contents.GetBags())
                {
                    try
                    {
                        bags.Add(SafeBag.FromBag(bag, context.Password));
                    }
                    catch (CryptographicException) when (parsingParams.SkipDecryptionErrors)
                    {
                    }
                }
            }

            return new Pfx(der, bags);
        }

        public SafeBagIterator SafeBags() => new SafeBagIterator(bags);

        public byte[] ToDer() => der;

        public void Dispose()
        {
        }

        internal static Pfx Built(byte[] der) => new Pfx(der, new List<SafeBag>());
    }

    /// <summary>Gathers bags into the current safe contents; each contents is closed encrypted or plain.</summary>
    public class PfxBuilder : IDisposable
    {
        private readonly Pkcs12CryptoContext context;
        private readonly Pkcs12Builder builder = new Pkcs12Builder();
        private Pkcs12SafeContents current = new Pkcs12SafeContents();

        private PfxBuilder(Pkcs12CryptoContext context) => this.context = context;

        public static PfxBuilder Init(Pkcs12CryptoContext context) => new PfxBuilder(context);

        public void AddSafeBagToCurrentSafeContents(SafeBag safeBag) => current.AddSafeBag(safeBag.Bag);

        /// <summary>Closes the current contents, encrypted under the password (plain without one).</summary>
        public void MarkEncryptedSafeContentsAsReady(Pkcs12Encryption encryption)
        {
            if (context.Password is null)
            {
                builder.AddSafeContentsUnencrypted(current);
            }
            else
            {
                builder.AddSafeContentsEncrypted(current, context.Password, encryption.Parameters);
            }

            current = new Pkcs12SafeContents();
        }

        public void MarkSafeContentsAsReady()
        {
            if (current.GetBags().Any())
            {
                builder.AddSafeContentsUnencrypted(current);
            }

            current = new Pkcs12SafeContents();
        }

        public Pfx Build()
        {
            if (context.Password is null)
            {
                builder.SealWithoutIntegrity();
            }
            else
            {
                builder.SealWithMac(context.Password, HashAlgorithmName.SHA256, 2048);
            }

            return Pfx.Built(builder.Encode());
        }

        public void Dispose()
        {
        }
    }
}
