namespace Client.Views.Connections.SessionToolSettings
{
    /// <summary>
    /// Where a script session tool takes its script from, as its settings page offers it; the
    /// JavaScript tool runs its embedded script.
    /// </summary>
    public enum CommandScript
    {
        EmbeddedScript
    }
}
