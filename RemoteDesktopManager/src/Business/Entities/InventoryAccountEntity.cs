/*
 * Represents one user account found by an inventory scan of a device. It converts between three
 * forms: a database row (FromDataRow), a dictionary of column values for writing (ToFields) and
 * the scan's RemoteAccount object (FromSource and ToRemoteAccount). FromSource stores
 * InstallDateTime in UTC, while FromDataRow converts the stored value to local time, so the kind
 * of that date depends on how the instance was filled. GetUniqueIdentifierFields names the few
 * columns that identify an account, while ToFields adds the scan ID and every remaining attribute.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
  using System;
  using System.ComponentModel;
  using System.Data;
  using System.Collections.Generic;
  using global::A;
  using Daldevel.RemoteDesktopManager.Business.Entities.Database;
  using Daldevel.Utils;

  [JsonPartial(Includes = new int[] { 0 })]
  public class InventoryAccountEntity : InventoryGenericEntity, IInventoryGenericEntity, IInventoryEntity
  {
    #region Constructors

    // Does not run the parameterless constructor, so no fresh ID or empty-string defaults are set.
    // Every property comes from the row.
    public InventoryAccountEntity(DataRow row)
    {
      FromDataRow(row);
    }

    public InventoryAccountEntity()
    {
      this.Caption = string.Empty;
      this.ClassName = string.Empty;
      this.Description = string.Empty;
      this.Domain = string.Empty;
      // Each new entity gets a fresh ID. FromDataRow overwrites it with the stored one.
      this.ID = Guid.NewGuid();
      this.Name = string.Empty;
      this.SID = string.Empty;
      this.Status = string.Empty;
    }

    #endregion

    #region Properties

    [DefaultValue("")]
    public string Caption { get; set; }

    [DefaultValue("")]
    public string ClassName { get; set; }

    [DefaultValue("")]
    public string Description { get; set; }

    public Guid DeviceID { get; set; }

    [DefaultValue("")]
    public string Domain { get; set; }

    public Guid ID { get; set; }

    public DateTime? InstallDateTime { get; set; }

    [DefaultValue(false)]
    public bool LocalAccount { get; set; }

    [DefaultValue("")]
    public string Name { get; set; }

    public Guid ScanID { get; set; }

    [DefaultValue("")]
    public string SID { get; set; }

    [DefaultValue(0)]
    public int SIDType { get; set; }

    [DefaultValue("")]
    public string Status { get; set; }

    // The table and key column names for this entity's InventoryAccounts records.
    public string IDFieldName => "ID";
    public string TableName => "InventoryAccounts";

    #endregion

    #region Methods

    public override string ToString()
    {
      return this.Name;
    }

    public void FromDataRow(DataRow row)
    {
      ID = ListUtils.GetValue<Guid>(row, "ID");
      DeviceID = ListUtils.GetValue<Guid>(row, "InventoryDeviceID");
      ScanID = ListUtils.GetValue<Guid>(row, "InventoryScanID");
      Caption = ListUtils.GetValue<string>(row, "Caption");
      ClassName = ListUtils.GetValue<string>(row, "ClassName");
      Description = ListUtils.GetValue<string>(row, "Description");
      Domain = ListUtils.GetValue<string>(row, "Domain");
      // The stored value is UTC and is converted to local time here, the reverse of the conversion
      // in FromSource.
      InstallDateTime = DateUtils.ConvertUtcToLocalTime(ListUtils.GetValue<DateTime?>(row, "InstallDateTime"));
      LocalAccount = ListUtils.GetValue<bool>(row, "LocalAccount", false);
      Name = ListUtils.GetValue<string>(row, "Name");
      SID = ListUtils.GetValue<string>(row, "SID");
      SIDType = ListUtils.GetValue<int>(row, "SIDType", 0);
      Status = ListUtils.GetValue<string>(row, "Status");
    }

    public RemoteAccount ToRemoteAccount()
    {
      // A null InstallDateTime becomes DateTime.MinValue, the same marker FromSource turns back
      // into null. Convert.ToUInt16 throws OverflowException if SIDType is negative or above
      // 65535.
      return new RemoteAccount()
      {
        Caption = this.Caption,
        ClassName = this.ClassName,
        Description = this.Description,
        Domain = this.Domain,
        InstallDate = this.InstallDateTime ?? DateTime.MinValue,
        LocalAccount = this.LocalAccount,
        Name = this.Name,
        SID = this.SID,
        SIDType = Convert.ToUInt16(this.SIDType),
        Status = this.Status
      };
    }

    #endregion

    #region IInventoryGenericEntity Members

    public override Dictionary<string, object> GetUniqueIdentifierFields()
    {
      // Only these five columns identify an account. ID, ScanID, SID, ClassName, Description,
      // InstallDateTime and Status are left out, so they may differ between records that match on
      // these values.
      return new Dictionary<string, object>() {
        { "InventoryDeviceID", this.DeviceID },
        { "Caption", this.Caption },
        { "Domain", this.Domain },
        { "Name", this.Name },
        { "LocalAccount", this.LocalAccount },
      };
    }

    /// <summary>
    /// The source must be of the type it was generated for, otherwise throw an exception (InvalidInventoryParameterException)
    /// </summary>
    /// <param name="source">Source from which to extract the entity</param>
    public override void FromSource(object source)
    {
      // Any source that is not a RemoteAccount, including null, throws before any property is
      // changed. ID, DeviceID and ScanID are never set here and must already hold the right values
      // before ToFields is used.
      RemoteAccount account = source as RemoteAccount;
      if (account == null)
        throw new InvalidInventoryParameterException();

      Caption = account.Caption;
      ClassName = account.ClassName;
      Description = account.Description;
      Domain = account.Domain;
      // DateTime.MinValue marks an unknown install date and becomes null. Any other date is
      // converted to UTC before it is stored.
      InstallDateTime = account.InstallDate == DateTime.MinValue ? (DateTime?)null : account.InstallDate.ToUniversalTime();
      LocalAccount = account.LocalAccount;
      Name = account.Name;
      SID = account.SID;
      SIDType = account.SIDType;
      Status = account.Status;
    }

    /// <summary>
    /// Convert a entity to a dictionnary, for database access purpose.
    /// </summary>
    public override Dictionary<string, object> ToFields()
    {
      // Holds the scan ID and every attribute but not ID, which is missing from the returned
      // fields.
      return new Dictionary<string, object>() {
        { "InventoryDeviceID", this.DeviceID },
        { "InventoryScanID", this.ScanID },

        { "Caption", this.Caption },
        { "ClassName", this.ClassName },
        { "Description", this.Description },
        { "Domain", this.Domain },
        { "InstallDateTime", this.InstallDateTime },
        { "LocalAccount", this.LocalAccount },
        { "Name", this.Name },
        { "SID", this.SID },
        { "SIDType", this.SIDType },
        { "Status", this.Status },
      };
    }

    #endregion

  }
}
