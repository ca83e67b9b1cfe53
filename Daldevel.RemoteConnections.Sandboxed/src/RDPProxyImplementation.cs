/*
 * Exposes an RDP client's settings and actions through IRDPProxy by forwarding each property
 * access and method call to one ModernFreeRDPClientWrapper, which is built from the protocol
 * object given to the constructor. Every member has the same shape: it declares a
 * Foundation.NSException local, passes it as an out argument to the matching wrapper method, and
 * throws an RdpIpcException built from it if it comes back non-null. A failure reported through
 * that out slot therefore reaches callers as an ordinary .NET exception, and a getter never
 * returns a value from a failed call. The wrapper is the only state, and this class adds no
 * caching, validation, locking or call ordering, so values pass through unchanged in both
 * directions.
 */
using Daldevel.FreeRDP.Wrapper;

namespace Daldevel.RemoteConnections
{
    /// <summary>
    /// Each interface member maps one-to-one to a wrapper method with the same name after a Get,
    /// Set or no prefix. To add a member, copy the existing shape: declare the exception local,
    /// call the wrapper with it as out, check it for null, throw, and only then return.
    /// </summary>
    public class RDPProxyImplementation : IRDPProxy
    {
        /// <summary>
        /// This is set once in the constructor and is readonly, so every property and method for
        /// the lifetime of this proxy works on the same wrapper instance. Any settings written
        /// through the setters are held there, not in this class.
        /// </summary>
        private readonly ModernFreeRDPClientWrapper rdpClientWrapper;

        /// <summary>
        /// The protocol object is handed straight to the wrapper constructor. Nothing here checks
        /// it for null, so any handling of a null argument happens inside that constructor.
        /// </summary>
        public RDPProxyImplementation(Daldevel.FreeRDP.Wrapper.ModernFreeRDPProtocol rdpProtocol)
        {
            // This creates the wrapper eagerly, so a failure during its construction surfaces from
            // this constructor rather than from the first property access.
            this.rdpClientWrapper = new ModernFreeRDPClientWrapper(rdpProtocol);
        }

        #region Settings

