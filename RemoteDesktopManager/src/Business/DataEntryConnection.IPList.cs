using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class DataEntryConnection
    {
        /// <summary>
        /// How the IP list entry's editors show its addresses (the host alone by default).
        /// </summary>
        [DefaultValue(DataEntryIPListDisplayMode.Simple)]
        public DataEntryIPListDisplayMode IPListDisplayMode { get; set; }
    }
}
