using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// Exposes one opened session to Cocoa bindings (the opened sessions lists' array controllers hold these);
    /// the embedded and process models give typed views over the same field.
    /// </summary>
    public class OpenedConnectionModel : NSObject
    {
        protected OpenedConnection openedConnection;

        public OpenedConnectionModel(NativeHandle handle) : base(handle)
        {
        }

        public OpenedConnectionModel(OpenedConnection openedConnection)
        {
            this.openedConnection = openedConnection;
        }

        protected OpenedConnectionModel()
        {
        }

        public OpenedConnection OpenedConnection => this.openedConnection;

        [Export("title")]
        public string Title => this.openedConnection?.Title;
    }
}
