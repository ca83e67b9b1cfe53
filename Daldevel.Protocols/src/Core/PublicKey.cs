using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Base of every SSH key: the key types override the algorithm members, and the static part
/// reads and writes the text formats (OpenSSH, PuTTY, PKCS#1 and PKCS#8 PEM, RFC 4716 public
/// keys and OpenSSH certificates).
/// </summary>
internal abstract class PublicKey
{
    public enum Provider
    {
        LOCAL,
        AGENT,
        PKCS11,
        CLIENT,
    }

    private const string OpenSshMagic = "openssh-key-v1\0";

    private string comment = string.Empty;

    internal virtual PublicKey BaseKey => this;
    public virtual string AlgoName => throw new NotSupportedException();
    public virtual string AlgoSignatureName => throw new NotSupportedException();
    public virtual Certificate Cert => Certificate.Empty;
    public virtual string Comment
    {
        get => this.comment;
        set => this.comment = value ?? string.Empty;
    }
    public virtual bool IsCert => false;
    public virtual bool IsSha1 => true;
    public virtual bool IsSha256 => false;
    public virtual bool IsSha512 => false;
    public virtual string NistName => "none";
    public virtual Provider ProviderType => Provider.LOCAL;
    public virtual string SignatureName => this.TypeName;
    public virtual SshKeyType Type => SshKeyType.UNKNOWN;
    public virtual string TypeName => this.AlgoName;

    public virtual void AppendIdentityBlob(WorkBuffer buffer) => throw new NotSupportedException();
    public abstract void AppendPublicBlob(WorkBuffer buffer);
    public abstract void GetAlgo(out string algo, out int bitcount, out SshKeyType type);
    protected abstract bool IsEqualTo(PublicKey other);
    public virtual void MakeSha1() { }
    public virtual void MakeSha256() { }
    public virtual void MakeSha512() { }
    public virtual void SaveOpenSsh(WorkBuffer privateBlob) => throw new NotSupportedException($"{this.TypeName} can't be saved in the OpenSSH format");
    public virtual string SavePkcs1(string password, SshPkcs1Encryption encryptionType, Upper upper) => throw new NotSupportedException($"{this.TypeName} can't be saved as PKCS#1");
    public virtual string SavePkcs8(string password, SshPkcs8Encryption encryptionType, int rounds, Upper upper) => throw new NotSupportedException($"{this.TypeName} can't be saved as PKCS#8");
    public virtual string SavePublicPkcs8(Upper upper) => throw new NotSupportedException($"{this.TypeName} can't be saved as PKCS#8");
    public virtual void SavePutty(WorkBuffer privateBlob, WorkBuffer publicBlob) => throw new NotSupportedException($"{this.TypeName} can't be saved in the PuTTY format");
    public abstract Task SignAsync(WorkBuffer output, ReadOnlyMemory<byte> data, Upper upper);
    public abstract bool Verify(Span<byte> signature, Span<byte> data);

    public static bool AreEquals(PublicKey a, PublicKey b)
    {
        if (a is null || b is null)
        {
            return false;
        }

        return a.BaseKey.IsEqualTo(b.BaseKey);
    }

    /// <summary>
    /// The key with its certificate attached.
    /// </summary>
    public static PublicKey From(PublicKey key, Certificate cert)
    {
        return key.BaseKey switch
        {
            RsaKey rsa => new RsaCert(rsa, cert),
            DsaKey dsa => new DsaCert(dsa, cert),
            EcdsaKey ecdsa => new EcdsaCert(ecdsa, cert),
            Ed25519Key ed25519 => new Ed25519Cert(ed25519, cert),
            SkEcdsaKey skEcdsa => Helper.NewSkEcdsaCert(skEcdsa, cert),
            SkEd25519Key skEd25519 => Helper.NewSkEd25519Cert(skEd25519, cert),
            _ => throw new NotSupportedException("No certificate for this key type"),
        };
    }

    #region Public key blobs

    /// <summary>
    /// Base64 of the public blob; withoutLength drops the blob's own 4-byte length.
    /// </summary>
    public static string Base64Blob(PublicKey key, bool withoutLength)
    {
        WorkBuffer blob = new(100);
        key.AppendPublicBlob(blob);
        return Convert.ToBase64String(withoutLength ? blob.AsSpan(4) : blob.Span);
    }

