namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An environment variable: its name, its value, and for the well-known Windows variables, an
    /// example of the value they take.
    /// </summary>
    public class EnvironmentVariable
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Example { get; set; }
    }
}
