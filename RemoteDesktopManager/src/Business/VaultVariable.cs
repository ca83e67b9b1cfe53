using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A variable defined for a whole vault (on its root entry), offered when a value is picked for an entry field.
    /// </summary>
    [Serializable]
    public class VaultVariable
    {
        [System.ComponentModel.DefaultValue("")]
        public string Description { get; set; } = string.Empty;

        [System.ComponentModel.DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [System.ComponentModel.DefaultValue("")]
        public string Value { get; set; } = string.Empty;
    }
}
