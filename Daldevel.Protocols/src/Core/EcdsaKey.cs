/*
 * Holds an ECDSA key on the NIST P-256, P-384 or P-521 curve as BouncyCastle public and optional
 * private parameters, and converts it between SSH wire blobs, OpenSSH and PuTTY key files, and
 * PKCS#1 and PKCS#8 ASN.1 structures. Most static factories follow the same order. They read a
 * curve name string such as nistp256, map it to a Curve with GetCurveType, and pick the digest
 * with GetHash. They then load the named curve with GetEcParams and decode the point and scalar
 * against that curve's domain parameters. The curveType, nistName and hash fields set there drive
 * TypeName, the OIDs written on save, and the digest used by SignAsync and Verify.
 */
namespace Daldevel.Protocols.Core;

internal class EcdsaKey : PublicKey
{
    public enum Curve
    {
        P256,
        P384,
        P521
    }

    /// <summary>
    /// Chooses the TypeName, OID, bit count and curve parameters; it stays at the default enum
    /// value P256 until a factory derives it from nistName.
    /// </summary>
    protected Curve curveType;
    /// <summary>
    /// Digest applied to the data before signing and verifying; the factories replace the initial
    /// Sha1 with the digest GetHash pairs with the curve.
    /// </summary>
    protected Hash hash = new Sha1();
    /// <summary>
    /// Curve name as written in SSH blobs; GetCurveType accepts only nistp256, nistp384 or
    /// nistp521, so this must be set before curveType is derived.
    /// </summary>
    protected string nistName = "none";
    /// <summary>
    /// Private scalar D; stays null for keys built from public data only, and then the identity,
    /// OpenSSH, PuTTY and PKCS save paths throw.
    /// </summary>
    protected Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters? pri;
    /// <summary>
    /// Public point Q together with its domain parameters; IsEqualTo compares keys through this
    /// field alone.
    /// </summary>
    protected Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters? pub;

    public override string AlgoName => TypeName;
    public override string AlgoSignatureName => TypeName;
    internal override PublicKey BaseKey => this;
    public override Certificate Cert => Certificate.Empty;
    public override bool IsCert => false;
    public override bool IsSha1 => true;
    public override bool IsSha256 => false;
    public override bool IsSha512 => false;
    public override string NistName => nistName;
    public override Provider ProviderType => Provider.LOCAL;
    public override string SignatureName => TypeName;
    public override SshKeyType Type => SshKeyType.ECDSA;

    /// <summary>
    /// Maps the curve to the SSH algorithm name, e.g. P384 gives ecdsa-sha2-nistp384; AlgoName,
    /// AlgoSignatureName and SignatureName all return this value.
    /// </summary>
    public override string TypeName
    {
        get
        {
            string result;
            switch (curveType)
            {
                case Curve.P256:
                    result = "ecdsa-sha2-nistp256";
                    break;
                case Curve.P384:
                    result = "ecdsa-sha2-nistp384";
                    break;
                case Curve.P521:
                    result = "ecdsa-sha2-nistp521";
                    break;
                default:
                    throw new Exception();
            }

            return result;
        }
    }

    /// <summary>
    /// Leaves pub and pri null, curveType at P256 and nistName at none, so a factory has to fill
    /// the fields before the key is usable.
    /// </summary>
    public EcdsaKey()
    {
    }

    /// <summary>
    /// Copies field references, not key material, so both keys share the same BouncyCastle
    /// parameter objects and Hash instance.
    /// </summary>
    public EcdsaKey(EcdsaKey other)
    {
        hash = other.hash;
        curveType = other.curveType;
        nistName = other.nistName;
        pri = other.pri;
        pub = other.pub;
    }

    /// <summary>
    /// Writes the type name, curve name, point and private scalar with no outer length prefix, so
    /// both halves of the key are required.
    /// </summary>
    public override void AppendIdentityBlob(WorkBuffer buffer)
    {
        if (pub is null || pri is null)
            throw new Exception();
        buffer.WriteSshString(TypeName);
        buffer.WriteSshString(NistName);
        buffer.WriteSshEcpoint(pub.Q);
        buffer.WriteSshMpint(pri.D);
    }

