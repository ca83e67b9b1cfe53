namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where a website entry's custom script comes from (WebConnection.CustomJavaScriptType); NoScript is 0.
    /// </summary>
    public enum WebBrowserCustomScriptType
    {
        NoScript,
        Embedded,
        LinkedSessionTool,
    }
}
