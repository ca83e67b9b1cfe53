namespace Daldevel.RemoteDesktopManager.Business.Entities
{
  using System;
  using System.ComponentModel;
  using System.Xml.Serialization;
  using Newtonsoft.Json;
  using Daldevel.RemoteDesktopManager;
  using Daldevel.Utils;

  [JsonPartial]
  public class ConnectionInfoEntity
  {
    /// <summary>True for an entry of the user's private vault.</summary>
    public bool IsPrivate { get; set; }

    /// <summary>The ID the entry had before it was copied or moved.</summary>
    public Guid OriginalId { get; set; }

    /// <summary>The ID of the entry's parent, as text.</summary>
    public string ParentID { get; set; }

    public ConnectionInfoEntity[] ToSingleArray() => new[] { this };

    #region Variables

    /// <summary>
    /// Setting this to Delete also clears Data and the display metadata through TrimData.
    /// </summary>
    private IntelligentCacheAction intelligentCacheAction;
    private ConnectionMetaDataEntity metaData;
    private string data = string.Empty;
    /// <summary>
    /// Lazily split from GroupMain; the GroupMain setter resets it to null so it is rebuilt on the
    /// next read.
    /// </summary>
    private string[] splittedGroupMain;

    #endregion

    #region Constructors

    public ConnectionInfoEntity()
    {
      // Empty GUID and empty Data make IsValid return false until real values are assigned.
      ID = Guid.Empty;
      SecurityGroup = Guid.Empty;
      Data = string.Empty;

      // Default constructor should not instantiate for XML serialization purpose

      RepositoryID = null; // XML take null
      // Set through the property, so the Data setter has already cleared this; the assignment is
      // kept for clarity.
      DeserializedConnection = null;
    }

    #endregion

    #region Entities Properties

    /// <summary>
    /// List of group that has access to that item saved in a cache to avoid out of group that would have access.
    /// </summary>
    [XmlIgnore]
    public string[] CachedSecurityGroups { get; set; }

    /// <summary>
    /// Computed on first read and cached; it is only invalidated when the GroupMain setter on this
    /// class is used.
    /// </summary>
    public string[] SplittedGroupMain
    {
      get
      {
        if (this.splittedGroupMain == null)
        {
          this.splittedGroupMain = Connection.SplitGroups(this.GroupMain);
        }

        return this.splittedGroupMain;
      }
    }

    #endregion

    #region Properties

    [DefaultValue(0)]
    public int AttachmentCount { get; set; }

    [DefaultValue(0)]
    public int AttachmentPrivateCount { get; set; }

    [XmlIgnore]
    public ConnectionType ConnectionType { get; set; }

    /// <summary>
    /// Icon for general XML output
    /// </summary>
    public string ConnexionTypeIcon { get; set; }

    /// <summary>
    /// Connection type as string for general XML output
    /// </summary>
    public string ConnexionTypeString { get; set; }

    [DefaultValue("")]
    public string Data
    {
      get { return this.data; }
      set
      {
        // Any change to Data, including an identical value, drops the cached connection so it
        // cannot disagree with Data.
        this.data = value;
        // Clear the deserialized connection to ensure it is out of date with the data
        this.DeserializedConnection = null;
      }
    }

    [XmlIgnore]
    [JsonIgnore]
    public Connection DeserializedConnection { get; set; }

    /// <summary>
    /// These read-only members go through MetaData, which is created on first access, so they never
    /// hit a null metadata object.
    /// </summary>
    public string Group { get { return MetaData.Group; } }

    /// <summary>
    /// Group main for general input.
    /// </summary>        
    public string GroupMain
    {
      get
      {
        return MetaData.GroupMain;
      }
      set
      {
        // Writing to MetaData directly bypasses this reset, so the cached split could then be
        // stale.
        this.MetaData.GroupMain = value;
        this.splittedGroupMain = null;
      }
    }

    public string[] Groups { get { return MetaData.Groups; } }

    [DefaultValue(0)]
    public int HandbookCount { get; set; }

    public Guid ID { get; set; }

    [DefaultValue(IntelligentCacheAction.AddUpdate)]
    public IntelligentCacheAction IntelligentCacheAction
    {
      get { return intelligentCacheAction; }
      set
      {
        this.intelligentCacheAction = value;
        // Removing an entry needs only its identity, so the payload and descriptive fields are
        // dropped.
        if (intelligentCacheAction == IntelligentCacheAction.Delete)
          this.TrimData();
      }
    }

    [DefaultValue(0)]
    public int InventoryReportCount { get; set; }

    public ConnectionMetaDataEntity MetaData
    {
      get
      {
        // Lazy creation means that reading MetaData always returns a usable object, even after
        // MetaData has been set to null.
        if (metaData == null)
        {
          metaData = new ConnectionMetaDataEntity();
        }

        return metaData;
      }

      set
      {
        metaData = value;
      }
    }

    [XmlIgnore]
    public string MetaDataString
    {
      get
      {
        // Empty metadata serializes to null rather than to an empty XML document.
        if (this.MetaData.IsEmpty)
          return null;
        return Managers.SerializationManager.SaveObjectToString(this.MetaData);
      }
      set
      {
        // A null or empty string resets to fresh metadata instead of attempting to deserialize it.
        if (string.IsNullOrEmpty(value))
        {
          this.MetaData = new ConnectionMetaDataEntity();
          return;
        }
        this.MetaData = Managers.SerializationManager.LoadObjectFromString<ConnectionMetaDataEntity>(value, false);
      }
    }

    public string Name { get { return MetaData.Name; } }

    [DefaultValue(null)]
    public Guid? RepositoryID { get; set; }

    public Guid SecurityGroup { get; set; }

    [DefaultValue(0)]
    public int TodoOpenCount { get; set; }

    [XmlIgnore]
    public byte[] Version { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Copy the data and metadata. The DeserializedConnection is deep copied.
    /// </summary>
    public ConnectionInfoEntity Clone()
    {
      // The memberwise copy still shares the metadata and the deserialized connection, so both are
      // replaced below.
      var clone = this.MemberwiseClone() as ConnectionInfoEntity;
      if (clone == null)
        return null;
      // Assigning Data through its setter clears the clone's DeserializedConnection, which is then
      // set explicitly afterwards.
      clone.Data = this.Data;
      clone.ConnectionType = ConnectionType;
      clone.Version = Version;
      clone.MetaData = this.MetaData.Clone();
      if (this.DeserializedConnection != null)
      {
        clone.DeserializedConnection = this.DeserializedConnection.Clone(true, true);
      }
      else
      {
        clone.DeserializedConnection = null;
      }

      return clone;
    }

    public ConnectionInfoEntity CloneForIntelligentCacheActionDelete()
    {
      // This is a minimal record for a cache delete. Setting IntelligentCacheAction to Delete in
      // the initializer runs TrimData before the MetaData values are filled in, so Name and Group
      // survive in the result.
      return new ConnectionInfoEntity
      {
        ID = this.ID,
        RepositoryID = this.RepositoryID,
        SecurityGroup = this.SecurityGroup,
        ConnectionType = this.ConnectionType,
        Version = Version,
        IntelligentCacheAction = IntelligentCacheAction.Delete,
        MetaData = {Name = MetaData.Name, Group = this.MetaData.Group, ConnectionType = this.MetaData.ConnectionType, ConnectionSubType = this.MetaData.ConnectionSubType, ConnectionMasterSubType = this.MetaData.ConnectionMasterSubType}
      };
    }

    /// <summary>
    /// Call Clone and resetGroupName defines if the group need to be reset.
    /// </summary>
    public ConnectionInfoEntity Copy(bool resetGroupName)
    {
      var clone = this.Clone();
      if (resetGroupName)
      {
        // Resets only the clone's metadata; the source entry's metadata was cloned and stays
        // untouched.
        clone.MetaData.ResetGroupMain();
      }

      return clone;
    }

    public bool IsValid()
    {
      return this.ID != Guid.Empty && !string.IsNullOrEmpty(this.Data);
    }

    public override string ToString()
    {
      // Group entries display their Group value rather than a path.
      if (this.ConnectionType == ConnectionType.Group)
      {
        return this.Group;
      }

      var path = StringUtils.NullToEmpty(this.GroupMain);
      var name = StringUtils.NullToEmpty(this.Name);

      // For example, a GroupMain of "Servers" and a Name of "Web01" give "Servers/Web01", assuming
      // the trailing-slash helper adds "/". An empty side returns the other side alone.
      if (string.IsNullOrEmpty(this.GroupMain))
        return name;
      if (string.IsNullOrEmpty(name))
        return this.GroupMain;
      return StringUtils.EnsureTraillingSlash(path) + name;
    }

    private void TrimData()
    {
      Data = string.Empty;
      this.MetaData.Image = null;
      this.MetaData.Name = string.Empty;
      this.MetaData.Description = string.Empty;
    }

    #endregion
  }
}
