using System.Xml.Serialization;

namespace Core.Importers {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
	public class Node {
		private Node[] node1Field;

		private string nameField;

		private string typeField;

		private string descrField;

		private string iconField;

		private string panelField;

		private string idField;

		private string usernameField;

		private string domainField;

		private string passwordField;

		private string hostnameField;

		private string protocolField;

		private string puttySessionField;
		
		private string portField;
		
		private string connectToConsoleField;
		
		private bool useCredSspField;
		
		private string renderingEngineField;
		
		private string iCAEncryptionStrengthField;
		
		private string rDPAuthenticationLevelField;
		
		private int rDPMinutesToIdleTimeoutField;
		
		private bool rDPAlertIdleTimeoutField;
		
		private string loadBalanceInfoField;
		
		private string colorsField;
		
		private string resolutionField;
		
		private bool automaticResizeField;
		
		private string displayWallpaperField;
		
		private string displayThemesField;
		
		private bool enableFontSmoothingField;
		
		private bool enableDesktopCompositionField;
		
		private string cacheBitmapsField;
		
		private string redirectDiskDrivesField;
		
		private string redirectPortsField;
		
		private string redirectPrintersField;
		
		private string redirectSmartCardsField;
		
		private string redirectSoundField;
		
		private string soundQualityField;
		
		private string redirectKeysField;
		
		private bool connectedField;
		
		private string preExtAppField;
		
		private string postExtAppField;
		
		private string macAddressField;
		
		private string userFieldField;
		
		private string extAppField;
		
		private string vNCCompressionField;
		
		private string vNCEncodingField;
		
		private string vNCAuthModeField;

		private string vNCProxyTypeField;
		
		private string vNCProxyIPField;
		
		private int vNCProxyPortField;
		
		private string vNCProxyUsernameField;
		
		private string vNCProxyPasswordField;
		
		private string vNCColorsField;
		
		private string vNCSmartSizeModeField;
		
		private string vNCViewOnlyField;
		
		private string rDGatewayUsageMethodField;
		
		private string rDGatewayHostnameField;
		
		private string rDGatewayUseConnectionCredentialsField;
		
		private string rDGatewayUsernameField;
		
		private string rDGatewayPasswordField;
		
		private string rDGatewayDomainField;
		
		private bool inheritCacheBitmapsField;
		
		private bool inheritColorsField;
		
		private bool inheritDescriptionField;
		
		private bool inheritDisplayThemesField;
		
		private bool inheritDisplayWallpaperField;
		
		private bool inheritEnableFontSmoothingField;
		
		private bool inheritEnableDesktopCompositionField;

		private bool inheritDomainField;

		private bool inheritIconField;

		private bool inheritPanelField;
		
		private bool inheritPasswordField;

		private bool inheritPortField;

		private bool inheritProtocolField;

		private bool inheritPuttySessionField;

		private bool inheritRedirectDiskDrivesField;

		private bool inheritRedirectKeysField;

		private bool inheritRedirectPortsField;

		private bool inheritRedirectPrintersField;

		private bool inheritRedirectSmartCardsField;

		private bool inheritRedirectSoundField;

		private bool inheritSoundQualityField;

		private bool inheritResolutionField;

		private bool inheritAutomaticResizeField;

		private bool inheritUseConsoleSessionField;

		private bool inheritUseCredSspField;

		private bool inheritRenderingEngineField;

		private bool inheritUsernameField;

		private bool inheritICAEncryptionStrengthField;

		private bool inheritRDPAuthenticationLevelField;

		private bool inheritRDPMinutesToIdleTimeoutField;

		private bool inheritRDPAlertIdleTimeoutField;

		private bool inheritLoadBalanceInfoField;

		private bool inheritPreExtAppField;

		private bool inheritPostExtAppField;

		private bool inheritMacAddressField;

		private bool inheritUserFieldField;

		private bool inheritExtAppField;

		private bool inheritVNCCompressionField;

		private bool inheritVNCEncodingField;

		private bool inheritVNCAuthModeField;

		private bool inheritVNCProxyTypeField;

		private bool inheritVNCProxyIPField;

		private bool inheritVNCProxyPortField;

		private bool inheritVNCProxyUsernameField;

		private bool inheritVNCProxyPasswordField;

		private bool inheritVNCColorsField;

		private bool inheritVNCSmartSizeModeField;

		private bool inheritVNCViewOnlyField;

		private bool inheritRDGatewayUsageMethodField;

		private bool inheritRDGatewayHostnameField;

		private bool inheritRDGatewayUseConnectionCredentialsField;

		private bool inheritRDGatewayUsernameField;

		private bool inheritRDGatewayPasswordField;

		private bool inheritRDGatewayDomainField;
		
		private bool expandedField;
		
