/*
 * Pairs a labelled NSTabViewItem with a UIGrid built from a class name. LoadTabView embeds that
 * grid under the tab item's view, so the grid's contents appear in the tab only after LoadTabView
 * is called.
 */
using AppKit;

namespace Daldevel.UIGrid
{
    public class UITabViewItem
    {
        //======================================================================
        #region Constructors

        public UITabViewItem(string title, string className)
        {
            this.Initalize(title, className);
        }
        #endregion
        //======================================================================
        #region Properties

        public NSTabViewItem NativeTabViewItem { get; private set; }
        public UIGrid TabGrid { get; private set; }
        #endregion
        //======================================================================
        #region Public Methods

        public void LoadTabView()
        {
            TabGrid.EmbedUnder(NativeTabViewItem.View);
        }
        #endregion
        //======================================================================
        #region Private Methods

        private void Initalize(string title, string className)
        {
            this.NativeTabViewItem = new NSTabViewItem();
            this.NativeTabViewItem.Label = title;
            this.TabGrid = new UIGrid(className);
        }
        #endregion
    }
}
