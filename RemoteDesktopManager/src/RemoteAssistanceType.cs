namespace Daldevel.RemoteDesktopManager
{
    public enum RemoteAssistanceType
    {
        /// <summary>The mode an entry holds when none is chosen (no other mode is named by the code); the
        /// serializer needs a named value to save entries.</summary>
        Default = 0,
    }
}
