/*
 * Connects the Mac UI to a FreeRDP session that runs out of process. Outbound calls go through a
 * lazily built FreeRDPClientWrapper over XpcEndpoint, and each turns a returned error object into
 * an RdpIpcException. Inbound callbacks are exported Objective-C selectors: the framebuffer
 * arrives as a POSIX shared-memory region mapped read-only into PixelBuffer, and redraw, resize
 * and cursor notifications are raised as .NET events on the main thread. Credential and
 * certificate prompts are forwarded to Delegate when it is a SandboxedFreeRDPClient. Every proxy
 * call is wrapped in Invoke, which runs it inline or, when disposeSingleThread is set, on a
 * one-thread scheduler.
 */
using System;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Daldevel.FreeRDP;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.Posix;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;

namespace RemoteDesktopManager.macOS.Services
{
    /// <summary>
    /// Outbound members all follow one pattern: call the proxy inside Invoke, read its out error,
    /// and throw RdpIpcException when that error is non-null, so callers see service-side failures
    /// as exceptions rather than return codes.
    /// </summary>
    internal class RdpIpcClient : RemoteAppIpcClient
    {
        /// <summary>
        /// Only created when disposeSingleThread is true; Invoke reads it only in that same case,
        /// so it stays null otherwise.
        /// </summary>
        private readonly TaskFactory _freeRdpTasks;
        private FreeRDPClientWrapper _freeRdpProxy;
        /// <summary>
        /// Byte length of the current mapping, remembered so Dispose can pass the same length to
        /// munmap that PixelDataAvailable passed to mmap.
        /// </summary>
        private int pixelBufferSize;
        /// <summary>
        /// Chooses between running proxy calls inline on the caller's thread and queuing them on a
        /// single-threaded scheduler; it is read by the constructor and by both Invoke overloads.
        /// </summary>
        private bool disposeSingleThread = false;

        internal event DesktopPixelChangedEventHandler DesktopPixelChanged;
        internal event PixelBufferUpdatedEventHandler PixelBufferUpdated;
        internal event CursorUpdatedEventHandler CursorUpdated;
        internal event DesktopResizedEventHandler DesktopResized;

        /// <summary>
        /// PixelBuffer starts at IntPtr.Zero so Dispose can tell that nothing has been mapped yet.
        /// </summary>
        public RdpIpcClient()
        {
            PixelBuffer = IntPtr.Zero;

            // A scheduler with concurrency level 1 runs queued proxy calls one at a time, in
            // submission order.
            if (disposeSingleThread)
                _freeRdpTasks = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(1));
        }

        /// <summary>
        /// Built on first access and cached; every later call reuses the same wrapper bound to the
        /// XpcEndpoint value present at that first access.
        /// </summary>
        FreeRDPClientWrapper FreeRdpProxy
            => _freeRdpProxy ?? (_freeRdpProxy = new FreeRDPClientWrapper(XpcEndpoint));

        internal AppKit.NSEventModifierMask AlternateKeyMask
        {
            get
            {
                return Invoke<NSEventModifierMask>(() =>
                    {
                        var x = FreeRdpProxy.GetAlternateKeyMask(out var e);
                        if (e != null)
                            throw new RdpIpcException(e);

                        return x;
                    }
                );
            }
            set
            {
                Invoke(() =>
                {
                    FreeRdpProxy.SetAlternateKeyMask(value, out var e);
                    if (e != null)
                        throw new RdpIpcException(e);
                });
            }
        }

        internal AppKit.NSEventModifierMask CommandKeyMask
        {
            get
            {
                return Invoke<NSEventModifierMask>(() =>
                    {
                        var x = FreeRdpProxy.GetCommandKeyMask(out var e);
                        if (e != null)
                            throw new RdpIpcException(e);

                        return x;
                    }
                );
            }
            set
            {
                Invoke(() =>
                {
                    FreeRdpProxy.SetCommandKeyMask(value, out var e);
                    if (e != null)
                        throw new RdpIpcException(e);
                });
            }
        }

