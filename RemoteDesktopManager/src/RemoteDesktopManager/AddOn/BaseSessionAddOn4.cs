using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// This new interface allow to get the Connection credentials.
    /// </summary>
    public abstract class BaseSessionAddOn4 : BaseSessionAddOn3, ISessionAddOn4
    {
		/// <summary>
        /// Called when the connection properties ask to retrieve the domain credential.
        /// </summary>	
        /// <param name="parameters">The parameters.</param>
        /// <returns>A domain string or null otherwise.</returns>
        public virtual string GetDomain(string parameters)
        {
            // Null means this add-on supplies no domain.
            return null;
        }
		
        /// <summary>
        /// Called when the connection properties ask to retrieve the password credential.
        /// </summary>	
        /// <param name="parameters">The parameters.</param>
        /// <returns>A password string or null otherwise.</returns>
        public virtual string GetPassword(string parameters)
        {
            // Null means this add-on supplies no password.
            return null;
        }
		
        /// <summary>
        /// Called when the connection properties ask to retrieve the username credential.
        /// </summary>	
        /// <param name="parameters">The parameters.</param>
        /// <returns>A username string or null otherwise.</returns>
        public virtual string GetUserName(string parameters)
        {
            // Null means this add-on supplies no username.
            return null;
        }
	}
}
