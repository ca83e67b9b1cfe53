/*
 * Each predicate checks whether an EnumValueModel's Value equals the like-named TerminalConnection
 * setting, cast to int.
 */
using Foundation;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.DotNet;

namespace Client.Scaffolds
{
	public partial class TerminalConnectionModel : NSObject
	{
		/// <summary>
		/// Matches by underlying number only: every entry carrying that number returns true, and if
		/// no entry does, all return false.
		/// </summary>
		bool X11ProtocolPredicate(EnumValueModel m) => m.Value == (int) TerminalConnection.X11Protocol;

		bool AutoWrapPredicate(EnumValueModel m) => m.Value == (int)TerminalConnection.AutoWrap;

		bool BackspaceKeyModePredicate(EnumValueModel m) => m.Value == (int)TerminalConnection.BackspaceKeyMode;

		bool CursorKeyModePredicate(EnumValueModel m) => m.Value == (int)TerminalConnection.CursorKeyMode;

		bool DisableKeypadModePredicate(EnumValueModel m) => m.Value == (int)TerminalConnection.DisableKeypadMode;

		/// <summary>
		/// The cast compares the enum's numeric value, so EnumValueModel entries must use the same
		/// numbering as the setting's enum to match.
		/// </summary>
		bool EncodingPredicate(EnumValueModel m) => m.Value == (int)TerminalConnection.Encoding;

		bool FontModePredicate(EnumValueModel m) => m.Value == (int)TerminalConnection.FontMode;

		bool FunctionKeysModePredicate(EnumValueModel m) => m.Value == (int)TerminalConnection.FunctionKeysMode;

		bool HomeEndKeyModePredicate(EnumValueModel m) => m.Value == (int)TerminalConnection.HomeEndKeyMode;

		bool KeypadModePredicate(EnumValueModel m) => m.Value == (int)TerminalConnection.KeypadMode;

		bool LocalEchoPredicate(EnumValueModel m) => m.Value == (int)TerminalConnection.LocalEcho;
	}
}
