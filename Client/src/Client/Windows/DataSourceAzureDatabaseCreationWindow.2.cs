/*
 * Backs a modal GTK dialog that collects an Azure database's edition, service objective and
 * maximum size from three combo boxes. Each combo keeps a row's enum value in a fixed model
 * column. The three public string properties read the active row from that column and map it to
 * text, giving an empty string when nothing is selected or the value has no mapping. Changing the
 * edition calls SetControlStates, which empties and refills the other two combos so their choices
 * follow the chosen edition. A separate handler opens the pricing page in the desktop's default
 * browser.
 */
namespace Client.Windows;

using System;

using Gtk;

using Client.Utils;

using Daldevel.RemoteDesktopManager;

public partial class DataSourceAzureDatabaseCreationWindow : BaseModalDialog
{
    /// <summary>
    /// Model column holding each row's enum value; all three getters and SetControlStates read this
    /// same index, so the combo models must keep the value there.
    /// </summary>
    private const Int32 COMBOBOX_COLUMN_VALUE = 1;

    [Builder.ObjectAttribute] private readonly ComboBox cbEdition;
    [Builder.ObjectAttribute] private readonly ComboBox cbServiceObjective;
    [Builder.ObjectAttribute] private readonly ComboBox cbMaxSize;

    /// <summary>
    /// Per-edition lists handed to PopulateLocalized when the dependent combos are refilled;
    /// Premium has only a service-objective list and passes none for sizes.
    /// </summary>
    private readonly AzureDatabaseMaxSize[] basicMaxSizeExclusion;
    private readonly AzureDatabaseServiceObjective[] basicServiceObjectiveExclusion;
    private readonly AzureDatabaseServiceObjective[] premiumServiceObjectiveExclusion;
    private readonly AzureDatabaseMaxSize[] standardMaxSizeExclusion;
    private readonly AzureDatabaseServiceObjective[] standardServiceObjectiveExclusion;

    /// <summary>
    /// Creates a builder and defers to the constructor that takes one.
    /// </summary>
    public DataSourceAzureDatabaseCreationWindow() : this(builder: Client.Helpers.BuilderHelper.CreateBuilder())
    {
    }
    public String Edition
    {
        get
        {
            // Example: an active row whose value column holds AzureDatabaseEdition.Standard yields
            // "standard"; with no active row the result is String.Empty, so callers should read
            // empty as no choice.
            return this.cbEdition.GetActiveIter(out TreeIter iter) switch
            {
                true => (AzureDatabaseEdition)this.cbEdition.Model.GetValue(iter, DataSourceAzureDatabaseCreationWindow.COMBOBOX_COLUMN_VALUE) switch
                {
                    AzureDatabaseEdition.Basic => "basic",
                    AzureDatabaseEdition.Standard => "standard",
                    AzureDatabaseEdition.Premium => "premium",
                    _ => String.Empty,
                },
                false => String.Empty,
            };
        }
    }

    public String MaxSize
    {
        get
        {
            // Labels put a space before the unit, so Size1GB gives "1 GB"; an enum value not
            // listed here also falls through to String.Empty.
            return this.cbMaxSize.GetActiveIter(out TreeIter iter) switch
            {
                true => (AzureDatabaseMaxSize)this.cbMaxSize.Model.GetValue(iter, DataSourceAzureDatabaseCreationWindow.COMBOBOX_COLUMN_VALUE) switch
                {
                    AzureDatabaseMaxSize.Size100MB => "100 MB",
                    AzureDatabaseMaxSize.Size500MB => "500 MB",
                    AzureDatabaseMaxSize.Size1GB => "1 GB",
                    AzureDatabaseMaxSize.Size2GB => "2 GB",
                    AzureDatabaseMaxSize.Size5GB => "5 GB",
                    AzureDatabaseMaxSize.Size10GB => "10 GB",
                    AzureDatabaseMaxSize.Size20GB => "20 GB",
                    AzureDatabaseMaxSize.Size30GB => "30 GB",
                    AzureDatabaseMaxSize.Size40GB => "40 GB",
                    AzureDatabaseMaxSize.Size50GB => "50 GB",
                    AzureDatabaseMaxSize.Size100GB => "100 GB",
                    AzureDatabaseMaxSize.Size150GB => "150 GB",
                    AzureDatabaseMaxSize.Size200GB => "200 GB",
                    AzureDatabaseMaxSize.Size250GB => "250 GB",
                    AzureDatabaseMaxSize.Size300GB => "300 GB",
                    AzureDatabaseMaxSize.Size400GB => "400 GB",
                    AzureDatabaseMaxSize.Size500GB => "500 GB",
                    _ => String.Empty,
                },
                false => String.Empty,
            };
        }
    }

