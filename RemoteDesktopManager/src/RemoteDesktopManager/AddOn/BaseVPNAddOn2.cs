using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// You must create a class which inherit from this class
    /// </summary>
    /// <seealso cref="Daldevel.RemoteDesktopManager.Business.IAddOn" />
    public abstract class BaseVPNAddOn2 : BaseVPNAddOn, IVPNAddOn2
    {
        /// <summary>
        /// Reports the version of the assembly of the concrete add-on type, not of this base
        /// assembly.
        /// </summary>
        public override string AddOnVersion
        {
            get
            {
                return this.GetType().Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Gets a boolean value indicate if the connection support Username/Password overriding
        /// This is to enable the crendential tab in the connection editor
        /// </summary>
        /// <value>
        ///   <c>true</c> if [support credentials]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool SupportCredentials
        {
            // Stays false unless overridden, so the credential tab is hidden by default.
            get { return false; }
        }

        /// <summary>
        /// Replace the domain in the paremeter list
        /// </summary>
        /// <param name="parameters">the list of parameters</param>
        /// <param name="domain">the domain</param>
        public virtual string SetDomain(string parameters, string domain)
        {
            // The default returns the parameters unchanged, so add-ons that ignore credentials
            // need no override.
            return parameters;
        }

        /// <summary>
        /// Replace the password in the paremeter list
        /// </summary>
        /// <param name="parameters">the list of parameters</param>
        /// <param name="password">the password</param>
        public virtual string SetPassword(string parameters, string password)
        {
            return parameters;
        }

        /// <summary>
        /// Replace the username in the paremeter list
        /// </summary>
        /// <param name="parameters">the list of parameters</param>
        /// <param name="userName">the user name</param>
        public virtual string SetUserName(string parameters, string userName)
        {
            return parameters;
        }
    }
}
