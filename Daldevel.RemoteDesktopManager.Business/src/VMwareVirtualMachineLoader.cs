/*
 * Queries a VMware client for its virtual machines and turns each result into a
 * VMwareVirtualMachine held by a VMwareHostSystem. GetVMwareHostSystemFromClient blocks on the
 * client's lookup, logs lookup errors at debug level, then maps each item by client type. It
 * expects VMwareResultLegacy items for a VMwareSoapClient and VMwareResultNew items otherwise, and
 * other shapes map to null. Private switch methods translate the API enums into this application's
 * power and tools states, and a failed lookup is reported through the logger and the host's error
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business.VMware;
using Daldevel.Utils;
using Daldevel.VimApi;
using Daldevel.VMwareManagement;
using Daldevel.VMwareManagement.API.Responses;

namespace Daldevel.RemoteDesktopManager.Business
{
using VirtualMachinePowerState = RemoteDesktopManager.VirtualMachinePowerState;
using VirtualMachineToolsRunningStatus = RemoteDesktopManager.VirtualMachineToolsRunningStatus;
using VirtualMachineToolsVersionStatus = RemoteDesktopManager.VirtualMachineToolsVersionStatus;

namespace VMware
{
    public sealed class VMwareHostSystem
    {
        // Name of the host system.
        public string? Name { get; set; }
        // Machines is a list of virtual machines that are located inside this host.
        public IEnumerable<VMwareVirtualMachine> Machines
        {
            // Returns a copy, so callers cannot change the internal list through it.
            get => machines.ToArray();
            set
            {
                // The setter replaces the contents rather than the list, so the readonly field
                // stays the single backing store.
                machines.Clear();
                machines.AddRange(value);
            }
        }

        private readonly List<VMwareVirtualMachine> machines = [];

        /// <summary>
        /// Joins messages with commas and no spaces, so errors "a" and "b" give "a,b". It is empty
        /// when there are none.
        /// </summary>
        public string ErrorString => errorList.Count > 0 ? string.Join(",", errorList.ToArray()) : string.Empty;
        public IEnumerable<string> ErrorStrings
        {
            get => errorList.ToArray();
            set
            {
                errorList.Clear();
                errorList.AddRange(value);
            }
        }

        private readonly List<string> errorList = [];

        public void AddError(string? errorMessage)
        {
            // Null messages are dropped, so a failure whose exception has no inner exception adds
            // nothing here.
            if (errorMessage is not null)
            {
                errorList.Add(errorMessage);
            }
        }

        public bool HasErrors => errorList.Count > 0;

        /// <summary>
        /// Resets machines and errors together, so a reused instance keeps no results from an
        /// earlier lookup.
        /// </summary>
        public void Clear()
        {
            machines.Clear();
            errorList.Clear();
        }
    }

    public sealed class VMwareVirtualMachine
    {
        public string Name { get; set; } = string.Empty;
        public string Path { get; set; } = string.Empty;
        public string? Annotation { get; set; }
        public string VMid { get; set; } = string.Empty;
        public string? DNS { get; set; }
        /// <summary>
        /// HostMemoryUsage and OverallCpuUsage stay null when a legacy result has no QuickStats.
        /// </summary>
        public int? AllocatedMemory { get; set; }
        public int? HostMemoryUsage { get; set; }
        public int? GuestMemoryUsage { get; set; }
        public int? OverallCpuUsage { get; set; }
        public VirtualMachineToolsRunningStatus ToolsRunningStatus { get; set; }
        public VirtualMachineToolsVersionStatus ToolsVersionStatus { get; set; }
        public VirtualMachinePowerState PowerState { get; set; }
        public string? VmPathName { get; set; }
        public string? PrimaryIpAddress { get; set; }
        public List<string>? AlternateIpAddresses { get; set; }
    }

    // APIs (Old and new) have different responses
    public static class VMWareHelper
    {
        public static VMwareHostSystem GetVMwareHostSystemFromClient(IVMwareClient client, bool withVMPath,
            string datacenterId, VMWareLogger logger)
        {
            var vmwareHostSystem = new VMwareHostSystem();

            try
            {
                // A blank datacenterId lists every VM the client returns, and otherwise only that
                // datacenter is queried. Blocking on Result wraps any failure in an
                // AggregateException, which is what the catch below expects.
                VMwareLookupResult vmwareVMLookupResult = string.IsNullOrWhiteSpace(datacenterId) ?
                    Task.Run(() => client.GetVMList(withVMPath)).Result :
                    Task.Run(() => client.GetDatacenterVMs(datacenterId, withVMPath)).Result;
                // Lookup errors are only logged at debug level and do not reach the host system's
                // error list.
                foreach (Exception errorString in vmwareVMLookupResult.Errors)
                {
                    logger?.LogDebug?.Invoke(errorString);
                }

                // A null Results collection leaves the host with an empty machine list.
                vmwareHostSystem.Machines = vmwareVMLookupResult.Results?.Select(item =>
                {
                    if (client is VMwareSoapClient)
                    {
                        // An item of the wrong shape maps to null and is passed on with the rest
                        // to ToArrayRemoveNullItem.
                        if (item is not VMwareResultLegacy result)
                        {
                            return null;
                        }

                        // Guest memory is a whole percentage of configured memory: 1024 used of
                        // 4096 MB gives 1024 * 100 / 4096 = 25, with integer division truncating.
                        // The guard leaves 0 when the size is zero or either summary is missing,
                        // which avoids dividing by zero.
                        var guestMemoryUsage = 0;
                        if (result.ConfigSummary is not null && result.ConfigSummary.memorySizeMB > 0 && result.QuickStats is not null)
                        {
                            guestMemoryUsage =
                                result.QuickStats.guestMemoryUsage * 100 / result.ConfigSummary.memorySizeMB;
                        }

                        return new VMwareVirtualMachine
                        {
                            Annotation = result.Note,
                            DNS = result.DNS,
                            GuestMemoryUsage = guestMemoryUsage,
                            HostMemoryUsage = result.QuickStats?.hostMemoryUsage,
                            Name = result.Name ?? string.Empty,
                            OverallCpuUsage = result.QuickStats?.overallCpuUsage,
                            Path = result.Path ?? string.Empty,
                            PowerState = LegacyAPIToRDMPowerState(result.Status),
                            ToolsRunningStatus = APIToRDMToolsRunningStatus(result.GuestSummary?.toolsStatus),
                            VMid = result.Id ?? string.Empty,
                            ToolsVersionStatus = APIToRDMToolsVersionStatus(result.GuestSummary?.toolsStatus),
                            VmPathName = result.ConfigSummary?.vmPathName,
                            PrimaryIpAddress = result.primaryIpAddress,
                            AlternateIpAddresses = result.alternateIpAddresses
                        };
                    }

                    // Non-SOAP clients are mapped from the new result shape, and fields that shape
                    // lacks get fixed values below.
                    if (item is not VMwareResultNew result2)
                    {
                        return null;
                    }

                    // GuestMemoryUsage and OverallCpuUsage take MemorySize and CpuCount as given,
                    // with no percentage conversion, and HostMemoryUsage is fixed at 0.
                    return new VMwareVirtualMachine
                    {
                        Annotation = string.Empty,
                        DNS = result2.DNS,
                        GuestMemoryUsage = result2.MemorySize,
                        HostMemoryUsage = 0,
                        Name = result2.Name ?? string.Empty,
                        OverallCpuUsage = result2.CpuCount,
                        Path = result2.Path ?? string.Empty,
                        PowerState = APIToRDMPowerState(result2.PowerState),
                        ToolsRunningStatus = VirtualMachineToolsRunningStatus.NotRunning, // Not available in the new API response
                        VMid = result2.Id ?? string.Empty,
                        ToolsVersionStatus = VirtualMachineToolsVersionStatus.NotInstalled, // Not available in the new API response
                        VmPathName = string.Empty, // Not available and useless in the new API response
                        PrimaryIpAddress = result2.IPAddress,
                        AlternateIpAddresses = result2.AlternateIPAddresses
                    };
                }).ToArrayRemoveNullItem() ?? Array.Empty<VMwareVirtualMachine>();
            }
            catch (AggregateException ex)
            {
                // Simplify the message for credential problems, since they are the most common cause.
                if (ex.InnerException is UnauthorizedAccessException)
                {
                    // An unauthorized inner exception is also reported as a plain credentials
                    // error. The full inner exception is still logged and recorded below.
                    logger?.LogError?.Invoke(new Exception("Incorrect username or password"));
                }

                logger?.LogDebug?.Invoke(ex.InnerException);
                // Only AggregateException is caught, so an exception of another type thrown while
                // mapping results leaves this method.
                vmwareHostSystem.AddError(ex.InnerException?.Message);
            }

            // On failure the returned host has no machines and carries the inner exception's
            // message.
            return vmwareHostSystem;
        }

        /// <summary>
        /// Any state other than powered on, powered off or suspended is reported as Off.
        /// </summary>
        private static VirtualMachinePowerState APIToRDMPowerState(VmPowerState apiPowerState)
        {
            return apiPowerState switch
            {
                VmPowerState.POWERED_ON => VirtualMachinePowerState.Running,
                VmPowerState.POWERED_OFF => VirtualMachinePowerState.Off,
                VmPowerState.SUSPENDED => VirtualMachinePowerState.Suspended,
                _ => VirtualMachinePowerState.Off,
            };
        }

        private static VirtualMachineToolsRunningStatus APIToRDMToolsRunningStatus(VirtualMachineToolsStatus? apiToolsStatus)
        {
            // A null or unlisted tools status counts as not running, while toolsOld still counts
            // as running.
            return apiToolsStatus switch
            {
                VirtualMachineToolsStatus.toolsNotInstalled
                    or VirtualMachineToolsStatus.toolsNotRunning => VirtualMachineToolsRunningStatus.NotRunning,
                VirtualMachineToolsStatus.toolsOld or VirtualMachineToolsStatus.toolsOk => VirtualMachineToolsRunningStatus.Running,
                _ => VirtualMachineToolsRunningStatus.NotRunning,
            };
        }

        private static VirtualMachineToolsVersionStatus APIToRDMToolsVersionStatus(VirtualMachineToolsStatus? apiToolsStatus)
        {
            // Tools that are not running are reported as out of date, the same as old tools. Null
            // or unlisted statuses become NotInstalled.
            return apiToolsStatus switch
            {
                VirtualMachineToolsStatus.toolsNotInstalled => VirtualMachineToolsVersionStatus.NotInstalled,
                VirtualMachineToolsStatus.toolsOk => VirtualMachineToolsVersionStatus.UpToDate,
                VirtualMachineToolsStatus.toolsNotRunning or VirtualMachineToolsStatus.toolsOld => VirtualMachineToolsVersionStatus.OutOfDate,
                _ => VirtualMachineToolsVersionStatus.NotInstalled,
            };
        }

        /// <summary>
        /// Applies the same mapping as APIToRDMPowerState, for the legacy API's power-state enum.
        /// </summary>
        private static VirtualMachinePowerState LegacyAPIToRDMPowerState(Daldevel.VimApi.VirtualMachinePowerState apiPowerState)
        {
            return apiPowerState switch
            {
                Daldevel.VimApi.VirtualMachinePowerState.poweredOn => VirtualMachinePowerState.Running,
                Daldevel.VimApi.VirtualMachinePowerState.poweredOff => VirtualMachinePowerState.Off,
                Daldevel.VimApi.VirtualMachinePowerState.suspended => VirtualMachinePowerState.Suspended,
                _ => VirtualMachinePowerState.Off,
            };
        }
    }
}
}
