/*
 * Provides the advanced search window and the controller that runs it. The parameterless
 * controller constructor loads the "AdvancedSearchWindow" nib and creates an
 * AdvancedSearchViewController as the content controller. It sets the window to hide when the app
 * deactivates and to float at status level. It also attaches a delegate that reloads the search
 * fields whenever the current data source has changed since the window last became main.
 * AwakeFromNib places the content view inside the vwContent placeholder, and RefreshData asks that
 * same view controller to run its search.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Forms;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("AdvancedSearchWindow")] public class AdvancedSearchWindow : BaseWindow
    {
        #region Constructors

        public AdvancedSearchWindow (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public AdvancedSearchWindow (NSCoder coder) : base (coder)
        {
        }

        #endregion
    }
    
    [Register("AdvancedSearchWindowController")]
    public class AdvancedSearchWindowController : BaseWindowController, IAdvancedSearchForm
    {
        #region Constructors
        
        // Called when created from unmanaged code
        public AdvancedSearchWindowController(IntPtr handle) : base(handle)
        {
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public AdvancedSearchWindowController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public AdvancedSearchWindowController() : base("AdvancedSearchWindow")
        {
            // The same view controller instance becomes the content controller and is handed to
            // the window delegate, so field refreshes and searches act on one view.
            var viewController = new AdvancedSearchViewController(this);
            this.ContentController = viewController;

            // Replace window style for what we need
            Window.HidesOnDeactivate = true;
            // Status level keeps the search window above ordinary document windows while it is
            // shown.
            Window.Level = NSWindowLevel.Status;
            this.Window.Delegate = new AdvancedSearchWindowDelegate(viewController);
        }

        /// <summary>
        /// Disposes the placeholder outlet and clears the reference, so a second call finds null
        /// and does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if(vwContent != null)
            {
                vwContent.Dispose();
                vwContent = null;
            }
        }

        #endregion

        #region Properties

        private NSView _vwContent;
        [Outlet]
        private NSView vwContent
        {
            get
            {
                return this._vwContent;
            }
            set
            {
                this._vwContent = value;
            }
        }

        BaseViewController contentController;
        public BaseViewController ContentController
        {
            get
            {
                return contentController;
            }

            private set
            {
                contentController = value;
            }
        }

        /// <summary>
        /// Hides the base Window with a typed cast; a window of any other class would throw
        /// InvalidCastException here.
        /// </summary>
        public new AdvancedSearchWindow Window
        {
            get
            {
                return (AdvancedSearchWindow)base.Window;
            }
        }
        #endregion

        /// <summary>
        /// Awakes from nib.
        /// </summary>
        public override void AwakeFromNib()
        {
            // Relies on ContentController having been set, which only the parameterless
            // constructor does; the content view takes the placeholder's frame before it is added
            // as a subview.
            this.ContentController.View.Frame = this.vwContent.Frame;
            this.vwContent.AddSubview(this.ContentController.View);
            base.AwakeFromNib();
        }
        
        /// <summary>
        /// Does nothing when there is no content controller or when it is not an
        /// AdvancedSearchViewController.
        /// </summary>
        public void RefreshData()
        {
            if (this.ContentController == null)
                return;

            var viewController = this.ContentController as AdvancedSearchViewController;

            if (viewController == null)
                return;

            viewController.Search();
        }

        public Client.BaseWindowController ToForm()
        {
            return this;
        }
        
        private class AdvancedSearchWindowDelegate : NSWindowDelegate
        {
            private readonly AdvancedSearchViewController _viewController;
            
            /// <summary>
            /// Starts at Guid.Empty, so on first activation with no data source nothing reloads,
            /// while any open data source triggers a reload.
            /// </summary>
            private Guid _lastDataSourceId = Guid.Empty;

            public AdvancedSearchWindowDelegate(AdvancedSearchViewController viewController)
            {
                _viewController = viewController;
            }

            public override void DidBecomeMain(NSNotification notification)
            {
                // A missing data source maps to Guid.Empty. For example, switching from a source
                // to none still counts as a change and reloads the fields once.
                var dataSourceId = Kernel.ConnectionService.DataSource == null ? Guid.Empty : Kernel.ConnectionService.DataSource.ID;

                if (_lastDataSourceId != dataSourceId)
                {
                    _viewController.RefreshSearchFields();
                    _lastDataSourceId = dataSourceId;
                }
            }
        }
    }
}
