/*
 * Holds the native library name used by this namespace's DllImport declarations.
 */
namespace Tie.Wayk
{
    public static class NativeNow
    {
        public const string LibName = "libDaldevelWayk";
    }
}
