using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Keeps keys in the OpenSSH agent of the session (SSH_AUTH_SOCK, or the configured socket).
    /// Keys loaded through this manager are its own; the agent's other keys are external. On stop
    /// the close mode decides which keys leave the agent.
    /// </summary>
    internal class OpenSshAgentManager : AgentManager
    {
        protected readonly AgentClient agent;

        protected readonly List<DAgent.Key> loaded = new();

        public OpenSshAgentManager(Upper upper)
            : this(upper, AgentClient.GetAgentClient(upper))
        {
        }

        protected OpenSshAgentManager(Upper upper, AgentClient agent)
            : base(upper)
        {
            this.agent = agent;
        }

        public override async Task StartAsync()
        {
            await this.agent.ConnectAsync();
        }

        public override async Task StopAsync()
        {
            switch ((DAgent.CloseMode)this.upper.Value(Upper.Argument.ACTION_ONCLOSE))
            {
                case DAgent.CloseMode.KEEP_EXTERNAL:
                    foreach (DAgent.Key key in this.loaded.ToArray())
                    {
                        await this.RemoveKeyAsync(key);
                    }

                    break;
                case DAgent.CloseMode.DELETE_ALL:
                    await this.RemoveKeyAsync(null);
                    break;
            }
        }

        public override async Task<DAgent.Key> LoadFromTextAsync(string keyText, string certText, string password)
        {
            PublicKey key = PublicKey.ParsePrivate(keyText, password, this.upper);
            if (key == null)
            {
                throw string.IsNullOrEmpty(password) ? new NeedPasswordException() : new InvalidPasswordException();
            }

            if (!string.IsNullOrEmpty(certText))
            {
                key = PublicKey.From(key, Certificate.FromCertText(certText, key, this.upper));
            }

            foreach (PublicKey held in await this.agent.GetKeysAsync())
            {
                if (PublicKey.AreEquals(held, key))
                {
                    throw new DuplicateKeyException();
                }
            }

            await this.agent.AddIdentityAsync(key);
            DAgent.Key added = new(key);
            this.loaded.Add(added);
            return added;
        }

        public override async Task<List<DAgent.Key>> GetKeysAsync()
        {
            List<DAgent.Key> keys = new();
            foreach (PublicKey held in await this.agent.GetKeysAsync())
            {
                DAgent.Key own = this.loaded.FirstOrDefault(k => PublicKey.AreEquals(k.key, held));
                keys.Add(own ?? new DAgent.Key(held) { IsExternal = true });
            }

            return keys;
        }

        public override Task RefreshMirrorAsync()
        {
            // The OpenSSH agent has no mirror.
            return Task.CompletedTask;
        }

        public override async Task RemoveKeyAsync(DAgent.Key key)
        {
            if (key == null)
            {
                await this.agent.RemoveIdentityAsync(null);
                this.loaded.Clear();
                return;
            }

            await this.agent.RemoveIdentityAsync(Blob(key.key));
            this.loaded.RemoveAll(k => PublicKey.AreEquals(k.key, key.key));
        }

        protected static byte[] Blob(PublicKey key)
        {
            WorkBuffer blob = new(500);
            key.AppendPublicBlob(blob);
            return blob.AsSpan(4).ToArray();
        }
    }
}
