namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// A session add-on that names its category, may run before connecting and hears when its session closes.
    /// </summary>
    public interface ISessionAddOn2
    {
        SessionAddOnConnectionCategory ConnectionCategory { get; }

        bool SupportPreConnect { get; }

        void AfterClose(string parameters);
    }
}
