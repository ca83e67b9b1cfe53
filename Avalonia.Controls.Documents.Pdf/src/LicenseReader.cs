/*
 * Decodes a base64 license container, checks its RSA-PSS signature against a supplied public key
 * and deserializes the signed payload into a LicenseRecord. The container holds a version number,
 * then a length-prefixed compressed payload and a length-prefixed signature. The payload is gzip
 * data whose fields are read in a fixed order that must match the writer. Any failure other than a
 * LicenseException is wrapped as one with a generic decoder error, so callers only need to catch
 * LicenseException.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using CynoNor.Licensing;

internal static class LicenseReader
{
    public static LicenseRecord ReadLicense(string encodedLicense, string keyBinaryEncoded)
    {
        try
        {
            // base64 to blob
            MemoryStream stream;
            try
            {
                // Malformed base64 is reported as an invalid license format rather than as the
                // generic decoder error.
                stream = new MemoryStream(Convert.FromBase64String(encodedLicense));
            }
            catch (Exception inner)
            {
                throw new LicenseException(Strings.LicenseFormatInvalid, inner);
            }

            // read formatters
            using var reader = new BinaryReader(stream);

            // format version for encapsulation
            if (reader.ReadInt32() != 1)
            {
                throw new LicenseException(Strings.LicenseContainerVersionInvalid);
            }

            var licenseLength = reader.ReadInt32();
            // ReadBytes returns fewer bytes if the stream ends early, so a truncated container is
            // not rejected at this step but fails at a later read or check.
            var licenseData = reader.ReadBytes(licenseLength);

            var sigLength = reader.ReadInt32();
            var sigData = reader.ReadBytes(sigLength);

            // deserialize
            var deserializer = new BinaryReader(new GZipStream(new MemoryStream(licenseData), CompressionMode.Decompress));

            // license format version
            if (deserializer.ReadInt32() != 1)
            {
                throw new LicenseException(Strings.LicenseVersionInvalid);
            }

            // The signature covers the compressed payload bytes, so reading the version from the
            // decompressed stream first does not affect it; no further fields are read unless it
            // passes.
            VerifySignature(licenseData, sigData, keyBinaryEncoded);

            // Field order is the wire format: the id as an Int64, the licensee as a
            // length-prefixed string, then the expiry and the build limit as epoch-relative
            // seconds.
            var information = new LicenseRecord
            {
                LicenseId = deserializer.ReadInt64(),
                Licensee = deserializer.ReadString(),
                ExpiresAt = DeserializeDateTime(deserializer),
                MaximumBuildTimestamp = DeserializeDateTime(deserializer),
            };

            // read project metadata
            var appCount = deserializer.ReadInt32();
            information.Apps = new List<ApplicationEntry>();
            // Each list is a count-prefixed sequence; a count of zero or below leaves the list
            // empty.
            for (var i = 0; i < appCount; i++)
            {
                information.Apps.Add(new ApplicationEntry
                {
                    EntryAssemblyName = deserializer.ReadString(),
                    MacOSAppId = deserializer.ReadString()
                });
            }

            var idCount = deserializer.ReadInt32();
            information.Platforms = new List<Platform2>();
            for (var i = 0; i < idCount; i++)
            {
                information.Platforms.Add(new Platform2
                {
                    Name = deserializer.ReadString()
                });
            }

            var productCount = deserializer.ReadInt32();
            information.Products = new List<LicenseEntitlement>();
            for (var i = 0; i < productCount; i++)
            {
                information.Products.Add(new LicenseEntitlement
                {
                    Id = deserializer.ReadString(),
                });
            }

            return information;
        }
        catch (LicenseException)
        {
            // Rethrown unchanged so specific license errors keep their own message instead of
            // being wrapped below.
            throw;
        }
        catch (Exception ex)
        {
            throw new LicenseException(Strings.LicenseDecoderUnknownError, ex);
        }
    }

    private static void VerifySignature(byte[] licenseData, byte[] sigData, string binaryEncodedKey)
    {
        // In the browser a separate PSS verifier is used; elsewhere the platform RSA verifies with
        // SHA-512 and PSS padding.
        if (OperatingSystem.IsBrowser())
        {
            if (!SignatureVerifier.VerifyPss(DeserializePublicKey(binaryEncodedKey), licenseData, sigData))
                throw new LicenseException(Strings.LicenseKeySignatureInvalid);
        }
        else
        {
            using var rsa = System.Security.Cryptography.RSA.Create();
            rsa.ImportParameters(DeserializePublicKey(binaryEncodedKey));
            if (!rsa.VerifyData(licenseData, sigData, HashAlgorithmName.SHA512, RSASignaturePadding.Pss))
            {
                throw new LicenseException(Strings.LicenseKeySignatureInvalid);
            }
        }
    }

    /// <summary>
    /// Base instant for license timestamps, which are stored as unsigned seconds after it.
    /// </summary>
    private static readonly DateTimeOffset _epoch = new(year: 2013, month: 12, day: 5, hour: 20, minute: 16, second: 6, TimeSpan.Zero);

    private static DateTimeOffset? DeserializeDateTime(BinaryReader reader)
    {
        var secs = reader.ReadUInt32();
        // Zero means no limit, leaving ExpiresAt or MaximumBuildTimestamp null; for example, 3600
        // yields the epoch plus one hour.
        if (secs == 0) return null;

        return _epoch.AddSeconds(secs);
    }

    private static RSAParameters DeserializePublicKey(string encodedKey)
    {
        // Key layout: an Int32 length and the exponent bytes, then an Int32 length and the modulus
        // bytes, read little-endian as BinaryReader does.
        var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(encodedKey)));

        return new RSAParameters
        {
            Exponent = reader.ReadBytes(reader.ReadInt32()),
            Modulus = reader.ReadBytes(reader.ReadInt32())
        };
    }
}
