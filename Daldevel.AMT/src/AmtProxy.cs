using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.AMT
{
    /// <summary>
    /// A local proxy for the AMT KVM redirection: it listens on a loopback port, and for the viewer that connects there
    /// it opens the device's redirection port, starts a KVM redirection session, authenticates with the configuration's
    /// user (digest when the device offers it, else user name and password) and then relays the RFB stream both ways.
    /// </summary>
    public class AmtProxy
    {
        /// <summary>
        /// The URL the digest response is computed over.
        /// </summary>
        private const string AuthenticationUrl = "/RedirectionService";

        /// <summary>
        /// The authentication types of <c>AuthenticateSessionRequest</c>.
        /// </summary>
        private const byte QueryAuthentication = 0, UserPasswordAuthentication = 1, DigestAuthentication = 3, DigestQopAuthentication = 4;

        private readonly AmtConfiguration configuration;
        private TcpListener listener;
        private CancellationTokenSource cancellation;

        /// <summary>
        /// Initializes an instance of <see cref="AmtProxy"/> for the device the configuration names.
        /// </summary>
        /// <param name="configuration">The device's host, credentials and transport.</param>
        public AmtProxy(AmtConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Raised with each line the proxy logs.
        /// </summary>
        public event Action<string> OnLog;

        /// <summary>
        /// Gets the loopback port the viewer connects to (0 until started).
        /// </summary>
        public int ProxyPort
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts listening on a free loopback port.
        /// </summary>
        public void Start()
        {
            this.listener = new TcpListener(IPAddress.Loopback, 0);
            this.listener.Start();
            this.ProxyPort = ((IPEndPoint)this.listener.LocalEndpoint).Port;
            this.cancellation = new CancellationTokenSource();
            this.Log(string.Format("AMT proxy listening on port {0}", this.ProxyPort));
            _ = this.AcceptAsync(this.cancellation.Token);
        }

        /// <summary>
        /// Stops listening and closes the relayed connections.
        /// </summary>
        public void Stop()
        {
            this.cancellation?.Cancel();
            this.listener?.Stop();
            this.listener = null;
        }

        private async Task AcceptAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient viewer;
                try
                {
                    viewer = await this.listener.AcceptTcpClientAsync(token);
                }
                catch (Exception)
                {
                    return;
                }

                _ = this.RelayAsync(viewer, token);
            }
        }

        private async Task RelayAsync(TcpClient viewer, CancellationToken token)
        {
            using (viewer)
            using (var device = new TcpClient())
            {
                try
                {
                    await device.ConnectAsync(this.configuration.Host, this.configuration.GetPort(PortType.KVM), token);
                    Stream deviceStream = device.GetStream();
                    if (this.configuration.UseTls)
                    {
                        // AMT devices carry self-signed certificates.
                        var tls = new SslStream(deviceStream, false, (sender, certificate, chain, errors) => true);
                        await tls.AuthenticateAsClientAsync(this.configuration.Host);
                        deviceStream = tls;
                    }

                    await this.StartKvmAsync(deviceStream, token);
                    this.Log("AMT KVM redirection started");

                    Stream viewerStream = viewer.GetStream();
                    using var linked = CancellationTokenSource.CreateLinkedTokenSource(token);
                    Task up = viewerStream.CopyToAsync(deviceStream, linked.Token);
                    Task down = deviceStream.CopyToAsync(viewerStream, linked.Token);
                    await Task.WhenAny(up, down);
                    linked.Cancel();
                }
                catch (Exception ex)
                {
                    this.Log("AMT proxy: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs the redirection handshake: start session, authenticate, start KVM redirection.
        /// </summary>
        private async Task StartKvmAsync(Stream stream, CancellationToken token)
        {
            await stream.WriteAsync(new byte[] { (byte)MessageType.StartRedirectionSession, 0, 0, 0, (byte)'K', (byte)'V', (byte)'M', (byte)'R' }, token);
            byte[] reply = await ReadAsync(stream, 13, token);
            if (reply[0] != (byte)MessageType.StartRedirectionSessionReply || reply[1] != 0)
            {
                throw new InvalidOperationException("The device refused the redirection session.");
            }

            await ReadAsync(stream, reply[12], token);

            // Ask which authentication types the device supports.
            byte[] types = await this.AuthenticateAsync(stream, QueryAuthentication, Array.Empty<byte>(), token);
            if (types.Contains(DigestQopAuthentication) || types.Contains(DigestAuthentication))
            {
                // The user name alone asks for the device's challenge.
                byte type = types.Contains(DigestQopAuthentication) ? DigestQopAuthentication : DigestAuthentication;
                byte[] challenge = await this.AuthenticateAsync(stream, type, Fields(this.configuration.Username, string.Empty, string.Empty), token);
                if (this.lastStatus == 1)
                {
                    await this.AuthenticateAsync(stream, type, this.DigestResponse(type, challenge), token);
                }
            }
            else
            {
                await this.AuthenticateAsync(stream, UserPasswordAuthentication, Fields(this.configuration.Username, Plain(this.configuration.Password)), token);
            }

            if (this.lastStatus != 0)
            {
                throw new UnauthorizedAccessException("The device refused the user name or password.");
            }

            await stream.WriteAsync(new byte[] { (byte)MessageType.StartKVMRedirection, 0, 0, 0, 0, 0, 0, 0 }, token);
            byte[] kvm = await ReadAsync(stream, 8, token);
            if (kvm[0] != (byte)MessageType.StartKVMRedirectionReply)
            {
                throw new InvalidOperationException("The device refused the KVM redirection.");
            }
        }

        private byte lastStatus;

        /// <summary>
        /// Sends an <c>AuthenticateSessionRequest</c> and returns the reply's data; its status is kept in lastStatus.
        /// </summary>
        private async Task<byte[]> AuthenticateAsync(Stream stream, byte type, byte[] data, CancellationToken token)
        {
            var request = new byte[9 + data.Length];
            request[0] = (byte)MessageType.AuthenticateSession;
            request[4] = type;
            BitConverter.TryWriteBytes(request.AsSpan(5, 4), data.Length);
            data.CopyTo(request, 9);
            await stream.WriteAsync(request, token);

            byte[] header = await ReadAsync(stream, 9, token);
            if (header[0] != (byte)MessageType.AuthenticateSessionReply)
            {
                throw new InvalidOperationException("Unexpected reply to the authentication.");
            }

            this.lastStatus = header[1];
            return await ReadAsync(stream, BitConverter.ToInt32(header, 5), token);
        }

        /// <summary>
        /// The digest answer to the device's challenge (realm, nonce and, for type 4, qop).
        /// </summary>
        private byte[] DigestResponse(byte type, byte[] challenge)
        {
            int offset = 0;
            string Next()
            {
                int length = challenge[offset];
                string value = Encoding.ASCII.GetString(challenge, offset + 1, length);
                offset += length + 1;
                return value;
            }

            string realm = Next();
            string nonce = Next();
            string qop = type == DigestQopAuthentication ? Next() : string.Empty;
            string cnonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            const string nc = "00000002";
            string user = this.configuration.Username;
            string extra = type == DigestQopAuthentication ? ":" + nc + ":" + cnonce + ":" + qop : string.Empty;
            string digest = Md5(Md5(user + ":" + realm + ":" + Plain(this.configuration.Password)) + ":" + nonce + extra + ":" + Md5("POST:" + AuthenticationUrl));
            return type == DigestQopAuthentication
                ? Fields(user, realm, nonce, AuthenticationUrl, cnonce, nc, digest, qop)
                : Fields(user, realm, nonce, AuthenticationUrl, cnonce, nc, digest);
        }

        private static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        /// <summary>
        /// Length-prefixed fields, as the authentication messages carry them.
        /// </summary>
        private static byte[] Fields(params string[] values)
        {
            var data = new MemoryStream();
            foreach (string value in values)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
                data.WriteByte((byte)bytes.Length);
                data.Write(bytes);
            }

            return data.ToArray();
        }

        private static string Plain(SecureString secure)
        {
            if (secure == null)
            {
                return string.Empty;
            }

            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(pointer) ?? string.Empty;
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        private static async Task<byte[]> ReadAsync(Stream stream, int count, CancellationToken token)
        {
            var buffer = new byte[count];
            await stream.ReadExactlyAsync(buffer, token);
            return buffer;
        }

        private void Log(string line)
        {
            this.OnLog?.Invoke(line);
        }
    }
}
