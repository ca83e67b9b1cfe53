/*
 * Window controller that hosts the multi-vault advanced search content and exposes it through
 * IMultiVaultAdvancedSearchForm. The parameterless constructor creates the search view controller,
 * stores it as ContentController and installs a window delegate around it. AwakeFromNib then
 * places that controller's view inside the vwContent outlet. The delegate asks the content to
 * rebuild its search fields when the window becomes main after the current data source has
 * changed, and RefreshData lets callers rerun the search.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Generics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiVaultAdvancedSearchWindowController")]
    public partial class MultiVaultAdvancedSearchWindowController : Client.BaseWindowController, IMultiVaultAdvancedSearchForm
    {
        #region Properties

        public BaseViewController ContentController { get; private set; }

        public new MultiVaultAdvancedSearchWindow Window
        {
            get { return (MultiVaultAdvancedSearchWindow)base.Window; }
        }

		public Client.BaseWindowController ToForm()
		{
			return this;
		}

		#endregion

        #region Constructors

		public MultiVaultAdvancedSearchWindowController (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiVaultAdvancedSearchWindowController (NSCoder coder) : base(coder)
		{
		}

		public MultiVaultAdvancedSearchWindowController() : base(W.MultiVaultAdvancedSearchView)
		{
			var advancedSearchController = new MultiVaultAdvancedSearchViewController(this);
			ContentController = advancedSearchController;
			Window.Delegate = new ContentWindowDelegate(advancedSearchController);
		}

        private class ContentWindowDelegate : NSWindowDelegate
        {
            readonly MultiVaultAdvancedSearchViewController advancedSearchController;
            /// <summary>
            /// Starts as Guid.Empty, and having no data source also maps to Guid.Empty, so the
            /// first activation refreshes only when a data source is already selected.
            /// </summary>
            private Guid lastSelectedDataSource = Guid.Empty;

            public ContentWindowDelegate(MultiVaultAdvancedSearchViewController advancedSearchController)
            {
                this.advancedSearchController = advancedSearchController;
            }

            public override void DidBecomeMain(NSNotification notification)
            {
                var selectedDataSource = Kernel.ConnectionService.DataSource == null ? Guid.Empty : Kernel.ConnectionService.DataSource.ID;

              
                if (lastSelectedDataSource != selectedDataSource)
                {
                    advancedSearchController.RefreshSearchFields();
                    lastSelectedDataSource = selectedDataSource;
                }

            }
        }

		#endregion

        #region Methods

        public override void AwakeFromNib()
        {
            // Sizes the content view to the placeholder's frame before adding it, so it fills the
            // space laid out in the nib; this uses the ContentController assigned in the
            // parameterless constructor.
            ContentController.View.Frame = vwContent.Frame;
            vwContent.AddSubview(ContentController.View);

            base.AwakeFromNib();
        }

        public void RefreshData()
        {
            if (ContentController == null)
            {
                return;
            }
            // Any other controller type leaves RefreshData doing nothing.
            var controller = ContentController as MultiVaultAdvancedSearchViewController;
            if (controller != null)
            {
                controller.Search();
            }
        }

        #endregion
    }
}