    /// <summary>
    /// Reads a bare public blob (type name, then the key's fields).
    /// </summary>
    public static PublicKey PublicFromBlob(Span<byte> blob, Upper upper)
    {
        int i = 0;
        string type = blob.ReadSshUtf8String(ref i);
        return type switch
        {
            "ssh-rsa" => RsaKey.FromBlob(blob, ref i),
            "ssh-dss" => DsaKey.FromBlob(blob, ref i),
            "ecdsa-sha2-nistp256" or "ecdsa-sha2-nistp384" or "ecdsa-sha2-nistp521" => EcdsaKey.FromBlob(blob, ref i),
            "ssh-ed25519" => Ed25519Key.FromBlob(blob, ref i),
            "sk-ecdsa-sha2-nistp256@openssh.com" => Helper.SkEcdsaKeyFromBlob(blob, ref i),
            "sk-ssh-ed25519@openssh.com" => Helper.SkEd25519KeyFromBlob(blob, ref i),
            "ssh-rsa-cert-v01@openssh.com" => RsaCert.FromBlob(blob, ref i, upper),
            "ssh-dss-cert-v01@openssh.com" => DsaCert.FromBlob(blob, ref i, upper),
            "ecdsa-sha2-nistp256-cert-v01@openssh.com" or "ecdsa-sha2-nistp384-cert-v01@openssh.com"
                or "ecdsa-sha2-nistp521-cert-v01@openssh.com" => EcdsaCert.FromBlob(blob, ref i, upper),
            "ssh-ed25519-cert-v01@openssh.com" => Ed25519Cert.FromBlob(blob, ref i, upper),
            "sk-ecdsa-sha2-nistp256-cert-v01@openssh.com" => SkEcdsaCert.FromBlob(blob, ref i, upper),
            "sk-ssh-ed25519-cert-v01@openssh.com" => SkEd25519Cert.FromBlob(blob, ref i, upper),
            _ => throw new NotSupportedException("Unknown key type: " + type),
        };
    }

    /// <summary>
    /// Reads the public key of a DER X.509 certificate, or of a DER SubjectPublicKeyInfo.
    /// </summary>
    public static PublicKey PublicFromDer(ReadOnlySpan<byte> der, string host = null, Upper upper = null)
    {
        Asn1Sequence sequence = Asn1Sequence.GetInstance(der.ToArray());
        SubjectPublicKeyInfo info = sequence[0] is Asn1Sequence
            ? X509CertificateStructure.GetInstance(sequence).SubjectPublicKeyInfo
            : SubjectPublicKeyInfo.GetInstance(sequence);
        return FromSubjectPublicKeyInfo(info);
    }

    private static PublicKey FromSubjectPublicKeyInfo(SubjectPublicKeyInfo info)
    {
        string oid = info.Algorithm.Algorithm.Id;
        byte[] publicBytes = info.PublicKey.GetBytes();
        switch (oid)
        {
            case "1.2.840.113549.1.1.1":
                return RsaKey.FromPublicAsn1(publicBytes);
            case "1.2.840.10040.4.1":
            {
                byte[] parameters = Asn1Sequence.GetInstance(info.Algorithm.Parameters).GetEncoded();
                int i = 0;
                return DsaKey.FromPublicPkcs8(((Span<byte>)parameters).ReadAsnSequence(ref i), publicBytes);
            }
            case "1.2.840.10045.2.1":
                return EcdsaKey.FromPkcs8(publicBytes, NistNameOf(info.Algorithm.Parameters));
            default:
                throw new NotSupportedException("Unsupported public key algorithm " + oid);
        }
    }

    private static string NistNameOf(Asn1Encodable parameters)
    {
        string name = Oid.NistName(DerObjectIdentifier.GetInstance(parameters).Id);
        return name ?? throw new NotSupportedException("Unsupported curve");
    }

    #endregion

    #region Reading text

    public static SshKeyFormat GetFileTypeFromText(string text)
    {
        string t = text.TrimStart();
        if (t.StartsWith("PuTTY-User-Key-File-", StringComparison.Ordinal))
            return SshKeyFormat.PUTTY;
        if (t.StartsWith("-----BEGIN OPENSSH PRIVATE KEY-----", StringComparison.Ordinal))
            return SshKeyFormat.OPEN_SSH;
        if (t.StartsWith("-----BEGIN RSA PRIVATE KEY-----", StringComparison.Ordinal)
            || t.StartsWith("-----BEGIN DSA PRIVATE KEY-----", StringComparison.Ordinal)
            || t.StartsWith("-----BEGIN EC PRIVATE KEY-----", StringComparison.Ordinal))
            return SshKeyFormat.PKCS1_PEM;
        if (t.StartsWith("-----BEGIN PRIVATE KEY-----", StringComparison.Ordinal)
            || t.StartsWith("-----BEGIN ENCRYPTED PRIVATE KEY-----", StringComparison.Ordinal))
            return SshKeyFormat.PKCS8_PEM;
        if (t.StartsWith("---- BEGIN SSH2 PUBLIC KEY ----", StringComparison.Ordinal))
            return SshKeyFormat.PUBLIC;
        if (t.StartsWith("-----BEGIN RSA PUBLIC KEY-----", StringComparison.Ordinal))
            return SshKeyFormat.PUBLIC_PKCS1_PEM;
        if (t.StartsWith("-----BEGIN PUBLIC KEY-----", StringComparison.Ordinal))
            return SshKeyFormat.PUBLIC_PKCS8_PEM;

        string first = t.Split([' ', '\t', '\r', '\n'], 2)[0];
        if (first.EndsWith("-cert-v01@openssh.com", StringComparison.Ordinal))
            return SshKeyFormat.CERTIFICATE;
        if (first.StartsWith("ssh-", StringComparison.Ordinal) || first.StartsWith("ecdsa-", StringComparison.Ordinal)
            || first.StartsWith("sk-", StringComparison.Ordinal))
            return SshKeyFormat.PUBLIC_OPEN_SSH;
        return SshKeyFormat.UNKNOWN;
    }

