/*
 * Holds connection details for one server as settable properties, with no checks on their values.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.Helpers.ScreenConnect
{
    public class ScreenConnectServer
    {
        public ScreenConnectServer()
        {
            // ServerVersion starts at 2 unless a caller sets it after construction.
            ServerVersion = 2;
        }
        public string Host { get; set; }
        public string Key { get; set; }
        public string Port { get; set; }
        public string ServerName { get; set; }
        public int ServerVersion { get; set; }
        public Uri Uri { get; set; }
    }
}
