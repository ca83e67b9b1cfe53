using System;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A contact of a software entry, with the licence assigned to it: either a link to a contact entry
    /// (ContactID) or a custom one that only has a name.
    /// </summary>
    [Serializable]
    public class SoftwareContactItem
    {
        [DefaultValue("")]
        public string ContactID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Description { get; set; } = string.Empty;

        [DefaultValue("")]
        public string License { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// A custom contact shows its own name; a linked one the name of the contact entry, or null when the
        /// engine no longer has it.
        /// </summary>
        public string GetFormattedName(ConnectionEngine engine)
        {
            if (string.IsNullOrEmpty(ContactID))
            {
                return Name;
            }
            return engine?.Connections.FirstOrDefault(connection => string.Equals(connection.ID.ToString(), ContactID, StringComparison.OrdinalIgnoreCase))?.Name;
        }
    }
}