    /// <summary>
    /// Reads a public key in any public format, or the public half of a private key file.
    /// </summary>
    public static PublicKey ParsePublic(string text, Upper upper)
    {
        switch (GetFileTypeFromText(text))
        {
            case SshKeyFormat.PUBLIC_OPEN_SSH:
            case SshKeyFormat.CERTIFICATE:
            {
                string[] parts = text.Trim().Split([' ', '\t'], 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2)
                    throw new InvalidDataException("Invalid public key text");
                PublicKey key = PublicFromBlob(Convert.FromBase64String(parts[1]), upper);
                key.Comment = parts.Length > 2 ? parts[2].Trim() : string.Empty;
                return key;
            }
            case SshKeyFormat.PUBLIC:
            {
                string body = ReadRfc4716(text, out string comment);
                PublicKey key = PublicFromBlob(Convert.FromBase64String(body), upper);
                key.Comment = comment;
                return key;
            }
            case SshKeyFormat.PUBLIC_PKCS1_PEM:
                return RsaKey.FromPublicAsn1(ReadPem(text, out _));
            case SshKeyFormat.PUBLIC_PKCS8_PEM:
                return PublicFromDer(ReadPem(text, out _), upper: upper);
            case SshKeyFormat.UNKNOWN:
                throw new InvalidDataException("Unknown key format");
            default:
                return ParsePrivate(text, null, upper, true) ?? throw new InvalidDataException("The public key can't be read without the password");
        }
    }

    /// <summary>
    /// Reads a private key. Returns null when the key is encrypted and the password is missing or
    /// wrong. With isPublicOnly, only what the public half needs is read, where the format allows
    /// it without decrypting.
    /// </summary>
    public static PublicKey ParsePrivate(string text, string password, Upper upper, bool isPublicOnly = false)
    {
        switch (GetFileTypeFromText(text))
        {
            case SshKeyFormat.OPEN_SSH:
                return ReadOpenSsh(ReadPem(text, out _), password, upper, isPublicOnly);
            case SshKeyFormat.PUTTY:
                return ReadPutty(text, password, isPublicOnly);
            case SshKeyFormat.PKCS1_PEM:
                return ReadPkcs1(text, password);
            case SshKeyFormat.PKCS8_PEM:
                return ReadPkcs8(text, password, upper);
            default:
                throw new InvalidDataException("Unknown private key format");
        }
    }

