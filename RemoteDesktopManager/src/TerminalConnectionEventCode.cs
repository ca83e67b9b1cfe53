/*
 * Numbers terminal connection events: Unknown_Error is -1, FatalError is 0, and the rest count up
 * by one to X11Error at 13.
 */
using Daldevel.Picky;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	public enum TerminalConnectionEventCode
	{
		Unknown_Error = -1,
		FatalError = 0,
		OutOfMemoryError = 1,
		TunnelError = 2,
		ConnectionError = 3,
		ServerKeyChanged = 4,
		ServerKeyFoundOther = 5,
		ServerNotKnown = 6,
		ServerFileNotFound = 7,
		ServerError = 8,
		PasswordAuthenticationDenied = 9,
		KeyFileNotFoundOrDenied = 10,
		ChannelError = 11,
		ChannelResizeError = 12,
		X11Error = 13
	}
}
