/*
 * Provides a criterion view whose saved data carries only a true BoolValue; its widgets come from
 * the builder layout named after the class and are connected and translated on construction.
 */
using Gtk;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Client.Helpers;
using Client.Utils;

namespace Client.Views.Controls.SearchItemTypes {
    public class SearchItemBoolView : BaseSearchItemView {

        public SearchItemBoolView() : this(BuilderHelper.CreateBuilder()) { }

        private SearchItemBoolView(Builder builder) : base(builder.GetRawOwnedObject(nameof(SearchItemBoolView))) {

            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public override SearchItemData SaveDataFromControls() {

            SearchItemData result = new SearchItemData();
            // No widget is read, so every save yields true.
            result.BoolValue = true;
            return result;
        }
    }
}
