/*
 * Builds the filter context menu and keeps it in step with the boolean filter settings in
 * OptionManager.Options. Initialize must run once before the menu is used. It fills the top-level
 * list, nests detail items under parent entries, binds each clickable item to a Command that
 * targets this manager, and numbers every item reachable through ContextMenuItems.
 * InternalSetControlStates copies the current option values onto the items' Checked marks, and
 * shows some items only when ApplicationManager.IsRemoteDesktopManager is true. A click handler
 * inverts one option and then calls RefreshDb, which re-applies the main form's filter and
 * refreshes the view.
 */
using System.Collections.Generic;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Menu manager whose items are created when the instance is constructed and configured later
    /// by Initialize. Option values live in OptionManager.Options and are not duplicated here. The
    /// check marks therefore change only when control states are set again; a click handler does
    /// not set them itself.
    /// </summary>
    public class FilterMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Holds only the top-level entries, in display order. Nested items are reached through
        /// each parent's DropDownItems. Menus and ContextMenuItems both read this list, so both are
        /// empty until Initialize has run.
        /// </summary>
        private readonly List<IToolStripMenuItem> _contextMenuCollection = new List<IToolStripMenuItem>();

        /// <summary>
        /// Every item field is readonly and created eagerly, so each item object stays the same for
        /// the manager's lifetime. Name, Text and Command stay unset until Initialize assigns them.
        /// </summary>
        private readonly IToolStripMenuItem _advancedSearch = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _caseSensitive = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeAddressInFilter = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeCell = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeCity = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeCompany = new ToolStripMenuItem();
        /// <summary>
        /// Parent entry: Initialize gives it the contact-field drop-down and no Command.
        /// </summary>
        private readonly IToolStripMenuItem _includeContactInformation = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeContactName = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeContactReference = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeContacts = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeCountry = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeCredentials = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeCustomerNumber = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeDataEntry = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeDescriptionInFilter = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeDocuments = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeDomainInFilter = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeEmailInFilter = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeFaxInFilter = new ToolStripMenuItem();
        /// <summary>
        /// Parent entry: Initialize gives it the domain, IP and site drop-down and no Command.
        /// </summary>
        private readonly IToolStripMenuItem _includeGeneralValuePair = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeGroup = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeGroupContent = new ToolStripMenuItem();
        /// <summary>
        /// Parent entry holding the serial and service tag items; it has no Command.
        /// </summary>
        private readonly IToolStripMenuItem _includeHardwareInformation = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeHostInFilter = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeInformationDomain = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeInformationIP = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeInformationNotes = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeInformationSite = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeKeywordInFilter = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeOnlyFavoriteInFilter = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includePhoneInFilter = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeSerial = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeServiceTag = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeSessions = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeSessionTools = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeShortcuts = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeState = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeSubConnections = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeSync = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeType = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeURL = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeUserNameInFilter = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeVPN = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeWorkPhone = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeZipCode = new ToolStripMenuItem();
        /// <summary>
        /// Initialize labels this item with mnuNavigationOptions and gives it the drop-down of
        /// entry-kind toggles, such as sessions, contacts and documents.
        /// </summary>
        private readonly IToolStripMenuItem _searchOptionValuePair = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _includeAlternateHostInFilter = new ToolStripMenuItem();
        private readonly IToolStripMenuItem _onlyFilterOnEnter = new ToolStripMenuItem();
        /// <summary>
        /// This is a ToolStripMenuItem, not a separator. Initialize gives it the search-options
        /// drop-down, which holds case sensitivity, favorites only and similar items.
        /// </summary>
        private readonly IToolStripMenuItem _searchOptionSeperator = new ToolStripMenuItem();
        /// <summary>
        /// Separators are ToolStripSeparator instances held through IToolStripMenuItem, so they can
        /// share lists with the ordinary items.
        /// </summary>
        private readonly IToolStripMenuItem _seperator1 = new ToolStripSeparator();
        private readonly IToolStripMenuItem _seperator2 = new ToolStripSeparator();
        private readonly IToolStripMenuItem _seperator3 = new ToolStripSeparator();

        /// <summary>
        /// Every item, both top-level and nested, as produced by Flatten with DropDownItems as the
        /// child selector. Initialize numbers items in the order this sequence yields them. The
        /// property is virtual, so a subclass can change which items get numbered.
        /// </summary>
        public virtual IEnumerable<IToolStripMenuItem> ContextMenuItems => _contextMenuCollection.Flatten(i => i.DropDownItems);

        /// <summary>
        /// Returns only the top-level entries. List.ToArray makes a new array on each read, so
        /// changes a caller makes to that array do not reach _contextMenuCollection.
        /// </summary>
        public override IToolStripMenuItem[] Menus => _contextMenuCollection.ToArray();

        /// <summary>
        /// Call this once before the menu is shown. A second call would append the top-level items
        /// to _contextMenuCollection again and would re-run each drop-down AddRange. IDs are
        /// assigned last, so they cover the whole finished tree.
        /// </summary>
        public void Initialize()
        {
            // The order of this array is the display order of the top-level menu, regardless of
            // the order in which items are configured below. _includeGroupContent and
            // _includeSubConnections are listed here and also in the search-options drop-down, so
            // the same instances are referenced from both lists.
            _contextMenuCollection.AddRange(new[] {
                _advancedSearch, _seperator1,
                _includeGroup, _includeType,
                _includeHostInFilter, _includeURL, _includeUserNameInFilter, _includeDomainInFilter,
                _includeDescriptionInFilter, _includeKeywordInFilter, _includeInformationNotes,
                _includeContactReference, _includeSubConnections,
                _includeGeneralValuePair, _includeContactInformation, _includeHardwareInformation,
                _includeGroupContent, _includeAlternateHostInFilter, _seperator3,
                _searchOptionSeperator, _searchOptionValuePair,
            });


            // Each clickable item gets the same three settings: a fixed English Name, a localized
            // Text from UIResources, and a Command whose Handler inverts the matching option.
            _includeGroup.Name = "Include group in filter";
            _includeGroup.Text = UIResources.mnuIncludeGroupInFilter;
            // Target = this binds the command to this manager instance. Each handler is a private
            // method with the (object, EventArgs) signature.
            _includeGroup.Command = new Command { Target = this, Handler = mnuIncludeGroup_clicked };


            _includeType.Name = "Include type in filter";
            _includeType.Text = UIResources.mnuIncludeTypeInFilter;
            _includeType.Command = new Command { Target = this, Handler = mnuIncludeType_clicked };


            // This item is configured here but appears near the end of the top-level menu, because
            // only its position in the AddRange array above decides where it sits.
            _includeAlternateHostInFilter.Name = "Include Alternate host in filter";
            _includeAlternateHostInFilter.Text = UIResources.mnuIncludeAlternateHostInFilter;
            _includeAlternateHostInFilter.Command = new Command { Target = this, Handler = mnuIncludeAlternateHost_clicked };


            _includeHostInFilter.Name = "Include host in filter";
            _includeHostInFilter.Text = UIResources.mnuIncludeHostInFilter;
            _includeHostInFilter.Command = new Command { Target = this, Handler = mnuIncludeHost_clicked };


            _includeURL.Name = "Include URL in filter";
            _includeURL.Text = UIResources.mnuIncludeUrlInFilter;
            _includeURL.Command = new Command { Target = this, Handler = mnuIncludeURL_clicked };


            _includeDescriptionInFilter.Name = "Include description in filter";
            _includeDescriptionInFilter.Text = UIResources.mnuIncludeDescriptionInFilter;
            _includeDescriptionInFilter.Command = new Command { Target = this, Handler = mnuIncludeDescription_clicked };

            _includeKeywordInFilter.Name = "Include keywords in filter";
            _includeKeywordInFilter.Text = UIResources.mnuIncludeKeywordsInFilter;
            _includeKeywordInFilter.Command = new Command { Target = this, Handler = mnuIncludeKeyword_clicked };

            _includeInformationNotes.Name = "Include information notes in filter";
            _includeInformationNotes.Text = UIResources.mnuIncludeInformationNotesInFilter;
            _includeInformationNotes.Command = new Command { Target = this, Handler = mnuIncludeInformationNotes_clicked };


            // The sub-items are attached before their own Name, Text and Command are set. The
            // drop-down receives the field's object, so the assignments further down still reach
            // the attached item.
            _includeGeneralValuePair.DropDownItems.AddRange(new[]{
                _includeInformationDomain,
                _includeInformationIP,
                _includeInformationSite

            });
            // Parent entries such as this one get no Command, so no option handler is bound to
            // them; their purpose is to carry the drop-down.
            _includeGeneralValuePair.Name = "Include General Information in Filter";
            _includeGeneralValuePair.Text = UIResources.mnuIncludeGeneralInformationInFilter;

            _includeInformationDomain.Name = "Include Information Domain in Filter";
            _includeInformationDomain.Text = UIResources.mnuIncludeInformationDomainInFilter;
            _includeInformationDomain.Command = new Command { Target = this, Handler = mnuIncludeInformationDomainInFilter_clicked };


            _includeInformationIP.Name = "Include Information IP in Filter";
            _includeInformationIP.Text = UIResources.mnuIncludeInformationIPInFilter;
            _includeInformationIP.Command = new Command { Target = this, Handler = mnuIncludeInformationIPInFilter_clicked };

            _includeInformationSite.Name = "Include Information Site in Filter";
            _includeInformationSite.Text = UIResources.mnuIncludeInformationSiteInFilter;
            _includeInformationSite.Command = new Command { Target = this, Handler = mnuIncludeInformationSiteInFilter_clicked };


            // The hardware drop-down holds two items, serial and service tag, in that display
            // order.
            _includeHardwareInformation.DropDownItems.AddRange(new[]{
                _includeSerial,
                _includeServiceTag
            });
            _includeHardwareInformation.Name = "Include Hardware in Filter";
            _includeHardwareInformation.Text = UIResources.mnuIncludeHardwareInFilter;


            // These 13 contact fields appear in this order inside the contact-information
            // drop-down. Each one has its own handler and its own option below.
            _includeContactInformation.DropDownItems.AddRange(new[]{
                _includeContactName,
                _includeCustomerNumber,
                _includeCompany,
                _includeEmailInFilter,
                _includePhoneInFilter,
                _includeCell,
                _includeWorkPhone,
                _includeFaxInFilter,
                _includeAddressInFilter,
                _includeCity,
                _includeState,
                _includeCountry,
                _includeZipCode
            });
            _includeContactInformation.Name = "Include Contact Information in Filter";
            _includeContactInformation.Text = UIResources.mnuIncludeContactInformationInFilter;


            _includeContactName.Name = "Include Contact Name in Filter";
            _includeContactName.Text = UIResources.mnuIncludeContactNameInFilter;
            _includeContactName.Command = new Command { Target = this, Handler = mnuIncludeContactName_clicked };

            // The contact reference item is configured among the contact fields, but it hangs at
            // the top level, not in the contact-information drop-down.
            _includeContactReference.Name = "Include Contact Reference in Filter";
            _includeContactReference.Text = UIResources.mnuIncludeContactReferenceInFilter;
            _includeContactReference.Command = new Command { Target = this, Handler = mnuIncludeContactReference_clicked };


            _includeCustomerNumber.Name = "Include Customer Number in Filter";
            _includeCustomerNumber.Text = UIResources.mnuIncludeCustomerNumberInFilter;
            _includeCustomerNumber.Command = new Command { Target = this, Handler = mnuIncludeCustomerNumber_clicked };


            _includeCompany.Name = "Include Company in Filter";
            _includeCompany.Text = UIResources.mnuIncludeCompanyInFilter;
            _includeCompany.Command = new Command { Target = this, Handler = mnuIncludeCompany_clicked };

            _includeCountry.Name = "Include Country in Filter";
            _includeCountry.Text = UIResources.mnuIncludeCountryInFilter;
            _includeCountry.Command = new Command { Target = this, Handler = mnuIncludeCountry_clicked };


            _includeAddressInFilter.Name = "Include Address in Filter";
            _includeAddressInFilter.Text = UIResources.mnuIncludeAddressInFilter;
            _includeAddressInFilter.Command = new Command { Target = this, Handler = mnuIncludeAddress_clicked };


            _includeCity.Name = "Include City in Filter";
            _includeCity.Text = UIResources.mnuIncludeCityInFilter;
            _includeCity.Command = new Command { Target = this, Handler = mnuIncludeCity_clicked };


            _includeUserNameInFilter.Name = "Include user name in filter";
            _includeUserNameInFilter.Text = UIResources.mnuIncludeUserNameInFilter;
            _includeUserNameInFilter.Command = new Command { Target = this, Handler = mnuIncludeUserName_clicked };

            _includeDomainInFilter.Name = "Include domain in filter";
            _includeDomainInFilter.Text = UIResources.mnuIncludeDomainInFilter;
            _includeDomainInFilter.Command = new Command { Target = this, Handler = mnuIncludeDomain_clicked };

            _includeEmailInFilter.Name = "Include email in filter";
            _includeEmailInFilter.Text = UIResources.mnuIncludeEmailInFilter;
            _includeEmailInFilter.Command = new Command { Target = this, Handler = mnuIncludeEmail_clicked };


            _includeFaxInFilter.Name = "Include fax in filter";
            _includeFaxInFilter.Text = UIResources.mnuIncludeFaxInFilter;
            _includeFaxInFilter.Command = new Command { Target = this, Handler = mnuIncludeFax_clicked };


            _includePhoneInFilter.Name = "Include phone in filter";
            _includePhoneInFilter.Text = UIResources.mnuIncludePhoneInFilter;
            _includePhoneInFilter.Command = new Command { Target = this, Handler = mnuIncludePhone_clicked };

            _includeWorkPhone.Name = "Include work phone in filter";
            _includeWorkPhone.Text = UIResources.mnuIncludeWorkPhoneInFilter;
            _includeWorkPhone.Command = new Command { Target = this, Handler = mnuIncludeWorkPhone_clicked };

            _includeCell.Name = "Include Cell in Filter";
            _includeCell.Text = UIResources.mnuIncludeCellInFilter;
            _includeCell.Command = new Command { Target = this, Handler = mnuIncludeCell_clicked };


            _includeState.Name = "Include State in Filter";
            _includeState.Text = UIResources.mnuIncludeStateInFilter;
            _includeState.Command = new Command { Target = this, Handler = mnuIncludeState_clicked };


            _includeZipCode.Name = "Include Zip Code in Filter";
            _includeZipCode.Text = UIResources.mnuIncludeZipCodeInFilter;
            _includeZipCode.Command = new Command { Target = this, Handler = mnuIncludeZipCode_clicked };

            _includeSerial.Name = "Include Serial in Filter";
            _includeSerial.Text = UIResources.mnuIncludeSerialInFilter;
            _includeSerial.Command = new Command { Target = this, Handler = mnuIncludeSerial_clicked };


            _includeServiceTag.Name = "Include Service Tag in Filter";
            _includeServiceTag.Text = UIResources.mnuIncludeServiceTagInFilter;
            _includeServiceTag.Command = new Command { Target = this, Handler = mnuIncludeServiceTag_clicked };


            // _seperator3 receives only a Name here. Whether it shows is decided in
            // InternalSetControlStates, using the same flag as the other gated items.
            _seperator3.Name = "seperator 3";


            // Navigation-options drop-down of eight items. Every handler behind these items passes
            // pReload true to RefreshDb.
            _searchOptionValuePair.DropDownItems.AddRange(new[]{
                _includeSessions,
                _includeDataEntry,
                _includeContacts,
                _includeDocuments,
                _includeCredentials,
                _includeVPN,
                _includeSessionTools,
                _includeSync,
            });
            // Parent entry with no Command; its Text comes from mnuNavigationOptions.
            _searchOptionValuePair.Name = "Navigation Options";
            _searchOptionValuePair.Text = UIResources.mnuNavigationOptions;


            _includeSessions.Name = "Include sessions in filter";
            _includeSessions.Text = UIResources.mnuIncludeSessionsInFilter;
            _includeSessions.Command = new Command { Target = this, Handler = mnuIncludeSessions_clicked };


            _includeSync.Name = "Include Sync in Filter";
            _includeSync.Text = UIResources.mnuIncludeSyncInFilter;
            _includeSync.Command = new Command { Target = this, Handler = mnuIncludeSync_clicked };


            _includeContacts.Name = "Include Contacts in Filter";
            _includeContacts.Text = UIResources.mnuIncludeContactsInFilter;
            _includeContacts.Command = new Command { Target = this, Handler = mnuIncludeContacts_clicked };


            _includeDocuments.Name = "Include Documents in Filter";
            _includeDocuments.Text = UIResources.mnuIncludeDocumentsInFilter;
            _includeDocuments.Command = new Command { Target = this, Handler = mnuIncludeDocument_clicked };


            _includeVPN.Name = "Include VPN in Filter";
            _includeVPN.Text = UIResources.mnuIncludeVPNInFilter;
            _includeVPN.Command = new Command { Target = this, Handler = mnuIncludeVPN_clicked };


            _includeDataEntry.Name = "Include the data entry into filter";
            _includeDataEntry.Text = UIResources.mnuIncludeDataEntryInFilter;
            _includeDataEntry.Command = new Command { Target = this, Handler = mnuIncludeDataEntry_clicked };


            _includeCredentials.Name = "Include the credentials into the filter";
            _includeCredentials.Text = UIResources.mnuIncludeCredentialsInFilter;
            _includeCredentials.Command = new Command { Target = this, Handler = mnuIncludeCredentials_clicked };


            _includeSessionTools.Name = "Include Session Tools";
            _includeSessionTools.Text = UIResources.mnuIncludeSessionToolsInFilter;
            _includeSessionTools.Command = new Command { Target = this, Handler = mnuIncludeSessionTools_clicked };


            _seperator2.Name = "seperator 2";


            // Search-options drop-down. It reuses _includeGroupContent and _includeSubConnections,
            // which are already in the top-level list.
            _searchOptionSeperator.DropDownItems.AddRange(new[]{
                _caseSensitive,
                _includeOnlyFavoriteInFilter,
                _includeGroupContent,
                _includeSubConnections,
                _includeShortcuts,
                _onlyFilterOnEnter,
            });
            _searchOptionSeperator.Name = "Search Option";
            _searchOptionSeperator.Text = UIResources.mnuSearchOptions;

            // Unlike the other items, the advanced search item opens a window through
            // ActionManager instead of inverting an option.
            _advancedSearch.Name = "Advanced Manager Search";
            _advancedSearch.Text = UIResources.mnuAdvancedSearch;
            _advancedSearch.Command = new Command { Target = this, Handler = mnuAdvancedSearch_clicked };


            _caseSensitive.Name = "Case Sensitive";
            _caseSensitive.Text = UIResources.mnuCaseSensitive;
            _caseSensitive.Command = new Command { Target = this, Handler = mnuCaseSensitive_clicked };


            _includeGroupContent.Name = "Include Group Content in Filter";
            _includeGroupContent.Text = UIResources.mnuIncludeGroupContentInFilter;
            _includeGroupContent.Command = new Command { Target = this, Handler = mnuIncludeGroupContent_click };

            _includeOnlyFavoriteInFilter.Name = "Include Only Favorites in Filter";
            _includeOnlyFavoriteInFilter.Text = UIResources.mnuIncludeOnlyFavoritesInFilter;
            _includeOnlyFavoriteInFilter.Command = new Command { Target = this, Handler = mnuIncludeOnlyFavorites_click };


            _includeSubConnections.Name = "Include SubConnections";
            _includeSubConnections.Text = UIResources.mnuIncludeSubConnectionsInFilter;
            _includeSubConnections.Command = new Command { Target = this, Handler = mnuIncludeSubConnections_click };

            _includeShortcuts.Name = "Include filter for shortcuts";
            _includeShortcuts.Text = UIResources.mnuIncludeShortcuts;
            _includeShortcuts.Command = new Command { Target = this, Handler = mnuIncludeShortcut_clicked };


            _onlyFilterOnEnter.Name = "Only filter on enter";
            _onlyFilterOnEnter.Text = UIResources.mnuOnlyFilterOnEnter;
            _onlyFilterOnEnter.Command = new Command { Target = this, Handler = mnuOnlyFilterOnEnter_clicked };


            // Numbering starts at 0 and increases by one for each item that ContextMenuItems
            // yields. For example, if _advancedSearch is yielded first it gets 0 and the next item
            // gets 1. Reordering any AddRange list above therefore shifts the ID of every item
            // that follows in the sequence.
            var lID = 0;
            foreach (var i in ContextMenuItems)
            {
                i.ID = lID++;
            }
        }

        /// <summary>
        /// Reads OptionManager.Options and ApplicationManager and never writes to either. Items
        /// gated by IsRemoteDesktopManager are hidden when it is false, but their Checked value is
        /// still assigned, so showing them later needs no extra step. Items with no Visible
        /// assignment keep whatever visibility they already have.
        /// </summary>
        protected override void InternalSetControlStates()
        {


            // The advanced search item and the first separator are shown unconditionally, whatever
            // the application flag.
            _advancedSearch.Visible = true;

            _seperator1.Visible = true;

            // From here on, Visible follows ApplicationManager.IsRemoteDesktopManager for the
            // gated items, while Checked mirrors the option of the same name.
            _includeSessions.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeSessions.Checked = OptionManager.Options.IncludeSessionsInFilter;

            // The documents item has no Visible assignment, unlike most navigation options, so its
            // visibility is not tied to the application flag.
            _includeDocuments.Checked = OptionManager.Options.IncludeDocumentsInFilter;
            _includeDocuments.Enabled = true;

            // The contacts item likewise gets only its Checked value from options.
            _includeContacts.Checked = OptionManager.Options.IncludeContactsInFilter;
            _includeDocuments.Enabled = true;

            // Credentials, session tools and data entry are each made visible only under the flag,
            // and each is enabled explicitly.
            _includeCredentials.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeCredentials.Checked = OptionManager.Options.IncludeCredentialsInFilter;
            _includeCredentials.Enabled = true;

            _includeSessionTools.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeSessionTools.Checked = OptionManager.Options.IncludeSessionToolsInFilter;
            _includeSessionTools.Enabled = true;


            _includeDataEntry.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeDataEntry.Enabled = true;
            _includeDataEntry.Checked = OptionManager.Options.IncludeDataEntryInFilter;

            // The shortcuts item sits in the search-options drop-down but uses the same gating as
            // the navigation items.
            _includeShortcuts.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeShortcuts.Enabled = true;
            _includeShortcuts.Checked = OptionManager.Options.IncludeShortcutsInFilter;


            // This item mirrors FilterTreeListOnlyOnEnterKeySearchOption, the option that its
            // click handler inverts.
            _onlyFilterOnEnter.Visible = ApplicationManager.IsRemoteDesktopManager;
            _onlyFilterOnEnter.Enabled = true;
            _onlyFilterOnEnter.Checked = OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption;


            // The VPN and sync items set Visible and Checked only and leave Enabled as it is.
            _includeVPN.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeVPN.Checked = OptionManager.Options.IncludeVPNInFilter;


            _includeSync.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeSync.Checked = OptionManager.Options.IncludeSyncInFilter;


            // Sub-connections and group content also appear at the top level. Because the same
            // objects are referenced from both places, these assignments apply to both
            // appearances.
            _includeSubConnections.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeSubConnections.Checked = OptionManager.Options.IncludeSubConnectionsInFilter;

            _includeGroupContent.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeGroupContent.Checked = OptionManager.Options.IncludeGroupContentInFilter;

            // The field items from here down set only Checked and keep their current visibility.
            // The two exceptions are host and contact reference, which are also gated by the
            // application flag.
            _includeDescriptionInFilter.Checked = OptionManager.Options.IncludeDescriptionInFilter;

            _includeAlternateHostInFilter.Checked = OptionManager.Options.IncludeAlternateHostInFilter;

            // Host is the only plain text-field item hidden when the flag is false; alternate
            // host, above, is not gated.
            _includeHostInFilter.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeHostInFilter.Checked = OptionManager.Options.IncludeHostInFilter;

            _includeURL.Checked = OptionManager.Options.IncludeUrlInFilter;

            _includeContactReference.Visible = ApplicationManager.IsRemoteDesktopManager;
            _includeContactReference.Checked = OptionManager.Options.IncludeContactReferenceInFilter;

            _includeKeywordInFilter.Checked = OptionManager.Options.IncludeKeywordInFilter;

            _includeInformationNotes.Checked = OptionManager.Options.IncludeInformationNotesInFilter;

            _includeUserNameInFilter.Checked = OptionManager.Options.IncludeUserNameInFilter;

            _includeDomainInFilter.Checked = OptionManager.Options.IncludeDomainInFilter;

            _includeGroup.Checked = OptionManager.Options.IncludeGroupInFilter;

            _includeType.Checked = OptionManager.Options.IncludeTypeInFilter;

            _caseSensitive.Checked = OptionManager.Options.CaseSensitiveFilter;

            // The option name here is IncludeOnlyFavoriteOnlyInFilter, which is the same option
            // mnuIncludeOnlyFavorites_click inverts.
            _includeOnlyFavoriteInFilter.Checked = OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter;

            // The three general-information drop-down items each mirror their own option.
            _includeInformationDomain.Checked = OptionManager.Options.IncludeInformationDomainInFilter;

            _includeInformationIP.Checked = OptionManager.Options.IncludeInformationIPInFilter;

            _includeInformationSite.Checked = OptionManager.Options.IncludeInformationSiteInFilter;

            // The contact drop-down items each mirror one option, in turn.
            _includeContactName.Checked = OptionManager.Options.IncludeContactNameInFilter;

            _includeCustomerNumber.Checked = OptionManager.Options.IncludeCustomerNumberInFilter;

            _includeCompany.Checked = OptionManager.Options.IncludeCompanyInFilter;

            _includeCountry.Checked = OptionManager.Options.IncludeCountryInFilter;

            _includeAddressInFilter.Checked = OptionManager.Options.IncludeAddressInFilter;

            _includeCity.Checked = OptionManager.Options.IncludeCityInFilter;

            _includeEmailInFilter.Checked = OptionManager.Options.IncludeEmailInFilter;

            _includeFaxInFilter.Checked = OptionManager.Options.IncludeFaxInFilter;

            _includePhoneInFilter.Checked = OptionManager.Options.IncludePhoneInFilter;

            _includeWorkPhone.Checked = OptionManager.Options.IncludeWorkPhoneInFilter;

            _includeCell.Checked = OptionManager.Options.IncludeCellInFilter;

            _includeState.Checked = OptionManager.Options.IncludeStateInFilter;

            _includeZipCode.Checked = OptionManager.Options.IncludeZipCodeInFilter;

            // The two hardware drop-down items mirror their own options.
            _includeSerial.Checked = OptionManager.Options.IncludeSerialInFilter;

            _includeServiceTag.Checked = OptionManager.Options.IncludeServiceTagInFilter;

            // The separator follows the same flag, so it is hidden together with the gated items
            // when the flag is false.
            _seperator3.Visible = ApplicationManager.IsRemoteDesktopManager;

            return;
        }




        /// <summary>
        /// Opens advanced search through ActionManager. It changes no option and does not call
        /// RefreshDb.
        /// </summary>
        private void mnuAdvancedSearch_clicked(object sender, System.EventArgs e)
        {
            ActionManager.ShowAdvancedSearch();
        }

        /// <summary>
        /// Every toggle handler below has this shape: invert one option, then call RefreshDb.
        /// pLoadDB is false in all of them. pReload is true for the navigation-options items, for
        /// the search-options items other than case sensitivity, and for zip code; it is false for
        /// the rest.
        /// </summary>
        private void mnuCaseSensitive_clicked(object sender, System.EventArgs e)
        {
            // Inverting means false becomes true and true becomes false, so two clicks restore the
            // starting value. The item's Checked mark is not touched here and catches up at the
            // next control-state update.
            OptionManager.Options.CaseSensitiveFilter = !OptionManager.Options.CaseSensitiveFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Contact-field toggle; pReload is false, as it is for every contact field except zip
        /// code.
        /// </summary>
        private void mnuIncludeAddress_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeAddressInFilter = !OptionManager.Options.IncludeAddressInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Inverts IncludeCellInFilter, the option that InternalSetControlStates reads for the cell
        /// item.
        /// </summary>
        private void mnuIncludeCell_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeCellInFilter = !OptionManager.Options.IncludeCellInFilter;
            RefreshDb(false, false);
        }

        private void mnuIncludeCity_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeCityInFilter = !OptionManager.Options.IncludeCityInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Company toggle; it refreshes without the reload flag.
        /// </summary>
        private void mnuIncludeCompany_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeCompanyInFilter = !OptionManager.Options.IncludeCompanyInFilter;
            RefreshDb(false, false);
        }

        private void mnuIncludeContactName_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeContactNameInFilter = !OptionManager.Options.IncludeContactNameInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// The contact reference item is top-level, but its handler follows the same contact-field
        /// pattern with pReload false.
        /// </summary>
        private void mnuIncludeContactReference_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeContactReferenceInFilter = !OptionManager.Options.IncludeContactReferenceInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Navigation option, so RefreshDb is called with pReload true rather than false.
        /// </summary>
        private void mnuIncludeContacts_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeContactsInFilter = !OptionManager.Options.IncludeContactsInFilter;
            RefreshDb(false, true);
        }

        private void mnuIncludeCountry_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeCountryInFilter = !OptionManager.Options.IncludeCountryInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Credentials toggle. This is a navigation option, so pReload is true.
        /// </summary>
        private void mnuIncludeCredentials_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeCredentialsInFilter = !OptionManager.Options.IncludeCredentialsInFilter;
            RefreshDb(false, true);
        }

        private void mnuIncludeCustomerNumber_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeCustomerNumberInFilter = !OptionManager.Options.IncludeCustomerNumberInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Data entry toggle. This is a navigation option, so pReload is true.
        /// </summary>
        private void mnuIncludeDataEntry_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeDataEntryInFilter = !OptionManager.Options.IncludeDataEntryInFilter;
            RefreshDb(false, true);
        }

        private void mnuIncludeDescription_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeDescriptionInFilter = !OptionManager.Options.IncludeDescriptionInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Inverts IncludeDocumentsInFilter with pReload true. Its menu item is not gated by the
        /// application flag.
        /// </summary>
        private void mnuIncludeDocument_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeDocumentsInFilter = !OptionManager.Options.IncludeDocumentsInFilter;
            RefreshDb(false, true);
        }

        private void mnuIncludeDomain_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeDomainInFilter = !OptionManager.Options.IncludeDomainInFilter;
            RefreshDb(false, false);
        }

        private void mnuIncludeEmail_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeEmailInFilter = !OptionManager.Options.IncludeEmailInFilter;
            RefreshDb(false, false);
        }

        private void mnuIncludeFax_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeFaxInFilter = !OptionManager.Options.IncludeFaxInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Search option. pReload is true, and the same handler serves both appearances of
        /// _includeGroupContent.
        /// </summary>
        private void mnuIncludeGroupContent_click(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeGroupContentInFilter = !OptionManager.Options.IncludeGroupContentInFilter;
            RefreshDb(false, true);
        }

        /// <summary>
        /// Inverts IncludeGroupInFilter, the option InternalSetControlStates reads for
        /// _includeGroup's check mark.
        /// </summary>
        private void mnuIncludeGroup_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeGroupInFilter = !OptionManager.Options.IncludeGroupInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Host toggle. The item is visible only under the application flag, but the handler itself
        /// does not check that flag.
        /// </summary>
        private void mnuIncludeHost_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeHostInFilter = !OptionManager.Options.IncludeHostInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// General-information domain toggle. This option is separate from IncludeDomainInFilter,
        /// which mnuIncludeDomain_clicked inverts.
        /// </summary>
        private void mnuIncludeInformationDomainInFilter_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeInformationDomainInFilter = !OptionManager.Options.IncludeInformationDomainInFilter;
            RefreshDb(false, false);
        }

        private void mnuIncludeInformationIPInFilter_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeInformationIPInFilter = !OptionManager.Options.IncludeInformationIPInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Inverts the information-notes option, with pReload false.
        /// </summary>
        private void mnuIncludeInformationNotes_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeInformationNotesInFilter = !OptionManager.Options.IncludeInformationNotesInFilter;
            RefreshDb(false, false);
        }

        private void mnuIncludeInformationSiteInFilter_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeInformationSiteInFilter = !OptionManager.Options.IncludeInformationSiteInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Keyword toggle, with pReload false.
        /// </summary>
        private void mnuIncludeKeyword_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeKeywordInFilter = !OptionManager.Options.IncludeKeywordInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Search option using IncludeOnlyFavoriteOnlyInFilter. pReload is true.
        /// </summary>
        private void mnuIncludeOnlyFavorites_click(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter = !OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter;
            RefreshDb(false, true);
        }

        private void mnuIncludePhone_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludePhoneInFilter = !OptionManager.Options.IncludePhoneInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Hardware drop-down toggle, with pReload false.
        /// </summary>
        private void mnuIncludeSerial_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeSerialInFilter = !OptionManager.Options.IncludeSerialInFilter;
            RefreshDb(false, false);
        }

        private void mnuIncludeServiceTag_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeServiceTagInFilter = !OptionManager.Options.IncludeServiceTagInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Sessions toggle. This is a navigation option, so pReload is true.
        /// </summary>
        private void mnuIncludeSessions_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeSessionsInFilter = !OptionManager.Options.IncludeSessionsInFilter;
            RefreshDb(false, true);
        }

        private void mnuIncludeSessionTools_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeSessionToolsInFilter = !OptionManager.Options.IncludeSessionToolsInFilter;
            RefreshDb(false, true);
        }

        /// <summary>
        /// Inverts IncludeShortcutsInFilter. pReload is true, even though the item lives in the
        /// search-options drop-down.
        /// </summary>
        private void mnuIncludeShortcut_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeShortcutsInFilter = !OptionManager.Options.IncludeShortcutsInFilter;
            RefreshDb(false, true);
        }

        private void mnuIncludeState_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeStateInFilter= !OptionManager.Options.IncludeStateInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Search option. pReload is true, and the same handler serves both appearances of
        /// _includeSubConnections.
        /// </summary>
        private void mnuIncludeSubConnections_click(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeSubConnectionsInFilter = !OptionManager.Options.IncludeSubConnectionsInFilter;
            RefreshDb(false, true);
        }

        /// <summary>
        /// Sync toggle. This is a navigation option, so pReload is true.
        /// </summary>
        private void mnuIncludeSync_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeSyncInFilter = !OptionManager.Options.IncludeSyncInFilter;
            RefreshDb(false, true);
        }

        private void mnuIncludeType_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeTypeInFilter = !OptionManager.Options.IncludeTypeInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Alternate host toggle, with pReload false. Its item has no visibility gating.
        /// </summary>
        private void mnuIncludeAlternateHost_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeAlternateHostInFilter = !OptionManager.Options.IncludeAlternateHostInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Inverts IncludeUrlInFilter; note the different casing from the field name _includeURL.
        /// </summary>
        private void mnuIncludeURL_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeUrlInFilter = !OptionManager.Options.IncludeUrlInFilter;
            RefreshDb(false, false);
        }

        private void mnuIncludeUserName_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeUserNameInFilter = !OptionManager.Options.IncludeUserNameInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// VPN toggle. This is a navigation option, so pReload is true.
        /// </summary>
        private void mnuIncludeVPN_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeVPNInFilter = !OptionManager.Options.IncludeVPNInFilter;
            RefreshDb(false, true);
        }

        private void mnuIncludeWorkPhone_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeWorkPhoneInFilter = !OptionManager.Options.IncludeWorkPhoneInFilter;
            RefreshDb(false, false);
        }

        /// <summary>
        /// Passes pReload true, unlike the other contact-information handlers, which pass false.
        /// </summary>
        private void mnuIncludeZipCode_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.IncludeZipCodeInFilter = !OptionManager.Options.IncludeZipCodeInFilter;
            RefreshDb(false, true);
        }


        /// <summary>
        /// Inverts FilterTreeListOnlyOnEnterKeySearchOption with pReload true. RefreshDb still
        /// applies the filter immediately after the click.
        /// </summary>
        private void mnuOnlyFilterOnEnter_clicked(object sender, System.EventArgs e)
        {
            OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption = !OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption;
            RefreshDb(false, true);
        }

        /// <summary>
        /// Shared by all the toggle handlers. The filter is applied on the main form first, and the
        /// view is refreshed afterwards, so both steps see the option value that was just inverted.
        /// The explicit cast throws InvalidCastException if UIManager.FrmMain is not an IMainForm.
        /// Both parameters default to false, and every caller shown passes pLoadDB false.
        /// </summary>
        private void RefreshDb(bool pLoadDB = false, bool pReload = false)
        {
            ((IMainForm)UIManager.FrmMain).ApplyFilter();
            // Forwards both flags unchanged; whether a reload happens depends only on the pReload
            // value chosen by the handler.
            UIManager.RefreshView(pLoadDB, pReload);
        }

        /// <summary>
        /// Calls SetControlStates before delegating to the base check, so the base validation runs
        /// after the item states are brought up to date. This call is also where the check marks
        /// catch up after a handler has inverted an option.
        /// </summary>
        public override bool ValidateMenuItem(ToolStripMenuItem item)
        {
            this.SetControlStates();
            return base.ValidateMenuItem(item);
        }
    }
}