    public override void AppendPublicBlob(WorkBuffer buffer)
    {
        if (pub is null)
            throw new Exception();

        // The whole public blob becomes one SSH string: StartString reserves the length slot and
        // CompleteString fills it once the name, curve and point have been written.
        var position = buffer.StartString();
        buffer.WriteSshString(TypeName);
        buffer.WriteSshString(NistName);
        buffer.WriteSshEcpoint(pub.Q);
        buffer.CompleteString(position);
    }

    /// <summary>
    /// Copies the key fields out of a certificate-backed key and drops the certificate; the result
    /// shares the certificate key's parameter objects.
    /// </summary>
    public static EcdsaKey From(EcdsaCert cert)
    {
        var key = new EcdsaKey
        {
            hash = cert.hash,
            curveType = cert.curveType,
            nistName = cert.nistName,
            pri = cert.pri,
            pub = cert.pub
        };
        return key;
    }

    public static EcdsaKey From(Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters ecPublicKeyParameters)
    {
        var key = new EcdsaKey();

        var curve = ecPublicKeyParameters.Parameters.Curve;
        // Identifies the curve by comparing its curve object with the three NIST named curves, and
        // only falls back to the parameter-set OID when none of them match.
        if (curve.Equals(Org.BouncyCastle.Asn1.Nist.NistNamedCurves.GetByName("P-256").Curve))
            key.nistName = "nistp256";
        else if (curve.Equals(Org.BouncyCastle.Asn1.Nist.NistNamedCurves.GetByName("P-384").Curve))
            key.nistName = "nistp384";
        else if (curve.Equals(Org.BouncyCastle.Asn1.Nist.NistNamedCurves.GetByName("P-521").Curve))
            key.nistName = "nistp521";
        else
        {
            // Only reached for a curve that equals none of the three; an empty OID mapping is
            // rejected here, and any other name must still pass GetCurveType below.
            var curveOid = ecPublicKeyParameters.PublicKeyParamSet.Id;
            key.nistName = Core.Oid.NistName(curveOid);
            if (string.IsNullOrEmpty(key.nistName))
                throw new Exception("Unsupported curve in ECDSA public key");
        }

        key.curveType = GetCurveType(key.nistName);
        key.hash = GetHash(key.curveType);
        // The caller's parameters are kept as given, so no private key is set and the domain
        // parameters are not rebuilt from GetEcParams.
        key.pub = ecPublicKeyParameters;
        return key;
    }

    /// <summary>
    /// Builds a public-only key from two DER fragments: the curve OID in ecParamsRaw and the point
    /// wrapped in an OCTET STRING in ecPointRaw.
    /// </summary>
    public static EcdsaKey From(Span<byte> ecParamsRaw, Span<byte> ecPointRaw)
    {
        var key = new EcdsaKey();

        var position = 0;
        var curveOid = ecParamsRaw.ReadAsnOid(ref position);
        key.nistName = Core.Oid.NistName(curveOid);
        key.curveType = GetCurveType(key.nistName);
        key.hash = GetHash(key.curveType);

        var ecParams = GetEcParams(key.curveType);
        // Reset because the point is read from a different buffer, starting at its first byte.
        position = 0;
        var q = ecPointRaw.ReadAsnOctetString(ref position);
        // DecodePoint takes the SEC1 point encoding, which is uncompressed with a leading 0x04
        // byte or compressed with 0x02 or 0x03.
        var p = ecParams.Curve.DecodePoint(q);
        // Fresh domain parameters are built from the named curve's curve, generator, order,
        // cofactor and seed; the other factories repeat the same construction.
        key.pub = new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(
                p, new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(
                        ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed()));

        return key;
    }

