using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A "host:port" address, as the gateway tunnel's listeners and targets are written (the port follows the
    /// last colon, as JetsocatListener reads its bind address).
    /// </summary>
    public readonly struct HostPort
    {
        public HostPort(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public string Host { get; }

        public int Port { get; }

        /// <summary>
        /// False for an empty text, a missing host, or a port that isn't a number from 0 to 65535.
        /// </summary>
        public static bool TryParse(string value, out HostPort hostPort)
        {
            hostPort = default;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            int index = value.LastIndexOf(':');
            if (index <= 0 || !int.TryParse(value.Substring(index + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int port) || port > 65535)
            {
                return false;
            }

            hostPort = new HostPort(value.Substring(0, index), port);
            return true;
        }

        public static string Combine(string host, int port)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", host, port);
        }
    }
}
