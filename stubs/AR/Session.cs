// Stand-in for the native VNC / Apple Remote Desktop engine that the macOS session view (024's EmbeddedARDView)
// binds as AR.A.Session: the engine is not in the first commit and can't be had. Only the members the view calls.
// Each context ConnectToVNC hands out is one PririLix.IronVnc VncSession, which does the protocol work; the context
// keeps the session's framebuffer (32-bit BGRX, as the view's bitmap context reads it) and calls the view's callbacks
// as the engine would: region updates, framebuffer size changes, server clipboard text, certificate checks.
// The proxy host is kept, but the connection goes straight to the server (no proxy client here); the display-choice
// callback is kept but not called: the session shows the server's first display.
using System.Collections.Concurrent;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Text;
using PririLix.Core;
using PririLix.IronVnc.Core;

namespace AR;

public static class A
{
    public static class Session
    {
        private static readonly ConcurrentDictionary<nint, Context> Contexts = new();
        private static long _lastContext;
        private static string _logFile;

        /// <summary>A new engine context for the server; nothing is sent before VncConnect.</summary>
        public static nint ConnectToVNC(string host, int port, string userName, string password, bool appleRemoteDesktop)
        {
            var context = (nint)Interlocked.Increment(ref _lastContext);
            var settings = new VncSessionSettings
            {
                ServerAddress = host,
                Port = port,
                Username = string.IsNullOrEmpty(userName) ? null : userName,
                Password = password,
            };
            if (appleRemoteDesktop)
            {
                settings.ForcedSecurityType = VncSecurityType.DiffieHellman;
            }

            Contexts[context] = new Context(context, settings);
            return context;
        }

        /// <summary>The sessions connected from now on write their log lines to this file.</summary>
        public static void CreateLogFile(string path, string name) => _logFile = Path.Combine(path, name);

        public static void SetProxy(nint context, string proxyHost) => Get(context).ProxyHost = proxyHost;

        /// <summary>The RFB security type to use (2 VNC authentication, 30 Apple's Diffie-Hellman, ...).</summary>
        public static void SetCryptType(nint context, uint type)
        {
            var security = (VncSecurityType)(byte)type;
            Get(context).Settings.ForcedSecurityType = type <= byte.MaxValue && Enum.IsDefined(security) ? security : null;
        }

        /// <summary>1 and 2: 16-bit colour; 3 and 4: 24-bit; otherwise what the server offers.</summary>
        public static void SetColourDepth(nint context, uint depth) => Get(context).Settings.ColorDepth = depth switch
        {
            1 or 2 => VncColorDepth.HighColor,
            3 or 4 => VncColorDepth.TrueColor,
            _ => VncColorDepth.Auto,
        };

        /// <summary>The RFB encoding number to prefer (2 RRE, 4 CoRRE, 5 Hextile, 6 zlib, 7 Tight, 16 ZRLE).</summary>
        public static void SetPreferredEncoding(nint context, uint encoding) => Get(context).Settings.PreferredEncoding = encoding switch
        {
            2 => VncEncoding.Rre,
            4 => VncEncoding.CoRre,
            5 => VncEncoding.Hextile,
            6 => VncEncoding.Zlib,
            7 => VncEncoding.Tight,
            16 => VncEncoding.Zrle,
            _ => VncEncoding.Auto,
        };

        public static void SetDisplayInfo2CallbackOnVNCContext(nint context, Delegate callback) => Get(context).DisplayInfo = callback;

        public static void SetOnServerClipboardCallback(nint context, Delegate callback) => Get(context).Clipboard = callback;

        /// <summary>Server clipboard text reaches the callback from now on.</summary>
        public static void EnableClipboardSync(nint context, Delegate callback)
        {
            var c = Get(context);
            c.Clipboard = callback;
            c.ClipboardSync = true;
        }

        public static void StopVNCClipboardSync(nint context, bool clear) => Get(context).ClipboardSync = false;

        public static void SetUpdateRectCallback(nint context, Delegate callback) => Get(context).RegionUpdated = callback;

        public static void SetDisplayChangeCallback(nint context, Delegate callback) => Get(context).DisplayChanged = callback;

        public static void SetVerifyServerCertificateCallback(nint context, Delegate callback) => Get(context).VerifyCertificate = callback;

        /// <summary>Apple's clipboard capability: 2 keeps both clipboards in step, 1 sends on request.</summary>
        public static void SetARDClipboardCapability(nint context, byte capability)
            => Get(context).Settings.ArdPasteboardMode = capability == 0x02 ? ArdPasteboardMode.Sync : ArdPasteboardMode.Manual;

