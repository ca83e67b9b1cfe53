namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// Base of the add-on kinds (application tools, session tools, importers).
    /// </summary>
    public interface IAddOn
    {
        /// <summary>The add-on's fixed identity; an empty one isn't registered.</summary>
        System.Guid AddOnID { get; }
    }
}