        internal AppKit.NSEventModifierMask ControlKeyMask
        {
            get
            {
                return Invoke<NSEventModifierMask>(() =>
                    {
                        var x = FreeRdpProxy.GetControlKeyMask(out var e);
                        if (e != null)
                            throw new RdpIpcException(e);

                        return x;
                    }
                );
            }
            set
            {
                Invoke(() =>
                {
                    FreeRdpProxy.SetControlKeyMask(value, out var e);
                    if (e != null)
                        throw new RdpIpcException(e);
                });
            }
        }

        internal bool InvertHungarianCharacter
        {
            get
            {
                return Invoke<bool>(() =>
                    {
                        var x = FreeRdpProxy.GetInvertHungarianCharacter(out var e);
                        if (e != null)
                            throw new RdpIpcException(e);

                        return x;
                    }
                );
            }
            set
            {
                Invoke(() =>
                {
                    FreeRdpProxy.SetInvertHungarianCharacter(value, out var e);
                    if (e != null)
                        throw new RdpIpcException(e);
                });
            }
        }

        /// <summary>
        /// Returned as a short, 1 when the service reports a connection and 0 otherwise, instead of
        /// a bool.
        /// </summary>
        internal short IsConnected
        {
            get
            {
                return Invoke<short>(() =>
                    {
                        var x = FreeRdpProxy.GetIsConnected(out var e);
                        if (e != null)
                            throw new RdpIpcException(e);

                        return (short)(x ? 1 : 0);
                    }
                );
            }
        }

        /// <summary>
        /// Each entry is an NSDictionary passed to and from the service unchanged; this class does
        /// not inspect their keys.
        /// </summary>
        internal Foundation.NSDictionary[] MappedShortcuts
        {
            get
            {
                return Invoke<Foundation.NSDictionary[]>(() =>
                    {
                        var x = FreeRdpProxy.GetMappedShortcuts(out var e);
                        if (e != null)
                            throw new RdpIpcException(e);

                        return x;
                    }
                );
            }
            set
            {
                Invoke(() =>
                {
                    FreeRdpProxy.SetMappedShortcuts(value, out var e);
                    if (e != null)
                        throw new RdpIpcException(e);
                });
            }
        }

        /// <summary>
        /// Same round trip as the other key masks, but the generic argument of Invoke is inferred
        /// from the lambda's return type.
        /// </summary>
        internal AppKit.NSEventModifierMask ShiftKeyMask
        {
            get => Invoke(() =>
                            {
                                var x = FreeRdpProxy.GetShiftKeyMask(out var e);
                                if (e != null)
                                    throw new RdpIpcException(e);

                                return x;
                            }
                    );
            set => Invoke(() =>
                             {
                                 FreeRdpProxy.SetShiftKeyMask(value, out var e);
                                 if (e != null)
                                     throw new RdpIpcException(e);
                             }
                    );
        }

        /// <summary>
        /// Address of the read-only shared framebuffer, or IntPtr.Zero when no mapping is currently
        /// held.
        /// </summary>
        internal IntPtr PixelBuffer { get; private set; }

        /// <summary>
        /// Also bounds how long Invoke waits for a queued call when disposeSingleThread is set.
        /// </summary>
        internal override TimeSpan TimeoutInterval => TimeSpan.FromSeconds(5.0d);

        protected override string ExtensionBundleName => "Daldevel.RemoteDesktopManager.Free.RDPEx";

