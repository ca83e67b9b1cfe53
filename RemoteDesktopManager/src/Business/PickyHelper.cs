/*
 * Wraps the Picky certificate library for parsing DER, PEM, PFX and private keys; each Try variant
 * logs at debug level and returns false instead of throwing. The PFX export path opens the input
 * with its password, splits it into certificates and a key with Decompose, and rebuilds a new PFX
 * with Recompose under the chosen encryption and export password, then returns or writes its DER.
 * IntoX509Certificate2Collection uses the same split and rebuild to load a .NET certificate
 * collection. The methods that build the certificate list and key also dispose them in finally
 * blocks.
 */
using Daldevel.Picky;
using Daldevel.RemoteDesktopManager.Managers;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class PickyHelper
    {
        /// <summary>
        /// Walks the safe bags in order: certificate bags are appended in file order, and each key
        /// bag overwrites privateKey, so only the last key survives; other bag kinds are ignored.
        /// Each bag is disposed once read.
        /// </summary>
        internal static void Decompose(this Pfx pfx, List<Cert> certificates, ref PrivateKey privateKey)
        {
            using var safeBags = pfx.SafeBags();
            // Next returns null once the bags are exhausted, which ends the loop.
            var safeBag = safeBags.Next();

            while (safeBag is not null)
            {
                switch (safeBag.Kind)
                {
                    case SafeBagKind.Key:
                        privateKey = safeBag.PrivateKey;
                        break;
                    case SafeBagKind.Cert:
                        certificates.Add(safeBag.Certificate);
                        break;
                }

                safeBag.Dispose();
                safeBag = safeBags.Next();
            }
        }

        /// <summary>
        /// Defaults to the AES256SHA256 choice, which ToPkcs12Encryption maps to PBES2 AES-256 with
        /// SHA-256.
        /// </summary>
        internal static bool ExportPfx(byte[] der, string? password, string path, string? exportPassword, bool exportAllCertificates)
            => ExportPfx(der, password, X509PfxEncryption.AES256SHA256, path, exportPassword, exportAllCertificates);

        /// <summary>
        /// Returns false if the rebuild fails or the write throws; write errors are logged silently
        /// and not rethrown.
        /// </summary>
        internal static bool ExportPfx(byte[] der, string? password, X509PfxEncryption encryption, string path, string? exportPassword, bool exportAllCertificates)
        {
            var pfxContent = ExportPfx(der, password, encryption, exportPassword, exportAllCertificates);
            if (pfxContent is null)
            {
                return false;
            }

            try
            {
                File.WriteAllBytes(path, pfxContent);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                return false;
            }
        }

        internal static byte[]? ExportPfx(byte[] der, string? password, X509PfxEncryption encryption, string? exportPassword, bool exportAllCertificates)
        {
            var certificates = new List<Cert>();
            PrivateKey? privateKey = null;

            try
            {
                // Both null and empty passwords open the input with the no-password context.
                using var ctx = string.IsNullOrEmpty(password) ? Pkcs12CryptoContext.NoPassword() : Pkcs12CryptoContext.WithPassword(password);
                using var parsingParams = Pkcs12ParsingParams.New();
                using var pfx = Pfx.FromDer(der, ctx, parsingParams);
                pfx.Decompose(certificates, ref privateKey);

                // Recompose logs its own failure, so this only returns null.
                if (!Recompose(certificates, privateKey, encryption, exportPassword, exportAllCertificates, out Pfx? newPfx))
                {
                    return null;
                }
                // Recompose returning true guarantees newPfx is set, and the using disposes it
                // after ToDer.
                using (newPfx)
                {
                    return newPfx.ToDer();
                }
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                return null;
            }
            finally
            {
                // Runs after serialization and also on failure, releasing every extracted
                // certificate and the key.
                certificates.ForEach(c => c.Dispose());
                privateKey?.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds with every certificate, PBES1 3DES-SHA1 and no password, then imports the DER
        /// into a .NET collection. privateKeyData is set before the rebuild, so it can stay filled
        /// even when this returns false with a null collection.
        /// </summary>
        internal static bool IntoX509Certificate2Collection(this Pfx pfx, out X509Certificate2Collection? x509Chain, out string? privateKeyData)
        {
            var certificates = new List<Cert>();
            PrivateKey? privateKey = null;
            privateKeyData = null;

            try
            {
                pfx.Decompose(certificates, ref privateKey);
                if (privateKey is not null)
                {
                    // Stores the key's PEM data bytes (the same bytes WriteToFile writes for DER)
                    // as base64; it stays null when no key bag exists.
                    privateKeyData = Convert.ToBase64String(privateKey.ToPem().ToData());
                }

                if (Recompose(certificates, privateKey, X509PfxEncryption.TripleDesSha1, null, true, out Pfx? newPfx))
                {
                    using (newPfx)
                    {
                        x509Chain = new();
                        // A null password matches the no-password rebuild; EphemeralKeySet keeps
                        // the imported keys from being persisted, and Exportable lets them be
                        // exported again.
                        x509Chain.Import(newPfx.ToDer(), (string?)null, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.EphemeralKeySet);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
            finally
            {
                certificates.ForEach(c => c?.Dispose());
                privateKey?.Dispose();
            }

            x509Chain = null;
            return false;
        }

        /// <summary>
        /// Returns the last certificate in collection order, or null for an empty collection.
        /// </summary>
        internal static X509Certificate2? LeafCertificate(this X509Certificate2Collection chain) => chain.Count == 0 ? null : chain[^1];

        internal static Cert ParseDer(byte[] der) => Cert.FromDer(der);

        internal static PemCollection ParsePem(StreamReader reader)
        {
            var pemReader = new PemReader(reader);
            return pemReader.Read();
        }

        internal static Pfx ParsePfx(byte[] der, bool validate = false, string? password = null)
        {
            using var ctx = Pkcs12ParsingParams.New();
            // With validate false, decryption errors and MAC checks are skipped, so the parse is
            // lenient.
            ctx.SkipDecryptionErrors = !validate;
            ctx.SkipMacValidation = !validate;
            // Only null selects the no-password context; an empty string is passed on as a
            // password, unlike ExportPfx.
            return Pfx.FromDer(der, password == null ? Pkcs12CryptoContext.NoPassword() : Pkcs12CryptoContext.WithPassword(password), ctx);
        }

        internal static PrivateKey ParsePrivateKey(Pem pem) => PrivateKey.FromPem(pem);

        /// <summary>
        /// Recompose Pfx out of keys and certificates
        /// Use this method to build chain
        /// </summary>
        /// <param name="exportAllCertificates">When set, exports all certificate in the chain into the Pfx file. When not set, only exports the leaf certificate</param>
        internal static bool Recompose(List<Cert> certificates, PrivateKey? privateKey, X509PfxEncryption encryption, string? password, bool exportAllCertificates, out Pfx? pfx)
        {
            // Null or empty password gives a no-password context, used both to encrypt the key bag
            // and to initialise the builder.
            using var ctx = string.IsNullOrEmpty(password) ? Pkcs12CryptoContext.NoPassword() : Pkcs12CryptoContext.WithPassword(password);
            using var enc = encryption.ToPkcs12Encryption();
            using var pfxBuilder = PfxBuilder.Init(ctx);

            try
            {
                if (privateKey is not null)
                {
                    using var safeBag = SafeBag.NewEncryptedKey(privateKey, enc, ctx);
                    // GetBytes(1) yields four bytes; the first certificate below receives the same
                    // id, pairing it with this key.
                    using var attr1 = Pkcs12Attribute.NewLocalKeyId(BitConverter.GetBytes(1)); // https://serverfault.com/a/982884
                    safeBag.AddAttribute(attr1);
                    pfxBuilder.AddSafeBagToCurrentSafeContents(safeBag);
                }

                // Certificates keep their list order. With exportAllCertificates false the loop
                // stops after index 0: for three certificates and a key, only the key bag and
                // certificates[0] are written.
                for (int i = 0; i < certificates.Count; i++)
                {
                    using var safeBag = SafeBag.NewCertificate(certificates[i]);
                    if (i == 0 && privateKey is not null)
                    {
                        using var attr1 = Pkcs12Attribute.NewLocalKeyId(BitConverter.GetBytes(1)); // https://serverfault.com/a/982884
                        safeBag.AddAttribute(attr1);
                    }

                    pfxBuilder.AddSafeBagToCurrentSafeContents(safeBag);

                    if (i == 0 && !exportAllCertificates)
                    {
                        break;
                    }
                }

                // Both are called after all bags are added and before Build.
                pfxBuilder.MarkEncryptedSafeContentsAsReady(enc);
                pfxBuilder.MarkSafeContentsAsReady();

                // The caller owns the returned Pfx; ctx, enc and the builder are disposed on both
                // success and failure.
                pfx = pfxBuilder.Build();
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                pfx = null;
                return false;
            }
        }

        /// <summary>
        /// Returns null for a null or empty path, a missing file, a zero-length file, or one above
        /// 5 MiB (5,242,880 bytes); errors raised by the final read reach the caller.
        /// </summary>
        internal static byte[]? SafeGetFileBytes(string? path)
        {
            // Restrict file size to reasonable certificate limits (max 5MB)
            const long MAX_FILE_SIZE = 5 * 1024 * 1024; // 5MB

            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                LogManager.LogSilentError("Empty file path or file does not exist");
                return null;
            }

            // Check file size to prevent DOS via large files
            var fileInfo = new FileInfo(path);
            if (fileInfo.Length < 1 || fileInfo.Length > MAX_FILE_SIZE)
            {
                LogManager.LogSilentError("File is empty or exceeds reasonable size");
                return null;
            }

            return File.ReadAllBytes(path);
        }

        internal static Pkcs12Encryption ToPkcs12Encryption(this X509PfxEncryption selection)
        {
            // Only TripleDesSha1 selects PBES1; every other value, including AES256SHA256, selects
            // PBES2 with AES-256 and SHA-256. The caller disposes the result.
            return selection switch
            {
                X509PfxEncryption.TripleDesSha1 => Pkcs12Encryption.NewPbes1(Pbes1Cipher.Sha1AndTripleDes),
                _ => Pkcs12Encryption.NewPbes2(Pbes2Cipher.Aes256, Pkcs12HashAlgorithm.Sha256),
            };
        }

        /// <summary>
        /// On a parse failure, logs at debug level, sets cert to null and returns false instead of
        /// throwing.
        /// </summary>
        internal static bool TryParseDer(byte[] der, out Cert? cert)
        {
            try
            {
                cert = ParseDer(der);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, false);
                cert = null;
                return false;
            }
        }

        internal static bool TryParsePem(StreamReader reader, out PemCollection? pems)
        {
            try
            {
                // Failures are handled as in TryParseDer, with pems set to null.
                pems = ParsePem(reader);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, false);
                pems = null;
                return false;
            }
        }

        internal static bool TryParsePfx(byte[] der, out Pfx? pfx, bool validate = false, string? password = null)
        {
            try
            {
                // With the defaults this parse is lenient and uses the no-password context.
                pfx = ParsePfx(der, validate, password);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, false);
                pfx = null;
                return false;
            }
        }

        internal static bool TryParsePrivateKey(Pem pem, out PrivateKey? privateKey)
        {
            try
            {
                // Calls PrivateKey.FromPem directly, the same call ParsePrivateKey makes.
                privateKey = PrivateKey.FromPem(pem);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, false);
                privateKey = null;
                return false;
            }
        }

        internal static void WriteToFile(this Pem pem, string path, X509ExportContentType exportType)
        {
            // Pem writes the text form and Der the raw data bytes; any other export type writes
            // nothing, and file errors are not caught.
            switch (exportType)
            {
                case X509ExportContentType.Pem:
                    File.WriteAllText(path, pem.ToRepr());
                    break;
                case X509ExportContentType.Der:
                    File.WriteAllBytes(path, pem.ToData());
                    break;
            }
        }
    }
}
