/*
 * Wraps the access-control object of a sharee and turns its native enable and failure
 * notifications into .NET events. The constructor gets the native object from the sharee pointer
 * and then registers two static callbacks under the names OnEnable and OnFailure. Each callback
 * converts the native access pointer back to a NowAccess and raises the matching event. Queries
 * and requests pass the enum value to native code as a ushort.
 */
using System;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowAccess : NowObject {
        public delegate void NowAccessHandler(NowAccess nowAccess, WaykAccessControl control, ushort reason);

        public NowAccess(IntPtr sharee) : base(NativeNow.NowShared_GetAccessControl(sharee)) {
            RegisterCallbacks();
        }

        public event NowAccessHandler OnEnable;
        public event NowAccessHandler OnFailure;

        [MonoPInvokeCallback(typeof(fnAccessControlOnEnable))]
        static Int32 OnEnableCallback(IntPtr param, IntPtr access, ushort id) {
            NowAccess nowAccess = (NowAccess)access;
            nowAccess.OnEnable?.Invoke(nowAccess, (WaykAccessControl)id, 0);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnAccessControlOnFailure))]
        static Int32 OnFailureCallback(IntPtr param, IntPtr access, ushort id, ushort reason) {
            NowAccess nowAccess = (NowAccess)access;
            nowAccess.OnFailure?.Invoke(nowAccess, (WaykAccessControl)id, reason);
            return 1;
        }

        /// <summary>
        /// These are instance fields so that this object keeps the delegates referenced while
        /// native code holds their addresses.
        /// </summary>
        readonly fnAccessControlOnEnable onEnable = OnEnableCallback;
        readonly fnAccessControlOnFailure onFailure = OnFailureCallback;

        void RegisterCallbacks() {
            RegisterCallback("OnEnable", onEnable);
            RegisterCallback("OnFailure", onFailure);
        }

        /// <summary>
        /// Gives true only when the native call returns exactly 1; any other value gives false.
        /// </summary>
        public bool SendRequest(WaykAccessControl accessControl) {
            return NativeNow.NowAccessControl_SendRequest(this, (ushort)accessControl, 0) == 1;
        }

        public void RegisterCallback(String name, Delegate function) {
            using(var nameNative = (NativeUtf8String)name) {
                NativeNow.NowAccessControl_RegisterCallback(this, nameNative, WaykMarshaller.GetDelegateAddress(function), this);
            }
        }
        public bool IsEnabled(WaykAccessControl accessControl) {
            return NativeNow.NowAccessControl_IsEnabled(this, (ushort)accessControl);
        }

        public bool CanEnable(WaykAccessControl accessControl) {
            return NativeNow.NowAccessControl_CanEnable(this, (ushort)accessControl);
        }

        public static string GetReasonText(WaykAccessControl accessControl, uint reason) {
            var textUiPtr = NativeNow.NowAccessControl_GetReasonText((uint)accessControl, reason);

            return WaykMarshaller.GetUtf8String(textUiPtr);
        }
    }
}
