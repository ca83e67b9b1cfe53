/*
 * Selects which inventory categories a batch collects, with one boolean flag per category. The
 * constructor calls SetIncludes(true), so a new instance starts with every flag on. SetIncludes
 * turns all of them on or off together, and single flags can then be changed one by one.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class InventoryBatchParameters
    {
        public InventoryBatchParameters()
        {
            SetIncludes(true);
        }

        public bool IncludeAccount { get; set; }

        public bool IncludeBios { get; set; }

        public bool IncludeCDRom { get; set; }

        public bool IncludeComputer { get; set; }

        public bool IncludeDevice { get; set; }

        public bool IncludeHotFixes { get; set; }

        public bool IncludeLogicalDisk { get; set; }

        public bool IncludeMemory { get; set; }

        public bool IncludeMonitor { get; set; }

        public bool IncludeMotherBoard { get; set; }

        public bool IncludeNetwork { get; set; }

        public bool IncludeOperatingSystem { get; set; }

        public bool IncludePrinters { get; set; }

        public bool IncludeProcessor { get; set; }

        public bool IncludeProgram { get; set; }

        public bool IncludeService { get; set; }

        public bool IncludeShare { get; set; }

        public bool IncludeSound { get; set; }

        public bool IncludeStartUp { get; set; }

        public bool IncludeTimeZone { get; set; }

        public bool IncludeVideo { get; set; }

        /// <summary>
        /// Because the constructor has already set every flag to true, these two assignments change
        /// nothing, and the result includes all categories.
        /// </summary>
        public static InventoryBatchParameters CreateDefaultParameters()
        {
            return new InventoryBatchParameters()
            {
                IncludeAccount = true,
                IncludeHotFixes = true
            };
        }

        /// <summary>
        /// Assigns every one of the 21 flags, with IncludeHotFixes assigned twice. A new flag must
        /// be added here as well, or it stays false after construction and is not affected by
        /// SetIncludes.
        /// </summary>
        public void SetIncludes(bool value)
        {
            IncludeAccount = value;
            IncludeBios = value;
            IncludeComputer = value;
            IncludeMotherBoard = value;
            IncludeMonitor = value;
            IncludeDevice = value;
            IncludePrinters = value;
            IncludeHotFixes = value;
            IncludeLogicalDisk = value;
            IncludeCDRom = value;
            IncludeMemory = value;
            IncludeStartUp = value;
            IncludeShare = value;
            IncludeSound = value;
            IncludeNetwork = value;
            IncludeVideo = value;
            IncludeOperatingSystem = value;
            IncludeProcessor = value;
            IncludeProgram = value;
            IncludeTimeZone = value;
            IncludeHotFixes = value;
            IncludeService = value;
        }
    }
}
