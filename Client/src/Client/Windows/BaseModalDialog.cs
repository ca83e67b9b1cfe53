using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Runtime.CompilerServices;

namespace Client.Windows
{
    public abstract class BaseModalDialog : Gtk.Dialog, IEngine
    {

        /// <summary>
        /// CallerFilePath supplies the derived class's source path when no path is passed. The
        /// builder uses it to locate that class's UI definition.
        /// </summary>
        protected BaseModalDialog([CallerFilePath] string path = null) : this(BuilderHelper.CreateBuilder(path), path)
        {
        }

        protected BaseModalDialog(ConnectionEngine engine, [CallerFilePath] string path = null) : this(BuilderHelper.CreateBuilder(path), path)
        {
            LoadEngine(engine ?? EngineCurrencyManager.CurrentUIEngine);
        }

        protected BaseModalDialog(ConnectionEngine engine, nint handle) : this(handle)
        {
            LoadEngine(engine ?? EngineCurrencyManager.CurrentUIEngine);
        }

        /// <summary>
        /// This initializer runs first. Constructors that take an engine replace it, and a null
        /// engine falls back to the current UI engine.
        /// </summary>
        public virtual ConnectionEngine Engine { get; protected set; } = EngineCurrencyManager.CurrentUIEngine;

        protected BaseModalDialog(ConnectionEngine engine, string title, Gtk.Window parentWindow, Gtk.DialogFlags flags = Gtk.DialogFlags.Modal | Gtk.DialogFlags.DestroyWithParent) : base(title, parentWindow, flags)
        {
            LoadEngine(engine ?? EngineCurrencyManager.CurrentUIEngine);
            InitialiseModalDialog();
        }

        protected BaseModalDialog(nint handle) : base(handle)
        {
            InitialiseModalDialog();
        }

        /// <summary>
        /// The handle constructor runs first, so InitialiseModalDialog completes before
        /// autoconnect, translation and the key handler are set up.
        /// </summary>
        private BaseModalDialog(Gtk.Builder builder, string path) : this(BuilderHelper.GetRootWidget(builder, path))
        {
            Builder = builder;
            builder.Autoconnect(this);
            WidgetUtils.Translate(this);
            KeyPressEvent += OnKeyPressed;
        }

        protected Gtk.Builder Builder { get; init; }
        protected Predicate<BaseModalDialog> EnterPressed { get; set; }

        public virtual void ClearEngine(bool doOnEngineChanged = true)
        {
            // A dummy engine is used instead of null, so Engine is never cleared to null here.
            Engine = ConnectionEngine.Dummy;
            if (doOnEngineChanged)
            {
                DoEngineChanged();
            }
        }

        public virtual void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
            DoEngineChanged();
        }

        public virtual void OnEngineChanged()
        {
        }

        internal void DoEngineChanged()
        {
            // Child engine controls are loaded before OnEngineChanged, so overrides see them
            // already updated.
            foreach (var item in BaseWindow.GetAllEngineControls(this))
            {
                item.LoadEngine(Engine);
            }
            OnEngineChanged();
        }

        private void InitialiseModalDialog()
        {
            // Hide the window on any response.
            Response += (_, _) => this.Hide();

            // Use the default icon if no icon name is set.
            if (string.IsNullOrEmpty(IconName))
            {
                IconName = "com.daldevel.remotedesktopmanager";
            }

            // Set the default title if no title is set.
            if (string.IsNullOrEmpty(Title))
            {
                Title = StaticResources.RemoteDesktopManager;
            }

            var wasModal = Modal;

            // We must disable Modal, otherwise the window will deactivate the parent window and will not show as a dialog window (will act as normal window).
            if (wasModal)
            {
                Modal = false;
            }

            // The current modal window is read before this dialog registers itself, so the dialog
            // never becomes its own parent.
            TransientFor = UIManager.GetCurrentModalWindow();

            // Set it back to Modal to have the proper dimmer effect on the parent window.
            if (wasModal)
            {
                Modal = true;
            }

            UIManager.RegisterModalWindow(this);

            // Every response hides the dialog, so closing it always unregisters it once. The
            // handler then detaches itself.
            Hidden += OnHidden;
            SplashScreenManager.HideSplashScreen();
        }

        /// <summary>
        /// The handler connects before the default handlers, so setting RetVal to true stops
        /// further handling of Return.
        /// </summary>
        [GLib.ConnectBeforeAttribute]
        private void OnKeyPressed(object sender, Gtk.KeyPressEventArgs args)
        {
            if (args.Event.Key == Gdk.Key.Return)
            {
                switch (Focus)
                {
                    // Execute EnterPressed handler only for text inputs and the dialog itself.
                    case Gtk.Entry or Gtk.TextView or BaseModalDialog:
                        break;
                    default:
                        return;
                }
                // A null handler or a false result leaves the key to the default handling.
                args.RetVal = EnterPressed?.Invoke(this) ?? false;
            }
        }

        private void OnHidden(object sender, EventArgs args)
        {
            UIManager.UnregisterModalWindow();
            Hidden -= OnHidden;
        }

        /// <summary>
        /// The dialog is disposed to close it; GtkSharp 3.1.2's Dispose only drops the managed reference, so the
        /// window is destroyed first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Handle != IntPtr.Zero)
            {
                Destroy();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The source path of the calling dialog, which locates its UI definition; the derived
        /// constructors call these in their initializers, where the compiler fills the path.
        /// </summary>
        protected static string GetFilePath([CallerFilePath] string path = "") => path;

        protected static string GetDialogPath([CallerFilePath] string path = "") => path;

        protected static string GetStackTraceFilePath([CallerFilePath] string path = "") => path;

        protected static string GetThisCallerString([CallerFilePath] string path = "") => path;

        /// <summary>
        /// The builder of the calling dialog's UI definition.
        /// </summary>
        protected static Gtk.Builder CreateFromBuilder([CallerFilePath] string path = "") => BuilderHelper.CreateBuilder(path);
    }
}
