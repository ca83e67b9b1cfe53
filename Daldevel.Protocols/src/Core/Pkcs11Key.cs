/*
 * Wraps a parsed public key whose private half is held on a PKCS#11 token, identified by a slot
 * and a key id. Descriptive members and verification are forwarded to the inner key. Signing
 * hashes the data locally and hands only the digest to the provider, DER-wrapped for RSA. It then
 * reformats the token's result into an SSH signature blob. Only RSA and ECDSA keys can sign; any
 * other type throws.
 */
namespace Daldevel.Protocols.Core;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Math;
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

internal class Pkcs11Key : PublicKey
{
    private readonly PublicKey key;
    /// <summary>
    /// Identifies the key object within the slot, and is stored by reference without copying.
    /// </summary>
    private readonly byte[] keyId;
    private readonly Pkcs11 provider;
    private readonly ulong slotId;

    public override string AlgoName => this.key.AlgoName;

    public override string AlgoSignatureName => this.key.AlgoSignatureName;

    internal override PublicKey BaseKey => this.key.BaseKey;

    public override Certificate Cert => this.key.Cert;

    public override string Comment
    {
        get => this.key.Comment;
        set => this.key.Comment = value;
    }

    public override bool IsCert => this.key.IsCert;

    public override bool IsSha1 => this.key.IsSha1;

    public override bool IsSha256 => this.key.IsSha256;

    public override bool IsSha512 => this.key.IsSha512;

    public override string NistName => this.key.NistName;

    public override PublicKey.Provider ProviderType => PublicKey.Provider.PKCS11;

    public override string SignatureName => this.key.SignatureName;

    public override SshKeyType Type => this.key.Type;

    public override string TypeName => this.key.TypeName;

    public Pkcs11Key(PublicKey key, Pkcs11 provider, ulong slotId, byte[] keyId)
    {
        this.key = key;
        this.provider = provider;
        this.keyId = keyId;
        this.slotId = slotId;
    }

    public override void AppendPublicBlob(WorkBuffer buffer) => this.key.AppendPublicBlob(buffer);

    public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type) => this.key.GetAlgo(out algo, out bitcount, out type);

    /// <summary>
    /// Always throws, because equality is defined only on the underlying key types reachable
    /// through BaseKey.
    /// </summary>
    protected override bool IsEqualTo(PublicKey other)
    {
        throw new NotImplementedException("can only be called on main key types");
    }

    public override void MakeSha1() => this.key.MakeSha1();

    public override void MakeSha256() => this.key.MakeSha256();

    public override void MakeSha512() => this.key.MakeSha512();

    public override async Task SignAsync(WorkBuffer output, ReadOnlyMemory<byte> data, Upper upper)
    {
        // For RSA the hash follows the key's SHA mode. SHA-1 is checked first, then SHA-256, and
        // SHA-512 is used when neither of those is set.
        if (this.key.Type == SshKeyType.RSA)
        {
            byte[] hashData;
            string oid;

            if (this.key.IsSha1)
            {
                hashData = System.Security.Cryptography.SHA1.HashData(data.Span);
                oid = "1.3.14.3.2.26";
            }
            else if (this.key.IsSha256)
            {
                hashData = System.Security.Cryptography.SHA256.HashData(data.Span);
                oid = "2.16.840.1.101.3.4.2.1";
            }
            else
            {
                hashData = System.Security.Cryptography.SHA512.HashData(data.Span);
                oid = "2.16.840.1.101.3.4.2.3";
            }

            // Builds a DER sequence holding the algorithm identifier (the OID with a NULL
            // parameter) and an octet string with the digest. The token receives this encoding
            // rather than the bare digest.
            Asn1EncodableVector seq1 = new Asn1EncodableVector();
            Asn1EncodableVector seq2 = new Asn1EncodableVector();
            seq2.Add(new DerObjectIdentifier(oid));
            seq2.Add(DerNull.Instance);
            seq1.Add(new DerSequence(seq2));
            seq1.Add(new DerOctetString(hashData));

            var derSeq = new DerSequence(seq1);
            // encode
            hashData = derSeq.GetEncoded();

            // The slot id is narrowed to uint for the provider call, and the returned signature
            // bytes are written unchanged after the signature name.
            var signature = await this.provider.SignAsync((uint)this.slotId, this.keyId, this.key.Type, hashData);

            int rsa_pos = output.StartString();
            output.WriteSshString(this.SignatureName);
            output.WriteSshString(signature);
            output.CompleteString(rsa_pos);
        }
        else if (this.key.Type == SshKeyType.ECDSA)
        {
            byte[] hashData;

            // For ECDSA the digest is chosen by curve name. An unrecognized name throws before the
            // token is contacted.
            switch (this.key.NistName)
            {
                case "nistp256":
                    hashData = System.Security.Cryptography.SHA256.HashData(data.Span);
                    break;
                case "nistp384":
                    hashData = System.Security.Cryptography.SHA384.HashData(data.Span);
                    break;
                case "nistp521":
                    hashData = System.Security.Cryptography.SHA512.HashData(data.Span);
                    break;
                default: throw new Exception();
            }

            var signature = await this.provider.SignAsync((uint)this.slotId, this.keyId, this.key.Type, hashData);

            // The result is split into two equal halves read as unsigned magnitudes. For a 64-byte
            // nistp256 result, half is 32, so bytes 0 to 31 become brs and bytes 32 to 63 become
            // bss.
            int half = signature.Length / 2;
            BigInteger brs = new BigInteger(1, signature, 0, half);
            BigInteger bss = new BigInteger(1, signature, half, half);

            // The two mpints are nested in their own string inside the outer string. Two length
            // prefixes are therefore reserved, and the inner one is completed first.
            int dsa_pos = output.StartString();
            output.WriteSshString(this.SignatureName);

            int rs_pos = output.StartString();
            output.WriteSshMpint(brs);
            output.WriteSshMpint(bss);
            output.CompleteString(rs_pos);

            output.CompleteString(dsa_pos);
        }
        else throw new Exception();
    }

    public override bool Verify(Span<byte> signature, Span<byte> data) => this.key.Verify(signature, data);
}
