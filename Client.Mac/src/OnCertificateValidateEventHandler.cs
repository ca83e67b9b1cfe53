/*
 * Standard sender-plus-args event delegate carrying OnCertificateValidateEventArgs to its
 * subscribers.
 */
namespace Daldevel.RemoteDesktopManager
{
	public delegate void OnCertificateValidateEventHandler(object sender, OnCertificateValidateEventArgs args);
}