    /// <summary>
    /// Reads the part of an SSH public key blob that follows the type name, first the curve name
    /// and then the point; i is advanced past both so the caller can keep reading.
    /// </summary>
    public static EcdsaKey FromBlob(Span<byte> data, ref int i)
    {
        var key = new EcdsaKey
        {
            nistName = data.ReadSshUtf8String(ref i)
        };
        key.curveType = GetCurveType(key.nistName);
        key.hash = GetHash(key.curveType);

        var ecParams = GetEcParams(key.curveType);
        var ecPoint = data.ReadSshEcpoint(ecParams.Curve, ref i);
        key.pub = new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(
                ecPoint, new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(
                        ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed()));
        return key;
    }

    /// <summary>
    /// Reads an OpenSSH private key entry from just after its type name: the curve name, the public
    /// point, then the private scalar as an mpint, in the order SaveOpenSsh writes them.
    /// </summary>
    public static EcdsaKey FromOpenSshFile(Span<byte> blob, ref int index)
    {
        var key = new EcdsaKey
        {
            nistName = blob.ReadSshUtf8String(ref index)
        };
        key.curveType = GetCurveType(key.nistName);
        key.hash = GetHash(key.curveType);

        var ecParams = GetEcParams(key.curveType);
        var ecPoint = blob.ReadSshEcpoint(ecParams.Curve, ref index);
        var pri = blob.ReadSshMpint(ref index);
        var ecParameters = new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(
                ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed());
        // The private and public parameters share a single ECDomainParameters instance.
        key.pri = new Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters(pri, ecParameters);
        key.pub = new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(ecPoint, ecParameters);

        return key;
    }

    /// <summary>
    /// Builds a public-only key from a bare encoded point; the point bytes carry no curve identity,
    /// so the curve name comes from the caller.
    /// </summary>
    public static EcdsaKey FromPkcs8(Span<byte> publicBlob, string nistName)
    {
        var key = new EcdsaKey
        {
            nistName = nistName
        };
        key.curveType = GetCurveType(key.nistName);
        key.hash = GetHash(key.curveType);

        var ecParams = GetEcParams(key.curveType);
        var p = ecParams.Curve.DecodePoint(publicBlob);
        key.pub = new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(
                p, new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(
                        ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed()));
        return key;
    }

    /// <summary>
    /// Parses a SEC1 ECPrivateKey, a SEQUENCE of version, private scalar as an OCTET STRING, [0]
    /// curve OID and [1] public key BIT STRING; the curve is taken from the embedded OID.
    /// </summary>
    public static EcdsaKey FromPrivateAsn1(Span<byte> privateBlob)
    {
        var key = new EcdsaKey();

        var position = 0;
        var sequence = privateBlob.ReadAsnSequence(ref position);
        // Reading restarts at offset 0 because the following reads index into the returned
        // sequence contents rather than into privateBlob.
        position = 0;
        var version = sequence.ReadAsnInt(ref position);
        var key2 = sequence.ReadAsnOctetString(ref position);
        // Sign 1 makes the big-endian bytes a non-negative integer even when the top bit is set,
        // e.g. bytes 0x80 0x01 give 32769 instead of a negative number.
        var pri = new Org.BouncyCastle.Math.BigInteger(1, key2);
        // The [0] and [1] elements are read in order: tag 0 holds the curve OID and tag 1 the
        // public key.
        var parameters0 = sequence.ReadAsnSpecific(0, ref position);
        var parameters1 = sequence.ReadAsnSpecific(1, ref position);

        position = 0;
        var curveOid = parameters0.ReadAsnOid(ref position);
        key.nistName = Core.Oid.NistName(curveOid);
        key.curveType = GetCurveType(key.nistName);
        key.hash = GetHash(key.curveType);

        var ecParams = GetEcParams(key.curveType);
        position = 0;
        Span<byte> blob = parameters1.ReadAsnBitString(ref position);

        // Slice(1) drops the leading byte, which in DER BIT STRING content is the unused-bits
        // count, so only the point encoding reaches DecodePoint.
        var p = ecParams.Curve.DecodePoint(blob.Slice(1));
        var ecParameters = new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(
                ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed());
        key.pub = new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(p, ecParameters);
        key.pri = new Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters(pri, ecParameters);

        return key;
    }

