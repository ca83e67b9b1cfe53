/*
 * Standard sender-plus-args event delegate carrying OnX509CertificateValidateEventArgs to its
 * subscribers.
 */
namespace Daldevel.RemoteDesktopManager
{
	public delegate void OnX509CertificateValidateEventHandler(object sender, OnX509CertificateValidateEventArgs args);
}
