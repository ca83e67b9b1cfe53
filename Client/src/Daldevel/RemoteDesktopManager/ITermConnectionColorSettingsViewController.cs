#region NamespaceDirectives

using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

#endregion

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Settings panel for terminal session colours stored on the connection model's ITerm settings.
	/// </summary>
	[Register(nameof(ITermConnectionColorSettingsViewController))]
	public class ITermConnectionColorSettingsViewController : BaseSettingsViewController
	{
		#region Construction

		public ITermConnectionColorSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, "ITermConnectionColorSettingsView", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties

		public new ITermConnectionColorSettingsView View => (ITermConnectionColorSettingsView)base.View;

		#endregion

		#region Event Handlers

		/// <summary>
		/// Overwrites every custom colour with the default scheme; values are uppercase "#RRGGBB"
		/// strings. Several entries share one value: foreground, cursor and normal white use one
		/// colour, background, selected text and normal black another, and the normal and bright
		/// red through cyan entries match pairwise, so a change to one member of such a group needs
		/// the same change in the others to keep the scheme consistent.
		/// </summary>
		[Action("btnRestoreDefaults_Click:")]
		private void btnRestoreDefaults_Click(NSObject sender)
		{
			// Foreground fcfceb
			this.ConnectionModel.ITerm.CustomColorForeground = "#FCFCEB";

			// Background 1b3543
			this.ConnectionModel.ITerm.CustomColorBackground = "#1B3543";

			// Bold ffffff
			this.ConnectionModel.ITerm.CustomColorBold = "#FFFFFF";

			// Selection 6b8eff
			this.ConnectionModel.ITerm.CustomColorSelection = "#6B8EFF";

			// Selected Text 1b3543
			this.ConnectionModel.ITerm.CustomColorSelectedText = "#1B3543";

			// Cursor fcfceb
			this.ConnectionModel.ITerm.CustomColorCursor = "#FCFCEB";

			// Cursor Text ffffff
			this.ConnectionModel.ITerm.CustomColorCursorText = "#FFFFFF";

			// Normal - Black 1b3543
			this.ConnectionModel.ITerm.CustomColorNormalBlack = "#1B3543";

			// Normal - Red e78d83
			this.ConnectionModel.ITerm.CustomColorNormalRed = "#E78D83";

			// Normal - Green 76e396
			this.ConnectionModel.ITerm.CustomColorNormalGreen = "#76E396";

			// Normal - Yellow e3e676
			this.ConnectionModel.ITerm.CustomColorNormalYellow = "#E3E676";

			// Normal - Blue 76aee3
			this.ConnectionModel.ITerm.CustomColorNormalBlue = "#76AEE3";

			// Normal - Magenta af76e3
			this.ConnectionModel.ITerm.CustomColorNormalMagenta = "#AF76E3";

			// Normal - Cyan 76e3e3
			this.ConnectionModel.ITerm.CustomColorNormalCyan = "#76E3E3";

			// Normal - White fcfceb
			this.ConnectionModel.ITerm.CustomColorNormalWhite = "#FCFCEB";

			// Bright - Black 8daebb
			this.ConnectionModel.ITerm.CustomColorBrightBlack = "#8DAEBB";

			// Bright - Red e78d83
			this.ConnectionModel.ITerm.CustomColorBrightRed = "#E78D83";

			// Bright - Green 76e396
			this.ConnectionModel.ITerm.CustomColorBrightGreen = "#76E396";

			// Bright - Yellow e3e676
			this.ConnectionModel.ITerm.CustomColorBrightYellow = "#E3E676";

			// Bright - Blue 76aee3
			this.ConnectionModel.ITerm.CustomColorBrightBlue = "#76AEE3";

			// Bright - Magenta af76e3
			this.ConnectionModel.ITerm.CustomColorBrightMagenta = "#AF76E3";

			// Bright - Cyan 76e3e3
			this.ConnectionModel.ITerm.CustomColorBrightCyan = "#76E3E3";

			// Bright - White ffffff
			this.ConnectionModel.ITerm.CustomColorBrightWhite = "#FFFFFF";
		}

		#endregion
	}
}
