/*
 * Exposes a FreeRDP client that runs behind an IPC connection, giving the macOS app a local object
 * for calls going out and Objective-C selectors for callbacks coming back. Outgoing members all
 * follow one pattern: ExecuteAction runs a closure that calls the FreeRDPClientWrapper built from
 * the base class's RemoteObject, and any NSException reported through the out parameter is
 * rethrown as RdpIpcException. Incoming callbacks marked with Export map the shared-memory frame
 * buffer, report dirty rectangles, frame size and cursor changes, and forward credential and
 * certificate prompts to the SandboxedFreeRDPClient delegate. View events are raised on the main
 * thread. PixelBuffer and sharedMemSize are shared state: pixelDataAvailable must arrive before
 * PixelBuffer is read, and Dispose unmaps the buffer using the recorded size.
 */
using System;
using System.Threading.Tasks;

using AppKit;
using CoreGraphics;

using Daldevel.FreeRDP.Wrapper;
using Daldevel.Posix;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

using Foundation;

namespace Client
{
    /// <summary>
    /// Every remote call made through this class can throw RdpIpcException, so callers must be
    /// ready to handle it.
    /// </summary>
    class SandboxedFreeRDPProxy : BaseProxy
    {
        /// <summary>
        /// Created only when threadedDispatch is true. Its scheduler allows a concurrency of one,
        /// so queued remote calls run one after another in submission order.
        /// </summary>
        readonly TaskFactory             taskFactory;
        FreeRDPClientWrapper clientWrapper;
        /// <summary>
        /// Byte length of the current mapping, recorded so that Dispose can pass the same length to
        /// munmap.
        /// </summary>
        int                  sharedMemSize;

        /// <summary>
        /// Read only in the constructor and in ExecuteAction. It is not changed anywhere in this
        /// class, so calls run inline on the caller's thread.
        /// </summary>
        bool threadedDispatch = false;

        public SandboxedFreeRDPProxy()
        {
            // Zero means no frame buffer is mapped. Consumers must check for it before reading
            // pixels.
            this.PixelBuffer = IntPtr.Zero;
            if (this.threadedDispatch)
            {
                this.taskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(1));
            }
        }

        /// <summary>
        /// This event and the three below are raised through InvokeOnMainThread, so handlers can
        /// touch AppKit views directly.
        /// </summary>
        internal event OnCursorUpdated CursorUpdated;

        internal delegate void OnCursorUpdated(object sender, CursorEventArgs args);

        internal event OnDrawDirtyRect DrawDirtyRect;

        internal delegate void OnDrawDirtyRect(object sender, RectangleFEventArgs args);

        internal event OnFrameResized FrameResized;

        internal delegate void OnFrameResized(object sender, SizeFEventArgs args);

        internal event OnRedrawDesktop RedrawDesktop;

        internal delegate void OnRedrawDesktop(object sender, EventArgs e);

        internal class CursorEventArgs : EventArgs
        {
            readonly NSCursor cursor;

            public CursorEventArgs(NSCursor cursor)
            {
                this.cursor = cursor;
            }

            public NSCursor Cursor => this.cursor;
        }

        internal class RectangleFEventArgs : EventArgs
        {
            readonly CGRect rectangle;

            public RectangleFEventArgs(CGRect rectangle)
            {
                this.rectangle = rectangle;
            }

            public CGRect Rectangle => this.rectangle;
        }

        internal class SizeFEventArgs : EventArgs
        {
            readonly CGSize size;

             public SizeFEventArgs(CGSize size)
            {
                this.size = size;
            }

            public CGSize Size => this.size;
        }

