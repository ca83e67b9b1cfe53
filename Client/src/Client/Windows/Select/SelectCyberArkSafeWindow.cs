/*
 * Shows a modal dialog that lists safes from a server one page at a time and lets the user pick
 * one. OnRefresh fetches the first page, works out the page count from the total returned, and
 * resets the page entry to 1. OnPageChange fetches the page that the entry names. The previous and
 * next buttons only set the entry's value, and the entry's Changed event performs the fetch. The
 * search box filters only the rows of the page already loaded. currentPage, count and
 * numberOfPages are shared by these handlers, and SetControlStates derives the button states from
 * them.
 */
using DaldevelPty = Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.Select
{
    public class SelectCyberArkSafeWindow : BaseModalDialog
    {
        private const int MODEL_COLUMN_IMAGE = 0;
        private const int MODEL_COLUMN_NAME = 1;
        private const int MODEL_COLUMN_VALUE = 2;

        /// <summary>
        /// Page size for GetSafes; for example, 120 safes give Ceiling(120/50) = 3 pages, and page
        /// 3 starts at offset 100.
        /// </summary>
        private const int SafesPerPage = 50;

        #pragma warning disable CS0649, CS0169
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeView tvSafes;
        [Builder.Object] private readonly ListStore storeSafes;
        [Builder.Object] private readonly TreeModelFilter filterSafes;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly Button butPrevious5;
        [Builder.Object] private readonly Button butPrevious;
        [Builder.Object] private readonly Box boxPage;
        [Builder.Object] private readonly Label lblPages;
        [Builder.Object] private readonly Button butNext;
        [Builder.Object] private readonly Button butNext5;
        #pragma warning restore CS0649, CS0169

        /// <summary>
        /// The page entry is created in code and inserted into boxPage, not taken from the builder.
        /// </summary>
        private readonly NumericEntry txtPage;
        private readonly CyberArkContext context;

        /// <summary>
        /// Total safe count reported by the last fetch; numberOfPages and currentPage are derived
        /// from it and from the page entry.
        /// </summary>
        private int count;
        private int numberOfPages;
        private int currentPage;

        /// <inheritdoc />
        public SelectCyberArkSafeWindow(CyberArkContext context)
            : this(context, BuilderHelper.CreateBuilder())
        {
        }

        private SelectCyberArkSafeWindow(CyberArkContext context, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectCyberArkSafeWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.context = context;

            // Casing is important here! As for some reasons it is sensible
            this.filterSafes.VisibleFunc = (model, iter)
                => model.GetValue(iter, MODEL_COLUMN_VALUE) is CyberArkSafe safe && safe.SafeName.ToUpper().Contains(this.txtSearch.Text.ToUpper());

            this.txtPage = new NumericEntry(1, 1);
            this.txtPage.Changed += OnPageChange;
            this.boxPage.Add(this.txtPage);
            // Moves the entry to position 1 within boxPage.
            this.boxPage.ReorderChild(this.txtPage, 1);
            // Clicking refresh here is what loads the first page; the first-row selection below
            // depends on the store being filled by then.
            this.butRefresh.Click();

            if (this.tvSafes.Model.GetIterFirst(out var first))
            {
                this.tvSafes.Selection.SelectIter(first);
            }
        }

        /// <summary>
        /// Null when no row is selected; the value column holds the safe object itself.
        /// </summary>
        public CyberArkSafe Safe => this.tvSafes.Selection.GetSelected(out var model, out var iter)
            ? model.GetValue(iter, MODEL_COLUMN_VALUE) as CyberArkSafe
            : null;

        private void SetControlStates()
        {
            this.lblPages.Text = string.Format(UIResources.lblOfX, this.numberOfPages);

            var pageValue = this.txtPage.Value;

            // With 7 pages and page 3: next is on, next5 is off (3+5 > 7), previous is on, and
            // previous5 is off (3-5 < 1).
            this.butNext.Sensitive = pageValue < this.numberOfPages;
            this.butNext5.Sensitive = pageValue + 5 <= this.numberOfPages;

            this.butPrevious.Sensitive = pageValue > 1;
            this.butPrevious5.Sensitive = pageValue - 5 >= 1;
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            // The finally block hides the progress indicator and updates the controls even on the
            // early return or an exception.
            Kernel.UIService.ShowWaitProgress(MsgResources.LoadingSafeList);
            try
            {
                this.storeSafes.Clear();

                // Refresh always fetches from offset 0, the first page.
                var (safes, resultCount) = CyberArkManager.GetSafes(this.context, SafesPerPage, 0);

                // When no list comes back, the store stays empty and count and numberOfPages keep
                // their previous values.
                if (safes == null)
                {
                    return;
                }

                foreach (var safe in safes)
                {
                    this.storeSafes.AppendValues(ImageResources.CredentialCyberArkSmall.ToPixbuf(), safe.SafeName, safe);
                }

                // A missing total becomes 0, which gives 0 pages.
                this.count = resultCount ?? 0;
                this.numberOfPages = (int)Math.Ceiling((decimal)this.count / SafesPerPage);

                // With no pages, the minimum drops to 0 so that the range stays valid.
                this.txtPage.Minimum = this.numberOfPages > 0 ? 1 : 0;
                this.txtPage.Maximum = this.numberOfPages;

                // The handler is detached while Value is reset, in case setting Value raises
                // Changed and refetches page 1.
                this.txtPage.Changed -= OnPageChange;

                this.txtPage.Value = this.currentPage = 1;

                this.txtPage.Changed += OnPageChange;
            }
            finally
            {
                Kernel.UIService.HideWaitProgress();
                this.SetControlStates();
            }
        }

        private void OnPageChange(object sender, EventArgs args)
        {
            // An empty entry, for example while the user is retyping, fetches nothing.
            if (string.IsNullOrEmpty(this.txtPage.Text))
            {
                return;
            }

            // Page 4 gives offset (4-1)*50 = 150.
            var page = this.currentPage = this.txtPage.Value;

            Kernel.UIService.ShowWaitProgress(MsgResources.LoadingSafeList);

            try
            {
                this.storeSafes.Clear();

                var (safes, resultCount) = CyberArkManager.GetSafes(this.context, SafesPerPage, (page - 1) * SafesPerPage);

                if (safes != null)
                {
                    foreach (var safe in safes)
                    {
                        this.storeSafes.AppendValues(ImageResources.CredentialCyberArkSmall.ToPixbuf(), safe.SafeName, safe);
                    }
                }

                // The total is re-read on every page, so the page count follows changes on the
                // server.
                this.count = resultCount ?? 0;
                this.numberOfPages = (int)Math.Ceiling((decimal)this.count / SafesPerPage);
            }
            finally
            {
                this.SetControlStates();
                Kernel.UIService.HideWaitProgress();
            }
        }

        private void OnPagePrevious(object sender, EventArgs args)
        {
            // This handler and the three below only set the entry, and OnPageChange does the
            // fetch. The sensitivity set in SetControlStates keeps them from being clicked out of
            // range.
            this.txtPage.Value = this.currentPage - 1;
        }

        private void OnPagePrevious5(object sender, EventArgs args)
        {
            this.txtPage.Value = this.currentPage - 5;
        }

        private void OnPageNext(object sender, EventArgs args)
        {
            this.txtPage.Value = this.currentPage + 1;
        }

        private void OnPageNext5(object sender, EventArgs args)
        {
            this.txtPage.Value = this.currentPage + 5;
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            // Re-runs the filter's VisibleFunc, a case-insensitive match on safe name, over the
            // current page only.
            this.filterSafes.Refilter();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // OK is enabled only while a safe row is selected.
            this.butOk.Sensitive = this.Safe != null;
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            // Activating a row acts as OK only when OK is already enabled.
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }
    }
}
