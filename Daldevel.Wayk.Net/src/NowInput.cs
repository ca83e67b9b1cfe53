/*
 * Wraps the input object of a native shared session and receives its mouse callbacks. The
 * constructor gets the input context from the sharee pointer and registers position, cursor and
 * state callbacks at once, passing the wrapper itself as the callback parameter. Only the cursor
 * callback reaches user code, through OnMouseCursor. The other two only check that a wrapper
 * exists.
 */
using System;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowInput : NowObject
    {
        /// <summary>
        /// Receives the handle the native side creates from the cursor data.
        /// </summary>
        public delegate void OnMouseCursorHandler(IntPtr icon);

        public event OnMouseCursorHandler OnMouseCursor;

        /// <summary>
        /// Kept in fields so the delegates stay alive while native code holds their addresses.
        /// </summary>
        private readonly fnInputOnMousePosition onMousePosition = NowInputOnMousePosition;
        private readonly fnInputOnMouseCursor onMouseCursor = NowInputOnMouseCursor;
        private readonly fnInputOnMouseState onMouseState = NowInputOnMouseState;

        public bool Enabled => NativeNow.NowInput_IsEnabled(this);

        public NowInput(IntPtr sharee) : base(NativeNow.NowShared_GetInput(sharee))
        {
            RegisterCallbacks();
        }

        private void RegisterCallbacks()
        {
            RegisterCallback("OnMousePosition", onMousePosition);
            RegisterCallback("OnMouseCursor", onMouseCursor);
            RegisterCallback("OnMouseState", onMouseState);
        }

        public void Free()
        {
            NativeNow.NowInput_Free(this);
        }

        public bool GetViewOnlyMode()
        {
            return NativeNow.NowInput_IsEnabled(this);
        }

        public void RegisterCallback(string name, Delegate function)
        {
            using (var utf8Name = (NativeUtf8String)name)
            {
                // The wrapper is passed as the last argument, which the native side hands back as
                // the first callback parameter.
                NativeNow.NowInput_RegisterCallback(this, (IntPtr)utf8Name, WaykMarshaller.GetDelegateAddress(function), this);
            }
        }

        public bool ToggleViewOnlyMode()
        {
            // True only when the native toggle returns 1.
            return NativeNow.NowInput_ToggleViewOnlyMode(this) == 1;
        }

        [MonoPInvokeCallback(typeof(fnInputOnMousePosition))]
        private static int NowInputOnMousePosition(IntPtr param, IntPtr input, byte flags, short x, short y)
        {
            // The wrapper is recovered from the input pointer, not from param. Each callback
            // returns 0 when no wrapper is found and 1 otherwise.
            var nowInput = (NowInput)(NowObject)input;

            if (nowInput == null)
            {
                return 0;
            }

            return 1;
        }

        [MonoPInvokeCallback(typeof(fnInputOnMouseCursor))]
        private static int NowInputOnMouseCursor(IntPtr param, IntPtr input, IntPtr cursor)
        {
            var nowInput = (NowInput)(NowObject)input;

            if (nowInput == null)
            {
                return 0;
            }

            // A cursor handle is created from the native cursor data before the event is raised.
            nowInput.OnMouseCursor?.Invoke(NativeNow.NowTie_CreateCursorHandle(cursor));
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnInputOnMouseState))]
        private static int NowInputOnMouseState(IntPtr param, IntPtr input, byte state)
        {
            var nowInput = (NowInput)(NowObject)input;

            if (nowInput == null)
            {
                return 0;
            }

            return 1;
        }
    }
}
