/*
 * Selects which inventory queries go into a remote command batch and keeps the status handle for
 * each one it adds. AddRemoteCommands reads the include flags from the given parameters, or from
 * the defaults when none are passed. For each enabled category it calls AddCommand on the batch
 * context with that category's result type and command, and stores the returned
 * RemoteCommandBatchStatus in the matching property. Properties for categories that were not added
 * stay null. Callers should therefore call AddRemoteCommands before reading any status and check
 * each one for null.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One instance records the outcome handles of a single inventory batch; the private setters
    /// mean only AddRemoteCommands can assign them.
    /// </summary>
    public class InventoryBatchStatus
    {
        /// <summary>
        /// Like every status property below, this stays null unless the matching Include flag was
        /// set when AddRemoteCommands ran.
        /// </summary>
        public RemoteCommandBatchStatus AccountStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus BiosStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus CDRomStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus ComputerStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus DeviceStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus HotFixStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus LogicalDiskStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus MemoryStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus MonitorStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus MotherboardStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus NetworkStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus OperatingSystemStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus PrinterStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus ProcessorStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus ProgramStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus ServiceStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus ShareStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus SoundStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus StartUpStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus TimeZoneStatus
        {
            get; private set;
        }

        public RemoteCommandBatchStatus VideoStatus
        {
            get; private set;
        }


        /// <summary>
        /// Adds one command per enabled category to batchContext and keeps the returned status
        /// handle. If this is called twice, each enabled category is added again and its property
        /// is overwritten, while properties for categories that are off in the later call keep
        /// their earlier handle.
        /// </summary>
        public void AddRemoteCommands(RemoteCommandBatchContext batchContext, InventoryBatchParameters parameters = null)
        {
            // A null argument falls back to CreateDefaultParameters, so calling this with only a
            // context uses whatever categories the defaults enable.
            if (parameters == null)
            {
                parameters = InventoryBatchParameters.CreateDefaultParameters();
            }

            #region Add commands

            // Commands are registered on the context in this fixed order, from BIOS through hot
            // fixes, whatever order the flags are declared in.
            if (parameters.IncludeBios)
            {
                this.BiosStatus = batchContext.AddCommand<RemoteBios, Object>(
                    RemoteCommands.RemoteBiosGet);
            }

            if (parameters.IncludeOperatingSystem)
            {
                this.OperatingSystemStatus = batchContext.AddCommand<RemoteOperatingSystem, Object>(
                    RemoteCommands.RemoteOperatingSystemGet);
            }

            if (parameters.IncludeTimeZone)
            {
                this.TimeZoneStatus = batchContext.AddCommand<RemoteTimeZone, Object>(
                    RemoteCommands.RemoteTimeZoneGet);
            }

            if (parameters.IncludeComputer)
            {
                this.ComputerStatus = batchContext.AddCommand<RemoteComputerSystem, Object>(
                    RemoteCommands.RemoteComputerSystemGet);
            }

            if (parameters.IncludeDevice)
            {
                // Unlike the other list commands, this one is registered with the single
                // RemoteDevice type rather than an array.
                this.DeviceStatus = batchContext.AddCommand<RemoteDevice, Object>(
                    RemoteCommands.RemoteDeviceGetList);
            }

            if (parameters.IncludePrinters)
            {
                this.PrinterStatus = batchContext.AddCommand<RemotePrinter[], Object>(
                    RemoteCommands.RemotePrinterGetList);
            }

            if (parameters.IncludeMotherBoard)
            {
                this.MotherboardStatus = batchContext.AddCommand<RemoteMotherboard[], Object>(
                    RemoteCommands.RemoteMotherboardGetList);
            }

            if (parameters.IncludeMonitor)
            {
                this.MonitorStatus = batchContext.AddCommand<RemoteMonitor[], Object>(
                    RemoteCommands.RemoteMonitorGetList);
            }

            if (parameters.IncludeCDRom)
            {
                this.CDRomStatus = batchContext.AddCommand<RemoteCDRom[], Object>(
                    RemoteCommands.RemoteCDRomGetList);
            }

            if (parameters.IncludeMemory)
            {
                this.MemoryStatus = batchContext.AddCommand<RemoteMemory[], Object>(
                    RemoteCommands.RemoteMemoryGetList);
            }

            if (parameters.IncludeStartUp)
            {
                this.StartUpStatus = batchContext.AddCommand<RemoteStartUp[], Object>(
                    RemoteCommands.RemoteStartUpGetList);
            }

            if (parameters.IncludeProcessor)
            {
                // The processor command is typed with RemoteProcessorQueryFilter but is given only
                // the command, so no filter instance is supplied.
                this.ProcessorStatus = batchContext.AddCommand<RemoteProcessor[], RemoteProcessorQueryFilter>(
                    RemoteCommands.RemoteProcessorGetList);
            }

            if (parameters.IncludeLogicalDisk)
            {
                // Passes null as the second argument and a filter that limits results to drive
                // type codes 3 and 6; any other drive type is not requested.
                this.LogicalDiskStatus = batchContext.AddCommand<RemoteLogicalDisk[], RemoteLogicalDiskQueryFilter>(
                    RemoteCommands.RemoteLogicalDiskGetList, null, new RemoteLogicalDiskQueryFilter { DriveTypes = new UInt32[] { 3, 6 } });
            }

            if (parameters.IncludeShare)
            {
                this.ShareStatus = batchContext.AddCommand<RemoteShare[], Object>(
                    RemoteCommands.RemoteShareGetList);
            }

            if (parameters.IncludeService)
            {
                this.ServiceStatus = batchContext.AddCommand<RemoteService[], Object>(
                    RemoteCommands.RemoteServiceGetList);
            }

            if (parameters.IncludeProgram)
            {
                this.ProgramStatus = batchContext.AddCommand<RemoteProgram[], Object>(
                    RemoteCommands.RemoteProgramGetList);
            }

            if (parameters.IncludeNetwork)
            {
                // The filter sets IPEnabled to true, so only adapters matching that flag are
                // requested rather than every adapter.
                this.NetworkStatus = batchContext.AddCommand<RemoteNetworkAdapter[], RemoteNetworkAdapterQueryFilter>(
                    RemoteCommands.RemoteNetworkAdaptorGetList, null, new RemoteNetworkAdapterQueryFilter { IPEnabled = true });
            }

            if (parameters.IncludeSound)
            {
                this.SoundStatus = batchContext.AddCommand<RemoteSound[], Object>(
                    RemoteCommands.RemoteSoundGetList);
            }

            if (parameters.IncludeVideo)
            {
                this.VideoStatus = batchContext.AddCommand<RemoteVideo[], Object>(
                    RemoteCommands.RemoteVideoGetList);
            }

            if (parameters.IncludeAccount)
            {
                // The filter holds the single SID type code 1, so accounts of any other SIDType
                // are not requested.
                this.AccountStatus = batchContext.AddCommand<RemoteAccount[], RemoteAccountQueryFilter>(
                    RemoteCommands.RemoteAccountGetList, null, new RemoteAccountQueryFilter { SIDTypes = new UInt16[] { 1 } });
            }

            if (parameters.IncludeHotFixes)
            {
                // As with processors, a filter type is declared but no filter object is passed, so
                // the hot fix query runs without one.
                this.HotFixStatus = batchContext.AddCommand<RemoteQuickFixEngineering[], RemoteQuickFixEngineeringQueryFilter>(
                    RemoteCommands.RemoteQuickFixEngineeringGetList);
            }

            #endregion
        }
    }
}
