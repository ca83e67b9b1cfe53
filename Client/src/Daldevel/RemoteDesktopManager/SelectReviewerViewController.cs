/*
 * Shows a list of reviewers in a table and records the one the user chooses. The engine
 * constructor keeps the summaries. AwakeFromNib sets the header and loads one row per reviewer
 * into the array controller. An OK click or a double-click copies the first selected row into
 * SelectedReviewer.
 */
using AppKit;
using Foundation;
using ObjCRuntime;
using System;
using System.Linq;
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectReviewerViewController")]
    public class SelectReviewerViewController : BaseViewController
    {
        /// <summary>
        /// Set only by the engine constructor; the handle and coder constructors leave it null,
        /// which LoadReviewersList cannot iterate.
        /// </summary>
        private readonly PamUserSummary[] reviewers;
        
        // Called when created from unmanaged code
        public SelectReviewerViewController(NativeHandle handle) : base (handle)
        {
        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public SelectReviewerViewController(NSCoder coder) : base (coder)
        {
            
        }

        public SelectReviewerViewController(ConnectionEngine engine, PamUserSummary[] reviewers) : base (engine, "SelectReviewerView", NSBundle.MainBundle)
        {
            this.reviewers = reviewers;
        }

        /// <summary>
        /// Public setter, so a caller can preset it; it stays unchanged if OK is pressed with no
        /// row selected.
        /// </summary>
        public PamUserSummary SelectedReviewer { get; set; }

        public new SelectReviewerView View => (SelectReviewerView)base.View;

        [Outlet]
        private NSArrayController acReviewer { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        /// <summary>
        /// Row wrapper whose exported "name" key feeds the table. It shows the full name, or the
        /// username when the full name is null, empty or whitespace.
        /// </summary>
        public class Reviewer : NSObject
        {
            public Reviewer(PamUserSummary userSummary)
            {
                Name = !string.IsNullOrWhiteSpace(userSummary.FullName) ? userSummary.FullName : userSummary.Username;
                this.userSummary = userSummary;
            }

            [Export("name")] string Name { get; }

            public PamUserSummary userSummary { get; }
        }
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.gbSelectReviewer;
            headerView.Image = ImageResources.GetSvgLargeImage("User", ImagePaletteType.Standard);

            DialogHost.OKButton.Title = UIResources.lblSelect;

            LoadReviewersList();
        }

        /// <summary>
        /// The selection is copied only when the base check passes; otherwise OK is refused and
        /// SelectedReviewer is left unchanged.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            SelectReviewer();
            return true;
        }

        /// <summary>
        /// Builds a fresh array and replaces the controller's content as a whole, so rows keep the
        /// order of the reviewers array.
        /// </summary>
        private void LoadReviewersList()
        {
            var items = new NSMutableArray();

            foreach (var reviewer in reviewers)
            {
                items.Add(new Reviewer(reviewer));
            }

            acReviewer.Content = items;
        }

        private void SelectReviewer()
        {
            if (acReviewer.SelectedObjects.Length > 0)
            {
                // The type check skips any selected object that is not a Reviewer.
                if (acReviewer.SelectedObjects[0] is Reviewer reviewer)
                {
                    SelectedReviewer = reviewer.userSummary;
                }
            }
        }

        /// <summary>
        /// Bound from the nib. It records the selection first, so the value is set before the
        /// dialog closes with OK.
        /// </summary>
        [Action("TableViewDoubleClick:")]
        void TableViewDoubleClick(NSObject sender)
        {
            SelectReviewer();
            DialogHost.Close(DialogResult.OK);
        }

        private void ReleaseDesignerOutlets()
        {
            if (acReviewer != null)
            {
                acReviewer.Dispose();
                acReviewer = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
    }
}
