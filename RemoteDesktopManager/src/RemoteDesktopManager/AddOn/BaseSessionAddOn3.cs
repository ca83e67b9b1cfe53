/*
 * Third add-on base layer with defaults for the ISessionAddOn3 members. Capability flags report
 * false or Off, and list properties return new empty arrays rather than null. The credential
 * setters hand back the parameters string unchanged. The session-aware ConnectExternal and
 * CreateEmbeddedFrame overloads ignore the session and forward to the older parameter-only
 * overloads. A subclass therefore only needs to override what it actually supports.
 */
using System;
using System.Collections.Generic;

namespace RemoteDesktopManager.AddOn
{
    public abstract class BaseSessionAddOn3 : BaseSessionAddOn2, ISessionAddOn3
    {
        protected BaseSessionAddOn3()
        { }

        public override string AddOnVersion
        {
            get
            {
                return this.GetType().Assembly.GetName().Version.ToString();
            }
        }

        public virtual string[] Keywords
        {
            get
            {
                // Each call allocates an empty array, so callers can enumerate the result without
                // a null check.
                return new string[0];
            }
        }

        public virtual IOpenedProcessAction[] OpenedProcessActions
        {
            get
            {
                return new IOpenedProcessAction[0];
            }
        }

        public virtual ISessionAction[] SessionActions
        {
            get
            {
                return new ISessionAction[0];
            }
        }

        public virtual bool SupportBatchEdit
        {
            get
            {
                return false;
            }
        }

        public virtual bool SupportCredentialRepository
        {
            get
            {
                return false;
            }
        }

        public virtual bool SupportCredentials
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike its neighbours this property is not virtual, so subclasses cannot override it.
        /// </summary>
        public ConnectionLogCloseMode SupportLogCloseEmbedded { 
            get {
                return ConnectionLogCloseMode.Off;
            }
        }

        public virtual ConnectionLogCloseMode SupportLogCloseExternal { 
            get {
                return ConnectionLogCloseMode.Off;
            }
        }

        public virtual bool SupportReconnect { get {return false;} }

        public virtual bool CanClose(IEmbeddedSessionUserControl userControl)
        {
            return true;
        }

        public virtual ExternalConnectionAddOnResult ConnectExternal(string parameters, ISession2 session)
        {
            // Wraps the Process returned by the parameter-only overload, and the wrapper gets a
            // fresh ResultID on every call.
            return new ExternalConnectionAddOnResult(this.ConnectExternal(parameters));
        }

        public virtual IEmbeddedSessionUserControl CreateEmbeddedFrame(string parameters, ISession2 session)
        {
            return this.CreateEmbeddedFrame(parameters);
        }

        public virtual KeyValuePair<string, string>[] GetParameterDetails(string parameters)
        {
            return new KeyValuePair<string, string>[0];
        }

        /// <summary>
        /// The three setters return the parameters unchanged, so the supplied value is dropped
        /// unless a subclass overrides them.
        /// </summary>
        public virtual string SetDomain(string parameters, string domain)
        {
            return parameters;
        }

        public virtual string SetPassword(string parameters, string password)
        {
            return parameters;
        }

        public virtual string SetUserName(string parameters, string userName)
        {
            return parameters;
        }
    }
}
