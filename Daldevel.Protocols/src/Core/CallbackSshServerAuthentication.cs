/*
 * Carries a fingerprint and an SshServerAuthenticationCode for an SSH_SERVER_AUTHENTICATION
 * callback. Both are fixed at construction, while Response has a public setter so the decision can
 * be written back.
 */
using System;

namespace Daldevel.Protocols.Core
{
    class CallbackSshServerAuthentication : Callback
    {

        public String FingerPrint { get; private set; }
        public SshServerAuthenticationCode Code { get; private set; }

        public SshServerAuthenticationResponse Response { get; set; }

        public CallbackSshServerAuthentication(String print, SshServerAuthenticationCode code) : base(Method.SSH_SERVER_AUTHENTICATION)
        {
            this.FingerPrint = print;
            this.Code = code;
        }

    }
}
