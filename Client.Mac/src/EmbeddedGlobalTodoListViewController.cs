using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Logging;
using Daldevel.RemoteDesktopManager.Presenters;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedGlobalTodoListViewController")]
    public class EmbeddedGlobalTodoListViewController : BaseEmbeddedViewController
    {
        NSView todoListContainer;
        /// <summary>
        /// Created with this controller and never reassigned, so AwakeFromNib can attach its view
        /// without a null check.
        /// </summary>
        readonly TodoGlobalListViewController todoListViewController = new TodoGlobalListViewController();

        public EmbeddedGlobalTodoListViewController (IntPtr handle) : base (handle) {}

        public EmbeddedGlobalTodoListViewController()
            : base(Client.Mac.NSHelper.GetEmbeddedControllerName(typeof(EmbeddedGlobalTodoListView))) {}

        [Outlet]
        NSView cvTodoList {
            get { return this.todoListContainer; }
            set { this.todoListContainer = value; }
        }

        void ReleaseDesignerOutlets () {
            if (this.cvTodoList != null) {
                this.cvTodoList.Dispose();
                this.cvTodoList = null;
            }
        }

        public new EmbeddedGlobalTodoListView View => (EmbeddedGlobalTodoListView) base.View;

        public override void AwakeFromNib() {
            base.AwakeFromNib();

            // cvTodoList must be connected in the nib, or this line throws when AwakeFromNib runs.
            this.todoListViewController.View.Frame = this.cvTodoList.Frame;
            this.cvTodoList.AddSubview(this.todoListViewController.View);

            this.EmbeddedContainer.StandardTitle = UIResources.lblTodo;
        }

        public override void SaveOptions() {
            base.SaveOptions();

            if (this.todoListViewController != null) {
                this.todoListViewController.SaveOptions();
            }
        }

        public override void SetControlStates() {
            base.SetControlStates();

            if (this.todoListViewController != null) {
                this.todoListViewController.SetControlStates();
                // Data is reloaded after the control states are updated, on every control-state
                // pass.
                this.todoListViewController.RefreshData();
            }
        }
    }
}
