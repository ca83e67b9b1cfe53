using System.ComponentModel;

using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
    /// <summary>
    /// Holds a BaseConnection for bindings; it has no exported properties of its own.
    /// </summary>
    public class BaseConnectionModel : NSObject
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// A native-handle construction gets a fresh entry so the wrapper never starts empty
        /// (BaseConnection is abstract in this version; each kind's model replaces it with its own).
        /// </summary>
        public BaseConnectionModel(NativeHandle handle) : base(handle)
        {
            baseConnection = new Connection();
        }

        protected BaseConnection baseConnection { get; set; }

        private readonly ConnectionEngine engine;

        public BaseConnectionModel(ConnectionEngine engine, BaseConnection baseConnection) {
            this.baseConnection = baseConnection;
            this.engine = engine;
        }

        protected BaseConnectionModel() {
        }
    }
}
