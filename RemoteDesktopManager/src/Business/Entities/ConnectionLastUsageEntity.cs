/*
 * Records when a connection was last opened, modified and viewed, along with its name, group and
 * type. FromDataRow fills only the ID and the three timestamps from a database row, so Name, Group
 * and Type must be set some other way.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
  using System;
  using System.Data;
  using Daldevel.RemoteDesktopManager.Business.Entities.Database;
  using Daldevel.Utils;

  [JsonPartial(Includes = new int[] { 0 })]
  public class ConnectionLastUsageEntity
  {
    #region Properties

    public string Group { get; set; }

    public Guid Id { get; set; }

    public DateTime? LastModifiedOn { get; set; }

    public DateTime? LastOpenedOn { get; set; }

    public DateTime? LastViewedOn { get; set; }

    public string Name { get; set; }

    public ConnectionType Type { get; set; }

    #endregion

    #region Methods

    public void FromDataRow(DataRow row)
    {
      // A null row leaves the entity unchanged instead of throwing.
      if (row == null)
        return;
      // The ID is read from the ConnectionsID column, not from a column named Id.
      Id = ListUtils.GetValue<Guid>(row, "ConnectionsID");
      LastOpenedOn = ListUtils.GetValue<DateTime?>(row, "LastOpenedOn");
      LastModifiedOn = ListUtils.GetValue<DateTime?>(row, "LastModifiedOn");
      LastViewedOn = ListUtils.GetValue<DateTime?>(row, "LastViewedOn");
    }

    #endregion
  }
}
