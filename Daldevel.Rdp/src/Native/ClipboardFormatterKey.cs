namespace Daldevel.Rdp.Native;

/// <summary>
/// A pair of clipboard format ids: the format data comes in, and the one it is handed on as.
/// The default pair (None to None) stands for no pair.
/// </summary>
internal readonly record struct ClipboardFormatterKey(uint From, uint To);
