namespace Daldevel.RemoteDesktopManager.Managers
{
    using System;
    using Gtk;

    /// <summary>
    /// The GTK EmbeddedViewManager's page selection (static extension members over the GTK main
    /// notebook), moved from the copies-group EmbeddedViewManager.2.cs.
    /// </summary>
    internal static class EmbeddedViewManagerSelectPage
    {
        extension(EmbeddedViewManager)
        {
            public static void SelectPage(Widget w)
            {
                EmbeddedViewManager.SelectPage(w.GetType());
            }

            /// <summary>
            /// Selects the first page of exactly the given runtime type. A derived type does not match,
            /// and nothing changes when there is no match.
            /// </summary>
            public static void SelectPage(Type type)
            {
                foreach (var widget in EmbeddedViewManager.MainTabContainer.Children)
                {
                    if (widget.GetType() != type)
                    {
                        continue;
                    }

                    var pageIndex = EmbeddedViewManager.MainTabContainer.PageNum(widget);
                    EmbeddedViewManager.MainTabContainer.CurrentPage = pageIndex;
                    return;
                }
            }
        }
    }
}
