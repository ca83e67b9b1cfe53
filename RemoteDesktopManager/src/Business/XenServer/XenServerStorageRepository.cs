/*
 * Holds data for one storage repository: its name, its description, and its capacity and used
 * amounts as 64-bit counts.
 */
namespace Daldevel.RemoteDesktopManager.Business.XenServer
{
  public class XenServerStorageRepository
  {
    #region Variables
    #endregion

    #region Constructors
    #endregion

    #region Properties

    public long Capacity { get; set; }

    public string Description { get; set; }

    public string Name { get; set; }

    public long Used { get; set; }

    #endregion
  }
}
