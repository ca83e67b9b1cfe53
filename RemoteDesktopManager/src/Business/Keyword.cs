namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One keyword (tag) of an entry, and whether it is checked in a keyword list.
    /// </summary>
    public class Keyword
    {
        public Keyword(string value, bool enabled)
        {
            Value = value;
            Enabled = enabled;
        }

        public bool Enabled { get; set; }

        public string Value { get; set; }
    }
}