		private bool expandedFieldSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute("Node")]
		public Node[] Node1 {
			get {
				return this.node1Field;
			}
			set {
				this.node1Field = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Type {
			get {
				return this.typeField;
			}
			set {
				this.typeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Descr {
			get {
				return this.descrField;
			}
			set {
				this.descrField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Icon {
			get {
				return this.iconField;
			}
			set {
				this.iconField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Panel {
			get {
				return this.panelField;
			}
			set {
				this.panelField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Id {
			get {
				return this.idField;
			}
			set {
				this.idField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Username {
			get {
				return this.usernameField;
			}
			set {
				this.usernameField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Domain {
			get {
				return this.domainField;
			}
			set {
				this.domainField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Password {
			get {
				return this.passwordField;
			}
			set {
				this.passwordField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Hostname {
			get {
				return this.hostnameField;
			}
			set {
				this.hostnameField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Protocol {
			get {
				return this.protocolField;
			}
			set {
				this.protocolField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string PuttySession {
			get {
				return this.puttySessionField;
			}
			set {
				this.puttySessionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Port {
			get {
				return this.portField;
			}
			set {
				this.portField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string ConnectToConsole {
			get {
				return this.connectToConsoleField;
			}
			set {
				this.connectToConsoleField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool UseCredSsp {
			get {
				return this.useCredSspField;
			}
			set {
				this.useCredSspField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RenderingEngine {
			get {
				return this.renderingEngineField;
			}
			set {
				this.renderingEngineField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string ICAEncryptionStrength {
			get {
				return this.iCAEncryptionStrengthField;
			}
			set {
				this.iCAEncryptionStrengthField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RDPAuthenticationLevel {
			get {
				return this.rDPAuthenticationLevelField;
			}
			set {
				this.rDPAuthenticationLevelField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int RDPMinutesToIdleTimeout {
			get {
				return this.rDPMinutesToIdleTimeoutField;
			}
			set {
				this.rDPMinutesToIdleTimeoutField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool RDPAlertIdleTimeout {
			get {
				return this.rDPAlertIdleTimeoutField;
			}
			set {
				this.rDPAlertIdleTimeoutField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string LoadBalanceInfo {
			get {
				return this.loadBalanceInfoField;
			}
			set {
				this.loadBalanceInfoField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Colors {
			get {
				return this.colorsField;
			}
			set {
				this.colorsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Resolution {
			get {
				return this.resolutionField;
			}
			set {
				this.resolutionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool AutomaticResize {
			get {
				return this.automaticResizeField;
			}
			set {
				this.automaticResizeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string DisplayWallpaper {
			get {
				return this.displayWallpaperField;
			}
			set {
				this.displayWallpaperField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string DisplayThemes {
			get {
				return this.displayThemesField;
			}
			set {
				this.displayThemesField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool EnableFontSmoothing {
			get {
				return this.enableFontSmoothingField;
			}
			set {
				this.enableFontSmoothingField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool EnableDesktopComposition {
			get {
				return this.enableDesktopCompositionField;
			}
			set {
				this.enableDesktopCompositionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string CacheBitmaps {
			get {
				return this.cacheBitmapsField;
			}
			set {
				this.cacheBitmapsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RedirectDiskDrives {
			get {
				return this.redirectDiskDrivesField;
			}
			set {
				this.redirectDiskDrivesField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RedirectPorts {
			get {
				return this.redirectPortsField;
			}
			set {
				this.redirectPortsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RedirectPrinters {
			get {
				return this.redirectPrintersField;
			}
			set {
				this.redirectPrintersField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RedirectSmartCards {
			get {
				return this.redirectSmartCardsField;
			}
			set {
				this.redirectSmartCardsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RedirectSound {
			get {
				return this.redirectSoundField;
			}
			set {
				this.redirectSoundField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string SoundQuality {
			get {
				return this.soundQualityField;
			}
			set {
				this.soundQualityField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RedirectKeys {
			get {
				return this.redirectKeysField;
			}
			set {
				this.redirectKeysField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool Connected {
			get {
				return this.connectedField;
			}
			set {
				this.connectedField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string PreExtApp {
			get {
				return this.preExtAppField;
			}
			set {
				this.preExtAppField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string PostExtApp {
			get {
				return this.postExtAppField;
			}
			set {
				this.postExtAppField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string MacAddress {
			get {
				return this.macAddressField;
			}
			set {
				this.macAddressField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string UserField {
			get {
				return this.userFieldField;
			}
			set {
				this.userFieldField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string ExtApp {
			get {
				return this.extAppField;
			}
			set {
				this.extAppField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string VNCCompression {
			get {
				return this.vNCCompressionField;
			}
			set {
				this.vNCCompressionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string VNCEncoding {
			get {
				return this.vNCEncodingField;
			}
			set {
				this.vNCEncodingField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string VNCAuthMode {
			get {
				return this.vNCAuthModeField;
			}
			set {
				this.vNCAuthModeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string VNCProxyType {
			get {
				return this.vNCProxyTypeField;
			}
			set {
				this.vNCProxyTypeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string VNCProxyIP {
			get {
				return this.vNCProxyIPField;
			}
			set {
				this.vNCProxyIPField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int VNCProxyPort {
			get {
				return this.vNCProxyPortField;
			}
			set {
				this.vNCProxyPortField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string VNCProxyUsername {
			get {
				return this.vNCProxyUsernameField;
			}
			set {
				this.vNCProxyUsernameField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string VNCProxyPassword {
			get {
				return this.vNCProxyPasswordField;
			}
			set {
				this.vNCProxyPasswordField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string VNCColors {
			get {
				return this.vNCColorsField;
			}
			set {
				this.vNCColorsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string VNCSmartSizeMode {
			get {
				return this.vNCSmartSizeModeField;
			}
			set {
				this.vNCSmartSizeModeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string VNCViewOnly {
			get {
				return this.vNCViewOnlyField;
			}
			set {
				this.vNCViewOnlyField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RDGatewayUsageMethod {
			get {
				return this.rDGatewayUsageMethodField;
			}
			set {
				this.rDGatewayUsageMethodField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RDGatewayHostname {
			get {
				return this.rDGatewayHostnameField;
			}
			set {
				this.rDGatewayHostnameField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RDGatewayUseConnectionCredentials {
			get {
				return this.rDGatewayUseConnectionCredentialsField;
			}
			set {
				this.rDGatewayUseConnectionCredentialsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RDGatewayUsername {
			get {
				return this.rDGatewayUsernameField;
			}
			set {
				this.rDGatewayUsernameField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RDGatewayPassword {
			get {
				return this.rDGatewayPasswordField;
			}
			set {
				this.rDGatewayPasswordField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string RDGatewayDomain {
			get {
				return this.rDGatewayDomainField;
			}
			set {
				this.rDGatewayDomainField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritCacheBitmaps {
			get {
				return this.inheritCacheBitmapsField;
			}
			set {
				this.inheritCacheBitmapsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritColors {
			get {
				return this.inheritColorsField;
			}
			set {
				this.inheritColorsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritDescription {
			get {
				return this.inheritDescriptionField;
			}
			set {
				this.inheritDescriptionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritDisplayThemes {
			get {
				return this.inheritDisplayThemesField;
			}
			set {
				this.inheritDisplayThemesField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritDisplayWallpaper {
			get {
				return this.inheritDisplayWallpaperField;
			}
			set {
				this.inheritDisplayWallpaperField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritEnableFontSmoothing {
			get {
				return this.inheritEnableFontSmoothingField;
			}
			set {
				this.inheritEnableFontSmoothingField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritEnableDesktopComposition {
			get {
				return this.inheritEnableDesktopCompositionField;
			}
			set {
				this.inheritEnableDesktopCompositionField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritDomain {
			get {
				return this.inheritDomainField;
			}
			set {
				this.inheritDomainField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritIcon {
			get {
				return this.inheritIconField;
			}
			set {
				this.inheritIconField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritPanel {
			get {
				return this.inheritPanelField;
			}
			set {
				this.inheritPanelField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritPassword {
			get {
				return this.inheritPasswordField;
			}
			set {
				this.inheritPasswordField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritPort {
			get {
				return this.inheritPortField;
			}
			set {
				this.inheritPortField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritProtocol {
			get {
				return this.inheritProtocolField;
			}
			set {
				this.inheritProtocolField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritPuttySession {
			get {
				return this.inheritPuttySessionField;
			}
			set {
				this.inheritPuttySessionField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRedirectDiskDrives {
			get {
				return this.inheritRedirectDiskDrivesField;
			}
			set {
				this.inheritRedirectDiskDrivesField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRedirectKeys {
			get {
				return this.inheritRedirectKeysField;
			}
			set {
				this.inheritRedirectKeysField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRedirectPorts {
			get {
				return this.inheritRedirectPortsField;
			}
			set {
				this.inheritRedirectPortsField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRedirectPrinters {
			get {
				return this.inheritRedirectPrintersField;
			}
			set {
				this.inheritRedirectPrintersField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRedirectSmartCards {
			get {
				return this.inheritRedirectSmartCardsField;
			}
			set {
				this.inheritRedirectSmartCardsField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRedirectSound {
			get {
				return this.inheritRedirectSoundField;
			}
			set {
				this.inheritRedirectSoundField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritSoundQuality {
			get {
				return this.inheritSoundQualityField;
			}
			set {
				this.inheritSoundQualityField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritResolution {
			get {
				return this.inheritResolutionField;
			}
			set {
				this.inheritResolutionField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritAutomaticResize {
			get {
				return this.inheritAutomaticResizeField;
			}
			set {
				this.inheritAutomaticResizeField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritUseConsoleSession {
			get {
				return this.inheritUseConsoleSessionField;
			}
			set {
				this.inheritUseConsoleSessionField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritUseCredSsp {
			get {
				return this.inheritUseCredSspField;
			}
			set {
				this.inheritUseCredSspField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRenderingEngine {
			get {
				return this.inheritRenderingEngineField;
			}
			set {
				this.inheritRenderingEngineField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritUsername {
			get {
				return this.inheritUsernameField;
			}
			set {
				this.inheritUsernameField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritICAEncryptionStrength {
			get {
				return this.inheritICAEncryptionStrengthField;
			}
			set {
				this.inheritICAEncryptionStrengthField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRDPAuthenticationLevel {
			get {
				return this.inheritRDPAuthenticationLevelField;
			}
			set {
				this.inheritRDPAuthenticationLevelField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRDPMinutesToIdleTimeout {
			get {
				return this.inheritRDPMinutesToIdleTimeoutField;
			}
			set {
				this.inheritRDPMinutesToIdleTimeoutField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRDPAlertIdleTimeout {
			get {
				return this.inheritRDPAlertIdleTimeoutField;
			}
			set {
				this.inheritRDPAlertIdleTimeoutField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritLoadBalanceInfo {
			get {
				return this.inheritLoadBalanceInfoField;
			}
			set {
				this.inheritLoadBalanceInfoField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritPreExtApp {
			get {
				return this.inheritPreExtAppField;
			}
			set {
				this.inheritPreExtAppField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritPostExtApp {
			get {
				return this.inheritPostExtAppField;
			}
			set {
				this.inheritPostExtAppField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritMacAddress {
			get {
				return this.inheritMacAddressField;
			}
			set {
				this.inheritMacAddressField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritUserField {
			get {
				return this.inheritUserFieldField;
			}
			set {
				this.inheritUserFieldField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritExtApp {
			get {
				return this.inheritExtAppField;
			}
			set {
				this.inheritExtAppField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCCompression {
			get {
				return this.inheritVNCCompressionField;
			}
			set {
				this.inheritVNCCompressionField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCEncoding {
			get {
				return this.inheritVNCEncodingField;
			}
			set {
				this.inheritVNCEncodingField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCAuthMode {
			get {
				return this.inheritVNCAuthModeField;
			}
			set {
				this.inheritVNCAuthModeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCProxyType {
			get {
				return this.inheritVNCProxyTypeField;
			}
			set {
				this.inheritVNCProxyTypeField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCProxyIP {
			get {
				return this.inheritVNCProxyIPField;
			}
			set {
				this.inheritVNCProxyIPField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCProxyPort {
			get {
				return this.inheritVNCProxyPortField;
			}
			set {
				this.inheritVNCProxyPortField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCProxyUsername {
			get {
				return this.inheritVNCProxyUsernameField;
			}
			set {
				this.inheritVNCProxyUsernameField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCProxyPassword {
			get {
				return this.inheritVNCProxyPasswordField;
			}
			set {
				this.inheritVNCProxyPasswordField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCColors {
			get {
				return this.inheritVNCColorsField;
			}
			set {
				this.inheritVNCColorsField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCSmartSizeMode {
			get {
				return this.inheritVNCSmartSizeModeField;
			}
			set {
				this.inheritVNCSmartSizeModeField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritVNCViewOnly {
			get {
				return this.inheritVNCViewOnlyField;
			}
			set {
				this.inheritVNCViewOnlyField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRDGatewayUsageMethod {
			get {
				return this.inheritRDGatewayUsageMethodField;
			}
			set {
				this.inheritRDGatewayUsageMethodField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRDGatewayHostname {
			get {
				return this.inheritRDGatewayHostnameField;
			}
			set {
				this.inheritRDGatewayHostnameField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRDGatewayUseConnectionCredentials {
			get {
				return this.inheritRDGatewayUseConnectionCredentialsField;
			}
			set {
				this.inheritRDGatewayUseConnectionCredentialsField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRDGatewayUsername {
			get {
				return this.inheritRDGatewayUsernameField;
			}
			set {
				this.inheritRDGatewayUsernameField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRDGatewayPassword {
			get {
				return this.inheritRDGatewayPasswordField;
			}
			set {
				this.inheritRDGatewayPasswordField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool InheritRDGatewayDomain {
			get {
				return this.inheritRDGatewayDomainField;
			}
			set {
				this.inheritRDGatewayDomainField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool Expanded {
			get {
				return this.expandedField;
			}
			set {
				this.expandedField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ExpandedSpecified {
			get {
				return this.expandedFieldSpecified;
			}
			set {
				this.expandedFieldSpecified = value;
			}
		}
	}
}
