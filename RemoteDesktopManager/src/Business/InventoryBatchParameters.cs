/*
 * Holds one flag for each inventory section that a batch run may include. The constructor calls
 * SetIncludes(true), so every new instance starts with every section on. Callers can turn sections
 * off one by one, or call SetIncludes(false) and then turn on only the sections they want.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class InventoryBatchParameters
    {
        public InventoryBatchParameters()
        {
            // Without this call, every flag would start false, because bool properties default to
            // false.
            this.SetIncludes(true);
        }

        public static InventoryBatchParameters CreateDefaultParameters()
        {
            // The object initializer runs after the constructor, so the returned instance still
            // has every flag true, including the two set here.
            return new InventoryBatchParameters()
            {
                IncludeAccount = true,
                IncludeHotFixes = true
            };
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
        /// Assigns the value to every Include property. A new Include property has to be added here
        /// as well, or the constructor and SetIncludes(false) will leave it out.
        /// </summary>
        public void SetIncludes(bool value)
        {
            this.IncludeAccount = value;
            this.IncludeBios = value;
            this.IncludeComputer = value;
            this.IncludeMotherBoard = value;
            this.IncludeMonitor = value;
            this.IncludeDevice = value;
            this.IncludePrinters = value;
            this.IncludeHotFixes = value;
            this.IncludeLogicalDisk = value;
            this.IncludeCDRom = value;
            this.IncludeMemory = value;
            this.IncludeStartUp = value;
            this.IncludeShare = value;
            this.IncludeSound = value;
            this.IncludeNetwork = value;
            this.IncludeVideo = value;
            this.IncludeOperatingSystem = value;
            this.IncludeProcessor = value;
            this.IncludeProgram = value;
            this.IncludeTimeZone = value;
            this.IncludeHotFixes = value;
            this.IncludeService = value;
        }
    }
}
