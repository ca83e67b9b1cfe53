/*
 * Starts the Linux desktop client once per process. Initialize runs a fixed startup sequence, and
 * its return value tells the caller whether to carry on. The sequence prepares the application
 * home folder, decides whether this is a first launch, enforces single-instance mode by forwarding
 * arguments to a running instance, and opens a local named-pipe IPC endpoint. It then runs the
 * application services, applies GTK CSS styling and sets the resource cultures. Subclasses add
 * their own services through OnRegisterServices, which is called early in the sequence, and
 * Shutdown ends the GTK main loop.
 */
namespace Client
{
    using System;
    using System.IO;
    using System.Text;

    using Daldevel;
    using Daldevel.Drawing;
    using Daldevel.Ipc.Server;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Extensibility;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;

    using Client.Helpers;
    using Client.IPC;

    using Gtk;

    using global::Services.Managers;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
    using static Daldevel.RemoteDesktopManager.Kernel;

    public abstract class BaseLinuxClient : BaseClient
    {
        private const int AutoRefreshAzureTokenTicks = 5 * 60;
        /// <summary>
        /// Set once Initialize passes its first phase, so a second call to Initialize throws
        /// InvalidOperationException instead of repeating startup.
        /// </summary>
        private bool initialized;

        public override string ClientID => "00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// True when the home folder held no file matching RemoteDesktopManager.* at startup. It is
        /// false whenever checking the folder throws. The value is later passed to edition
        /// migration.
        /// </summary>
        public bool FirstLaunch { get; private set; }

        /// <summary>
        /// Returns true when startup completed and the client should keep running. Returns false
        /// when the arguments were handed to an already running instance or were handled as a
        /// console command.
        /// </summary>
        public bool Initialize(string[] arguments)
        {
            if (!this.initialized)
            {
                Daldevel.RemoteDesktopManager.Services.Application.Initialise();

                ServiceMediator.OnServiceStarted += (args) =>
                {
                };

                // Derived clients register their services here, before the SQLite interop library
                // is loaded and before the client is pushed to the application.
                this.OnRegisterServices();

                LibraryManager.Load("SQLite.Interop.dll");

                try
                {
                    if (!Directory.Exists(FileManager.ApplicationHomeDirectory))
                    {
                        Directory.CreateDirectory(FileManager.ApplicationHomeDirectory);
                    }

                    // Example: a folder that was just created has zero matches, so FirstLaunch
                    // becomes true.
                    this.FirstLaunch = Directory.GetFiles(FileManager.ApplicationHomeDirectory, "RemoteDesktopManager.*").Length < 1;
                }
                catch
                {
                    this.FirstLaunch = false;
                }

                this.initialized = true; // avoid loop (Application.Initialise())

                Daldevel.RemoteDesktopManager.Services.Application.PushClient(this);

                // With multi-instance disabled, a second process sends its arguments to the
                // running instance and stops here, returning false.
                if (!OptionManager.Options.AllowMultiInstance)
                {
                    InstanceManager.OneInstance = true;
                    if (!InstanceManager.CheckInstance())
                    {
                        ApplicationManager.OpenOtherInstance(arguments);
                        return false;
                    }
                }

                // Makes the legacy code-page encodings available, which .NET Core does not provide
                // by default.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                // A failure to create the local-only named pipe server is swallowed, so the client
                // still starts without it.
                try
                {
                    var ipcServer = IpcServerFactory.CreateLocalOnly<IRemoteDesktopManagerProxy>(new RDMProxy(), new NamedPipeIpcServerOptions("RDM.Communicator", true));
                }
                catch (Exception)
                {
                }

                Daldevel.RemoteDesktopManager.Services.Application.Run();

                LockService.EnsureLockedIfNeeded();

                if (UIManager.FrmMain != null)
                {
                    UIManager.FrmMain.ResetFirstLoadedConnections();
                }

                // Marks startup phases as done, after the lock check and the connection reset
                // above.
                UIManager.AllPhasesInitialized = true;

                EditionMigrationManager.AttemptToMigrate(this.FirstLaunch);

                var styleData = ResourceHelper.GetDataFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("Styles.BaseTheme.css"));

                // In the light theme, the None palette gets the default color and Custom1 a
                // near-white gray of 245,245,245.
                if (UIManager.Theme == Theme.Light)
                {
                    ImagePaletteManager.GetDefinition(ImagePaletteType.None).Color = ImagePaletteManager.DefaultColor;
                    ImagePaletteManager.GetDefinition(ImagePaletteType.Custom1).Color = Color.FromArgb(245, 245, 245);
                }

                // The base stylesheet is applied screen-wide at application priority only when the
                // resource yielded text.
                if (!string.IsNullOrEmpty(styleData))
                {
                    var cssProvider = new CssProvider();
                    cssProvider.LoadFromData(styleData);
                    StyleContext.AddProviderForScreen(Gdk.Screen.Default, cssProvider, (uint)StyleProviderPriority.Application);
                }

                // The optional Windows-style tree key bindings are added as a second CSS provider
                // at the same priority.
                if (OptionManager.Options.WindowsStyleTreeNavigation)
                {
                    var cssProvider = new CssProvider();
                    cssProvider.LoadFromData(ResourceHelper.GetDataFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("KeyBindings.WindowsStyleTreeView.css")));
                    StyleContext.AddProviderForScreen(Gdk.Screen.Default, cssProvider, (uint)StyleProviderPriority.Application);
                }

                // Resource lookups follow the UI culture chosen by LocalizationManager.
                UIResources.Culture = LocalizationManager.UICulture;
                MsgResources.Culture = LocalizationManager.UICulture;
                BusinessResources.Culture = LocalizationManager.UICulture;

                //If it's a console command exit right away
                if (ConsoleManager.ProcessArguments(arguments) != null)
                {
                    return false;
                }
            }
            else
            {
                // Initialize is single-use for each client instance.
                throw new InvalidOperationException();
            }

            return true;
        }

        /// <summary>
        /// Empty hook for subclasses. It runs near the start of Initialize.
        /// </summary>
        protected virtual void OnRegisterServices()
        { }

        /// <summary>
        /// Ends GTK's main loop, which the start runs.
        /// </summary>
        public override void Shutdown()
        {
            Gtk.Application.Quit();
        }
    }
}
