// Stand-in for the native VNC session library's session (not in the first commit, can't be had): the members the
// GTK VNC and ARD controls call. Each session is one PririLix.IronVnc VncSession, which does the RFB work; it draws into a
// frame buffer of 32-bit BGRX pixels (a new buffer for each desktop size) that the control's renderer reads, and
// calls the control's callbacks: updated regions (once StartUpdateProcess has run), desktop size changes, server
// clipboard text and certificates the platform doesn't trust. The proxy host is kept, but the connection goes
// straight to the server; the display-choice callback is kept but not called (the session shows the first display);
// the key replacements are not applied.
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Daldevel.Sessions.Memory;
using PririLix.Core;
using PririLix.IronVnc.Core;

namespace Daldevel.Vnc
{
    public class VNCSession : IVNCSession
    {
        private readonly CancellationTokenSource cancel = new();
        private readonly List<FrameBuffer> buffers = [];
        private readonly object gate = new();
        private VncSession vncSession;
        private FrameBuffer buffer = new(0, 0);
        private volatile bool updating;
        private int buttonMask;

        public Action<int, int> DesktopSizeChanged { get; set; }

        public Action<int, int, int, int> RegionUpdated { get; set; }

        public Delegate SelectDisplay { get; set; }

        public Action<string> ServerClipboardChanged { get; set; }

        /// <summary>(certificate data, its size, host name as a C string, port, policy errors): 0 trusts it.</summary>
        public Func<IntPtr, int, IntPtr, ushort, uint, int> VerifyCertificate { get; set; }

        public VNCConfiguration Configuration { get; set; }

        public bool IsRunning => vncSession?.State == SessionState.Connected;

        public int Width => buffer.Width;

        public int Height => buffer.Height;

        public IMemoryBuffer MemoryBuffer => buffer;

        public int Connect()
        {
            var settings = new VncSessionSettings
            {
                ServerAddress = Configuration.Host,
                Port = Configuration.Port,
                Username = string.IsNullOrEmpty(Configuration.Username) ? null : Configuration.Username,
                Password = Configuration.Password == null ? null : new NetworkCredential(string.Empty, Configuration.Password).Password,
                PreConnectionBlob = string.IsNullOrEmpty(Configuration.PreConnectionBlob) ? null : Configuration.PreConnectionBlob,
                PreferredEncoding = Configuration.Encoding switch
                {
                    VncEncoding.HexTile => PririLix.IronVnc.Core.VncEncoding.Hextile,
                    VncEncoding.Zlib => PririLix.IronVnc.Core.VncEncoding.Zlib,
                    VncEncoding.Tight => PririLix.IronVnc.Core.VncEncoding.Tight,
                    VncEncoding.ZRLE => PririLix.IronVnc.Core.VncEncoding.Zrle,
                    // Raw is always offered; it needs no preference.
                    _ => PririLix.IronVnc.Core.VncEncoding.Auto,
                },
                CertificateValidationCallback = ValidateCertificate,
            };

            settings.ForcedSecurityType = Configuration.AuthenticationType switch
            {
                VncAuthenticationType.VNC or VncAuthenticationType.ARDVNC => VncSecurityType.VncAuthentication,
                VncAuthenticationType.ARD => VncSecurityType.DiffieHellman,
                VncAuthenticationType.RSAAES => VncSecurityType.RsaAes,
                VncAuthenticationType.None when Configuration.IsAppleRemoteDesktop => VncSecurityType.DiffieHellman,
                _ => null,
            };
            if (Configuration.ResolutionQuality == 1)
            {
                settings.ResolutionQuality = VncResolutionQuality.Low;
            }

            try
            {
                vncSession = new VncSession(new Renderer(this), settings);
                vncSession.ClipboardReceived += (_, text) =>
                {
                    if (!Configuration.DisableClipboard)
                    {
                        ServerClipboardChanged?.Invoke(text);
                    }
                };
                vncSession.ConnectAsync(cancel.Token).GetAwaiter().GetResult();
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public void Cancel() => cancel.Cancel();

        public void Disconnect()
        {
            updating = false;
            var session = Interlocked.Exchange(ref vncSession, null);
            if (session != null)
            {
                // The control disconnects on the UI thread, where the session's loop may be handing it a frame and
                // waiting (the control's callbacks run there): the session is ended without waiting for its loops.
                _ = Task.Run(async () =>
                {
                    await session.DisconnectAsync();
                    session.Dispose();
                });
            }
        }

        public void StartUpdateProcess() => updating = true;

        public void SendKeyboardInput(uint keySym, bool down)
        {
            if (!Configuration.ViewOnly)
            {
                vncSession?.SendKeyEvent(keySym, down);
            }
        }

        public void SendSpecialCommandKeyboardInput((uint KeySym, bool Down)[] keys)
        {
            foreach (var (keySym, down) in keys)
            {
                SendKeyboardInput(keySym, down);
            }
        }

        /// <summary>The pointer's position, then each button whose bit changed (1 left, 2 middle, 4 right; 8 and 16 the wheel).</summary>
        public void SendMouseInput(int mask, int x, int y)
        {
            var session = vncSession;
            if (session == null || Configuration.ViewOnly)
            {
                return;
            }

            session.SendMouseMove(x, y);
            var changed = mask ^ buttonMask;
            for (var button = 0; button < 3; button++)
            {
                if ((changed & (1 << button)) != 0)
                {
                    session.SendMouseButton(button, (mask & (1 << button)) != 0);
                }
            }

            if ((changed & mask & 0x08) != 0)
            {
                session.SendMouseWheel(1);
            }

            if ((changed & mask & 0x10) != 0)
            {
                session.SendMouseWheel(-1);
            }

            buttonMask = mask;
        }

        public void SetSessionVisibility(bool visible, string message) => vncSession?.SetArdSessionVisibility(visible, message);

        public void SendClipboard(string text)
        {
            if (!Configuration.DisableClipboard)
            {
                vncSession?.SendClipboardText(text);
            }
        }

        private bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }

            if (VerifyCertificate == null || certificate == null)
            {
                return false;
            }

            var der = certificate.GetRawCertData();
            var data = Marshal.AllocHGlobal(der.Length);
            var host = Marshal.StringToCoTaskMemUTF8(Configuration.Host ?? string.Empty);
            try
            {
                Marshal.Copy(der, 0, data, der.Length);
                return VerifyCertificate(data, der.Length, host, (ushort)Configuration.Port, (uint)errors) == 0;
            }
            finally
            {
                Marshal.FreeHGlobal(data);
                Marshal.FreeCoTaskMem(host);
            }
        }

