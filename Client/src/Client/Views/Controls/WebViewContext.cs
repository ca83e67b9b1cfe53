using System;
using Daldevel.WebKitGtk;

namespace Client.Views.Controls;

/// <summary>
/// Owns a <see cref="WebContext"/>. A private webview gets its own ephemeral context; other
/// webviews share one of two contexts, chosen by their TLS-error policy.
/// </summary>
public sealed class WebViewContext : IDisposable
{
    /// <summary>
    /// Shared contexts are created on first use and never disposed, so shared webviews keep cookies
    /// and cache together for the process lifetime.
    /// </summary>
    private static readonly Lazy<WebContext> sharedContext = new(() => CreateContext(false, WebKitTlsErrorsPolicy.Fail));
    private static readonly Lazy<WebContext> insecureSharedContext = new(() => CreateContext(false, WebKitTlsErrorsPolicy.Ignore));

    public WebViewContext(bool isPrivate, bool ignoreCertificateErrors)
    {
        IsPrivate = isPrivate;
        Native = isPrivate
            ? CreateContext(true, ignoreCertificateErrors ? WebKitTlsErrorsPolicy.Ignore : WebKitTlsErrorsPolicy.Fail)
            : (ignoreCertificateErrors ? insecureSharedContext : sharedContext).Value;
    }

    public bool IsPrivate { get; }
    internal WebContext Native { get; }

    /// <summary>
    /// Only the context this instance created is disposed; shared ones outlive every wrapper.
    /// </summary>
    public void Dispose()
    {
        if (IsPrivate)
            Native.Dispose();
    }

    private static WebContext CreateContext(bool isPrivate, WebKitTlsErrorsPolicy tlsErrorsPolicy)
    {
        var context = isPrivate ? WebContext.CreateEphemeral() : new WebContext();

        // Disposing here releases only the data manager handle; the policy stays on the context.
        using var dataManager = context.WebsiteDataManager;
        dataManager.TlsErrorsPolicy = tlsErrorsPolicy;

        return context;
    }
}