        internal void ApplicationResignActive()
        {
            Invoke(() =>
            {
                FreeRdpProxy.ApplicationResignActive(out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void Configure()
        {
            Invoke(() =>
            {
                FreeRdpProxy.Configure(out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        /// <summary>
        /// Called from the service when the remote desktop size changes. The buffer is remapped
        /// first, so DesktopResized subscribers already see the new PixelBuffer when they run.
        /// </summary>
        [Export("desktopResized:")]
        private void HandleDesktopResized(int pixelBufferSize)
        {
            bool result = PixelDataAvailable(pixelBufferSize);

            // The delegate is copied before the main-thread hop so the null check and the later
            // call use the same handler list.
            var handler = DesktopResized;
            if (handler != null)
            {
                InvokeOnMainThread(() =>
                                   {
                                       handler(this, EventArgs.Empty);
                                   }
                );
            }
        }

        /// <summary>
        /// The name and path are packed into a ServerDrive object before crossing the process
        /// boundary.
        /// </summary>
        internal void AddServerDrive(string name, string path)
        {
            Invoke(() =>
            {
                FreeRdpProxy.AddServerDrive(new ServerDrive(name, path), out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        /// <summary>
        /// The event is flattened into an NSArray in a fixed order: event type as an int, then X,
        /// then Y, then the optional extended number.
        /// </summary>
        internal void ForwardMouseEvent(NSEventType type, CGPoint point, NSNumber extended = null)
        {
            Invoke(() =>
            {
                FreeRdpProxy.ForwardMouseEvent(NSArray.FromObjects((int)type, point.X, point.Y, extended), out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        /// <summary>
        /// Only KeyDown, KeyUp and FlagsChanged are forwarded, each to its own proxy call; the
        /// event object itself is sent, not a translated key code.
        /// </summary>
        internal void ForwardKeyboardEvent(NSEvent theEvent)
        {
            switch (theEvent.Type)
            {
                case NSEventType.KeyDown:
                    {
                        Invoke(() =>
                        {
                            FreeRdpProxy.KeyDown(theEvent, out var e);
                            if (e != null)
                                throw new RdpIpcException(e);
                        });
                    }
                    break;
                case NSEventType.KeyUp:
                    {
                        Invoke(() =>
                        {
                            FreeRdpProxy.KeyUp(theEvent, out var e);
                            if (e != null)
                                throw new RdpIpcException(e);
                        });
                    }
                    break;
                case NSEventType.FlagsChanged:
                    {
                        Invoke(() =>
                        {
                            FreeRdpProxy.FlagsChanged(theEvent, out var e);
                            if (e != null)
                                throw new RdpIpcException(e);
                        });
                    }
                    break;

                // Any other event type is dropped without contacting the service.
                default:
                    return;
            }
        }

        /// <summary>
        /// Asks the service for a text description of the given numeric error code.
        /// </summary>
        public string GetErrorInfo(int code)
        {
            return Invoke<string>(() =>
                                  {
                                      var x = FreeRdpProxy.GetErrorInfo(code, out var e);
                                      if (e != null)
                                          throw new RdpIpcException(e);

                                      return x;
                                  }
                    );
        }

        internal bool GetBooleanSetting(int setting_id)
        {
            return Invoke<bool>(() =>
                {
                    var x = FreeRdpProxy.GetBooleanSetting(setting_id, out var e);
                    if (e != null)
                        throw new RdpIpcException(e);

                    return x;
                }
                    );
        }

        /// <summary>
        /// Unlike GetIntegerSetting, this returns the setting as an unsigned 32-bit value; which
        /// getter applies depends on how the setting id is typed on the service side.
        /// </summary>
        internal uint GetInt32Setting(int setting_id)
        {
            return Invoke<uint>(() =>
                                {
                                    var x = FreeRdpProxy.GetInt32Setting(setting_id, out var e);
                                    if (e != null)
                                        throw new RdpIpcException(e);

                                    return x;
                                }
                    );
        }

        internal int GetIntegerSetting(int setting_id)
        {
            return Invoke<int>(() =>
                               {
                                   var x = FreeRdpProxy.GetIntegerSetting(setting_id, out var e);
                                   if (e != null)
                                       throw new RdpIpcException(e);

                                   return x;
                               }
                    );
        }

        internal string GetStringSetting(int setting_id)
        {
            return Invoke<string>(() =>
                                  {
                                      var x = FreeRdpProxy.GetStringSetting(setting_id, out var e);
                                      if (e != null)
                                          throw new RdpIpcException(e);

                                      return x;
                                  }
                    );
        }

        internal void InitLogging(string logLevel, string logTag, string logAppender)
        {
            Invoke(() =>
                   {
                       FreeRdpProxy.InitLogging(logLevel, logTag, logAppender, out var e);
                       if (e != null)
                           throw new RdpIpcException(e);
                   }
            );
        }

        /// <summary>
        /// Maps the framebuffer that the service shares under "/RemoteDesktopManager_RDP_pixbuf"
        /// plus SharedMemoryName. Returns false, with PixelBuffer left at IntPtr.Zero, when either
        /// the open or the mmap fails.
        /// </summary>
        [Export("pixelDataAvailable:")]
        private bool PixelDataAvailable(int pixelBufferSize)
        {
            // Stored before the mapping is attempted, so the size is remembered even when this
            // call fails.
            this.pixelBufferSize = pixelBufferSize;
            // Cleared first so a failed mapping never leaves the previous address visible through
            // PixelBuffer.
            PixelBuffer = IntPtr.Zero;

            int bufferFd = RemoteAppIpcClient.OpenSharedMemory("/RemoteDesktopManager_RDP_pixbuf" + SharedMemoryName, 0);

            if (bufferFd >= 0)
            {
                bool failed = false;
                // The mapping is read-only and MAP_SHARED, so pixels written by the service become
                // visible here without copying.
                PixelBuffer = SystemCall.mmap(IntPtr.Zero, (ulong)pixelBufferSize, MmapProts.PROT_READ, MmapFlags.MAP_SHARED, bufferFd, 0);
                // mmap reports failure as MAP_FAILED, which is -1 cast to a pointer. Zero is
                // rejected too, because elsewhere in this class IntPtr.Zero means no buffer.
                if (PixelBuffer == IntPtr.Zero || PixelBuffer == new IntPtr(-1))
                {
                    LogManager.LogError("Failed to map shared memory region");
                    PixelBuffer = IntPtr.Zero;
                    failed = true;
                }

                // Under POSIX the descriptor can be closed once mmap has run, whether or not it
                // succeeded; an existing mapping stays valid without it.
                SystemCall.close(bufferFd);
                if (failed)
                    return false;
            }
            else
            {
                LogManager.LogError("Failed to acquire file descriptor for shared memory region");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called when a region of the shared framebuffer has been redrawn; the rectangle tells
        /// subscribers what to refresh from PixelBuffer.
        /// </summary>
        [Export("pixelDataUpdated:")]
        private void PixelDataUpdated(NSValue rect)
        {
            var handler = PixelBufferUpdated;
            if (handler != null)
            {
                // The NSValue is unwrapped on the calling thread, so only a plain CGRect is
                // captured by the main-thread closure.
                var updatedRect = rect.CGRectValue;
                InvokeOnMainThread(() =>
                {
                    handler(this, new RdpIpcPixelBufferUpdatedEventArgs(updatedRect));
                }
                );
            }
        }

        /// <summary>
        /// The service asks for gateway credentials; Delegate may edit the credential through the
        /// ref argument, and the returned bool tells the service whether to proceed.
        /// </summary>
        [Export("provideGatewayServerCredentials:username:password:domain:")]
        private bool ProvideGatewayServerCredentials(string gatewayUrl, string username, string password, string domain)
        {
            if (Delegate is SandboxedFreeRDPClient client)
            {
                ServerCredential tmpCredentials = new ServerCredential(gatewayUrl, domain, username, password);
                var result = client.ProvideGatewayServerCredentials(ref tmpCredentials);
                // The possibly modified credential is stored in ServerCredential, which the
                // service reads back through the exported serverCredential selector.
                ServerCredential = tmpCredentials;
                return result;
            }
            else
            {
                throw new Exception("Unexpected condition");
            }
        }

        /// <summary>
        /// Same flow as ProvideGatewayServerCredentials, except the hostname takes the place of the
        /// gateway URL in the ServerCredential.
        /// </summary>
        [Export("provideServerCredentials:username:password:domain:")]
        private bool ProvideServerCredentials(string hostname, string username, string password, string domain)
        {
            if (Delegate is SandboxedFreeRDPClient client)
            {
                ServerCredential tmpCredentials = new ServerCredential(hostname, domain, username, password);
                var result = client.ProvideServerCredentials(ref tmpCredentials);
                ServerCredential = tmpCredentials;
                return result;
            }
            else
            {
                throw new Exception("Unexpected condition");
            }
        }

        /// <summary>
        /// Exported so the service can read the credential filled in by the last
        /// Provide*Credentials callback.
        /// </summary>
        [Export("serverCredential")]
        private ServerCredential ServerCredential { get; set; }

        /// <summary>
        /// Builds the cursor inside the main-thread block, and CursorUpdated is read there as well,
        /// so both the NSCursor and the event run on the main thread.
        /// </summary>
        [Export("cursorUpdated:hotspot:")]
        private void HandleCursorUpdated(NSData pixBuf, NSValue hotspot)
        {
            {
                InvokeOnMainThread(() =>
                {
                    // When no pixel data is sent, the standard arrow cursor is used, and the
                    // hotspot is not read.
                    NSCursor cursor = NSCursor.ArrowCursor;

                    if (pixBuf != null)
                    {
                        CGPoint point = hotspot.CGPointValue;
                        // The image is decoded from the received bytes, and the using block
                        // disposes the managed NSImage wrapper once the NSCursor has been
                        // constructed.
                        using (var img = new NSImage(pixBuf))
                        {
                            cursor = new NSCursor(img, point);
                        }
                    }

                    CursorUpdated?.Invoke(this, new RdpIpcCursorUpdatedEventArgs(cursor));
                }
                );
            }
        }

        [Export("setFrameSize:")]
        private void SetFrameSize(CGSize size)
        {
            // The handler is captured before switching threads, so it is still called even if it
            // unsubscribes in the meantime.
            var handler = DesktopPixelChanged;
            if (handler != null)
            {
                InvokeOnMainThread(() => handler(this, new RdpIpcFrameResizedEventArgs(size)));
            }
        }

        /// <summary>
        /// The PEM text, hostname and fingerprint are passed together as one ServerCertificate; the
        /// delegate's bool answer goes back to the service unchanged.
        /// </summary>
        [Export("validateCertificate:issuer:fingerprint:")]
        bool ValidateCertificateAndHostname(string pem, string hostname, string fingerprint)
        {
            if (Delegate is SandboxedFreeRDPClient client)
            {
                return client.ValidateCertificateAndHostname(new ServerCertificate(pem, hostname, fingerprint));
            }
            else
            {
                throw new Exception("Unexpected condition");
            }
        }

        /// <summary>
        /// Unlike the other delegate callbacks, an unexpected Delegate type here is logged and
        /// answered with false instead of throwing.
        /// </summary>
        [Export("validateX509Certificate:hostname:port:")]
        bool ValidateX509Certificate(NSData x509Certificate, string hostname, int port)
        {
            if (Delegate is SandboxedFreeRDPClient client)
            {
                return client.ValidateX509Certificate(new X509Certificate(x509Certificate, hostname, port));
            }

            LogManager.LogSilentError("Unexpected condition", true);
            return false;
        }

        internal void SendAppSwitch()
        {
            Invoke(() =>
            {
                FreeRdpProxy.SendAppSwitch(out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void SendCtrlAltDelete()
        {
            Invoke(() =>
            {
                FreeRdpProxy.SendCtrlAltDelete(out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void SendKey(ushort key)
        {
            Invoke(() =>
            {
                FreeRdpProxy.SendKey(key, out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        /// <summary>
        /// This overload also sends a flags value with the key; the single-argument overload sends
        /// the key alone.
        /// </summary>
        internal void SendKey(ushort key, ushort flags)
        {
            Invoke(() =>
            {
                FreeRdpProxy.SendKey(key, flags, out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void SendKeystrokes(string keystrokes)
        {
            Invoke(() =>
            {
                FreeRdpProxy.SendKeystrokes(keystrokes, out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void SendStart()
        {
            Invoke(() =>
            {
                FreeRdpProxy.SendStart(out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void SetBooleanSetting(int setting_id, bool b)
        {
            Invoke(() =>
            {
                FreeRdpProxy.SetBooleanSetting(setting_id, b, out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void SetInt32Setting(int setting_id, uint v)
        {
            Invoke(() =>
            {
                FreeRdpProxy.SetInt32Setting(setting_id, v, out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void SetIntegerSetting(int setting_id, int integer)
        {
            Invoke(() =>
            {
                FreeRdpProxy.SetIntegerSetting(setting_id, integer, out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void SetIsReadOnly(bool readOnly)
        {
            Invoke(() =>
            {
                FreeRdpProxy.SetIsReadOnly(readOnly, out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void SetStringSetting(int setting_id, string s)
        {
            Invoke(() =>
            {
                // A null value goes through StringUtils.NullToEmpty before it is sent, which
                // SetLoadBalanceInfo does not do.
                FreeRdpProxy.SetStringSetting(setting_id, StringUtils.NullToEmpty(s), out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void SetLoadBalanceInfo(string s)
        {
            Invoke(() =>
            {
                FreeRdpProxy.SetLoadBalanceInfo(s, out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void Start()
        {
            Invoke(() =>
            {
                FreeRdpProxy.Start(out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }

        internal void Stop()
        {
            Invoke(() =>
            {
                FreeRdpProxy.Stop(out var e);
                if (e != null)
                    throw new RdpIpcException(e);
            });
        }


        /// <summary>
        /// Only the overload that takes a reason is supported; the parameterless form always
        /// throws.
        /// </summary>
        protected override void CloseClient()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Passes MRDPViewController as the type argument to the base class's generic CloseClient.
        /// </summary>
        protected override void CloseClient(string reason)
        {
            base.CloseClient<MRDPViewController>(reason);
        }

        /// <summary>
        /// Unmapping happens only on explicit disposal, and only when a mapping is held, using the
        /// length recorded by PixelDataAvailable.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (PixelBuffer != IntPtr.Zero)
                {
                    int munmapResult = SystemCall.munmap(PixelBuffer, (ulong)pixelBufferSize);
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs a proxy call that returns nothing. In single-thread mode the call is queued and
        /// waited on for up to TimeoutInterval; a timeout is logged, not thrown, and the queued
        /// call is not cancelled.
        /// </summary>
        void Invoke(Action action)
        {
            if (disposeSingleThread)
            {
                if (!_freeRdpTasks.StartNew(action).Wait(TimeoutInterval))
                    LogManager.LogDebug("Timeout waiting for XPC Service call", DebugLevel.Error);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Same dispatch as the void overload, for calls that return a value, which comes from
        /// task.Result in single-thread mode or directly from func otherwise.
        /// </summary>
        T Invoke<T>(Func<T> func)
        {
            if (disposeSingleThread)
            {
                var task = _freeRdpTasks.StartNew<T>(func);
                if (!task.Wait(TimeoutInterval))
                    LogManager.LogDebug("Timeout waiting for XPC Service call", DebugLevel.Error);

                return task.Result;
            }

            return func();
        }

        /// <summary>
        /// Immutable carrier for the NSCursor built in HandleCursorUpdated.
        /// </summary>
        internal class RdpIpcCursorUpdatedEventArgs : EventArgs
        {
            readonly NSCursor _cursor;

            public RdpIpcCursorUpdatedEventArgs(NSCursor cursor)
            {
                _cursor = cursor;
            }

            public NSCursor Cursor => _cursor;
        }

        /// <summary>
        /// Carries the framebuffer rectangle reported by PixelDataUpdated, in the service's
        /// coordinates.
        /// </summary>
        internal class RdpIpcPixelBufferUpdatedEventArgs : EventArgs
        {
            readonly CGRect _rect;

            public RdpIpcPixelBufferUpdatedEventArgs(CGRect rect)
            {
                _rect = rect;
            }

            public CGRect Rect => _rect;
        }

        /// <summary>
        /// Despite the class name, it is raised by SetFrameSize and carries the new frame size for
        /// DesktopPixelChanged.
        /// </summary>
        internal class RdpIpcFrameResizedEventArgs : EventArgs
        {
            readonly CGSize _frame;

            public RdpIpcFrameResizedEventArgs(CGSize frame)
            {
                _frame = frame;
            }

            public CGSize Size => _frame;
        }

        /// <summary>
        /// Delegate types for the four events; all are invoked on the main thread through
        /// InvokeOnMainThread.
        /// </summary>
        internal delegate void PixelBufferUpdatedEventHandler(object sender, RdpIpcPixelBufferUpdatedEventArgs args);

        internal delegate void CursorUpdatedEventHandler(object sender, RdpIpcCursorUpdatedEventArgs args);

        internal delegate void DesktopPixelChangedEventHandler(object sender, RdpIpcFrameResizedEventArgs args);

        internal delegate void DesktopResizedEventHandler(object sender, EventArgs e);
    }
}
