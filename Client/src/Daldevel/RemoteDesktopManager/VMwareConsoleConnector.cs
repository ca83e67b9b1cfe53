/*
 * Ties the VMware console connection type to a connector whose CreateFrame gives each connection
 * result to a new embedded console view controller, and declares a view class registered with the
 * native runtime.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(VMwareConsoleConnectionTypeDescriptor), false)]
    public class VMwareConsoleConnector : EmbeddedConnector
    {
        public VMwareConsoleConnector()
        {
        }

        /// <summary>
        /// Makes a new controller on each call and passes the result in through its constructor.
        /// </summary>
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedVMwareConsoleViewController(result);
        }
    }

    #region Views

    /// <summary>
    /// The Register name lets archived interface files refer to this class by that name.
    /// </summary>
    [Register("EmbeddedVMwareConsoleView")]
    public class EmbeddedVMwareConsoleView : BaseView
    {
        /// <summary>
        /// Lets the runtime wrap an existing native view instance.
        /// </summary>
        public EmbeddedVMwareConsoleView(nint handle)
            : base(handle)
        {
        }

        /// <summary>
        /// Runs when the view is unarchived through initWithCoder:.
        /// </summary>
        [ExportAttribute("initWithCoder:")]
        public EmbeddedVMwareConsoleView(NSCoder coder)
            : base(coder)
        {
        }
    }

    #endregion
}
