using AppKit;

namespace Client
{
	/// <summary>
	/// Menu key equivalents for the function keys, as AppKit spells them: the key's NSFunctionKey code as a one-character string.
	/// </summary>
	public static class NSStringExtensions
	{
		public static readonly string F5 = ((char)NSFunctionKey.F5).ToString();
	}
}
