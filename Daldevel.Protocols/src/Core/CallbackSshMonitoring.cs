/*
 * Wraps the given Monitoring in a new SshMonitoring at construction and exposes it internally as
 * Data for an SSH_MONITORING callback.
 */
namespace Daldevel.Protocols.Core
{
    class CallbackSshMonitoring : Callback
    {
        internal SshMonitoring Data { get; private set; }

        public CallbackSshMonitoring(Monitoring monitoring) : base(Method.SSH_MONITORING)
        {
            this.Data = new SshMonitoring(monitoring);
        }

    }
}
