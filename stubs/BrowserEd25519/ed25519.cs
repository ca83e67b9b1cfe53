// Stand-in for the browser's ed25519 signature check that the licence decoder calls when it runs
// in a browser (WebAssembly). That check is JavaScript the browser host supplies; it is not to be
// had here, and as a licence check it always refuses.
using System.Security.Cryptography;

internal static class ed25519
{
    public static bool verify(RSAParameters publicKey, byte[] payload, byte[] signature) => false;
}
