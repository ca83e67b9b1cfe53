/*
 * Base for top-level windows that follows the same pattern as the modal dialog base. A window is
 * created from a `WindowType` or from a builder found through the caller's file path. `Initialize`
 * makes it transient for the current modal window, registers it with `UIManager` and sets a
 * default icon name, title and window icon. Hiding it unregisters it, except for the types listed
 * in `doNotRegister`.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Client.Helpers;
using Client.Windows.Search;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using GLib;
using Gtk;
using Window = Gtk.Window;

namespace Client.Windows;

public class BaseWindow : Window
{
    /// <summary>
    /// Matched by exact runtime type, so a subclass of either listed window would still be
    /// registered.
    /// </summary>
    private readonly Type[] doNotRegister = { typeof(ProfilingViewerWindow), typeof(QuickSearchWindow) };
    public ConnectionEngine Engine { get; set; } = EngineCurrencyManager.CurrentUIEngine;

    protected BaseWindow(ConnectionEngine engine, WindowType windowType) : this(windowType)
    {
        this.Engine = engine;
    }
    
    /// <summary>
    /// The engine is stored as given, with no null fallback, unlike the modal dialog base.
    /// </summary>
    protected BaseWindow(ConnectionEngine engine, [CallerFilePath] string path = "") : this(path, path.CreateBuilder())
    {
        this.Engine = engine;
    }
    
    protected BaseWindow(WindowType type) : base(type)
    {
        this.Initialize();
    }
    
    protected BaseWindow([CallerFilePath] string path = "") : this(path, path.CreateBuilder())
    {
    }
    /// <summary>
    /// `Initialize` has already run in the handle constructor by the time `Autoconnect` and
    /// translation happen here.
    /// </summary>
    private BaseWindow(string path, Builder builder) : this(BuilderHelper.GetRootWidget(builder, path))
    {
        this.Builder = builder;
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
    }

    protected BaseWindow(IntPtr handle) : base(handle)
    {
        this.Initialize();
    }
    
    protected Builder Builder { get; }
    
    private void Initialize()
    {
        if (!doNotRegister.Contains(this.GetType()))
        {
            this.TransientFor = UIManager.GetCurrentModalWindow();
            UIManager.RegisterModalWindow(this);
        }
        
        if (String.IsNullOrEmpty(this.IconName))
            this.IconName = @"com.daldevel.remotedesktopmanager";
        
        if (String.IsNullOrEmpty(this.Title))
            this.Title = Daldevel.RemoteDesktopManager.Properties.StaticResources.RemoteDesktopManager;

        this.Icon = Pixbuf.LoadFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName(@"Resources.Images.icon.icns"));
        
        this.Hidden += this.OnHidden;
    }

    private protected virtual void OnHidden(object sender, EventArgs args)
    {
        // Uses the same exclusion check as `Initialize`, so only windows that registered
        // unregister.
        if (!doNotRegister.Contains(this.GetType()))
        {
            UIManager.UnregisterModalWindow();
        }
        
        this.Hidden -= this.OnHidden;
    }
}
