/*
 * Wraps several preference pages in one sidebar-driven stack and saves or cancels them as a group.
 * The constructor adds each page under its own Name and Title, hides the sidebar when there is
 * only one page, and makes the first child the visible one. Save walks the stack's children in
 * order and stops at the first page that refuses to save, and any page that asks for a refresh
 * raises this view's own NeedRefresh.
 */
using Client.Helpers;
using Client.Interfaces;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences
{
    public class PagedPreferencesView : BasePreferencesView
    {
        #region Widgets

#pragma warning disable CS0649, IDE0044
        [UI] private readonly Stack stkSettings;
        [UI] private readonly StackSidebar stackSidebar;
#pragma warning restore CS0649

        #endregion Widgets

        private readonly string name;

        public PagedPreferencesView(string title, string name, params BasePreferencesView[] pages) : this(title, name, pages, BuilderHelper.CreateBuilder())
        {

        }

        private PagedPreferencesView(string title, string name, BasePreferencesView[] pages, Builder builder) : base(builder.GetRawOwnedObject(nameof(PagedPreferencesView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Title = title;
            Name = name;

            foreach (var page in pages)
            {
                stkSettings.AddTitled(page, page.Name, page.Title);
            }

            // A single page needs no navigation, so the sidebar is shown only for two or more
            // pages.
            stackSidebar.Visible = pages.Length > 1;

            stkSettings.Children[0].Visible = false; // Workaround #since Gtk# https://github.com/GtkSharp/GtkSharp/issues/541
            stkSettings.Children[0].Visible = true;
            stkSettings.VisibleChild = stkSettings.Children[0];
        }

        public new bool NeedRefresh { get; private set; }

        public Stack PageStack => stkSettings;

        /// <summary>
        /// Pages saved before a failing one keep their saved values, and later pages are not saved
        /// at all. NeedRefresh is only ever raised here, never cleared.
        /// </summary>
        public bool Save()
        {
            foreach (var widget in stkSettings.Children)
            {
                if (widget is ISettingPage page && !page.Save())
                {
                    return false;
                }

                // Checked after the page's Save so that a flag raised during that save is seen.
                // Pages that are not ISettingPage can still request a refresh.
                if (widget is BasePreferencesView basePage && basePage.NeedRefresh)
                {
                    NeedRefresh = true;
                }
            }

            return true;
        }

        public override void Cancel()
        {
            foreach (var widget in stkSettings.Children)
            {
                if (widget is BasePreferencesView page)
                {
                    page.Cancel();
                }
            }
        }
    }
}
