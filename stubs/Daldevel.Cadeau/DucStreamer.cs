// Stand-in for the maker's session recording library (not in the first commit): streams a recording to a recording
// server. "tls://host:port" opens a TLS connection (the certificate checked through OnValidateCertificate), sends a
// JSON header line (token, stream and file type, frame size and rate, metadata), then each payload as its time
// (ticks, 8 bytes), its length (4 bytes) and its bytes; a keep-alive is an empty payload. Any other URL (a
// ws:// or wss:// recording source) is a WebSocket that takes the raw recorded bytes (IsRawData).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Daldevel.Cadeau
{
    public enum DucStreamType
    {
        Xrdp,
    }

    public class DucStreamer
    {
        private readonly object sendLock = new object();
        private TcpClient tcp;
        private Stream stream;
        private ClientWebSocket webSocket;

        public Dictionary<string, string> metadata = new Dictionary<string, string>();

        public DucStreamType streamType;

        public event Action<Exception> OnError;

        public event Func<X509Certificate, X509Chain, SslPolicyErrors, bool> OnValidateCertificate;

        public string AuthToken { get; set; }

        public string FileType { get; set; }

        public string TargetHost { get; set; }

        public uint FrameWidth { get; set; }

        public uint FrameHeight { get; set; }

        public uint FrameRate { get; set; }

        public bool IsRawData { get; private set; }

        public bool Connected => webSocket?.State == WebSocketState.Open || (tcp?.Connected ?? false);

        public bool ConnectUrl(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.Scheme == "tls")
                {
                    tcp = new TcpClient(uri.Host, uri.Port);
                    var ssl = new SslStream(tcp.GetStream(), false, (sender, cert, chain, errors) => OnValidateCertificate?.Invoke(cert, chain, errors) ?? errors == SslPolicyErrors.None);
                    ssl.AuthenticateAsClient(TargetHost ?? uri.Host);
                    stream = ssl;
                    IsRawData = false;
                    var header = JsonSerializer.Serialize(new { AuthToken, StreamType = (int)streamType, FileType, FrameWidth, FrameHeight, FrameRate, Metadata = metadata });
                    Write(Encoding.UTF8.GetBytes(header + "\n"));
                }
                else
                {
                    webSocket = new ClientWebSocket();
                    webSocket.Options.RemoteCertificateValidationCallback = (sender, cert, chain, errors) => OnValidateCertificate?.Invoke(cert, chain, errors) ?? errors == SslPolicyErrors.None;
                    webSocket.ConnectAsync(uri, CancellationToken.None).GetAwaiter().GetResult();
                    IsRawData = true;
                }
                return true;
            }
            catch (Exception e)
            {
                OnError?.Invoke(e);
                return false;
            }
        }

        public bool SendRawData(byte[] data, int offset, int count)
        {
            return Send(() =>
            {
                if (webSocket != null)
                {
                    webSocket.SendAsync(new ArraySegment<byte>(data, offset, count), WebSocketMessageType.Binary, true, CancellationToken.None).GetAwaiter().GetResult();
                }
                else
                {
                    stream.Write(data, offset, count);
                }
            });
        }

        public bool SendPayload(DateTime time, byte[] data)
        {
            return Send(() => WritePayload(time, data));
        }

        public bool SendPayload(DateTime time, IntPtr data, int length)
        {
            var bytes = new byte[length];
            Marshal.Copy(data, bytes, 0, length);
            return SendPayload(time, bytes);
        }

        public bool SendKeepAlive()
        {
            return Send(() => WritePayload(DateTime.Now, Array.Empty<byte>()));
        }

        public void Disconnect()
        {
            lock (sendLock)
            {
                try
                {
                    webSocket?.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                }
                webSocket?.Dispose();
                webSocket = null;
                stream?.Dispose();
                stream = null;
                tcp?.Dispose();
                tcp = null;
            }
        }

        private void WritePayload(DateTime time, byte[] data)
        {
            var header = new byte[12];
            BitConverter.TryWriteBytes(header.AsSpan(0), time.ToUniversalTime().Ticks);
            BitConverter.TryWriteBytes(header.AsSpan(8), data.Length);
            Write(header);
            Write(data);
        }

        private void Write(byte[] data)
        {
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        private bool Send(Action send)
        {
            lock (sendLock)
            {
                if (!Connected)
                {
                    return false;
                }
                try
                {
                    send();
                    return true;
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                    return false;
                }
            }
        }
    }
}
