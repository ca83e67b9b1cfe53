/*
 * Edits a connection's asset purchase, warranty and disposal data: vendor, order and invoice
 * numbers, cost, service tag and three optional dates. LoadSettings copies the metadata into
 * widgets and into three private date fields, and SaveInConnection writes them back section by
 * section. The three date buttons share one popover calendar: each button handler points the
 * popover's RelativeTo at its own button, and OnDaySelected uses that to decide which date field
 * receives the pick. OptionChanged can disable a whole section, which also stops SaveInConnection
 * from writing it. The cost entry is reformatted as currency while the user types.
 */
namespace Client.Views.Connections.AssetSettings
{
    using System;
    using System.Linq;
    using Client.Helpers;
    using Client.Interfaces;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.Utils;
    using Gtk;

    public class ConnectionAssetSettingsPurchaseView : BaseConnectionSettingsView, IOptionChangeAware
    {

        /// <summary>
        /// These hold the dates shown on the buttons. They keep a value even when their checkbox is
        /// off, and the checkbox decides whether SaveInConnection stores the date or null.
        /// </summary>
        private DateTime purchaseDateTime;
        private DateTime warrantyDateTime;
        private DateTime disposalDateTime;
        
        [Builder.Object] private readonly Popover popOverDateSelection;
        [Builder.Object] private readonly Calendar calDateSelection;
        
        [Builder.Object] private readonly Frame framePurchase;
        [Builder.Object] private readonly Label lblHardwareAge;
        [Builder.Object] private readonly Label lblAge;
        [Builder.Object] private readonly ComboBox cbVendorList;
        [Builder.Object] private readonly CheckButton chkPurchaseDate;
        [Builder.Object] private readonly Button butBrowseVendorList;
        [Builder.Object] private readonly Button butPurchaseDate;
        [Builder.Object] private readonly Entry txtPONumber;
        [Builder.Object] private readonly Entry txtCost;
        [Builder.Object] private readonly Entry txtInvoiceNumber;
        [Builder.Object] private readonly Entry txtAccountingNumber;
        [Builder.Object] private readonly Entry txtAmortization;
        
        [Builder.Object] private readonly Frame frameWarranty;
        [Builder.Object] private readonly Label lblRemainingWarranty;
        [Builder.Object] private readonly Label lblRemaining;
        [Builder.Object] private readonly Entry txtServiceTag;
        [Builder.Object] private readonly Entry txtSupportServiceLevel;
        [Builder.Object] private readonly CheckButton chkWarrantyDate;
        [Builder.Object] private readonly Button butWarranty;
        
        [Builder.Object] private readonly Frame frameDisposal;
        [Builder.Object] private readonly CheckButton chkDisposedDate;
        [Builder.Object] private readonly Button butDisposedDate;
        
        /// <summary>
        /// OptionChanged clears these when a section is toggled off, and SaveInConnection then
        /// leaves that section's stored values as they were.
        /// </summary>
        private bool shouldSaveWarranty = true;
        private bool shouldSavePurchase = true;
        private bool shouldSaveDisposal = true;

        public ConnectionAssetSettingsPurchaseView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            this.LoadSettings();
            this.SetControlStates();
        }

        /// <summary>
        /// The free text in the vendor combo's entry, saved as Vendor separately from the linked
        /// row.
        /// </summary>
        private string VendorLinkCustom {
            get => this.cbVendorList.Entry.Text;
            set => this.cbVendorList.Entry.Text = value;
        }
        
        /// <summary>
        /// The ID of the Connection held in column 1 of the active vendor row, as a string. It is
        /// empty when the model is not a ListStore, when nothing is active, or when the cell holds
        /// no Connection. The setter converts the string with ToGuid and activates the first row
        /// whose connection ID matches; with no match the selection stays unchanged.
        /// </summary>
        private string VendorLinkID {
            get
            {
                var customListStore = this.cbVendorList.Model as ListStore;
                if (customListStore == null)
                {
                    return string.Empty;
                }
                
                if (!this.cbVendorList.GetActiveIter(out var iter))
                {
                    return string.Empty;
                }
                
                var row= customListStore?.GetValue(iter, 1) as Connection;
                if (row == null)
                {
                    return string.Empty;
                }

                return row.ID.ToString();
            }
            set
            {
                var customListStore = this.cbVendorList.Model as ListStore;
                if (customListStore == null)
                {
                    return;
                }

                var guid = value.ToGuid();
                // Returning true from the Foreach callback stops the walk at the first match.
                customListStore.Foreach((model, path, iter) =>
                {
                    var connection = model.GetValue(iter, 1) as Connection;
                    if (connection == null)
                    {
                        return false;
                    }

                    if (connection.ID != guid)
                    {
                        return false;
                    }

                    this.cbVendorList.SetActiveIter(iter);
                    return true;
                });
            }
        }

