/*
 * Outcome of an SSH authentication prompt: cancellation flag plus Rebex request items.
 */
using Rebex.Net;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IPromptAuthenticationRequestResult
	{
        bool Cancel { get; }
        SshAuthenticationRequestItemCollection Items { get; }
    }
}
