/*
 * Describes an embedded terminal connection over a serial line. The generic host value is the
 * serial line held in the connection's Terminal settings. Credentials and the credential
 * repository are off, pre-connect is supported, and the external log close option is set to
 * Checked.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NativeSerialConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public NativeSerialConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_Serial, ConnectionType.NativeSerial, SvgNames.SerialPort)
        {
            this.ConnectionCategory = ConnectionCategory.Terminal;
            this.SupportExternal = false;
            this.SupportEmbedded = true;
            this.SupportCredentials = false;
            this.SupportCredentialRepository = false;
            this.SupportPreConnect = true;
            this.SupportLogCloseExternal = ConnectionLogCloseMode.Checked;
        }

        /// <summary>
        /// Reading and writing the host both go through Terminal.SerialLine, so editing the host
        /// changes the serial line the entry uses.
        /// </summary>
        public override string GetHost(Connection connection)
        {
            return connection.Terminal.SerialLine;
        }

        public override void SetHost(Connection connection, string host)
        {
            connection.Terminal.SerialLine = host;
        }

        public override string[] Keywords
        {
            get { return new string[] { "SERIAL", "PORT" }; }
        }
    }
}
