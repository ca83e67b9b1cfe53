/*
 * Standard sender-plus-args event delegate carrying OnAuthenticateEventArgs to its subscribers.
 */
namespace Daldevel.RemoteDesktopManager
{
	public delegate void OnAuthenticateEventHandler(object sender, OnAuthenticateEventArgs args);
}
