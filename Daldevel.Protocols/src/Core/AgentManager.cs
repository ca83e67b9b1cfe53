using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// The key manager behind DAgent: loads keys into an SSH agent and lists and removes them.
    /// </summary>
    internal abstract class AgentManager
    {
        protected readonly Upper upper;

        protected AgentManager(Upper upper)
        {
            this.upper = upper;
        }

        public abstract Task StartAsync();

        public abstract Task StopAsync();

        /// <summary>
        /// Throws NeedPasswordException for an encrypted key without a password,
        /// InvalidPasswordException for a wrong one and DuplicateKeyException for a key the agent
        /// holds already.
        /// </summary>
        public abstract Task<DAgent.Key> LoadFromTextAsync(string keyText, string certText, string password);

        public abstract Task<List<DAgent.Key>> GetKeysAsync();

        public abstract Task RefreshMirrorAsync();

        /// <summary>
        /// A null key removes every key.
        /// </summary>
        public abstract Task RemoveKeyAsync(DAgent.Key key);
    }
}
