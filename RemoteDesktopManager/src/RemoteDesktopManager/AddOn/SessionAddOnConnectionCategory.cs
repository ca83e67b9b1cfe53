namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// Where a session add-on's kind is listed.
    /// </summary>
    public enum SessionAddOnConnectionCategory
    {
        Other
    }
}