    public String ServiceObjective
    {
        get
        {
            // Only Basic maps to a lowercase word; the other tiers map to their uppercase codes
            // such as "S0" or "P3".
            return this.cbServiceObjective.GetActiveIter(out TreeIter iter) switch
            {
                true => (AzureDatabaseServiceObjective)this.cbServiceObjective.Model.GetValue(iter, DataSourceAzureDatabaseCreationWindow.COMBOBOX_COLUMN_VALUE) switch
                {
                    AzureDatabaseServiceObjective.Basic => "basic",
                    AzureDatabaseServiceObjective.S0 => "S0",
                    AzureDatabaseServiceObjective.S1 => "S1",
                    AzureDatabaseServiceObjective.S2 => "S2",
                    AzureDatabaseServiceObjective.S3 => "S3",
                    AzureDatabaseServiceObjective.P1 => "P1",
                    AzureDatabaseServiceObjective.P2 => "P2",
                    AzureDatabaseServiceObjective.P3 => "P3",
                    _ => String.Empty,
                },
                false => String.Empty,
            };

        }
    }

    private void SetControlStates()
    {
        // Without an active edition, nothing is cleared or refilled, so the dependent combos keep
        // whatever rows they already had.
        if (!this.cbEdition.GetActiveIter(out TreeIter iter)) return;
        AzureDatabaseEdition edition = (AzureDatabaseEdition)this.cbEdition.Model.GetValue(iter, DataSourceAzureDatabaseCreationWindow.COMBOBOX_COLUMN_VALUE);

        (this.cbServiceObjective.Model as ListStore)?.Clear();
        (this.cbMaxSize.Model as ListStore)?.Clear();

        // Each case passes PopulateLocalized a predicate naming one value (100 MB for every size
        // list) plus that edition's exclusion list where one exists; an edition with no case
        // leaves both combos empty after the clears above.
        switch (edition)
        {
            case AzureDatabaseEdition.Basic:
                WidgetUtils.PopulateLocalized(cbServiceObjective, e => e == AzureDatabaseServiceObjective.Basic, this.basicServiceObjectiveExclusion);
                WidgetUtils.PopulateLocalized(cbMaxSize, e => e == AzureDatabaseMaxSize.Size100MB, this.basicMaxSizeExclusion);
                break;

            case AzureDatabaseEdition.Standard:
                WidgetUtils.PopulateLocalized(cbServiceObjective, e => e == AzureDatabaseServiceObjective.S0, this.standardServiceObjectiveExclusion);
                WidgetUtils.PopulateLocalized(cbMaxSize, e => e == AzureDatabaseMaxSize.Size100MB, this.standardMaxSizeExclusion);
                break;

            case AzureDatabaseEdition.Premium:
                WidgetUtils.PopulateLocalized(cbServiceObjective, e => e == AzureDatabaseServiceObjective.P1, this.premiumServiceObjectiveExclusion);
                WidgetUtils.PopulateLocalized(cbMaxSize, e => e == AzureDatabaseMaxSize.Size100MB);
                break;
        }
    }


    private void OnEditionChanged(Object? sender, EventArgs args)
    {
        // Rebuilds the service objective and size choices for the newly chosen edition.
        this.SetControlStates();
    }

    private void OnAzurePricingInformation(Object? sender, EventArgs args)
    {
        // Starts xdg-open on the pricing page and returns at once, without waiting for the process
        // or checking its result.
        System.Diagnostics.Process.Start("xdg-open", "https://azure.microsoft.com/en-us/pricing/details/sql-database/");
    }
}
