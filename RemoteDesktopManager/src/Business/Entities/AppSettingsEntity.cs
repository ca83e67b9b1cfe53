/*
 * Two plain data holders for a named application setting: its value, an encryption flag and
 * creation and modification audit fields. Both constructors set every string property to empty,
 * because the DefaultValue("") attributes only describe a default and never assign one. The two
 * classes carry the same members, but only AppSettingsEntity lets ModifiedDate be null.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
  using System;
  using System.ComponentModel;
  using Daldevel.RemoteDesktopManager.Business.Entities.Database;
  using Daldevel.Utils;

  public class AppSettingEntity
  {
    public AppSettingEntity() {
      this.Name = string.Empty;
      this.Value = string.Empty;
      this.CreatedByLoggedUserName = string.Empty;
      this.CreatedByUserName = string.Empty;
      this.ModifiedUserName = string.Empty;
      this.ModifiedLoggedUserName = string.Empty;
    }

    [DefaultValue("")]
    public string Name { get; set; }

    [DefaultValue("")]
    public string Value { get; set; }

    public bool Encrypt { get; set; }

    public DateTime CreationDate { get; set; }

    [DefaultValue("")]
    public string CreatedByUserName { get; set; }

    [DefaultValue("")]
    public string CreatedByLoggedUserName { get; set; }

    /// <summary>
    /// Not nullable here, so a setting that was never modified holds DateTime.MinValue rather than
    /// null.
    /// </summary>
    public DateTime ModifiedDate { get; set; }

    [DefaultValue("")]
    public string ModifiedUserName { get; set; }

    [DefaultValue("")]
    public string ModifiedLoggedUserName { get; set; }
  }

  public class AppSettingsEntity
  {
    public AppSettingsEntity() {
      this.CreatedByLoggedUserName = string.Empty;
      this.CreatedByUserName = string.Empty;
      this.ModifiedLoggedUserName = string.Empty;
      this.ModifiedUserName = string.Empty;
      this.Name = string.Empty;
      this.Value = string.Empty;
    }

    [DefaultValue("")]
    public string CreatedByLoggedUserName { get; set; }

    [DefaultValue("")]
    public string CreatedByUserName { get; set; }

    public DateTime CreationDate { get; set; }

    [DefaultValue(false)]
    public bool Encrypt { get; set; }

    /// <summary>
    /// Nullable, so a setting that was never modified can carry null instead of a placeholder date.
    /// </summary>
    public DateTime? ModifiedDate { get; set; }

    [DefaultValue("")]
    public string ModifiedLoggedUserName { get; set; }

    [DefaultValue("")]
    public string ModifiedUserName { get; set; }

    [DefaultValue("")]
    public string Name { get; set; }

    [DefaultValue("")]
    public string Value { get; set; }
  }
}