        /// <summary>The session's drawing target: copies IronVnc's frames into the current frame buffer.</summary>
        private sealed class Renderer(VNCSession owner) : IRenderer
        {
            public int Width => owner.buffer.Width;

            public int Height => owner.buffer.Height;

            public PixelFormat PreferredPixelFormat => PixelFormat.Bgra32;

            /// <summary>A new buffer of the new size (the old one stays valid until the session ends), then the callback.</summary>
            public void Resize(int width, int height)
            {
                lock (owner.gate)
                {
                    var resized = new FrameBuffer(width, height);
                    var old = owner.buffer;
                    for (var row = 0; row < Math.Min(height, old.Height); row++)
                    {
                        unsafe
                        {
                            Buffer.MemoryCopy((byte*)old.Handle + (row * old.Stride), (byte*)resized.Handle + (row * resized.Stride),
                                resized.Stride, Math.Min(old.Stride, resized.Stride));
                        }
                    }

                    owner.buffers.Add(old);
                    owner.buffer = resized;
                }

                if (owner.updating)
                {
                    owner.DesktopSizeChanged?.Invoke(width, height);
                }
            }

            public void BeginFrame()
            {
            }

            public void RenderPixels(ReadOnlySpan<byte> pixels, int width, int height, PixelFormat format)
                => RenderRegion(pixels, 0, 0, width, height, format);

            public void RenderRegion(ReadOnlySpan<byte> pixels, int x, int y, int width, int height, PixelFormat format)
            {
                lock (owner.gate)
                {
                    var target = owner.buffer;
                    for (var row = 0; row < height && y + row < target.Height; row++)
                    {
                        unsafe
                        {
                            var line = new Span<byte>((byte*)target.Handle + ((y + row) * target.Stride) + (x * 4), Math.Min(width, target.Width - x) * 4);
                            pixels.Slice(row * width * 4, line.Length).CopyTo(line);
                        }
                    }
                }

                if (owner.updating)
                {
                    owner.RegionUpdated?.Invoke(x, y, width, height);
                }
            }

            public void EndFrame()
            {
            }

            /// <summary>The session has ended: the buffers it drew into are freed once nothing draws from them.</summary>
            public void Dispose()
            {
                lock (owner.gate)
                {
                    foreach (var old in owner.buffers)
                    {
                        old.Dispose();
                    }

                    owner.buffers.Clear();
                }
            }
        }

        /// <summary>A frame of 32-bit BGRX pixels in unmanaged memory, rows without padding.</summary>
        private sealed class FrameBuffer : IMemoryBuffer
        {
            public FrameBuffer(int width, int height)
            {
                Width = width;
                Height = height;
                Handle = Marshal.AllocHGlobal(Math.Max(1, Size));
                unsafe
                {
                    new Span<byte>((void*)Handle, Size).Clear();
                }
            }

            public IntPtr Handle { get; private set; }

            public int Size => Stride * Height;

            public int Width { get; }

            public int Height { get; }

            public int Stride => Width * 4;

            public void Dispose()
            {
                if (Handle != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(Handle);
                    Handle = IntPtr.Zero;
                }
            }
        }
    }
}
