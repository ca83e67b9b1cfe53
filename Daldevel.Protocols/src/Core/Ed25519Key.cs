/*
 * Holds an Ed25519 key pair as BouncyCastle parameters and converts it between the SSH wire format
 * and the OpenSSH and PuTTY key file layouts. Static factories build an instance in four ways:
 * from a public blob, from a file blob, from a certificate's parameters, or by generating a fresh
 * random pair. The Append and Save methods write the key back out through WorkBuffer
 * length-prefixed strings. Signing and verification run BouncyCastle's Ed25519Signer over the raw
 * data, so the SHA selection members have no effect here. Methods that write private material
 * throw unless both halves are set.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using System;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core;

internal class Ed25519Key : PublicKey
{
    /// <summary>
    /// Stays null for instances built by FromBlob or by a public-only PuTTY load, so the methods
    /// that write private data throw for those keys.
    /// </summary>
    protected Ed25519PrivateKeyParameters pri = null;
    protected Ed25519PublicKeyParameters pub = null;

    public override string AlgoName => "ssh-ed25519";

    public override string AlgoSignatureName => "ssh-ed25519";

    internal override PublicKey BaseKey => this;

    public override Certificate Cert => Certificate.Empty;

    public override bool IsCert => false;

    public override bool IsSha1 => true;
    public override bool IsSha256 => false;
    public override bool IsSha512 => false;

    public override string NistName => "none";

    public override PublicKey.Provider ProviderType => PublicKey.Provider.LOCAL;

    public override string SignatureName => "ssh-ed25519";

    public override SshKeyType Type => SshKeyType.ED25519;
    public override string TypeName => "ssh-ed25519";

    public Ed25519Key()
    {

    }

    /// <summary>
    /// Copies only the references to the parameter objects, so the new instance shares them with
    /// the source.
    /// </summary>
    public Ed25519Key(Ed25519Key other)
    {
        this.pri = other.pri;
        this.pub = other.pub;
    }

    /// <summary>
    /// Writes the type name and the public key as SSH strings, then one string holding the private
    /// encoding followed by the public encoding. StartString reserves the length prefix, and
    /// CompleteString fills it in once the contents are written.
    /// </summary>
    public override void AppendIdentityBlob(WorkBuffer buffer)
    {
        if (this.pub is null || this.pri is null)
        {
            throw new Exception();
        }

        buffer.WriteSshString("ssh-ed25519");
        buffer.WriteSshString(this.pub.GetEncoded());

        int pos = buffer.StartString();
        buffer.Append(this.pri.GetEncoded());
        buffer.Append(this.pub.GetEncoded());
        buffer.CompleteString(pos);
    }

    /// <summary>
    /// Unlike the identity blob, the type name and public key are wrapped together in one outer
    /// length-prefixed string.
    /// </summary>
    public override void AppendPublicBlob(WorkBuffer buffer)
    {
        if (this.pub is null)
        {
            throw new Exception();
        }

        int pos = buffer.StartString();
        buffer.WriteSshString("ssh-ed25519");
        buffer.WriteSshString(this.pub.GetEncoded());
        buffer.CompleteString(pos);
    }

    public static Ed25519Key From(Ed25519Cert cert)
    {
        return new Ed25519Key
        {
            pri = cert.pri,
            pub = cert.pub,
        };
    }

    /// <summary>
    /// Reads one SSH string at the index, which advances past it, and treats it as the encoded
    /// public key, so the caller must already have consumed the type name.
    /// </summary>
    public static Ed25519Key FromBlob(Span<byte> data, ref int i)
    {
        var key = new Ed25519Key();

        var pubData = data.ReadSshString(ref i);

        key.pub = new Ed25519PublicKeyParameters(pubData);

        return key;
    }

    /// <summary>
    /// Expects the index to sit just after the type name. It reads the public key string, then a
    /// string whose first 32 bytes become the private key, which matches the layout SaveOpenSsh
    /// writes.
    /// </summary>
    public static Ed25519Key FromOpenSshFile(Span<byte> blob, ref int index)
    {
        Ed25519Key key = new Ed25519Key();

        var pub = blob.ReadSshString(ref index);

        // File format stores an encoded ssh Private key with adjoining public key

        var sshdat = blob.ReadSshString(ref index);
        key.pri = new Ed25519PrivateKeyParameters(sshdat.Slice(0, 32));
        key.pub = new Ed25519PublicKeyParameters(pub);

        return key;
    }

    /// <summary>
    /// The private blob is read from its own start, and only the first 32 bytes of its first string
    /// are used. When isPublicOnly is set, the private blob is never touched and pri stays null.
    /// </summary>
    public static Ed25519Key FromPuttyFile(Span<byte> publicBlob, Span<byte> privateBlob, bool isPublicOnly)
    {
        Ed25519Key key = new Ed25519Key();

        int i = 0;
        publicBlob.ReadSshString(ref i); // Last read for Public is the keytype

        var pub = publicBlob.ReadSshString(ref i);
        key.pub = new Ed25519PublicKeyParameters(pub);

        if (!isPublicOnly)
        {
            i = 0;
            var pri = privateBlob.ReadSshString(ref i);
            key.pri = new Ed25519PrivateKeyParameters(pri.Slice(0, 32));
        }

        return key;
    }

    public static Ed25519Key Generate()
    {
        Ed25519KeyPairGenerator gen = new Ed25519KeyPairGenerator();
        // Each call seeds the generator with a new SecureRandom instance.
        gen.Init(new KeyGenerationParameters(new SecureRandom(), 256));

        AsymmetricCipherKeyPair keypair = gen.GenerateKeyPair();

        return new Ed25519Key
        {
            pri = (Ed25519PrivateKeyParameters)keypair.Private,
            pub = (Ed25519PublicKeyParameters)keypair.Public
        };
    }

    public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
    {
        algo = "ED25519";
        bitcount = 256;
        type = SshKeyType.ED25519;
    }

    /// <summary>
    /// Returns false when no public key is set; otherwise it defers to the parameter object's
    /// Equals.
    /// </summary>
    public bool IsEqualTo(Ed25519PublicKeyParameters keyData)
    {
        if (this.pub is null || !this.pub.Equals(keyData))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Compares by encoded public key bytes, so two instances loaded separately from the same key
    /// are equal. Reference identity returns true at once, and a missing public key on either side
    /// yields false.
    /// </summary>
    protected override bool IsEqualTo(PublicKey other)
    {
        if(this == other)
        {
            return true;
        }

        if(other is not Ed25519Key otherKey)
        {
            return false;
        }

        if(this.pub is null || otherKey.pub is null)
        {
            return false;
        }

        byte[] keyData = this.pub.GetEncoded();
        byte[] otherData = otherKey.pub.GetEncoded();

        if(!keyData.AsSpan().SequenceEqual(otherData))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Ed25519 signs the data directly, so the hash selection calls do nothing.
    /// </summary>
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
    /// Writes the public key string, then one string of private bytes followed by public bytes,
    /// which is the layout FromOpenSshFile reads back.
    /// </summary>
    public override void SaveOpenSsh(WorkBuffer privateBlob)
    {
        if(this.pub is null || this.pri is null)
        {
            throw new Exception();
        }

        privateBlob.WriteSshString(this.pub.GetEncoded());

        int pos = privateBlob.StartString();
        privateBlob.Append(pri.GetEncoded());
        privateBlob.Append(pub.GetEncoded());
        privateBlob.CompleteString(pos);
    }

    /// <summary>
    /// The public blob gets the type name and the public key. The private blob gets a single string
    /// holding just the 32 private key bytes, which FromPuttyFile slices back out.
    /// </summary>
    public override void SavePutty(WorkBuffer privateBlob, WorkBuffer publicBlob)
    {
        if(this.pub is null || this.pri is null)
        {
            throw new Exception();
        }

        publicBlob.WriteSshString("ssh-ed25519");
        publicBlob.WriteSshString(this.pub.GetEncoded());

        privateBlob.WriteSshString(this.pri.GetEncoded().AsSpan(0, 32));
    }

    /// <summary>
    /// Completes synchronously without using upper. The output is an outer string that contains the
    /// signature name and the raw signature bytes.
    /// </summary>
    public override Task SignAsync(WorkBuffer output, ReadOnlyMemory<byte> data, Upper upper)
    {
        var eng = new Ed25519Signer();
        eng.Init(true, this.pri);
        eng.BlockUpdate(data.Span);
        byte[] result = eng.GenerateSignature();
        int pos = output.StartString();
        output.WriteSshString(this.SignatureName);
        output.WriteSshString(result);
        output.CompleteString(pos);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The signature span goes straight to the signer, so it must be the raw Ed25519 signature, not
    /// the wrapped form that SignAsync writes.
    /// </summary>
    public override bool Verify(Span<byte> signature, Span<byte> data)
    {
        var eng = new Ed25519Signer();
        eng.Init(false, this.pub);
        eng.BlockUpdate(data);
        return eng.VerifySignature(signature.ToArray());
    }
}
