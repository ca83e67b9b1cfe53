/*
 * Keeps numbered bookmarks on embedded connection views, where a view's Bookmark of 0 means it has
 * none. SetBookmark toggles a number on the current view and first clears that number from every
 * other view, so SetBookmark leaves each number on at most one view. GotoBookmark focuses the view
 * holding a number, and ClearBookmark resets every view holding it.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class BookmarkManager
    {
        public static void ClearBookmark(int bookmarkID)
        {
            foreach (IFormConnectionContainer view in EmbeddedViewManager.Children)
            {
                if (view.Bookmark == bookmarkID)
                {
                    view.Bookmark = 0;
                }
            }
        }

        public static void GotoBookmark(int bookmarkID)
        {
            foreach (IFormConnectionContainer embeddedContainer in EmbeddedViewManager.Children)
            {
                if (embeddedContainer.Bookmark == bookmarkID)
                {
                    // The predicate also requires a non-zero bookmark, so GotoBookmark(0) can
                    // match an unbookmarked view in the loop but the predicate then matches no
                    // view. The loop breaks after the first hit because FocusEmbeddedView does its
                    // own search.
                    EmbeddedViewManager.FocusEmbeddedView(containerView => ((IFormConnectionContainer)containerView).Bookmark == embeddedContainer.Bookmark && ((IFormConnectionContainer)containerView).Bookmark != 0, "");
                    break;
                }
            }
        }

        public static void SetBookmark(int bookmarkID)
        {
            if (EmbeddedViewManager.CurrentEmbeddedForm == null)
            {
                return;
            }

            // Setting the number already on the current view toggles it off, so choosing bookmark
            // 3 twice leaves the view at 0.
            if (((IFormConnectionContainer)EmbeddedViewManager.CurrentEmbeddedForm).Bookmark == bookmarkID)
            {
                ((IFormConnectionContainer)EmbeddedViewManager.CurrentEmbeddedForm).Bookmark = 0;
            }
            else
            {
                // Clearing first moves the number from whichever view held it to the current one,
                // rather than leaving two views with the same number.
                ClearBookmark(bookmarkID);
                ((IFormConnectionContainer)EmbeddedViewManager.CurrentEmbeddedForm).Bookmark = bookmarkID;
            }
        }
    }
}
