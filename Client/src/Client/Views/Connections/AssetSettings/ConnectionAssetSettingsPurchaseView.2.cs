/*
 * Edits a connection's purchase, warranty and disposal metadata in a GTK panel. Construction reads
 * MetaInformation into the widgets and into three working DateTime fields. SetControlStates then
 * enables each date button, and the age or remaining label, from its checkbox. One popover
 * calendar serves all three date buttons: each opening handler anchors it to its own button, and
 * OnDaySelected uses that anchor to pick which date to update. SaveInConnection writes back only
 * the sections whose shouldSave flag is set, and OptionChanged sets those flags together with each
 * frame's sensitivity.
 */
using System;
using System.Globalization;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.AssetSettings;

using UIHelper = Client.Helpers.UIHelper;

public class ConnectionAssetSettingsPurchaseView : BaseConnectionSettingsView, IOptionChangeAware
{
    #region UI Controls

    [Builder.Object]
    private readonly Popover popOverDateSelection;

    [Builder.Object]
    private readonly Gtk.Calendar calDateSelection;

    [Builder.Object]
    private readonly Frame framePurchase;

    [Builder.Object]
    private readonly Label lblHardwareAge;

    [Builder.Object]
    private readonly Label lblAge;

    #region Purchase
    [Builder.Object]
    private readonly ComboBox cbVendorList;

    [Builder.Object]
    private readonly CheckButton chkPurchaseDate;

    [Builder.Object]
    private readonly Button butBrowseVendorList;

    [Builder.Object]
    private readonly Button butPurchaseDate;

    [Builder.Object]
    private readonly Entry txtPONumber;
    
    [Builder.Object]
    private readonly Entry txtCost;

    [Builder.Object]
    private readonly Entry txtInvoiceNumber;

    [Builder.Object]
    private readonly Entry txtAccountingNumber;

    [Builder.Object]
    private readonly Entry txtAmortization;
    #endregion

    #region Warranty

    [Builder.Object]
    private readonly Frame frameWarranty;

    [Builder.Object]
    private readonly Label lblRemainingWarranty;

    [Builder.Object]
    private readonly Label lblRemaining;

    [Builder.Object]
    private readonly Entry txtServiceTag;

    [Builder.Object]
    private readonly Entry txtSupportServiceLevel;

    [Builder.Object]
    private readonly CheckButton chkWarrantyDate;

    [Builder.Object]
    private readonly Button butWarranty;

    #endregion

    #region Disposal

    [Builder.Object]
    private readonly Frame frameDisposal;

    [Builder.Object]
    private readonly CheckButton chkDisposedDate;

    [Builder.Object]
    private readonly Button butDisposedDate;

    #endregion

    #endregion

    /// <summary>
    /// Working copies of the three dates. They always hold a value, even when the matching checkbox
    /// is off; SaveInConnection writes null in that case.
    /// </summary>
    private DateTime purchaseDateTime;
    private DateTime warrantyDateTime;
    private DateTime disposalDateTime;

    /// <summary>
    /// Each flag gates one section of SaveInConnection and is changed only by OptionChanged. They
    /// start true, so every section is saved until an option turns it off.
    /// </summary>
    private bool shouldSaveWarranty = true;
    private bool shouldSavePurchase = true;
    private bool shouldSaveDisposal = true;

    /// <summary>
    /// The page on the asset settings view's engine.
    /// </summary>
    public ConnectionAssetSettingsPurchaseView(ConnectionEngine engine, Connection connection) : this(connection)
    {
        // The chained constructor runs first, so LoadSettings and SetControlStates have already
        // run against the base's Engine before this engine is loaded.
        if (engine != null)
        {
            this.LoadEngine(engine);
        }
    }

    public ConnectionAssetSettingsPurchaseView(Connection connection) 
        : base(connection, ConnectionEditMode.Edit)
    {
        LoadSettings();
        SetControlStates();
    }

