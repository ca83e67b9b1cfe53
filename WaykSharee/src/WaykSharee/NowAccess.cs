using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    /// <summary>
    /// Wraps the access-control object owned by the sharee; it does not create or free it.
    /// </summary>
    internal class NowAccess : NowObject
    {
        public NowAccess(IntPtr sharee)
            : base(NativeNow.NowShared_GetAccessControl(sharee))
        {

        }

        /// <summary>
        /// Register the control access callback, this callback will be called whenever a control access message is received from the sharer. 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="function"></param>
        public void RegisterCallback(String name, Delegate function)
        {
            // The name string is released once registration returns. The delegate must stay
            // referenced by the caller for as long as native code may call it.
            using (NativeUtf8String ptr = new NativeUtf8String(name))
                NativeNow.NowAccessControl_RegisterCallback(NowPointer, ptr, WaykMarshaller.GetDelegateAddress(function), NowPointer);
        }

        /// <summary>
        /// Send a control access request message to the target.
        /// </summary>
        /// <param name="id"></param>
        public void SendRequest(Int32 id)
        {
            // The id is narrowed to ushort, so values above 65535 wrap. The last argument is
            // always 0.
            NativeNow.NowAccessControl_SendRequest(NowPointer, (ushort)id, 0);
        }

        /// <summary>
        /// Returns true if access is granted to a control access id.
        /// </summary>
        /// <param name="id"></param>
        public bool IsEnabled(Int32 id)
        {
            return NativeNow.NowAccessControl_IsEnabled(NowPointer, (ushort)id);
        }

        /// <summary>
        /// Returns true if an control access id can be enabled.
        /// </summary>
        /// <param name="id"></param>
        public bool CanEnable(Int32 id)
        {
            return NativeNow.NowAccessControl_CanEnable(NowPointer, (ushort)id);
        }

        /// <summary>
        /// Return the text of a control access reason.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="reason"></param>
        public IntPtr GetReasonText(Int32 id, Int32 reason)
        {
            return NativeNow.NowAccessControl_GetReasonText((uint)id, (uint)reason);
        }

    }
}
