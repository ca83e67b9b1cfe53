using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pqc.Crypto.NtruPrime;

namespace Daldevel.Protocols.Core
{
    internal partial class Ssh
    {
        /// <summary>
        /// Reason codes of SSH_MSG_CHANNEL_OPEN_FAILURE (RFC 4254).
        /// </summary>
        public static class OpenFailReasons
        {
            public const int ADMINISTRATIVELY_PROHIBITED = SSH_OPEN_ADMINISTRATIVELY_PROHIBITED;
            public const int CONNECT_FAILED = SSH_OPEN_CONNECT_FAILED;
            public const int UNKNOWN_CHANNEL_TYPE = SSH_OPEN_UNKNOWN_CHANNEL_TYPE;
            public const int RESOURCE_SHORTAGE = SSH_OPEN_RESOURCE_SHORTAGE;
        }

        /// <summary>
        /// sntrup761x25519-sha512 reply: the server's reply holds the Streamlined NTRU Prime
        /// ciphertext followed by its X25519 key. The shared secret is the hash of both secrets,
        /// encoded as a string rather than an mpint.
        /// </summary>
        private void ParseReplySntrupX25519(AsymmetricCipherKeyPair sntrupKeypair, AsymmetricCipherKeyPair x25519Keypair, WorkBuffer encodedKeys, Kex kex) {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            Span<byte> hostKey = payload.ReadSshString(ref index);
            Span<byte> reply = payload.ReadSshString(ref index);
            Span<byte> signature = payload.ReadSshString(ref index);

            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received sntrup x25519 kex reply");

            if (reply.Length <= X25519PublicKeyParameters.KeySize)
                throw new InvalidOperationException("Invalid sntrup x25519 kex reply");

            int cipherLength = reply.Length - X25519PublicKeyParameters.KeySize;
            SNtruPrimeKemExtractor extractor = new SNtruPrimeKemExtractor((SNtruPrimePrivateKeyParameters)sntrupKeypair.Private);
            byte[] sntrupSecret = extractor.ExtractSecret(reply.Slice(0, cipherLength).ToArray());

            X25519Agreement agreement = new X25519Agreement();
            agreement.Init(x25519Keypair.Private);
            byte[] x25519Secret = new byte[agreement.AgreementSize];
            agreement.CalculateAgreement(new X25519PublicKeyParameters(reply.Slice(cipherLength)), x25519Secret.AsSpan());

            WorkBuffer forHash = new WorkBuffer(100);
            forHash.WriteSshString(new Sha512().Compute([.. sntrupSecret, .. x25519Secret]));
            kex.K = forHash.Span.ToArray();
            forHash.Clear();

            forHash.WriteSshString(V_C);
            forHash.WriteSshString(V_S);
            forHash.WriteSshString(kex.I_C);
            forHash.WriteSshString(kex.I_S);
            forHash.WriteSshString(hostKey);
            forHash.WriteSshString(encodedKeys.Span);
            forHash.WriteSshString(reply);
            forHash.Append(kex.K);
            kex.H = kex.Hash.Compute(forHash.Span);
            kex.SignatureBlob = signature.ToArray();
            kex.HostKeyBlob = hostKey.ToArray();
        }
    }
}
