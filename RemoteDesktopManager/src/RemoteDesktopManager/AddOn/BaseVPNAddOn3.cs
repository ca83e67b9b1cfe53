using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// You must create a class which inherit from this class
    /// </summary>
    /// <seealso cref="Daldevel.RemoteDesktopManager.Business.IAddOn" />
    public abstract class BaseVPNAddOn3 : BaseVPNAddOn2, IVPNAddOn3
    {
        public override string AddOnVersion
        {
            get
            {
                return this.GetType().Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Null means the add-on cannot extract a domain from the parameters.
        /// </summary>
        public virtual string GetDomain(string parameters)
        {
            return null;
        }

        /// <summary>
        /// Get the host field
        /// </summary>
        /// <param name="parameters">the list of parameters</param>
        /// <returns>the host or null</returns>
        public virtual string GetHost(string parameters)
        {
            return null;
        }

        /// <summary>
        /// Null means no password can be read from the parameters.
        /// </summary>
        public virtual string GetPassword(string parameters)
        {
            return null;
        }
        
        /// <summary>
        /// Get the username field
        /// </summary>
        /// <param name="parameters">the list of parameters</param>
        /// <returns>the user name or null</returns>
        public virtual string GetUserName(string parameters)
        {
            return null;
        }

        /// <summary>
        /// The default leaves the parameters unchanged.
        /// </summary>
        public virtual string SetHost(string parameters, string host)
        {
            return parameters;
        }
    }
}
