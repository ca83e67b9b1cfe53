namespace Daldevel.RemoteDesktopManager.Business.Importers.VisionApp
{


    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class vRDConfigConnectionsConnection
    {

        private string authenticationLevelField;

        private string autoSizeField;

        private string bitmapCachingField;

        private string clipBoardField;

        private string connectionNameField;

        private string connectionPlaceField;

        private string consoleField;

        private string defaultProtocolField;

        private string descriptionField;

        private string desktopBackgroundField;

        private string enableNLAField;

        private string extAppIdField;

        private string extAppPortField;

        private string fontSmoothingField;

        private string iCABitmapCachingField;

        private string iCACOMPortField;

        private string iCAColorDepthField;

        private string iCACompressionField;

        private string iCAEncryptionField;

        private string iCALPTPortField;

        private string iCALocalDrivesField;

        private string iCAPortField;

        private string iCAPrinterField;

        private string iCAQueueField;

        private string iCARemoteAudioField;

        private string iCASessionReliabilityField;

        private string iconIdField;

        private int idField;

        private string keyboardModeField;

        private string lastUpdateByField;

        private string lastUpdateField;

        private string localDrivesField;

        private string mACAddressField;

        private string mgmtBoardUrlField;

        private string ownerNameField;

        private string portField;

        private string postExtAppIdField;

        private string preExtAppIdField;

        private string printerField;

        private string privateField;

        private string rDPColorDepthField;

        private string remoteAudioField;

        private string sSHCompressionField;

        private string sSHPortField;

        private string sSHPuTTYSessionField;

        private string separateResolutionXField;

        private string separateResolutionYField;

        private string serialField;

        private string serverNameField;

        private string smartCardField;

        private string smartSizingField;

        private string startProgramField;

        private string tSGBypassField;

        private string tSGCredIdField;

        private string tSGServerNameField;

        private string tSGUsageMethodField;

        private string tabResolutionXField;

        private string tabResolutionYField;

        private string telnetPortField;

        private string telnetPuTTYSessionField;

        private string themesField;

        private string useStartProgramField;

        private string vNCAuthenticationField;

        private string vNCAutoSizeModeField;

        private string vNCClipboardField;

        private string vNCCopyRectField;

        private string vNCCursorField;

        private string vNCCursorShapeField;

        private string vNCCustomCompressionField;

        private string vNCCustomCompressionValueField;

        private string vNCDSMKeyHexField;

        private string vNCDSMKeyPathField;

        private string vNCDSMKeyStorageField;

        private string vNCEmulate3ButtonField;

        private string vNCEnable8BitColorField;

        private string vNCEncodingField;

        private string vNCJPEGCompressionField;

        private string vNCJPEGCompressionValueField;

        private string vNCPortField;

        private string vNCProxyCredIdField;

        private string vNCProxyIPField;

        private string vNCProxyPortField;

        private string vNCProxyTypeField;

        private string vNCSharedConnectionField;

        private string vNCSwapButtonsField;

        private string vNCViewOnlyField;

        private string windowDragField;

        private string workDirField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AuthenticationLevel
        {
            get
            {
                return this.authenticationLevelField;
            }
            set
            {
                this.authenticationLevelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AutoSize
        {
            get
            {
                return this.autoSizeField;
            }
            set
            {
                this.autoSizeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BitmapCaching
        {
            get
            {
                return this.bitmapCachingField;
            }
            set
            {
                this.bitmapCachingField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ClipBoard
        {
            get
            {
                return this.clipBoardField;
            }
            set
            {
                this.clipBoardField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ConnectionName
        {
            get
            {
                return this.connectionNameField;
            }
            set
            {
                this.connectionNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ConnectionPlace
        {
            get
            {
                return this.connectionPlaceField;
            }
            set
            {
                this.connectionPlaceField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Console
        {
            get
            {
                return this.consoleField;
            }
            set
            {
                this.consoleField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DefaultProtocol
        {
            get
            {
                return this.defaultProtocolField;
            }
            set
            {
                this.defaultProtocolField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DesktopBackground
        {
            get
            {
                return this.desktopBackgroundField;
            }
            set
            {
                this.desktopBackgroundField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EnableNLA
        {
            get
            {
                return this.enableNLAField;
            }
            set
            {
                this.enableNLAField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ExtAppId
        {
            get
            {
                return this.extAppIdField;
            }
            set
            {
                this.extAppIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ExtAppPort
        {
            get
            {
                return this.extAppPortField;
            }
            set
            {
                this.extAppPortField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FontSmoothing
        {
            get
            {
                return this.fontSmoothingField;
            }
            set
            {
                this.fontSmoothingField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICABitmapCaching
        {
            get
            {
                return this.iCABitmapCachingField;
            }
            set
            {
                this.iCABitmapCachingField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICACOMPort
        {
            get
            {
                return this.iCACOMPortField;
            }
            set
            {
                this.iCACOMPortField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICAColorDepth
        {
            get
            {
                return this.iCAColorDepthField;
            }
            set
            {
                this.iCAColorDepthField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICACompression
        {
            get
            {
                return this.iCACompressionField;
            }
            set
            {
                this.iCACompressionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICAEncryption
        {
            get
            {
                return this.iCAEncryptionField;
            }
            set
            {
                this.iCAEncryptionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICALPTPort
        {
            get
            {
                return this.iCALPTPortField;
            }
            set
            {
                this.iCALPTPortField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICALocalDrives
        {
            get
            {
                return this.iCALocalDrivesField;
            }
            set
            {
                this.iCALocalDrivesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICAPort
        {
            get
            {
                return this.iCAPortField;
            }
            set
            {
                this.iCAPortField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICAPrinter
        {
            get
            {
                return this.iCAPrinterField;
            }
            set
            {
                this.iCAPrinterField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICAQueue
        {
            get
            {
                return this.iCAQueueField;
            }
            set
            {
                this.iCAQueueField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICARemoteAudio
        {
            get
            {
                return this.iCARemoteAudioField;
            }
            set
            {
                this.iCARemoteAudioField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ICASessionReliability
        {
            get
            {
                return this.iCASessionReliabilityField;
            }
            set
            {
                this.iCASessionReliabilityField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IconId
        {
            get
            {
                return this.iconIdField;
            }
            set
            {
                this.iconIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string KeyboardMode
        {
            get
            {
                return this.keyboardModeField;
            }
            set
            {
                this.keyboardModeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LastUpdate
        {
            get
            {
                return this.lastUpdateField;
            }
            set
            {
                this.lastUpdateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LastUpdateBy
        {
            get
            {
                return this.lastUpdateByField;
            }
            set
            {
                this.lastUpdateByField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LocalDrives
        {
            get
            {
                return this.localDrivesField;
            }
            set
            {
                this.localDrivesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MACAddress
        {
            get
            {
                return this.mACAddressField;
            }
            set
            {
                this.mACAddressField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MgmtBoardUrl
        {
            get
            {
                return this.mgmtBoardUrlField;
            }
            set
            {
                this.mgmtBoardUrlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OwnerName
        {
            get
            {
                return this.ownerNameField;
            }
            set
            {
                this.ownerNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Port
        {
            get
            {
                return this.portField;
            }
            set
            {
                this.portField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PostExtAppId
        {
            get
            {
                return this.postExtAppIdField;
            }
            set
            {
                this.postExtAppIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PreExtAppId
        {
            get
            {
                return this.preExtAppIdField;
            }
            set
            {
                this.preExtAppIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Printer
        {
            get
            {
                return this.printerField;
            }
            set
            {
                this.printerField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Private
        {
            get
            {
                return this.privateField;
            }
            set
            {
                this.privateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RDPColorDepth
        {
            get
            {
                return this.rDPColorDepthField;
            }
            set
            {
                this.rDPColorDepthField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RemoteAudio
        {
            get
            {
                return this.remoteAudioField;
            }
            set
            {
                this.remoteAudioField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SSHCompression
        {
            get
            {
                return this.sSHCompressionField;
            }
            set
            {
                this.sSHCompressionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SSHPort
        {
            get
            {
                return this.sSHPortField;
            }
            set
            {
                this.sSHPortField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SSHPuTTYSession
        {
            get
            {
                return this.sSHPuTTYSessionField;
            }
            set
            {
                this.sSHPuTTYSessionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SeparateResolutionX
        {
            get
            {
                return this.separateResolutionXField;
            }
            set
            {
                this.separateResolutionXField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SeparateResolutionY
        {
            get
            {
                return this.separateResolutionYField;
            }
            set
            {
                this.separateResolutionYField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Serial
        {
            get
            {
                return this.serialField;
            }
            set
            {
                this.serialField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ServerName
        {
            get
            {
                return this.serverNameField;
            }
            set
            {
                this.serverNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SmartCard
        {
            get
            {
                return this.smartCardField;
            }
            set
            {
                this.smartCardField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SmartSizing
        {
            get
            {
                return this.smartSizingField;
            }
            set
            {
                this.smartSizingField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string StartProgram
        {
            get
            {
                return this.startProgramField;
            }
            set
            {
                this.startProgramField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TSGBypass
        {
            get
            {
                return this.tSGBypassField;
            }
            set
            {
                this.tSGBypassField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TSGCredId
        {
            get
            {
                return this.tSGCredIdField;
            }
            set
            {
                this.tSGCredIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TSGServerName
        {
            get
            {
                return this.tSGServerNameField;
            }
            set
            {
                this.tSGServerNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TSGUsageMethod
        {
            get
            {
                return this.tSGUsageMethodField;
            }
            set
            {
                this.tSGUsageMethodField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TabResolutionX
        {
            get
            {
                return this.tabResolutionXField;
            }
            set
            {
                this.tabResolutionXField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TabResolutionY
        {
            get
            {
                return this.tabResolutionYField;
            }
            set
            {
                this.tabResolutionYField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TelnetPort
        {
            get
            {
                return this.telnetPortField;
            }
            set
            {
                this.telnetPortField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TelnetPuTTYSession
        {
            get
            {
                return this.telnetPuTTYSessionField;
            }
            set
            {
                this.telnetPuTTYSessionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Themes
        {
            get
            {
                return this.themesField;
            }
            set
            {
                this.themesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UseStartProgram
        {
            get
            {
                return this.useStartProgramField;
            }
            set
            {
                this.useStartProgramField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCAuthentication
        {
            get
            {
                return this.vNCAuthenticationField;
            }
            set
            {
                this.vNCAuthenticationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCAutoSizeMode
        {
            get
            {
                return this.vNCAutoSizeModeField;
            }
            set
            {
                this.vNCAutoSizeModeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCClipboard
        {
            get
            {
                return this.vNCClipboardField;
            }
            set
            {
                this.vNCClipboardField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCCopyRect
        {
            get
            {
                return this.vNCCopyRectField;
            }
            set
            {
                this.vNCCopyRectField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCCursor
        {
            get
            {
                return this.vNCCursorField;
            }
            set
            {
                this.vNCCursorField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCCursorShape
        {
            get
            {
                return this.vNCCursorShapeField;
            }
            set
            {
                this.vNCCursorShapeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCCustomCompression
        {
            get
            {
                return this.vNCCustomCompressionField;
            }
            set
            {
                this.vNCCustomCompressionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCCustomCompressionValue
        {
            get
            {
                return this.vNCCustomCompressionValueField;
            }
            set
            {
                this.vNCCustomCompressionValueField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCDSMKeyHex
        {
            get
            {
                return this.vNCDSMKeyHexField;
            }
            set
            {
                this.vNCDSMKeyHexField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCDSMKeyPath
        {
            get
            {
                return this.vNCDSMKeyPathField;
            }
            set
            {
                this.vNCDSMKeyPathField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCDSMKeyStorage
        {
            get
            {
                return this.vNCDSMKeyStorageField;
            }
            set
            {
                this.vNCDSMKeyStorageField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCEmulate3Button
        {
            get
            {
                return this.vNCEmulate3ButtonField;
            }
            set
            {
                this.vNCEmulate3ButtonField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCEnable8BitColor
        {
            get
            {
                return this.vNCEnable8BitColorField;
            }
            set
            {
                this.vNCEnable8BitColorField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCEncoding
        {
            get
            {
                return this.vNCEncodingField;
            }
            set
            {
                this.vNCEncodingField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCJPEGCompression
        {
            get
            {
                return this.vNCJPEGCompressionField;
            }
            set
            {
                this.vNCJPEGCompressionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCJPEGCompressionValue
        {
            get
            {
                return this.vNCJPEGCompressionValueField;
            }
            set
            {
                this.vNCJPEGCompressionValueField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCPort
        {
            get
            {
                return this.vNCPortField;
            }
            set
            {
                this.vNCPortField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCProxyCredId
        {
            get
            {
                return this.vNCProxyCredIdField;
            }
            set
            {
                this.vNCProxyCredIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCProxyIP
        {
            get
            {
                return this.vNCProxyIPField;
            }
            set
            {
                this.vNCProxyIPField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCProxyPort
        {
            get
            {
                return this.vNCProxyPortField;
            }
            set
            {
                this.vNCProxyPortField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCProxyType
        {
            get
            {
                return this.vNCProxyTypeField;
            }
            set
            {
                this.vNCProxyTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCSharedConnection
        {
            get
            {
                return this.vNCSharedConnectionField;
            }
            set
            {
                this.vNCSharedConnectionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCSwapButtons
        {
            get
            {
                return this.vNCSwapButtonsField;
            }
            set
            {
                this.vNCSwapButtonsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VNCViewOnly
        {
            get
            {
                return this.vNCViewOnlyField;
            }
            set
            {
                this.vNCViewOnlyField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string WindowDrag
        {
            get
            {
                return this.windowDragField;
            }
            set
            {
                this.windowDragField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string WorkDir
        {
            get
            {
                return this.workDirField;
            }
            set
            {
                this.workDirField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class vRDConfigFoldersFolder
    {

        private string descriptionField;

        private int idField;

        private string lastUpdateByField;

        private string lastUpdateField;

        private string nameField;

        private string sortedField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LastUpdate
        {
            get
            {
                return this.lastUpdateField;
            }
            set
            {
                this.lastUpdateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LastUpdateBy
        {
            get
            {
                return this.lastUpdateByField;
            }
            set
            {
                this.lastUpdateByField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Sorted
        {
            get
            {
                return this.sortedField;
            }
            set
            {
                this.sortedField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class vRDConfigCredPlacesCredPlace
    {

        private string credIdField;

        private string hostIdField;

        private string inheritCredField;

        private string userField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CredId
        {
            get
            {
                return this.credIdField;
            }
            set
            {
                this.credIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HostId
        {
            get
            {
                return this.hostIdField;
            }
            set
            {
                this.hostIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InheritCred
        {
            get
            {
                return this.inheritCredField;
            }
            set
            {
                this.inheritCredField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string User
        {
            get
            {
                return this.userField;
            }
            set
            {
                this.userField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class vRDConfigIndexTableItem
    {

        private int idField;

        private string orderNumField;

        private int parentItemIdField;

        private string typeField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string OrderNum
        {
            get
            {
                return this.orderNumField;
            }
            set
            {
                this.orderNumField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ParentItemId
        {
            get
            {
                return this.parentItemIdField;
            }
            set
            {
                this.parentItemIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
    }
}
