using AppKit;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	public partial class SyntaxHighlightingItemModel
	{
		/// <summary>
		/// The colour a palette entry is drawn in: the eight terminal colours; no colour, transparent and a custom
		/// RGB (whose text the rule lists show instead) draw as clear.
		/// </summary>
		private static NSColor ToNSColor(TerminalSyntaxHighlightingColorValue value)
		{
			switch (value)
			{
				case TerminalSyntaxHighlightingColorValue.Black: return NSColor.Black;
				case TerminalSyntaxHighlightingColorValue.Red: return NSColor.Red;
				case TerminalSyntaxHighlightingColorValue.Green: return NSColor.Green;
				case TerminalSyntaxHighlightingColorValue.Yellow: return NSColor.Yellow;
				case TerminalSyntaxHighlightingColorValue.Blue: return NSColor.Blue;
				case TerminalSyntaxHighlightingColorValue.Magenta: return NSColor.FromRgb(1, 0, 1);
				case TerminalSyntaxHighlightingColorValue.Cyan: return NSColor.FromRgb(0, 1, 1);
				case TerminalSyntaxHighlightingColorValue.White: return NSColor.White;
				default: return NSColor.Clear;
			}
		}
	}
}
