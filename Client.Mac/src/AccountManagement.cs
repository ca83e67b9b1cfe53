// The namespace SshShellConnector imports; no part holds a type in it, and the connector uses none.
namespace Daldevel.RemoteDesktopManager.Business.AccountManagement
{
}
