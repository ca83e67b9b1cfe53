/*
 * Base controller for embedded connection views. Its connection-result constructor copies the
 * containing window, container and connection into inherited members, then builds the view at
 * once. ConnectionView reads and writes the control held by a view cast to BaseEmbeddedView.
 */
using AppKit;
using CoreGraphics;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace  Daldevel.RemoteDesktopManager
{
    public partial class BaseEmbeddedViewController : BaseViewController
    {
        public BaseEmbeddedViewController() : base()
        {
        }

        public BaseView ConnectionView
        {
            get
            {
                return ((BaseEmbeddedView)(View)).ConnectionControl;
            }
            set
            {
                ((BaseEmbeddedView)(View)).ConnectionControl = value;
            }
        }

        public BaseEmbeddedViewController(Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult connectionResult, string nibName)
        {
            // A null result leaves these members null. The hard cast here throws on another window
            // type, while the as-cast below yields null.
            EmbeddedContainingWindow = (AppUIEditorTabControllerItem)connectionResult?.EmbeddedContainingWindow;
            EmbeddedContainer = connectionResult?.EmbeddedContainer as IFormConnectionContainer;
            ConnectionResult = connectionResult;
            Connection = connectionResult?.Connection;
            // Called here, so the view already exists when a subclass constructor body runs and
            // subscribes to its events.
            LoadView();
        }

        public override bool AllowCredentialsTab
        {
            get { return true; }
        }

        public override bool UseParentSession()
        {
            return false;
        }
    }
}
