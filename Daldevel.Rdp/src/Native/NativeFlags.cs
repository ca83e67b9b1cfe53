/*
 * Defines bit flags for file descriptors and file attributes; values can be combined, so Readonly
 * | Hidden is 0x3.
 */
namespace Daldevel.Rdp.Native;

[Flags]
internal enum FileDescriptorFlags : uint
{
	Attributes    = 0x00000004,
	FileSize      = 0x00000040,
	LastWriteTime = 0x00000020,
	ShowProgressUI = 0x00004000
}

[Flags]
internal enum FileDescriptorAttributes : uint
{
	Normal    = 0x00000080,
	Readonly  = 0x00000001,
	Hidden    = 0x00000002,
	System    = 0x00000004,
	Directory = 0x00000010,
	Archive   = 0x00000020
}
