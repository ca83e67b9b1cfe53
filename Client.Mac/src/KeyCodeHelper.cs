using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Names of the Mac keyboard's virtual key codes (the US layout's codes, as key events report
	/// them): the Mac way, with the modifier and arrow glyphs, and the Windows way, with key names.
	/// A code no table holds is shown as its number; -1 (no key) as nothing.
	/// </summary>
	public static class KeyCodeHelper
	{
		/// <summary>
		/// The keys that type a character, the same both ways.
		/// </summary>
		private static readonly Dictionary<int, string> CharacterKeyCodeRepresentations = new Dictionary<int, string>
		{
			{ 0x00, "A" }, { 0x01, "S" }, { 0x02, "D" }, { 0x03, "F" }, { 0x04, "H" }, { 0x05, "G" }, { 0x06, "Z" }, { 0x07, "X" },
			{ 0x08, "C" }, { 0x09, "V" }, { 0x0A, "§" }, { 0x0B, "B" }, { 0x0C, "Q" }, { 0x0D, "W" }, { 0x0E, "E" }, { 0x0F, "R" },
			{ 0x10, "Y" }, { 0x11, "T" }, { 0x12, "1" }, { 0x13, "2" }, { 0x14, "3" }, { 0x15, "4" }, { 0x16, "6" }, { 0x17, "5" },
			{ 0x18, "=" }, { 0x19, "9" }, { 0x1A, "7" }, { 0x1B, "-" }, { 0x1C, "8" }, { 0x1D, "0" }, { 0x1E, "]" }, { 0x1F, "O" },
			{ 0x20, "U" }, { 0x21, "[" }, { 0x22, "I" }, { 0x23, "P" }, { 0x25, "L" }, { 0x26, "J" }, { 0x27, "'" }, { 0x28, "K" },
			{ 0x29, ";" }, { 0x2A, "\\" }, { 0x2B, "," }, { 0x2C, "/" }, { 0x2D, "N" }, { 0x2E, "M" }, { 0x2F, "." }, { 0x32, "`" },
			{ 0x41, "Num ." }, { 0x43, "Num *" }, { 0x45, "Num +" }, { 0x4B, "Num /" }, { 0x4E, "Num -" }, { 0x51, "Num =" },
			{ 0x52, "Num 0" }, { 0x53, "Num 1" }, { 0x54, "Num 2" }, { 0x55, "Num 3" }, { 0x56, "Num 4" }, { 0x57, "Num 5" },
			{ 0x58, "Num 6" }, { 0x59, "Num 7" }, { 0x5B, "Num 8" }, { 0x5C, "Num 9" },
		};

		/// <summary>
		/// The other keys, named the Windows way.
		/// </summary>
		public static readonly Dictionary<int, string> WindowsSpecialKeyCodeRepresentations = new Dictionary<int, string>
		{
			{ 0x24, "Enter" }, { 0x30, "Tab" }, { 0x31, "Space" }, { 0x33, "Backspace" }, { 0x35, "Esc" }, { 0x37, "Win" },
			{ 0x38, "Shift" }, { 0x39, "Caps Lock" }, { 0x3A, "Alt" }, { 0x3B, "Ctrl" }, { 0x3C, "Right Shift" }, { 0x3D, "Right Alt" },
			{ 0x3E, "Right Ctrl" }, { 0x3F, "Fn" }, { 0x47, "Num Lock" }, { 0x4C, "Num Enter" }, { 0x72, "Insert" }, { 0x73, "Home" },
			{ 0x74, "Page Up" }, { 0x75, "Delete" }, { 0x77, "End" }, { 0x79, "Page Down" }, { 0x7B, "Left" }, { 0x7C, "Right" },
			{ 0x7D, "Down" }, { 0x7E, "Up" },
			{ 0x7A, "F1" }, { 0x78, "F2" }, { 0x63, "F3" }, { 0x76, "F4" }, { 0x60, "F5" }, { 0x61, "F6" }, { 0x62, "F7" },
			{ 0x64, "F8" }, { 0x65, "F9" }, { 0x6D, "F10" }, { 0x67, "F11" }, { 0x6F, "F12" }, { 0x69, "F13" }, { 0x6B, "F14" },
			{ 0x71, "F15" }, { 0x6A, "F16" }, { 0x40, "F17" }, { 0x4F, "F18" }, { 0x50, "F19" }, { 0x5A, "F20" },
		};

		/// <summary>
		/// The other keys the Mac way: glyphs where the Mac keyboard prints one, else the Windows name.
		/// </summary>
		private static readonly Dictionary<int, string> MacSpecialKeyCodeRepresentations = WindowsSpecialKeyCodeRepresentations
			.ToDictionary(pair => pair.Key, pair => pair.Value);

		static KeyCodeHelper()
		{
			foreach (var pair in new Dictionary<int, string>
			{
				{ 0x24, "↩" }, { 0x30, "⇥" }, { 0x31, "Space" }, { 0x33, "⌫" }, { 0x35, "⎋" }, { 0x37, "⌘" }, { 0x38, "⇧" },
				{ 0x39, "⇪" }, { 0x3A, "⌥" }, { 0x3B, "⌃" }, { 0x3C, "⇧" }, { 0x3D, "⌥" }, { 0x3E, "⌃" }, { 0x3F, "fn" },
				{ 0x47, "⌧" }, { 0x4C, "⌤" }, { 0x72, "Help" }, { 0x73, "↖" }, { 0x74, "⇞" }, { 0x75, "⌦" }, { 0x77, "↘" },
				{ 0x79, "⇟" }, { 0x7B, "←" }, { 0x7C, "→" }, { 0x7D, "↓" }, { 0x7E, "↑" },
			})
			{
				MacSpecialKeyCodeRepresentations[pair.Key] = pair.Value;
			}
		}

		public static string GetMacKeyCodeRepresentation(int keyCode)
		{
			return GetRepresentation(keyCode, MacSpecialKeyCodeRepresentations);
		}

		public static string GetWindowsKeyCodeRepresentation(int keyCode)
		{
			return GetRepresentation(keyCode, WindowsSpecialKeyCodeRepresentations);
		}

		private static string GetRepresentation(int keyCode, Dictionary<int, string> specialKeys)
		{
			if (keyCode < 0)
			{
				return string.Empty;
			}

			return CharacterKeyCodeRepresentations.TryGetValue(keyCode, out var character) ? character
				: specialKeys.TryGetValue(keyCode, out var special) ? special
				: keyCode.ToString();
		}
	}
}
