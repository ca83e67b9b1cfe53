using Client.Windows;

namespace Client.Views;

using System.Runtime.CompilerServices;
using Gtk;
using Helpers;
using Managers;
using Daldevel.RemoteDesktopManager.Managers;
using BaseWindow = Client.Windows.BaseWindow;

/// <summary>
/// Gtk container that holds an engine and passes engine changes on to child engine controls.
/// </summary>
public abstract class BaseView : Container, IEngine
{
    private ConnectionEngine engine;

    // Default construct, when you don't care about loading engine
    protected BaseView(ConnectionEngine engine, [CallerFilePath] string path = null) 
        : this(BuilderHelper.CreateBuilder(path), path)
    {
        // In case we passed a null engine
        this.engine = engine ?? EngineCurrencyManager.CurrentUIEngine;
    }

    // Default construct, when you don't care about loading engine
    protected BaseView([CallerFilePath] string path = null) 
        : this(BuilderHelper.CreateBuilder(path), path)
    {
        // In case we passed a null engine
        this.engine = engine ?? EngineCurrencyManager.CurrentUIEngine;
    }

    protected BaseView(ConnectionEngine engine, nint handle) 
        : base(handle)
    {
        // In case we passed a null engine
        this.engine = engine ?? EngineCurrencyManager.CurrentUIEngine;
    }
    
    protected BaseView(nint handle) : base(handle)
    {
        // In case we passed a null engine
        this.engine = this.engine ?? EngineCurrencyManager.CurrentUIEngine;
    }

    // This construct should NEVER attempt to use an engine, only there to provide a single instantiation to the engine & builder
    private BaseView(Builder builder, string path) 
        : base(BuilderHelper.GetRootWidget(builder, path))
    {
        
        // Builder is set before Autoconnect so bound fields and handlers see it, and translation
        // runs after widgets are bound.
        this.Builder = builder;
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
    }

    /// <summary>The source path of the calling file, for BuilderHelper.CreateBuilder from a constructor that chains to another.</summary>
    protected static string GetBuilderFile([CallerFilePath] string path = "") => path;

    public virtual ConnectionEngine Engine => this.engine;

    protected Builder Builder { get; init; }

    /// <summary>
    /// The path of the calling source file, for subclasses that pass it on to a base constructor
    /// (it names the view's .glade).
    /// </summary>
    protected static string CallerFilePath([CallerFilePath] string path = null) => path;

    /// <summary>
    /// The calling view's source path, from which BuilderHelper finds its .glade.
    /// </summary>
    protected static string GetGladePath([CallerFilePath] string path = null) => path;

    /// <summary>
    /// The calling view's source path, which names the .glade resource BuilderHelper loads.
    /// </summary>
    protected static string GetResourceLocation([CallerFilePath] string path = null) => path;

    /// <summary>
    /// The calling view's source path, from which BuilderHelper finds its .glade.
    /// </summary>
    protected static string GetGladeFilePath([CallerFilePath] string path = null) => path;

    /// <summary>
    /// The calling view's source file, whose name names its .glade.
    /// </summary>
    protected static string SourceFile([CallerFilePath] string path = null) => path;

    public void ClearEngine(bool doOnEngineChanged = true)
    {
        // A dummy engine instead of null keeps Engine usable after clearing.
        this.engine = ConnectionEngine.Dummy;

        // We can choose to not call our engine changed
        if (doOnEngineChanged)
            this.DoEngineChanged();
    }


    public virtual void LoadEngine(ConnectionEngine loadEngine)
    {
        // Assign the loaded engine
        this.engine = loadEngine;
        
        // Always call our engine changed method after loading an engine
        this.DoEngineChanged();
    }

    public virtual void OnEngineChanged()
    {
    }

    /// <summary>
    /// Children are loaded before OnEngineChanged, so overrides see children already holding the
    /// new engine.
    /// </summary>
    internal void DoEngineChanged()
    {
        foreach (var engineControl in BaseWindow.GetAllEngineControls(this))
        {
            engineControl.LoadEngine(this.Engine);
        }

        this.OnEngineChanged();
    }
}