        /// <summary>Apple's session choice (0 ask to share, 1 share the console, 2 a virtual display), for Apple's security types.</summary>
        public static void SetSessionSelectRequestType(nint context, uint type) => Get(context).SessionTarget = type switch
        {
            0 => ArdSessionTarget.AskToShare,
            1 => ArdSessionTarget.Console,
            _ => ArdSessionTarget.VirtualDisplay,
        };

        /// <summary>Connects and authenticates; 0 once the session is up, -1 when it failed or was aborted.</summary>
        public static int VncConnect(nint context) => Get(context).Connect(_logFile);

        public static int AbortConnection(nint context)
        {
            if (Contexts.TryGetValue(context, out var c))
            {
                c.Abort.Cancel();
            }

            return 0;
        }

        /// <summary>Ends the session and forgets the context.</summary>
        public static int Cleanup(nint context)
        {
            if (Contexts.TryRemove(context, out var c))
            {
                c.Close();
            }

            return 0;
        }

        public static uint GetServerWidth(nint context) => Contexts.TryGetValue(context, out var c) ? (uint)c.Width : 0;

        /// <summary>The framebuffer's height; the view sizes its buffer from it, so copies may fill that size from now on.</summary>
        public static uint GetServerHeight(nint context) => Contexts.TryGetValue(context, out var c) ? (uint)c.TakeSize() : 0;

        /// <summary>Whether the server takes a new desktop size from the client.</summary>
        public static bool IsBufferResizePending(nint context) => Contexts.TryGetValue(context, out var c) && c.VncSession?.ServerSupportsResize == true;

        public static void SetDesktopSize(nint context, ushort width, ushort height) => Get(context).VncSession?.RequestDesktopSize(width, height);

        /// <summary>True for a plain VNC server, false for Apple's.</summary>
        public static bool IsVNC(nint context) => !(Get(context).VncSession?.IsArd ?? false);

        public static void SendKey(nint context, uint keyCode, uint keySym, bool down) => Get(context).VncSession?.SendKeyEvent(keySym, down);

        /// <summary>Holds the option key (the key symbol given) down or lets it go.</summary>
        public static void SendKeyOption(nint context, bool down, uint keySym) => Get(context).VncSession?.SendKeyEvent(keySym, down);

        /// <summary>A pointer event: the position, then the buttons whose bits changed (1 left, 2 middle, 4 right; 8 and 16 the wheel).</summary>
        public static void SendCursor(nint context, byte buttonMask, ushort x, ushort y)
        {
            var c = Get(context);
            var session = c.VncSession;
            if (session == null)
            {
                return;
            }

            session.SendMouseMove(x, y);
            var changed = buttonMask ^ c.ButtonMask;
            for (var button = 0; button < 3; button++)
            {
                if ((changed & (1 << button)) != 0)
                {
                    session.SendMouseButton(button, (buttonMask & (1 << button)) != 0);
                }
            }

            if ((changed & buttonMask & 0x08) != 0)
            {
                session.SendMouseWheel(1);
            }

            if ((changed & buttonMask & 0x10) != 0)
            {
                session.SendMouseWheel(-1);
            }

            c.ButtonMask = buttonMask;
        }

        public static void SendClipboardData(nint context, string text, int length) => Get(context).VncSession?.SendClipboardText(text);

        /// <summary>Asks an Apple server for its clipboard; a VNC server sends its own when it changes.</summary>
        public static void RetreiveDistantClipboard(nint context)
        {
            var session = Get(context).VncSession;
            if (session?.IsArd == true)
            {
                _ = session.RequestArdClipboardAsync();
            }
        }

        /// <summary>Waits until the session has drawn a new frame (or half a second has passed, or it ended).</summary>
        public static void BufferLock(nint context)
        {
            if (Contexts.TryGetValue(context, out var c))
            {
                c.FrameReady.WaitOne(500);
            }
        }

        /// <summary>Copies the framebuffer into the view's buffer, as large as the size the view last read.</summary>
        public static int CopyFrameBuffer(nint context, nint buffer) => Contexts.TryGetValue(context, out var c) ? c.CopyTo(buffer) : -1;

        /// <summary>0 while the session is up, -1 once it has ended.</summary>
        public static int RendererUpdate(nint context)
            => Contexts.TryGetValue(context, out var c) && c.VncSession?.State == SessionState.Connected ? 0 : -1;

        private static Context Get(nint context) => Contexts.TryGetValue(context, out var c) ? c : Context.None;

        /// <summary>One engine context: its session, its framebuffer and the view's callbacks.</summary>
        private sealed class Context : IRenderer
        {
            public static readonly Context None = new(0, new VncSessionSettings());

            private readonly nint _handle;
            private readonly object _gate = new();
            private byte[] _frame = [];
            private volatile bool _connected;

            public Context(nint handle, VncSessionSettings settings)
            {
                _handle = handle;
                Settings = settings;
                settings.CertificateValidationCallback = ValidateCertificate;
            }