    /// <summary>
    /// Parses an ECPrivateKey whose curve is named by the caller; only version 1 is accepted, and
    /// the public point is taken from the [1] element rather than computed from the scalar.
    /// </summary>
    public static EcdsaKey FromPrivatePkcs8(Span<byte> privateBlob, string nistName, Upper upper)
    {
        var key = new EcdsaKey
        {
            nistName = nistName
        };
        key.curveType = GetCurveType(key.nistName);
        key.hash = GetHash(key.curveType);

        var ecParams = GetEcParams(key.curveType);

        var position = 0;
        var sequence = privateBlob.ReadAsnSequence(ref position);
        position = 0;

        var version = sequence.ReadAsnInt(ref position);
        if (version != 1)
        {
            throw new NotSupportedException($"Unsupported PKCS#8 version: {version}");
        }

        var key2 = sequence.ReadAsnOctetString(ref position);
        var pri = new Org.BouncyCastle.Math.BigInteger(1, key2);
        var parameters1 = sequence.ReadAsnSpecific(1, ref position);
        // An empty [1] element means there is no public key, and the method cannot build the key
        // without one.
        if (parameters1.IsEmpty)
        {
            throw new InvalidDataException();
        }

        position = 0;
        var blob = parameters1.ReadAsnBitString(ref position);

        // As in FromPrivateAsn1, the first BIT STRING content byte is skipped before the point is
        // decoded.
        var p = ecParams.Curve.DecodePoint(blob.Slice(1));
        var ecParameters = new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(
                ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed());
        key.pub = new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(p, ecParameters);
        key.pri = new Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters(pri, ecParameters);

        return key;
    }

    /// <summary>
    /// PuTTY stores the public part (type name, curve name, point) and the private part (an mpint
    /// scalar) in separate blobs; with isPublicOnly set the private blob is never read and pri
    /// stays null.
    /// </summary>
    public static EcdsaKey FromPuttyFile(Span<byte> publicBlob, Span<byte> privateBlob, bool isPublicOnly)
    {
        var key = new EcdsaKey();
        var position = 0;

        publicBlob.ReadSshUtf8String(ref position); // type name
        key.nistName = publicBlob.ReadSshUtf8String(ref position);

        key.curveType = GetCurveType(key.nistName);
        key.hash = GetHash(key.curveType);

        var ecParams = GetEcParams(key.curveType);
        var ecPoint = publicBlob.ReadSshEcpoint(ecParams.Curve, ref position);

        var ecParameters = new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(
                ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed());
        key.pub = new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(ecPoint, ecParameters);

        if (!isPublicOnly)
        {
            // The private blob is parsed from its own start, independent of the public blob's
            // position.
            position = 0;
            var privateKey = privateBlob.ReadSshMpint(ref position);
            key.pri = new Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters(privateKey, ecParameters);
        }

        return key;
    }

    public static EcdsaKey Generate(int bitCount)
    {
        var key = new EcdsaKey();
        // Only bit counts of 256, 384 or 521 are accepted; any other value throws before any curve
        // work is done.
        key.nistName = bitCount switch
        {
            256 => "nistp256",
            384 => "nistp384",
            521 => "nistp521",
            _ => throw new Exception()
        };
        key.curveType = GetCurveType(key.nistName);
        key.hash = GetHash(key.curveType);

        var ecParams = GetEcParams(key.curveType);
        var ecParameters = new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(
                ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed());

        var keyPairGenerator = new Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator();
        // SecureRandom supplies the random private scalar D, and the generator returns it together
        // with the matching point Q = D·G.
        var keyGenerationParameters = new Org.BouncyCastle.Crypto.Parameters.ECKeyGenerationParameters(
                ecParameters, new Org.BouncyCastle.Security.SecureRandom());
        keyPairGenerator.Init(keyGenerationParameters);
        var keyPair = keyPairGenerator.GenerateKeyPair();
        key.pri = (Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters)keyPair.Private;
        key.pub = (Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters)keyPair.Public;

        return key;
    }

