using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client
{
    /// <summary>
    /// The Linux program's client and its start: the services registered as the macOS client registers
    /// them (the free edition: no licence check is passed), then the GTK main window, whose loop runs until
    /// Shutdown.
    /// </summary>
    public class LinuxClient : BaseLinuxClient
    {
        private readonly RemoteDesktopManagerDescriptor descriptor = new RemoteDesktopManagerDescriptor();

        public override ApplicationDescriptor ApplicationDescriptor => descriptor;

        public override string ClientID => "{8C220B79-C063-4E0A-9950-C7EE62AAFDF6}";

        protected override void OnRegisterServices()
        {
            // ThreadManager's main-thread tool, which the macOS client's first initializer registers in its form
            ThreadManager.RegisterTool(new ThreadTool());

            global::Client.ServiceStack.ServiceInitializer.Initialize();
            Daldevel.RemoteDesktopManager.ServiceInitializer.Initialize();

            base.OnRegisterServices();

            RegistrationService.IsFreeEdition = true;
        }

        public static void Main(string[] args)
        {
            GtkExtras.Init();
            Gtk.Application.Init();

            var client = new LinuxClient();
            if (!client.Initialize(args))
            {
                return;
            }

            var window = new Client.Windows.MainWindow(client.FirstLaunch);
            window.Show();

            Gtk.Application.Run();
        }
    }
}
