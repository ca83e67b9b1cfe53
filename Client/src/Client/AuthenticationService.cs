/*
 * Verifies a user name and password against the local Open Directory node and returns the
 * directory's verdict. Errors from either the node lookup or the credential check are logged
 * silently instead of being thrown.
 */
using OpenDirectory;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Client
{
	public class AuthenticationService : IAuthenticationService
	{
		public AuthenticationService()
		{
		}

		public string ServiceName
		{
			get
			{
				return "AuthenticationService";
			}
		}

		public bool AuthenticateUser(string user, string password)
		{
			Foundation.NSError error;
			ODNode node = ODNode.GetNode(ODSession.DefaultSession, ODNodeType.kODNodeTypeLocalNodes, out error);
			if (error != null)
			{
				LogManager.LogSilentError(error.LocalizedDescription + "\t" + error.LocalizedFailureReason, true);
			}

			// An error alone does not end the check; only a missing node returns false.
			if (node == null)
			{
				return false;
			}
			
			var status = node.SetCredentialsWithRecordType(OpenDirectoryConstants.kODRecordTypeUsers, user.ToNSString(), password.ToNSString(), out error);

			if (error != null)
			{
				LogManager.LogSilentError(error.LocalizedDescription + "\t" + error.LocalizedFailureReason, true);
			}

			return status;
		}
	}
}
