/*
 * Specializes OpenedConnectionModel for an OpenedConnectionProcess. The connection is kept in the
 * base class's openedConnection field and exposed typed through a property that casts it back.
 */
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;


namespace Client.Scaffolds
{
    public class OpenedConnectionProcessModel: OpenedConnectionModel
    {
        private readonly ConnectionEngine engine;

        /// <summary>
        /// Creates no OpenedConnectionProcess of its own; only the wrapping constructor assigns
        /// one.
        /// </summary>
        public OpenedConnectionProcessModel(NativeHandle handle): base(handle) {
        }

        protected OpenedConnectionProcess openedConnectionProcess { get => (OpenedConnectionProcess)this.openedConnection; set => this.openedConnection = value; }

        
        public OpenedConnectionProcessModel(ConnectionEngine engine, OpenedConnectionProcess openedConnectionProcess)
        {
            this.openedConnectionProcess = openedConnectionProcess;
            this.engine = engine;
        }
        
        protected OpenedConnectionProcessModel()
        {
        }

    }
}
