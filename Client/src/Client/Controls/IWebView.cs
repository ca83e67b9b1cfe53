namespace Client.Controls
{
    /// <summary>
    /// The embedded web browser widget (WebView, over WebKitGTK).
    /// </summary>
    public interface IWebView
    {
    }
}
