/*
 * Base for the client's GTK windows: it binds a window to a ConnectionEngine, pushes that engine
 * to every IEngine widget it contains, and then calls the OnEngineChanged hook. Windows built from
 * a builder file, found through the caller's source path, are autoconnected and translated after
 * the root widget is wrapped. Initialization registers the window as the current modal window,
 * parented to the previous one, unless its exact type is listed in doNotRegister. It unregisters
 * on the first Hidden event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Client.Helpers;
using Client.Utils;
using Client.Windows.Search;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Window = Gtk.Window;
using WindowType = Gtk.WindowType;

namespace Client.Windows
{
    public abstract partial class BaseWindow : Window, IEngine
    {
        /// <summary>
        /// A null engine falls back to the current UI engine.
        /// </summary>
        protected BaseWindow(ConnectionEngine engine, WindowType windowType) : this(windowType)
        {
            LoadEngine(engine ?? EngineCurrencyManager.CurrentUIEngine);
        }
        protected BaseWindow(ConnectionEngine engine, [CallerFilePath] string path = "") : this(path, BuilderHelper.CreateBuilder(path))
        {
            LoadEngine(engine ?? EngineCurrencyManager.CurrentUIEngine);
        }

        /// <summary>
        /// Matched against the exact runtime type, so subclasses of these windows are still
        /// registered as modal windows.
        /// </summary>
        private readonly Type[] doNotRegister = { typeof(ProfilingViewerWindow), typeof(QuickSearchWindow), typeof(AdvancedSearchWindow), typeof(MultiVaultSearchWindow) };

        /// <summary>
        /// Starts as the current UI engine even on paths that never call LoadEngine, such as the
        /// WindowType constructor; only LoadEngine and ClearEngine change it afterwards.
        /// </summary>
        public virtual ConnectionEngine Engine { get; private set; } = EngineCurrencyManager.CurrentUIEngine;
        protected BaseWindow(WindowType type) : base(type) => Initialize();
        protected BaseWindow([CallerFilePath] string path = "") : this(path, BuilderHelper.CreateBuilder(path)) { }
        /// <summary>
        /// Whatever the delegated constructor does runs before Builder is assigned and before
        /// Autoconnect binds fields; Translate runs last, once fields and handlers are connected.
        /// </summary>
        private BaseWindow(string path, Builder builder) : this(BuilderHelper.GetRootWidget(builder, path))
        {
            Builder = builder;
            builder.Autoconnect(this);
            this.Translate();
        }
        /// <summary>
        /// The IntPtr constructor has already loaded the current UI engine and notified children;
        /// this then loads the passed engine (or the current one again if null), so DoEngineChanged
        /// runs twice.
        /// </summary>
        protected BaseWindow(ConnectionEngine engine, IntPtr handle) : this(handle) { LoadEngine(engine ?? EngineCurrencyManager.CurrentUIEngine); }
        /// <summary>
        /// The engine is loaded before Initialize, so OnEngineChanged overrides run during base
        /// construction, before any derived constructor body.
        /// </summary>
        protected BaseWindow(IntPtr handle) : base(handle)
        {
            LoadEngine(EngineCurrencyManager.CurrentUIEngine);
            Initialize();
        }

        protected Builder Builder { get; }

        /// <summary>
        /// Depth-first and lazy: a child that is itself IEngine is yielded, and its own descendants
        /// are not visited here.
        /// </summary>
        public static IEnumerable<IEngine> GetAllEngineControls(Container root)
        {
            foreach (Widget child in root.Children)
            {
                if (child is IEngine ie)
                {
                    yield return ie;
                }
                else if(child is Container c)
                {
                    foreach (IEngine engineControl in GetAllEngineControls(c))
                    {
                        yield return engineControl;
                    }
                    
                }
            }
        }
        
        /// <summary>
        /// Switches to the Dummy engine rather than null; pass false to skip notifying child
        /// controls and OnEngineChanged.
        /// </summary>
        public virtual void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = ConnectionEngine.Dummy;
            if (doOnEngineChanged) DoEngineChanged();
        }

        public virtual void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
            DoEngineChanged();
        }

        public virtual void OnEngineChanged() { }

        /// <summary>
        /// Children receive the engine before OnEngineChanged runs, so an override sees them
        /// already updated.
        /// </summary>
        internal void DoEngineChanged()
        {
            foreach (var controlWithEngine in GetAllEngineControls(this))
            {
                controlWithEngine.LoadEngine(Engine);
            }
            
            OnEngineChanged();
        }

        private void Initialize()
        {
            if (!doNotRegister.Contains(GetType()))
            {
                // TransientFor is read before registering, so it points at the previously current
                // modal window, not at this one.
                TransientFor = UIManager.GetCurrentModalWindow();
                UIManager.RegisterModalWindow(this);
            }

            if (string.IsNullOrEmpty(IconName))
            {
                IconName = "com.daldevel.remotedesktopmanager";
            }

            if (string.IsNullOrEmpty(Title))
            {
                Title = Daldevel.RemoteDesktopManager.Properties.StaticResources.RemoteDesktopManager;
            }

            Icon = Pixbuf.LoadFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.icon.png"));
            
            Hidden += OnHidden;
        }

        private protected virtual void OnHidden(object sender, EventArgs args)
        {
            // Same exact-type check as in Initialize, so only windows that registered also
            // unregister.
            if (!doNotRegister.Contains(GetType()))
            {
                UIManager.UnregisterModalWindow();
            }

            // Detaching after the first hide means later hides of the same window do not
            // unregister again.
            Hidden -= OnHidden;
        }
    }
}
