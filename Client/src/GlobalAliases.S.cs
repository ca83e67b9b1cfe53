// The front end calls the core's basic encryption helpers by their older name (UnsafeEncryptionManager:
// CalculateMD5, GenerateKey); the core holds them as Managers.EncryptionManager.
global using UnsafeEncryptionManager = Daldevel.RemoteDesktopManager.Managers.EncryptionManager;
