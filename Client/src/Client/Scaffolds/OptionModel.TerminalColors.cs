using System;
using System.Globalization;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// The global terminal options, and the colours of the managed SSH terminal as colour wells bind them: each
	/// colour is stored in the options as "#RRGGBB" (the form the GTK preference view writes too).
	/// </summary>
	public partial class OptionModel
	{
		/// <summary>
		/// The terminal options as the preference pages bind and observe them (the model over the stored options,
		/// which are created on first use when the stored options hold none).
		/// </summary>
		public TerminalOptionModel TerminalOption => _terminalOptionsModel ??= new TerminalOptionModel(option.Terminal ??= new TerminalOption());

		[Export("managedSSHTerminalColorCursorBackground")]
		public NSColor ManagedSSHTerminalColorCursorBackground
		{
			get => ToColor(option.SSHTerminalColorCursorBackground);
			set => SetTerminalColor("managedSSHTerminalColorCursorBackground", value?.ToHexString(), hex => option.SSHTerminalColorCursorBackground = hex);
		}
		[Export("managedSSHTerminalColorCursorForeground")]
		public NSColor ManagedSSHTerminalColorCursorForeground
		{
			get => ToColor(option.SSHTerminalColorCursorForeground);
			set => SetTerminalColor("managedSSHTerminalColorCursorForeground", value?.ToHexString(), hex => option.SSHTerminalColorCursorForeground = hex);
		}
		[Export("managedSSHTerminalColorDefaultBackground")]
		public NSColor ManagedSSHTerminalColorDefaultBackground
		{
			get => ToColor(option.SSHTerminalColorDefaultBackground);
			set => SetTerminalColor("managedSSHTerminalColorDefaultBackground", value?.ToHexString(), hex => option.SSHTerminalColorDefaultBackground = hex);
		}
		[Export("managedSSHTerminalColorDefaultForeground")]
		public NSColor ManagedSSHTerminalColorDefaultForeground
		{
			get => ToColor(option.SSHTerminalColorDefaultForeground);
			set => SetTerminalColor("managedSSHTerminalColorDefaultForeground", value?.ToHexString(), hex => option.SSHTerminalColorDefaultForeground = hex);
		}
		[Export("managedSSHTerminalColorNormalBlack")]
		public NSColor ManagedSSHTerminalColorNormalBlack
		{
			get => ToColor(option.SSHTerminalColorNormalBlack);
			set => SetTerminalColor("managedSSHTerminalColorNormalBlack", value?.ToHexString(), hex => option.SSHTerminalColorNormalBlack = hex);
		}
		[Export("managedSSHTerminalColorNormalRed")]
		public NSColor ManagedSSHTerminalColorNormalRed
		{
			get => ToColor(option.SSHTerminalColorNormalRed);
			set => SetTerminalColor("managedSSHTerminalColorNormalRed", value?.ToHexString(), hex => option.SSHTerminalColorNormalRed = hex);
		}
		[Export("managedSSHTerminalColorNormalGreen")]
		public NSColor ManagedSSHTerminalColorNormalGreen
		{
			get => ToColor(option.SSHTerminalColorNormalGreen);
			set => SetTerminalColor("managedSSHTerminalColorNormalGreen", value?.ToHexString(), hex => option.SSHTerminalColorNormalGreen = hex);
		}
		[Export("managedSSHTerminalColorNormalYellow")]
		public NSColor ManagedSSHTerminalColorNormalYellow
		{
			get => ToColor(option.SSHTerminalColorNormalYellow);
			set => SetTerminalColor("managedSSHTerminalColorNormalYellow", value?.ToHexString(), hex => option.SSHTerminalColorNormalYellow = hex);
		}
		[Export("managedSSHTerminalColorNormalBlue")]
		public NSColor ManagedSSHTerminalColorNormalBlue
		{
			get => ToColor(option.SSHTerminalColorNormalBlue);
			set => SetTerminalColor("managedSSHTerminalColorNormalBlue", value?.ToHexString(), hex => option.SSHTerminalColorNormalBlue = hex);
		}
		[Export("managedSSHTerminalColorNormalMagenta")]
		public NSColor ManagedSSHTerminalColorNormalMagenta
		{
			get => ToColor(option.SSHTerminalColorNormalMagenta);
			set => SetTerminalColor("managedSSHTerminalColorNormalMagenta", value?.ToHexString(), hex => option.SSHTerminalColorNormalMagenta = hex);
		}
		[Export("managedSSHTerminalColorNormalCyan")]
		public NSColor ManagedSSHTerminalColorNormalCyan
		{
			get => ToColor(option.SSHTerminalColorNormalCyan);
			set => SetTerminalColor("managedSSHTerminalColorNormalCyan", value?.ToHexString(), hex => option.SSHTerminalColorNormalCyan = hex);
		}
		[Export("managedSSHTerminalColorNormalWhite")]
		public NSColor ManagedSSHTerminalColorNormalWhite
		{
			get => ToColor(option.SSHTerminalColorNormalWhite);
			set => SetTerminalColor("managedSSHTerminalColorNormalWhite", value?.ToHexString(), hex => option.SSHTerminalColorNormalWhite = hex);
		}
		[Export("managedSSHTerminalColorBrightBlack")]
		public NSColor ManagedSSHTerminalColorBrightBlack
		{
			get => ToColor(option.SSHTerminalColorBrightBlack);
			set => SetTerminalColor("managedSSHTerminalColorBrightBlack", value?.ToHexString(), hex => option.SSHTerminalColorBrightBlack = hex);
		}
		[Export("managedSSHTerminalColorBrightRed")]
		public NSColor ManagedSSHTerminalColorBrightRed
		{
			get => ToColor(option.SSHTerminalColorBrightRed);
			set => SetTerminalColor("managedSSHTerminalColorBrightRed", value?.ToHexString(), hex => option.SSHTerminalColorBrightRed = hex);
		}
		[Export("managedSSHTerminalColorBrightGreen")]
		public NSColor ManagedSSHTerminalColorBrightGreen
		{
			get => ToColor(option.SSHTerminalColorBrightGreen);
			set => SetTerminalColor("managedSSHTerminalColorBrightGreen", value?.ToHexString(), hex => option.SSHTerminalColorBrightGreen = hex);
		}
		[Export("managedSSHTerminalColorBrightYellow")]
		public NSColor ManagedSSHTerminalColorBrightYellow
		{
			get => ToColor(option.SSHTerminalColorBrightYellow);
			set => SetTerminalColor("managedSSHTerminalColorBrightYellow", value?.ToHexString(), hex => option.SSHTerminalColorBrightYellow = hex);
		}
		[Export("managedSSHTerminalColorBrightBlue")]
		public NSColor ManagedSSHTerminalColorBrightBlue
		{
			get => ToColor(option.SSHTerminalColorBrightBlue);
			set => SetTerminalColor("managedSSHTerminalColorBrightBlue", value?.ToHexString(), hex => option.SSHTerminalColorBrightBlue = hex);
		}
		[Export("managedSSHTerminalColorBrightMagenta")]
		public NSColor ManagedSSHTerminalColorBrightMagenta
		{
			get => ToColor(option.SSHTerminalColorBrightMagenta);
			set => SetTerminalColor("managedSSHTerminalColorBrightMagenta", value?.ToHexString(), hex => option.SSHTerminalColorBrightMagenta = hex);
		}
		[Export("managedSSHTerminalColorBrightCyan")]
		public NSColor ManagedSSHTerminalColorBrightCyan
		{
			get => ToColor(option.SSHTerminalColorBrightCyan);
			set => SetTerminalColor("managedSSHTerminalColorBrightCyan", value?.ToHexString(), hex => option.SSHTerminalColorBrightCyan = hex);
		}
		[Export("managedSSHTerminalColorBrightWhite")]
		public NSColor ManagedSSHTerminalColorBrightWhite
		{
			get => ToColor(option.SSHTerminalColorBrightWhite);
			set => SetTerminalColor("managedSSHTerminalColorBrightWhite", value?.ToHexString(), hex => option.SSHTerminalColorBrightWhite = hex);
		}

		/// <summary>
		/// Puts back the default palette: white on black, a green cursor, and the standard ANSI colours with their
		/// bright versions.
		/// </summary>
		public void SetDefaultSSHTerminalColor()
		{
			SetTerminalColor("managedSSHTerminalColorCursorBackground", "#00FF00", hex => option.SSHTerminalColorCursorBackground = hex);
			SetTerminalColor("managedSSHTerminalColorCursorForeground", "#000000", hex => option.SSHTerminalColorCursorForeground = hex);
			SetTerminalColor("managedSSHTerminalColorDefaultBackground", "#000000", hex => option.SSHTerminalColorDefaultBackground = hex);
			SetTerminalColor("managedSSHTerminalColorDefaultForeground", "#FFFFFF", hex => option.SSHTerminalColorDefaultForeground = hex);
			SetTerminalColor("managedSSHTerminalColorNormalBlack", "#000000", hex => option.SSHTerminalColorNormalBlack = hex);
			SetTerminalColor("managedSSHTerminalColorNormalRed", "#800000", hex => option.SSHTerminalColorNormalRed = hex);
			SetTerminalColor("managedSSHTerminalColorNormalGreen", "#008000", hex => option.SSHTerminalColorNormalGreen = hex);
			SetTerminalColor("managedSSHTerminalColorNormalYellow", "#808000", hex => option.SSHTerminalColorNormalYellow = hex);
			SetTerminalColor("managedSSHTerminalColorNormalBlue", "#000080", hex => option.SSHTerminalColorNormalBlue = hex);
			SetTerminalColor("managedSSHTerminalColorNormalMagenta", "#800080", hex => option.SSHTerminalColorNormalMagenta = hex);
			SetTerminalColor("managedSSHTerminalColorNormalCyan", "#008080", hex => option.SSHTerminalColorNormalCyan = hex);
			SetTerminalColor("managedSSHTerminalColorNormalWhite", "#FFFFFF", hex => option.SSHTerminalColorNormalWhite = hex);
			SetTerminalColor("managedSSHTerminalColorBrightBlack", "#808080", hex => option.SSHTerminalColorBrightBlack = hex);
			SetTerminalColor("managedSSHTerminalColorBrightRed", "#FF0000", hex => option.SSHTerminalColorBrightRed = hex);
			SetTerminalColor("managedSSHTerminalColorBrightGreen", "#00FF00", hex => option.SSHTerminalColorBrightGreen = hex);
			SetTerminalColor("managedSSHTerminalColorBrightYellow", "#FFFF00", hex => option.SSHTerminalColorBrightYellow = hex);
			SetTerminalColor("managedSSHTerminalColorBrightBlue", "#0000FF", hex => option.SSHTerminalColorBrightBlue = hex);
			SetTerminalColor("managedSSHTerminalColorBrightMagenta", "#FF00FF", hex => option.SSHTerminalColorBrightMagenta = hex);
			SetTerminalColor("managedSSHTerminalColorBrightCyan", "#00FFFF", hex => option.SSHTerminalColorBrightCyan = hex);
			SetTerminalColor("managedSSHTerminalColorBrightWhite", "#FFFFFF", hex => option.SSHTerminalColorBrightWhite = hex);
		}

		/// <summary>
		/// A stored colour as an opaque colour; null when none (or no readable one) is stored.
		/// </summary>
		private static NSColor ToColor(string hex)
		{
			hex = hex?.TrimStart('#');
			if (hex == null || hex.Length != 6 || !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb))
			{
				return null;
			}

			return NSColor.FromCalibratedRgba(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
		}

		private void SetTerminalColor(string key, string hex, Action<string> store)
		{
			WillChangeValue(key);
			store(hex);
			DidChangeValue(key);
		}
	}
}