        /// <summary>
        /// Returns false for a null connection or missing view rights. Each section is written only
        /// while its save flag is set. A cost that does not parse ends the save with an error
        /// message after the purchase date, vendor and PO number have already been written to
        /// connectionToSave.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave == null || !this.Engine.Context.CanViewInformations)
            {
                return false;
            }

            if (this.shouldSavePurchase)
            {
                // An unchecked date saves null, whatever date was picked on the button.
                connectionToSave.MetaInformation.PurchaseDate = this.chkPurchaseDate.Active ? (DateTime?)this.purchaseDateTime : null;
                connectionToSave.MetaInformation.VendorLinkID = this.VendorLinkID;
                connectionToSave.MetaInformation.Vendor = this.VendorLinkCustom;
                connectionToSave.MetaInformation.PONumber = this.txtPONumber.Text;

                if (!this.TryGetCost(out var cost))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheValueEnteredIsNotAValidDecimalValue);
                    return false;
                }
                
                connectionToSave.MetaInformation.Cost = cost;
                connectionToSave.MetaInformation.InvoiceNumber = this.txtInvoiceNumber.Text;
                connectionToSave.MetaInformation.AccountingNumber = this.txtAccountingNumber.Text;
                connectionToSave.MetaInformation.Amortization = this.txtAmortization.Text;
            }

            if (this.shouldSaveWarranty)
            {
                connectionToSave.MetaInformation.Warranty = this.chkWarrantyDate.Active ? (DateTime?)this.warrantyDateTime : null;
                connectionToSave.MetaInformation.ServiceTag = this.txtServiceTag.Text;
                connectionToSave.MetaInformation.SupportServiceLevel = this.txtSupportServiceLevel.Text;
            }

            if (this.shouldSaveDisposal)
            {
                connectionToSave.MetaInformation.DisposedDate = this.chkDisposedDate.Active ? (DateTime?)this.disposalDateTime : null;
            }

            return true;
        }
        
        /// <summary>
        /// A missing date is replaced by the current time so the button label and the calendar have
        /// a starting value. Its checkbox is cleared so that this value is not saved unless the
        /// user ticks it.
        /// </summary>
        private void LoadSettings()
        {
            if (this.Connection == null)
            {
                return;
            }

            if (!this.Engine.Context.CanViewInformations)
            {
                return;
            }

            if (this.Connection.MetaInformation.PurchaseDate != null)
            {
                this.purchaseDateTime = (DateTime) this.Connection.MetaInformation.PurchaseDate;
                this.chkPurchaseDate.Active = true;
            }
            else
            {
                this.purchaseDateTime = DateTime.Now;
                this.chkPurchaseDate.Active = false;
            }

            if (this.Connection.MetaInformation.Warranty != null)
            {
                this.warrantyDateTime = (DateTime) this.Connection.MetaInformation.Warranty;
                this.chkWarrantyDate.Active = true;
            }
            else
            {
                this.warrantyDateTime = DateTime.Now;
                this.chkWarrantyDate.Active = false;
            }

            // The vendor list has to be filled before VendorLinkID is assigned, because the setter
            // can only select rows already in the store.
            UIHelper.LoadContactSessions(this.cbVendorList, this.Engine);
            this.VendorLinkCustom = this.Connection.MetaInformation.Vendor;
            this.VendorLinkID = this.Connection.MetaInformation.VendorLinkID;
            this.txtPONumber.Text = this.Connection.MetaInformation.PONumber;
            // Cost is shown with plain ToString here; the currency format is applied only once the
            // user edits the field or leaves it.
            this.txtCost.Text = this.Connection.MetaInformation.Cost.ToString();
            this.txtInvoiceNumber.Text = this.Connection.MetaInformation.InvoiceNumber;
            this.txtAccountingNumber.Text = this.Connection.MetaInformation.AccountingNumber;
            this.txtAmortization.Text = this.Connection.MetaInformation.Amortization;

            this.butPurchaseDate.Label = this.purchaseDateTime.ToShortDateString();


            this.txtServiceTag.Text = this.Connection.MetaInformation.ServiceTag;
            this.txtSupportServiceLevel.Text = this.Connection.MetaInformation.SupportServiceLevel;
            this.butWarranty.Label = this.warrantyDateTime.ToShortDateString();
            
            if (this.Connection.MetaInformation.DisposedDate != null)
            {
                this.disposalDateTime = (DateTime) this.Connection.MetaInformation.DisposedDate;
                this.chkDisposedDate.Active = true;
            }
            else
            {
                this.disposalDateTime = DateTime.Now;
                this.chkDisposedDate.Active = false;
            }

            this.butDisposedDate.Label = this.disposalDateTime.ToShortDateString();
        }
        
        /// <summary>
        /// Walks the vendor rows from the first and activates the one whose Connection ID equals
        /// vendorToSelect.ID. The cell in column 1 is cast directly, so every row must hold a
        /// Connection.
        /// </summary>
        private void SelectVendor(Connection vendorToSelect)
        {
            var customListStore = this.cbVendorList.Model as ListStore;
            if (customListStore == null || vendorToSelect == null)
            {
                return;
            }

            if (customListStore.GetIterFirst(out var iter))
            {
                do
                {
                    var connection = (Connection)customListStore.GetValue(iter, 1);
                    if (connection.ID == vendorToSelect.ID)
                    {
                        this.cbVendorList.SetActiveIter(iter);
                        return;
                    }
                } while (customListStore.IterNext(ref iter));
            }
        }
        
        /// <summary>
        /// Keeps only digits and the first character of the current culture's currency decimal
        /// separator, then parses the result with double.TryParse. With a US English culture,
        /// "$1,234.56" becomes "1234.56" and parses to 1234.56. Symbols, group separators and a
        /// minus sign are dropped, and text with no digits leaves an empty string that fails to
        /// parse.
        /// </summary>
        private bool TryGetCost(out double cost)
        {
            var decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
            var number = string.Join("", this.txtCost.Text.Where(c => char.IsDigit(c) || c == decimalSeparator));
            return double.TryParse(number, out cost); 
        }
        
        private void OnBrowseVendor(object sender, EventArgs args)
        {
            ActionManager.BrowseContacts(this.Engine, this.cbVendorList);
        }

        private void OnDateChecked(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnPurchaseDate(object sender, EventArgs args)
        {
            this.calDateSelection.Date = this.purchaseDateTime;
            this.popOverDateSelection.RelativeTo = this.butPurchaseDate;
            this.popOverDateSelection.Show();
        }

        private void OnWarranty(object sender, EventArgs args)
        {
            this.calDateSelection.Date = this.warrantyDateTime;
            this.popOverDateSelection.RelativeTo = this.butWarranty;
            this.popOverDateSelection.Show();
        }

        private void OnDisposal(object sender, EventArgs args)
        {
            this.calDateSelection.Date = this.disposalDateTime;
            this.popOverDateSelection.RelativeTo = this.butDisposedDate;
            this.popOverDateSelection.Show();
        }

        /// <summary>
        /// Finds which date is being edited by comparing RelativeTo with the three buttons, so each
        /// opening handler must set RelativeTo before showing the popover. Any other anchor updates
        /// no date but still hides the popover.
        /// </summary>
        private void OnDaySelected(object sender, EventArgs args)
        {
            if (this.popOverDateSelection.RelativeTo == this.butPurchaseDate)
            {
                this.purchaseDateTime = this.calDateSelection.Date;
                this.butPurchaseDate.Label = this.purchaseDateTime.ToShortDateString();
            }
            else if (this.popOverDateSelection.RelativeTo == this.butWarranty)
            {
                this.warrantyDateTime = this.calDateSelection.Date;
                this.butWarranty.Label = this.warrantyDateTime.ToShortDateString();
            }
            else if (this.popOverDateSelection.RelativeTo == this.butDisposedDate)
            {
                this.disposalDateTime = this.calDateSelection.Date;
                this.butDisposedDate.Label = this.disposalDateTime.ToShortDateString();
            }
            
            this.popOverDateSelection.Hide();
            this.SetControlStates();
            
        }
        
        /// <summary>
        /// Runs after each insertion into the cost entry. If the text no longer parses, the
        /// inserted characters are removed again, counting back from args.Position, and the signal
        /// is marked handled. Otherwise the value is truncated, not rounded, to two decimals
        /// (12.349 becomes 12.34) and rewritten in currency format.
        /// </summary>
        private void OnCostTextInserted(object sender, TextInsertedArgs args)
        {
            if (!this.TryGetCost(out var cost))
            {
                this.txtCost.Text = this.txtCost.Text.Remove(args.Position - args.NewText.Length, args.NewText.Length);
                args.RetVal = true;
                return;
            }

            cost = (double)(Math.Floor((decimal)cost * 100) / 100);
            // The handler is detached while Text is replaced, because assigning Text inserts text
            // and would raise this handler again on its own output.
            this.txtCost.TextInserted -= this.OnCostTextInserted;
            this.txtCost.Text = string.Format("{0:C}", cost);
            this.txtCost.TextInserted += this.OnCostTextInserted;
        }
        
        /// <summary>
        /// Applies the same two-decimal truncation and currency formatting when the entry loses
        /// focus; text that does not parse is left as typed.
        /// </summary>
        private void OnCostEditingDone(object sender, FocusOutEventArgs args)
        {
            if (!this.TryGetCost(out var cost))
            {
                return;
            }

            cost = (double)(Math.Floor((decimal)cost * 100) / 100);
            this.txtCost.TextInserted -= this.OnCostTextInserted;
            this.txtCost.Text = string.Format("{0:C}", cost);
            this.txtCost.TextInserted += this.OnCostTextInserted;
        }
        
        /// <summary>
        /// Each date checkbox enables its button. The purchase and warranty checkboxes also enable
        /// their caption labels and show or hide the age and remaining-warranty labels. Those label
        /// texts are recomputed from the current dates on every call, which is why OnDaySelected
        /// calls this after storing a pick.
        /// </summary>
        private void SetControlStates()
        {
            var value = this.lblAge.Sensitive = this.lblHardwareAge.Visible = this.chkPurchaseDate.Active;
            this.butPurchaseDate.Sensitive = value;
            
            value = this.lblRemaining.Sensitive = this.lblRemainingWarranty.Visible = this.chkWarrantyDate.Active;
            this.butWarranty.Sensitive = value;
            this.butDisposedDate.Sensitive = this.chkDisposedDate.Active;

            this.lblHardwareAge.Text = FormatManager.GetAge(this.purchaseDateTime, false);
            this.lblRemainingWarranty.Text = FormatManager.GetRemaining(this.warrantyDateTime, false);
        }

        /// <summary>
        /// Reacts to the three section toggles by name; a non-bool option or any other name changes
        /// nothing. A false value greys out the section's frame and stops SaveInConnection from
        /// writing that section.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {

            bool value;
            switch (optionName)
            {
                case "TogglePurchaseInfo":
                    if (option is bool)
                    {
                        value = (bool)option;
                        this.framePurchase.Sensitive = value;
                        this.shouldSavePurchase = value;
                    }
                    
                    break;
                case "ToggleWarrantyInfo":
                    if (option is bool)
                    {
                        value = (bool)option;
                        this.frameWarranty.Sensitive = value;
                        this.shouldSaveWarranty = value;
                    }
                    
                    break;
                case "ToggleDisposalInfo":
                    if (option is bool)
                    {
                        value = (bool)option;
                        this.frameDisposal.Sensitive = value;
                        this.shouldSaveDisposal = value;
                    }
                    
                    break;
            }
        }
    }
}
