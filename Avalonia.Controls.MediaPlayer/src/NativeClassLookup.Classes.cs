using System;
using System.Text;

internal partial class NativeClassLookup
{
    /// <summary>
    /// The class of that name, or zero when none is loaded.
    /// </summary>
    public static unsafe IntPtr GetClass(string name)
    {
        fixed (byte* className = Encoding.UTF8.GetBytes(name + "\0"))
        {
            return objc_getClass(className);
        }
    }
}
