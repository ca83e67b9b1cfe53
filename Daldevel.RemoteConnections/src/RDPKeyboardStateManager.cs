using AppKit;

namespace Daldevel.RemoteConnections
{
	/// <summary>
	/// Handles the states of the caps lock, num lock and scroll lock keys.
	/// Used to tell the FreeRDP client which keys are currently pressed
	/// </summary>
	public class RDPKeyboardStateManager
	{
		/// <summary>
		/// Lock key bits in the layout the FreeRDP client expects; caps lock 4, num lock 2, scroll
		/// lock 1.
		/// </summary>
		private const short CAPS_LOCK = 4;
		private const short KANA_LOCK = 8;
		private const short NUM_LOCK = 2;
		private const short SCROLL_LOCK = 1;

		/// <summary>
		/// Shared across all connections; num lock is assumed on at start because its real state is
		/// not read.
		/// </summary>
		private static short states = NUM_LOCK;

		/// <summary>
		/// Gets whether the caps lock is on or off
		/// </summary>
		public static bool CapsLockEnabled => NSEvent.CurrentModifierFlags.HasFlag(NSEventModifierMask.AlphaShiftKeyMask);

		/// <summary>
		/// Gets the state of the keys caps lock key as bitmask
		/// </summary>
		public static short States
		{
			// Caps lock is read from the system on every access, while the other bits are only
			// toggled by key presses and can drift from the real keyboard.
			get
			{
				if (CapsLockEnabled)
				{
					states |= CAPS_LOCK;
				}
				else
				{
					states &= ~CAPS_LOCK;
				}

				return states;
			}
		}

		/// <summary>
		/// Toggles the state of the key based on the virtual key code. <see cref="VirtualKeyCode"/>
		/// </summary>
		/// <param name="keyCode"></param>
		public static void UpdateStates(VirtualKeyCode keyCode)
		{
			// Toggle scroll, number, kana lock. Caps lock is handled when the state is accessed
			switch (keyCode)
			{
				case VirtualKeyCode.NUMLOCK:
					states ^= NUM_LOCK;
					break;
				case VirtualKeyCode.KANA:
					states ^= KANA_LOCK;
					break;
				case VirtualKeyCode.SCROLL:
					states ^= SCROLL_LOCK;
					break;
			}
		}
	}
}
