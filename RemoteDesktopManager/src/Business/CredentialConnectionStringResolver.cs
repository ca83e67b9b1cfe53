/*
 * Derives a username and password from the entry's connection string, looking up each value under
 * its list of accepted parameter names.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialConnectionStringResolver(CredentialsConnection credentialsConnection) : CredentialResolver(credentialsConnection, CredentialResolveMode.OnPrompt)
	{
		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, Managers.ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
		{
			if (CredentialResolveMode == CredentialResolveMode.Never)
				return false;

			base.Execute(credConnection, owner, destination, engine, resolveParameters);

			var credConn = credConnection.Credentials;

			UserName = Managers.ConnectionStringManager.GetParamValueFromConnectionString(credConn.ConnectionString, Managers.ConnectionStringManager.UserIdParamNames);
			Password = Managers.ConnectionStringManager.GetParamValueFromConnectionString(credConn.ConnectionString, Managers.ConnectionStringManager.PasswordParamNames);

			// Returns true whenever the mode is not Never, whatever the two lookups yielded.
			return true;
		}
	}
}
