/*
 * Wraps the native Ffi layer for an RDP client instance. Each string argument is converted to a
 * CString that lives only for its native call. Typed setters route through SetValueForName, which
 * stores every value as a string. Pen input goes to the native entry that matches exactly which
 * optional axes are present, and monitor layouts and definitions are marshalled into unmanaged
 * memory that is freed after each call. The Handle setter frees any previous native instance under
 * two locks before storing the new one. TryCreate builds an object, requires a nonzero handle and
 * a successful session registration, and then unsets a fixed list of backing settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native
{
    public partial class NativeRdp : IDisposable
    {
        /// <summary>
        /// Converts every parameter to a CString and passes the count plus an array of their native
        /// pointers. The finally block disposes each converted string after the native call
        /// returns, even when that call throws.
        /// </summary>
        public static bool AddDynamicChannel(nint instance, string[] parameters)
        {
            var cstr_params = new CString[parameters.Length];

            try
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    cstr_params[i] = (CString)parameters[i];
                }

                // The Select casts each CString to its native pointer. These pointers stay valid
                // only until the finally block below disposes the CStrings.
                var retval = Ffi.AddDynamicChannel(instance, (nuint)parameters.Length, cstr_params.Select(x => (nint)x).ToArray());
                return retval;
            }
            finally
            {
                foreach (var cstr in cstr_params)
                {
                    cstr.Dispose();
                }
            }
        }

        /// <summary>
        /// All channel names go to native code as one string, not as an array. The CString is
        /// disposed when the using block ends, right after the call.
        /// </summary>
        public static void CreateVirtualChannels(nint instance, string channelNames)
        {
            using (var cstr_channelNames = (CString)channelNames)
            {
                Ffi.CreateVirtualChannels(instance, (nint)cstr_channelNames);
            }
        }

        /// <summary>
        /// Only the channel name is converted to a CString here. The message is passed to Ffi as a
        /// managed string together with the caller's size, and the native result is returned
        /// unchanged.
        /// </summary>
        public static uint VirtualChannelWrite(nint instance, string channelName, string message, int size)
        {
            using (var cstr_channelName = (CString)channelName)
            {
                return Ffi.VirtualChannelWrite(instance, (nint)cstr_channelName, message, size);
            }
        }

        /// <summary>
        /// The delegate is passed through as is. Nothing in this method keeps a reference to it
        /// after the call returns.
        /// </summary>
        public static void SetOnChannelReceivedData(nint instance, ChannelReceivedDataCallback fn)
        {
            Ffi.SetOnChannelReceivedData(instance, fn);
        }

        /// <summary>
        /// Pure pass-through to native keyboard mapping. No instance handle is involved.
        /// </summary>
        public static uint GetScanCodeFromVK(uint keycode, uint keyboardType)
        {
            return Ffi.GetScanCodeFromVK(keycode, keyboardType);
        }

        public static uint GetVKFromKeyCode(uint keycode, uint flags)
        {
            return Ffi.GetVKFromKeyCode(keycode, flags);
        }

        /// <summary>
        /// Forwards one key transition: down is true for press and false for release.
        /// </summary>
        public static void SendKeyEvent(nint instance, int keycode, bool down)
        {
            Ffi.SendKeyEvent(instance, keycode, down);
        }

        /// <summary>
        /// The shell string lives as a CString only for the duration of the native call.
        /// </summary>
        public static void SetAlternateShell(nint instance, string shell)
        {
            using (var cstr_shell = (CString)shell)
            {
                Ffi.SetAlternateShell(instance, (nint)cstr_shell);
            }
        }

        public static void SetShellWorkingDirectory(nint instance, string directory)
        {
            using (var cstr_directory = (CString)directory)
            {
                Ffi.SetShellWorkingDirectory(instance, (nint)cstr_directory);
            }
        }

        /// <summary>
        /// The name is converted for this call only. The same name string is what
        /// DestroySharedBuffer later uses to find the buffer.
        /// </summary>
        public static bool CreateSharedBuffer(string name, int size)
        {
            using (var cstr_name = (CString)name)
            {
                return Ffi.CreateSharedBuffer((nint)cstr_name, size);
            }
        }

        public static void DestroySharedBuffer(string name)
        {
            using (var cstr_name = (CString)name)
            {
                Ffi.DestroySharedBuffer((nint)cstr_name);
            }
        }

        public static void SetRedirectPrinters(nint instance, bool redirect)
        {
            Ffi.SetRedirectPrinters(instance, redirect);
        }

        /// <summary>
        /// This setter and the ones below store a value under a named settings key through
        /// SetValueForName. Bools become "TRUE" or "FALSE" and numbers become decimal text before
        /// the string overload is reached.
        /// </summary>
        public static bool SetDeactivateClientDecoding(nint instance, bool value)
        {
            return SetValueForName(instance, Settings.FreeRDP_DeactivateClientDecoding, value);
        }

        public static bool SetRelaxOrderChecks(nint instance, bool value)
        {
            return SetValueForName(instance, Settings.FreeRDP_AllowUnanouncedOrdersFromServer, value);
        }

        public static bool SetGlyphCache(nint instance, uint value)
        {
            return SetValueForName(instance, Settings.FreeRDP_GlyphSupportLevel, value);
        }

        /// <summary>
        /// The ushort is widened to uint so the numeric overload formats it; for example, 12 is
        /// stored as "12".
        /// </summary>
        public static bool SetEnforceTlsMinVersion(nint instance, ushort value)
        {
            return SetValueForName(instance, Settings.FreeRDP_TLSMinVersion, (uint)value);
        }

        public static bool SetEnforceTlsMaxVersion(nint instance, ushort value)
        {
            return SetValueForName(instance, Settings.FreeRDP_TLSMaxVersion, (uint)value);
        }

        /// <summary>
        /// String values go directly to the string overload with no conversion.
        /// </summary>
        public static bool SetSSPIModule(nint instance, string value)
        {
            return SetValueForName(instance, Settings.FreeRDP_SspiModule, value);
        }

        public static bool SetUserSpecifiedServerName(nint instance, string value)
        {
            return SetValueForName(instance, Settings.FreeRDP_UserSpecifiedServerName, value);
        }

        public static bool SetAuthenticationPackageList(nint instance, string value)
        {
            return SetValueForName(instance, Settings.FreeRDP_AuthenticationPackageList, value);
        }

        public static bool SetKerberosKdcUrl(nint instance, string value)
        {
            return SetValueForName(instance, Settings.FreeRDP_KerberosKdcUrl, value);
        }

        public static bool SetCompressionEnabled(nint instance, bool value)
        {
            return SetValueForName(instance, Settings.FreeRDP_CompressionEnabled, value);
        }

        public static bool SetCompressionLevel(nint instance, uint value)
        {
            return SetValueForName(instance, Settings.FreeRDP_CompressionLevel, value);
        }

        public static bool SetRemoteApplicationName(nint instance, string value)
        {
            return SetValueForName(instance, Settings.FreeRDP_RemoteApplicationName, value);
        }

        public static bool SetRemoteApplicationProgram(nint instance, string value)
        {
            return SetValueForName(instance, Settings.FreeRDP_RemoteApplicationProgram, value);
        }

        public static bool SetMultiTouchInput(nint instance, bool value)
        {
            return SetValueForName(instance, Settings.FreeRDP_MultiTouchInput, value);
        }

        /// <summary>
        /// After the mask is stored, Ffi.SplitPerformanceFlags runs against the same instance. If
        /// storing fails, that step is skipped and false is returned.
        /// </summary>
        public static bool SetPerformanceFlags(nint instance, uint value)
        {
            var result = SetValueForName(instance, Settings.FreeRDP_PerformanceFlags, value);
            if (result)
            {
                Ffi.SplitPerformanceFlags(instance);
                return true;
            }

            return false;
        }

        public static bool SetProxyType(nint instance, uint value)
        {
            return SetValueForName(instance, Settings.FreeRDP_ProxyType, value);
        }

        public static bool SetBitmapCacheEnabled(nint instance, bool value)
        {
            return SetValueForName(instance, Settings.FreeRDP_BitmapCacheEnabled, value);
        }

        /// <summary>
        /// The touch event type enum is passed to native code as its underlying uint value.
        /// </summary>
        public static bool HandleTouch(nint instance, Input.TouchEventType flags, uint finger, uint pressure, int x, int y)
        {
            return Ffi.HandleTouch(instance, (uint)flags, finger, pressure, x, y);
        }

        /// <summary>
        /// Registers a pen device with its flags and maximum pressure. deviceId is the same id that
        /// IsPen and HandlePen take later.
        /// </summary>
        public static bool RegisterPen(nint instance, PenEventType flags, int deviceId, double maxPressure)
        {
            return Ffi.RegisterPen(instance, (uint)flags, deviceId, maxPressure);
        }

        public static bool IsPen(nint instance, int deviceId)
        {
            return Ffi.IsPen(instance, deviceId);
        }

        /// <summary>
        /// Applies to the whole instance rather than to one device id.
        /// </summary>
        public static bool PenCancelAll(nint instance)
        {
            return Ffi.PenCancelAll(instance);
        }

        /// <summary>
        /// Picks the native entry point that matches exactly the set of non-null optional values.
        /// Checks go from four values down to none, so a wider match always wins. For example, with
        /// pressure 0.5 and tiltx 10 only, every four-, three- and two-value test before the
        /// pressure-plus-tiltx one fails, and HandlePenPressureTiltX is called.
        /// </summary>
        public static bool HandlePen(nint instance, PenEventType flags, int deviceId, int x, int y, double? pressure, uint? rotation, int? tiltx, int? tilty)
        {
            // All four optional values are present.
            if (pressure != null && rotation != null && tiltx != null && tilty != null)
            {
                return Ffi.HandlePenPressureRotationTiltXTiltY(instance, (uint)flags, deviceId, x, y, pressure.Value, rotation.Value, tiltx.Value, tilty.Value);
            }

            // Three-value combinations: together these four branches cover every way of leaving
            // out one value. They must follow the four-value check, or input with all four values
            // would lose an axis.
            if (pressure != null && rotation != null && tiltx != null)
            {
                return Ffi.HandlePenPressureRotationTiltX(instance, (uint)flags, deviceId, x, y, pressure.Value, rotation.Value, tiltx.Value);
            }

            if (pressure != null && rotation != null && tilty != null)
            {
                return Ffi.HandlePenPressureRotationTiltY(instance, (uint)flags, deviceId, x, y, pressure.Value, rotation.Value, tilty.Value);
            }

            if (pressure != null && tiltx != null && tilty != null)
            {
                return Ffi.HandlePenPressureTiltXTiltY(instance, (uint)flags, deviceId, x, y, pressure.Value, tiltx.Value, tilty.Value);
            }

            if (rotation != null && tiltx != null && tilty != null)
            {
                return Ffi.HandlePenRotationTiltXTiltY(instance, (uint)flags, deviceId, x, y, rotation.Value, tiltx.Value, tilty.Value);
            }

            // Two-value combinations: together these six branches cover every pair. The
            // three-value branches above have already ruled out any wider set.
            if (rotation != null && tilty != null)
            {
                return Ffi.HandlePenRotationTiltY(instance, (uint)flags, deviceId, x, y, rotation.Value, tilty.Value);
            }

            if (rotation != null && tiltx != null)
            {
                return Ffi.HandlePenRotationTiltX(instance, (uint)flags, deviceId, x, y, rotation.Value, tiltx.Value);
            }

            if (tiltx != null && tilty != null)
            {
                return Ffi.HandlePenTiltXTiltY(instance, (uint)flags, deviceId, x, y, tiltx.Value, tilty.Value);
            }

            if (pressure != null && rotation != null)
            {
                return Ffi.HandlePenPressureRotation(instance, (uint)flags, deviceId, x, y, pressure.Value, rotation.Value);
            }

            if (pressure != null && tiltx != null)
            {
                return Ffi.HandlePenPressureTiltX(instance, (uint)flags, deviceId, x, y, pressure.Value, tiltx.Value);
            }

            if (pressure != null && tilty != null)
            {
                return Ffi.HandlePenPressureTiltY(instance, (uint)flags, deviceId, x, y, pressure.Value, tilty.Value);
            }

            // Exactly one optional value is present at this point, because every pair was handled
            // above.
            if (tiltx != null)
            {
                return Ffi.HandlePenTiltX(instance, (uint)flags, deviceId, x, y, tiltx.Value);
            }

            if (tilty != null)
            {
                return Ffi.HandlePenTiltY(instance, (uint)flags, deviceId, x, y, tilty.Value);
            }

            if (pressure != null)
            {
                return Ffi.HandlePenPressure(instance, (uint)flags, deviceId, x, y, pressure.Value);
            }

            if (rotation != null)
            {
                return Ffi.HandlePenRotation(instance, (uint)flags, deviceId, x, y, rotation.Value);
            }

            // No optional value is present, so only flags, device id and position are sent.
            return Ffi.HandlePen(instance, (uint)flags, deviceId, x, y);
        }

        /// <summary>
        /// Bools are stored as the literal strings "TRUE" or "FALSE".
        /// </summary>
        private static bool SetValueForName(nint instance, string name, bool value)
        {
            return SetValueForName(instance, name, value ? "TRUE" : "FALSE");
        }

        /// <summary>
        /// Formats the number as decimal text; for example, 100 becomes "100".
        /// </summary>
        private static bool SetValueForName(nint instance, string name, uint value)
        {
            return SetValueForName(instance, name, value.ToString());
        }

        /// <summary>
        /// Packs all layouts into one contiguous unmanaged block of structure size times count.
        /// Entry i is written at offset size*i, so with two monitors the second starts at offset
        /// size. The block is freed in finally after SendMonitorLayoutEx returns.
        /// </summary>
        public bool SendMonitorLayout(DisplayControlMonitorLayout[] layouts)
        {
            var size = Marshal.SizeOf<Ffi.DISPLAY_CONTROL_MONITOR_LAYOUT>();
            var ptr = Marshal.AllocHGlobal(size * layouts.Length);

            try
            {
                for (int i = 0; i < layouts.Length; i++)
                {
                    // Primary maps to the native primary flag, and any other monitor gets flags 0.
                    // Orientation is passed as its underlying uint value.
                    var layout = new Ffi.DISPLAY_CONTROL_MONITOR_LAYOUT
                    {
                        Flags = layouts[i].Primary ? Ffi.DISPLAY_CONTROL_MONITOR_PRIMARY : 0,
                        Left = layouts[i].Left,
                        Top = layouts[i].Top,
                        Width = layouts[i].Width,
                        Height = layouts[i].Height,
                        PhysicalWidth = layouts[i].PhysicalWidth,
                        PhysicalHeight = layouts[i].PhysicalHeight,
                        Orientation = (uint)layouts[i].Orientation,
                        DesktopScaleFactor = layouts[i].DesktopScaleFactor,
                        DeviceScaleFactor = layouts[i].DeviceScaleFactor
                    };

                    // fDeleteOld is false because the block is freshly allocated and holds no
                    // earlier structure to release.
                    Marshal.StructureToPtr(layout, ptr + (size * i), false);
                }

                return Ffi.SendMonitorLayoutEx(this.Handle, (uint)layouts.Length, ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Instance convenience overload that forwards to the static size-only version with this
        /// object's Handle.
        /// </summary>
        [Obsolete("Use SendMonitorLayout(DisplayControlMonitorLayout[]) instead")]
        public bool SendMonitorLayout(uint targetWidth, uint targetHeight)
        {
            return SendMonitorLayout(this.Handle, targetWidth, targetHeight);
        }

        [Obsolete("Use SendMonitorLayout(DisplayControlMonitorLayout[]) instead")]
        public bool SendMonitorLayout(
            uint targetWidth,
            uint targetHeight,
            uint desktopScaleFactor,
            uint deviceScaleFactor)
        {
            return SendMonitorLayout(this.Handle, targetWidth, targetHeight, desktopScaleFactor, deviceScaleFactor);
        }

        public static bool SendMonitorLayout(nint instance, uint targetWidth, uint targetHeight)
        {
            return Ffi.SendMonitorLayout(instance, targetWidth, targetHeight);
        }

        /// <summary>
        /// Applies the scale factors first, then sends the size-only layout. Only the layout call's
        /// result is returned.
        /// </summary>
        public static bool SendMonitorLayout(nint instance, uint targetWidth, uint targetHeight, uint desktopScaleFactor, uint deviceScaleFactor)
        {
            SetScaleFactor(instance, desktopScaleFactor, deviceScaleFactor);
            return SendMonitorLayout(instance, targetWidth, targetHeight);
        }

        /// <summary>
        /// Sizes the native monitor array to monitors.Length, then writes each entry from a
        /// temporary unmanaged copy. OnSettingChanged is raised only when every entry succeeds. An
        /// early false return skips the event, even though the array may already have been resized
        /// and partly written.
        /// </summary>
        public bool SetMonitorDefinitions(RdpMonitor[] monitors)
        {
            nint monitorDefArray = GetKeyForName(Settings.FreeRDP_MonitorDefArray);
            // A negative key means the settings name was not recognised, which this method treats
            // as an exception rather than a false return.
            if (monitorDefArray.ToInt64() < 0)
            {
                throw new Exception("key " + Settings.FreeRDP_MonitorDefArray + " not found");
            }

            var settings = Ffi.GetSettings(this.Handle);
            // A zero source pointer with a length sizes the array without copying any data into
            // it.
            var status = Ffi.freerdp_settings_set_pointer_len(settings, monitorDefArray, IntPtr.Zero, (nuint)monitors.Length);

            if (!status)
            {
                return status;
            }

            for (var i = 0; i < monitors.Length; i++)
            {
                // A missing Attributes object falls back to physical size 0, landscape orientation
                // and scale factors of 100. IsPrimary is true only when it is explicitly true, so
                // null counts as not primary.
                var monitorDef = new Ffi.rdpMonitor
                {
                    X = monitors[i].X,
                    Y = monitors[i].Y,
                    Width = monitors[i].Width,
                    Height = monitors[i].Height,
                    IsPrimary = (monitors[i].IsPrimary == true) ? 1u : 0u,
                    OrigScreen = monitors[i].OrigScreen,
                    Attributes = new Ffi.MONITOR_ATTRIBUTES
                    {
                        PhysicalWidth = monitors[i].Attributes?.PhysicalWidth ?? 0,
                        PhysicalHeight = monitors[i].Attributes?.PhysicalHeight ?? 0,
                        Orientation = (uint)(monitors[i].Attributes?.Orientation ?? RdpMonitorOrientation.Landscape),
                        DesktopScaleFactor = monitors[i].Attributes?.DesktopScaleFactor ?? 100,
                        DeviceScaleFactor = monitors[i].Attributes?.DeviceScaleFactor ?? 100,
                    }
                };

                IntPtr monitorDefLocal = IntPtr.Zero;
                try
                {
                    // A fresh block is allocated for each entry and freed in finally right after
                    // freerdp_settings_set_pointer_array. The native array entry must therefore
                    // hold its own copy of the data.
                    monitorDefLocal = Marshal.AllocHGlobal(Marshal.SizeOf(monitorDef));
                    Marshal.StructureToPtr(monitorDef, monitorDefLocal, false);
                    status = Ffi.freerdp_settings_set_pointer_array(settings, monitorDefArray, (nuint)i, monitorDefLocal);

                    if (!status)
                    {
                        return status;
                    }
                }
                finally
                {
                    if (monitorDefLocal != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(monitorDefLocal);
                    }
                }
            }

            this.OnSettingChanged?.Invoke(this, Settings.FreeRDP_MonitorDefArray);

            return true;
        }

        /// <summary>
        /// Each of these properties reads and writes the Value of its backing setting object.
        /// TryCreate unsets all four winscard ones when an instance is created.
        /// </summary>
        public bool? WinSCardUseSystemSmartCard
        {
            get { return this.winscardUseSystemSmartCard.Value; }
            set { this.winscardUseSystemSmartCard.Value = value; }
        }

        public string? WinSCardSmartCardContainerName
        {
            get { return this.winscardSmartCardContainerName.Value; }
            set { this.winscardSmartCardContainerName.Value = value; }
        }

        public string? WinSCardCertificateFilePath
        {
            get { return this.winscardCertificateFilePath.Value; }
            set { this.winscardCertificateFilePath.Value = value; }
        }

        public string? WinSCardCertificateFileData
        {
            get { return this.winscardCertificateFileData.Value; }
            set { this.winscardCertificateFileData.Value = value; }
        }

        /// <summary>
        /// Enumerates certificates for this instance's Handle. gateway is passed through to the
        /// native enumeration unchanged.
        /// </summary>
        public SmartCardCertInfo[] GetSmartCardCerts(bool gateway = false)
        {
            return GetSmartCardCerts(Handle, gateway);
        }

        /// <summary>
        /// The long is cast to uint, so high bits are dropped; for example, 0x1_0000_0005 becomes
        /// 5.
        /// </summary>
        [Obsolete("Use NativeRdp.GetSecurityStatusString(SecurityStatus) instead")]
        public static string GetSecurityStatusString(long status)
        {
            return Ffi.GetSecurityStatusString((uint)status).FromCString();
        }

        /// <summary>
        /// Returns an empty array when enumeration fails, and in that case the list free below is
        /// not reached. On success, pcerts is an array of count native pointers, and each structure
        /// is copied into managed memory. The native list is freed in finally even if copying
        /// throws.
        /// </summary>
        public static SmartCardCertInfo[] GetSmartCardCerts(nint instance, bool gateway)
        {
            var result = Ffi.smartcard_enumerateCerts(Ffi.GetSettings(instance), out var pcerts, out var count, gateway);
            if (!result)
            {
                return Array.Empty<SmartCardCertInfo>();
            }

            try
            {
                var ucount = count.ToUInt64();
                var ffiCerts = new Ffi.SmartCardCertInfo[ucount];

                for (ulong i = 0; i < ucount; i++)
                {
                    // Pointer i is read at byte offset i times pointer size; on a 64-bit process,
                    // entry 3 is at offset 24. The checked cast throws OverflowException if that
                    // offset exceeds int.MaxValue.
                    var ffiCertsPtr = Marshal.ReadIntPtr(pcerts, checked((int)(i * (ulong)IntPtr.Size)));
                    ffiCerts[i] = Marshal.PtrToStructure<Ffi.SmartCardCertInfo>(ffiCertsPtr);
                }

                // The managed wrappers are built inside the try. Any native data the copied
                // structures point to is therefore still allocated when the constructors run.
                return ffiCerts.Select(x => new SmartCardCertInfo(x)).ToArray();
            }
            finally
            {
                Ffi.smartcardCertList_Free(pcerts, count);
            }
        }

        /// <summary>
        /// The getter parses the current AuthenticationPackageList string. Names it cannot map are
        /// only logged at debug level, not reported as errors. The setter replaces the whole list
        /// with the string built from value.
        /// </summary>
        public SspiSettings.AuthPackage SspiAuthPackage
        {
            get
            {
                var result = SspiSettings.FromAuthPackageList(this.AuthenticationPackageList, out var unknownAuthPackageList);

                // log unknown authentication package names
                if (unknownAuthPackageList.Count > 0)
                {
                    WLog_DBG(Tag, "unknown authentication packages: " + string.Join(", ", unknownAuthPackageList));
                }

                return result;
            }
            set
            {
                this.AuthenticationPackageList = SspiSettings.ToAuthPackageList(value);
            }
        }

        /// <summary>
        /// The SSPI DNS, KDC, PKCS#11 module and smart card type properties are among those
        /// TryCreate unsets on creation.
        /// </summary>
        public string? SspiDnsUrl
        {
            get { return this.sspiDnsUrl.Value; }
            set { this.sspiDnsUrl.Value = value; }
        }

        public string? SspiKdcUrl
        {
            get { return this.sspiKdcUrl.Value; }
            set { this.sspiKdcUrl.Value = value; }
        }

        public string? SspiPkcs11ModulePath
        {
            get { return this.sspiPkcs11ModulePath.Value; }
            set { this.sspiPkcs11ModulePath.Value = value; }
        }

        public string? SspiSCardType
        {
            get { return this.sspiSCardType.Value; }
            set { this.sspiSCardType.Value = value; }
        }

        /// <summary>
        /// The log level and log path settings are not in TryCreate's unset list.
        /// </summary>
        public string? SspiLogLevel
        {
            get { return this.sspiLogLevel.Value; }
            set { this.sspiLogLevel.Value = value; }
        }

        public string? SspiLogPath
        {
            get { return this.sspiLogPath.Value; }
            set { this.sspiLogPath.Value = value; }
        }

        /// <summary>
        /// The status enum is passed as its uint value, and the returned native string is converted
        /// with FromCString.
        /// </summary>
        public static string GetSecurityStatusString(SecurityStatus status)
        {
            return Ffi.GetSecurityStatusString((uint)status).FromCString();
        }

        /// <summary>
        /// Raised by SetMonitorDefinitions with the settings key name once all monitor entries are
        /// written.
        /// </summary>
        internal event SettingChangedEventHandler? OnSettingChanged;

        /// <summary>
        /// The using declaration keeps the CString alive until the method returns, which is after
        /// the native lookup. A negative result means the name is unknown.
        /// </summary>
        internal IntPtr GetKeyForName(string name)
        {
            using var cstr = (CString)name;
            return Ffi.freerdp_settings_get_key_for_name((nint)cstr);
        }

        internal static string GetString(IntPtr settings, IntPtr key)
        {
            return Ffi.freerdp_settings_get_string(settings, key).FromCString();
        }

        /// <summary>
        /// The CString is disposed when the method exits, after freerdp_settings_set_string has
        /// returned.
        /// </summary>
        internal static bool SetString(IntPtr settings, IntPtr key, string param)
        {
            using var cstr = (CString)param;
            return Ffi.freerdp_settings_set_string(settings, key, (nint)cstr);
        }

        /// <summary>
        /// Each WLog_ helper only supplies its level constant. The caller attributes fill in the
        /// call site's line, file and member name automatically.
        /// </summary>
        public static void WLog_VRB(string tag, string message, [CallerLineNumber] int lineNumber = 0, [CallerFilePath] string file = "", [CallerMemberName] string? module = "")
        {
            PrintMessage(WLOG_TRACE, tag, message, lineNumber, file, module);
        }

        public static void WLog_DBG(string tag, string message, [CallerLineNumber] int lineNumber = 0, [CallerFilePath] string file = "", [CallerMemberName] string? module = "")
        {
            PrintMessage(WLOG_DEBUG, tag, message, lineNumber, file, module);
        }

        public static void WLog_INFO(string tag, string message, [CallerLineNumber] int lineNumber = 0, [CallerFilePath] string file = "", [CallerMemberName] string? module = "")
        {
            PrintMessage(WLOG_INFO, tag, message, lineNumber, file, module);
        }

        public static void WLog_WARN(string tag, string message, [CallerLineNumber] int lineNumber = 0, [CallerFilePath] string file = "", [CallerMemberName] string? module = "")
        {
            PrintMessage(WLOG_WARN, tag, message, lineNumber, file, module);
        }

        public static void WLog_ERR(string tag, string message, [CallerLineNumber] int lineNumber = 0, [CallerFilePath] string file = "", [CallerMemberName] string? module = "")
        {
            PrintMessage(WLOG_ERROR, tag, message, lineNumber, file, module);
        }

        public static void WLog_FATAL(string tag, string message, [CallerLineNumber] int lineNumber = 0, [CallerFilePath] string file = "", [CallerMemberName] string? module = "")
        {
            PrintMessage(WLOG_FATAL, tag, message, lineNumber, file, module);
        }

        /// <summary>
        /// Encodes each string to UTF-8 in an array one byte longer than needed, so the last byte
        /// stays zero as a terminator; for example, "abc" becomes 4 bytes ending in 0. module must
        /// be non-null here, because Encoding.GetByteCount(string) throws on null.
        /// </summary>
        private static void PrintMessage(int level, string tag, string message, [CallerLineNumber] int lineNumber = 0, [CallerFilePath] string file = "", [CallerMemberName] string? module = "")
        {
            var tagBytes = new byte[System.Text.Encoding.UTF8.GetByteCount(tag) + 1];
            // GetBytes returns a separate, exact-length array that is copied into the front of
            // tagBytes. This leaves the trailing zero byte untouched.
            System.Text.Encoding.UTF8.GetBytes(tag).CopyTo(tagBytes, 0);

            var messageBytes = new byte[System.Text.Encoding.UTF8.GetByteCount(message) + 1];
            System.Text.Encoding.UTF8.GetBytes(message).CopyTo(messageBytes, 0);

            var fileBytes = new byte[System.Text.Encoding.UTF8.GetByteCount(file) + 1];
            System.Text.Encoding.UTF8.GetBytes(file).CopyTo(fileBytes, 0);

            var moduleBytes = new byte[System.Text.Encoding.UTF8.GetByteCount(module) + 1];
            System.Text.Encoding.UTF8.GetBytes(module).CopyTo(moduleBytes, 0);

            Ffi.PrintMessage(tagBytes, level, (uint)lineNumber, fileBytes, moduleBytes, messageBytes);
        }

        /// <summary>
        /// Public events that callers subscribe to for clipboard, authentication, channel, cursor,
        /// display, error and certificate notifications.
        /// </summary>
        public event CreateCliprdrEventHandler? OnCreateCliprdr;
        public event AuthenticateEventHandler? OnAuthenticate;
        public event AuthenticateEventHandler? OnGatewayAuthenticate;
        public event PinRequestEventHandler? OnPinRequest;
        public event UserNotificationEventHandler? OnUserNotification;
        public event BeforeClientCopyEventHandler? OnBeforeClientCopy;
        public event BeforeServerCopyEventHandler? OnBeforeServerCopy;
        public event ChannelConnectedEventHandler? OnChannelConnected;
        public event ChannelReceivedDataEventHandler? OnChannelReceivedData;
        public event ClipboardChangedEventHandler? OnClipboardChanged;
        public event ClipboardOperationFailedEventHandler? OnClipboardOperationFailed;
        public event DefaultCursorEventHandler? OnDefaultCursor;
        public event DesktopSizeChangedEventHandler? OnDesktopSizeChanged;

        [Obsolete("Use OnSessionError instead")]
        public event ErrorEventHandler? OnError
        {
            add => _onError += value;
            remove => _onError -= value;
        }

        public event SessionErrorEventHandler? OnSessionError;
        public event FreeCursorEventHandler? OnFreeCursor;
        public event GatewayMessageEventHandler? OnGatewayMessage;
        public event LogonErrorInfoEventHandler? OnLogonErrorInfo;
        public event NewCursorEventHandler? OnNewCursor;
        public event RegionUpdatedEventHandler? OnRegionUpdated;
        public event SetCursorEventHandler? OnSetCursor;
        public event VerifyCertificateEventHandler? OnVerifyCertificate;
        public event VerifyX509CertificateEventHandler? OnVerifyX509Certificate;
        public event VerifyX509CertificateRawEventHandler? OnVerifyX509CertificateEx;

        /// <summary>
        /// The setter takes blockingOperationLock before handleLifetimeLock, and code that takes
        /// both must keep that order. Any existing native instance is torn down before the new
        /// value is stored. Setting IntPtr.Zero therefore releases the current instance.
        /// </summary>
        public nint Handle
        {
            get => handle;
            private set
            {
                lock (blockingOperationLock)
                {
                    lock (handleLifetimeLock)
                    {
                        // must unregister callbacks to prevent GC handle leaks
                        if (handle != IntPtr.Zero)
                        {
                            // Callbacks and session registration are removed before FreeInstance,
                            // so neither refers to a freed handle.
                            this.UnregisterCallbacks();
                            UnregisterSession(this);
                            Ffi.FreeInstance(handle);
                            handle = IntPtr.Zero;
                        }

                        handle = value;
                    }
                }
            }
        }

        /// <summary>
        /// Switching from any coalescing mode to Off flushes the pending region update first, so a
        /// held update is not lost. Changes between non-Off modes, or from Off to Off, do not
        /// flush.
        /// </summary>
        public CoalesceRegionUpdatesMode CoalesceRegionUpdates
        {
            get => this.coalesceRegionUpdates;
            set
            {
                if (this.coalesceRegionUpdates != CoalesceRegionUpdatesMode.Off && value == CoalesceRegionUpdatesMode.Off)
                {
                    this.FlushPendingRegionUpdate();
                }

                this.coalesceRegionUpdates = value;
            }
        }

        /// <summary>
        /// Backed by a setting object like the SSPI properties, but TryCreate does not unset it.
        /// </summary>
        public string? OpenH264LibraryPath
        {
            get { return this.openH264LibraryPath.Value; }
            set { this.openH264LibraryPath.Value = value; }
        }

        /// <summary>
        /// Forwards the individual flags to the static overload using this object's Handle.
        /// </summary>
        [Obsolete("Please use PerformanceFlags instead", false)]
        public void SetPerformanceFlags(bool disableWallpaper,
                             bool allowFontSmoothing,
                             bool allowDesktopComposition,
                             bool bitmapCacheEnabled,
                             bool disableFullWindowDrag,
                             bool disableMenuAnims,
                             bool disableThemes)
        {
            SetPerformanceFlags(this.Handle,
                                disableWallpaper,
                                allowFontSmoothing,
                                allowDesktopComposition,
                                bitmapCacheEnabled,
                                disableFullWindowDrag,
                                disableMenuAnims,
                                disableThemes);
        }

        /// <summary>
        /// These obsolete write-only properties call the static setters and discard their bool
        /// results.
        /// </summary>
        [Obsolete("Please use TLSMaxVersion property instead")]
        public ushort EnforceTlsMaxVersion { set { SetEnforceTlsMaxVersion(this.Handle, value); } }

        [Obsolete("Please use TLSMinVersion property instead")]
        public ushort EnforceTlsMinVersion { set { SetEnforceTlsMinVersion(this.Handle, value); } }

        [Obsolete("Please use AllowUnanouncedOrdersFromServer property instead")]
        public bool RelaxOrderChecks { set { SetRelaxOrderChecks(this.Handle, value); } }

        [Obsolete("Please use SspiModule property instead.")]
        public string SSPIModule { set { SetSSPIModule(this.Handle, value); } }

        /// <summary>
        /// Forwards every argument, including parsingBehaviour, to the static overload with this
        /// object's Handle.
        /// </summary>
        [Obsolete("Please use SetConnectionInfo(string, string, string, string, uint, uint, int) instead", false)]
        public bool SetConnectionInfo(string hostname,
                           string username,
                           string password,
                           string domain,
                           uint width,
                           uint height,
                           uint colorDepth,
                           uint port,
                           int codecLevel,
                           CredentialParsingBehaviour parsingBehaviour = CredentialParsingBehaviour.None)
        {
            return SetConnectionInfo(this.Handle,
                                     hostname,
                                     username,
                                     password,
                                     domain,
                                     width,
                                     height,
                                     colorDepth,
                                     port,
                                     codecLevel,
                                     parsingBehaviour);
        }

        [Obsolete("Please use TlsSecurity, NlaSecurity, RdpSecurity properties instead", false)]
        public void SetSecurityInfo(bool useTLS, bool useNLA, bool useRDP = true)
        {
            SetSecurityInfo(this.Handle, useTLS, useNLA, useRDP);
        }

        [Obsolete("Use ConsoleSession, RestrictedAdminMode properties instead", false)]
        public void SetConsoleMode(bool useConsoleMode, bool useRestrictedAdminMode)
        {
            SetConsoleMode(this.Handle, useConsoleMode, useRestrictedAdminMode);
        }

        [Obsolete("Please use DesktopScaleFactor and DeviceScaleFactor properties instead", false)]
        public void SetScaleFactor(uint desktopScaleFactor, uint deviceScaleFactor)
        {
            SetScaleFactor(this.Handle, desktopScaleFactor, deviceScaleFactor);
        }

        /// <summary>
        /// The obsolete audio members all forward to static setters with this object's Handle and
        /// return nothing.
        /// </summary>
        [Obsolete("Use SetAudioSettings instead")]
        public ushort AudioQualityMode { set { SetAudioQualityMode(this.Handle, value); } }

        [Obsolete("Use SetAudioSettings instead")]
        public ushort AudioFormat { set { SetAudioFormat(this.Handle, value); } }

        [Obsolete("Use SetAudioSettings instead")]
        public string AudioSubSystem { set { SetAudioSubSystem(this.Handle, value); } }

        [Obsolete("Use SetAudioSettings instead")]
        public void SetRedirectAudio(int redirectSound, bool redirectCapture) { SetRedirectAudio(this.Handle, redirectSound, redirectCapture); }

        /// <summary>
        /// Stored only on the managed object; setting it makes no native call here.
        /// </summary>
        public CliprdrSettings ClipboardSettings
        {
            get => clipboardSettings;
            set => clipboardSettings = value;
        }

        /// <summary>
        /// These write-only properties apply their value to the native instance as soon as they are
        /// assigned.
        /// </summary>
        public string HyperVInfo { set { SetHyperVInfo(this.Handle, value); } }

        public IntPtr InitialBuffer { set { SetInitialBuffer(this.Handle, value); } }

        public uint NetworkConnectionType { set { SetNetworkConnectionType(this.Handle, value); } }

        /// <summary>
        /// Like ClipboardSettings, this is kept only as a managed field here.
        /// </summary>
        public NowProtoSettings NowProtoSettings
        {
            get => nowProtoSettings;
            set => nowProtoSettings = value;
        }

        public bool RedirectAllDrives { set { SetRedirectAllDrives(this.Handle, value); } }

        /// <summary>
        /// Swallows any constructor exception and returns false. A zero handle also returns false.
        /// If session registration fails, the object is disposed before returning false. On
        /// success, Unset is called on eight backing settings before the instance is handed out.
        /// </summary>
        public static bool TryCreate(out NativeRdp rdp)
        {
            // rdp is set to null first, so every false return leaves the out value null.
            rdp = null;

            NativeRdp obj;
            try
            {
                obj = new NativeRdp();
            }
            catch
            {
                return false;
            }

            if (obj.Handle == IntPtr.Zero)
            {
                return false;
            }

            if (!RegisterSession(obj))
            {
                obj.Dispose();
                return false;
            }

            // Unsets the four winscard settings plus the SSPI DNS URL, KDC URL, PKCS#11 module
            // path and smart card type. The SSPI log settings and the OpenH264 path are left as
            // they are.
            foreach (var env in new IEnvSetting[] { obj.winscardUseSystemSmartCard, obj.winscardSmartCardContainerName, obj.winscardCertificateFilePath, obj.winscardCertificateFileData, obj.sspiDnsUrl, obj.sspiKdcUrl, obj.sspiPkcs11ModulePath, obj.sspiSCardType })
            {
                env.Unset();
            }

            rdp = obj;
            return true;
        }
    }
}
