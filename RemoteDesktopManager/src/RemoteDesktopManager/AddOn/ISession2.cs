namespace RemoteDesktopManager.AddOn
{
    public interface ISession2 : ISession
    {
        /// <summary>
        /// The add-on's own settings stored in the entry.
        /// </summary>
        ISessionAddOnData AddOnData { get; }
    }
}
