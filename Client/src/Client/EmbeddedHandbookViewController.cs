/*
 * Shows a connection's handbook inside an embedded container by wrapping a
 * ConnectionHandbookViewController. LoadView builds a base view, puts the handbook controller's
 * view in it with fixed margins and loads the stored connection into that controller's controls.
 * Connect only sets the container title to the connection name and reports success. The connection
 * is passed to the constructor, so it is already set when either method runs.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager;

namespace Client
{
    public class EmbeddedHandbookViewController : BaseEmbeddedViewController
    {
        MainWindowController mainController;
        ConnectionHandbookViewController handbookController;

        public EmbeddedHandbookViewController(ConnectionEngine engine, Connection connection) : base(engine)
        {
            this.Connection = connection;
        }

        public override bool Connect()
        {
            EmbeddedContainer.Title = Connection.Name;
            return true;
        }

        public override void LoadView()
        {
            mainController = Kernel.UIService.FrmMain as MainWindowController;

            var bview = new BaseView(Engine);

            handbookController = new ConnectionHandbookViewController { Engine = Engine };
            this.handbookController.View.TranslatesAutoresizingMaskIntoConstraints = false;

            bview.AddSubview(handbookController.View);
            // The handbook view is inset 1 point from the left, 15 from the top and 5 from the
            // right and bottom of the base view.
            bview.AddConstraints(
              NSLayoutConstraint.Create(handbookController.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, bview, NSLayoutAttribute.Left, 1, 1),
              NSLayoutConstraint.Create(handbookController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bview, NSLayoutAttribute.Top, 1, 15),
              NSLayoutConstraint.Create(handbookController.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bview, NSLayoutAttribute.Bottom, 1, -5),
              NSLayoutConstraint.Create(handbookController.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, bview, NSLayoutAttribute.Right, 1, -5));

            // The connection is loaded only after the handbook view is placed and constrained, so
            // the controls it fills already exist.
            handbookController.LoadConnectionInControls(this.Connection);

            View = bview;
        }
    }
}
