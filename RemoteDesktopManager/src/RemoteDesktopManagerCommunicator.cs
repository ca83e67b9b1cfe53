/*
 * Sends commands to another process over a .NET Remoting IPC channel, through a proxy for
 * IRemoteDesktopManagerProxy. The static constructor fixes the channel names, and the ProxyService
 * getter builds the channel and proxy on first use. Each public command forwards to that proxy and
 * logs any exception instead of throwing it. CloseChannel drops both, so the next command builds
 * them again from the current names.
 */
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace Daldevel.RemoteDesktopManager
{
    public static class RemoteDesktopManagerCommunicator
    {
        static RemoteDesktopManagerCommunicator()
        {
            ChannelClientName = "RemoteDesktopManagerProxyClient";
            var channelServerName = "RemoteDesktopManagerProxyServer{0}";
            var editionSuffix = Kernel.RegistrationService.IsFreeEdition ? "Free" : string.Empty;
            ChannelServerName = string.Format(channelServerName, editionSuffix);
            ChannelServerPath = "RemoteDesktopManagerProxy";
        }
        private static IpcChannel _channel;
        private static IRemoteDesktopManagerProxy _proxyService;

        /// <summary>
        /// These names are read only in Create, so setting them changes nothing until the channel
        /// is next built.
        /// </summary>
        public static string ChannelClientName { get; set; }
        public static string ChannelServerName { get; set; }
        public static string ChannelServerPath { get; set; }

        private static void Create()
        {
            _channel = new IpcChannel(ChannelClientName);
            // Registration is process-wide, which is why CloseChannel unregisters the channel
            // before dropping it.
            ChannelServices.RegisterChannel(_channel, false);
            // GetObject only builds a proxy for the URL; the other process is first reached on a
            // method call, so a missing server shows up inside the command methods.
            _proxyService = (IRemoteDesktopManagerProxy)System.Activator.GetObject(typeof(IRemoteDesktopManagerProxy), $"ipc://{ChannelServerName}/{ChannelServerPath}");
        }

        private static IRemoteDesktopManagerProxy ProxyService
        {
            get
            {
                if (_proxyService == null)
                {
                    Create();
                }

                return _proxyService;
            }
        }

        public static void CloseChannel()
        {
            if (_channel == null)
            {
                return;
            }

            ChannelServices.UnregisterChannel(_channel);
            _channel = null;
            _proxyService = null;
        }

        public static void CloseConnections(string[] parameters)
        {
            try
            {
                // Failures are logged silently and swallowed, so callers get no sign that the
                // command did not reach the server.
                ProxyService.CloseConnections(parameters);
            }
            catch (System.Exception exception)
            {
                Kernel.LogService.LogSilentError(exception);
            }
        }

        public static void Open()
        {
            try
            {
                ProxyService.Open();
            }
            catch (System.Exception exception)
            {
                var irgnore = Kernel.LogService.LogSilentError(exception);
            }
        }

        public static void Open(string[] parameters)
        {
            try
            {
                ProxyService.Open(parameters);
            }
            catch (System.Exception exception)
            {
                var irgnore = Kernel.LogService.LogSilentError(exception);
            }
        }

        public static void RefreshConnections()
        {
            try
            {
                ProxyService.RefreshConnections();
            }
            catch (System.Exception exception)
            {
                var irgnore = Kernel.LogService.LogSilentError(exception);
            }
        }

        public static void RefreshDataSources()
        {
            try
            {
                ProxyService.RefreshDataSources();
            }
            catch (System.Exception exception)
            {
                var ignore = Kernel.LogService.LogSilentError(exception);
            }
        }
    }
}
