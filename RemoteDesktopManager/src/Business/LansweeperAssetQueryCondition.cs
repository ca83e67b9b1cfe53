using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One condition of a Lansweeper asset query: a property compared with a value.
    /// </summary>
    [Serializable]
    public class LansweeperAssetQueryCondition
    {
        public SearchItemText Expression { get; set; }

        public LansweeperFilterProperty Property { get; set; }

        public string Value { get; set; } = string.Empty;
    }
}