    /// <summary>
    /// Reports a display name and the curve size in bits, e.g. P521 gives ECDSA NISTP521 and 521.
    /// </summary>
    public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
    {
        type = SshKeyType.ECDSA;
        switch (curveType)
        {
            case Curve.P256:
                algo = "ECDSA NISTP256";
                bitcount = 256;
                break;
            case Curve.P384:
                algo = "ECDSA NISTP384";
                bitcount = 384;
                break;
            case Curve.P521:
                algo = "ECDSA NISTP521";
                bitcount = 521;
                break;
            default:
                throw new Exception("Invalid ECDSA curve type");
        }
    }

    /// <summary>
    /// Matches the three SSH curve names exactly and case-sensitively; any other string, including
    /// an empty one, throws, which is how the parsers reject unsupported curves.
    /// </summary>
    public static Curve GetCurveType(string nistName)
    {
        Curve result;
        switch (nistName)
        {
            case "nistp256":
                result = Curve.P256;
                break;
            case "nistp384":
                result = Curve.P384;
                break;
            case "nistp521":
                result = Curve.P521;
                break;
            default:
                throw new Exception();
        }

        return result;
    }

    /// <summary>
    /// Looks up BouncyCastle's named curve for the enum value; its curve, generator, order,
    /// cofactor and seed are what the factories build domain parameters from.
    /// </summary>
    public static Org.BouncyCastle.Asn1.X9.X9ECParameters GetEcParams(Curve type)
    {
        Org.BouncyCastle.Asn1.X9.X9ECParameters result;
        switch (type)
        {
            case Curve.P256:
                result = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetByName("P-256");
                break;
            case Curve.P384:
                result = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetByName("P-384");
                break;
            case Curve.P521:
                result = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetByName("P-521");
                break;
            default:
                throw new Exception();
        }

        return result;
    }

    /// <summary>
    /// Pairs each curve with its SSH digest: P256 with SHA-256, P384 with SHA-384 and P521 with
    /// SHA-512, creating a new Hash object on each call.
    /// </summary>
    public static Hash GetHash(Curve curveType)
    {
        Hash result;
        switch (curveType)
        {
            case Curve.P256:
                result = new Sha256();
                break;
            case Curve.P384:
                result = new Sha384();
                break;
            case Curve.P521:
                result = new Sha512();
                break;
            default:
                throw new Exception();
        }

        return result;
    }

    /// <summary>
    /// Gives the dotted curve OID that SavePkcs1, SavePkcs8 and SavePublicPkcs8 write as the curve
    /// parameter.
    /// </summary>
    public static string GetOid(Curve type)
    {
        switch (type)
        {
            case Curve.P256:
                return "1.2.840.10045.3.1.7";
            case Curve.P384:
                return "1.3.132.0.34";
            case Curve.P521:
                return "1.3.132.0.35";
            default:
                throw new Exception();
        }
    }

    /// <summary>
    /// True only when this key has a public point, its curve equals ecCurve, and its point equals
    /// q; the private half is never compared.
    /// </summary>
    public bool IsEqualTo(Org.BouncyCastle.Math.EC.ECCurve ecCurve, Org.BouncyCastle.Math.EC.ECPoint q)
    {
        if (pub is null || ((Org.BouncyCastle.Crypto.Parameters.ECKeyParameters)pub).Parameters.Curve.Equals(ecCurve) == false)
            return false;

        return pub.Q.Equals(q);
    }

