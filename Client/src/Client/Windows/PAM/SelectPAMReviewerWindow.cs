/*
 * Modal list for choosing one PAM reviewer. Each row shows a reviewer's full name, or the username
 * when the full name is blank, and carries a PamReviewer holding the reviewer's ID. Selecting a
 * row sets SelectedReviewerID and enables Select only for a non-empty ID. Activating a row clicks
 * Select when it is enabled, and Select answers Ok so the caller can read SelectedReviewerID.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.PAM
{
    public class SelectPAMReviewerWindow : BaseModalDialog
    {
        private const int CONN_TREE_COLUMN_NAME = 0;
        private const int CONN_TREE_COLUMN_TAG = 1;

        /// <summary>
        /// Builds the dialog from its builder resource and passes the builder on, so the private
        /// constructor can bind fields and handlers.
        /// </summary>
        public SelectPAMReviewerWindow(PamUserSummary[] reviewers)
            : this(reviewers, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/PAM/SelectPAMReviewerWindow.cs"))
        {
        }

        private SelectPAMReviewerWindow(PamUserSummary[] reviewers, Builder builder)
            : base(BuilderHelper.GetRootWidget(builder, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/PAM/SelectPAMReviewerWindow.cs"))
        {
            // Autoconnect must run before any builder-bound field below is used.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.reviewers = reviewers;

            treeVault.Selection.Changed += OnSelectionChange;

            foreach (PamUserSummary reviewer in this.reviewers)
            {
                // Column 0 holds the display text and column 1 holds the PamReviewer that
                // OnRowActivated reads back.
                storeVault.AppendValues(string.IsNullOrWhiteSpace(reviewer.FullName) ? reviewer.Username : reviewer?.FullName, new PamReviewer(reviewer));
            }

            treeVault.ExpandAll();
        }
        
        /// <summary>
        /// Guid.Empty means no reviewer has been chosen. The caller reads this property after an Ok
        /// response.
        /// </summary>
        public Guid SelectedReviewerID { get; private set; }

        [Builder.Object] private readonly Button butSelect;
        [Builder.Object] private readonly ListStore storeVault;
        [Builder.Object] private readonly TreeView treeVault;

        private PamUserSummary[] reviewers;

        /// <summary>
        /// Activating a row records its reviewer and, when Select is enabled, clicks Select to
        /// respond Ok.
        /// </summary>
        void OnRowActivated(object sender, RowActivatedArgs args)
        {
            storeVault.GetIter(out var iter, args.Path);
            var selection = storeVault.GetValue(iter, 1) as PamReviewer;
            if (selection == null)
            {
                return;
            }

            SelectedReviewerID = selection.ID;

            if (butSelect.Sensitive)
            {
                butSelect.Click();
            }
        }

        void OnSelect(object sender, EventArgs args)
        {
            Respond(ResponseType.Ok);
        }

        void OnSelectionChange(object sender, EventArgs args)
        {
            SelectedReviewerID = treeVault.GetSelectedValue<PamReviewer>(-1).ID;
            SetControlState();
        }

        void SetControlState()
        {
            // Select is enabled only when a reviewer ID is set.
            butSelect.Sensitive = SelectedReviewerID != Guid.Empty;
        }

        class PamReviewer
        {
            public Guid ID { get; set; }
            public string Name { get; set; }

            public PamReviewer(PamUserSummary pamUserSummary)
            {
                ID = pamUserSummary.ID;
                Name = !string.IsNullOrWhiteSpace(pamUserSummary.FullName) ? pamUserSummary.FullName : pamUserSummary.Username;
            }
        }
    }
}
