using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Avalonia.Controls;
using Avalonia.Platform;
using Daldevel.AuthBroker.Sdk;
using WebKit;

namespace Daldevel.AuthBroker.Views;

/// <summary>
/// The sign-in window: one native web view (WKWebView on macOS) filling the window. It chooses the
/// web view's data store from the request and re-raises the web view's navigation and message events
/// for BrokerHost.
/// </summary>
internal sealed partial class AuthBrokerWindow : Window
{
    public AuthBrokerWindow()
    {
        this.WebView = new NativeWebView();
        this.WebView.EnvironmentRequested += this.OnEnvironmentRequested;
        this.WebView.AdapterCreated += (_, _) => this.AttachNativeWebView();
        this.WebView.NavigationStarted += (_, e) =>
        {
            if (e.Request is null)
            {
                return;
            }

            var args = new AuthBrokerNavigationStartingEventArgs(e.Request);
            this.NavigationStarted?.Invoke(this, args);
            e.Cancel = args.Cancel;
        };
        // Failed loads are passed on too: a redirect to an address that does not load still carries
        // what a hook extracts from the URL.
        this.WebView.NavigationCompleted += (_, e) =>
            this.NavigationCompleted?.Invoke(this, e.Request?.ToString() ?? string.Empty);
        this.WebView.WebMessageReceived += (_, e) => this.WebMessageReceived?.Invoke(this, e.Body ?? string.Empty);
        this.Content = this.WebView;
    }

    public event EventHandler<string>? NavigationCompleted;

    public event EventHandler<AuthBrokerNavigationStartingEventArgs>? NavigationStarted;

    public event EventHandler<string>? WebMessageReceived;

    public bool ClientCertificates { get; set; }

    public string? DataStoreKey { get; set; }

    /// <summary>
    /// One of AuthBrokerDataStoreModes: the shared store, a store of its own per key, or a store
    /// kept in memory only.
    /// </summary>
    public string DataStoreMode { get; set; } = AuthBrokerDataStoreModes.Global;

    /// <summary>
    /// The WKWebView behind WebView; null until the web view exists, and off macOS.
    /// </summary>
    public WKWebView? NativeWebKitView { get; private set; }

    public string? StartHost { get; set; }

    public IEnumerable<AuthBrokerTrustedCertificate> TrustedServerCertificates { get; set; } = [];

    public NativeWebView WebView { get; }

    public void Navigate(string url)
    {
        if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            this.WebView.Navigate(uri);
        }
    }

    /// <summary>
    /// Takes the WKWebView behind WebView and fronts its delegate (AuthBrokerWindow.WebKit.cs).
    /// </summary>
    partial void AttachNativeWebView();

    private void OnEnvironmentRequested(object? sender, WebViewEnvironmentRequestedEventArgs e)
    {
        if (e is not AppleWKWebViewEnvironmentRequestedEventArgs apple)
        {
            return;
        }

        if (this.DataStoreMode == AuthBrokerDataStoreModes.Private)
        {
            apple.NonPersistentDataStore = true;
        }
        else if (this.DataStoreMode == AuthBrokerDataStoreModes.Connection && !string.IsNullOrEmpty(this.DataStoreKey))
        {
            // WebKit names a data store by a UUID: a key that is none is hashed into one.
            apple.DataStoreIdentifier = Guid.TryParse(this.DataStoreKey, out var id)
                ? id
                : new Guid(SHA256.HashData(Encoding.UTF8.GetBytes(this.DataStoreKey))[..16]);
        }
    }
}
