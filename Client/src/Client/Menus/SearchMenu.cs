/*
 * Builds a popup menu of check items that mirror the search filter options in
 * OptionManager.Options and writes each toggle back to those options. The builder constructor
 * binds the items, copies every option into its item, wraps the advanced search item in an
 * ActionButton, sets that button's state from the main form's tree source, and only then enables
 * refreshing. Each handler copies one item's Active value into its matching option and calls
 * Refresh, which redraws the main form's view once construction has finished. The needRefresh flag
 * is the shared state that keeps the initial loading from causing redraws.
 */
using System.Collections.Generic;
using Client.Helpers;
using Client.Views.Controls;

namespace Client.Menus
{
    /// <summary>
    /// The native menu object comes from the builder's "SearchMenu" definition, so the items, their
    /// layout and their signal wiring are declared there rather than in this class.
    /// </summary>
    public class SearchMenu : Gtk.Menu
    {
        /// <summary>
        /// A fresh builder is created for each instance, so every SearchMenu gets its own items
        /// instead of sharing widgets with another menu.
        /// </summary>
        public SearchMenu() : this(Client.Helpers.BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// Autoconnect fills each field tagged with Gtk.Builder.Object from the builder object
        /// whose id matches the field name. If a field is renamed without its id, it stays null and
        /// the constructor throws when it sets Active. Each item pairs with one option in the
        /// constructor and one handler below, and some pairs are named differently, such as
        /// mnuIncludeTagsInFilter with IncludeKeywordInFilter.
        /// </summary>
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeGroupInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeTypeInFilter;          
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeHostInFilter;          
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeUrlInFilter;           
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeUserNameInFilter;      
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeDomainInFilter;        
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeDescriptionInFilter;   
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeTagsInFilter;          
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeInformationNotesInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeContactReferenceInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeAlternateHostInFilter; 
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeInformationDomainInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeInformationIPInFilter; 
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeInformationSiteInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeContactNameInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeCustomerNumberInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeCompanyInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeEmailInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludePhoneInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeCellInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeWorkPhoneInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeFaxInFilter; 
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeAddressInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeCityInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeStateInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeCountryInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeZipCodeInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeSerialInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeServiceTagInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuCaseSensitive;
        /// <summary>
        /// This item is loaded from IncludeSubConnectionsOnlyInFilter and written back by
        /// OnIncludeSubEntries, not by a handler named after the field.
        /// </summary>
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeSubConnectionsOnlyInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeShortcuts;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeEmptyFolders;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuExcludeDisabled;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuExcludeExpired;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuExcludeArchived;
        /// <summary>
        /// The folder item maps to IncludeGroupContentInFilter, so the menu says folder where the
        /// option says group.
        /// </summary>
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeFolderContentInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeSubConnectionsInFilter;
        /// <summary>
        /// Backed by FilterTreeListOnlyOnEnterKeySearchOption, whose name shares nothing with the
        /// field name.
        /// </summary>
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuOnlyFilterOnEnter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeSessionsInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeDataEntryInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeContactsInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeDocumentsInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeCredentialsInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeVPNInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeSessionToolsInFilter;
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeSyncInFilter;
        /// <summary>
        /// Backed by IncludeOnlyFavoriteOnlyInFilter.
        /// </summary>
        [Gtk.Builder.Object]
        private readonly Gtk.CheckMenuItem mnuIncludeOnlyFavoritesInFilter;
        /// <summary>
        /// Stays false while the constructor copies options into the items, so any handler
        /// triggered by those assignments skips the redraw. The constructor sets it to true at its
        /// end, and readonly then prevents any later change, so every toggle after construction
        /// refreshes the view.
        /// </summary>
        private readonly bool needRefresh = false;

        /// <summary>
        /// Holds the ActionButton wrappers whose state depends on the tree source; the constructor
        /// adds only the advanced search item.
        /// </summary>
        private readonly List<ActionButton> actionButtons = new List<ActionButton>();

        /// <summary>
        /// The order matters. Autoconnect binds the fields and handlers, Translate runs on the
        /// bound menu, the options are copied in, the action button is set up, and needRefresh is
        /// enabled last so construction never redraws the main view.
        /// </summary>
        private SearchMenu(Gtk.Builder builder) : base(builder.GetRawOwnedObject("SearchMenu"))
        {
            // This must run before any field is read, because every check item field is null until
            // then.
            builder.Autoconnect(this);
            this.Translate();

            // Setting Active to a value different from the item's current state emits the item's
            // signals, so the handler wired to it can run here. While needRefresh is false, that
            // handler only stores the value just read and returns from Refresh without redrawing.
            // For example, if IncludeHostInFilter is true and the item starts unchecked, the
            // handler writes true back and nothing is redrawn.
            this.mnuIncludeGroupInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeGroupInFilter;
            this.mnuIncludeTypeInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeTypeInFilter;
            this.mnuIncludeHostInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeHostInFilter;
            this.mnuIncludeUrlInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeUrlInFilter;
            this.mnuIncludeUserNameInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeUserNameInFilter;
            this.mnuIncludeDomainInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeDomainInFilter;
            this.mnuIncludeDescriptionInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeDescriptionInFilter;
            // The tags item reads IncludeKeywordInFilter; OnIncludeTags writes the same option, so
            // the two must be changed together.
            this.mnuIncludeTagsInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeKeywordInFilter;
            this.mnuIncludeInformationNotesInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeInformationNotesInFilter;
            this.mnuIncludeContactReferenceInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeContactReferenceInFilter;
            this.mnuIncludeAlternateHostInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeAlternateHostInFilter;
            this.mnuIncludeInformationDomainInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeInformationDomainInFilter;
            this.mnuIncludeInformationIPInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeInformationIPInFilter;
            this.mnuIncludeInformationSiteInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeInformationSiteInFilter;
            this.mnuIncludeContactNameInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeContactNameInFilter;
            this.mnuIncludeCustomerNumberInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCustomerNumberInFilter;
            this.mnuIncludeCompanyInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCompanyInFilter;
            this.mnuIncludeEmailInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeEmailInFilter;
            this.mnuIncludePhoneInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludePhoneInFilter;
            this.mnuIncludeCellInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCellInFilter;
            this.mnuIncludeWorkPhoneInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeWorkPhoneInFilter;
            this.mnuIncludeFaxInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeFaxInFilter;
            this.mnuIncludeAddressInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeAddressInFilter;
            this.mnuIncludeCityInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCityInFilter;
            this.mnuIncludeStateInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeStateInFilter;
            this.mnuIncludeCountryInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCountryInFilter;
            this.mnuIncludeZipCodeInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeZipCodeInFilter;
            this.mnuIncludeSerialInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSerialInFilter;
            this.mnuIncludeServiceTagInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeServiceTagInFilter;
            // Case sensitivity sits in the same menu and follows the same load and write-back
            // pattern as the field items.
            this.mnuCaseSensitive.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.CaseSensitiveFilter;
            this.mnuIncludeSubConnectionsOnlyInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSubConnectionsOnlyInFilter;
            this.mnuIncludeShortcuts.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeShortcutsInFilter;
            this.mnuIncludeEmptyFolders.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeEmptyFolders;
            this.mnuExcludeDisabled.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ExcludeDisabled;
            this.mnuExcludeExpired.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ExcludeExpired;
            this.mnuExcludeArchived.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ExcludeArchived;
            // This pairs with OnIncludeFolderContent, which writes the same
            // IncludeGroupContentInFilter option.
            this.mnuIncludeFolderContentInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeGroupContentInFilter;
            this.mnuIncludeSubConnectionsInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSubConnectionsInFilter;
            this.mnuOnlyFilterOnEnter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption;
            this.mnuIncludeSessionsInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSessionsInFilter;
            this.mnuIncludeDataEntryInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeDataEntryInFilter;
            this.mnuIncludeContactsInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeContactsInFilter;
            this.mnuIncludeDocumentsInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeDocumentsInFilter;
            this.mnuIncludeCredentialsInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCredentialsInFilter;
            this.mnuIncludeVPNInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeVPNInFilter;
            this.mnuIncludeSessionToolsInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSessionToolsInFilter;
            this.mnuIncludeSyncInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSyncInFilter;
            // The favorites item is loaded last among the options; its handler is
            // OnIncludeOnlyFavorite.
            this.mnuIncludeOnlyFavoritesInFilter.Active = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter;

            // The advanced search item has no field and is fetched by id, so "mnuAdvancedSearch"
            // must exist in the builder definition. The cast throws if that object is not a
            // Gtk.MenuItem. AdvancedSearchState is attached here so RefreshActionButtons can pass
            // it on together with the tree source.
            this.actionButtons.Add(new ActionButton((Gtk.MenuItem)builder.GetObject("mnuAdvancedSearch"), true)
            {
                ActionState = Daldevel.RemoteDesktopManager.Managers.ActionStateManager.AdvancedSearchState,
            });
            // Enabled only after every option is loaded; from here on each handler's Refresh call
            // reaches the main form.
            this.needRefresh = true;
            // This is the only call in this class, so the advanced search item's state reflects
            // the tree source at construction time.
            this.RefreshActionButtons();
        }

        /// <summary>
        /// Builds one ConnectionControlStates from the main form's current tree source and hands
        /// the same source and states to every button, so the states are computed once per call,
        /// not once per button. UIManager.FrmMain must already be set, since a null FrmMain makes
        /// reading TreeSource throw.
        /// </summary>
        private void RefreshActionButtons()
        {
            var source = Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain.TreeSource;
            var states = new Daldevel.RemoteDesktopManager.Business.ConnectionControlStates(source);
            this.actionButtons.ForEach(button => button.SetControlState(source, states));
        }

        /// <summary>
        /// Every handler stores the item's new Active value in its option first and then calls
        /// Refresh, so the redraw sees the changed option; reversing the two would redraw with the
        /// old value. Handlers are not called anywhere in this class. They are reached only through
        /// connections made by Autoconnect, so their names must match the handler names in the
        /// builder definition.
        /// </summary>
        private void OnIncludeGroup(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeGroupInFilter = this.mnuIncludeGroupInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes the same option the constructor read into mnuIncludeTypeInFilter, which keeps the
        /// item and the option in step after each toggle.
        /// </summary>
        private void OnIncludeType(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeTypeInFilter = this.mnuIncludeTypeInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Renaming this method without updating the builder definition leaves the host item
        /// toggling visually but no longer changing IncludeHostInFilter.
        /// </summary>
        private void OnIncludeHost(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeHostInFilter = this.mnuIncludeHostInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Active is read after the toggle, so the option gets the item's new state: checked gives
        /// true, unchecked gives false.
        /// </summary>
        private void OnIncludeUrl(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeUrlInFilter = this.mnuIncludeUrlInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// The handler name spells Username while the field and option use UserName; only the
        /// builder's handler name has to match this method.
        /// </summary>
        private void OnIncludeUsername(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeUserNameInFilter = this.mnuIncludeUserNameInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeDomainInFilter, which is separate from IncludeInformationDomainInFilter
        /// handled by OnIncludeInformationDomain.
        /// </summary>
        private void OnIncludeDomain(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeDomainInFilter = this.mnuIncludeDomainInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Follows the same write-then-refresh order as every other handler, which results in one
        /// view refresh per toggle.
        /// </summary>
        private void OnIncludeDescription(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeDescriptionInFilter = this.mnuIncludeDescriptionInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// The option written is IncludeKeywordInFilter, matching the value the constructor loaded
        /// into the tags item.
        /// </summary>
        private void OnIncludeTags(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeKeywordInFilter = this.mnuIncludeTagsInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// The notes item is named mnuIncludeInformationNotesInFilter and backed by
        /// IncludeInformationNotesInFilter, while the handler name drops Information.
        /// </summary>
        private void OnIncludeNotes(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeInformationNotesInFilter = this.mnuIncludeInformationNotesInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeContactReferenceInFilter, which is distinct from
        /// IncludeContactNameInFilter handled further down.
        /// </summary>
        private void OnIncludeContactReference(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeContactReferenceInFilter = this.mnuIncludeContactReferenceInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Stores the alternate host choice separately from IncludeHostInFilter, so each can be
        /// toggled on its own.
        /// </summary>
        private void OnIncludeAlternateHost(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeAlternateHostInFilter = this.mnuIncludeAlternateHostInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeInformationDomainInFilter; the plain domain option is set by
        /// OnIncludeDomain.
        /// </summary>
        private void OnIncludeInformationDomain(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeInformationDomainInFilter = this.mnuIncludeInformationDomainInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// The option name keeps the IP capitalisation used by the field, so both must match when
        /// either is renamed.
        /// </summary>
        private void OnIncludeInformationIP(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeInformationIPInFilter = this.mnuIncludeInformationIPInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeInformationSiteInFilter and then refreshes, as the others do.
        /// </summary>
        private void OnIncludeInformationSite(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeInformationSiteInFilter = this.mnuIncludeInformationSiteInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// From here on, the handler names carry Information while the options do not, for example
        /// IncludeContactNameInFilter.
        /// </summary>
        private void OnIncludeInformationContactName(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeContactNameInFilter = this.mnuIncludeContactNameInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeCustomerNumberInFilter from mnuIncludeCustomerNumberInFilter.
        /// </summary>
        private void OnIncludeInformationCustomerNumber(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCustomerNumberInFilter = this.mnuIncludeCustomerNumberInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeCompanyInFilter; the handler name and the option name differ only by the
        /// Information prefix.
        /// </summary>
        private void OnIncludeInformationCompany(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCompanyInFilter = this.mnuIncludeCompanyInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeEmailInFilter and redraws once construction is over.
        /// </summary>
        private void OnIncludeInformationEmail(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeEmailInFilter = this.mnuIncludeEmailInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// The phone, cell, work phone and fax items each have their own option and handler, so
        /// toggling one leaves the others unchanged.
        /// </summary>
        private void OnIncludeInformationPhone(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludePhoneInFilter = this.mnuIncludePhoneInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeCellInFilter from the cell item.
        /// </summary>
        private void OnIncludeInformationCell(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCellInFilter = this.mnuIncludeCellInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeWorkPhoneInFilter, which is separate from IncludePhoneInFilter.
        /// </summary>
        private void OnIncludeInformationWorkPhone(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeWorkPhoneInFilter = this.mnuIncludeWorkPhoneInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeFaxInFilter from the fax item.
        /// </summary>
        private void OnIncludeInformationFax(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeFaxInFilter = this.mnuIncludeFaxInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Address, city, state, country and zip code are stored as five independent options, one
        /// per item.
        /// </summary>
        private void OnIncludeInformationAddress(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeAddressInFilter = this.mnuIncludeAddressInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeCityInFilter.
        /// </summary>
        private void OnIncludeInformationCity(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCityInFilter = this.mnuIncludeCityInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeStateInFilter.
        /// </summary>
        private void OnIncludeInformationState(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeStateInFilter = this.mnuIncludeStateInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeCountryInFilter.
        /// </summary>
        private void OnIncludeInformationCountry(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCountryInFilter = this.mnuIncludeCountryInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeZipCodeInFilter from mnuIncludeZipCodeInFilter.
        /// </summary>
        private void OnIncludeInformationZipCode(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeZipCodeInFilter = this.mnuIncludeZipCodeInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeSerialInFilter from the serial item.
        /// </summary>
        private void OnIncludeInformationSerial(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSerialInFilter = this.mnuIncludeSerialInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeServiceTagInFilter; it is the last of the field items loaded in the
        /// constructor.
        /// </summary>
        private void OnIncludeInformationServiceTag(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeServiceTagInFilter = this.mnuIncludeServiceTagInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Case sensitivity is stored in CaseSensitiveFilter and triggers the same refresh as the
        /// field items.
        /// </summary>
        private void OnCaseSensitiveFilter(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.CaseSensitiveFilter = this.mnuCaseSensitive.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeOnlyFavoriteOnlyInFilter, the option loaded into
        /// mnuIncludeOnlyFavoritesInFilter.
        /// </summary>
        private void OnIncludeOnlyFavorite(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter = this.mnuIncludeOnlyFavoritesInFilter.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// Writes IncludeGroupContentInFilter, so the folder wording in the menu maps to the group
        /// wording in the options.
        /// </summary>
        private void OnIncludeFolderContent(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeGroupContentInFilter = this.mnuIncludeFolderContentInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes IncludeSubConnectionsInFilter, which is separate from
        /// IncludeSubConnectionsOnlyInFilter set by OnIncludeSubEntries.
        /// </summary>
        private void OnIncludeSubConnections(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSubConnectionsInFilter = this.mnuIncludeSubConnectionsInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// The handler is named SubEntries, but it writes IncludeSubConnectionsOnlyInFilter from
        /// mnuIncludeSubConnectionsOnlyInFilter.
        /// </summary>
        private void OnIncludeSubEntries(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSubConnectionsOnlyInFilter = this.mnuIncludeSubConnectionsOnlyInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// The field is mnuIncludeShortcuts without the InFilter suffix, while the option is
        /// IncludeShortcutsInFilter.
        /// </summary>
        private void OnIncludeShortcuts(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeShortcutsInFilter = this.mnuIncludeShortcuts.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// Writes IncludeEmptyFolders, one of the few options here without the InFilter suffix.
        /// </summary>
        private void OnIncludeEmptyFolders(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeEmptyFolders = this.mnuIncludeEmptyFolders.Active;
            this.Refresh();
        }

        /// <summary>
        /// The three Exclude items store their Active value unchanged, so checked writes true to
        /// the Exclude option; no inversion happens here.
        /// </summary>
        private void OnExcludeDisabled(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ExcludeDisabled = this.mnuExcludeDisabled.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes ExcludeExpired from mnuExcludeExpired.
        /// </summary>
        private void OnExcludeExpired(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ExcludeExpired = this.mnuExcludeExpired.Active;
            this.Refresh();
        }

        /// <summary>
        /// Writes ExcludeArchived from mnuExcludeArchived.
        /// </summary>
        private void OnExcludeArchived(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ExcludeArchived = this.mnuExcludeArchived.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// Writes FilterTreeListOnlyOnEnterKeySearchOption and refreshes like every other item.
        /// </summary>
        private void OnOnlyOnEnterKey(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption = this.mnuOnlyFilterOnEnter.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// Writes IncludeSessionsInFilter and then refreshes.
        /// </summary>
        private void OnIncludeSessions(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSessionsInFilter = this.mnuIncludeSessionsInFilter.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// Writes IncludeDataEntryInFilter from mnuIncludeDataEntryInFilter.
        /// </summary>
        private void OnIncludeDataEntry(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeDataEntryInFilter = this.mnuIncludeDataEntryInFilter.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// Writes IncludeContactsInFilter, a separate option from the contact name and contact
        /// reference options.
        /// </summary>
        private void OnIncludeContacts(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeContactsInFilter = this.mnuIncludeContactsInFilter.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// Writes IncludeDocumentsInFilter.
        /// </summary>
        private void OnIncludeDocuments(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeDocumentsInFilter = this.mnuIncludeDocumentsInFilter.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// Writes IncludeCredentialsInFilter.
        /// </summary>
        private void OnIncludeCredentials(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeCredentialsInFilter = this.mnuIncludeCredentialsInFilter.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// Writes IncludeVPNInFilter, keeping the VPN capitalisation shared by the field.
        /// </summary>
        private void OnIncludeVPN(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeVPNInFilter = this.mnuIncludeVPNInFilter.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// Writes IncludeSessionToolsInFilter, which is separate from IncludeSessionsInFilter.
        /// </summary>
        private void OnIncludeSessionTools(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSessionToolsInFilter = this.mnuIncludeSessionToolsInFilter.Active;
            this.Refresh();
        }
        
        /// <summary>
        /// The last handler; it writes IncludeSyncInFilter and refreshes.
        /// </summary>
        private void OnIncludeSync(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.IncludeSyncInFilter = this.mnuIncludeSyncInFilter.Active;
            this.Refresh();
        }

        /// <summary>
        /// Guarded by needRefresh, so toggles caused while the constructor loads options never
        /// redraw the main form. After that, each call runs RefreshView(false) on FrmMain once.
        /// Toggling three items in a row therefore causes three separate refreshes, because the
        /// calls are not batched.
        /// </summary>
        private void Refresh()
        {
            if(needRefresh)
                Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain.RefreshView(false);
        }
    }
}
