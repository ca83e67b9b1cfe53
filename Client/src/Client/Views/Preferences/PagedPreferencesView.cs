/*
 * Hosts a set of preference pages in one GTK stack, with a sidebar for switching between them, and
 * passes save and cancel on to the pages. The builder loads the layout, and each page is added
 * under its own Name and Title. Save stops at the first page whose save fails and otherwise
 * gathers whether any page asked for a refresh. Cancel reaches every child that is a
 * BasePreferencesView.
 */
using Gtk;
using Client.Helpers;
using Client.Interfaces;

namespace Client.Views.Preferences
{
    public class PagedPreferencesView : BasePreferencesView
    {
        public PagedPreferencesView(string title, string name, BasePreferencesView[] pages) : this(title, name, pages, BuilderHelper.CreateBuilder())
        {
        }

        PagedPreferencesView(string title, string name, BasePreferencesView[] pages, Builder builder) : base(builder.GetRawOwnedObject("PagedPreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Title = title;
            Name = name;

            // Pages are added in array order, which is also the order the sidebar lists them.
            foreach (BasePreferencesView view in pages)
            {
                stkSettings.AddTitled(view, view.Name, view.Title);
            }

            // With one page there is nothing to switch to, so the sidebar is shown only for two or
            // more pages.
            stackSidebar.Visible = pages.Length > 1;

            // Children[0] is indexed directly, so pages must hold at least one view. The first
            // page is hidden and shown again before being made the visible child, so the stack
            // opens on it.
            stkSettings.Children[0].Visible = false;
            stkSettings.Children[0].Visible = true;
            stkSettings.VisibleChild = stkSettings.Children[0];
        }

        [Builder.Object]
        readonly Stack stkSettings;
        [Builder.Object]
        readonly StackSidebar stackSidebar;

        readonly string name;

        public bool NeedRefresh { get; private set; }

        public Stack PageStack
        {
            get
            {
                return stkSettings;
            }
        }

        /// <summary>
        /// Children without ISettingPage are not saved but are still checked for NeedRefresh. A
        /// false from any page returns at once, leaving the pages after it unsaved and unchecked.
        /// NeedRefresh is only ever raised here, never cleared.
        /// </summary>
        public bool Save()
        {
            foreach (var widget in stkSettings.Children)
            {
                if (widget is ISettingPage page)
                {
                    if (!page.Save())
                    {
                        return false;
                    }
                }

                if (widget is BasePreferencesView bView && bView.NeedRefresh)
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
                (widget as BasePreferencesView)?.Cancel();
            }
        }
    }
}
