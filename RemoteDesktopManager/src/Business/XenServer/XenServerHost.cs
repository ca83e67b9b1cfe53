/*
 * Holds a XenServer host's descriptive data, its memory figures, and the storage repositories and
 * virtual machines found on it. The two list properties wrap readonly backing lists. Setting one
 * clears its list and copies the given items in, so a list reference taken earlier from the getter
 * stays the same object and sees the new contents.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;


namespace Daldevel.RemoteDesktopManager.Business.XenServer
{
    public class XenServerHost
    {
    #region Variables

    #endregion

    #region Constructors
    #endregion

    #region Properties

    public string Build { get; set; }

    public string Description { get; set; }

    public string Edition { get; set; }

    public double MemoryFree { get; set; }

    public double MemoryTotal { get; set; }

    public string Name { get; set; }

    public string Product { get; set; }

    /// <summary>
    /// Joins the three parts with spaces, so Product "A", Version "B" and Build "C" give "A B C".
    /// </summary>
    public string ProductDisplayName => $"{Product} {Version} {Build}";

    public List<XenServerStorageRepository> StorageRepositories
    {
      get { return _StorageRepositories; }
      set
      {
        _StorageRepositories.Clear();
        _StorageRepositories.AddRange( value );
      }
    }

    public string Version { get; set; }

    public List<XenServerVirtualMachine> VirtualMachines
    {
      get { return _VirtualMachines; }
      set
      {
        _VirtualMachines.Clear();
        _VirtualMachines.AddRange( value );
      }
    }

#endregion

    #region Methods



#endregion

    #region Variables

    private readonly List<XenServerStorageRepository> _StorageRepositories = new List<XenServerStorageRepository>();

    private readonly List<XenServerVirtualMachine> _VirtualMachines = new List<XenServerVirtualMachine>();

    #endregion
  }
}
