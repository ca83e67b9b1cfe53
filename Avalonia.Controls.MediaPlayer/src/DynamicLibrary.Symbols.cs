using System.Text;

internal static partial class DynamicLibrary
{
    /// <summary>
    /// dlopen; zero when the library can't be loaded.
    /// </summary>
    public static unsafe nint OpenLibrary(string library, int mode)
    {
        fixed (byte* path = Encoding.UTF8.GetBytes(library + "\0"))
        {
            return Dlopen(path, mode);
        }
    }

    /// <summary>
    /// The address of the symbol, or zero when the library has none.
    /// </summary>
    public static unsafe nint LookupSymbol(nint handle, string symbol)
    {
        if (handle == nint.Zero)
            return nint.Zero;

        fixed (byte* name = Encoding.UTF8.GetBytes(symbol + "\0"))
        {
            return Dlsym(handle, name);
        }
    }
}
