/*
 * Holds one domain record from an inventory scan; each new instance gets its own identifier and an
 * empty name, and the scan link is set later.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
  using Daldevel.RemoteDesktopManager.Business.Entities.Database;
  using System;
  using System.ComponentModel;

  public class InventoryADDomainEntity
  {
    #region Constructors

    public InventoryADDomainEntity()
    {
      // A new domain record gets its own identifier immediately.
      this.ID = Guid.NewGuid();
      this.Name = string.Empty;
    }

    #endregion

    #region Properties

    public Guid ID { get; set; }

    [DefaultValue("")]
    public string Name { get; set; }

    /// <summary>
    /// Stays Guid.Empty after construction until a caller assigns the owning scan's ID.
    /// </summary>
    public Guid ScanID { get; set; }

    #endregion
  }
}
