/*
 * Editor for a yes/no criterion that has no input of its own. Saving always yields a new data
 * object with BoolValue set to true, of the multi-vault type when IsMultiVaultMode is on.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls.SearchItemTypes
{
    public class SearchItemBoolView : BaseSearchItemView
    {
        /// <summary>
        /// The builder is created here so the private constructor can pass its raw widget to the
        /// base constructor and then autoconnect that same builder.
        /// </summary>
        public SearchItemBoolView(ConnectionEngine engine, bool isMultiVaultMode = false)
            : this(isMultiVaultMode, BuilderHelper.CreateBuilder(), engine)
        {
        }

        private SearchItemBoolView(bool isMultiVaultMode, Builder builder, ConnectionEngine engine)
            : base(engine, isMultiVaultMode, builder.GetRawOwnedObject("SearchItemBoolView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public override ISearchData SaveDataFromControls()
        {
            ISearchData data;

            if (IsMultiVaultMode)
            {
                data = new MultiVaultSearchItemData();
            }
            else
            {
                data = new SearchItemData(Engine);
            }
            
            data.BoolValue = true;
            
            return data;
        }
    }
}