    /// <summary>
    /// Free text typed into the vendor combo's entry, saved as Vendor regardless of which row is
    /// selected.
    /// </summary>
    private string VendorLinkCustom
    {
        get => cbVendorList.Entry.Text;
        set => cbVendorList.Entry.Text = value;
    }

    /// <summary>
    /// The getter returns the ID of the Connection in column 1 of the active row. It returns an
    /// empty string when the model is not a ListStore, when no row is active, or when the cell is
    /// not a Connection. The setter walks the rows and selects the first one whose ID equals
    /// value.ToGuid(); returning true from the Foreach callback stops the walk. If no row matches,
    /// the current selection is left unchanged.
    /// </summary>
    private string VendorLinkID
    {
        get
        {
            if (cbVendorList.Model is not ListStore store || !cbVendorList.GetActiveIter(out var modelIter))
                return string.Empty;

            return store.GetValue(modelIter, 1) is not Connection vendor ? string.Empty : vendor.ID.ToString();
        }
        set
        {
            if (cbVendorList.Model is not ListStore store)
                return;

            var id = value.ToGuid();
            store.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, 1) is not Connection vendor)
                    return false;

                if (vendor.ID != id)
                    return false;

                cbVendorList.SetActiveIter(iter);
                return true;
            });
        }
    }

    /// <summary>
    /// Returns false and writes nothing when the target is null or the context cannot view
    /// informations. Purchase fields assigned before the cost check stay on the object even when
    /// the cost fails to parse and false is returned.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        if (connectionToSave == null || !Engine.Context.CanViewInformations)
            return false;

        if (shouldSavePurchase)
        {
            // An unchecked box stores null, which clears any date already stored.
            connectionToSave.MetaInformation.PurchaseDate = chkPurchaseDate.Active ? purchaseDateTime : null;
            connectionToSave.MetaInformation.VendorLinkID = VendorLinkID;
            connectionToSave.MetaInformation.Vendor = VendorLinkCustom;
            connectionToSave.MetaInformation.PONumber = txtPONumber.Text;
            
            if (!TryGetCost(out var cost))
            {
                UIManager.ShowErrorMessage(MsgResources.TheValueEnteredIsNotAValidDecimalValue);
                return false;
            }
            connectionToSave.MetaInformation.Cost = cost;
            
            connectionToSave.MetaInformation.InvoiceNumber = txtInvoiceNumber.Text;
            connectionToSave.MetaInformation.AccountingNumber = txtAccountingNumber.Text;
            connectionToSave.MetaInformation.Amortization = txtAmortization.Text;
        }

        if (shouldSaveWarranty)
        {
            connectionToSave.MetaInformation.Warranty = chkWarrantyDate.Active ? warrantyDateTime : null;
            connectionToSave.MetaInformation.ServiceTag = txtServiceTag.Text;
            connectionToSave.MetaInformation.SupportServiceLevel = txtSupportServiceLevel.Text;
        }
        
        if (shouldSaveDisposal)
        {
            connectionToSave.MetaInformation.DisposedDate = chkDisposedDate.Active ? disposalDateTime : null;
        }
        
        return true;
    }

    private void LoadSettings()
    {
        // On this early return the working dates keep DateTime's default value and the checkboxes
        // keep their builder state.
        if (Connection == null || !Engine.Context.CanViewInformations)
            return;

        if (Connection.MetaInformation.PurchaseDate.HasValue)
        {
            purchaseDateTime = Connection.MetaInformation.PurchaseDate ?? DateTime.Now;
            chkPurchaseDate.Active = true;
        }
        else
        {
            // With no stored date, the button shows today but the checkbox stays off, so a save
            // still writes null unless the user checks it.
            purchaseDateTime = DateTime.Now;
            chkPurchaseDate.Active = false;
        }

        if (Connection.MetaInformation.Warranty.HasValue)
        {
            warrantyDateTime = Connection.MetaInformation.Warranty ?? DateTime.Now;
            chkWarrantyDate.Active = true;
        }
        else
        {
            warrantyDateTime = DateTime.Now;
            chkWarrantyDate.Active = false;
        }
        
        // The combo's model must be filled before VendorLinkID is assigned, because the setter
        // searches the model's rows.
        UIHelper.LoadContactSessions(cbVendorList);
        VendorLinkCustom = Connection.MetaInformation.Vendor;
        VendorLinkID = Connection.MetaInformation.VendorLinkID;
        txtPONumber.Text = Connection.MetaInformation.PONumber;
        txtCost.Text = Connection.MetaInformation.Cost.ToString();
        txtInvoiceNumber.Text = Connection.MetaInformation.InvoiceNumber;
        txtAccountingNumber.Text = Connection.MetaInformation.AccountingNumber;
        txtAmortization.Text = Connection.MetaInformation.Amortization;
        
        butPurchaseDate.Label = purchaseDateTime.ToShortDateString();
        txtServiceTag.Text = Connection.MetaInformation.ServiceTag;
        txtSupportServiceLevel.Text = Connection.MetaInformation.SupportServiceLevel;
        butWarranty.Label = warrantyDateTime.ToShortDateString();

        if (Connection.MetaInformation.DisposedDate.HasValue)
        {
            disposalDateTime = Connection.MetaInformation.DisposedDate ?? DateTime.Now;
            chkDisposedDate.Active = true;
        }
        else
        {
            disposalDateTime = DateTime.Now;
            chkDisposedDate.Active = false;
        }
        butDisposedDate.Label = disposalDateTime.ToShortDateString();
    }

    /// <summary>
    /// Linear scan like the VendorLinkID setter, stopping at the first row with the same ID.
    /// Nothing is selected when the list is empty, when no row matches, or when the vendor is null.
    /// </summary>
    private void SelectVendor(Connection vendorToSelect)
    {
        if (cbVendorList.Model is not ListStore store || vendorToSelect == null)
            return;

        TreeIter iter;
        if (!store.GetIterFirst(out iter)) return;
        do
        {
            if (((Connection)store.GetValue(iter, 1)).ID == vendorToSelect.ID)
            {
                cbVendorList.SetActiveIter(iter);
                return;
            }
        } while (store.IterNext(ref iter));
    }

    /// <summary>
    /// Keeps only digits and the first character of the current culture's currency decimal
    /// separator, then parses with the current culture. For example, in en-US "$1,234.56" becomes
    /// "1234.56", which parses to 1234.56. Signs and group separators are dropped, so "-5" parses
    /// as 5. Empty text yields "", which fails to parse.
    /// </summary>
    private bool TryGetCost(out double cost)
    {
        return double.TryParse(string.Join("", txtCost.Text.Where(c => char.IsDigit(c) || c == CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0])), out cost);
    }

    private void OnBrowseVendor(object sender, EventArgs args)
    {
        ActionManager.BrowseContacts(cbVendorList);
    }
    /// <summary>
    /// Shared by the three checkboxes so that their buttons and labels follow the checked state.
    /// </summary>
    private void OnDateChecked(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnPurchaseDate(object sender, EventArgs args)
    {
        // The calendar opens on the field's current working date, and RelativeTo records which
        // field OnDaySelected should update.
        calDateSelection.Date = purchaseDateTime;
        popOverDateSelection.RelativeTo = butPurchaseDate;
        popOverDateSelection.Show();
    }

    private void OnWarranty(object sender, EventArgs args)
    {
        calDateSelection.Date = warrantyDateTime;
        popOverDateSelection.RelativeTo = butWarranty;
        popOverDateSelection.Show();
    }
    
    private void OnDisposal(object sender, EventArgs args)
    {
        calDateSelection.Date = disposalDateTime;
        popOverDateSelection.RelativeTo = butDisposedDate;
        popOverDateSelection.Show();
    }

    private void OnDaySelected(object sender, EventArgs args)
    {
        // The target field is chosen by comparing the popover's anchor with each button reference.
        if (popOverDateSelection.RelativeTo == butPurchaseDate)
        {
            purchaseDateTime = calDateSelection.Date;
            butPurchaseDate.Label = purchaseDateTime.ToShortDateString();
        }
        else if (popOverDateSelection.RelativeTo == butWarranty)
        {
            warrantyDateTime = calDateSelection.Date;
            butWarranty.Label = warrantyDateTime.ToShortDateString();
        }
        else if (popOverDateSelection.RelativeTo == butDisposedDate)
        {
            disposalDateTime = calDateSelection.Date;
            butDisposedDate.Label = disposalDateTime.ToShortDateString();
        }

        popOverDateSelection.Hide();

        // Refreshes the age and remaining-warranty labels from the newly chosen date.
        SetControlStates();
    }

    private void OnCostTextInserted(object sender, TextInsertedArgs args)
    {
        // Uses args.Position as the end of the inserted run. When the result does not parse, it
        // removes exactly the inserted characters and sets RetVal to true.
        if (!TryGetCost(out var cost))
        {
            txtCost.Text = txtCost.Text.Remove(args.Position - args.NewText.Length, args.NewText.Length);
            args.RetVal = true;
            return;
        }

        // Truncates to two decimals through decimal, not rounding: 12.349 becomes 1234.9, floors
        // to 1234, and ends as 12.34. It is then shown as currency, for example "$12.34" in en-US.
        cost = (double)(Math.Floor((decimal)cost * 100) / 100);
        // Setting Text raises TextInserted again, so the handler is detached while reformatting to
        // avoid re-entering itself.
        txtCost.TextInserted -= OnCostTextInserted;
        txtCost.Text = string.Format("{0:C}", cost);
        txtCost.TextInserted += OnCostTextInserted;
    }
    
    private void OnCostEditingDone(object sender, FocusOutEventArgs args)
    {
        // On focus-out, text that does not parse is left as typed; SaveInConnection will then
        // report the error.
        if (!TryGetCost(out var cost))
        {
            return;
        }

        cost = (double)(Math.Floor((decimal)cost * 100) / 100);
        txtCost.TextInserted -= OnCostTextInserted;
        txtCost.Text = string.Format("{0:C}", cost);
        txtCost.TextInserted += OnCostTextInserted;
    }

    private void SetControlStates()
    {
        lblAge.Sensitive = lblHardwareAge.Visible = butPurchaseDate.Sensitive = chkPurchaseDate.Active;
        
        lblRemaining.Sensitive = lblRemainingWarranty.Visible = butWarranty.Sensitive = chkWarrantyDate.Active;

        butDisposedDate.Sensitive = chkDisposedDate.Active;

        // Both texts are computed even when their labels are hidden, using the working dates.
        lblHardwareAge.Text = FormatManager.GetAge(purchaseDateTime, false);
        lblRemainingWarranty.Text = FormatManager.GetRemaining(warrantyDateTime, false);
    }

    #region IOptionChangeAware implementation

    public void OptionChanged(string optionName, object option)
    {
        // Other option names, and values that are not bool, are ignored. A disabled section is
        // neither editable nor saved, so its stored values stay as they were.
        switch (optionName)
        {
            case "TogglePurchaseInfo" when option is bool tpcEnabled:
                framePurchase.Sensitive = tpcEnabled;
                shouldSavePurchase = tpcEnabled;
                break;

            case "ToggleWarrantyInfo" when option is bool twiEnabled:
                frameWarranty.Sensitive = twiEnabled;
                shouldSaveWarranty = twiEnabled;
                break;

            case "ToggleDisposalInfo" when option is bool tdiEnabled:
                frameDisposal.Sensitive = tdiEnabled;
                shouldSaveDisposal = tdiEnabled;
                break;
        }
    }

    #endregion
}
