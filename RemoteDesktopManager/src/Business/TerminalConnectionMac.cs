using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Mac terminal entry that can point to a separate private key entry by ID.
    /// </summary>
    [Serializable]
    public class TerminalConnectionMac : TerminalConnection
    {
        public TerminalConnectionMac()
        {
            // Starts as an empty string, which matches the DefaultValue so a blank ID is not
            // written out.
            PrivateKeyConnectionID = string.Empty;
        }

        [DefaultValue("")]
        public string PrivateKeyConnectionID { get; set; }

        /// <summary>
        /// Name of the key to find in the user's vault when the key comes from there.
        /// </summary>
        [DefaultValue("")]
        public string PrivateKeySearchString { get; set; } = string.Empty;

        /// <summary>
        /// Shallow copy; any reference-type members inherited from the base are shared with the
        /// source.
        /// </summary>
        public TerminalConnectionMac Clone()
        {
            TerminalConnectionMac clone = this.MemberwiseClone() as TerminalConnectionMac;
            
            return clone;
        }        
    }
}
