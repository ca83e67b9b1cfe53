/*
 * Radmin color depth, connection mode and screen mode.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum RadminColor
	{
		Default,
		Color24bpp,
		Color16bpp,
		Color8bpp,
		Color4bpp,
		Color2bpp,
		Color1bpp
	}

	public enum RadminMode
	{
		/// <summary>
		/// Modes 0 to 8 are numbered explicitly; Connect follows implicitly as 9.
		/// </summary>
		FullControl = 0,
		NoInput = 1,
		Telnet = 2,
		File = 3,
		Shutdown = 4,
		Chat = 5,
		Voice = 6,
		Message = 7,
		PromptForSelection = 8,
		Connect,
	}

	public enum RadminScreenMode
	{
		Default,
		Fullscreen,
		FullscreenStretch
	}
}
