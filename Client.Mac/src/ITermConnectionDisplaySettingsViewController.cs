using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The iTerm editor's Display tab: the fonts, the cursor, the transparency and the scrollback.
	/// </summary>
	public class ITermConnectionDisplaySettingsViewController : ITermConnectionSettingsPageViewController
	{
		NSTextField fontName;
		NSTextField fontSize;

		public ITermConnectionDisplaySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor)
		{
		}

		protected override void AddRows()
		{
			fontName = Text(nameof(ITermConnection.FontName), () => ITerm.FontName, v => ITerm.FontName = v);
			fontSize = Number(nameof(ITermConnection.FontSize), () => ITerm.FontSize, v => ITerm.FontSize = v);
			Check(nameof(ITermConnection.FontAntiAliased), () => ITerm.FontAntiAliased, v => ITerm.FontAntiAliased = v);
			Text(nameof(ITermConnection.NonAsciiFontName), () => ITerm.NonAsciiFontName, v => ITerm.NonAsciiFontName = v);
			Number(nameof(ITermConnection.NonAsciiFontSize), () => ITerm.NonAsciiFontSize, v => ITerm.NonAsciiFontSize = v);
			Check(nameof(ITermConnection.NonAsciiFontAntiAliased), () => ITerm.NonAsciiFontAntiAliased, v => ITerm.NonAsciiFontAntiAliased = v);
			Choice(nameof(ITermConnection.CursorType), () => ITerm.CursorType, v => ITerm.CursorType = v);
			Check(nameof(ITermConnection.BlinkCursor), () => ITerm.BlinkCursor, v => ITerm.BlinkCursor = v);
			Check(nameof(ITermConnection.SmartCursorColor), () => ITerm.SmartCursorColor, v => ITerm.SmartCursorColor = v);
			Number(nameof(ITermConnection.BackgroundTransparency), () => ITerm.BackgroundTransparency, v => ITerm.BackgroundTransparency = v);
			Number(nameof(ITermConnection.ScrollbackLines), () => ITerm.ScrollbackLines, v => ITerm.ScrollbackLines = v);
			Check(nameof(ITermConnection.UnlimitedScrollback), () => ITerm.UnlimitedScrollback, v => ITerm.UnlimitedScrollback = v);
		}

		/// <summary>
		/// The font panel's choice, passed on by the editor while this tab shows, fills the font fields (saved on OK).
		/// </summary>
		[Export("changeFont:")]
		public void ChangeFont(NSObject fontPanel)
		{
			var current = NSFont.FromFontName(fontName.StringValue, fontSize.IntValue) ?? NSFont.UserFixedPitchFontOfSize(fontSize.IntValue);
			var font = NSFontManager.SharedFontManager.ConvertFont(current);
			fontName.StringValue = font.FontName;
			fontSize.IntValue = (int)font.PointSize;
		}
	}
}
