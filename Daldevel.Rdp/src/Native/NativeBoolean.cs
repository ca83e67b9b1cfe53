/*
 * Holds one marshaling setting: native booleans cross the boundary as a single byte (U1).
 */
namespace Daldevel.Rdp.Native;

internal static class NativeBoolean
{
	internal const System.Runtime.InteropServices.UnmanagedType BooleanType = System.Runtime.InteropServices.UnmanagedType.U1;
}
