using System.Security.Cryptography;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// Job 6: KeyConverter reads and writes OpenSSH and PuTTY keys as ssh-keygen and puttygen read
/// and write them, and SshAgent serves a key to an OpenSSH login.
/// </summary>
public class KeyTests(Servers servers)
{
    private string NewFile(string name) => Path.Combine(servers.Dir, Guid.NewGuid().ToString("N") + name);

    private static string PublicPart(string publicText) => string.Join(' ', publicText.Split(' ').Take(2)).Trim();

    [Fact]
    public void OpenSshKeyBecomesPuttyKeyThatPuttygenReads()
    {
        using KeyConverter converter = new();
        Assert.Equal(CompletionCode.SUCCESS, converter.Set(File.ReadAllText(servers.KeyPath), null));
        Assert.Equal(SshKeyType.ED25519, converter.GetKeyType());
        Assert.Equal("test-key", converter.GetCommentText());
        string fingerprint = Servers.Output("ssh-keygen", $"-l -E sha256 -f {servers.KeyPath}").Split(' ')[1];
        Assert.Equal(fingerprint, "SHA256:" + converter.GetFingerprintText(SshFingerprintType.SHA256));

        Assert.Equal(CompletionCode.SUCCESS, converter.MakePuttyText(new SecretString("putty-pass")));
        string ppk = NewFile(".ppk");
        File.WriteAllText(ppk, converter.GetKeyText());
        string pass = NewFile(".pass");
        File.WriteAllText(pass, "putty-pass\n");
        string fromPuttygen = Servers.Output("puttygen", $"{ppk} --old-passphrase {pass} -O public-openssh -o /dev/stdout");
        Assert.Equal(PublicPart(File.ReadAllText(servers.KeyPath + ".pub")), PublicPart(fromPuttygen));
    }

    [Fact]
    public void EncryptedOpenSshKeyNeedsItsPassword()
    {
        string key = NewFile("id_rsa");
        Servers.Run("ssh-keygen", $"-q -t rsa -b 2048 -N key-pass -C rsa-key -f {key}");
        string text = File.ReadAllText(key);
        using KeyConverter converter = new();
        Assert.Equal(CompletionCode.FAIL_NEED_PASSWORD, converter.Set(text, null));
        Assert.Equal(CompletionCode.FAIL_PERMISSION_DENIED, converter.Set(text, new SecretString("wrong")));
        Assert.Equal(CompletionCode.SUCCESS, converter.Set(text, new SecretString("key-pass")));
        Assert.True(converter.GetIsCrypted());
        Assert.Equal(2048, converter.GetBitCount());

        // Written again with another password, ssh-keygen reads it back to the same public key.
        Assert.Equal(CompletionCode.SUCCESS, converter.MakeOpenSshText(new SecretString("new-pass"), 16));
        string copy = NewFile("id_rsa");
        File.WriteAllText(copy, converter.GetKeyText());
        Servers.Run("chmod", "600 " + copy);
        string fromKeygen = Servers.Output("ssh-keygen", $"-y -P new-pass -f {copy}");
        Assert.Equal(PublicPart(File.ReadAllText(key + ".pub")), PublicPart(fromKeygen));
    }

    [Fact]
    public void PuttygenKeyIsReadWithItsPassword()
    {
        string ppk = NewFile(".ppk");
        string pass = NewFile(".pass");
        File.WriteAllText(pass, "ppk-pass\n");
        Servers.Run("puttygen", $"-q -t ecdsa -b 256 -C ppk-key --new-passphrase {pass} -o {ppk}");
        using KeyConverter converter = new();
        Assert.Equal(CompletionCode.FAIL_NEED_PASSWORD, converter.Set(File.ReadAllText(ppk), null));
        Assert.Equal(CompletionCode.SUCCESS, converter.Set(File.ReadAllText(ppk), new SecretString("ppk-pass")));
        Assert.Equal(CompletionCode.SUCCESS, converter.MakePublicOpenSshText());
        string fromPuttygen = Servers.Output("puttygen", $"{ppk} --old-passphrase {pass} -O public-openssh -o /dev/stdout");
        Assert.Equal(PublicPart(fromPuttygen), PublicPart(converter.GetKeyText()));
        Assert.Equal("ppk-key", converter.GetCommentText());
    }

