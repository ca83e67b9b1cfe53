/*
 * Editable row for one equivalent-URL rule, with a website entry and a compare-type combo, placed
 * in a settings flow box. The row edits its EquivalentUrlItem only when Save is called. Save
 * copies the entry text and the selected enum value, read from column 1 of the store, back to the
 * item. The engine methods only store the engine they are given. The delete handler removes the
 * row from its parent flow box.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using GLib;
using Object = GLib.Object;

namespace Client.Views.Controls
{
    public class EquivalentUrlSettingsItem : FlowBoxChild, ISettingPage
    {
        [Builder.ObjectAttribute]
        private readonly Entry txtWebsite;
        [Builder.ObjectAttribute]
        private readonly ComboBox cbCompareType;
        [Builder.ObjectAttribute]
        private readonly ListStore storeCompareType;

        /// <summary>
        /// The no-argument form starts with a new, empty EquivalentUrlItem for adding a rule.
        /// </summary>
        public EquivalentUrlSettingsItem() : this(new EquivalentUrlItem(), BuilderHelper.CreateBuilder()) { }

        public EquivalentUrlSettingsItem(EquivalentUrlItem equivalentUrlItem) : this(equivalentUrlItem, BuilderHelper.CreateBuilder()) { }

        private EquivalentUrlSettingsItem(EquivalentUrlItem equivalentUrlItem, Builder builder) : base(builder.GetRawOwnedObject("EquivalentUrlSettingsItem"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            EquivalentUrlItem = equivalentUrlItem;
            
            txtWebsite.Text = equivalentUrlItem.Url;
            // Fills the combo and selects the entry whose value equals the item's current compare
            // type.
            cbCompareType.PopulateLocalized<BrowserExtensionLinkerCompareType>(value => value == equivalentUrlItem.CompareType);
        }

        public ConnectionEngine Engine { get; private set; }

        public EquivalentUrlItem EquivalentUrlItem { get; }

        /// <summary>
        /// The parameter is not used. The engine is always reset to the dummy engine.
        /// </summary>
        public void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = ConnectionEngine.Dummy;
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
        }

        public bool Save()
        {
            // Returns false with nothing selected, and then leaves the item unchanged, even the
            // URL.
            if (!cbCompareType.GetActiveIter(out var value)) return false;
            
            EquivalentUrlItem.Url = txtWebsite.Text;
            // Column 1 holds the enum value. The cast fails if the store holds any other type
            // there.
            EquivalentUrlItem.CompareType = (BrowserExtensionLinkerCompareType)storeCompareType.GetValue(value, 1);

            return true;
        }

        /// <summary>
        /// Only the widget is removed from the flow box. The EquivalentUrlItem is not changed here.
        /// </summary>
        private void OnDelete(object sender, System.EventArgs args)
        {
            if (Parent is FlowBox flowBox)
            {
                flowBox.Remove(this);
            }
        }
    }
}
