/*
 * Wraps a native context with write-only friendly name and text properties, each converting the
 * value to a native UTF-8 string, passing it to native code and disposing it after the call.
 */
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowPfp : NowObject
    {
        public string FriendlyName
        {
            set
            {
                using (var stringManagedToUnmanaged = (NativeUtf8String)value)
                    NativeNow.NowPfp_SetFriendlyName(Context, stringManagedToUnmanaged);
            }
        }

        public string FriendlyText
        {
            set
            {
                using (var stringManagedToUnmanaged = (NativeUtf8String)value)
                    NativeNow.NowPfp_SetFriendlyText(Context, stringManagedToUnmanaged);
            }
        }

        public NowPfp(System.IntPtr context) : base(context)
        {
        }
    }
}
