using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Common parts of the association between a document and a HashiCorp Vault
    /// </summary>
    public interface IHashiCorpVaultEntity
    {
        /// <summary>
        /// Members shared by every document linked to a HashiCorp Vault.
        /// </summary>
        HashiCorpVaultEngineType EngineType { get; set; }

        Image Image { get; }

        string Name { get; set; }
    }
}
