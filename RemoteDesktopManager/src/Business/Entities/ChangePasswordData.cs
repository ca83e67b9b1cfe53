/*
 * Serializable carrier for a password change: an optional identifier plus the old and new
 * passwords, each in a plain and a Safe-prefixed form, with no behavior of its own.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
  using System;
  using System.Xml.Serialization;
  using global::A;

  [Serializable]
  [XmlSerializerAssembly("Core.XmlSerializers")]
  [JsonPartial]
  public class ChangePasswordData
  {
    #region Properties

    public Guid? ChangePasswordID { get; set; }

    public string NewPassword { get; set; }

    public string OldPassword { get; set; }

    public string SafeNewPassword { get; set; }

    public string SafeOldPassword { get; set; }

    #endregion
  }
}
