/*
 * Lets the user pick one reviewer from a PamUserSummary array. The constructor fills storeVault
 * with a display name and a PamReviewer tag per reviewer. A selection change stores that
 * reviewer's ID and enables Select only for a non-empty ID. Activating a row stores its ID and
 * clicks Select if it is enabled, and Select responds Ok. The caller then reads
 * SelectedReviewerID.
 */
using System;
using Client.Dialog;
using Client.Utils;
using Client.Windows;
using Daldevel.Credential;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using Client.Helpers;

namespace Client.Windows.PAM
{
    public class SelectPAMReviewerWindow : BaseModalDialog
    {
        /// <summary>
        /// Column 0 holds the display text and column 1 the PamReviewer tag, matching the
        /// AppendValues order.
        /// </summary>
        const int CONN_TREE_COLUMN_NAME = 0;
        const int CONN_TREE_COLUMN_TAG = 1;

        [Builder.Object] private readonly Button butSelect = null;
        [Builder.Object] private readonly ListStore storeVault = null;
        [Builder.Object] private readonly TreeView treeVault = null;
        private PamUserSummary[] reviewers;
        
        public SelectPAMReviewerWindow(PamUserSummary[] reviewers) : this(reviewers, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The selection handler is hooked before rows are appended.
        /// </summary>
        private SelectPAMReviewerWindow(PamUserSummary[] reviewers, Builder builder) : base(builder.GetRootWidget())
        {
            builder.Autoconnect(this);
            this.Translate();
            this.reviewers = reviewers;
            this.treeVault.Selection.Changed += OnSelectionChange;

            // Each row shows the full name, or the username when the full name is null or
            // whitespace.
            foreach (var v in this.reviewers)
            {
                this.storeVault.AppendValues(string.IsNullOrWhiteSpace(v.FullName) ? v.Username : v?.FullName, new PamReviewer(v));
            }

            this.treeVault.ExpandAll();
        }

        public Guid SelectedReviewerID { get; private set; }

        /// <summary>
        /// Rows without a PamReviewer tag are ignored; otherwise the ID is stored and Select is
        /// clicked only while it is enabled.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.storeVault.GetIter(out var iter, args.Path);

            if (this.storeVault.GetValue(iter, CONN_TREE_COLUMN_TAG) is not PamReviewer vaultTag)
            {
                return;
            }

            this.SelectedReviewerID = vaultTag.ID;
            if (this.butSelect.Sensitive)
            {
                this.butSelect.Click();
            }
        }

        private void OnSelect(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Ok);
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            this.SelectedReviewerID = this.treeVault.GetSelectedValue<PamReviewer>().ID;
            this.SetControlState();
        }

        /// <summary>
        /// Select is enabled only after a reviewer with a non-empty ID is stored.
        /// </summary>
        private void SetControlState()
        {
            this.butSelect.Sensitive = this.SelectedReviewerID != Guid.Empty;
        }

        private class PamReviewer
        {
            public Guid ID { get; set; }
            public string Name { get; set; }

            public PamReviewer(PamUserSummary pamUserSummary)
            {
                this.ID = pamUserSummary.ID;
                this.Name = !string.IsNullOrWhiteSpace(pamUserSummary.FullName) ? pamUserSummary.FullName : pamUserSummary.Username;
            }
        }
    }
}
