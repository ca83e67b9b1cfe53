using System;
using System.Runtime.InteropServices;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    /// <summary>
    /// Shareee interface
    /// 
    /// Usage :
    ///     - Keep an instance of NowSharee alive as long as connected to a target
    ///     - Init the connection by calling the Connect method.
    ///     - SendKeyboardEvent, SendMouseEvent methods are used for control.
    ///     - Call the Free method to release the sharee.
    /// </summary>
    internal class NowSharee : NowObject
    {
        /// <summary>
        /// Holds the settings handle the native sharee is built from, so the settings object has to
        /// outlive the native sharee.
        /// </summary>
        public NowSettings NowShareeSettings { get; private set; }

        public NowSharee(WaykShareeSettings settings) :
            base(IntPtr.Zero)
        {
            // The settings are filled before NowSharee_New so the native sharee is created with
            // the hostname, password, port and modes already set.
            NowShareeSettings = new NowSettings();

            NowShareeSettings.SetQualityMode(settings.QualityMode);
            NowShareeSettings.SetPreferRelay(settings.PreferRelay);
            NowShareeSettings.SetTargetHostName(settings.Hostname);
            NowShareeSettings.SetTargetPassword(settings.Password);
            // Port is narrowed from the settings type to uint, so a negative port turns into a
            // large unsigned value.
            NowShareeSettings.SetTargetPort((uint)settings.Port);

            // The base constructor got IntPtr.Zero; the real handle is assigned here once the
            // settings exist.
            NowPointer = NativeNow.NowSharee_New(NowShareeSettings.NowPointer);
            NativeNow.NowTransport_WSAStartup();
        }

        /// <summary>
        /// Connect method, blocking until a session is established, the connection is terminated or the timeout expires
        /// </summary>
        public int Connect(int authTimeout)
        {
            uint count;
            bool is_address;
            int result;
            // Host and port are read back from the native settings, not from the constructor
            // arguments.
            string hostName = NowShareeSettings.GetTargetHostName();

            int port = NowShareeSettings.GetTargetPort();

            using (NativeUtf8String url_ptr = new NativeUtf8String(hostName))
            {
                // A negative result means the target id or host cannot be parsed, and the method
                // returns -1 before any event or connection is created.
                if (NativeNow.NowProto_ParseId(url_ptr) < 0)
                {
                    return -1;
                }

                is_address = NativeNow.NowTransport_IsAddress(url_ptr, 0);
            }


            string url = (is_address && hostName.Length > 7) ? hostName + ":" + port.ToString() : hostName;

            // Manual-reset event, initially unsignalled. It sits at index 0 of the wait set, so a
            // wait result of 0 means this event fired.
            IntPtr connectEvent = NativeNow.WinPR_CreateEvent(IntPtr.Zero, true, false, IntPtr.Zero);

            using (NativeUtf8String ptr = new NativeUtf8String(url))
            {
                // The connect timeout passed to the native call is fixed at 10000; authTimeout
                // only limits each wait below.
                result = NativeNow.NowSharee_ConnectUrl(this.NowPointer, ptr, 10000, connectEvent);
            }

            // Slot 0 holds connectEvent and the sharee fills the rest, so the sharee may add at
            // most 63 handles.
            const int MAX_EVENTS = 64;
            var events = new IntPtr[MAX_EVENTS];
            uint wait = 0;

            while (result > 0)
            {
                count = 0;
                events[count++] = connectEvent;

                // Unmanaged buffer for the whole handle array. It is allocated on every loop pass
                // and is not released in this method.
                IntPtr m = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)) * events.Length);
                // p skips the first pointer-sized slot so the native handles are written after
                // connectEvent.
                IntPtr p = m + Marshal.SizeOf(connectEvent);

                Marshal.Copy(events, 0, m, events.Length);
                // The count is the one returned by the sharee plus the one for connectEvent; the
                // copy back makes those handles visible to the wait.
                count += NativeNow.NowSharee_GetEventHandles(NowPointer, p);
                Marshal.Copy(m, events, 0, events.Length);

                // The blocking native wait runs on a delegate thread so it can be abandoned after
                // authTimeout seconds. On timeout the sharee is freed and -1 is returned, while
                // the background wait may still be running.
                if (!new Action(delegate { wait = NativeNow.NowTie_WaitForMultipleObjects(count, events, false, UInt32.MaxValue); }).BeginInvoke(null, null).AsyncWaitHandle.WaitOne(authTimeout * 1000))
                {
                    Free();

                    result = -1;
                    break;
                }
                // 0xFFFFFFFF is the wait-failed result, and it ends the connect with -1.
                if (wait == 0xFFFFFFFF)
                {
                    result = -1;
                    break;
                }
                else if (wait == 0)
                {
                    result = 0;
                    break;
                }

                result = NativeNow.NowSharee_CheckEventHandles(NowPointer);

                // Zero or negative means the native side ended processing, and that value is
                // returned as is.
                if (result <= 0)
                    break;

                // Reaching the session state is the only success path, and it returns 1. Any other
                // state keeps the loop waiting.
                if (NativeNow.NowSharee_GetState(NowPointer) == NowState.NOW_STATE_SESSION)
                {
                    result = 1;
                    break;
                }
                else if (NativeNow.NowSharee_GetState(NowPointer) == NowState.NOW_STATE_DISCONNECTED)
                {
                    result = 0;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Free sharee resource
        /// </summary>
        public void Free()
        {
            // The handle is zeroed after freeing, so repeat calls (including the one from a
            // Connect timeout) do nothing.
            if (NowPointer != IntPtr.Zero)
            {
                NativeNow.NowSharee_Free(NowPointer);
                NowPointer = IntPtr.Zero;

            }
        }

        /// <summary>
        /// Get the height of the target screen.
        /// </summary>
        public UInt32 GetSurfaceHeight()
        {
            return NativeNow.NowSharee_GetSurfaceHeight(NowPointer);
        }

        /// <summary>
        /// Get the width of the target screen.
        /// </summary>
        public UInt32 GetSurfaceWidth()
        {
            return NativeNow.NowSharee_GetSurfaceWidth(NowPointer);
        }

        /// <summary>
        /// Returns the current target password.
        /// </summary>
        public string GetTargetPassword()
        {
            // Read from the settings object, not the sharee, so this is the password given at
            // construction unless the settings are changed.
            return WaykMarshaller.GetUtf8String(NativeNow.NowSettings_GetTargetPassword(NowShareeSettings.NowPointer));
        }
        /// <summary>
        /// Returns the current target username.
        /// </summary>
        public string GetTargetUsername()
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowSettings_GetTargetUsername(NowShareeSettings.NowPointer));
        }

        /// <summary>
        /// Register callback for event 
        /// </summary>
        public void RegisterCallback(String name, Delegate function)
        {
            // The NativeUtf8String is never disposed here, unlike the other wrappers. The delegate
            // has to be kept referenced by the caller while native code can still invoke it.
            NativeNow.NowSharee_RegisterCallback(this.NowPointer, new NativeUtf8String(name), WaykMarshaller.GetDelegateAddress(function), NowPointer);
        }

        /// <summary>
        /// Send the association request message.
        /// </summary>
        public int SendAssociateRequest(IntPtr sharee, ushort flags, UInt32 sessionId)
        {
            return NativeNow.NowSharee_SendAssociateRequest(sharee, flags, sessionId);
        }

        /// <summary>
        /// Send a keyboard event 
        /// </summary>
        public int SendKeyboardEvent(byte flag, UInt16 code)
        {
            return NativeNow.NowSharee_SendKeyboardEvent(NowPointer, flag, code);
        }

        /// <summary>
        /// Send a mouse event to the sharee
        /// </summary>
        public int SendMouseEvent(byte flag, int x, int y)
        {
            return NativeNow.NowSharee_SendMouseEvent(NowPointer, flag, x, y);
        }

        /// <summary>
        /// Send mouse scroll event
        /// </summary>
        public int SendMouseScrollEvent(byte flag, int x, int y)
        {
            return NativeNow.NowSharee_SendScrollEvent(NowPointer, flag, x, y);
        }

        /// <summary>
        /// Send a toggle Event.
        /// </summary>
        public int SendToggleEvent(byte flag, UInt16 keys)
        {
            return NativeNow.NowSharee_SendToggleEvent(NowPointer, flag, keys);
        }

        public UInt32 GetStatus(IntPtr sharee)
        {
            return NativeNow.NowSharee_GetStatus(sharee);
        }

        /// <summary>
        /// Starts the sharee, a event loop is setup that will trigger the callbacks that are registered.
        /// </summary>
        public bool Start()
        {
            // Only a native return of exactly 1 counts as started.
            return NativeNow.NowSharee_Start(NowPointer) == 1;
        }

        /// <summary>
        /// The status is cast to uint, so negative values wrap around.
        /// </summary>
        public void Close(IntPtr sharee, int status)
        {
            NativeNow.NowSharee_Close(sharee, (uint)status);
        }

        public IntPtr GetCapabilities()
        {
            return NativeNow.NowSharee_GetCapabilities(NowPointer);
        }

        /// <summary>
        /// Raw values are cast straight to the native action enums without a range check.
        /// </summary>
        public int SendActionEvent(byte flags, ushort code)
        {
            return NativeNow.NowSharee_SendActionEvent(NowPointer, (NowInputActionFlags)flags, (NowInputAction)code);
        }
    }
}
