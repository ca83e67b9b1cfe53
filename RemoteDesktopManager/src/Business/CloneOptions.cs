using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How CloneFastCopy copies an entry.
    /// </summary>
    [Serializable]
    public class CloneOptions
    {
        public bool ResetGroupName { get; set; }
    }
}
