// The SessionLogs settings pages (another version's copies) name this version's settings page base,
// BaseSettingsViewController, as ConnectionEditorController (entry editors and their tabs) and
// SettingsControllerBase (tab pages): the same base, its handle, coder and descriptor constructors.
global using ConnectionEditorController = Daldevel.RemoteDesktopManager.BaseSettingsViewController;
global using SettingsControllerBase = Daldevel.RemoteDesktopManager.BaseSettingsViewController;
// Their dialogs (gateway credentials, port forward, drives, scaling level, Hyper-V instance) name the dialog
// controller base, Client.BaseViewController, DialogBase.
global using DialogBase = Client.BaseViewController;
