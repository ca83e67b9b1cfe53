/*
 * Tests whether a TCP connection to a host and port succeeds within a timeout. A timeout or any
 * exception gives false.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Core
{
    public static class TcpHelper
    {
        public static bool IsPortOpen(string host, int port, int timeout)
        {
            try
            {
                using var tcpClient = new TcpClient();
                var result = tcpClient.BeginConnect(host, port, null, null);
                // WaitOne takes milliseconds; if it times out, the method returns before
                // EndConnect, and disposing the client ends the pending attempt.
                var success = result.AsyncWaitHandle.WaitOne(timeout);
                if (!success)
                    return false;
                // EndConnect throws when the connect attempt failed, for example when it was
                // refused; the catch turns that into false.
                tcpClient.EndConnect(result);
                return success;
            }
            catch
            {
                return false;
            }
        }
    }
}
