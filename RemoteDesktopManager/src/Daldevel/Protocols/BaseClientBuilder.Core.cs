/*
 * Abstract base for protocol client builders: it holds a log-to-file flag and SSH key text, and
 * declares a client factory.
 */
namespace Daldevel.Protocols
{
    public abstract class BaseClientBuilder
    {
        public abstract bool LogToFile { get; set; }

        public string SshKeyData { get; set; }

        public abstract IDaldevelProtocolsClient ProtocolConnection();
    }
}
