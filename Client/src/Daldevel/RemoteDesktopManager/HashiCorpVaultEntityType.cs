namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What a node of the HashiCorp Vault entry pickers' path lists stands for: the engines' folder,
    /// an engine, a secret or one of a secret's versions.
    /// </summary>
    public enum HashiCorpVaultEntityType
    {
        Folder,
        Engine,
        Secret,
        Version,
    }
}