    /// <summary>
    /// Keys match when both are EcdsaKey instances whose public points lie on equal curves and are
    /// equal; a key without a public point only equals itself.
    /// </summary>
    protected override bool IsEqualTo(PublicKey other)
    {
        if (ReferenceEquals(this, other))
            return true;

        if (other is not EcdsaKey otherEc)
            return false;

        if (ReferenceEquals(pub, null) || ReferenceEquals(otherEc.pub, null))
            return false;

        var parameters = ((Org.BouncyCastle.Crypto.Parameters.ECKeyParameters)pub).Parameters;
        var otherParameters = ((Org.BouncyCastle.Crypto.Parameters.ECKeyParameters)otherEc.pub).Parameters;
        return parameters.Curve.Equals(otherParameters.Curve) && pub.Q.Equals(otherEc.pub.Q);
    }

    public override void MakeSha1()
    {
    }

    public override void MakeSha256()
    {
    }

    public override void MakeSha512()
    {
    }

    /// <summary>
    /// Writes the curve name, point and scalar but not the type name; FromOpenSshFile likewise
    /// starts reading at the curve name.
    /// </summary>
    public override void SaveOpenSsh(WorkBuffer privateBlob)
    {
        if (pub is null || pri is null)
            throw new Exception();

        privateBlob.WriteSshString(NistName);
        privateBlob.WriteSshEcpoint(pub.Q);
        privateBlob.WriteSshMpint(pri.D);
    }

    /// <summary>
    /// Encodes a SEC1 ECPrivateKey (version 1, scalar, explicit [0] curve OID, [1] public point)
    /// and passes its DER to SavePkcs1Common under the EC label.
    /// </summary>
    public override string SavePkcs1(string? password, SshPkcs1Encryption encryptionType, Upper upper)
    {
        if (pub is null || pri is null)
            throw new Exception();

        var oid = GetOid(curveType);

        var k = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
        k.Add(new Org.BouncyCastle.Asn1.DerInteger(1));
        // ToByteArray gives two's-complement bytes, so a scalar with its top bit set gains a
        // leading zero byte; the readers parse it back with sign 1 either way.
        k.Add(new Org.BouncyCastle.Asn1.DerOctetString(pri.D.ToByteArray()));
        k.Add(new Org.BouncyCastle.Asn1.DerTaggedObject(
                true, 0, new Org.BouncyCastle.Asn1.DerObjectIdentifier(oid)));
        // Normalize puts the point into affine coordinates before GetEncoded produces the SEC1
        // form that DecodePoint reads back.
        k.Add(new Org.BouncyCastle.Asn1.DerTaggedObject(
                1, new Org.BouncyCastle.Asn1.DerBitString(pub.Q.Normalize().GetEncoded())));
        var j = new Org.BouncyCastle.Asn1.DerSequence(k);

        return SavePkcs1Common(j.GetEncoded(), "EC", password, encryptionType, upper);
    }

    /// <summary>
    /// Wraps an ECPrivateKey in a PKCS#8 PrivateKeyInfo made of version 0, an AlgorithmIdentifier
    /// holding the EC public key OID and the curve OID, and the DER ECPrivateKey inside an OCTET
    /// STRING.
    /// </summary>
    public override string SavePkcs8(
        string? password, SshPkcs8Encryption encryptionType, int rounds, Upper upper)
    {
        if (pub is null || pri is null)
            throw new Exception();

        var privateKeyInfo = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
        privateKeyInfo.Add(new Org.BouncyCastle.Asn1.DerInteger(0));

        var algorithm = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
        algorithm.Add(new Org.BouncyCastle.Asn1.DerObjectIdentifier("1.2.840.10045.2.1"));
        algorithm.Add(new Org.BouncyCastle.Asn1.DerObjectIdentifier(GetOid(curveType)));
        privateKeyInfo.Add(new Org.BouncyCastle.Asn1.DerSequence(algorithm));

        var ecPrivateKey = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
        // The inner ECPrivateKey has no [0] curve OID because the AlgorithmIdentifier carries the
        // curve; FromPrivatePkcs8 likewise takes the curve name from its caller.
        ecPrivateKey.Add(new Org.BouncyCastle.Asn1.DerInteger(1));
        ecPrivateKey.Add(new Org.BouncyCastle.Asn1.DerOctetString(pri.D.ToByteArray()));
        ecPrivateKey.Add(new Org.BouncyCastle.Asn1.DerTaggedObject(
                1, new Org.BouncyCastle.Asn1.DerBitString(pub.Q.Normalize().GetEncoded())));
        privateKeyInfo.Add(new Org.BouncyCastle.Asn1.DerOctetString(new Org.BouncyCastle.Asn1.DerSequence(ecPrivateKey)));

        var der = new Org.BouncyCastle.Asn1.DerSequence(privateKeyInfo);

        return SavePkcs8Common(der.GetEncoded(), password, encryptionType, rounds, upper);
    }

