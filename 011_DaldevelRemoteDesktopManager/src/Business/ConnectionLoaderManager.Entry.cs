using System.Text;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The loader's entry points for an entry's XML text (SerializationManager hands it Connection and Connection[]).</summary>
    public static partial class ConnectionLoaderManager
    {
        /// <summary>The entry the XML holds; null for no text.</summary>
        public static Connection LoadConnection(string xml) => Load<Connection>(xml);

        /// <summary>The entries the XML holds (ArrayOfConnection); null for no text.</summary>
        public static Connection[] LoadConnections(string xml) => Load<Connection[]>(xml);

        // Read by the XmlSerializer through LoadObjectFromBytes, which doesn't hand the text back to this loader.
        private static T Load<T>(string xml) where T : class =>
            string.IsNullOrEmpty(xml) ? null : (T)SerializationManager.LoadObjectFromBytes(Encoding.UTF8.GetBytes(xml), typeof(T));
    }
}
