using AppKit;

namespace Client
{
	/// <summary>
	/// X key symbols for the characters a macOS key event carries, read by the VNC view one 128-character page of
	/// Unicode at a time; written from its caller. Latin-1 (pages 0x00 and 0x80) maps to itself, with the control
	/// characters the keyboard types (Return, Tab, Escape, the delete key) as their function keysyms; the keypad page
	/// (0xF600, the view's shift of keypad characters) and AppKit's function-key page (0xF700) map to the X keypad and
	/// function keysyms. The other pages hold no entry: the view then sends the Unicode keysym (0x01000000 + the
	/// character), which X servers take for every character.
	/// </summary>
	public static class KeyConversionHelper
	{
		static readonly uint[] page0 = CreatePage0();
		static readonly uint[] pagef6 = CreatePagef6();
		static readonly uint[] pagef7 = CreatePagef7();
		static readonly uint[] empty = new uint[128];

		/// <summary>
		/// The key symbol of the key itself (its character without modifiers), or 0 when it carries no character.
		/// </summary>
		public static uint GetAsciiKey(NSEvent theEvent)
		{
			string characters = theEvent.CharactersIgnoringModifiers;

			if (string.IsNullOrEmpty(characters))
				return 0;

			char c = characters[0];

			if (c < 0x100)
				return page0[c];

			if ((c & 0xFF80) == 0xF700)
				return pagef7[c & 0x7F];

			return c;
		}

		public static uint[] GetPage0() => page0;

		public static uint[] GetPage1() => empty;

		public static uint[] GetPage3() => empty;

		public static uint[] GetPage4() => empty;

		public static uint[] GetPage5() => empty;

		public static uint[] GetPage6() => empty;

		public static uint[] GetPagee() => empty;

		public static uint[] GetPage30() => empty;

		public static uint[] GetPagef6() => pagef6;

		public static uint[] GetPagef7() => pagef7;

		static uint[] CreatePage0()
		{
			var page = new uint[256];

			for (uint c = 0x20; c < 0x7F; c++)
				page[c] = c;

			for (uint c = 0xA0; c < 0x100; c++)
				page[c] = c;

			page[0x03] = 0xFF8D; // Enter: KP_Enter
			page[0x08] = 0xFF08; // BackSpace
			page[0x09] = 0xFF09; // Tab
			page[0x0D] = 0xFF0D; // Return
			page[0x19] = 0xFF09; // back tab: Tab
			page[0x1B] = 0xFF1B; // Escape
			page[0x7F] = 0xFF08; // the delete key: BackSpace
			return page;
		}

		static uint[] CreatePagef6()
		{
			var page = new uint[64];

			page[0x03] = 0xFF8D; // KP_Enter
			page[0x0D] = 0xFF8D;
			page['*'] = 0xFFAA;
			page['+'] = 0xFFAB;
			page[','] = 0xFFAC;
			page['-'] = 0xFFAD;
			page['.'] = 0xFFAE;
			page['/'] = 0xFFAF;
			page['='] = 0xFFBD;

			for (uint c = '0'; c <= '9'; c++)
				page[c] = 0xFFB0 + c - '0';

			return page;
		}

		static uint[] CreatePagef7()
		{
			var page = new uint[128];

			page[0x00] = 0xFF52; // Up
			page[0x01] = 0xFF54; // Down
			page[0x02] = 0xFF51; // Left
			page[0x03] = 0xFF53; // Right

			for (uint f = 0; f < 35; f++)
				page[0x04 + f] = 0xFFBE + f; // F1 to F35

			page[0x27] = 0xFF63; // Insert
			page[0x28] = 0xFFFF; // Delete
			page[0x29] = 0xFF50; // Home
			page[0x2A] = 0xFF58; // Begin
			page[0x2B] = 0xFF57; // End
			page[0x2C] = 0xFF55; // Prior
			page[0x2D] = 0xFF56; // Next
			page[0x2E] = 0xFF61; // Print
			page[0x2F] = 0xFF14; // Scroll_Lock
			page[0x30] = 0xFF13; // Pause
			page[0x31] = 0xFF15; // Sys_Req
			page[0x32] = 0xFF6B; // Break
			page[0x34] = 0xFF69; // Cancel
			page[0x35] = 0xFF67; // Menu
			page[0x38] = 0xFF61; // Print
			page[0x39] = 0xFF0B; // Clear
			page[0x46] = 0xFF6A; // Help
			page[0x47] = 0xFF7E; // Mode_switch
			return page;
		}
	}
}
