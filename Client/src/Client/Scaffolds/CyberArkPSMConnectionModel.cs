/*
 * Adapts a CyberArkPSMConnection for AppKit bindings, exposing its fields under lowercase Cocoa
 * keys and keeping key-value observers and .NET PropertyChanged listeners informed of edits.
 * Getters read straight from the wrapped connection and turn a null field into an empty string.
 * Setters change the field only when the value differs, bracketing the assignment with manual
 * Will/Did notifications because automatic notification is switched off for those keys. The AAM
 * and jump connection pickers are built once per instance from ConnectionManager and matched to
 * the stored IDs case-insensitively. The dependent-key methods at the end tell KVO which derived
 * values to refresh when an ID or template changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Linq;
using CoreGraphics;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	public class CyberArkPSMConnectionModel : NSObject
	{		    
        /// <summary>
        /// Backing connection: every exported field property reads from and writes to this object,
        /// so edits land on the instance passed to the constructor.
        /// </summary>
        private CyberArkPSMConnection _cyberArkPSMConnection;
        /// <summary>
        /// Filled on the first read of AvailableCyberArkAAMConnections and not cleared afterwards,
        /// so connections added to ConnectionManager later don't appear for this instance.
        /// </summary>
        private ConnectionModel[] _availableCyberArkAAMConnections;
        /// <summary>
        /// Filled on the first read of AvailableCyberArkJumpConnections and held for the life of
        /// the instance.
        /// </summary>
        private ConnectionModel[] _cyberArkJumpConnections;

        /// <summary>
        /// Used when the native side creates the object from a handle; starting with an empty
        /// connection makes the getters return empty strings instead of null.
        /// </summary>
        public CyberArkPSMConnectionModel(IntPtr handle) : base(handle)
	    {
		    _cyberArkPSMConnection = new CyberArkPSMConnection();
	    }
        
	    /// <summary>
	    /// Wraps the caller's connection, so changes made through bindings go straight into that
	    /// object.
	    /// </summary>
	    public CyberArkPSMConnectionModel(CyberArkPSMConnection cyberArkPSMConnection)
	    {
		    _cyberArkPSMConnection = cyberArkPSMConnection;
	    }

	    /// <summary>
	    /// Raised alongside KVO for .NET-side listeners; it carries the C# property name, such as
	    /// "Component", while KVO uses the exported key, such as "component".
	    /// </summary>
	    public event PropertyChangedEventHandler PropertyChanged;

	    protected void OnPropertyChanged(string name)
	    {
		    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	    }
        
		
	    [Export("component")]
	    public string Component
	    {
		    get
            {
			    // A null wrapped connection yields null, while a null field yields "", so a
			    // freshly created connection shows empty text fields in bound controls.
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.Component ?? string.Empty;
		    }
		    set
		    {
			    // Comparing first keeps a binding that writes back the same value from posting
			    // notifications. Will/Did must surround the assignment so observers can read the
			    // old and the new value, and since automatic notification is off for this key
			    // these are its only change notices.
			    if (_cyberArkPSMConnection.Component != value)
			    {
				    WillChangeValue("component");
				    _cyberArkPSMConnection.Component = value;
				    DidChangeValue("component");
				    OnPropertyChanged("Component");
			    }
		    }
	    }
		
	    [Export("cyberArkAAMConnectionID")]
	    public string CyberArkAAMConnectionID
	    {
		    get
            {
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.CyberArkAAMConnectionID ?? string.Empty;
		    }
		    set
		    {
			    // Changing this ID also changes cyberArkAAMConnection, which KVO learns through
			    // KeyPathsForValuesAffectingCyberArkAAMConnection.
			    if (_cyberArkPSMConnection.CyberArkAAMConnectionID != value)
			    {
				    WillChangeValue("cyberArkAAMConnectionID");
				    _cyberArkPSMConnection.CyberArkAAMConnectionID = value;
				    DidChangeValue("cyberArkAAMConnectionID");
				    OnPropertyChanged("CyberArkAAMConnectionID");
			    }
		    }
	    }
		
	    [Export("cyberArkJumpConnectionID")]
	    public string CyberArkJumpConnectionID
	    {
		    get
            {
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.CyberArkJumpConnectionID ?? string.Empty;
		    }
		    set
		    {
			    // Changing this ID also refreshes cyberArkJumpConnection and availableComponents
			    // through the dependent-key methods at the end of the class.
			    if (_cyberArkPSMConnection.CyberArkJumpConnectionID != value)
			    {
				    WillChangeValue("cyberArkJumpConnectionID");
				    _cyberArkPSMConnection.CyberArkJumpConnectionID = value;
				    DidChangeValue("cyberArkJumpConnectionID");
				    OnPropertyChanged("CyberArkJumpConnectionID");
			    }
		    }
	    }
		
	    [Export("cyberArkServer")]
	    public string CyberArkServer
	    {
		    get
            {
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.CyberArkServer ?? string.Empty;
		    }
		    set
		    {
			    if (_cyberArkPSMConnection.CyberArkServer != value)
			    {
				    WillChangeValue("cyberArkServer");
				    _cyberArkPSMConnection.CyberArkServer = value;
				    DidChangeValue("cyberArkServer");
				    OnPropertyChanged("CyberArkServer");
			    }
		    }
	    }
		
	    [Export("domain")]
	    public string Domain
	    {
		    get
            {
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.Domain ?? string.Empty;
		    }
		    set
		    {
			    if (_cyberArkPSMConnection.Domain != value)
			    {
				    WillChangeValue("domain");
				    _cyberArkPSMConnection.Domain = value;
				    DidChangeValue("domain");
				    OnPropertyChanged("Domain");
			    }
		    }
	    }
		
	    [Export("host")]
	    public string Host
	    {
		    get
            {
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.Host ?? string.Empty;
		    }
		    set
		    {
			    if (_cyberArkPSMConnection.Host != value)
			    {
				    WillChangeValue("host");
				    _cyberArkPSMConnection.Host = value;
				    DidChangeValue("host");
				    OnPropertyChanged("Host");
			    }
		    }
	    }
	    
        [Export("password")]
	    public string Password
	    {
		    get
            {
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.Password ?? string.Empty;
		    }
		    set
		    {
			    if (_cyberArkPSMConnection.Password != value)
			    {
				    WillChangeValue("password");
				    _cyberArkPSMConnection.Password = value;
				    DidChangeValue("password");
				    OnPropertyChanged("Password");
			    }
		    }
	    }
	    
        [Export("privilegedAccount")]
	    public string PrivilegedAccount
	    {
		    get
            {
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.PrivilegedAccount ?? string.Empty;
		    }
		    set
		    {
			    if (_cyberArkPSMConnection.PrivilegedAccount != value)
			    {
				    WillChangeValue("privilegedAccount");
				    _cyberArkPSMConnection.PrivilegedAccount = value;
				    DidChangeValue("privilegedAccount");
				    OnPropertyChanged("PrivilegedAccount");
			    }
		    }
	    }
	    
        [Export("safePassword")]
	    public string SafePassword
	    {
		    get
            {
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.SafePassword ?? string.Empty;
		    }
		    set
		    {
			    if (_cyberArkPSMConnection.SafePassword != value)
			    {
				    WillChangeValue("safePassword");
				    _cyberArkPSMConnection.SafePassword = value;
				    DidChangeValue("safePassword");
				    OnPropertyChanged("SafePassword");
			    }
		    }
	    }
	    
        [Export("templateID")]
	    public string TemplateID
	    {
		    get
            {
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.TemplateID ?? string.Empty;
		    }
		    set
		    {
			    // TemplateName depends on this key, so setting it refreshes the displayed template
			    // name as well.
			    if (_cyberArkPSMConnection.TemplateID != value)
			    {
				    WillChangeValue("templateID");
				    _cyberArkPSMConnection.TemplateID = value;
				    DidChangeValue("templateID");
				    OnPropertyChanged("TemplateID");
			    }
		    }
	    }
	    
        [Export("useMyAccountSettings")]
	    public bool UseMyAccountSettings
	    {
		    get
            {
			    // With no wrapped connection the flag reads as false rather than failing.
			    if (_cyberArkPSMConnection == null)
			    {
				    return false;
			    }
                
			    return _cyberArkPSMConnection.UseMyAccountSettings;
		    }
		    set
		    {
			    if (_cyberArkPSMConnection.UseMyAccountSettings != value)
			    {
				    WillChangeValue("useMyAccountSettings");
				    _cyberArkPSMConnection.UseMyAccountSettings = value;
				    DidChangeValue("useMyAccountSettings");
				    OnPropertyChanged("UseMyAccountSettings");
			    }
		    }
	    }
	    
        [Export("username")]
	    public string Username
	    {
		    get
            {
			    if (_cyberArkPSMConnection == null)
			    {
				    return null;
			    }
                
			    return _cyberArkPSMConnection.Username ?? string.Empty;
		    }
		    set
		    {
			    if (_cyberArkPSMConnection.Username != value)
			    {
				    WillChangeValue("username");
				    _cyberArkPSMConnection.Username = value;
				    DidChangeValue("username");
				    OnPropertyChanged("Username");
			    }
		    }
	    }
        
        /// <summary>
        /// Cocoa asks this per key; returning false for the twelve field keys prevents a second,
        /// automatic notification around setters that already post their own. Every other key gets
        /// true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
	        string[] customNotificationKeys = null;
	        
	        if (customNotificationKeys != null && customNotificationKeys.Contains(key))
		        return false;
	        
	        switch(key) {
			        case "component":
			        case "cyberArkAAMConnectionID":
			        case "cyberArkJumpConnectionID":
			        case "cyberArkServer":
			        case "domain":
			        case "host":
			        case "password":
			        case "privilegedAccount":
			        case "safePassword":
			        case "templateID":
			        case "useMyAccountSettings":
			        case "username":
				        return false;
		        }
	       
	        return true;
        }
        
	    [Export("availableComponents")]
	    public string[] AvailableComponents
	    {
		    get
		    {
				// Components come from the selected jump connection; any missing link in the chain
				// gives an empty array. For example, with no jump connection selected, bound
				// pickers show no components.
				return CyberArkJumpConnection?.CyberArkPSM?.CyberArkPSMConnection?.ComponentList?.ToArray() ?? new string[0];

		    }
	    }
	    
	    [Export("availableCyberArkAAMConnections")]
	    public ConnectionModel[] AvailableCyberArkAAMConnections
	    {
		    get
		    {
			    if (_availableCyberArkAAMConnections == null)
			    {
					// Keeps only credential entries whose resolver is CyberArk AAM and wraps each
					// in a ConnectionModel for binding.
					_availableCyberArkAAMConnections = ConnectionManager.Connections.Where(p => p.ConnectionType == ConnectionType.Credential && p.Credentials.CredentialType == CredentialResolverConnectionType.CyberArkAAM).Select(c => new ConnectionModel(c)).ToArray();
				}
		        
			    return _availableCyberArkAAMConnections;
		    }
	    }

	    [Export("cyberArkAAMConnection")]
        public ConnectionModel CyberArkAAMConnection
	    {
		    get
		    {
                // Both sides are lowercased, so an ID stored as "ABC" matches a connection whose
                // ID is "abc"; when nothing matches, the result is null.
                return AvailableCyberArkAAMConnections.FirstOrDefault(p => p.ID.ToLower() == this.CyberArkAAMConnectionID.ToLower());
	            
		    }
		    set
		    {
			    // Clearing the selection stores an empty ID rather than null. The ID setter posts
			    // its own cyberArkAAMConnectionID notifications, nested inside this pair.
			    WillChangeValue("cyberArkAAMConnection");
			    
			    if (value == null)
				    this.CyberArkAAMConnectionID = String.Empty;
			    else 
				    this.CyberArkAAMConnectionID = value.ID;
			    
			    DidChangeValue("cyberArkAAMConnection");
		    }
	    }
	    
	    [Export("availableCyberArkJumpConnections")]
	    public ConnectionModel[] AvailableCyberArkJumpConnections
	    {
		    get
		    {
			    if (_cyberArkJumpConnections == null)
			    {
					// Only connections of the CyberArkJump type are offered as jump hosts.
					_cyberArkJumpConnections = ConnectionManager.Connections.Where(p => p.ConnectionType == ConnectionType.CyberArkJump).Select(c => new ConnectionModel(c)).ToArray();
				}
		        
			    return _cyberArkJumpConnections;
		    }
	    }

	    [Export("cyberArkJumpConnection")]
        public ConnectionModel CyberArkJumpConnection
	    {
		    get
		    {
                // With a null ID the comparison is against null, which no lowered ID equals, so
                // the result is null.
                return AvailableCyberArkJumpConnections.FirstOrDefault(p => p.ID.ToLower() == this.CyberArkJumpConnectionID?.ToLower());
	            
		    }
		    set
		    {
			    WillChangeValue("cyberArkJumpConnection");
			    
			    if (value == null)
				    this.CyberArkJumpConnectionID = String.Empty;
			    else 
				    this.CyberArkJumpConnectionID = value.ID;
			    
			    DidChangeValue("cyberArkJumpConnection");
			    
			    // A new jump connection can bring a different component list, so a component
			    // missing from it is cleared. For example, a component "X" that the new list lacks
			    // becomes "", while an empty component is left unchanged.
			    if(!String.IsNullOrEmpty(Component))
				    if(!AvailableComponents.Contains(Component))
					    Component = String.Empty;
		    }
	    }
	    

        /// <summary>
        /// Gives code access to the business object being edited; it is not exported, so bindings
        /// can't observe it.
        /// </summary>
        public CyberArkPSMConnection CyberArkPSMConnection
        {
	        get { return _cyberArkPSMConnection; }
        }
        
        [Export("templateName")]
        public string TemplateName
        {
	        get
	        {
		        // Looked up again on every read rather than stored, so it follows the current
		        // TemplateID.
		        return TemplateManager.GetTemplateName(TemplateManager.FindSharedTemplate(TemplateID));
	        }
        }
        
        [Export("keyPathsForValuesAffectingTemplateName")]
        public static NSSet KeyPathsForValuesAffectingTemplateName()
        {
	        // Makes KVO re-read templateName whenever templateID changes, because the name is
	        // derived from the ID.
	        return new NSSet("templateID");
        }
		
        [Export("keyPathsForValuesAffectingCyberArkJumpConnection")]
        public static NSSet KeyPathsForValuesAffectingCyberArkJumpConnection()
        {
	        // The selected jump connection is derived from its ID, so a change to the ID refreshes
	        // bound selection controls.
	        return new NSSet("cyberArkJumpConnectionID");
        }
		
        [Export("keyPathsForValuesAffectingCyberArkAAMConnection")]
        public static NSSet KeyPathsForValuesAffectingCyberArkAAMConnection()
        {
	        // The selected AAM connection is found through this ID, so any change to it
	        // re-evaluates the selection.
	        return new NSSet("cyberArkAAMConnectionID");
        }
		
        [Export("keyPathsForValuesAffectingAvailableComponents")]
        public static NSSet KeyPathsForValuesAffectingAvailableComponents()
        {
	        // The component list is read through the selected jump connection, so it is refreshed
	        // whenever that connection's ID changes.
	        return new NSSet("cyberArkJumpConnectionID");
        }
    }
}
