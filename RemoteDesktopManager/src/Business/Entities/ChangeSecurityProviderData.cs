/*
 * Serializable container that groups an array of ConnectionInfoEntity records with one
 * DataSourceSettingsEntity, so both travel as one object.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
  using System;
  using System.Xml.Serialization;

  [Serializable]
  [XmlSerializerAssembly("Core.XmlSerializers")]
  public class ChangeSecurityProviderData
  {
    #region Properties

    public ConnectionInfoEntity[] ConnectionInfo { get; set; }

    public DataSourceSettingsEntity DataSourceSettings { get; set; }

    #endregion
  }
}
