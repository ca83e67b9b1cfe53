using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Extensions;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedGlobalTodoListViewController")]
	public partial class EmbeddedGlobalTodoListViewController : BaseEmbeddedViewController
	{
        /// <summary>
        /// Placeholder view from the nib that receives the child list's view; it stays null until
        /// the nib is loaded.
        /// </summary>
        [Outlet]
        NSView cvTodoList { get; set; }
        /// <summary>
        /// Created together with this controller and never replaced, so every forwarded call
        /// reaches the same child.
        /// </summary>
        readonly TodoGlobalListViewController childvc = new TodoGlobalListViewController();

		public EmbeddedGlobalTodoListViewController (IntPtr handle) : base (handle)
		{
		}

        /// <summary>
        /// Loads the nib whose name matches this class.
        /// </summary>
        public EmbeddedGlobalTodoListViewController() : base(nameof(EmbeddedGlobalTodoListViewController))
        {

        }

        /// <summary>
        /// Disposes the outlet and clears it, so a later release call finds null and does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (cvTodoList != null)
            {
                cvTodoList.Dispose();
                cvTodoList = null;
            }
        }

        public new EmbeddedGlobalTodoListView View
        {
            get
            {
                // Throws InvalidCastException if the loaded view is not an
                // EmbeddedGlobalTodoListView.
                return (EmbeddedGlobalTodoListView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            // The outlet must already be connected here, which is why this runs after
            // base.AwakeFromNib and not in a constructor.
            childvc.View.Frame = cvTodoList.Frame;
            cvTodoList.AddSubview((NSView)childvc.View);
            EmbeddedContainer.StandardTitle = Properties.UIResources.lblTodo;
        }

        public override void SaveOptions()
        {
            base.SaveOptions();

            if (childvc != null)
            {
                childvc.SaveOptions();
            }
        }

        public override void SetControlStates()
        {
            base.SetControlStates();

            if (childvc != null)
            {
                childvc.SetControlStates();
                // Reloads the list after its control states are set, so each state refresh also
                // brings fresh data.
                childvc.RefreshData();
            }
        }
    }
}