    [Fact]
    public async Task SshAgentServesKeyToOpenSshLogin()
    {
        string key = NewFile("id_rsa");
        Servers.Run("ssh-keygen", $"-q -t rsa -b 2048 -N \"\" -C agent-key -f {key}");
        File.AppendAllText(Path.Combine(servers.Dir, "authorized_keys"), File.ReadAllText(key + ".pub"));

        SshAgent agent = new();
        agent.AddKey(File.ReadAllText(key), null, null);
        string socket = NewFile(".sock");
        agent.Open(socket);
        for (int i = 0; i < 50 && !File.Exists(socket); i++)
        {
            await Task.Delay(50);
        }

        var start = new System.Diagnostics.ProcessStartInfo("ssh",
            $"-F none -o BatchMode=yes -o IdentityFile=none -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -p {servers.SshPort} {Servers.User}@127.0.0.1 echo agent-$((40+2))")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["SSH_AUTH_SOCK"] = socket;
        using var ssh = System.Diagnostics.Process.Start(start)!;
        string output = await ssh.StandardOutput.ReadToEndAsync();
        await ssh.WaitForExitAsync();
        agent.Close();
        Assert.Equal("agent-42", output.Trim());
    }

    [Fact]
    public async Task SshAgentLogsEveryClientOfManyAtOnce()
    {
        SshAgent agent = new() { VerboseLevel = 2 };
        string socket = NewFile(".sock");
        agent.Open(socket);
        for (int i = 0; i < 50 && !File.Exists(socket); i++)
        {
            await Task.Delay(50);
        }

        // Each client is logged as accepted and as closed; with no UI context those logs reach the agent on the
        // thread pool, several at once.
        await Task.WhenAll(Enumerable.Range(0, 200).Select(_ => Task.Run(() =>
        {
            using var client = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.Unix, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Unspecified);
            client.Connect(new System.Net.Sockets.UnixDomainSocketEndPoint(socket));
        })));
        Assert.True(SpinWait.SpinUntil(() => agent.GetLog().Split('\n').Count(l => l == "Client closed connection") == 200, TimeSpan.FromSeconds(30)), agent.GetLog());
        agent.Close();
    }

    [Fact]
    public async Task DAgentLoadsKeyIntoOpenSshAgent()
    {
        string socket = NewFile(".agent");
        servers.Start("ssh-agent", $"-D -a {socket}");
        for (int i = 0; i < 50 && !File.Exists(socket); i++)
        {
            await Task.Delay(50);
        }

        string key = NewFile("id_ed25519");
        Servers.Run("ssh-keygen", $"-q -t ed25519 -N dagent-pass -C dagent-key -f {key}");
        Environment.SetEnvironmentVariable("SSH_AUTH_SOCK", socket);
        DAgent.Start();
        try
        {
            Assert.True(DAgent.IsRunning);
            Assert.Throws<NeedPasswordException>(() => DAgent.AddKeyFromTextOrThrow(File.ReadAllText(key), "info"));
            DAgent.AddKeyFromTextOrThrow(File.ReadAllText(key), "info", new SecretString("dagent-pass"));
            Assert.Throws<DuplicateKeyException>(() => DAgent.AddKeyFromTextOrThrow(File.ReadAllText(key), "info", new SecretString("dagent-pass")));

            // The agent itself now lists the key, as ssh-add shows it.
            string listed = Servers.Output("ssh-add", "-L");
            Assert.Equal(PublicPart(File.ReadAllText(key + ".pub")), PublicPart(listed));
            DAgent.Key loaded = Assert.Single(DAgent.GetKeyList());
            Assert.False(loaded.IsExternal);

            DAgent.RemoveKey(loaded);
            Assert.Empty(DAgent.GetKeyList());
        }
        finally
        {
            DAgent.Stop();
            Environment.SetEnvironmentVariable("SSH_AUTH_SOCK", null);
        }
    }

    [Fact]
    public void RsaKeyWrittenAsPkcs8IsReadBySystemCryptography()
    {
        string key = NewFile("id_rsa");
        Servers.Run("ssh-keygen", $"-q -t rsa -b 2048 -N \"\" -C pkcs8-key -f {key}");
        using KeyConverter converter = new();
        Assert.Equal(CompletionCode.SUCCESS, converter.Set(File.ReadAllText(key), null));

        Assert.Equal(CompletionCode.SUCCESS, converter.MakePkcs8Text(null));
        using RSA rsa = RSA.Create();
        rsa.ImportFromPem(converter.GetKeyText());
        Assert.Equal(CompletionCode.SUCCESS, converter.MakePublicPkcs8PemText());
        using RSA pub = RSA.Create();
        pub.ImportFromPem(converter.GetKeyText());
        Assert.Equal(rsa.ExportParameters(false).Modulus, pub.ExportParameters(false).Modulus);

        // With a password and no cipher chosen, the key is sealed with SHA1 3DES (its PKCS#12 OID), not single DES.
        Assert.Equal(CompletionCode.SUCCESS, converter.MakePkcs8Text(new SecretString("pkcs8-pass")));
        string sealedKey = converter.GetKeyText();
        using RSA opened = RSA.Create();
        opened.ImportFromEncryptedPem(sealedKey, "pkcs8-pass");
        Assert.Equal(rsa.ExportParameters(false).Modulus, opened.ExportParameters(false).Modulus);
        byte[] der = Convert.FromBase64String(string.Concat(sealedKey.Split('\n').Where(l => !l.StartsWith("-----"))));
        Assert.True(der.AsSpan().IndexOf(new byte[] { 0x06, 0x0A, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x01, 0x03 }) > 0);
    }

    [Fact]
    public void DsaPublicKeyWrittenAsPkcs8IsReadBySystemCryptography()
    {
        string key = NewFile("id_dsa");
        Servers.Run("ssh-keygen", $"-q -t dsa -N \"\" -C pkcs8-key -f {key}");
        using KeyConverter converter = new();
        Assert.Equal(CompletionCode.SUCCESS, converter.Set(File.ReadAllText(key), null));

        Assert.Equal(CompletionCode.SUCCESS, converter.MakePkcs8Text(null));
        using DSA dsa = DSA.Create();
        dsa.ImportFromPem(converter.GetKeyText());
        Assert.Equal(CompletionCode.SUCCESS, converter.MakePublicPkcs8PemText());
        using DSA pub = DSA.Create();
        pub.ImportFromPem(converter.GetKeyText());
        Assert.Equal(dsa.ExportParameters(false).Y, pub.ExportParameters(false).Y);
    }

    [Fact]
    public void EcdsaPublicKeyWrittenAsPkcs8IsReadBySystemCryptography()
    {
        string key = NewFile("id_ecdsa");
        Servers.Run("ssh-keygen", $"-q -t ecdsa -b 256 -N \"\" -C pkcs8-key -f {key}");
        using KeyConverter converter = new();
        Assert.Equal(CompletionCode.SUCCESS, converter.Set(File.ReadAllText(key), null));

        using ECDsa expected = ECDsa.Create();
        expected.ImportFromPem(Servers.Output("ssh-keygen", $"-e -m PKCS8 -f {key}.pub"));
        Assert.Equal(CompletionCode.SUCCESS, converter.MakePublicPkcs8PemText());
        using ECDsa pub = ECDsa.Create();
        pub.ImportFromPem(converter.GetKeyText());
        Assert.Equal(expected.ExportParameters(false).Q.X, pub.ExportParameters(false).Q.X);
    }

    [Fact]
    public void CertificateSignedBySecurityKeyIsValid()
    {
        // A security key as CA signs SHA-256 of the application hash, its flags and counter, and the data hash.
        var curve = Org.BouncyCastle.Asn1.Nist.NistNamedCurves.GetByName("P-256");
        var domain = new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(curve);
        var ca = new Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters(new Org.BouncyCastle.Math.BigInteger(1, RandomNumberGenerator.GetBytes(31)), domain);
        WorkBuffer caBlob = new();
        caBlob.WriteSshString("sk-ecdsa-sha2-nistp256@openssh.com");
        caBlob.WriteSshString("nistp256");
        caBlob.WriteSshEcpoint(domain.G.Multiply(ca.D).Normalize());
        caBlob.WriteSshString("ssh:");

        WorkBuffer cert = new();
        cert.WriteSshString("ssh-ed25519-cert-v01@openssh.com");
        cert.WriteSshString(RandomNumberGenerator.GetBytes(32));
        cert.WriteSshString(Convert.FromHexString("D75A980182B10AB7D54BFED3C964073A0EE172F3DAA62325AF021A68F707511A"));
        cert.WriteSshUint64(1);
        cert.WriteSshUint32(1);
        cert.WriteSshString("user-cert");
        cert.WriteSshString();
        cert.WriteSshUint64(0);
        cert.WriteSshUint64(ulong.MaxValue);
        cert.WriteSshString();
        cert.WriteSshString();
        cert.WriteSshString();
        cert.WriteSshString(caBlob.Span);

        byte[] signed = [.. SHA256.HashData("ssh:"u8), 0x01, 0, 0, 0, 7, .. SHA256.HashData(cert.Span)];
        var signer = new Org.BouncyCastle.Crypto.Signers.ECDsaSigner();
        signer.Init(true, ca);
        var rs = signer.GenerateSignature(SHA256.HashData(signed));
        WorkBuffer sig = new();
        sig.WriteSshString("sk-ecdsa-sha2-nistp256@openssh.com");
        int inner = sig.StartString();
        sig.WriteSshMpint(rs[0]);
        sig.WriteSshMpint(rs[1]);
        sig.CompleteString(inner);
        sig.WriteSshInt8(0x01);
        sig.WriteSshInt32(7);
        cert.WriteSshString(sig.Span);

        Assert.True(PublicKey.PublicFromBlob(cert.Span, null).IsCert);
    }
}
