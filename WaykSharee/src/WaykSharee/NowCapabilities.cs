/*
 * Looks up a native input action definition by converting a numeric code into an action value and
 * passing it with a caller-supplied capabilities pointer.
 */
using System;

using Daldevel.Wayk.Utils;
using Daldevel.Wayk.Logging;
using Daldevel.Wayk.Native;

namespace WaykSharee
{
    class NowCapabilities : NowObject
    {
        public NowCapabilities()
            : base(IntPtr.Zero)
        {

        }

        new public IntPtr GetInputActionDef(IntPtr capabilities, UInt32 code)
        {
            // The narrowing cast keeps only the low 16 bits in an unchecked context, so 0x10001
            // maps to action 1.
            var action = (NowInputAction)(UInt16)code;
            return NativeNow.NowCapabilities_GetInputActionDef(capabilities, action);
        }
    }
}
