using AppKit;
using Daldevel.RemoteDesktopManager.Business.Options;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// A mapped shortcut (a local key combination sent to the remote session as another) as the
	/// editors bind it: the key codes, and each side's modifier mask (NSEvent modifier flags) also as
	/// one flag per modifier key.
	/// </summary>
	public class MappedShortcutModel : NSObject
	{
		public MappedShortcutModel(MappedShortcut mappedShortcut)
		{
			MappedShortcut = mappedShortcut;
		}

		public MappedShortcut MappedShortcut { get; }

		[Export("Enabled")]
		public bool Enabled
		{
			get => MappedShortcut.Enabled;
			set => Set("Enabled", () => MappedShortcut.Enabled = value);
		}

		[Export("LocalKeyCode")]
		public int LocalKeyCode
		{
			get => MappedShortcut.LocalKeyCode;
			set => Set("LocalKeyCode", () => MappedShortcut.LocalKeyCode = value);
		}

		[Export("LocalMasks")]
		public uint LocalMasks
		{
			get => MappedShortcut.LocalMasks;
			set => Set("LocalMasks", () => MappedShortcut.LocalMasks = value);
		}

		[Export("RemoteKeyCode")]
		public int RemoteKeyCode
		{
			get => MappedShortcut.RemoteKeyCode;
			set => Set("RemoteKeyCode", () => MappedShortcut.RemoteKeyCode = value);
		}

		[Export("RemoteMasks")]
		public uint RemoteMasks
		{
			get => MappedShortcut.RemoteMasks;
			set => Set("RemoteMasks", () => MappedShortcut.RemoteMasks = value);
		}

		public bool LocalShiftDown { get => Has(LocalMasks, NSEventModifierMask.ShiftKeyMask); set => LocalMasks = With(LocalMasks, NSEventModifierMask.ShiftKeyMask, value); }

		public bool LocalControlDown { get => Has(LocalMasks, NSEventModifierMask.ControlKeyMask); set => LocalMasks = With(LocalMasks, NSEventModifierMask.ControlKeyMask, value); }

		public bool LocalAlternateDown { get => Has(LocalMasks, NSEventModifierMask.AlternateKeyMask); set => LocalMasks = With(LocalMasks, NSEventModifierMask.AlternateKeyMask, value); }

		public bool LocalCommandDown { get => Has(LocalMasks, NSEventModifierMask.CommandKeyMask); set => LocalMasks = With(LocalMasks, NSEventModifierMask.CommandKeyMask, value); }

		public bool RemoteShiftDown { get => Has(RemoteMasks, NSEventModifierMask.ShiftKeyMask); set => RemoteMasks = With(RemoteMasks, NSEventModifierMask.ShiftKeyMask, value); }

		public bool RemoteControlDown { get => Has(RemoteMasks, NSEventModifierMask.ControlKeyMask); set => RemoteMasks = With(RemoteMasks, NSEventModifierMask.ControlKeyMask, value); }

		public bool RemoteAlternateDown { get => Has(RemoteMasks, NSEventModifierMask.AlternateKeyMask); set => RemoteMasks = With(RemoteMasks, NSEventModifierMask.AlternateKeyMask, value); }

		public bool RemoteCommandDown { get => Has(RemoteMasks, NSEventModifierMask.CommandKeyMask); set => RemoteMasks = With(RemoteMasks, NSEventModifierMask.CommandKeyMask, value); }

		private static bool Has(uint masks, NSEventModifierMask modifier) => (masks & (uint)modifier) != 0;

		private static uint With(uint masks, NSEventModifierMask modifier, bool down) => down ? masks | (uint)modifier : masks & ~(uint)modifier;

		private void Set(string key, System.Action change)
		{
			WillChangeValue(key);
			change();
			DidChangeValue(key);
		}
	}
}
