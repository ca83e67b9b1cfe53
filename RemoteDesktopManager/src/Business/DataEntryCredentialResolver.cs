/*
 * Resolver that answers only for owners of type DataEntry, copying the user name, domain and
 * password from the owner's data entry, plus the associated email and UPN from its meta
 * information.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryCredentialResolver : CredentialResolver
    {
        /// <summary>
        /// The resolve mode is fixed to Strict and cannot be chosen by callers.
        /// </summary>
        public DataEntryCredentialResolver(CredentialsConnection credentialsConnection) :
            base(credentialsConnection, CredentialResolveMode.Strict)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            // A null owner or a non-DataEntry owner returns false before the base call or any
            // analytics event.
            if (owner == null || owner.ConnectionType != ConnectionType.DataEntry)
            {
                return false;
            }

            // The base call comes first, so the assignments below take precedence over any values
            // it sets on these properties.
            base.Execute(credConnection, owner, destination, engine, resolveParameters);
            AnalyticsManager.AddCredentialConnectionEvent("DataEntry-Mode");

            UserName = owner.DataEntry.UserName;
            Domain = owner.DataEntry.Domain;
            Password = owner.DataEntry.Password;

            AssociatedEmail = owner.MetaInformation.AssociatedEmail;
            UPN = owner.MetaInformation.UPN;

            return true;
        }
    }
}