        /// <summary>
        /// This property is the template that every other member repeats. A getter call returns
        /// what the wrapper reports, and a setter call forwards the value as given, including null
        /// or empty strings, with no check made here.
        /// </summary>
        public string AlternateShell
        {
            get
            {
                // The local starts unassigned. The out modifier requires the wrapper method to
                // assign it before it returns normally, so the null test below always reads a
                // definite value.
                Foundation.NSException exception;

                // The string is held in a local rather than returned directly, because the
                // exception slot must be checked first. If the call failed, this value is
                // discarded.
                string ret = this.rdpClientWrapper.GetAlternateShell(out exception);

                // Null means the wrapper reported no failure. Any non-null NSException is
                // converted, so native errors are never silently ignored and never escape as the
                // raw Objective-C exception type.
                if (exception != null)
                    throw new RdpIpcException(exception);

                // This point is reached only when the exception slot stayed null, so callers see
                // either a value from a successful call or an RdpIpcException, never both.
                return ret;
            }
            // Setters have no return value, so the exception check is the only way a rejected
            // value becomes visible to the caller. Without it, a failed write would look like
            // success.
            set
            {
                Foundation.NSException exception;

                // The value is passed through without trimming or validation. For example, setting
                // "cmd.exe" or an empty string reaches the wrapper exactly as written.
                this.rdpClientWrapper.SetAlternateShell(value, out exception);

                // Throwing here aborts the caller's sequence of setter calls at the first failure,
                // so settings assigned after it in the same routine are not applied.
                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The codec level is an int forwarded without range checks. A value such as -1 or 99 goes
        /// to the wrapper unchanged, and any rejection shows up only as an RdpIpcException from the
        /// out slot.
        /// </summary>
        public int CodecLevel
        {
            get
            {
                Foundation.NSException exception;

                int level = this.rdpClientWrapper.GetCodecLevel(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return level;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetCodecLevel(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// Color depth is a plain int with no mapping to allowed values here. Setting 32 sends 32,
        /// and setting 24 sends 24.
        /// </summary>
        public int ColorDepth
        {
            get
            {
                Foundation.NSException exception;

                int ret = this.rdpClientWrapper.GetColorDepth(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetColorDepth(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This member is read-only because the interface offers only a getter for it. Its value
        /// comes fresh from the wrapper on each read and is not cached, so two reads can differ if
        /// the wrapper's state changes between them.
        /// </summary>
        public bool Connected
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetConnected(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
        }

        /// <summary>
        /// This is a boolean forwarded in both directions with the common exception check. Nothing
        /// ties it to Connect here, so it can be read or written at any time the wrapper accepts.
        /// </summary>
        public bool ConsoleMode
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetConsoleMode(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetConsoleMode(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// Unlike the other getters, there is no blank line before the return, but the behaviour is
        /// the same: the value is returned only after the exception slot is found null.
        /// </summary>
        public int DesktopScaleFactor
        {
            get
            {
                Foundation.NSException exception;

                int ret = this.rdpClientWrapper.GetDesktopScaleFactor(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetDesktopScaleFactor(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is a separate int from DesktopScaleFactor. The proxy neither links the two nor
        /// derives one from the other, so each must be set on its own.
        /// </summary>
        public int DeviceScaleFactor
        {
            get
            {
                Foundation.NSException exception;

                int ret = this.rdpClientWrapper.GetDeviceScaleFactor(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetDeviceScaleFactor(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The domain string travels unchanged. An empty string and null are both passed on as they
        /// are, and any difference between them is decided by the wrapper.
        /// </summary>
        public string Domain
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetDomain(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetDomain(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is an independent boolean switch. The proxy does not require GatewayHostname to be
        /// set before this value is written or read.
        /// </summary>
        public bool GatewayBypassLocal
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetGatewayBypassLocal(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetGatewayBypassLocal(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This gateway credential field is separate from Domain. Setting one does not copy to or
        /// fall back on the other at this layer.
        /// </summary>
        public string GatewayDomain
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetGatewayDomain(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetGatewayDomain(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The host string goes to the wrapper exactly as given. Any parsing, for example of a name
        /// such as "gw.example:443", would have to happen in the wrapper, since none is done here.
        /// </summary>
        public string GatewayHostname
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetGatewayHostname(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetGatewayHostname(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The proxy treats this and GatewayRPCTransport as two independent flags. Both can be set
        /// true, or both false, without any check here.
        /// </summary>
        public bool GatewayHttpTransport
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetGatewayHttpTransport(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetGatewayHttpTransport(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The secret is forwarded as a plain .NET string in both directions, and the getter
        /// returns whatever the wrapper hands back.
        /// </summary>
        public string GatewayPassword
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetGatewayPassword(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetGatewayPassword(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The port is typed uint, so a negative number cannot be assigned at all. Values above
        /// 65535, such as 70000, still compile and are forwarded unchanged.
        /// </summary>
        public uint GatewayPort
        {
            get
            {
                Foundation.NSException exception;

                uint ret = this.rdpClientWrapper.GetGatewayPort(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetGatewayPort(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is the counterpart flag to GatewayHttpTransport. It is read and written through its
        /// own wrapper calls, with no coupling to that flag in this class.
        /// </summary>
        public bool GatewayRPCTransport
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetGatewayRPCTransport(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetGatewayRPCTransport(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is one of four gateway credential properties, each stored through its own wrapper
        /// call. Any of them can be set without the others.
        /// </summary>
        public string GatewayUsername
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetGatewayUsername(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetGatewayUsername(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The height is an int forwarded without bounds. Zero or negative values reach the wrapper
        /// as given, and SendMouseInput coordinates are not checked against this value.
        /// </summary>
        public int Height
        {
            get
            {
                Foundation.NSException exception;

                int ret = this.rdpClientWrapper.GetHeight(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetHeight(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// Each read makes a new call to the wrapper, so the value reflects what the wrapper
        /// currently holds, not a copy kept in this proxy.
        /// </summary>
        public string Host
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetHost(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetHost(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is a plain boolean forwarded in both directions. It has no effect on any other
        /// property within this class.
        /// </summary>
        public bool IsJumpHost
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetIsJumpHost(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetIsJumpHost(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The layout is passed as a raw int. The proxy performs no lookup or translation, so the
        /// number that arrives is the number that was set.
        /// </summary>
        public int KeyboardLayout
        {
            get
            {
                Foundation.NSException exception;

                int ret = this.rdpClientWrapper.GetKeyboardLayout(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetKeyboardLayout(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The name and LogFilePath are kept as two separate values. The proxy never joins them
        /// into one path, so each must be assigned through its own setter.
        /// </summary>
        public string LogFileName
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetLogFileName(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetLogFileName(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The path string is forwarded unchanged. Whether it must exist, or may be relative, is
        /// not checked here.
        /// </summary>
        public string LogFilePath
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetLogFilePath(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetLogFilePath(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This and UseTLS are independent booleans at this layer. Setting both to true, or both to
        /// false, is accepted here without checks.
        /// </summary>
        public bool UseNLA
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetUseNLA(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetUseNLA(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is the counterpart flag to UseNLA. It is written through its own wrapper call, with
        /// no mutual-exclusion logic in the proxy.
        /// </summary>
        public bool UseTLS
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetUseTLS(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetUseTLS(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The password string passes both ways unchanged. An empty value is forwarded like any
        /// other string rather than treated as unset.
        /// </summary>
        public string Password
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetPassword(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetPassword(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The port is a uint, like GatewayPort. For example, 3389 is sent as 3389, and no default
        /// is substituted when 0 is assigned.
        /// </summary>
        public uint Port
        {
            get
            {
                Foundation.NSException exception;

                uint ret = this.rdpClientWrapper.GetPort(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetPort(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This blob is handled as an opaque string. The proxy does not parse, encode or measure it
        /// before handing it to the wrapper.
        /// </summary>
        public string PreConnectionBlob
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetPreConnectionBlob(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetPreConnectionBlob(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is one of several redirect flags, each stored through its own wrapper call. This
        /// flag does not check or change the drives added with AddRedirectedDrive.
        /// </summary>
        public bool RedirectAllDrives
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetRedirectAllDrives(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetRedirectAllDrives(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is a boolean forwarded in both directions. SendClipboard does not read this value
        /// before sending, so any gating based on it happens in the wrapper.
        /// </summary>
        public bool RedirectClipboard
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetRedirectClipboard(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetRedirectClipboard(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This flag is independent of RedirectAllDrives here. Setting one does not alter the other
        /// through this proxy.
        /// </summary>
        public bool RedirectHomeDrive
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetRedirectHomeDrive(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetRedirectHomeDrive(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// Unlike the other Redirect properties, this one is an int rather than a bool, so it can
        /// carry more than two states. Values are forwarded as raw numbers without range checks.
        /// </summary>
        public int RedirectAudio
        {
            get
            {
                Foundation.NSException exception;

                int ret = this.rdpClientWrapper.GetRedirectAudio(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetRedirectAudio(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is a plain boolean redirect flag using the common get and set pattern with the
        /// exception check.
        /// </summary>
        public bool RedirectCapture
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetRedirectCapture(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetRedirectCapture(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is a boolean forwarded to its own wrapper setter. No printer list or selection is
        /// handled at this layer.
        /// </summary>
        public bool RedirectPrinters
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetRedirectPrinters(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetRedirectPrinters(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is an independent boolean flag. The proxy places no requirement on it in relation
        /// to UseNLA or the credential properties.
        /// </summary>
        public bool RedirectSmartcards
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetRedirectSmartcards(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetRedirectSmartcards(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is a plain boolean passed through. It does not clear or bypass Password or Username
        /// in this class.
        /// </summary>
        public bool RestrictedAdminMode
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetRestrictedAdminMode(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetRestrictedAdminMode(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This directory string is stored separately from AlternateShell. The proxy does not
        /// require the two to be set together.
        /// </summary>
        public string ShellWorkingDirectory
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetShellWorkingDirectory(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetShellWorkingDirectory(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is a boolean forwarded unchanged. The proxy does not rescale Width, Height or mouse
        /// coordinates on its own.
        /// </summary>
        public bool SmartSizing
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetSmartSizing(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetSmartSizing(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        public string Username
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetUsername(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetUsername(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// The width is an int with no checks, mirroring Height. For example, setting 1920 sends
        /// 1920 to the wrapper.
        /// </summary>
        public int Width
        {
            get
            {
                Foundation.NSException exception;

                int ret = this.rdpClientWrapper.GetWidth(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetWidth(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is an opaque string forwarded in both directions with no parsing or encoding at
        /// this layer.
        /// </summary>
        public string LoadBalanceInfo
        {
            get
            {
                Foundation.NSException exception;

                string ret = this.rdpClientWrapper.GetLoadBalanceInfo(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetLoadBalanceInfo(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is the first of a run of display-experience booleans, each mapped to its own
        /// wrapper getter and setter with the same exception handling.
        /// </summary>
        public bool DisableWallpaper
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetDisableWallpaper(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetDisableWallpaper(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This boolean passes through unchanged. It is independent of AllowDesktopComposition in
        /// this class.
        /// </summary>
        public bool AllowFontSmoothing
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetAllowFontSmoothing(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetAllowFontSmoothing(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is a separate boolean switch. No other display flag is derived from it here.
        /// </summary>
        public bool AllowDesktopComposition
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetAllowDesktopComposition(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetAllowDesktopComposition(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is a boolean forwarded as given. The proxy does not manage any cache itself.
        /// </summary>
        public bool BitmapCacheEnabled
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetBitmapCacheEnabled(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetBitmapCacheEnabled(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is a plain boolean flag using the shared pattern of calling the wrapper, checking
        /// the out exception, then throwing or returning.
        /// </summary>
        public bool DisableFullWindowDrag
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetDisableFullWindowDrag(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetDisableFullWindowDrag(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This boolean is passed through unchanged, with no relation to DisableThemes enforced
        /// here.
        /// </summary>
        public bool DisableMenuAnims
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetDisableMenuAnims(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetDisableMenuAnims(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        /// <summary>
        /// This is the last settings property. Like the others, its getter returns only after a
        /// null exception slot, and its setter throws on a non-null one.
        /// </summary>
        public bool DisableThemes
        {
            get
            {
                Foundation.NSException exception;

                bool ret = this.rdpClientWrapper.GetDisableThemes(out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);

                return ret;
            }
            set
            {
                Foundation.NSException exception;

                this.rdpClientWrapper.SetDisableThemes(value, out exception);

                if (exception != null)
                    throw new RdpIpcException(exception);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The name and path are forwarded together in one call, with no null, duplicate or
        /// existence check here. Calling it twice with the same name sends both calls to the
        /// wrapper.
        /// </summary>
        public void AddRedirectedDrive(string name, string path)
        {
            // Methods follow the same out-exception shape as the properties, so a void method
            // signals failure only by throwing RdpIpcException.
            Foundation.NSException exception;

            this.rdpClientWrapper.AddRedirectedDrive(name, path, out exception);

            if (exception != null)
                throw new RdpIpcException(exception);
        }

        /// <summary>
        /// The int result comes straight from the wrapper and is returned only when no exception
        /// was reported. This class gives the number no meaning and does not check it against zero.
        /// </summary>
        public int Connect()
        {
            Foundation.NSException exception;

            // Settings are not checked or re-sent before this call. The wrapper works with
            // whatever values the setters already passed it.
            int ret = this.rdpClientWrapper.Connect(out exception);

            if (exception != null)
                throw new RdpIpcException(exception);

            return ret;
        }

        /// <summary>
        /// There is no Connected check first, so the call is forwarded even when the client reports
        /// it is not connected. Any rejection surfaces as RdpIpcException.
        /// </summary>
        public void Disconnect()
        {
            Foundation.NSException exception;

            this.rdpClientWrapper.Disconnect(out exception);

            if (exception != null)
                throw new RdpIpcException(exception);
        }

        /// <summary>
        /// The code is forwarded unchanged, and the wrapper's text is returned. An unknown code
        /// still goes through the wrapper rather than being filtered here.
        /// </summary>
        public string GetErrorInfoString(int code)
        {
            Foundation.NSException exception;

            string ret = this.rdpClientWrapper.GetErrorInfoString(code, out exception);

            if (exception != null)
                throw new RdpIpcException(exception);

            return ret;
        }

        /// <summary>
        /// The length is sent as given and is not derived from text here. For example, text "abc"
        /// with length 3 forwards both values, and length 2 would also be forwarded unchanged.
        /// </summary>
        public void SendClipboard(string text, int length)
        {
            Foundation.NSException exception;

            this.rdpClientWrapper.SendClipboard(text, length, out exception);

            if (exception != null)
                throw new RdpIpcException(exception);
        }

        /// <summary>
        /// Both the flags and the scancode are forwarded raw. The proxy does not combine them, so a
        /// press and a release need separate calls with the flags the wrapper expects.
        /// </summary>
        public void SendKeyboardInput(int keyFlags, uint scancode)
        {
            Foundation.NSException exception;

            this.rdpClientWrapper.SendKeyboardInput(keyFlags, scancode, out exception);
            if (exception != null)
                throw new RdpIpcException(exception);
        }

        /// <summary>
        /// The coordinates are forwarded without clamping to Width or Height. For example, x = -5
        /// or x = 5000 reaches the wrapper unchanged.
        /// </summary>
        public void SendMouseInput(int flags, int x, int y)
        {
            Foundation.NSException exception;

            this.rdpClientWrapper.SendMouseInput(flags, x, y, out exception);

            if (exception != null)
                throw new RdpIpcException(exception);
        }

        /// <summary>
        /// The channel name and data are both strings passed through as given. The proxy does not
        /// check that the channel exists, and it sends empty data like any other value.
        /// </summary>
        public void SendOnVirtualChannel(string channelName, string data)
        {
            Foundation.NSException exception;

            this.rdpClientWrapper.SendOnVirtualChannel(channelName, data, out exception);

            if (exception != null)
                throw new RdpIpcException(exception);
        }

        /// <summary>
        /// A C# char is one UTF-16 code unit. A character above U+FFFF spans two chars, so each
        /// call carries only one half of such a character.
        /// </summary>
        public void SendUnicodeKeyboardInput(char unicode)
        {
            Foundation.NSException exception;

            this.rdpClientWrapper.SendUnicodeKeyboardInput(unicode, out exception);

            if (exception != null)
                throw new RdpIpcException(exception);
        }

        /// <summary>
        /// This is a void call whose only failure signal is the out exception. Like Connect and
        /// Disconnect, nothing here checks connection state before forwarding it.
        /// </summary>
        public void StartUpdateProcess()
        {
            Foundation.NSException exception;

            this.rdpClientWrapper.StartUpdateProcess(out exception);

            if (exception != null)
                throw new RdpIpcException(exception);
        }

        #endregion
    }
}
