/*
 * Search criteria holding a text expression and whether matching against it is case sensitive.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
  using System.ComponentModel;

  public class ConnectionElementSearch
  {
    #region Properties

    [DefaultValue("")]
    public string Expression { get; set; }

    [DefaultValue(false)]
    public bool IsCaseSensitive { get; set; }

    #endregion
  }
}
