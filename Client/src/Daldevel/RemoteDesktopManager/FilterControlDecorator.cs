/*
 * Holds the connection filter view controller for a control decorator, which is created only when
 * Initialize is called. Until then ConnectionFilter is null.
 */
using Daldevel.RemoteDesktopManager.Decorators;

namespace Daldevel.RemoteDesktopManager {
    public
    class FilterControlDecorator : BaseControlDecorator {

        #region property
        public ConnectionFilterViewController ConnectionFilter { get; private set; }
        #endregion

        #region constructors
        public FilterControlDecorator() {}
        #endregion

        #region methods
        public void Initialize() {
            // Each call replaces any earlier controller with a new one.
            ConnectionFilter = new ConnectionFilterViewController();
        }
        #endregion
    }
}
