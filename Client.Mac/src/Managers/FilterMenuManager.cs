/*
 * Keeps a nested search-box filter menu in step with boolean fields of OptionManager.Options.
 * Initialize builds the tree once. It fills m_menus in top-level order, fills the drop-downs of
 * five parent items, gives each toggle a label and a Command bound to a handler here, and then
 * numbers everything ContextMenuItems yields. Check marks flow the other way: ValidateMenuItem
 * triggers SetControlStates, and InternalSetControlStates, the override this class supplies,
 * copies each option into Checked and sets visibility from
 * ApplicationManager.IsRemoteDesktopManager. A handler changes only its own option and then calls
 * _applyFilter, which asks the main form and then PresenterManager to refilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using System.Collections;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// This builds the search-box filter menu. Each item flips one saved option and reapplies the
	/// tree filter.
	/// </summary>
	public class FilterMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Top-level items in display order, filled only by Initialize. Nested items are held by
        /// their parents' DropDownItems, not here.
        /// </summary>
        private readonly List<IToolStripMenuItem> m_menus = new List<IToolStripMenuItem>();

        /// <summary>
        /// First top-level entry, and the one whose handler opens the advanced search instead of
        /// flipping an option.
        /// </summary>
        private readonly IToolStripMenuItem m_itemAdvanceSearch = new ToolStripMenuItem();
        /// <summary>
        /// Its check mark mirrors CaseSensitiveFilter, and its handler refilters with the default
        /// flags.
        /// </summary>
        private readonly IToolStripMenuItem m_itemCaseSensitive = new ToolStripMenuItem();
        /// <summary>
        /// One of the thirteen contact-detail toggles placed under m_itemContactInformation.
        /// </summary>
        private readonly IToolStripMenuItem itemAddress = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemCell = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemCity = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemCompany = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemContactName = new ToolStripMenuItem();
        /// <summary>
        /// Configured alongside the contact fields but placed in the top-level list. It is shown
        /// only when ApplicationManager.IsRemoteDesktopManager is true.
        /// </summary>
        private readonly IToolStripMenuItem itemContactReference = new ToolStripMenuItem();
        /// <summary>
        /// Entry-kind toggle under m_itemSessionToolConnector that mirrors IncludeContactsInFilter.
        /// It is distinct from the contact-detail field toggles.
        /// </summary>
        private readonly IToolStripMenuItem m_itemContacts = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemCountry = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemCredentials = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemCustomerNumber = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemDataEntry = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemDescription = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemDocuments = new ToolStripMenuItem();
        /// <summary>
        /// Top-level toggle for IncludeDomainInFilter, a different option from m_itemDomainInfo's
        /// IncludeInformationDomainInFilter.
        /// </summary>
        private readonly IToolStripMenuItem itemDomain = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemEmail = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemFax = new ToolStripMenuItem();
        /// <summary>
        /// Parent-only item: it gets a Name, a Text and thirteen children, but no Command and no
        /// Checked value.
        /// </summary>
        private readonly IToolStripMenuItem m_itemContactInformation = new ToolStripMenuItem();
        /// <summary>
        /// The same object is added both to m_menus and to m_itemSearchOption's drop-down, so it is
        /// reachable from two parents.
        /// </summary>
        private readonly IToolStripMenuItem m_itemGroupContent = new ToolStripMenuItem();
        /// <summary>
        /// Parent-only item holding Serial and ServiceTag, with no Command or Checked value of its
        /// own.
        /// </summary>
        private readonly IToolStripMenuItem m_itemhardware = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemHost = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemKeyword = new ToolStripMenuItem();
        /// <summary>
        /// Parent-only item holding the domain, IP and site information toggles.
        /// </summary>
        private readonly IToolStripMenuItem m_itemIncludeGeneral = new ToolStripMenuItem();
        /// <summary>
        /// Toggles IncludeInformationDomainInFilter, not IncludeDomainInFilter.
        /// </summary>
        private readonly IToolStripMenuItem m_itemDomainInfo = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemIPInfo = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemSiteInfo = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemInfoNotes = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemOnlyFavorite = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemPhone = new ToolStripMenuItem();
        /// <summary>
        /// Top-level item whose check mark is read from IncludeTypeInFilter.
        /// InternalSetControlStates sets no visibility for it.
        /// </summary>
        private readonly IToolStripMenuItem m_itemSessions = new ToolStripMenuItem();
        /// <summary>
        /// Entry-kind toggle for IncludeSessionsInFilter inside the navigation options, hidden when
        /// IsRemoteDesktopManager is false.
        /// </summary>
        private readonly IToolStripMenuItem m_itemIncludeSessions = new ToolStripMenuItem();
        /// <summary>
        /// Mirrors IncludeSerialInFilter. Clicking it refilters with both _applyFilter flags false.
        /// </summary>
        private readonly IToolStripMenuItem Serial = new ToolStripMenuItem();
        private readonly IToolStripMenuItem ServiceTag = new ToolStripMenuItem();
        /// <summary>
        /// Mirrors IncludeShortcutsInFilter, and its handler forces a session update when
        /// refiltering.
        /// </summary>
        private readonly IToolStripMenuItem m_itemShortcuts = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemSessionTools = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemState = new ToolStripMenuItem();
        /// <summary>
        /// Like m_itemGroupContent, this is added both to m_menus and to m_itemSearchOption's
        /// drop-down.
        /// </summary>
        private readonly IToolStripMenuItem m_itemSubConnections = new ToolStripMenuItem();
        /// <summary>
        /// Parent of the eight entry-kind toggles. Its label is UIResources.mnuNavigationOptions
        /// and it has no Command.
        /// </summary>
        private readonly IToolStripMenuItem m_itemSessionToolConnector = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemSync = new ToolStripMenuItem();
        /// <summary>
        /// Top-level toggle mirroring IncludeGroupInFilter. Clicking it does not force a session
        /// update.
        /// </summary>
        private readonly IToolStripMenuItem m_itemGroupTypeFilter = new ToolStripMenuItem();
        /// <summary>
        /// Top-level toggle for IncludeAlternateHostInFilter, placed last before m_itemSep3.
        /// </summary>
        private readonly IToolStripMenuItem m_itemAlternateHost = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemUrl = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemUserName = new ToolStripMenuItem();
        private readonly IToolStripMenuItem m_itemVPN = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemWorkPhone = new ToolStripMenuItem();
        private readonly IToolStripMenuItem itemZipCode = new ToolStripMenuItem();
        /// <summary>
        /// Parent of six search-behaviour toggles. It has no Command of its own.
        /// </summary>
        private readonly IToolStripMenuItem m_itemSearchOption = new ToolStripMenuItem();
        /// <summary>
        /// Mirrors FilterTreeListOnlyOnEnterKeySearchOption rather than one of the Include options.
        /// </summary>
        private readonly IToolStripMenuItem m_itemOnlyFilterOnEnter = new ToolStripMenuItem();

        /// <summary>
        /// Separators are stored as IToolStripMenuItem, so ToolStripSeparator must convert to that
        /// interface for these initializers to compile. This one follows the advanced search entry
        /// and is made visible on every state pass.
        /// </summary>
        private readonly IToolStripMenuItem m_itemSep1 = new ToolStripSeparator();
        private readonly IToolStripMenuItem m_itemSep2 = new ToolStripSeparator();
        /// <summary>
        /// Sits just before the search options in the top-level list, and its visibility follows
        /// IsRemoteDesktopManager.
        /// </summary>
        private readonly IToolStripMenuItem m_itemSep3 = new ToolStripSeparator();


        /// <summary>
        /// Field initializers already create every item, but none has a label, Command or ID until
        /// Initialize runs.
        /// </summary>
        public FilterMenuManager()
        {
        }

        /// <summary>
        /// Each call refreshes the state of every item, not only the one passed in. If the menu is
        /// validated one item at a time, a 50-item menu runs the full state pass 50 times.
        /// </summary>
        public override bool ValidateMenuItem(ToolStripMenuItem item)
        {
            // The check marks and visibility are recomputed from the saved options before each
            // validation, so the menu reflects option changes made elsewhere without any separate
            // refresh call.
            SetControlStates();
            // The return value is decided entirely by the base class. This override only adds the
            // state refresh before it.
            return base.ValidateMenuItem(item);
        }

        /// <summary>
        /// Initialize numbers items through this property, so a subclass that overrides it also
        /// changes which items get IDs and in what order.
        /// </summary>
        public virtual IEnumerable<IToolStripMenuItem> ContextMenuItems
        {
            // Nothing is cached in this class; each read calls Flatten on m_menus again.
            get 
            {
                // Flattening walks each item's DropDownItems, so the sub-menu entries (general
                // information, contact information, hardware, navigation and search options) are
                // included along with the top-level items.
                return this.m_menus.Flatten<IToolStripMenuItem>(cm => cm.DropDownItems); 
            }
        }

        /// <summary>
        /// Gives the top-level menu rather than the flattened ContextMenuItems.
        /// </summary>
        public override IToolStripMenuItem[] Menus
        {
            // ToArray makes a new array on each read, so a caller changing that array does not
            // change m_menus.
            get 
            {
                // Only the top-level items are returned here; nested entries are reached through
                // their parent's DropDownItems.
                return m_menus.ToArray();
            }
        }

        /// <summary>
        /// This must be called once before the menu is used. A second call would add the same items
        /// to the lists again.
        /// </summary>
        public void Initialize()
        {
            // This list defines the top-level order of the filter menu. Items added to a parent's
            // DropDownItems below appear only inside that parent.
            this.m_menus.AddRange(new IToolStripMenuItem[]{				
				m_itemAdvanceSearch,
                m_itemSep1,				
				m_itemGroupTypeFilter,
				m_itemSessions,
				m_itemHost,
				m_itemUrl,
				itemUserName,
				itemDomain,
				m_itemDescription,
				m_itemKeyword,
				m_itemInfoNotes,
				itemContactReference,
				m_itemSubConnections,
				m_itemIncludeGeneral,
				m_itemContactInformation,
				m_itemhardware,
				m_itemGroupContent,
				m_itemAlternateHost,
                m_itemSep3,
                m_itemSearchOption,
                m_itemSessionToolConnector,
            });		

			// The Name strings match the field names and serve as item identifiers, separate from
			// the numeric IDs assigned at the end.
			m_itemGroupTypeFilter.Name = "m_itemGroupTypeFilter";
			// Labels come from UIResources, while Name stays a fixed string, so an item can be
			// identified the same way whatever its label text.
			m_itemGroupTypeFilter.Text = UIResources.mnuIncludeGroupInFilter;
			// Each Command names this manager as Target and one of the private click handlers
			// below as Handler. All handlers share the (object, EventArgs) shape.
			m_itemGroupTypeFilter.Command = new Command { Target = this, Handler = m_itemGroupTypeFilter_Click };

			m_itemSessions.Name = "m_itemSessions";
			m_itemSessions.Text = UIResources.mnuIncludeTypeInFilter;
			// Despite the field name, this item toggles IncludeTypeInFilter through the _Click_1
			// handler.
			m_itemSessions.Command = new Command { Target = this, Handler = m_itemSessions_Click_1 };

            // Configuration order here does not affect placement. The item shows where the
            // AddRange above put it, near the end of the top level.
            m_itemAlternateHost.Name = "m_itemAlternateHost";
            m_itemAlternateHost.Text = UIResources.mnuIncludeAlternateHostInFilter;
            m_itemAlternateHost.Command = new Command { Target = this, Handler = m_itemAlternateHost_Click };

            // Host matching. InternalSetControlStates hides this item when IsRemoteDesktopManager
            // is false.
            m_itemHost.Name = "m_itemHost";
			m_itemHost.Text = UIResources.mnuIncludeHostInFilter;
			m_itemHost.Command = new Command { Target = this, Handler = m_itemHost_Click };

            // URL matching. InternalSetControlStates applies no visibility rule to this item.
            m_itemUrl.Name = "m_itemUrl";
            m_itemUrl.Text = UIResources.mnuIncludeUrlInFilter;
            m_itemUrl.Command = new Command { Target = this, Handler = m_itemUrl_Click };

            m_itemDescription.Name="m_itemDescription";
			m_itemDescription.Text = UIResources.mnuIncludeDescriptionInFilter;
			m_itemDescription.Command = new Command { Target = this, Handler = m_itemDescription_Click };

			// Keyword matching, mirroring IncludeKeywordInFilter.
			m_itemKeyword.Name = "m_itemKeyword";
			m_itemKeyword.Text = UIResources.mnuIncludeKeywordsInFilter;
			m_itemKeyword.Command = new Command { Target = this, Handler = m_itemKeyword_Click };

			// Information-notes matching, mirroring IncludeInformationNotesInFilter.
			m_itemInfoNotes.Name = "m_itemInfoNotes";
			m_itemInfoNotes.Text = UIResources.mnuIncludeInformationNotesInFilter;
			m_itemInfoNotes.Command = new Command { Target = this, Handler = m_itemInfoNotes_Click };

			// The three general-information toggles live only in this sub-menu. The parent item
			// has no Command of its own.
			m_itemIncludeGeneral.DropDownItems.AddRange(new IToolStripMenuItem[]{
                m_itemDomainInfo,
                m_itemIPInfo,
                m_itemSiteInfo
			});

			// The parent's Name and Text are set after its drop-down is filled. Both steps happen
			// before Initialize reaches the numbering loop.
			m_itemIncludeGeneral.Name = "m_itemIncludeGeneral";
			m_itemIncludeGeneral.Text = UIResources.mnuIncludeGeneralInformationInFilter;

			// Distinct from itemDomain: this item toggles IncludeInformationDomainInFilter.
			m_itemDomainInfo.Name = "m_itemDomainInfo";
			m_itemDomainInfo.Text = UIResources.mnuIncludeInformationDomainInFilter;
			m_itemDomainInfo.Command = new Command { Target = this, Handler = m_itemDomainInfo_Click };

			// Mirrors IncludeInformationIPInFilter and refilters with the default flags.
			m_itemIPInfo.Name = "m_itemIPInfo";
			m_itemIPInfo.Text = UIResources.mnuIncludeInformationIPInFilter;
			m_itemIPInfo.Command = new Command { Target = this, Handler = m_itemIPInfo_Click };

			// Mirrors IncludeInformationSiteInFilter and refilters with the default flags.
			m_itemSiteInfo.Name = "m_itemSiteInfo";
			m_itemSiteInfo.Text = UIResources.mnuIncludeInformationSiteInFilter;
			m_itemSiteInfo.Command = new Command { Target = this, Handler = m_itemSiteInfo_Click };

			// The contact-detail toggles are grouped under one parent, which has no handler and
			// serves only to hold them.
			m_itemContactInformation.DropDownItems.AddRange(new IToolStripMenuItem[]{
				itemContactName,
				itemCustomerNumber,
				itemCompany,
				itemEmail,
				itemPhone,
				itemCell,
				itemWorkPhone,
				itemFax,
				itemAddress,
				itemCity,
                itemState,
				itemCountry,
                itemZipCode
			});

			// The contact parent gets a label but no Command, so there is no handler for it in
			// this class.
			m_itemContactInformation.Name = "m_itemContactInformation";
			m_itemContactInformation.Text = UIResources.mnuIncludeContactInformationInFilter;

			// Serial and ServiceTag are reached only through the hardware sub-menu.
			m_itemhardware.DropDownItems.AddRange(new IToolStripMenuItem[]{
				Serial,
				ServiceTag
			});

			// Same pattern as the contact parent: a label only, no Command.
			m_itemhardware.Name = "m_itemhardware";
			m_itemhardware.Text = UIResources.mnuIncludeHardwareInFilter;

			// The contact-detail items are wired below in an order unrelated to their order in the
			// drop-down. Only the AddRange above decides placement.
			itemContactName.Name = "itemContactName";
			itemContactName.Text = UIResources.mnuIncludeContactNameInFilter;
			itemContactName.Command = new Command { Target = this, Handler = itemContactName_Click };

			// Wired among the contact fields, but the item itself sits in the top-level list, not
			// under m_itemContactInformation.
			itemContactReference.Name = "itemContactReference";
			itemContactReference.Text = UIResources.mnuIncludeContactReferenceInFilter;
			itemContactReference.Command = new Command { Target = this, Handler = itemContactReference_Click };

			itemCity.Name = "itemCity";
			itemCity.Text = UIResources.mnuIncludeCityInFilter;
			itemCity.Command = new Command { Target = this, Handler = itemCity_Click };

			itemCompany.Name = "itemCompany";
			itemCompany.Text = UIResources.mnuIncludeCompanyInFilter;
			itemCompany.Command = new Command { Target = this, Handler = itemCompany_Click };

			itemCountry.Name = "itemCountry";
			itemCountry.Text = UIResources.mnuIncludeCountryInFilter;
			itemCountry.Command = new Command { Target = this, Handler = itemCountry_Click };

			itemAddress.Name = "itemAddress";
			itemAddress.Text = UIResources.mnuIncludeAddressInFilter;
			itemAddress.Command = new Command { Target = this, Handler = itemAddress_Click };

			itemCustomerNumber.Name = "itemCustomerNumber";
			itemCustomerNumber.Text = UIResources.mnuIncludeCustomerNumberInFilter;
			itemCustomerNumber.Command = new Command { Target = this, Handler = itemCustomerNumber_Click };

			// User-name matching, a top-level item mirroring IncludeUserNameInFilter.
			itemUserName.Name = "itemUserName";
			itemUserName.Text = UIResources.mnuIncludeUserNameInFilter;
			itemUserName.Command = new Command { Target = this, Handler = itemUserName_Click };

			// Top-level domain matching with the default refilter flags.
			itemDomain.Name = "itemDomain";
			itemDomain.Text = UIResources.mnuIncludeDomainInFilter;
			itemDomain.Command = new Command { Target = this, Handler = itemDomain_Click };

			itemEmail.Name = "itemEmail";
			itemEmail.Text = UIResources.mnuIncludeEmailInFilter;
			itemEmail.Command = new Command { Target = this, Handler = itemEmail_Click };

			itemFax.Name = "itemFax";
			itemFax.Text = UIResources.mnuIncludeFaxInFilter;
			itemFax.Command = new Command { Target = this, Handler = itemFax_Click };

			itemPhone.Name = "itemPhone";
			itemPhone.Text = UIResources.mnuIncludePhoneInFilter;
			itemPhone.Command = new Command { Target = this, Handler = itemPhone_Click };

			itemWorkPhone.Name = "itemWorkPhone";
			itemWorkPhone.Text = UIResources.mnuIncludeWorkPhoneInFilter;
			itemWorkPhone.Command = new Command { Target = this, Handler = itemWorkPhone_Click };

			itemCell.Name = "itemCell";
			itemCell.Text = UIResources.mnuIncludeCellInFilter;
			itemCell.Command = new Command { Target = this, Handler = itemCell_Click };

			itemState.Name = "itemState";
			itemState.Text = UIResources.mnuIncludeStateInFilter;
			itemState.Command = new Command { Target = this, Handler = itemState_Click };

            // Last contact-detail item. Its handler passes forceSessionUpdate as true, unlike the
            // other twelve contact fields.
            itemZipCode.Name = "itemZipCode";
            itemZipCode.Text = UIResources.mnuIncludeZipCodeInFilter;
            itemZipCode.Command = new Command { Target = this, Handler = itemZipCode_Click };

			// The Name strings carry an m_item prefix even though the fields are named Serial and
			// ServiceTag.
			Serial.Name = "m_itemSerial";
			Serial.Text = UIResources.mnuIncludeSerialInFilter;
			Serial.Command = new Command { Target = this, Handler = Serial_Click };

			ServiceTag.Name = "m_itemServiceTag";
			ServiceTag.Text = UIResources.mnuIncludeServiceTagInFilter;
			ServiceTag.Command = new Command { Target = this, Handler = ServiceTag_Click };

			// Only the Name is set on this separator. Its visibility comes from
			// InternalSetControlStates.
			m_itemSep3.Name = "m_itemSep3";
			
			// The navigation-options parent holds the entry-kind toggles. Their handlers force a
			// session update when the filter is reapplied.
			m_itemSessionToolConnector.DropDownItems.AddRange(new IToolStripMenuItem[]{
				m_itemIncludeSessions,
				m_itemDataEntry,
				m_itemContacts,
				m_itemDocuments,
				m_itemCredentials,
				m_itemVPN,
				m_itemSessionTools,
				m_itemSync
			});

			// There is no Command on this parent either. Its eight children carry the handlers.
			m_itemSessionToolConnector.Name = "m_itemSessionToolConnector";
			m_itemSessionToolConnector.Text = UIResources.mnuNavigationOptions;

			// Shown only when IsRemoteDesktopManager is true, though its Checked value is always
			// loaded.
			m_itemIncludeSessions.Name = "m_itemIncludeSessions";
			m_itemIncludeSessions.Text = UIResources.mnuIncludeSessionsInFilter;
			// This handler is m_itemSessions_Click, not m_itemSessions_Click_1. The latter belongs
			// to m_itemSessions and toggles IncludeTypeInFilter.
			m_itemIncludeSessions.Command = new Command { Target = this, Handler = m_itemSessions_Click };

			// Placed first in the top-level list, and its handler leaves every option untouched.
			m_itemAdvanceSearch.Name = "m_itemAdvanceSearch";
			m_itemAdvanceSearch.Text = UIResources.mnuAdvancedSearch;
			m_itemAdvanceSearch.Command = new Command { Target = this, Handler = m_itemAdvanceSearch_Click };						

            // Sync entries toggle, mirroring IncludeSyncInFilter and hidden when
            // IsRemoteDesktopManager is false.
            m_itemSync.Name = "m_itemSync";
            m_itemSync.Text = UIResources.mnuIncludeSyncInFilter;
            m_itemSync.Command = new Command { Target = this, Handler = m_itemSync_Click };

            // Case sensitivity has no visibility rule in InternalSetControlStates, unlike most of
            // its search-option siblings.
            m_itemCaseSensitive.Name = "m_itemCaseSensitive";
            m_itemCaseSensitive.Text = UIResources.mnuCaseSensitive;
            m_itemCaseSensitive.Command = new Command { Target = this, Handler = m_itemCaseSensitive_Click };

            // Data-entry toggle under the navigation options, hidden when IsRemoteDesktopManager
            // is false.
            m_itemDataEntry.Name = "m_itemDataEntry";
            m_itemDataEntry.Text = UIResources.mnuIncludeDataEntryInFilter;
            m_itemDataEntry.Command = new Command { Target = this, Handler = m_itemDataEntry_Click };

            // Session-tools toggle under the navigation options, with the same visibility rule.
            m_itemSessionTools.Name = "m_itemSessionTools";
            m_itemSessionTools.Text = UIResources.mnuIncludeSessionToolsInFilter;
            m_itemSessionTools.Command = new Command { Target = this, Handler = m_itemSessionTools_Click };

            // The handler's name differs from the field name: m_itemOnlyFavoriteInFilter_Click.
            m_itemOnlyFavorite.Name = "m_itemOnlyFavorite";
            m_itemOnlyFavorite.Text = UIResources.mnuIncludeOnlyFavoritesInFilter;
            m_itemOnlyFavorite.Command = new Command { Target = this, Handler = m_itemOnlyFavoriteInFilter_Click };

            // Credentials toggle, hidden when IsRemoteDesktopManager is false.
            m_itemCredentials.Name = "m_itemCredentials";
            m_itemCredentials.Text = UIResources.mnuIncludeCredentialsInFilter;
            m_itemCredentials.Command = new Command { Target = this, Handler = m_itemCredentials_Click };

            // Contacts entry-kind toggle. Its handler forces a session update.
            m_itemContacts.Name = "m_itemContacts";
            m_itemContacts.Text = UIResources.mnuIncludeContactsInFilter;
            m_itemContacts.Command = new Command { Target = this, Handler = m_itemContacts_Click };

            // Documents entry-kind toggle. Its handler forces a session update.
            m_itemDocuments.Name = "m_itemDocuments";
            m_itemDocuments.Text = UIResources.mnuIncludeDocumentsInFilter;
            m_itemDocuments.Command = new Command { Target = this, Handler = m_itemDocuments_Click };

            // VPN entry-kind toggle, hidden when IsRemoteDesktopManager is false.
            m_itemVPN.Name = "m_itemVPN";
            m_itemVPN.Text = UIResources.mnuIncludeVPNInFilter;
            m_itemVPN.Command = new Command { Target = this, Handler = m_itemVPN_Click };

            // This one object is reachable from m_menus and from the search-options drop-down, so
            // its label and handler are set once for both places.
            m_itemSubConnections.Name = "m_itemSubConnections";
            m_itemSubConnections.Text = UIResources.mnuIncludeSubConnectionsInFilter;
            m_itemSubConnections.Command = new Command { Target = this, Handler = m_itemSubConnections_Click };

            m_itemShortcuts.Name = "m_itemShortcuts";
            m_itemShortcuts.Text = UIResources.mnuIncludeShortcuts;
            m_itemShortcuts.Command = new Command { Target = this, Handler = m_itemShortcuts_Click };

            // Same double placement as m_itemSubConnections.
            m_itemGroupContent.Name = "m_itemGroupContent";
            m_itemGroupContent.Text = UIResources.mnuIncludeGroupContentInFilter;
            m_itemGroupContent.Command = new Command { Target = this, Handler = m_itemGroupContent_Click };

            m_itemSep2.Name = "m_itemSep2";

            // The search-options parent gets its Name here, but its Text only after its drop-down
            // is filled.
            m_itemSearchOption.Name = "m_itemSearchOption";
            // The case-sensitivity, favorites, shortcuts and Enter-key toggles exist only in this
            // sub-menu. They are never in the top-level list.
            m_itemSearchOption.DropDownItems.AddRange(new IToolStripMenuItem[]{
			    m_itemCaseSensitive,
                m_itemOnlyFavorite,
                m_itemGroupContent,
                m_itemSubConnections,
			    m_itemShortcuts,
                m_itemOnlyFilterOnEnter
            });
            // The parent has no Command. Its six children carry the handlers.
            m_itemSearchOption.Text = UIResources.mnuSearchOptions;

            // Last item configured before numbering starts.
            m_itemOnlyFilterOnEnter.Name = "m_itemOnlyFilterOnEnter";
            m_itemOnlyFilterOnEnter.Text = UIResources.mnuOnlyFilterOnEnter;
            m_itemOnlyFilterOnEnter.Command = new Command { Target = this, Handler = m_itemOnlyFilterOnEnter_Click };

            // This runs after every drop-down has been filled, so that nested items get IDs as
            // well as the top-level ones.
            int id = 0;
            // For example, if ContextMenuItems yields m_itemAdvanceSearch first and m_itemSep1
            // second, they get IDs 0 and 1. Separators are numbered like any other item.
            foreach (var item in this.ContextMenuItems)
            {
                // IDs are handed out in the order ContextMenuItems yields them, so reordering the
                // lists above changes the ID of every item that follows the moved one.
                item.ID = id++;
            }
		}

        /// <summary>
        /// Every Checked value is read back from OptionManager.Options, so the saved options are
        /// the single source of the check state. The handlers below only flip the option and
        /// reapply the filter.
        /// </summary>
        protected override void InternalSetControlStates()
        {
            // These two are forced visible on every pass, regardless of IsRemoteDesktopManager.
            m_itemAdvanceSearch.Visible = true;
            m_itemSep1.Visible = true;
            // Several items are shown only when ApplicationManager.IsRemoteDesktopManager is true.
            // Their option values are still loaded into Checked either way.
            m_itemIncludeSessions.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemIncludeSessions.Checked = OptionManager.Options.IncludeSessionsInFilter;

            // m_itemDocuments gets no Visible assignment in this method, unlike most of its
            // navigation siblings.
            m_itemDocuments.Checked = OptionManager.Options.IncludeDocumentsInFilter;
            m_itemDocuments.Enabled = true;

            // Checked mirrors IncludeContactsInFilter, and m_itemContacts gets no Visible
            // assignment here either.
            m_itemContacts.Checked = OptionManager.Options.IncludeContactsInFilter;
            m_itemDocuments.Enabled = true;

            // For example, with IsRemoteDesktopManager false and IncludeCredentialsInFilter true,
            // the item is hidden yet marked checked.
            m_itemCredentials.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemCredentials.Checked = OptionManager.Options.IncludeCredentialsInFilter;
            m_itemCredentials.Enabled = true;

            m_itemSessionTools.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemSessionTools.Checked = OptionManager.Options.IncludeSessionToolsInFilter;
            m_itemSessionTools.Enabled = true;

            // Same visibility rule as the credentials item, with the check mark read from
            // IncludeDataEntryInFilter.
            m_itemDataEntry.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemDataEntry.Enabled = true;
            m_itemDataEntry.Checked = OptionManager.Options.IncludeDataEntryInFilter;

            // Shortcuts sit in the search-options drop-down but follow the same
            // IsRemoteDesktopManager visibility rule.
            m_itemShortcuts.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemShortcuts.Enabled = true;
            m_itemShortcuts.Checked = OptionManager.Options.IncludeShortcutsInFilter;

            // The Enter-key option controls when the tree filter runs, rather than what it
            // matches.
            m_itemOnlyFilterOnEnter.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemOnlyFilterOnEnter.Enabled = true;
            m_itemOnlyFilterOnEnter.Checked = OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption;

            // VPN and sync get Visible and Checked here but no Enabled assignment.
            m_itemVPN.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemVPN.Checked = OptionManager.Options.IncludeVPNInFilter;

            m_itemSync.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemSync.Checked = OptionManager.Options.IncludeSyncInFilter;

            // Visibility here applies to the single object that appears both at the top level and
            // in the search options.
            m_itemSubConnections.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemSubConnections.Checked = OptionManager.Options.IncludeSubConnectionsInFilter;

            m_itemGroupContent.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemGroupContent.Checked = OptionManager.Options.IncludeGroupContentInFilter;

            // Description, alternate host, URL, keyword and notes have no visibility rule in this
            // method.
            m_itemDescription.Checked = OptionManager.Options.IncludeDescriptionInFilter;

            m_itemAlternateHost.Checked = OptionManager.Options.IncludeAlternateHostInFilter;

            // Host matching is hidden when IsRemoteDesktopManager is false, and its checked state
            // still loads.
            m_itemHost.Visible = ApplicationManager.IsRemoteDesktopManager;
            m_itemHost.Checked = OptionManager.Options.IncludeHostInFilter;

            m_itemUrl.Checked = OptionManager.Options.IncludeUrlInFilter;

            itemContactReference.Visible = ApplicationManager.IsRemoteDesktopManager;
            itemContactReference.Checked = OptionManager.Options.IncludeContactReferenceInFilter;

            m_itemKeyword.Checked = OptionManager.Options.IncludeKeywordInFilter;

            m_itemInfoNotes.Checked = OptionManager.Options.IncludeInformationNotesInFilter;
		
            itemUserName.Checked = OptionManager.Options.IncludeUserNameInFilter;

            itemDomain.Checked = OptionManager.Options.IncludeDomainInFilter;

            // Group and type matching are read without any visibility rule.
            m_itemGroupTypeFilter.Checked = OptionManager.Options.IncludeGroupInFilter;

            m_itemSessions.Checked = OptionManager.Options.IncludeTypeInFilter;

            // Case sensitivity and the favorites restriction are read into the items inside
            // m_itemSearchOption.
            m_itemCaseSensitive.Checked = OptionManager.Options.CaseSensitiveFilter;

            m_itemOnlyFavorite.Checked = OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter;

            // The three general-information toggles inside m_itemIncludeGeneral are read here.
            m_itemDomainInfo.Checked = OptionManager.Options.IncludeInformationDomainInFilter;

            m_itemIPInfo.Checked = OptionManager.Options.IncludeInformationIPInFilter;

            m_itemSiteInfo.Checked = OptionManager.Options.IncludeInformationSiteInFilter;

            // The thirteen contact-detail toggles follow, each reading its matching Include
            // option.
            itemContactName.Checked = OptionManager.Options.IncludeContactNameInFilter;

            itemCustomerNumber.Checked = OptionManager.Options.IncludeCustomerNumberInFilter;

            itemCompany.Checked = OptionManager.Options.IncludeCompanyInFilter;

            itemCountry.Checked = OptionManager.Options.IncludeCountryInFilter;

            itemAddress.Checked = OptionManager.Options.IncludeAddressInFilter;

            itemCity.Checked = OptionManager.Options.IncludeCityInFilter;

            itemEmail.Checked = OptionManager.Options.IncludeEmailInFilter;

            itemFax.Checked = OptionManager.Options.IncludeFaxInFilter;

            itemPhone.Checked = OptionManager.Options.IncludePhoneInFilter;

            itemWorkPhone.Checked = OptionManager.Options.IncludeWorkPhoneInFilter;

            itemCell.Checked = OptionManager.Options.IncludeCellInFilter;

            itemState.Checked = OptionManager.Options.IncludeStateInFilter;

            itemZipCode.Checked = OptionManager.Options.IncludeZipCodeInFilter;

            // The hardware toggles are read last among the Checked values.
            Serial.Checked = OptionManager.Options.IncludeSerialInFilter;

            ServiceTag.Checked = OptionManager.Options.IncludeServiceTagInFilter;

            // The separator before the search options is hidden together with the items that
            // depend on IsRemoteDesktopManager.
            m_itemSep3.Visible = ApplicationManager.IsRemoteDesktopManager;
        }

		#region Search Box Menu Items

        /// <summary>
        /// This opens the advanced search. It leaves the options and the current filter unchanged.
        /// </summary>
        private void m_itemAdvanceSearch_Click(object sender, EventArgs e)
        {
            // No option changes and no _applyFilter call follow this.
            ActionManager.ShowAdvancedSearch();
        }

        private void m_itemCaseSensitive_Click(object sender, EventArgs e)
        {
            // Each click inverts the stored value. The check mark follows on the next
            // SetControlStates, not from this handler.
            OptionManager.Options.CaseSensitiveFilter = !OptionManager.Options.CaseSensitiveFilter;
            // The defaults pass resetFilterTimer and forceSessionUpdate as false.
            _applyFilter();
        }

        private void itemAddress_Click(object sender, EventArgs e)
        {
            // Example: with IncludeAddressInFilter false, a click stores true and refilters. A
            // second click stores false again.
            OptionManager.Options.IncludeAddressInFilter = !OptionManager.Options.IncludeAddressInFilter;
            _applyFilter();
        }

        private void itemCell_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeCellInFilter = !OptionManager.Options.IncludeCellInFilter;
            _applyFilter();
        }

        private void itemCity_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeCityInFilter = !OptionManager.Options.IncludeCityInFilter;
            _applyFilter();
        }

        private void itemCompany_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeCompanyInFilter = !OptionManager.Options.IncludeCompanyInFilter;
            _applyFilter();
        }

        private void itemContactName_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeContactNameInFilter = !OptionManager.Options.IncludeContactNameInFilter;
            _applyFilter();
        }

        private void itemContactReference_Click(object sender, EventArgs e)
        {
            // Contact reference is a field match, so the default flags are passed.
            OptionManager.Options.IncludeContactReferenceInFilter = !OptionManager.Options.IncludeContactReferenceInFilter;
            _applyFilter();
        }

        private void m_itemContacts_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeContactsInFilter = !OptionManager.Options.IncludeContactsInFilter;
            // Turning contacts on or off changes which entries are in the tree, not which fields
            // are matched, so the session update is forced.
            _applyFilter(false, true);
        }

        private void itemCountry_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeCountryInFilter = !OptionManager.Options.IncludeCountryInFilter;
            _applyFilter();
        }

        private void m_itemCredentials_Click(object sender, EventArgs e)
        {
            // Credentials are an entry kind, so like contacts this handler passes
            // forceSessionUpdate as true.
            OptionManager.Options.IncludeCredentialsInFilter = !OptionManager.Options.IncludeCredentialsInFilter;
            _applyFilter(false, true);
        }

        private void itemCustomerNumber_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeCustomerNumberInFilter = !OptionManager.Options.IncludeCustomerNumberInFilter;
            _applyFilter();
        }

        private void m_itemDataEntry_Click(object sender, EventArgs e)
        {
            // Data entries follow the same forced-update pattern as the other navigation toggles.
            OptionManager.Options.IncludeDataEntryInFilter = !OptionManager.Options.IncludeDataEntryInFilter;
            _applyFilter(false, true);
        }

        private void m_itemDescription_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeDescriptionInFilter = !OptionManager.Options.IncludeDescriptionInFilter;
            _applyFilter();
        }

        private void m_itemDocuments_Click(object sender, EventArgs e)
        {
            // Documents follow the same forced-update pattern.
            OptionManager.Options.IncludeDocumentsInFilter = !OptionManager.Options.IncludeDocumentsInFilter;
            _applyFilter(false, true);
        }

        private void itemDomain_Click(object sender, EventArgs e)
        {
            // Domain matching is a field toggle and keeps the default flags.
            OptionManager.Options.IncludeDomainInFilter = !OptionManager.Options.IncludeDomainInFilter;
            _applyFilter();
        }

        private void itemEmail_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeEmailInFilter = !OptionManager.Options.IncludeEmailInFilter;
            _applyFilter();
        }

        private void itemFax_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeFaxInFilter = !OptionManager.Options.IncludeFaxInFilter;
            _applyFilter();
        }

        /// <summary>
        /// Including group content changes which entries qualify, so a session update is forced.
        /// </summary>
        private void m_itemGroupContent_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeGroupContentInFilter = !OptionManager.Options.IncludeGroupContentInFilter;
            _applyFilter(false, true);
        }

        private void m_itemGroupTypeFilter_Click(object sender, EventArgs e)
        {
            // Group matching keeps the default flags. Compare m_itemGroupContent_Click, which
            // forces an update.
            OptionManager.Options.IncludeGroupInFilter = !OptionManager.Options.IncludeGroupInFilter;
            _applyFilter();
        }

        private void m_itemHost_Click(object sender, EventArgs e)
        {
            // Host matching is a field toggle with the default flags.
            OptionManager.Options.IncludeHostInFilter = !OptionManager.Options.IncludeHostInFilter;
            _applyFilter();
        }

        private void m_itemDomainInfo_Click(object sender, EventArgs e)
        {
            // Each general-information toggle refilters with the default flags.
            OptionManager.Options.IncludeInformationDomainInFilter = !OptionManager.Options.IncludeInformationDomainInFilter;
            _applyFilter();
        }

        private void m_itemIPInfo_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeInformationIPInFilter = !OptionManager.Options.IncludeInformationIPInFilter;
            _applyFilter();
        }

        private void m_itemInfoNotes_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeInformationNotesInFilter = !OptionManager.Options.IncludeInformationNotesInFilter;
            _applyFilter();
        }

        private void m_itemSiteInfo_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeInformationSiteInFilter = !OptionManager.Options.IncludeInformationSiteInFilter;
            _applyFilter();
        }

        private void m_itemKeyword_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeKeywordInFilter = !OptionManager.Options.IncludeKeywordInFilter;
            _applyFilter();
        }

        /// <summary>
        /// Restricting the view to favorites changes the set of entries shown, so a session update
        /// is forced.
        /// </summary>
        private void m_itemOnlyFavoriteInFilter_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter = !OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter;
            _applyFilter(false, true);
        }

        private void itemPhone_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludePhoneInFilter = !OptionManager.Options.IncludePhoneInFilter;
            _applyFilter();
        }

        private void Serial_Click(object sender, EventArgs e)
        {
            // The serial field refilters with the default flags.
            OptionManager.Options.IncludeSerialInFilter = !OptionManager.Options.IncludeSerialInFilter;
            _applyFilter();
        }

        private void ServiceTag_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeServiceTagInFilter = !OptionManager.Options.IncludeServiceTagInFilter;
            _applyFilter();
        }

        /// <summary>
        /// The sessions toggle in the navigation options changes the entry kinds shown, and it
        /// forces a session update.
        /// </summary>
        private void m_itemSessions_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeSessionsInFilter = !OptionManager.Options.IncludeSessionsInFilter;
            _applyFilter(false, true);
        }

        private void m_itemSessionTools_Click(object sender, EventArgs e)
        {
            // Session tools use the forced update like the other navigation toggles.
            OptionManager.Options.IncludeSessionToolsInFilter = !OptionManager.Options.IncludeSessionToolsInFilter;
            _applyFilter(false, true);
        }

        private void m_itemShortcuts_Click(object sender, EventArgs e)
        {
            // Shortcuts sit among the search options but use the forced update like the navigation
            // toggles.
            OptionManager.Options.IncludeShortcutsInFilter = !OptionManager.Options.IncludeShortcutsInFilter;
            _applyFilter(false, true);
        }

        private void itemState_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeStateInFilter = !OptionManager.Options.IncludeStateInFilter;
            _applyFilter();
        }

        /// <summary>
        /// Sub-connections add or remove entries from the result, so a session update is forced.
        /// </summary>
        private void m_itemSubConnections_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeSubConnectionsInFilter = !OptionManager.Options.IncludeSubConnectionsInFilter;
            _applyFilter(false, true);
        }

        private void m_itemSync_Click(object sender, EventArgs e)
        {
            // Sync uses the forced update like the other navigation toggles.
            OptionManager.Options.IncludeSyncInFilter = !OptionManager.Options.IncludeSyncInFilter;
            _applyFilter(false, true);
        }

        /// <summary>
        /// Toggling type matching changes only the matched fields, so the default flags are used.
        /// </summary>
        private void m_itemSessions_Click_1(object sender, EventArgs e)
        {           
	        OptionManager.Options.IncludeTypeInFilter = !OptionManager.Options.IncludeTypeInFilter;
	        _applyFilter();           
        }

        private void m_itemAlternateHost_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeAlternateHostInFilter = !OptionManager.Options.IncludeAlternateHostInFilter;
            _applyFilter();
        }

        private void m_itemUrl_Click(object sender, EventArgs e)
        {
            // URL matching is a field toggle with the default flags.
            OptionManager.Options.IncludeUrlInFilter = !OptionManager.Options.IncludeUrlInFilter;
            _applyFilter();
        }

        private void itemUserName_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeUserNameInFilter = !OptionManager.Options.IncludeUserNameInFilter;
            _applyFilter();
        }

        private void m_itemVPN_Click(object sender, EventArgs e)
        {
            // VPN uses the forced update like the other navigation toggles.
            OptionManager.Options.IncludeVPNInFilter = !OptionManager.Options.IncludeVPNInFilter;
            _applyFilter(false, true);
        }

        private void itemWorkPhone_Click(object sender, EventArgs e)
        {
            // Work phone is a contact field and keeps the default flags.
            OptionManager.Options.IncludeWorkPhoneInFilter = !OptionManager.Options.IncludeWorkPhoneInFilter;
            _applyFilter();
        }

        /// <summary>
        /// This field toggle also forces a session update when the filter is reapplied.
        /// </summary>
        private void itemZipCode_Click(object sender, EventArgs e)
        {
            OptionManager.Options.IncludeZipCodeInFilter = !OptionManager.Options.IncludeZipCodeInFilter;
            _applyFilter(false, true);
        }

        /// <summary>
        /// Changing when filtering happens reapplies the filter straight away with a forced session
        /// update.
        /// </summary>
        private void m_itemOnlyFilterOnEnter_Click(object sender, EventArgs e)
        {
            OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption = !OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption;
            _applyFilter(false, true);
        }

        /// <summary>
        /// Both the main form and the presenter layer are told to refilter. The main form is called
        /// first, and then PresenterManager gets the timer and session flags.
        /// </summary>
        private void _applyFilter(bool resetFilterTimer = false, bool forceSessionUpdate = false)
        {
            ((IMainForm)PresenterManager.MainForm).ApplyFilter();

            // Toggles that add or remove whole entry kinds pass forceSessionUpdate as true, while
            // field toggles use the defaults. No handler here passes resetFilterTimer as true.
            PresenterManager.ApplyFilter(resetFilterTimer, forceSessionUpdate);
        }
		#endregion
    }
}
