/*
 * Flow box entry for editing an equivalent URL: a website text field and a compare-type combo. The
 * builder wires in the fields and handlers, and the entry is filled from the item. Save writes the
 * edits back into that same item, and the delete handler removes the entry from its flow box.
 */
using System;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Controls;

public class EquivalentUrlSettingsItem : Gtk.FlowBoxChild, ISettingPage
{
    /// <summary>
    /// The null initializers only satisfy the compiler, and Autoconnect overwrites them with
    /// builder objects.
    /// </summary>
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtWebsite = null;

    [Gtk.Builder.Object]
    private readonly Gtk.ComboBox cbCompareType = null;

    [Gtk.Builder.Object]
    private readonly Gtk.ListStore storeCompareType = null;
    

    public EquivalentUrlSettingsItem() : this(new EquivalentUrlItem(), Helpers.BuilderHelper.CreateBuilder())
    {
    }

    public EquivalentUrlSettingsItem(EquivalentUrlItem equivalentUrlItem) : this(equivalentUrlItem, Helpers.BuilderHelper.CreateBuilder())
    {
    }

    private EquivalentUrlSettingsItem(EquivalentUrlItem equivalentUrlItem, Gtk.Builder builder) : base(builder.GetRawOwnedObject("EquivalentUrlSettingsItem"))
    {
        builder.Autoconnect(this);
        Helpers.BuilderHelper.Translate(this);
        EquivalentUrlItem = equivalentUrlItem;
        txtWebsite.Text = equivalentUrlItem.Url;
        // The item's current compare type is preselected through the predicate.
        cbCompareType.PopulateLocalized<BrowserExtensionLinkerCompareType>(value => value == equivalentUrlItem.CompareType);
    }

    public EquivalentUrlItem EquivalentUrlItem { get; }
    
    /// <summary>
    /// Returns false when no compare type is selected, and in that case nothing is written, not
    /// even the URL.
    /// </summary>
    public bool Save()
    {
        if (cbCompareType.GetActiveIter(out var iter))
        {
            EquivalentUrlItem.Url = txtWebsite.Text;
            // Reads the enum from column 1 of the combo's store, where the value is kept alongside
            // its label.
            EquivalentUrlItem.CompareType = (BrowserExtensionLinkerCompareType)storeCompareType.GetValue(iter, 1);
            return true;
        }
        
        return false;
    }
    
    private void OnDelete(object sender, EventArgs args)
    {
        // Only a FlowBox parent removes the entry. Any other parent leaves it in place.
        if (Parent is Gtk.FlowBox flowBox)
        {
            flowBox.Remove(this);
        }
    }
}