            public VncSessionSettings Settings { get; }

            public VncSession VncSession { get; private set; }

            public string ProxyHost { get; set; }

            public CancellationTokenSource Abort { get; } = new();

            public AutoResetEvent FrameReady { get; } = new(false);

            public Delegate DisplayInfo { get; set; }

            public Delegate Clipboard { get; set; }

            public bool ClipboardSync { get; set; }

            public Delegate RegionUpdated { get; set; }

            public Delegate DisplayChanged { get; set; }

            public Delegate VerifyCertificate { get; set; }

            public byte ButtonMask { get; set; }

            public int Width { get; private set; }

            public int Height { get; private set; }

            public PixelFormat PreferredPixelFormat => PixelFormat.Bgra32;

            public ArdSessionTarget SessionTarget { get; set; }

            public int Connect(string logFile)
            {
                if (Settings.ForcedSecurityType is VncSecurityType.DiffieHellman or VncSecurityType.ArdAskToObserve or VncSecurityType.ArdAskToControl)
                {
                    Settings.ArdSessionTarget = SessionTarget;
                }

                if (logFile != null)
                {
                    Settings.Log = line => File.AppendAllText(logFile, line + Environment.NewLine);
                }

                try
                {
                    VncSession = new VncSession(this, Settings);
                    VncSession.ClipboardReceived += OnClipboard;
                    VncSession.StateChanged += (_, _) => FrameReady.Set();
                    VncSession.ConnectAsync(Abort.Token).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    Settings.Log?.Invoke(ex.Message);
                    return -1;
                }

                _connected = true;
                return 0;
            }

            public void Close()
            {
                _connected = false;
                if (VncSession != null)
                {
                    VncSession.DisconnectAsync().GetAwaiter().GetResult();
                    VncSession.Dispose();
                }

                FrameReady.Set();
            }

            public int CopyTo(nint buffer)
            {
                if (buffer == 0)
                {
                    return -1;
                }

                lock (_gate)
                {
                    Marshal.Copy(_frame, 0, buffer, Math.Min(_frame.Length, _viewSize));
                }

                return 0;
            }

            // The size of the view's buffer: the framebuffer's size when the view last read it. Until the view has
            // read a new size, copies keep to the old one.
            private int _viewSize;

            public int TakeSize()
            {
                lock (_gate)
                {
                    _viewSize = _frame.Length;
                    return Height;
                }
            }

            public void Resize(int width, int height)
            {
                lock (_gate)
                {
                    var frame = new byte[width * height * 4];
                    for (var row = 0; row < Math.Min(height, Height); row++)
                    {
                        Array.Copy(_frame, row * Width * 4, frame, row * width * 4, Math.Min(width, Width) * 4);
                    }

                    (_frame, Width, Height) = (frame, width, height);
                }

                if (_connected)
                {
                    DisplayChanged?.DynamicInvoke(_handle, (nint)0);
                }
            }

            public void BeginFrame()
            {
            }

            public void RenderPixels(ReadOnlySpan<byte> pixels, int width, int height, PixelFormat format)
                => RenderRegion(pixels, 0, 0, width, height, format);

            public void RenderRegion(ReadOnlySpan<byte> pixels, int x, int y, int width, int height, PixelFormat format)
            {
                lock (_gate)
                {
                    for (var row = 0; row < height; row++)
                    {
                        pixels.Slice(row * width * 4, width * 4).CopyTo(_frame.AsSpan((((y + row) * Width) + x) * 4));
                    }
                }

                if (_connected)
                {
                    RegionUpdated?.DynamicInvoke(_handle, x, y, width, height);
                }
            }

            public void EndFrame() => FrameReady.Set();

            public void Dispose()
            {
            }

            private void OnClipboard(object sender, string text)
            {
                if (!ClipboardSync || Clipboard == null)
                {
                    return;
                }

                var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                var native = Marshal.AllocHGlobal(bytes.Length + 1);
                try
                {
                    Marshal.Copy(bytes, 0, native, bytes.Length);
                    Marshal.WriteByte(native, bytes.Length, 0);
                    Clipboard.DynamicInvoke(_handle, native, bytes.Length);
                }
                finally
                {
                    Marshal.FreeHGlobal(native);
                }
            }

            /// <summary>A certificate the platform doesn't trust goes to the view's callback, which answers 0 to go on.</summary>
            private bool ValidateCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors errors)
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
                var native = Marshal.AllocHGlobal(der.Length);
                try
                {
                    Marshal.Copy(der, 0, native, der.Length);
                    return (int)VerifyCertificate.DynamicInvoke(_handle, native, der.Length) == 0;
                }
                finally
                {
                    Marshal.FreeHGlobal(native);
                }
            }
        }
    }
}
