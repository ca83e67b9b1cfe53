using System;
#if NETCOREAPP
using System.IO;
#endif
using System.Text;
using System.Threading;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.VPNClient;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Services.Helpers;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using ConfigurationManager = Daldevel.RemoteDesktopManager.Managers.ConfigurationManager;
using ConsoleManager = Daldevel.RemoteDesktopManager.Managers.ConsoleManager;
using ConstantManager = Daldevel.RemoteDesktopManager.Managers.ConstantManager;
using ConnectionManager = Daldevel.RemoteDesktopManager.Managers.ConnectionManager;
using CryptoManager = Daldevel.RemoteDesktopManager.Managers.CryptoManager;
using FavoriteManager = Daldevel.RemoteDesktopManager.Managers.FavoriteManager;
using FileManager = Daldevel.RemoteDesktopManager.Managers.FileManager;
using HistoryManager = Daldevel.RemoteDesktopManager.Managers.HistoryManager;
using IconManager = Daldevel.RemoteDesktopManager.Managers.IconManager;
using ImageResources = Daldevel.RemoteDesktopManager.Managers.ImageResources;
using ImagePictureManager = Daldevel.RemoteDesktopManager.Managers.ImagePictureManager;
using ImagePaletteManager = Daldevel.RemoteDesktopManager.Managers.ImagePaletteManager;
using ImageResourcesManager = Daldevel.RemoteDesktopManager.Managers.ImageResourcesManager;
using InstanceManager = Daldevel.RemoteDesktopManager.Managers.InstanceManager;
using KeyboardManager = Daldevel.RemoteDesktopManager.Managers.KeyboardManager;
using LocalizationManager = Daldevel.RemoteDesktopManager.Managers.LocalizationManager;
using LogManager = Daldevel.RemoteDesktopManager.Managers.LogManager;
using OptionManager = Daldevel.RemoteDesktopManager.Managers.OptionManager;
using ResourceManager = Daldevel.RemoteDesktopManager.Managers.ResourceManager;
using SecureStringManager = Daldevel.RemoteDesktopManager.Managers.SecureStringManager;
using SystemInformationManager = Daldevel.RemoteDesktopManager.Managers.SystemInformationManager;
using SystemIntegrationManager = Daldevel.RemoteDesktopManager.Managers.SystemIntegrationManager;
using ThreadManager = Daldevel.RemoteDesktopManager.Managers.ThreadManager;
using ValidationManager = Daldevel.RemoteDesktopManager.Managers.ValidationManager;
using ImportExportService = Daldevel.RemoteDesktopManager.Kernel.ImportExportService;
using ThemeManager = Daldevel.RemoteDesktopManager.Managers.ThemeManager;
using Gdk;
using Gtk;
using Daldevel.Drawing;
using Client.Helpers;
using Services.Managers;
using BackendExportFormat = Daldevel.RemoteDesktopManager.BackendExportFormat;
using Cairo;
using Color = Cairo.Color;
using Rectangle = Daldevel.RemoteDesktopManager.Business.Rectangle;
using Thread = System.Threading.Thread;
using System.IO.Pipes;
using Daldevel.Ipc.Server;
using Client.IPC;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Analytics;
using Daldevel.RemoteDesktopManager.Services.Caching;
using Daldevel.Utils;

namespace Client
{   
    /// <summary>
    /// Loader and base class of the Linux client.
    /// </summary>
    public abstract class BaseLinuxClient : BaseClient
    {
        #region Fields

        /// <summary>
        /// This number defines how often we want to refresh the Azure token. (Ticks = 1/10 seconds)
        /// </summary>
        private const int AutoRefreshAzureTokenTicks = 300;

        private bool initialized = false;

        #endregion

        #region Properties
        public override string ClientID
        {
            get
            {
                return "00000000-0000-0000-0000-000000000000";
            }
        }

        public bool FirstLaunch { get; private set; }
        #endregion Properties

        #region Methods
        public bool Initialize(string[] arguments)
        {
            if (!initialized)
            {

                Daldevel.RemoteDesktopManager.Services.Application.Initialise();
                ServiceMediator.OnServiceStarted += (ServiceStartedArgs args) => { };
                this.OnRegisterServices();
                LibraryManager.Load("SQLite.Interop.dll");

                try
                {
                    if (!Directory.Exists(FileManager.ApplicationHomeDirectory))
                        Directory.CreateDirectory(FileManager.ApplicationHomeDirectory);

                    FirstLaunch = Directory.GetFiles(FileManager.ApplicationHomeDirectory, "RemoteDesktopManager.*").Length < 1;
                }
                catch
                {
                    FirstLaunch = false; // User might not have right to create AppData/My documents folder
                }
                
                initialized = true;
                
                Daldevel.RemoteDesktopManager.Services.Application.PushClient(this);

                if (!OptionManager.AllowMultiInstance)
                {
                    InstanceManager.OneInstance = true;
                    if (!InstanceManager.CheckInstance())
                    {
                        ApplicationManager.OpenOtherInstance(arguments);
                        return false;
                    }
                }

                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                try
                {
                    IpcServerFactory.CreateLocalOnly<IRemoteDesktopManagerProxy>(new RDMProxy(), new NamedPipeIpcServerOptions("RDM.Communicator", true));
                }
                catch (Exception)
                {
                }

                Daldevel.RemoteDesktopManager.Services.Application.Run();

                LockService.EnsureLockedIfNeeded();

                if (UIManager.FrmMain != null) { UIManager.FrmMain.ResetFirstLoadedConnections(); }

                UIManager.AllPhasesInitialized = true;

                // Migrate if needed
                EditionMigrationManager.AttemptToMigrate(this.FirstLaunch);

                #region Styling
                string cssCode = ResourceHelper.GetDataFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("Styles.BaseTheme.css"));
                
                if (UIManager.Theme == Theme.Dark)
                {
                    ImagePaletteManager.GetDefinition(ImagePaletteType.ProductPalette).Color = ImagePaletteManager.DefaultColor;
                    ImagePaletteManager.GetDefinition(ImagePaletteType.FolderPalette).Color = Daldevel.Drawing.Color.FromArgb(245, 245, 245);
                }

                if (!String.IsNullOrEmpty(cssCode))
                {
                    CssProvider cssProvider = new CssProvider();
                    cssProvider.LoadFromData(cssCode);
                    StyleContext.AddProviderForScreen(Gdk.Screen.Default, cssProvider, 600);
                }
                
                #endregion Styling

                #region Keybindings
                if (OptionManager.Options.WindowsStyleTreeNavigation)
                {
                    string windowsStyleTreeViewCssCode = ResourceHelper.GetDataFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("KeyBindings.WindowsStyleTreeView.css"));
                    CssProvider cssProvider = new CssProvider();
                    cssProvider.LoadFromData(windowsStyleTreeViewCssCode);
                    StyleContext.AddProviderForScreen(Gdk.Screen.Default, cssProvider, 600);
                }
                #endregion Keybindings

                #region Culture

                Daldevel.RemoteDesktopManager.Properties.UIResources.Culture = LocalizationManager.UICulture;
                Daldevel.RemoteDesktopManager.Properties.MsgResources.Culture = LocalizationManager.UICulture;
                Daldevel.RemoteDesktopManager.Properties.BusinessResources.Culture = LocalizationManager.UICulture;

                #endregion Culture

                if (ConsoleManager.ProcessArguments(arguments).HasValue)
                {
                    return false;
                }
            }
            else
            {
                throw new InvalidOperationException();
            }

            return true;
        }

        protected virtual void OnRegisterServices() { }

        #endregion Methods
    }
}
