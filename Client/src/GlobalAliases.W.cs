// Settings views and connectors outside namespace Client (and GTK views that import only Business) name the front
// end's descriptor attributes bare; they stand once, in Client.
global using EditorForTypeDescriptorAttribute = Client.EditorForTypeDescriptorAttribute;
global using EditorForAddOnAttribute = Client.EditorForAddOnAttribute;
global using ConnectorForConnectionTypeDescriptorAttribute = Client.ConnectorForConnectionTypeDescriptorAttribute;
global using IServiceExtensions = Daldevel.RemoteDesktopManager.Services.IServiceExtensions;
// The SessionLogs settings pages (another version's copies) take the descriptor they edit as EditorContext (entry
// editors and tabs) or ControllerContext (tab pages) and hand it to BaseSettingsViewController's descriptor constructor.
global using EditorContext = Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor;
global using ControllerContext = Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor;
