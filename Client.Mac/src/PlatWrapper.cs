namespace System
{
	/// <summary>
	/// Named by UIService.macOS.partial.cs's `using static System.PlatWrapper;`, whose members that file does not
	/// use; declared so the import resolves.
	/// </summary>
	internal static class PlatWrapper
	{
	}
}
