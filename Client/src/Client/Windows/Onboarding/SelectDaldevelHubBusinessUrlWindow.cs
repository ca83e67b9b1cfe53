/*
 * Lists hub business URLs in a single-column tree view and lets the user pick one; after the
 * dialog closes, SelectedHub reads the chosen URL from the selected row.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Client.Windows.Onboarding
{
    public class SelectDaldevelHubBusinessUrlWindow : BaseModalDialog
    {
        #region Constants

        private const int MODEL_VALUE_COL = 0;

        #endregion

        #region Fields

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.TreeStore storeHubBusinessUrls;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.TreeView tvHubBusinessUrls;
        #endregion

        #region Constructors

        public SelectDaldevelHubBusinessUrlWindow(string[] urls) : this(urls, BuilderHelper.CreateBuilder())
        {
        }

        private SelectDaldevelHubBusinessUrlWindow(string[] urls, Gtk.Builder builder) : base(builder.GetRawOwnedObject("SelectDaldevelHubBusinessUrlWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Each URL becomes one row in column 0; if the builder provided no store, the
            // null-conditional call skips them and the list stays empty.
            urls.ForEach(url =>
            {
                storeHubBusinessUrls?.AppendValues(url);
            });
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reads column 0 of the selected row, the same column the constructor fills.
        /// </summary>
        public string SelectedHub => WidgetUtils.GetSelectedValue<string>(tvHubBusinessUrls, MODEL_VALUE_COL);

        #endregion
    }
}
