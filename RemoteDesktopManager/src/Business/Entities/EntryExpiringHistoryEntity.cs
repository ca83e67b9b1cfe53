/*
 * Describes an entry that has an expiration date: the connection it belongs to, its name, group,
 * description, type and subtype, its repository and an ExpiresInDays value. An instance starts
 * empty and is then filled from a database row by FromDataRow. That method returns the same
 * instance, so creating and loading can be chained in one expression.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
  using System;
  using System.Data;
  using System.Security;
  using System.Security.Cryptography.X509Certificates;
  using Daldevel.RemoteDesktopManager.Business.Entities.Database;
  using Daldevel.Svn;
  using Daldevel.Utils;

  public class EntryExpiringHistoryEntity
  {
    #region Constructors

    public EntryExpiringHistoryEntity()
    {
    }

    #endregion

    #region Properties

    public Guid ConnectionID { get; set; }

    public string ConnectionSubType { get; set; }

    public ConnectionType ConnectionType { get; set; }

    public string Description { get; set; }

    public DateTime Expiration { get; set; }

    public ExpiresInDays ExpiresInDays { get; set; }

    public string GroupName { get; set; }

    public int ID { get; set; }

    public string Name { get; set; }

    public Guid RepositoryID { get; set; }

    #endregion

    #region Methods

    public EntryExpiringHistoryEntity FromDataRow(DataRow row)
    {
      ID = ListUtils.GetValue<int>(row, "ID", 0);
      // The connection's ID comes from the ConnectionsID column, while ID holds the row's own
      // integer key.
      ConnectionID = ListUtils.GetValue<Guid>(row, "ConnectionsID");
      this.Description = ListUtils.GetValue<string>(row, "Description");
      this.Name = ListUtils.GetValue<string>(row, "Name");
      this.GroupName = ListUtils.GetValue<string>(row, "GroupName");
      // The stored integer is cast straight to the ExpiresInDays enum, with 0 passed as the
      // fallback when the column gives no value.
      ExpiresInDays = (ExpiresInDays)ListUtils.GetValue<int>(row, "ExpiresInDays", 0);
      Expiration = ListUtils.GetValue<DateTime>(row, "Expiration");
      // Same pattern as ExpiresInDays: an integer column cast to ConnectionType, with 0 as the
      // fallback.
      ConnectionType = (ConnectionType)ListUtils.GetValue<int>(row, "ConnectionType", 0);
      this.ConnectionSubType = ListUtils.GetValue<string>(row, "ConnectionSubType");
      RepositoryID = ListUtils.GetValue<Guid>(row, "RepositoryID");
      return this;
    }

    #endregion
  }
}
