/*
 * A dialog step that shows the given connections as a checkable tree and reports which ones the
 * user left checked. The tree is a SelectSessionViewController hosted inside the cvSessions
 * container view. It is created in AwakeFromNib, or recreated by LoadConnectionList, and both
 * paths start with every node expanded and checked. When a dialog host is present, Select All and
 * Unselect All buttons are built and handed to the host through AdditionalDialogControls.
 * CheckedConnections and the button handlers all go through the current tree controller, so
 * AwakeFromNib must have run before they are used.
 */
using AppKit;
using Client;
using Client.Controls;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectConnectionsWithCheckBoxViewController")]
    public class SelectConnectionsWithCheckBoxViewController : BaseViewController
    {
        #region Private Members

        /// <summary>
        /// The connections passed to the constructor. They are used only by AwakeFromNib to build
        /// the first tree; LoadConnectionList does not update this field.
        /// </summary>
        private readonly Connection[] _connections;
        private NSButton selectAllButton;
        private NSButton unselectAllButton;
        /// <summary>
        /// The tree controller currently shown. It stays null until AwakeFromNib or
        /// LoadConnectionList assigns it, so reading CheckedConnections earlier throws.
        /// </summary>
        private SelectSessionViewController _sessionsTreeViewController;
        private string _title;

        #endregion Private Members

        #region Constructor

        public SelectConnectionsWithCheckBoxViewController(IntPtr handle) : base(handle)
        {
        }

        // NOTE: keep this, important, because implement before established on UIView in storyboard as its initializer and used to send bindings
        [Export("initWithCoder:")]
        public SelectConnectionsWithCheckBoxViewController(NSCoder coder) : base(coder)
        {
        }

        public SelectConnectionsWithCheckBoxViewController(Connection[] connections)
            : base("SelectConnectionsWithCheckBoxViewController", NSBundle.MainBundle)
        {
            _connections = connections;
        }

        #endregion Constructor

        #region UI Outlets

        [Outlet]
        private NSView cvSessions { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (cvSessions != null)
            {
                cvSessions.Dispose();
                cvSessions = null;
            }
        }
        #endregion UI Outlets

        #region Properties

        public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                // The buttons are created in AwakeFromNib only when DialogHost is non-null. Before
                // that, or without a host, both entries in this array are null.
                return new NSControl[] { selectAllButton, unselectAllButton };
            }
        }

        public bool AllowNoSelection { get; set; }

        public Connection[] CheckedConnections
        {
            get
            {
                // Returns the tree's own array when at least one connection is checked. With
                // nothing checked it returns a new empty array, so callers can test Length instead
                // of checking for null. For example, two checked nodes return that two-element
                // array, and zero checked return Connection[0].
                if (_sessionsTreeViewController.SelectedConnections.Any())
                {
                    return _sessionsTreeViewController.SelectedConnections;
                }

                return new Connection[0];
            }
        }

        [Export("title")]
        public string Title
        {
            get { return _title; }
            set
            {
                // Brackets the assignment so that bindings on the "title" key receive the change.
                WillChangeValue("title");
                _title = value;
                DidChangeValue("title");
            }
        }

        public SelectConnectionsWithCheckBoxView View => (SelectConnectionsWithCheckBoxView)base.View;

        #endregion Properties

        #region Public Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmSelectConnectionsWithCheckBox_WizardTitle;
            headerView.Image = ImageResources.RibbonRefactorTypeLarge;

            // Builds the tree from the constructor's connections. cvSessions is already connected
            // at this point because AwakeFromNib runs after outlets are set.
            _sessionsTreeViewController = new SelectSessionViewController(_connections, false);
            cvSessions.AddSubview(_sessionsTreeViewController.View);

            // Expanding before selecting makes every connection both visible and checked when the
            // dialog opens. By default, the user therefore starts from "all selected".
            _sessionsTreeViewController.ExpandAll();
            _sessionsTreeViewController.SelectAll();

            // The buttons are only created when the controller is hosted in a dialog, since only
            // the host places them through AdditionalDialogControls.
            if (DialogHost != null)
            {

                selectAllButton = new NSButton();
                selectAllButton.Title = UIResources.butSelectAll;
                selectAllButton.BezelStyle = NSBezelStyle.Rounded;
                selectAllButton.Bordered = true;
                selectAllButton.Font = NSFont.SystemFontOfSize(13);
                selectAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
                // The handlers read _sessionsTreeViewController at click time. They therefore act
                // on whichever tree LoadConnectionList most recently installed.
                selectAllButton.Activated += SelectAll;

                unselectAllButton = new NSButton();
                unselectAllButton.Title = UIResources.butUnselectAll;
                unselectAllButton.BezelStyle = NSBezelStyle.Rounded;
                unselectAllButton.Bordered = true;
                unselectAllButton.Font = NSFont.SystemFontOfSize(13);
                // Unlike the select button, no button type is set here.
                unselectAllButton.Activated += UnselectAll;

            }

        }

        /// <summary>
        /// Replaces the displayed tree with one built from the given connections. It clears every
        /// subview of cvSessions first so the old tree is not left stacked under the new one. The
        /// new tree also opens fully expanded and fully checked, which discards any previous
        /// checks.
        /// </summary>
        public void LoadConnectionList(Connection[] connections)
        {
            _sessionsTreeViewController = new SelectSessionViewController(connections, false);

            foreach (var view in cvSessions.Subviews)
            {
                view.RemoveFromSuperview();
            }

            cvSessions.AddSubview(_sessionsTreeViewController.View);
            _sessionsTreeViewController.ExpandAll();
            _sessionsTreeViewController.SelectAll();
        }
        #endregion Public Methods

        private void SelectAll(object sender, EventArgs e)
        {
            _sessionsTreeViewController.SelectAll();
        }

        private void UnselectAll(object sender, EventArgs e)
        {
            _sessionsTreeViewController.UnselectAll();
        }
    }
}
