/*
 * Holds the settings of a host connection entry: address, credentials, double-click behaviour, VPN
 * mode and the templates it can launch, in a shape suited to XML serialization. The password is
 * kept only in encrypted form in SafePassword, which is what gets serialized. Password encrypts on
 * set and decrypts on get, using a per-class salt. The policy overrides blank the credentials
 * after the base class has run, the _set overrides update domain, password or user name only when
 * the requested type is Host, and Clone gives the copy its own template list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Daldevel.Utils;
using System.Xml.Serialization;
namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class HostConnection:BaseConnection
    {

        /// <summary>
        /// Starting every string at empty matches their [DefaultValue("")], so XmlSerializer leaves
        /// untouched members out of the output. Guid.Empty makes SubConnectionToLaunchSpecified
        /// false.
        /// </summary>
        public HostConnection()
        {
            Host = string.Empty;
            IP = string.Empty;
            Password = string.Empty;
            Domain = string.Empty;
            UserName = string.Empty;
            this.SubConnectionToLaunch = Guid.Empty;
        }

        [DefaultValue("")]
        public string DefaultTemplateID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue(DoubleClickActions.SelectTemplate)]
        public DoubleClickActions DoubleClickAction { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue("")]
        public string IP { get; set; }

        /// <summary>
        /// This property is not serialized itself; it reads and writes SafePassword. An empty
        /// SafePassword gives an empty string without calling DecryptBasic, and assigning null or
        /// empty stores an empty SafePassword instead of an encrypted value.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword)){ return string.Empty; };
                return Managers.EncryptionManager.DecryptBasic(SafePassword, salt());
            }
            set
            {
                if (string.IsNullOrEmpty(value)) { SafePassword = string.Empty; return; }
                SafePassword = Managers.EncryptionManager.EncryptBasic(value, salt());
            }
        }

        [DefaultValue(false)]
        public bool PromptForHost { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        public Guid SubConnectionToLaunch{get;set;}
        /// <summary>
        /// XmlSerializer checks this flag to decide whether SubConnectionToLaunch is written, so
        /// Guid.Empty is left out. The setter ignores its value, so deserialization cannot change
        /// the flag.
        /// </summary>
        [XmlIgnore()]
        public bool SubConnectionToLaunchSpecified
        {
            get {return SubConnectionToLaunch!=Guid.Empty;}
            set { }
        }
        
        private List<Guid> templateIdList = new List<Guid>();
        /// <summary>
        /// The getter returns a new array from ToArray, so changing that array does not touch
        /// templateIdList. The setter clears first, so assigning a value that
        /// ArrayUtils.IsNullOrEmpty reports as empty leaves no templates.
        /// </summary>
        public Guid[] TemplateIDList
        {
            get { return templateIdList.ToArray(); }
            set 
            { 
                templateIdList.Clear();
                if (ArrayUtils.IsNullOrEmpty(value)) { return; }
                templateIdList.AddRange(value);
            }
        }
        
        /// <summary>
        /// This follows the same pattern as SubConnectionToLaunchSpecified: an empty template list
        /// is not written to XML.
        /// </summary>
        [XmlIgnore()]
        public bool TemplateIDListSpecified
        {
            get { return templateIdList.Count > 0; }
            set {}
        }

        [DefaultValue("")]
        public string UserName { get; set; }

        [DefaultValue(false)]
        public bool UseTemplateCredentials { get; set; }

        [DefaultValue(false)]
        public bool UseTemplateHost { get; set; }

        [DefaultValue(false)]
        public bool UseTemplateInformation { get; set; }

        [DefaultValue(VPNOpenMode.Always)]
        public VPNOpenMode VPNOpenMode { get; set; }

        /// <summary>
        /// The base clearing runs first, then UserName and Domain are blanked. The password is left
        /// to ClearPasswordOnPolicy.
        /// </summary>
        public override void ClearUserNameOnPolicy()
        {
            base.ClearUserNameOnPolicy();
            UserName = string.Empty;
            Domain = string.Empty;
        }

        public override void ClearPasswordOnPolicy()
        {
            base.ClearPasswordOnPolicy();
            Password = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone alone would leave both objects sharing templateIdList, so the copy
        /// receives a fresh list. Any other reference fields stay shared.
        /// </summary>
        public HostConnection Clone()
        {
            HostConnection clone = MemberwiseClone() as HostConnection;
            if (clone != null)
                clone.templateIdList = _cloneTemplateIdList();
            return clone;
        }

        /// <summary>
        /// The result depends only on type and domain: it returns false for any type other than
        /// Host or for a null domain; otherwise it replaces Domain and returns true. An empty
        /// string is accepted and clears the field.
        /// </summary>
        protected internal override bool _setDomain(Connection connection, ConnectionType type, string password, string domain)
        {
            if (type != ConnectionType.Host || domain == null)
                return false;
            Domain = domain;
            return true;
        }

        /// <summary>
        /// This follows the same rule as _setDomain. The new value goes through the Password
        /// setter, so it is stored encrypted.
        /// </summary>
        protected internal override bool _setPassword(Connection connection, ConnectionType type, string password, string newPassword)
        {
            if (type != ConnectionType.Host || newPassword == null)
                return false;
            Password = newPassword;
            return true;
        }

        protected internal override bool _setUserName(Connection connection, ConnectionType type, string password, string userName)
        {
            if (type != ConnectionType.Host || userName == null)
                return false;
            UserName = userName;
            return true;
        }

        /// <summary>
        /// This is the salt source for Password; reads and writes both pass salt(), so they use the
        /// same value.
        /// </summary>
        private static readonly System.Security.SecureString _p22 = StringUtils.ToSecureString("22");

        private static string salt() { return StringUtils.UnSecureStringToString(_p22); }

        /// <summary>
        /// Guid is a value type, so copying each element gives a list that is independent of the
        /// original.
        /// </summary>
        private List<Guid> _cloneTemplateIdList()
        {
            List<Guid> retval = new List<Guid>();
            foreach (Guid templateGuid in templateIdList)
            {
                retval.Add(templateGuid);
            }
            return retval;
        }
    }
}
