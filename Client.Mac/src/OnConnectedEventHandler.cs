/*
 * Standard sender-plus-args event delegate carrying OnConnectedEventArgs to its subscribers.
 */
namespace Daldevel.RemoteDesktopManager
{
	public delegate void OnConnectedEventHandler(object sender, OnConnectedEventArgs args);
}
