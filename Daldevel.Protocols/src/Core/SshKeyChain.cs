/*
 * Keeps the public keys used for SSH authentication from three sources (an agent client, locally
 * added keys and smartcards) and answers agent protocol requests with them. GetKey numbers the
 * keys smartcard first, then local, then agent, and both the identity list and the signature
 * search walk that order. ReplyFromRequestAsync dispatches on the request type byte to the
 * identity, signing, lock and unlock handlers, each returning a length-framed reply. Lock state is
 * shared: while locked, the identity list is empty and signing is refused. Identity requests
 * reload agent and smartcard keys when more than two seconds have passed since the last activity.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    class SshKeyChain
    {
        /// <summary>
        /// The total over the three lists, which is also the exclusive upper bound for GetKey.
        /// </summary>
        public int Count => agentKeys.Count + localKeys.Count + smartcardKeys.Count;
        private AgentClient agent; 
        private bool isLocked;
        /// <summary>
        /// Tick count of the last identity or signature request. It drives the two-second refresh
        /// window.
        /// </summary>
        private int lastActivity;
        /// <summary>
        /// Bytes given with the lock request. Unlock must present exactly these bytes.
        /// </summary>
        private byte[] lockPassword;
        private Smartcard smartcard;
        private readonly List<PublicKey> agentKeys = new List<PublicKey>();
        private readonly List<PublicKey> localKeys = new List<PublicKey>();
        private readonly List<PublicKey> smartcardKeys = new List<PublicKey>();
        private Upper upper;

        public SshKeyChain(Upper upper)
        {
            this.upper = upper;
            // Set three seconds in the past so the first identity request is already past the
            // two-second window and reloads keys.
            lastActivity = Environment.TickCount - 3000;
        }

        /// <summary>
        /// Reloads the agent's keys from scratch. A key already held as a local or smartcard key is
        /// skipped, so it keeps its earlier place in GetKey's order. Returns how many agent keys
        /// were kept.
        /// </summary>
        public async Task<int> AddAgentAsync()
        {
            agentKeys.Clear();
            agent ??= AgentClient.GetAgentClient(upper);
            await agent.ConnectAsync();
            var keys = await agent.GetKeysAsync();
            foreach (var key in keys)
            {
                if (IsKeyInArray(agentKeys, key) ||
                    IsKeyInArray(localKeys, key) ||
                    IsKeyInArray(smartcardKeys, key)) continue;
                agentKeys.Add(key);
            }

            return agentKeys.Count;
        }

        /// <summary>
        /// A key already present in any list is ignored, so adding the same key twice has no
        /// effect.
        /// </summary>
        public void AddLocal(PublicKey key)
        {
            if (IsKeyInArray(agentKeys, key) ||
                IsKeyInArray(localKeys, key) ||
                IsKeyInArray(smartcardKeys, key)) return;
            localKeys.Add(key);
        }

        /// <summary>
        /// The provider list is used only when the smartcard object is first created. Later calls
        /// reuse the existing providers and ignore the argument, but still reload and deduplicate
        /// the keys.
        /// </summary>
        public void AddSmartcard(string[] providerList)
        {
            smartcardKeys.Clear();
            if (smartcard == null)
            {
                smartcard = new Smartcard(upper);
                foreach (var provider in providerList)
                {
                    smartcard.AddProvider(provider);
                }
            }
            var keys = smartcard.GetKeys();
            foreach (var key in keys)
            {
                if (IsKeyInArray(agentKeys, key) ||
                    IsKeyInArray(localKeys, key) ||
                    IsKeyInArray(smartcardKeys, key)) continue;
                smartcardKeys.Add(key);
            }

            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose($@"Available smartcard keys: {smartcardKeys.Count}");
            }
        }

        /// <summary>
        /// Replaces the smartcard object with one using the configured PKCS#11 paths, plus CAPI on
        /// Windows. It keeps at most the first key equal to the requested one, without checking the
        /// other lists. If none matches, only a message is logged and no smartcard key remains.
        /// </summary>
        public void AddSmartcardKey(string keyText)
        {
            PublicKey requestedKey = PublicKey.ParsePublic(keyText, upper);
            smartcardKeys.Clear();
            smartcard = new Smartcard(upper);
            if (DaldevelProtocols.Pkcs11ProviderPaths != null)
            {
                foreach (var pkcs11Path in DaldevelProtocols.Pkcs11ProviderPaths)
                {
                    smartcard.AddProvider($@"PKCS11:{pkcs11Path}");
                }
            }
            if (System.OperatingSystem.IsWindows())
            {
                smartcard.AddProvider(@"CAPI");
            }

            var keys = smartcard.GetKeys();
            foreach (var key in keys)
            {
                if (PublicKey.AreEquals(key, requestedKey))
                {
                    smartcardKeys.Add(key);
                    if (upper.VerboseLevel > 1)
                    {
                        upper.LogVerbose($@"Using selected smartcard key: {requestedKey.AlgoName}");
                    }

                    return;
                }
            }
            upper.LogMessage(@"The requested certificate for authentication is not available");
        }

        /// <summary>
        /// Maps one flat index across the lists: for example, with 1 smartcard key and 2 local
        /// keys, index 2 is localKeys[1] and index 3 is agentKeys[0]. An index at or past Count
        /// throws.
        /// </summary>
        public PublicKey GetKey(int index)
        {
            if (index < smartcardKeys.Count)
            {
                return smartcardKeys[index];
            }
            index -= smartcardKeys.Count;
            if (index < localKeys.Count)
            {
                return localKeys[index];
            }
            index -= localKeys.Count;
            if (index < agentKeys.Count)
            {
                return agentKeys[index];
            }
            throw new Exception();
        }

        private static bool IsKeyInArray(List<PublicKey> keys, PublicKey newKey)
        {
            foreach (PublicKey key in keys)
            {
                if (PublicKey.AreEquals(key, newKey))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The message is written inside StartString and CompleteString, which frame it with a
        /// length prefix as agent messages require.
        /// </summary>
        public WorkBuffer MakeErrorReply()
        {
            var reply = new WorkBuffer(100);
            var at = reply.StartString();
            reply.WriteSshInt8(5); // SSH_AGENT_FAILURE
            reply.CompleteString(at);
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose(@"Sending agent error reply");
            }

            return reply;
        }

        public async Task<WorkBuffer> MakeIdentityListReplyAsync()
        {
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose(@"Received agent identity list request");
            }
            // Reloading only after two idle seconds keeps closely spaced requests from re-querying
            // the agent and smartcards each time. The agent is reloaded only if AddAgentAsync has
            // already created it.
            if (Environment.TickCount - lastActivity > 2000)
            {
                if (agent != null)
                {
                    await AddAgentAsync();
                }
                if (upper.Value(57, 0) != 0)
                {
                    // String 54 holds the smartcard provider list, one per line.
                    string providers = upper.String(54, 0);
                    if (providers != null)
                    {
                        AddSmartcard(providers.Split('\n', StringSplitOptions.RemoveEmptyEntries));
                    }
                }
            }
            lastActivity = Environment.TickCount;
            WorkBuffer reply = new WorkBuffer(100);
            int at = reply.StartString();
            reply.WriteSshInt8(12); // SSH_AGENT_IDENTITIES_ANSWER
            // While locked, the list is sent with zero keys instead of an error.
            int count = isLocked ? 0 : Count;
            reply.WriteSshInt32(count); // number of keys
            for (int i = 0; i < count; i++)
            {
                PublicKey key = GetKey(i);
                // Agent keys are sent with the blob the agent supplied. Other keys build their
                // blob.
                if (key is OpenSshAgentKey agentKey)
                {
                    reply.WriteSshString(agentKey.KeyBlob);
                }
                else
                {
                    key.AppendPublicBlob(reply);
                }
                // An empty comment string follows each key.
                reply.WriteSshString(); // public key name or comment
                if (upper.VerboseLevel > 1)
                {
                    upper.LogVerbose($@"   {key.AlgoName}");
                }
            }
            reply.CompleteString(at);
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose(@"Sending agent identity list reply");
            }

            return reply;
        }

        public async Task<WorkBuffer> MakeSignatureReplyAsync(Memory<byte> request)
        {
            if (isLocked)
            {
                upper.LogMessage(@"Received agent make signature request while locked");
                return MakeErrorReply();
            }
            lastActivity = Environment.TickCount;
            int position = 0;
            // The type byte was already removed by ReplyFromRequestAsync, so the request begins
            // with the key blob, then the data to sign, then the flags.
            byte[] blob = request.Span.ReadSshString(ref position).ToArray();
            byte[] data = request.Span.ReadSshString(ref position).ToArray();
            int flags = request.Span.ReadSshInt32(ref position);
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose(@"Received agent make signature request");
            }
            // Any bit other than 2 and 4 is refused. For example, flags 6 pass and flags 1 are
            // rejected.
            if ((flags & ~6) != 0) // only SSH_AGENT_RSA_SHA2_256 and SSH_AGENT_RSA_SHA2_512
            {
                upper.LogMessage($@"Unsupported flags for signature: {flags:X}");
                return MakeErrorReply();
            }
            int count = Count;
            PublicKey key = null;
            for (int i = 0; i < count; i++)
            {
                var candidate = GetKey(i);
                if (candidate is OpenSshAgentKey agentKey)
                {
                    if (!agentKey.KeyBlob.SequenceEqual(blob))
                    {
                        continue;
                    }
                }
                else
                {
                    WorkBuffer tempBlob = new WorkBuffer(100);
                    candidate.AppendPublicBlob(tempBlob);
                    // AppendPublicBlob writes a 4-byte length first, so it is skipped before
                    // comparing with the bare blob from the request.
                    if (!tempBlob.AsSpan(4).SequenceEqual(blob)) // skip blob size
                    {
                        continue;
                    }
                }
                key = candidate;
                break;
            }
            if (key == null)
            {
                return MakeErrorReply();
            }

            if (key.Type == SshKeyType.RSA)
            {
                // When both bits are set (flags 6), SHA-512 wins because it is tested first. With
                // neither set, RSA falls back to SHA-1. Non-RSA keys ignore the flags.
                if ((flags & 4) != 0) // SSH_AGENT_RSA_SHA2_512
                {
                    key.MakeSha512();
                }
                else if ((flags & 2) != 0) // SSH_AGENT_RSA_SHA2_256
                {
                    key.MakeSha256();
                }
                else
                {
                    key.MakeSha1();
                }
            }
            var reply = new WorkBuffer(100);
            var at = reply.StartString();
            reply.WriteSshInt8(14); // SSH_AGENT_SIGN_RESPONSE
            await key.SignAsync(reply, data, upper);
            reply.CompleteString(at);
            if (upper.VerboseLevel > 1)
            {
                // A certificate key logs its signature algorithm name next to the key's signature
                // name when the two differ.
                var virtualAlgoName = key.IsCert ? key.AlgoSignatureName : key.SignatureName;
                var algoName = key.SignatureName;
                if (virtualAlgoName != key.SignatureName) algoName += $"({virtualAlgoName})";
                upper.LogVerbose($@"Sending agent signature reply: {algoName}");
            }

            return reply;
        }

        public WorkBuffer MakeSuccessReply()
        {
            var reply = new WorkBuffer(100);
            var at = reply.StartString();
            reply.WriteSshInt8(6); // SSH_AGENT_SUCCESS
            reply.CompleteString(at);
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose(@"Sending agent success reply");
            }

            return reply;
        }

        /// <summary>
        /// Locking an agent that is already locked is refused, so the stored password cannot be
        /// replaced without unlocking first.
        /// </summary>
        public WorkBuffer ProcessLockRequest(Span<byte> request)
        {
            if (isLocked)
            {
                upper.LogMessage(@"Received agent lock request while locked");
                return MakeErrorReply();
            }
            int position = 0;
            var password = request.ReadSshString(ref position);
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose(@"Received agent lock request");
            }
            // A copy is kept, since the span refers to the caller's request memory.
            lockPassword = password.ToArray();
            isLocked = true;
            return MakeSuccessReply();
        }

        public WorkBuffer ProcessUnlockRequest(Span<byte> request)
        {
            if (!isLocked)
            {
                upper.LogMessage(@"Received agent unlock request while unlocked");
                return MakeErrorReply();
            }
            int position = 0;
            var password = request.ReadSshString(ref position);
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose(@"Received agent unlock request");
            }
            // The comparison is byte for byte, so any difference, including length, leaves the
            // agent locked.
            if (!password.SequenceEqual(lockPassword))
            {
                upper.LogMessage(@"Bad unlock password");
                return MakeErrorReply();
            }
            isLocked = false;
            return MakeSuccessReply();
        }

        public async Task<WorkBuffer> ReplyFromRequestAsync(Memory<byte> request)
        {
            // An empty request gets no reply at all (null), unlike every other case, which returns
            // a framed reply.
            if (request.IsEmpty)
            {
                upper.LogMessage(@"Malformed agent request");
                return null;
            }
            // Each handler gets the request without its type byte.
            switch (request.Span[0])
            {
                case 11: // SSH_AGENTC_REQUEST_IDENTITIES
                    return await MakeIdentityListReplyAsync();
                case 13: // SSH_AGENTC_SIGN_REQUEST
                    return await MakeSignatureReplyAsync(request.Slice(1)); // Drop request type

                case 22: // SSH_AGENTC_LOCK
                    return ProcessLockRequest(request.Span.Slice(1)); // Drop request type

                case 23: // SSH_AGENTC_UNLOCK
                    return ProcessUnlockRequest(request.Span.Slice(1)); // Drop request type

                // These known request types and any unknown ones get the same failure reply and
                // differ only in the logged text.
                case 1: // SSH_AGENTC_REQUEST_RSA_IDENTITIES
                case 3: // SSH_AGENTC_RSA_CHALLENGE
                case 7: // SSH_AGENTC_ADD_RSA_IDENTITY
                case 8: // SSH_AGENTC_REMOVE_RSA_IDENTITY
                case 9: // SSH_AGENTC_REMOVE_ALL_RSA_IDENTITIES
                case 17: // SSH_AGENTC_ADD_IDENTITY
                case 18: // SSH_AGENTC_REMOVE_IDENTITY
                case 19: // SSH_AGENTC_REMOVE_ALL_IDENTITIES
                case 20: // SSH_AGENTC_ADD_SMARTCARD_KEY
                case 21: // SSH_AGENTC_REMOVE_SMARTCARD_KEY
                case 24: // SSH_AGENTC_ADD_RSA_ID_CONSTRAINED
                case 25: // SSH_AGENTC_ADD_ID_CONSTRAINED
                case 26: // SSH_AGENTC_ADD_SMARTCARD_KEY_CONSTRAINED
                case 27: // SSH_AGENTC_EXTENSION
                    upper.LogMessage($@"Received unsupported agent request: {request.Span[0]}");
                    return MakeErrorReply();

                default:
                    upper.LogMessage($@"Received unknown agent request: {request.Span[0]}");
                    return MakeErrorReply();
            }
        }
    }
}