        /// <summary>
        /// Each get or set of this property and the other key-mask properties is a separate remote
        /// call. Nothing is cached on this side, so reading a value inside a loop costs one IPC
        /// round trip per read.
        /// </summary>
        internal NSEventModifierMask AlternateKeyMask
        {
            get => this.ExecuteAction<NSEventModifierMask>(() => 
            {
                NSException exception;
                var result = this.ClientWrapper.GetAlternateKeyMask(out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });

            set => this.ExecuteAction(() => 
            {
                NSException exception;
                this.ClientWrapper.SetAlternateKeyMask(value, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal NSEventModifierMask CommandKeyMask
        {
            get => this.ExecuteAction<NSEventModifierMask>(() =>
            {
                NSException exception;
                var result = this.ClientWrapper.GetCommandKeyMask(out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });

            set => this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetCommandKeyMask(value, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        /// <summary>
        /// Exposes the remote boolean as a short: 1 when connected, 0 otherwise.
        /// </summary>
        internal short Connected 
        { 
            // The result is computed before the exception check, but it is only returned if the
            // remote side reported no exception.
            get => this.ExecuteAction<short>(() =>
            {
                NSException exception;
                var result = (short)(this.ClientWrapper.GetIsConnected(out exception) ? 1 : 0);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });
        }

        internal NSEventModifierMask ControlKeyMask
        {
            get => this.ExecuteAction<NSEventModifierMask>(() =>
            {
                NSException exception;
                var result = this.ClientWrapper.GetControlKeyMask(out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });

            set => this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetControlKeyMask(value, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal bool InvertHungarianCharacter
        {
            get => this.ExecuteAction<bool>(() =>
            {
                NSException exception;
                var result = this.ClientWrapper.GetInvertHungarianCharacter(out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });

            set => this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetInvertHungarianCharacter(value, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        /// <summary>
        /// The array crosses the IPC boundary whole, so changing one shortcut means reading the
        /// array, editing it and setting it back.
        /// </summary>
        internal NSDictionary[] MappedShortcuts
        {
            get => this.ExecuteAction<NSDictionary[]>(() =>
            {
                NSException exception;
                var result = this.ClientWrapper.GetMappedShortcuts(out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });

            set => this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetMappedShortcuts(value, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal IntPtr PixelBuffer { get; private set; }

        internal NSEventModifierMask ShiftKeyMask
        {
            get => this.ExecuteAction<NSEventModifierMask>(() =>
            {
                NSException exception;
                var result = this.ClientWrapper.GetShiftKeyMask(out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });

            set => this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetShiftKeyMask(value, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        /// <summary>
        /// The timeout only applies when threadedDispatch is true. Inline calls wait as long as the
        /// remote call takes.
        /// </summary>
        internal override TimeSpan RpcTimeout
        {
            get { return TimeSpan.FromSeconds(5); }
        }

        protected override string ProxyBaseName
        {
            get { return "com.daldevel.freerdp-ipc-host"; }
        }

        /// <summary>
        /// The wrapper is created on first use and kept for the lifetime of the proxy. The remote
        /// connection must therefore be complete before any outgoing member is touched.
        /// </summary>
        FreeRDPClientWrapper ClientWrapper
        {
            get
            {
                if (this.clientWrapper == null) this.clientWrapper = new FreeRDPClientWrapper(this.RemoteObject);
                return this.clientWrapper;
            }
        }

        /// <summary>
        /// Holds the last credential produced by either credential callback. The Export attribute
        /// makes it readable from Objective-C under the serverCredential key.
        /// </summary>
        [Export("serverCredential")]
        ServerCredential ServerCredential { get; set; }

        /// <summary>
        /// Passes the numeric disconnect reason to the remote side, which turns it into a readable
        /// string.
        /// </summary>
        public String GetErrorDescription(int discReason)
        {
            return this.ExecuteAction<String>(() =>
            {
                NSException exception;
                var result = this.ClientWrapper.GetErrorInfo(discReason, out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });
        }

        internal void AddServerDrive(String name, String path)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.AddServerDrive(new ServerDrive(name, path), out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void ApplicationResignActive()
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.ApplicationResignActive(out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void Configure()
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.Configure(out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        /// <summary>
        /// Only KeyDown, KeyUp and FlagsChanged are forwarded. Any other event type falls through
        /// the switch and is ignored without an error.
        /// </summary>
        internal void DispatchKeyboardEvent(NSEvent theEvent)
        {
            var type = theEvent.Type;
            switch (type)
            {
                case NSEventType.KeyDown:
                {
                    this.ExecuteAction(() =>
                    {
                        NSException exception;
                        this.ClientWrapper.KeyDown(theEvent, out exception);
                        if (exception != null) throw new RdpIpcException(exception);
                    });

                    break;
                }

                case NSEventType.KeyUp:
                {
                    this.ExecuteAction(() =>
                    {
                        NSException exception;
                        this.ClientWrapper.KeyUp(theEvent, out exception);
                        if (exception != null) throw new RdpIpcException(exception);
                    });

                    break;
                }

                case NSEventType.FlagsChanged:
                {
                    this.ExecuteAction(() =>
                    {
                        NSException exception;
                        this.ClientWrapper.FlagsChanged(theEvent, out exception);
                        if (exception != null) throw new RdpIpcException(exception);
                    });

                    break;
                }
            }
        }

        /// <summary>
        /// The event is packed as a positional array of four items: event type as an integer, x, y,
        /// and the optional scroll deltaY. The remote side depends on this order.
        /// </summary>
        internal void DispatchMouseEvent(NSEventType type, CGPoint coord, NSNumber deltaY = null)
        {
            var args = new NSObject[] { NSNumber.FromInt32((int)type), NSNumber.FromNFloat(coord.X), NSNumber.FromNFloat(coord.Y), deltaY };

            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.ForwardMouseEvent(NSArray.FromObjects(args), out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal bool GetBooleanSetting(int key)
        {
            return this.ExecuteAction<bool>(() =>
            {
                NSException exception;
                var result = this.ClientWrapper.GetBooleanSetting(key, out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });
        }

        /// <summary>
        /// Int32 settings travel as uint, while integer settings use int. Pick the pair that
        /// matches the key on the remote side.
        /// </summary>
        internal uint GetInt32Setting(int key)
        {
            return this.ExecuteAction(() =>
            {
                NSException exception;
                var result = this.ClientWrapper.GetInt32Setting(key, out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });
        }

        internal int GetIntegerSetting(int key)
        {
            return this.ExecuteAction(() =>
            {
                NSException exception;
                var result = this.ClientWrapper.GetIntegerSetting(key, out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });
        }

        internal String GetStringSetting(int key)
        {
            return this.ExecuteAction(() =>
            {
                NSException exception;
                var result = this.ClientWrapper.GetStringSetting(key, out exception);
                if (exception != null) throw new RdpIpcException(exception);
                return result;
            });
        }

        internal void InitLogging(String filter, String logFilePath, String logfileName)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.InitLogging(filter, logFilePath, logfileName, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SendAppSwitch()
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SendAppSwitch(out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SendCtrlAltDelete()
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SendCtrlAltDelete(out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SendKey(ushort key)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SendKey(key, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SendKey(ushort key, ushort modifier)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SendKey(key, modifier, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SendKeystrokes(String keys)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SendKeystrokes(keys, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SendStart()
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SendStart(out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SetBooleanSetting(int key, bool value)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetBooleanSetting(key, value, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SetInt32Setting(int key, uint value)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetInt32Setting(key, value, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SetIntegerSetting(int key, int value)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetIntegerSetting(key, value, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SetIsReadOnly(bool isReadOnly)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetIsReadOnly(isReadOnly, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        /// <summary>
        /// The value is normalised before sending, so a null string reaches the remote side as the
        /// helper's substitute rather than as null. SetLoadBalanceInfo below passes its argument
        /// unchanged.
        /// </summary>
        internal void SetStringSetting(int key, String value)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetStringSetting(key, StringUtils.NullToEmpty(value), out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void SetLoadBalanceInfo(String info)
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.SetLoadBalanceInfo(info, out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void Start()
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.Start(out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        internal void Stop()
        {
            this.ExecuteAction(() =>
            {
                NSException exception;
                this.ClientWrapper.Stop(out exception);
                if (exception != null) throw new RdpIpcException(exception);
            });
        }

        /// <summary>
        /// Only the overload that takes a client name is supported. Completing a connection without
        /// a name throws.
        /// </summary>
        protected override void ClientConnectedInternal()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Binds the connection to the remote object using the FreeRDPClientProtocol shape, which
        /// the wrapper's calls rely on.
        /// </summary>
        protected override void ClientConnectedInternal(string clientName)
        {
            CompleteConnection<FreeRDPClientProtocol>(clientName);
        }

        /// <summary>
        /// The mapping is released only on explicit disposal, and only if one exists. It uses the
        /// size stored by the last successful or attempted PixelDataAvailable call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.PixelBuffer != IntPtr.Zero)
                {
                    SystemCall.munmap(this.PixelBuffer, (ulong)this.sharedMemSize);
                }
            }

            // Always runs, whether or not a buffer was unmapped, so the base class can tear down
            // its connection.
            base.Dispose(disposing);
        }

        [Export("desktopResized:")]
        void DesktopResized(int shmSize)
        {
            this.PixelDataAvailable(shmSize);

            // Copying the event to a local before the null check means that a handler
            // unsubscribing in between cannot cause a null invocation.
            var handler = this.RedrawDesktop;
            if (handler != null)
            {
                this.InvokeOnMainThread(() => { handler(this, EventArgs.Empty); });
            }
        }

        /// <summary>
        /// In threaded mode, a timeout only produces a debug log entry. The call keeps running, and
        /// this method returns without its result or any exception.
        /// </summary>
        void ExecuteAction(Action a)
        {
            if (this.threadedDispatch)
            {
                if (!this.taskFactory.StartNew(a).Wait(this.RpcTimeout))
                {
                    LogManager.LogDebug("Timeout waiting for remote call to execute");
                }
            }
            else
            {
                a();
            }
        }

        /// <summary>
        /// In threaded mode, reading task.Result after a timeout still blocks until the task
        /// finishes. A remote exception then surfaces wrapped in AggregateException instead of as a
        /// bare RdpIpcException.
        /// </summary>
        T ExecuteAction<T>(Func<T> f)
        {
            if (this.threadedDispatch)
            {
                var task = this.taskFactory.StartNew(f);
                if (!task.Wait(this.RpcTimeout))
                {
                    LogManager.LogDebug("Timeout waiting for remote call to execute");
                }

                return task.Result;
            }

            return f();
        }

        [Export("pixelDataAvailable:")]
        bool PixelDataAvailable(int shmSize)
        {
            // The size is stored before any failure exit, so sharedMemSize may describe a mapping
            // that was never made. Dispose only uses it when PixelBuffer is non-zero.
            this.sharedMemSize = shmSize;
            this.PixelBuffer = IntPtr.Zero;

            // An oflag of 0 is O_RDONLY on POSIX, which matches the PROT_READ mapping below. This
            // side can never write pixels.
            int fd = shm_open("/" + this.ProxyID, 0);
            if (fd >= 0)
            {
                var error = false;
                this.PixelBuffer = SystemCall.mmap(IntPtr.Zero, (ulong)shmSize, MmapProts.PROT_READ, MmapFlags.MAP_SHARED, (int)fd, 0);
                // mmap signals failure with MAP_FAILED, which is all bits set and compares equal
                // to IntPtr(-1). Zero is also rejected, because zero is this class's marker for no
                // buffer.
                if (this.PixelBuffer == IntPtr.Zero || this.PixelBuffer == new IntPtr(-1))
                {
                    LogManager.LogError("Failed to map shared memory location");
                    this.PixelBuffer = IntPtr.Zero;
                    error = true;
                }
                // Under POSIX a mapping stays valid after its descriptor is closed, so the fd is
                // closed on both the success and failure paths.
                SystemCall.close(fd);
                if (error)
                {
                    return false;
                }
            }
            else
            {
                LogManager.LogError("Failed to open shared memory object");
                return false;
            }
            return true;
        }

        [Export("pixelDataUpdated:")]
        void PixelDataUpdated(NSValue boxedRect)
        {
            var handler = this.DrawDirtyRect;
            if (handler != null)
            {
                CGRect dirtyRect = boxedRect.CGRectValue;
                this.InvokeOnMainThread(() => { handler(this, new RectangleFEventArgs(dirtyRect)); });
            }
        }

        [Export("provideGatewayServerCredentials:username:password:domain:")]
        bool ProvideGatewayServerCredentials(string hostname, string username, string password, string domain)
        {
            // A delegate of any other type is treated as a programming error and throws, instead
            // of silently declining credentials.
            if (Delegate is SandboxedFreeRDPClient del)
            {
                var tmpCredential = new ServerCredential(hostname, domain, username, password);
                bool ret = del.ProvideGatewayServerCredentials(ref tmpCredential);
                this.ServerCredential = tmpCredential;
                return ret;
            }
            else
                throw new Exception("Proxy delegate was not the expected object");
        }

        [Export("provideServerCredentials:username:password:domain:")]
        bool ProvideServerCredentials(string hostname, string username, string password, string domain)
        {
            if (Delegate is SandboxedFreeRDPClient del)
            {
                var tmpCredential = new ServerCredential(hostname, domain, username, password);
                bool ret = del.ProvideServerCredentials(ref tmpCredential);
                this.ServerCredential = tmpCredential;
                return ret;
            }
            else
                throw new Exception("Proxy delegate was not the expected object");
        }

        [Export("cursorUpdated:hotspot:")]
        void SetCursor(NSData cursorData, NSValue boxedHotspot)
        {
            this.InvokeOnMainThread(() =>
            {
                var cursor = NSCursor.ArrowCursor;
                if (cursorData != null)
                {
                    var hotspot = boxedHotspot.CGPointValue;
                    // The local image wrapper is disposed once the cursor has been created from
                    // it.
                    using (var image = new NSImage(cursorData))
                    {
                        cursor = new NSCursor(image, hotspot);
                    }
                }
                
                CursorUpdated?.Invoke(this, new CursorEventArgs(cursor));
            });
        }

        [Export("setFrameSize:")]
        void SetFrameSize(CGSize size)
        {
            var handler = this.FrameResized;
            if (handler != null)
            {
                this.InvokeOnMainThread(() => { handler(this, new SizeFEventArgs(size)); });
            }
        }

        [Export("validateCertificate:issuer:fingerprint:")]
        bool ValidateCertificate(String subject, String issuer, String fingerprint)
        {
            if (Delegate is SandboxedFreeRDPClient del)
            {
                return del.ValidateCertificate(subject, issuer, fingerprint);
            }
            else
                throw new Exception("Proxy delegate was not the expected object");
        }

        [Export("validateX509Certificate:hostname:port:")]
        bool ValidateX509Certificate(NSData data, string hostname, Int32 port)
        {
            if(Delegate is SandboxedFreeRDPClient del)
            {
                return del.ValidateX509Certificate(data, hostname, port);
            }

            LogManager.LogSilentError("ValidateX509Certificate - Proxy delegate was not the expected object");
            return false;
        }
    }
}
