/*
 * Shows the settings view of one data source inside a box, editable, and adds an "ID:" label and
 * the data source's ID as extra controls for the dialog host. The embedded view controller comes
 * from the data source itself. The dialog size follows the embedded view's preferred size. OK
 * validation runs the base check first and then the embedded controller's own check.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceViewController")]
    public class DataSourceViewController : BgalvoTecSourceViewController
    {
        #region Outlets

#pragma warning disable 0169
        [Outlet]
        private NSBox boxDataSourceView { get; set; }


        private void ReleaseDesignerOutlets()
        {
            if (boxDataSourceView != null)
            {
                boxDataSourceView.Dispose();
                boxDataSourceView = null;
            }
        }
#pragma warning restore 0169

        #endregion

        public DataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The data source is passed to the base class, which exposes it as DataSource for
        /// AwakeFromNib.
        /// </summary>
        public DataSourceViewController(BaseConnectionDataSource dataSource) :
            base("DataSourceView", NSBundle.MainBundle, dataSource)
        {
        }

        public DataSourceView View => (DataSourceView)base.View;

        private BgalvoTecSourceViewController _mainViewController;

        private readonly NSTextField _nstLoggedOnAs = new NSTextField();
        private readonly NSTextField _nstLoggedOnAsValue = new NSTextField();

        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _nstLoggedOnAs, _nstLoggedOnAsValue };

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The data source supplies its own view controller; it is made editable here because
            // this dialog edits the data source.
            _mainViewController = DataSource.GetViewController();
            _mainViewController.ReadOnly = false;

            boxDataSourceView.ContentView = _mainViewController.View;
            // The embedded view is re-constrained to fill the box, and the dialog takes on its
            // preferred size.
            _mainViewController.View.ResetConstraintsForEmbedding(boxDataSourceView);
            View.PreferredSize = new CGSize(_mainViewController.View.PreferredSize.Width, _mainViewController.View.PreferredSize.Height);

            _nstLoggedOnAs.Bordered = false;
            _nstLoggedOnAs.DrawsBackground = false;
            _nstLoggedOnAs.Editable = false;
            _nstLoggedOnAs.Selectable = false;
            _nstLoggedOnAs.StringValue = Properties.UIResources.lblID + ":";

            _nstLoggedOnAsValue.Bordered = false;
            _nstLoggedOnAsValue.DrawsBackground = false;
            _nstLoggedOnAsValue.Editable = false;
            // Unlike the caption, the ID value is selectable, so the user can copy it.
            _nstLoggedOnAsValue.Selectable = true;
            _nstLoggedOnAsValue.StringValue = DataSource.ID.ToString();
            // Sizes the field to fit the ID text, since it is not laid out by the nib.
            _nstLoggedOnAsValue.SizeToFit();
        }

        /// <summary>
        /// Both checks must pass. The embedded controller is only asked when the base check
        /// succeeds, and a false from either one cancels the OK.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (base.OnBeforeOKClick())
            {
                return _mainViewController.OnBeforeOKClick();
            }

            return false;
        }
    }
}
