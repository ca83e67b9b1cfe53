/*
 * Carries a server key blob with its host, port and CA flag for an SSH_IS_SERVER_KNOWN query.
 * These are fixed at construction, while Response stays settable so an answer can be written back.
 */
using System;

namespace Daldevel.Protocols.Core
{
    class CallbackIsSshServerKnown : Callback
    {
        public String KeyBlob { get; private set; }
        public String Host { get; private set; }
        public int Port { get; private set; }
        public bool IsCA { get; private set; }

        public SshIsServerKnownResponse Response { get; set; }

        public CallbackIsSshServerKnown(String keyBlob, String host, int port, bool isCA) : base(Method.SSH_IS_SERVER_KNOWN)
        {
            this.KeyBlob = keyBlob;
            this.Host = host;
            this.Port = port;
            this.IsCA = isCA;
        }

    }
}
