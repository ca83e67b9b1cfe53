/*
 * Holds data for one virtual machine, mixing descriptive strings with XenAPI types for its power
 * state, its allowed operations and a typed reference to the VM object.
 */
using System;
using System.Collections.Generic;
using XenAPI;

namespace Daldevel.RemoteDesktopManager.Business.XenServer
{
  public class XenServerVirtualMachine
  {
    #region Variables
    #endregion

    #region Constructors
    #endregion

    #region Properties

    public List<vm_operations> AllowedOperations { get; set; }

    public string Description { get; set; }

    public bool IsTemplate { get; set; }

    public string Name { get; set; }

    public string OsVersion { get; set; }

    public vm_power_state PowerState { get; set; }

    public string Tags { get; set; }

    public XenRef<VM> VirtualMachineRef { get; set; }

    public DateTime StartTime { get; set; }

    #endregion

    #region Methods

    #endregion
  }
}
