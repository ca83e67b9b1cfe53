/*
 * Specializes OpenedConnectionModel for an OpenedConnectionEmbedded. The connection is kept in the
 * base class's openedConnection field and exposed typed through a property that casts it back.
 */
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;


namespace Client.Scaffolds
{
    public class OpenedConnectionEmbeddedModel: OpenedConnectionModel
    {
        private readonly ConnectionEngine engine;

        /// <summary>
        /// Creates no OpenedConnectionEmbedded of its own; only the wrapping constructor assigns
        /// one.
        /// </summary>
        public OpenedConnectionEmbeddedModel(NativeHandle handle): base(handle) {
        }

        protected OpenedConnectionEmbedded openedConnectionEmbedded { get => (OpenedConnectionEmbedded)this.openedConnection; set => this.openedConnection = value; }

        
        public OpenedConnectionEmbeddedModel(ConnectionEngine engine, OpenedConnectionEmbedded openedConnectionEmbedded)
        {
            this.openedConnectionEmbedded = openedConnectionEmbedded;
            this.engine = engine;
        }
        
        protected OpenedConnectionEmbeddedModel()
        {
        }

    }
}