    /// <summary>
    /// The base64 body of a PEM block, with its headers (such as DEK-Info) returned apart.
    /// </summary>
    private static byte[] ReadPem(string text, out string headers)
    {
        StringBuilder body = new();
        StringBuilder head = new();
        bool inside = false;
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.StartsWith("-----BEGIN ", StringComparison.Ordinal))
            {
                inside = true;
            }
            else if (line.StartsWith("-----END ", StringComparison.Ordinal))
            {
                break;
            }
            else if (inside)
            {
                if (line.Contains(':'))
                    head.Append(line).Append('\n');
                else
                    body.Append(line);
            }
        }

        headers = head.ToString();
        return Convert.FromBase64String(body.ToString());
    }

    private static string ReadRfc4716(string text, out string comment)
    {
        comment = string.Empty;
        StringBuilder body = new();
        string[] lines = text.Split('\n');
        for (int n = 0; n < lines.Length; n++)
        {
            string line = lines[n].Trim();
            if (line.StartsWith("----", StringComparison.Ordinal) || line.Length == 0)
                continue;
            // Base64 has no colon, so a line with one is a header.
            int colon = line.IndexOf(':');
            if (colon > 0)
            {
                // A header, possibly continued on the next lines with a trailing backslash.
                string value = line.Substring(colon + 1).Trim();
                while (value.EndsWith('\\') && n + 1 < lines.Length)
                    value = value[..^1] + lines[++n].Trim();
                if (line.StartsWith("Comment", StringComparison.OrdinalIgnoreCase))
                    comment = value.Trim('"');
                continue;
            }
            body.Append(line);
        }

        return body.ToString();
    }

    private static PublicKey ReadOpenSsh(byte[] data, string password, Upper upper, bool isPublicOnly)
    {
        Span<byte> blob = data;
        if (data.Length < OpenSshMagic.Length || Encoding.ASCII.GetString(data, 0, OpenSshMagic.Length) != OpenSshMagic)
            throw new InvalidDataException("Not an OpenSSH private key");

        int i = OpenSshMagic.Length;
        string cipher = blob.ReadSshUtf8String(ref i);
        string kdf = blob.ReadSshUtf8String(ref i);
        Span<byte> kdfOptions = blob.ReadSshString(ref i);
        int count = blob.ReadSshInt32(ref i);
        if (count != 1)
            throw new NotSupportedException("Only one key per file is supported");
        Span<byte> publicBlob = blob.ReadSshString(ref i);
        byte[] privateSection = blob.ReadSshString(ref i).ToArray();

        if (isPublicOnly)
            return PublicFromBlob(publicBlob, upper);

        if (cipher != "none")
        {
            if (string.IsNullOrEmpty(password))
                return null;
            if (kdf != "bcrypt")
                throw new NotSupportedException("Unsupported key derivation: " + kdf);
            int k = 0;
            byte[] salt = kdfOptions.ReadSshString(ref k).ToArray();
            int rounds = kdfOptions.ReadSshInt32(ref k);
            privateSection = OpenSshCrypt(cipher, password, salt, rounds, privateSection, false);
        }

        Span<byte> section = privateSection;
        int j = 0;
        if (section.ReadSshInt32(ref j) != section.ReadSshInt32(ref j))
            return null; // wrong password

        string type = section.ReadSshUtf8String(ref j);
        PublicKey key = type switch
        {
            "ssh-rsa" => RsaKey.FromOpenSshFile(section, ref j),
            "ssh-dss" => DsaKey.FromOpenSshFile(section, ref j),
            "ecdsa-sha2-nistp256" or "ecdsa-sha2-nistp384" or "ecdsa-sha2-nistp521" => EcdsaKey.FromOpenSshFile(section, ref j),
            "ssh-ed25519" => Ed25519Key.FromOpenSshFile(section, ref j),
            "sk-ecdsa-sha2-nistp256@openssh.com" => SkEcdsaKey.FromOpenSshFile(section, ref j),
            "sk-ssh-ed25519@openssh.com" => SkEd25519Key.FromOpenSshFile(section, ref j),
            _ => throw new NotSupportedException("Unknown key type: " + type),
        };
        key.Comment = section.ReadSshUtf8String(ref j);
        return key;
    }

    /// <summary>
    /// aes256-ctr or aes256-cbc over the private section, keyed by bcrypt_pbkdf.
    /// </summary>
    private static byte[] OpenSshCrypt(string cipher, string password, byte[] salt, int rounds, byte[] data, bool isEncrypt)
    {
        byte[] keyIv = BcryptPbkdf.Derive(Encoding.UTF8.GetBytes(password), salt, rounds, 48);
        KeyParameter key = new(keyIv, 0, 32);
        ParametersWithIV parameters = new(key, keyIv, 32, 16);
        Org.BouncyCastle.Crypto.IBlockCipher aes = new AesEngine();
        Org.BouncyCastle.Crypto.IBufferedCipher engine = cipher switch
        {
            "aes256-ctr" => new Org.BouncyCastle.Crypto.BufferedBlockCipher(new SicBlockCipher(aes)),
            "aes256-cbc" => new Org.BouncyCastle.Crypto.BufferedBlockCipher(new CbcBlockCipher(aes)),
            _ => throw new NotSupportedException("Unsupported cipher: " + cipher),
        };
        engine.Init(isEncrypt, parameters);
        return engine.DoFinal(data);
    }

    private static PublicKey ReadPutty(string text, string password, bool isPublicOnly)
    {
        string[] lines = text.Replace("\r", string.Empty).Split('\n');
        int n = 0;
        string Header(string name)
        {
            while (n < lines.Length && lines[n].Trim().Length == 0)
                n++;
            if (n >= lines.Length || !lines[n].StartsWith(name + ":", StringComparison.Ordinal))
                throw new InvalidDataException("PuTTY key: " + name + " expected");
            return lines[n++].Substring(name.Length + 1).Trim();
        }
        byte[] Lines(string name)
        {
            int count = int.Parse(Header(name), CultureInfo.InvariantCulture);
            StringBuilder sb = new();
            for (int k = 0; k < count; k++)
                sb.Append(lines[n++].Trim());
            return Convert.FromBase64String(sb.ToString());
        }

        int version = lines[0].StartsWith("PuTTY-User-Key-File-3", StringComparison.Ordinal) ? 3 : 2;
        string algo = Header("PuTTY-User-Key-File-" + version);
        string encryption = Header("Encryption");
        string comment = Header("Comment");
        byte[] publicBlob = Lines("Public-Lines");

        bool isEncrypted = encryption != "none";
        byte[] cipherKey = null, iv = new byte[16], macKey;
        if (version == 3 && isEncrypted)
        {
            string derivation = Header("Key-Derivation");
            int memory = int.Parse(Header("Argon2-Memory"), CultureInfo.InvariantCulture);
            int passes = int.Parse(Header("Argon2-Passes"), CultureInfo.InvariantCulture);
            int parallelism = int.Parse(Header("Argon2-Parallelism"), CultureInfo.InvariantCulture);
            byte[] salt = Convert.FromHexString(Header("Argon2-Salt"));
            if (!isPublicOnly && string.IsNullOrEmpty(password))
                return null;
            byte[] derived = isPublicOnly ? new byte[80] : Argon2(derivation, password, salt, memory, passes, parallelism, 80);
            cipherKey = derived[..32];
            iv = derived[32..48];
            macKey = derived[48..];
        }
        else
        {
            if (isEncrypted && !isPublicOnly && string.IsNullOrEmpty(password))
                return null;
            macKey = version == 3 ? [] : SHA1.HashData(Encoding.UTF8.GetBytes("putty-private-key-file-mac-key" + (isEncrypted ? password : string.Empty)));
            if (isEncrypted && !isPublicOnly)
                cipherKey = PuttyV2CipherKey(password);
        }

        byte[] privateBlob = Lines("Private-Lines");
        string mac = Header("Private-MAC");

        PublicKey key;
        if (isPublicOnly)
        {
            key = FromPutty(algo, publicBlob, privateBlob, true);
        }
        else
        {
            if (isEncrypted)
            {
                using Aes aes = Aes.Create();
                aes.Key = cipherKey;
                privateBlob = aes.DecryptCbc(privateBlob, iv, PaddingMode.None);
            }

            byte[] expected = PuttyMac(version, macKey, algo, encryption, comment, publicBlob, privateBlob);
            if (!Convert.ToHexString(expected).Equals(mac, StringComparison.OrdinalIgnoreCase))
            {
                if (isEncrypted)
                    return null; // wrong password
                throw new InvalidDataException("PuTTY key MAC check failed");
            }

            key = FromPutty(algo, publicBlob, privateBlob, false);
        }

        key.Comment = comment;
        return key;
    }

    private static PublicKey FromPutty(string algo, Span<byte> publicBlob, Span<byte> privateBlob, bool isPublicOnly)
    {
        return algo switch
        {
            "ssh-rsa" => RsaKey.FromPuttyFile(publicBlob, privateBlob, isPublicOnly),
            "ssh-dss" => DsaKey.FromPuttyFile(publicBlob, privateBlob, isPublicOnly),
            "ecdsa-sha2-nistp256" or "ecdsa-sha2-nistp384" or "ecdsa-sha2-nistp521" => EcdsaKey.FromPuttyFile(publicBlob, privateBlob, isPublicOnly),
            "ssh-ed25519" => Ed25519Key.FromPuttyFile(publicBlob, privateBlob, isPublicOnly),
            _ => throw new NotSupportedException("Unknown key type: " + algo),
        };
    }

    private static byte[] PuttyV2CipherKey(string password)
    {
        byte[] pass = Encoding.UTF8.GetBytes(password);
        byte[] key = new byte[40];
        for (int k = 0; k < 2; k++)
        {
            byte[] input = new byte[4 + pass.Length];
            input[3] = (byte)k;
            pass.CopyTo(input, 4);
            SHA1.HashData(input).CopyTo(key, k * 20);
        }

        return key[..32];
    }

    private static byte[] PuttyMac(int version, byte[] macKey, string algo, string encryption, string comment, byte[] publicBlob, byte[] privateBlob)
    {
        WorkBuffer data = new(publicBlob.Length + privateBlob.Length + 100);
        data.WriteSshString(algo);
        data.WriteSshString(encryption);
        data.WriteSshString(comment);
        data.WriteSshString(publicBlob);
        data.WriteSshString(privateBlob);
        return version == 3 ? HMACSHA256.HashData(macKey, data.Span) : HMACSHA1.HashData(macKey, data.Span);
    }

    private static byte[] Argon2(string type, string password, byte[] salt, int memory, int passes, int parallelism, int length)
    {
        int argonType = type switch
        {
            "Argon2d" => Argon2Parameters.Argon2d,
            "Argon2i" => Argon2Parameters.Argon2i,
            "Argon2id" => Argon2Parameters.Argon2id,
            _ => throw new NotSupportedException("Unsupported key derivation: " + type),
        };
        Argon2Parameters parameters = new Argon2Parameters.Builder(argonType)
            .WithVersion(Argon2Parameters.Version13)
            .WithMemoryAsKB(memory)
            .WithIterations(passes)
            .WithParallelism(parallelism)
            .WithSalt(salt)
            .Build();
        Argon2BytesGenerator generator = new();
        generator.Init(parameters);
        byte[] output = new byte[length];
        generator.GenerateBytes(Encoding.UTF8.GetBytes(password), output);
        return output;
    }

    private static PublicKey ReadPkcs1(string text, string password)
    {
        byte[] der = ReadPem(text, out string headers);
        if (headers.Contains("Proc-Type: 4,ENCRYPTED", StringComparison.Ordinal))
        {
            if (string.IsNullOrEmpty(password))
                return null;
            string dekInfo = headers.Split('\n').First(l => l.StartsWith("DEK-Info:", StringComparison.Ordinal));
            string[] dek = dekInfo.Substring(9).Trim().Split(',');
            try
            {
                der = Pkcs1Crypt(dek[0], Convert.FromHexString(dek[1]), password, der, false);
            }
            catch (CryptographicException)
            {
                return null; // wrong password: the padding doesn't check out
            }
        }

        string t = text.TrimStart();
        try
        {
            if (t.StartsWith("-----BEGIN RSA", StringComparison.Ordinal))
                return RsaKey.FromPrivateAsn1(der);
            if (t.StartsWith("-----BEGIN DSA", StringComparison.Ordinal))
                return DsaKey.FromPrivateAsn1(der);
            return EcdsaKey.FromPrivateAsn1(der);
        }
        catch (FormatException) when (headers.Length > 0)
        {
            return null; // decrypted with a wrong password
        }
    }

    private static PublicKey ReadPkcs8(string text, string password, Upper upper)
    {
        byte[] der = ReadPem(text, out _);
        PrivateKeyInfo info;
        if (text.TrimStart().StartsWith("-----BEGIN ENCRYPTED", StringComparison.Ordinal))
        {
            if (string.IsNullOrEmpty(password))
                return null;
            try
            {
                info = PrivateKeyInfoFactory.CreatePrivateKeyInfo(password.ToCharArray(), EncryptedPrivateKeyInfo.GetInstance(der));
            }
            catch (Exception e) when (e is Org.BouncyCastle.Crypto.InvalidCipherTextException or ArgumentException or InvalidOperationException or IOException)
            {
                return null; // wrong password
            }
        }
        else
        {
            info = PrivateKeyInfo.GetInstance(der);
        }

        string oid = info.PrivateKeyAlgorithm.Algorithm.Id;
        byte[] privateBlob = info.PrivateKeyData.GetOctets();
        switch (oid)
        {
            case "1.2.840.113549.1.1.1":
                return RsaKey.FromPrivateAsn1(privateBlob);
            case "1.2.840.10040.4.1":
            {
                Span<byte> parameters = Asn1Sequence.GetInstance(info.PrivateKeyAlgorithm.Parameters).GetEncoded();
                int i = 0;
                return DsaKey.FromPrivatePkcs8(parameters.ReadAsnSequence(ref i), privateBlob);
            }
            case "1.2.840.10045.2.1":
                return EcdsaKey.FromPrivatePkcs8(privateBlob, NistNameOf(info.PrivateKeyAlgorithm.Parameters), upper);
            default:
                throw new NotSupportedException("Unsupported private key algorithm " + oid);
        }
    }

    /// <summary>
    /// OpenSSL's PEM encryption: the key is EVP_BytesToKey(MD5) of the password and the first
    /// eight bytes of the IV.
    /// </summary>
    private static byte[] Pkcs1Crypt(string algorithm, byte[] iv, string password, byte[] data, bool isEncrypt)
    {
        int keySize = algorithm switch
        {
            "AES-128-CBC" => 16,
            "AES-192-CBC" => 24,
            "AES-256-CBC" => 32,
            "DES-EDE3-CBC" => 24,
            _ => throw new NotSupportedException("Unsupported PEM encryption: " + algorithm),
        };
        byte[] pass = Encoding.UTF8.GetBytes(password);
        byte[] key = new byte[keySize];
        byte[] previous = [];
        for (int filled = 0; filled < keySize;)
        {
            byte[] block = MD5.HashData([.. previous, .. pass, .. iv.AsSpan(0, 8)]);
            int take = Math.Min(block.Length, keySize - filled);
            Array.Copy(block, 0, key, filled, take);
            filled += take;
            previous = block;
        }

        using SymmetricAlgorithm cipher = algorithm.StartsWith("AES", StringComparison.Ordinal) ? Aes.Create() : TripleDES.Create();
        cipher.Key = key;
        return isEncrypt ? cipher.EncryptCbc(data, iv) : cipher.DecryptCbc(data, iv);
    }

    #endregion

    #region Writing text

    protected static void SaveBase64(StringBuilder sb, byte[] bytes, int lineLength)
    {
        string text = Convert.ToBase64String(bytes);
        for (int i = 0; i < text.Length; i += lineLength)
        {
            sb.Append(text, i, Math.Min(lineLength, text.Length - i)).Append('\n');
        }
    }

    private static string Pem(string label, byte[] der, string headers = null)
    {
        StringBuilder sb = new();
        sb.Append("-----BEGIN ").Append(label).Append("-----\n");
        if (headers != null)
            sb.Append(headers).Append('\n');
        SaveBase64(sb, der, 64);
        sb.Append("-----END ").Append(label).Append("-----\n");
        return sb.ToString();
    }

    protected static string SavePkcs1Common(byte[] der, string label, string password, SshPkcs1Encryption encryptionType, Upper upper)
    {
        label += " PRIVATE KEY";
        if (string.IsNullOrEmpty(password) || encryptionType == SshPkcs1Encryption.None)
            return Pem(label, der);

        string algorithm = encryptionType switch
        {
            SshPkcs1Encryption.AES_128_CBC => "AES-128-CBC",
            SshPkcs1Encryption.AES_192_CBC => "AES-192-CBC",
            SshPkcs1Encryption.AES_256_CBC => "AES-256-CBC",
            SshPkcs1Encryption.DES_EDE3_CBC => "DES-EDE3-CBC",
            _ => throw new NotSupportedException(),
        };
        byte[] iv = RandomNumberGenerator.GetBytes(algorithm.StartsWith("AES", StringComparison.Ordinal) ? 16 : 8);
        byte[] crypted = Pkcs1Crypt(algorithm, iv, password, der, true);
        return Pem(label, crypted, $"Proc-Type: 4,ENCRYPTED\nDEK-Info: {algorithm},{Convert.ToHexString(iv)}\n");
    }

    protected static string SavePkcs8Common(byte[] der, string password, SshPkcs8Encryption encryptionType, int rounds, Upper upper)
    {
        if (string.IsNullOrEmpty(password) || encryptionType == SshPkcs8Encryption.None)
            return Pem("PRIVATE KEY", der);

        string oid = encryptionType switch
        {
            SshPkcs8Encryption.MD5_DES => "1.2.840.113549.1.5.3",
            SshPkcs8Encryption.SHA1_DES => "1.2.840.113549.1.5.10",
            SshPkcs8Encryption.SHA1_RC4_128 => "1.2.840.113549.1.12.1.1",
            SshPkcs8Encryption.SHA1_3DES => "1.2.840.113549.1.12.1.3",
            SshPkcs8Encryption.SHA1_2DES => "1.2.840.113549.1.12.1.4",
            _ => throw new NotSupportedException(),
        };
        EncryptedPrivateKeyInfo info = EncryptedPrivateKeyInfoFactory.CreateEncryptedPrivateKeyInfo(
            new DerObjectIdentifier(oid), password.ToCharArray(), RandomNumberGenerator.GetBytes(8), rounds,
            PrivateKeyFactory.CreateKey(der));
        return Pem("ENCRYPTED PRIVATE KEY", info.GetEncoded());
    }

    protected static string SavePublicPkcs8Common(byte[] der, Upper upper)
    {
        return Pem("PUBLIC KEY", der);
    }

    /// <summary>
    /// RFC 4716 public key with the comment as header.
    /// </summary>
    public static string SavePublic(PublicKey key, Upper upper)
    {
        StringBuilder sb = new();
        sb.Append("---- BEGIN SSH2 PUBLIC KEY ----\n");
        sb.Append("Comment: \"").Append(key.Comment).Append("\"\n");
        SaveBase64(sb, Convert.FromBase64String(Base64Blob(key, true)), 64);
        sb.Append("---- END SSH2 PUBLIC KEY ----\n");
        return sb.ToString();
    }

    public static string SavePublicOpenSsh(PublicKey key, Upper upper)
    {
        string line = key.AlgoName + " " + Base64Blob(key, true);
        return string.IsNullOrEmpty(key.Comment) ? line + "\n" : line + " " + key.Comment + "\n";
    }

    public static string SavePublicBlob(PublicKey key, Upper upper)
    {
        return Base64Blob(key, true);
    }

    /// <summary>
    /// OpenSSH private key file; with a password it is encrypted with aes256-ctr keyed by
    /// bcrypt_pbkdf over the given rounds.
    /// </summary>
    public static string SaveOpenSsh(string password, int rounds, PublicKey key, Upper upper)
    {
        PublicKey baseKey = key.BaseKey;
        bool isEncrypted = !string.IsNullOrEmpty(password);
        int blockSize = isEncrypted ? 16 : 8;

        WorkBuffer section = new(500);
        uint check = BitConverter.ToUInt32(RandomNumberGenerator.GetBytes(4));
        section.WriteSshUint32(check);
        section.WriteSshUint32(check);
        section.WriteSshString(baseKey.TypeName);
        baseKey.SaveOpenSsh(section);
        section.WriteSshString(key.Comment);
        for (byte pad = 1; section.Size % blockSize != 0; pad++)
            section.WriteSshInt8(pad);

        byte[] salt = RandomNumberGenerator.GetBytes(16);
        WorkBuffer kdfOptions = new(30);
        if (isEncrypted)
        {
            kdfOptions.WriteSshString(salt);
            kdfOptions.WriteSshInt32(rounds);
        }

        WorkBuffer publicBlob = new(100);
        baseKey.AppendPublicBlob(publicBlob);

        WorkBuffer file = new(1000);
        file.Append(Encoding.ASCII.GetBytes(OpenSshMagic));
        file.WriteSshString(isEncrypted ? "aes256-ctr" : "none");
        file.WriteSshString(isEncrypted ? "bcrypt" : "none");
        file.WriteSshString(kdfOptions.Span);
        file.WriteSshInt32(1);
        file.Append(publicBlob.Span);
        file.WriteSshString(isEncrypted ? OpenSshCrypt("aes256-ctr", password, salt, rounds, section.Span.ToArray(), true) : section.Span);

        StringBuilder sb = new();
        sb.Append("-----BEGIN OPENSSH PRIVATE KEY-----\n");
        SaveBase64(sb, file.Span.ToArray(), 70);
        sb.Append("-----END OPENSSH PRIVATE KEY-----\n");
        return sb.ToString();
    }

    /// <summary>
    /// PuTTY key file version 3; with a password it is encrypted with aes256-cbc keyed by
    /// Argon2id.
    /// </summary>
    public static string SavePrivatePutty(string password, PublicKey key, Upper upper)
    {
        PublicKey baseKey = key.BaseKey;
        WorkBuffer privateBuffer = new(500);
        WorkBuffer publicBuffer = new(500);
        baseKey.SavePutty(privateBuffer, publicBuffer);

        bool isEncrypted = !string.IsNullOrEmpty(password);
        string encryption = isEncrypted ? "aes256-cbc" : "none";
        byte[] privateBlob = privateBuffer.Span.ToArray();
        byte[] publicBlob = publicBuffer.Span.ToArray();

        StringBuilder header = new();
        byte[] macKey = [];
        byte[] crypted = privateBlob;
        if (isEncrypted)
        {
            const int memory = 8192, passes = 13, parallelism = 1;
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            byte[] derived = Argon2("Argon2id", password, salt, memory, passes, parallelism, 80);
            macKey = derived[48..];
            int padding = 16 - privateBlob.Length % 16;
            if (padding < 16)
                privateBlob = [.. privateBlob, .. RandomNumberGenerator.GetBytes(padding)];
            using Aes aes = Aes.Create();
            aes.Key = derived[..32];
            crypted = aes.EncryptCbc(privateBlob, derived[32..48], PaddingMode.None);
            header.Append("Key-Derivation: Argon2id\n")
                .Append("Argon2-Memory: ").Append(memory).Append('\n')
                .Append("Argon2-Passes: ").Append(passes).Append('\n')
                .Append("Argon2-Parallelism: ").Append(parallelism).Append('\n')
                .Append("Argon2-Salt: ").Append(Convert.ToHexString(salt).ToLowerInvariant()).Append('\n');
        }

        byte[] mac = PuttyMac(3, macKey, baseKey.TypeName, encryption, key.Comment, publicBlob, privateBlob);

        StringBuilder sb = new();
        sb.Append("PuTTY-User-Key-File-3: ").Append(baseKey.TypeName).Append('\n');
        sb.Append("Encryption: ").Append(encryption).Append('\n');
        sb.Append("Comment: ").Append(key.Comment).Append('\n');
        string publicText = Convert.ToBase64String(publicBlob);
        sb.Append("Public-Lines: ").Append((publicText.Length + 63) / 64).Append('\n');
        SaveBase64(sb, publicBlob, 64);
        sb.Append(header);
        string privateText = Convert.ToBase64String(crypted);
        sb.Append("Private-Lines: ").Append((privateText.Length + 63) / 64).Append('\n');
        SaveBase64(sb, crypted, 64);
        sb.Append("Private-MAC: ").Append(Convert.ToHexString(mac).ToLowerInvariant()).Append('\n');
        return sb.ToString();
    }

    #endregion
}
