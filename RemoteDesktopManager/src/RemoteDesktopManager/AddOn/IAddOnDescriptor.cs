namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The entry kind that an add-on registers: the add-on itself and what it supports.
    /// </summary>
    public interface IAddOnDescriptor
    {
        bool SupportCredentials { get; }

        ISessionAddOn3 SessionAddOn3 { get; }
    }
}
