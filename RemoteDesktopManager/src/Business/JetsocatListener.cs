using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One local listener of a gateway tunnel: what it serves (Mode), where it binds
    /// ("host:port", port 0 for any free port) and, when it forwards, the target.
    /// </summary>
    [Serializable]
    public class JetsocatListener
    {
        public JetsocatListener()
        {
        }

        public JetsocatListener(JetsocatListenerMode mode, string bindAddr)
        {
            this.Mode = mode;
            this.BindAddr = bindAddr;
        }

        public JetsocatListener(JetsocatListenerMode mode, string bindAddr, string target) : this(mode, bindAddr)
        {
            this.Target = target;
        }

        /// <summary>
        /// A new listener with nothing set (the listener editor starts from it).
        /// </summary>
        public static JetsocatListener Empty()
        {
            return new JetsocatListener();
        }

        [DefaultValue("")]
        public string BindAddr { get; set; } = string.Empty;

        public string BindAddrHost
        {
            get
            {
                int index = this.BindAddr.LastIndexOf(':');
                return index < 0 ? this.BindAddr : this.BindAddr.Substring(0, index);
            }
        }

        public int BindAddrPort
        {
            get
            {
                int index = this.BindAddr.LastIndexOf(':');
                return index >= 0 && int.TryParse(this.BindAddr.Substring(index + 1), out int port) ? port : 0;
            }
        }

        [DefaultValue("")]
        public string Description { get; set; } = string.Empty;

        public JetsocatListenerMode Mode { get; set; }

        [DefaultValue("")]
        public string Target { get; set; } = string.Empty;

        public JetsocatListener Clone()
        {
            return (JetsocatListener)this.MemberwiseClone();
        }
    }
}
