// The security preferences and the business security provider service name this version's
// AdvancedEncryptionManager (GenerateEncryptionInfo, DerivePasswordWithoutSalt) UnsafeAdvancedEncryptionManager.
global using UnsafeAdvancedEncryptionManager = Daldevel.RemoteDesktopManager.Managers.AdvancedEncryptionManager;
