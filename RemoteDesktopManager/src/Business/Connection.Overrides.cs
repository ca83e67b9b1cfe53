/*
 * Extends the connection with XML serialization presence flags and flat properties that read and
 * write settings stored on nested objects (RDP, VPN, VNC, Jump). It also copies selected settings
 * from a BaseConnectionOverride onto the connection and pushes credential changes down to its
 * sub-connections. OverridePropertyIfExists and the four TrySetCredentials methods each act on
 * this connection first, then walk LazySubConnections with the same arguments, so one call reaches
 * the whole tree. Child connections live in a BindingList that InitializeChildren creates once;
 * its ListChanged handler sets each added child's Parent to this connection.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager;
using RemoteDesktopManager;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class Connection : BaseConnection, ISessionDataEntry, IDisposable, ISession2, ISession
    {
        #region Property

        /// <summary>
        /// Each ...Specified property follows the XmlSerializer convention. A member is written
        /// only when its getter returns true, and here the getter asks the matching ShouldSerialize
        /// method. XmlIgnore keeps the flag itself out of the XML. The setter is empty, so the
        /// presence marker the serializer sets while reading is discarded.
        /// </summary>
        [XmlIgnore()]
        public bool ActiveDirectoryConsoleSpecified
        {
            get { return ShouldSerializeActiveDirectoryConsole(); }
            set { }
        }

        [XmlIgnore()]
        public bool AddOnSpecified
        {
            get { return ShouldSerializeAddOn(); }
            set { }
        }

        [XmlIgnore()]
        public bool AgentSpecified
        {
            get { return ShouldSerializeAgent(); }
            set { }
        }

        [XmlIgnore()]
        public bool AwsSpecified
        {
            get { return ShouldSerializeAws(); }
            set { }
        }

        [XmlIgnore()]
        public bool AzureSpecified
        {
            get { return ShouldSerializeAzure(); }
            set { }
        }

        [XmlIgnore()]
        public bool AzureStorageSpecified
        {
            get { return ShouldSerializeAzureStorage(); }
            set { }
        }

        [XmlIgnore()]
        public bool BeyondTrustPasswordSafeConsoleSpecified
        {
            get { return ShouldSerializeBeyondTrustPasswordSafeConsole(); }
            set { }
        }

        [XmlIgnore()]
        public bool BoxNetSpecified
        {
            get { return ShouldSerializeBoxNet(); }
            set { }
        }

        [XmlIgnore()]
        public bool ChildrenSpecified
        {
            // ChildrenSpecified decides whether the child list element is written at all. The
            // answer comes entirely from ShouldSerializeChildren, not from the list this class
            // keeps in children.
            get { return ShouldSerializeChildren(); }
            set { }
        }

        [XmlIgnore()]
        public bool ChromeRemoteDesktopSpecified
        {
            get { return ShouldSerializeChromeRemoteDesktop(); }
            set { }
        }

        [XmlIgnore()]
        public bool CitrixSpecified
        {
            get { return ShouldSerializeCitrix(); }
            set { }
        }

        [XmlIgnore()]
        public bool CloudBerryRemoteAssistantSpecified
        {
            get { return ShouldSerializeCloudBerryRemoteAssistant(); }
            set { }
        }

        [XmlIgnore()]
        public bool CmdSpecified
        {
            get { return ShouldSerializeCmd(); }
            set { }
        }

        [XmlIgnore()]
        public bool ControlUpSpecified
        {
            get { return ShouldSerializeControlUp(); }
            set { }
        }

        [XmlIgnore()]
        public bool CreationDateTimeSpecified
        {
            get { return ShouldSerializeCreationDateTime(); }
            set { }
        }

        [XmlIgnore()]
        public bool CredentialsSpecified
        {
            get { return ShouldSerializeCredentials(); }
            set { }
        }

        [XmlIgnore()]
        public bool CustomerSpecified
        {
            get { return ShouldSerializeCustomer(); }
            set { }
        }

        [XmlIgnore()]
        public bool CyberArkPSMSpecified
        {
            get { return ShouldSerializeCyberArkPSM(); }
            set { }
        }

        [XmlIgnore()]
        public bool DamewareSpecified
        {
            get { return ShouldSerializeDameware(); }
            set { }
        }

        [XmlIgnore()]
        public bool DataEntrySpecified
        {
            // Same pattern as the flags above. The DataEntry section is written only when
            // ShouldSerializeDataEntry reports that it should be.
            get { return ShouldSerializeDataEntry(); }
            set { }
        }

        [XmlIgnore()]
        public bool DataReportSpecified
        {
            get { return ShouldSerializeDataReport(); }
            set { }
        }

        [XmlIgnore()]
        public bool DescriptionRtfSpecified
        {
            get { return ShouldSerializeDescriptionRtf(); }
            set { }
        }

        [XmlIgnore()]
        public bool DeskRollSpecified
        {
            get { return ShouldSerializeDeskRoll(); }
            set { }
        }

        /// <summary>
        /// With DefaultValue(""), XmlSerializer leaves the element out when Domain is the empty
        /// string.
        /// </summary>
        [DefaultValue("")]
        public string Domain
        {
            // Reads come only from RDP.Domain. The setter below also stores the value in
            // migrationDomain, which reads never consult.
            get { return RDP.Domain; }
            set
            {
                // migrationDomain is written before RDP.Domain, so both hold the same value after
                // every set, including each set made during deserialization.
                migrationDomain = value;
                RDP.Domain = value;
            }
        }

        /// <summary>
        /// JumpConnectionID holds no state of its own. It reads and writes Jump.ConnectionID on the
        /// shared Jump object.
        /// </summary>
        public Guid JumpConnectionID
        {
            get { return Jump.ConnectionID; }
            set { Jump.ConnectionID = value; }
        }

        /// <summary>
        /// The XML element for this property is named Jump, not JumpType.
        /// </summary>
        [XmlElement("Jump")]
        [DefaultValue(JumpType.Default)]
        public JumpType JumpType
        {
            get { return Jump.JumpType; }
            set
            {
                // ParentConnection is never stored. Setting ParentConnection stores Inherited, so
                // a later read returns Inherited rather than the value that was written. Every
                // other value is stored as given.
                if (value == JumpType.ParentConnection)
                    Jump.JumpType = JumpType.Inherited;
                else
                    Jump.JumpType = value;
            }
        }

        /// <summary>
        /// UseVPN flips VPN.Enabled. Because the default is false, XmlSerializer omits the element
        /// whenever the VPN is disabled.
        /// </summary>
        [DefaultValue(false)]
        public bool UseVPN
        {
            get { return VPN.Enabled; }
            set { VPN.Enabled = value; }
        }

        /// <summary>
        /// UserName forwards to RDP.UserName, so it shares storage with the RDP settings, as Domain
        /// does.
        /// </summary>
        [DefaultValue("")]
        public string UserName
        {
            get { return RDP.UserName; }
            set { RDP.UserName = value; }
        }

        [DefaultValue("")]
        public string VNCOptions
        {
            get { return VNC.Options; }
            set { VNC.Options = value; }
        }

        /// <summary>
        /// The DefaultValue must name the same enum member the property should start with,
        /// otherwise XmlSerializer would leave out a value that is not really the default.
        /// </summary>
        [DefaultValue(VNCType.RealVNC)]
        public VNCType VNCType
        {
            get { return VNC.VNCType; }
            set { VNC.VNCType = value; }
        }

        /// <summary>
        /// VNCUrl maps to VNC.Host; the element name and the stored field differ.
        /// </summary>
        [DefaultValue("")]
        public string VNCUrl
        {
            get { return VNC.Host; }
            set { VNC.Host = value; }
        }

        [DefaultValue("")]
        public string VPNDomain
        {
            get { return VPN.Domain; }
            set { VPN.Domain = value; }
        }

        [DefaultValue("")]
        public string VPNName
        {
            get { return VPN.Name; }
            set { VPN.Name = value; }
        }

        /// <summary>
        /// XmlIgnore keeps VPN.Password out of the serialized XML. Only VPNSafePassword, just
        /// below, is written.
        /// </summary>
        [XmlIgnore()]
        public string VPNPassword
        {
            get { return VPN.Password; }
            set { VPN.Password = value; }
        }

        [DefaultValue("")]
        public string VPNSafePassword
        {
            get { return VPN.VPNSafePassword; }
            set { VPN.VPNSafePassword = value; }
        }

        [DefaultValue("")]
        public string VPNUserName
        {
            get { return VPN.UserName; }
            set { VPN.UserName = value; }
        }

        #endregion

        /// <summary>
        /// A Connection always answers false to these kind checks.
        /// </summary>
        public bool IsVirtualFolder()
        {
            return false;
        }

        public bool IsSessionTool()
        {
            return false;
        }

        /// <summary>
        /// OverridePropertyIfExists applies groups of settings in a fixed order. Most groups run
        /// only when their own Override flag is set on pConnectionOverride; the Display switch and
        /// PinEmbeddedMode use their own tests instead. A null override returns before anything is
        /// touched, including sub-connections.
        /// </summary>
        protected internal override void OverridePropertyIfExists(Connection connection, BaseConnectionOverride pConnectionOverride, bool withCredentials)
        {
            if (pConnectionOverride == null) return;

            // Credentials change only when withCredentials is true and the override has
            // OverrideCredential set; either one false skips the whole block.
            if (withCredentials)
            {
                if (pConnectionOverride.OverrideCredential)
                {
                    // SetCredentials is called only when at least one of user name, password or
                    // domain is non-empty. If all three are empty, the existing credentials stay.
                    // Whenever SetCredentials runs, CredentialDynamicValue is cleared whatever
                    // SetCredentials returns.
                    if (!String.IsNullOrEmpty(pConnectionOverride.UserName) || !String.IsNullOrEmpty(pConnectionOverride.Password) || !String.IsNullOrEmpty(pConnectionOverride.Domain))
                    {

                        if (SetCredentials(pConnectionOverride.UserName, pConnectionOverride.Password, pConnectionOverride.Domain))
                        {
                            bool credentialsUpdated = true;
                        }

                        CredentialDynamicValue = String.Empty;

                    }
                    
                    // A DataEntry connection copies only the two linked connection IDs, and it
                    // copies them into DataEntry. Every other type copies five credential link
                    // fields onto the connection itself.
                    if (ConnectionType == ConnectionType.DataEntry)
                    {
                        DataEntry.CredentialConnectionID = pConnectionOverride.CredentialConnectionID;
                        DataEntry.PersonalConnectionID = pConnectionOverride.PersonalCredentialConnectionID;

                        // A match means the override points back to this connection itself;
                        // credentials are then taken straight from the override. The comparison is
                        // ordinary string equality against the "D" format, which is 8-4-4-4-12 hex
                        // digits with hyphens, so an ID stored with other casing or braces does
                        // not match.
                        if (DataEntry.CredentialConnectionID == ID.ToString("D"))
                        {
                            Credentials = pConnectionOverride.Credentials;
                            CredentialDynamicValue = String.Empty;
                        }
                    }
                    else
                    {
                        CredentialConnectionID = pConnectionOverride.CredentialConnectionID;
                        PersonalConnectionID = pConnectionOverride.PersonalCredentialConnectionID;
                        CredentialConnectionGroup = pConnectionOverride.CredentialConnectionGroup;
                        // This overwrites the empty value set earlier, so for non-DataEntry types
                        // the override's dynamic value wins unless the self-reference check below
                        // clears it again.
                        CredentialDynamicValue = pConnectionOverride.CredentialDynamicValue;
                        CredentialDynamicDescription = pConnectionOverride.CredentialDynamicDescription;


                        if (CredentialConnectionID == ID.ToString("D"))
                        {
                            Credentials = pConnectionOverride.Credentials;
                            CredentialDynamicValue = String.Empty;
                        }
                    }

                    
                }
            }
            
            // External turns embedding off and changes DisplayMonitor only when the override names
            // a specific monitor; it leaves Undocked alone. Embedded and Undocked both embed and
            // differ only in Undocked. Any other Display value leaves all three settings
            // unchanged.
            switch (pConnectionOverride.Display)
            {
                case ConnectionDisplayMode.External:
                    OpenEmbedded = false;

                    if (pConnectionOverride.DisplayMonitor != DisplayMonitor.Default)
                        DisplayMonitor = pConnectionOverride.DisplayMonitor;

                    break;
                case ConnectionDisplayMode.Embedded:
                    OpenEmbedded = true;
                    Undocked = false;
                    break;

                case ConnectionDisplayMode.Undocked:
                    OpenEmbedded = true;
                    Undocked = true;
                    break;
            }


            // The three fields are copied onto the existing Jump object, so Jump settings not
            // listed here survive. Assigning Jump.JumpType directly bypasses the JumpType
            // property, so ParentConnection is stored unmapped here.
            if (pConnectionOverride.OverrideJump)
            {
                Jump.JumpType = pConnectionOverride.Jump.JumpType;
                Jump.ConnectionID = pConnectionOverride.Jump.ConnectionID;
                Jump.FilterIsJumpHost = pConnectionOverride.Jump.FilterIsJumpHost;
            }

            // Screen size and the RDP sizing mode always change together, so a partial override of
            // just one is not possible.
            if (pConnectionOverride.OverrideScreenSize)
            {
                ScreenSize = pConnectionOverride.ScreenSize;
                RDP.ScreenSizingMode = pConnectionOverride.RDPScreenSizingMode;
            }

            if (pConnectionOverride.OverrideKeyboardHook)
            {
                KeyboardHook = pConnectionOverride.KeyboardHook;
            }

            // OpenEmbedded is read after the Display switch above, so a Display override in the
            // same call decides whether the embedded fallback applies.
            if (pConnectionOverride.OverrideWebBrowserApplication)
            {
               var webBrowserApplication = pConnectionOverride.WebBrowserApplication;
                // When the session opens embedded, the four listed browser values, Undefined among
                // them, are replaced by the single fallback assigned inside this if. External
                // sessions keep the override's browser value as given.
                if (this.OpenEmbedded)
                {
                    if (pConnectionOverride.WebBrowserApplication == WebBrowserApplication.Undefined ||
                        pConnectionOverride.WebBrowserApplication == WebBrowserApplication.Edge ||
                         pConnectionOverride.WebBrowserApplication == WebBrowserApplication.Safari ||
                          pConnectionOverride.WebBrowserApplication == WebBrowserApplication.Opera)
                        webBrowserApplication= WebBrowserApplication.IE;
                }

                WebBrowserApplication = webBrowserApplication;
                    // The sub-application is copied from the override unchanged, even when the
                    // main browser value was replaced by the fallback.
                    Web.WebBrowserSubApplication = pConnectionOverride.WebBrowserSubApplication;
            }

            // Drive usage and all the Mac drive redirection settings move as one group, so the
            // override replaces every one of them, including empty values.
            if (pConnectionOverride.OverrideResources)
            {
                UsesHardDrives = pConnectionOverride.UsesHardDrives;
                RDP.RedirectedDrives = pConnectionOverride.RedirectedDrives;
				RDP.RedirectDrivesMac = pConnectionOverride.RedirectDrivesMac;
				RDP.RedirectedDrivesMac = pConnectionOverride.RedirectedDrivesMac;
				RDP.RedirectHomeMac = pConnectionOverride.RedirectHomeMac;
				RDP.RedirectRootMac = pConnectionOverride.RedirectRootMac;
            }

            if (pConnectionOverride.OverridePrinters)
            {
                UsesPrinters = pConnectionOverride.UsesPrinters;
            }

			// PinEmbeddedMode has no Override flag; the tri-state value Default means leave the
			// current setting alone.
			if (pConnectionOverride.PinEmbeddedMode != DefaultBoolean.Default)
			{
				PinEmbeddedMode = pConnectionOverride.PinEmbeddedMode;
			}

			// The key settings are written to a different sub-object depending on ConnectionType.
			// SSHShell, SSHTunnel and PortForward all write to Terminal, and any other type
			// ignores the private key override.
			if (pConnectionOverride.OverridePrivateKey)
            {
                switch (ConnectionType)
                {

                    case ConnectionType.Putty:
                        Putty.PrivateKeyFileName = pConnectionOverride.PrivateKeyFileName;
                        Putty.PrivateKeyData = pConnectionOverride.PrivateKeyData;
                        Putty.PrivateKeyType = pConnectionOverride.PrivateKeyType;
                        Putty.PrivateKeyPassPhrase = pConnectionOverride.PrivateKeyPassPhrase;
                        // The connection prompts for a passphrase only when the override has no
                        // passphrase and asks for the prompt. For example, passphrase "x" with
                        // prompt true gives false, and an empty passphrase with prompt true gives
                        // true.
                        Putty.PrivateKeyPromptForPassPhrase = String.IsNullOrEmpty(pConnectionOverride.PrivateKeyPassPhrase) && pConnectionOverride.PrivateKeyPromptForPassPhrase;
                        // HostUserName is replaced only by a non-empty override user name, so an
                        // empty one keeps the host's current user.
                        if (!String.IsNullOrEmpty(pConnectionOverride.PrivateKeyOverrideUsername))
                            HostUserName = pConnectionOverride.PrivateKeyOverrideUsername;
                        PrivateKeyConnectionID = pConnectionOverride.PrivateKeyConnectionID;
                        break;

                    case ConnectionType.Ftp:
                        Ftp.PrivateKeyFileName = pConnectionOverride.PrivateKeyFileName;
                        Ftp.PrivateKeyData = pConnectionOverride.PrivateKeyData;
                        Ftp.PrivateKeyType = pConnectionOverride.PrivateKeyType;
                        Ftp.PrivateKeyPassPhrase = pConnectionOverride.PrivateKeyPassPhrase;
                        Ftp.PrivateKeyPromptForPassPhrase = String.IsNullOrEmpty(pConnectionOverride.PrivateKeyPassPhrase) && pConnectionOverride.PrivateKeyPromptForPassPhrase;
                        if (!String.IsNullOrEmpty(pConnectionOverride.PrivateKeyOverrideUsername))
                            HostUserName = pConnectionOverride.PrivateKeyOverrideUsername;
                        PrivateKeyConnectionID = pConnectionOverride.PrivateKeyConnectionID;
                        break;

                    case ConnectionType.SSHShell:
                        Terminal.PrivateKeyFileName = pConnectionOverride.PrivateKeyFileName;
                        Terminal.PrivateKeyData = pConnectionOverride.PrivateKeyData;
                        Terminal.PrivateKeyType = pConnectionOverride.PrivateKeyType;
                        Terminal.PrivateKeyPassPhrase = pConnectionOverride.PrivateKeyPassPhrase;
                        Terminal.PrivateKeyPromptForPassPhrase = String.IsNullOrEmpty(pConnectionOverride.PrivateKeyPassPhrase) && pConnectionOverride.PrivateKeyPromptForPassPhrase;
                        if (!String.IsNullOrEmpty(pConnectionOverride.PrivateKeyOverrideUsername))
                            HostUserName = pConnectionOverride.PrivateKeyOverrideUsername;
                        PrivateKeyConnectionID = pConnectionOverride.PrivateKeyConnectionID;
                        break;

                    case ConnectionType.SSHTunnel:
                        Terminal.PrivateKeyFileName = pConnectionOverride.PrivateKeyFileName;
                        Terminal.PrivateKeyData = pConnectionOverride.PrivateKeyData;
                        Terminal.PrivateKeyType = pConnectionOverride.PrivateKeyType;
                        Terminal.PrivateKeyPassPhrase = pConnectionOverride.PrivateKeyPassPhrase;
                        Terminal.PrivateKeyPromptForPassPhrase = String.IsNullOrEmpty(pConnectionOverride.PrivateKeyPassPhrase) && pConnectionOverride.PrivateKeyPromptForPassPhrase;
                        if (!String.IsNullOrEmpty(pConnectionOverride.PrivateKeyOverrideUsername))
                            HostUserName = pConnectionOverride.PrivateKeyOverrideUsername;
                        PrivateKeyConnectionID = pConnectionOverride.PrivateKeyConnectionID;
                        break;

                    case ConnectionType.PortForward:
                        Terminal.PrivateKeyFileName = pConnectionOverride.PrivateKeyFileName;
                        Terminal.PrivateKeyData = pConnectionOverride.PrivateKeyData;
                        Terminal.PrivateKeyType = pConnectionOverride.PrivateKeyType;
                        Terminal.PrivateKeyPassPhrase = pConnectionOverride.PrivateKeyPassPhrase;
                        Terminal.PrivateKeyPromptForPassPhrase = String.IsNullOrEmpty(pConnectionOverride.PrivateKeyPassPhrase) && pConnectionOverride.PrivateKeyPromptForPassPhrase;
                        if (!String.IsNullOrEmpty(pConnectionOverride.PrivateKeyOverrideUsername))
                            HostUserName = pConnectionOverride.PrivateKeyOverrideUsername;
                        PrivateKeyConnectionID = pConnectionOverride.PrivateKeyConnectionID;
                        break;
                }
            }

            // Unlike the main credentials, tool credentials are copied wholesale, including empty
            // or null values, which clears whatever was set before.
            if (pConnectionOverride.OverrideToolCredential)
            {
                Tools.UserName = pConnectionOverride.ToolUserName;
                Tools.Domain = pConnectionOverride.ToolDomain;
                Tools.Password = pConnectionOverride.ToolPassword;
                Tools.PersonalConnectionID = pConnectionOverride.ToolPersonalConnectionID;
                Tools.CredentialConnectionID = pConnectionOverride.ToolCredentialConnectionID;
                Tools.CredentialDynamicDescription = pConnectionOverride.ToolCredentialDynamicDescription;
                Tools.CredentialDynamicValue = pConnectionOverride.ToolCredentialDynamicValue;
                Tools.CredentialConnectionGroup = pConnectionOverride.ToolCredentialConnectionGroup;
            }

            // Each of the five slots changes only when the override's value is non-empty. The
            // hidden flag moves with its value, so an empty value can neither clear a field nor
            // change its hidden flag.
            if (pConnectionOverride.OverrideCustomFields)
            {
                if (!String.IsNullOrEmpty(pConnectionOverride.CustomField1Value))
                {
                    MetaInformation.CustomField1Value = pConnectionOverride.CustomField1Value;
                    MetaInformation.CustomField1Hidden = pConnectionOverride.CustomField1Hidden;
                }
                if (!String.IsNullOrEmpty(pConnectionOverride.CustomField2Value))
                {
                    MetaInformation.CustomField2Value = pConnectionOverride.CustomField2Value;
                    MetaInformation.CustomField2Hidden = pConnectionOverride.CustomField2Hidden;
                }
                if (!String.IsNullOrEmpty(pConnectionOverride.CustomField3Value))
                {
                    MetaInformation.CustomField3Value = pConnectionOverride.CustomField3Value;
                    MetaInformation.CustomField3Hidden = pConnectionOverride.CustomField3Hidden;
                }
                if (!String.IsNullOrEmpty(pConnectionOverride.CustomField4Value))
                {
                    MetaInformation.CustomField4Value = pConnectionOverride.CustomField4Value;
                    MetaInformation.CustomField4Hidden = pConnectionOverride.CustomField4Hidden;
                }
                if (!String.IsNullOrEmpty(pConnectionOverride.CustomField5Value))
                {
                    MetaInformation.CustomField5Value = pConnectionOverride.CustomField5Value;
                    MetaInformation.CustomField5Hidden = pConnectionOverride.CustomField5Hidden;
                }
            }

            // Each sub-connection receives the same override and withCredentials, with this
            // connection passed in as connection, so the whole tree below is overridden. Null
            // entries are skipped.
            foreach (var Connection in LazySubConnections)
            {
                if (Connection == null) continue;
                Connection.OverridePropertyIfExists(this, pConnectionOverride, withCredentials);
            }
        }

        /// <summary>
        /// A null domain returns false before base or any sub-connection is called. The result is
        /// true if base, the RDPConfigured branch or any sub-connection reports true.
        /// </summary>
        protected internal override bool TrySetCredentialsDomain(Connection connection, ConnectionType overrideType, string connectionId, string newDomain)
        {
            if (newDomain == null) return false;

            bool bReturn = base.TrySetCredentialsDomain(this, overrideType, connectionId, newDomain);

            if (this.ConnectionType == ConnectionType.RDPConfigured)
            {
                // Assigning through the Domain property also updates migrationDomain, not just
                // RDP.Domain.
                this.Domain = newDomain;
                bReturn = true;
            }

            foreach (BaseConnection subConnection in LazySubConnections)
            {
                if (subConnection == null) continue;
                // The |= operator does not short-circuit, so every sub-connection is called even
                // after an earlier one returned true.
                bReturn |= subConnection.TrySetCredentialsDomain(this, overrideType, connectionId, newDomain);
            }

            return bReturn;
        }

        /// <summary>
        /// Follows the same shape as TrySetCredentialsDomain. For RDPConfigured, the value goes
        /// directly into RDP.Password.
        /// </summary>
        protected internal override bool TrySetCredentialsPassword(Connection connection, ConnectionType overrideType, string connectionId, string newVaultSafePassword)
        {
            if (newVaultSafePassword == null) return false;

            bool bReturn = base.TrySetCredentialsPassword(this, overrideType, connectionId, newVaultSafePassword);

             if (this.ConnectionType == ConnectionType.RDPConfigured)
            {
                this.RDP.Password = newVaultSafePassword;
                bReturn = true;
            }
 

            foreach (BaseConnection subConnection in LazySubConnections)
            {
                if (subConnection == null) continue;
                bReturn |= subConnection.TrySetCredentialsPassword(this, overrideType, connectionId, newVaultSafePassword);
            }

            return bReturn;
        }

        /// <summary>
        /// A bool cannot be null, so this variant has no early return; base and every
        /// sub-connection are always called.
        /// </summary>
        protected internal override bool TrySetCredentialsPromptCredentials(Connection connection, ConnectionType overrideType, string connectionId, bool newPromptCredentials)
        {
            bool bReturn = base.TrySetCredentialsPromptCredentials(this, overrideType, connectionId, newPromptCredentials);

            if (this.ConnectionType == ConnectionType.RDPConfigured)
            {
                this.PromptCredentials = newPromptCredentials;
                bReturn = true;
            }

            foreach (BaseConnection subConnection in LazySubConnections)
            {
                if (subConnection == null) continue;
                bReturn |= subConnection.TrySetCredentialsPromptCredentials(this, overrideType, connectionId, newPromptCredentials);
            }

            return bReturn;
        }

        /// <summary>
        /// For RDPConfigured, the new value is assigned through UserName, which writes
        /// RDP.UserName. A null value returns false at once.
        /// </summary>
        protected internal override bool TrySetCredentialsUserName(Connection connection, ConnectionType overrideType, string connectionId, string newVaultSafePassword)
        {
            if (newVaultSafePassword == null) return false;

            bool bReturn = base.TrySetCredentialsUserName(this, overrideType, connectionId, newVaultSafePassword);

            if (this.ConnectionType == ConnectionType.RDPConfigured)
            {
                this.UserName = newVaultSafePassword;
                bReturn = true;
            }

            foreach (BaseConnection subConnection in LazySubConnections)
            {
                if (subConnection == null) continue;
                bReturn |= subConnection.TrySetCredentialsUserName(this, overrideType, connectionId, newVaultSafePassword);
            }

            return bReturn;
        }

        /// <summary>
        /// Only ItemAdded does any work: it points the new child's Parent at this connection. On
        /// ItemDeleted, NewIndex refers to the position the item left, so children[e.NewIndex] is
        /// whichever item now sits there, or the guard returns. A Reset carries index -1 and is
        /// rejected by the guard.
        /// </summary>
        private void OnChildrenChanged(object sender, ListChangedEventArgs e)
        {
            if (e.NewIndex < 0 || e.NewIndex >= children.Count)
                return;

            Connection child = children[e.NewIndex];

            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    child.Parent = this;
                    break;
                case ListChangedType.ItemDeleted:
                    break;
            }
        }

        /// <summary>
        /// Null or empty input returns the empty string. Otherwise three case-sensitive literal
        /// replacements run in order, for example "[CLICK]a(Generate)" becomes "[CLIC]a(generate)".
        /// Other casings, such as "[click]", pass through unchanged.
        /// </summary>
        private string ConvertToRDPClipboard(string soruce)
        {
            if (String.IsNullOrEmpty(soruce))
            {
                return String.Empty;
            }

            soruce = soruce.Replace("[CLICK]", "[CLIC]");
            soruce = soruce.Replace("(Generate)", "(generate)");
            soruce = soruce.Replace("[CLEAR]", "[EFFC]");

            return soruce;
        }

        /// <summary>
        /// InitializeChildren is idempotent. The list and its single ListChanged subscription are
        /// created only the first time, so repeat calls neither replace existing children nor
        /// attach the handler twice.
        /// </summary>
        private void InitializeChildren()
        {
            if (children != null)
                return;

            children = new BindingList<Connection>();
            // ListChanged events must be raised for OnChildrenChanged to run; without them, added
            // children would never get their Parent set.
            children.RaiseListChangedEvents = true;
            children.ListChanged += new ListChangedEventHandler(OnChildrenChanged);
        }
    }
}
