/*
 * Wraps a parsed key whose private half lives in an SSH agent. Descriptive members and
 * verification are forwarded to the inner key, while signing goes to the agent client along with
 * the stored blob that identifies the key. The constructor copies the blob, so the caller's span
 * can be reused afterwards.
 */
namespace Daldevel.Protocols.Core;

using System;
using System.Threading.Tasks;
using System.Linq;

internal class OpenSshAgentKey : PublicKey
{
    private readonly PublicKey key;
    private readonly AgentClient agent;
    /// <summary>
    /// Sent back to the agent unchanged with every sign request.
    /// </summary>
    private readonly byte[] keyBlob;

    public override string AlgoName => this.key.AlgoName;

    public override string AlgoSignatureName => this.key.AlgoSignatureName;

    internal override PublicKey BaseKey => this.key.BaseKey;

    public override Certificate Cert => this.key.Cert;

    public override string Comment
    {
        get => this.key.Comment;
        set => this.key.Comment = value;
    }

    public ReadOnlySpan<byte> KeyBlob => this.keyBlob;

    public override bool IsCert => this.key.IsCert;

    public override bool IsSha1 => this.key.IsSha1;

    public override bool IsSha256 => this.key.IsSha256;

    public override bool IsSha512 => this.key.IsSha512;

    public override string NistName => this.key.NistName;

    public override PublicKey.Provider ProviderType => PublicKey.Provider.AGENT;

    public override string SignatureName => this.key.SignatureName;

    public override SshKeyType Type => this.key.Type;

    public override string TypeName => this.key.TypeName;

    public OpenSshAgentKey(PublicKey key, Span<byte> keyBlob, AgentClient agent)
    {
        this.key = key;
        this.agent = agent;
        this.keyBlob = keyBlob.ToArray();
    }

    public override void AppendPublicBlob(WorkBuffer buffer) => this.key.AppendPublicBlob(buffer);

    /// <summary>
    /// Always throws, because equality is defined only on the underlying key types reachable
    /// through BaseKey.
    /// </summary>
    protected override bool IsEqualTo(PublicKey other)
    {
        throw new NotImplementedException("can only be called on main key types");
    }

    public override void GetAlgo(out string algo, out int bitcount, out SshKeyType type)
    {
        this.key.GetAlgo(out algo, out bitcount, out type);
    }

    public override void MakeSha1() => this.key.MakeSha1();

    public override void MakeSha256() => this.key.MakeSha256();

    public override void MakeSha512() => this.key.MakeSha512();

    /// <summary>
    /// Flags stay zero for non-RSA keys and for RSA keys with neither SHA-2 mode set. For example,
    /// an RSA key whose IsSha512 is true sends 4. The output buffer is handed to the agent client
    /// along with the blob, the data and the flags.
    /// </summary>
    public override async Task SignAsync(WorkBuffer output, ReadOnlyMemory<byte> data, Upper upper)
    {
        int flags = 0; // SSH_AGENT_RSA_SHA2_256=2 or SSH_AGENT_RSA_SHA2_512=4

        if(this.key.Type == SshKeyType.RSA)
        {
            if(this.key.IsSha256)
            {
                flags = 2;
            }
            else if(this.key.IsSha512)
            {
                flags = 4;
            }
        }

        await this.agent.SignAsync(output, this.keyBlob, data, flags);
    }

    public override bool Verify(Span<byte> signature, Span<byte> data) => this.key.Verify(signature, data);
}
