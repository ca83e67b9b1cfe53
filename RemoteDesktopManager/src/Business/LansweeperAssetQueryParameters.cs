using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Which Lansweeper assets a synchronization reads: those of the given types that meet any of the conditions, or
    /// those a custom query returns.
    /// </summary>
    [Serializable]
    public class LansweeperAssetQueryParameters
    {
        public LansweeperAssetQueryCondition[] Conditions { get; set; } = Array.Empty<LansweeperAssetQueryCondition>();

        public string CustomQuery { get; set; } = string.Empty;

        public bool IsCustom => !string.IsNullOrEmpty(CustomQuery);

        public string[] Types { get; set; } = Array.Empty<string>();
    }
}