    /// <summary>
    /// Builds a SubjectPublicKeyInfo from the AlgorithmIdentifier with the EC and curve OIDs,
    /// followed by the encoded point as a BIT STRING.
    /// </summary>
    public override string SavePublicPkcs8(Upper upper)
    {
        if (pub is null)
            throw new Exception();

        var publicKeyInfo = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
        var algorithm = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
        algorithm.Add(new Org.BouncyCastle.Asn1.DerObjectIdentifier("1.2.840.10045.2.1"));
        algorithm.Add(new Org.BouncyCastle.Asn1.DerObjectIdentifier(GetOid(curveType)));
        publicKeyInfo.Add(new Org.BouncyCastle.Asn1.DerSequence(algorithm));
        publicKeyInfo.Add(new Org.BouncyCastle.Asn1.DerBitString(pub.Q.Normalize().GetEncoded()));

        var der = new Org.BouncyCastle.Asn1.DerSequence(publicKeyInfo);

        return SavePublicPkcs8Common(der.GetEncoded(), upper);
    }

    /// <summary>
    /// Splits the key the same way FromPuttyFile reads it: type name, curve name and point go to
    /// the public blob, and the scalar alone goes to the private blob.
    /// </summary>
    public override void SavePutty(WorkBuffer privateBlob, WorkBuffer publicBlob)
    {
        if (pub is null || pri is null)
            throw new Exception();

        publicBlob.WriteSshString(TypeName);
        publicBlob.WriteSshString(NistName);
        publicBlob.WriteSshEcpoint(pub.Q);
        privateBlob.WriteSshMpint(pri.D);
    }

    /// <summary>
    /// Hashes the data with the curve's digest and signs it with the private scalar. It writes an
    /// outer string holding the signature name and an inner string with r and s as mpints. It runs
    /// synchronously and returns a completed task.
    /// </summary>
    public override Task SignAsync(WorkBuffer output, ReadOnlyMemory<byte> data, Upper upper)
    {
        var digest = hash.Compute(data.Span);
        var signer = new Org.BouncyCastle.Crypto.Signers.ECDsaSigner();
        signer.Init(true, pri);
        var signature = signer.GenerateSignature(digest);

        var position = output.StartString();
        output.WriteSshString(SignatureName);
        // The nested pairs must close the inner string first, since each CompleteString fills the
        // length slot for the bytes written after its own StartString.
        var position2 = output.StartString();
        output.WriteSshMpint(signature[0]);
        output.WriteSshMpint(signature[1]);
        output.CompleteString(position2);
        output.CompleteString(position);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Expects only the inner blob of two mpints r and s, not the outer name-wrapped form SignAsync
    /// writes, and checks them against the public point.
    /// </summary>
    public override bool Verify(Span<byte> signature, Span<byte> data)
    {
        var digest = hash.Compute(data);
        var i = 0;
        var r = signature.ReadSshMpint(ref i);
        var s = signature.ReadSshMpint(ref i);

        var signer = new Org.BouncyCastle.Crypto.Signers.ECDsaSigner();
        signer.Init(false, pub);
        return signer.VerifySignature(digest, r, s);
    }
}
