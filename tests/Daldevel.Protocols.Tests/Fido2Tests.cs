using System.Security.Cryptography;
using Daldevel.Protocols.Core.Fido2;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// The PIN protocol's shared secret, checked against an authenticator's side done with the platform's ECDH and HKDF.
/// </summary>
public class Fido2Tests
{
    [Fact]
    public void PinProtocolAgreesWhenSharedSecretStartsWithZero()
    {
        // About one agreement in 256 has an x coordinate with a leading zero byte; the authenticator still uses all 32 bytes.
        for (int tries = 0; tries < 5000; tries++)
        {
            var platform = new PinUvAuthProtocol2();
            using var authenticator = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256);
            var cose = platform.GetPublicKeyCose();
            using var platformKey = ECDiffieHellman.Create(new ECParameters
            {
                Curve = ECCurve.NamedCurves.nistP256,
                Q = new ECPoint { X = (byte[])cose[-2], Y = (byte[])cose[-3] },
            });
            byte[] z = authenticator.DeriveRawSecretAgreement(platformKey.PublicKey);
            if (z[0] != 0)
                continue;

            ECParameters own = authenticator.ExportParameters(false);
            platform.EstablishSharedSecret(new Dictionary<int, object> { [-2] = own.Q.X, [-3] = own.Q.Y });
            byte[] plain = RandomNumberGenerator.GetBytes(32);
            byte[] sent = platform.Encrypt(plain);

            using Aes aes = Aes.Create();
            aes.Key = HKDF.DeriveKey(HashAlgorithmName.SHA256, z, 32, new byte[32], "CTAP2 AES key"u8.ToArray());
            Assert.Equal(plain, aes.DecryptCbc(sent.AsSpan(16), sent.AsSpan(0, 16), PaddingMode.None));
            return;
        }
        Assert.Fail("No shared secret with a leading zero byte");
    }
}
