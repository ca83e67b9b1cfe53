/*
 * Decides whether a connection passes the navigation filter and keeps the list of recent filter
 * strings. Include is the entry point: it handles sub-connections, applies the per-type exclusion
 * options and group-content inclusion, then hands off to BeginFilter. BeginFilter normalizes the
 * filter text, splits it on "&&" and "||", and folds the results of IncludeFilter for each term
 * from left to right. IncludeFilter compares one term against many connection fields, each
 * switched on by an option, and returns on the first match. The parsed terms and operators are
 * cached in static fields that every caller shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class FilterManager
    {
        #region Fields

        /// <summary>
        /// Matches a run of exactly two ampersands or two pipes. BeginFilter uses it both to split
        /// the filter into terms and to collect the operators between them.
        /// </summary>
        private static readonly Regex regex = new Regex(@"\&{2}|\|{2}");

        /// <summary>
        /// Terms of the last filter that contained operators, already trimmed; stays in step with
        /// operators and lastRegexFilter.
        /// </summary>
        private static string[] filters;

        /// <summary>
        /// Normalized filter string that filters and operators were parsed from, so the split runs
        /// again only when the text changes between connections.
        /// </summary>
        private static string lastRegexFilter;

        /// <summary>
        /// Operators in the order they appear in lastRegexFilter; operators[i - 1] joins filters[i
        /// - 1] and filters[i].
        /// </summary>
        private static string[] operators;

        #endregion


        #region Properties

        /// <summary>
        /// Current filter text from the main form, trimmed. It is null when there is no main form,
        /// and empty when the favorites tab is current and the options say to ignore the filter
        /// there, which makes BeginFilter accept everything.
        /// </summary>
        public static string Filter
        {
            get
            {
                if (UIManager.FrmMain == null)
                {
                    return null;
                }
                else if (FavoriteManager.IsCurrent && OptionManager.Options.IgnoreFilterInFavoriteTab)
                {
                    return string.Empty;
                }

                return UIManager.FrmMain.Filter?.Trim();
            }
            // Does nothing when no main form exists, so setting the filter before the UI is built
            // is silently dropped.
            set
            {
                if (UIManager.FrmMain == null)
                {
                    return;
                }

                UIManager.FrmMain.Filter = value;
            }
        }

        /// <summary>
        /// Flag that callers set while filtering runs; WaitOnFiltering polls it and may force it
        /// back to false.
        /// </summary>
        public static bool IsFiltering { get; set; }

        public static string LastAppliedFilter { get; set; }

        /// <summary>
        /// When SearchBasedOnSelectionFilter is on, Include rejects any connection not in this
        /// array; a null array disables that restriction, because the null-conditional comparison
        /// is then not false.
        /// </summary>
        public static Connection[] SelectedAtSearch { get; set; }
        #endregion

        #region Events

        /// <summary>
        /// Raised only through TriggerFilterAllVaultsChanged, with a null sender.
        /// </summary>
        public static event EventHandler FilterAllVaultsChanged;

        /// <summary>
        /// Raised only through RefreshFilterItems, with a null sender, after the recent-filter list
        /// changes.
        /// </summary>
        public static event EventHandler FilterListChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Keeps a most-recent-first list of filter strings. With FilterMaxItem 3 and list [a, b,
        /// c], adding b gives [b, a, c]; adding d then gives [d, b, a, c], which is trimmed to [d,
        /// b, a].
        /// </summary>
        public static void AddFilter(string host)
        {
            // Blank or whitespace-only input leaves the list untouched and raises no event.
            if (string.IsNullOrEmpty(StringUtils.NullToEmpty(host).Trim()))
            {
                return;
            }

            // A maximum below one turns the history off: any stored entries are cleared and
            // nothing is saved or announced.
            if(OptionManager.Options.FilterMaxItem < 1)
            {
                if (OptionManager.OptionExtension.Filters.Count > 0)
                {
                    OptionManager.OptionExtension.Filters.Clear();
                }

                return;
            }

            // Removing first and then inserting at index 0 moves an existing entry to the front
            // instead of duplicating it.
            OptionManager.OptionExtension.Filters.Remove(host);
            OptionManager.OptionExtension.Filters.Insert(0, host);
            // Drops entries from the end until the count fits, which also shrinks a list left over
            // from a larger earlier maximum.
            while (OptionManager.OptionExtension.Filters.Count > OptionManager.Options.FilterMaxItem)
            {
                OptionManager.OptionExtension.Filters.RemoveAt(OptionManager.OptionExtension.Filters.Count - 1);
            }


            // Listeners are told about the change before the options are saved to storage.
            RefreshFilterItems();
            OptionManager.SaveOptions();
        }

        /// <summary>
        /// True when any keyword of the connection contains any space-separated token of the
        /// filter, ignoring case through ordinal comparison. Unlike IncludeFilter, it applies none
        /// of the options for diacritics, variables or case sensitivity.
        /// </summary>
        public static bool FilterForTag(Connection connection, string filter)
        {
            Keyword[] keywords = KeywordsManager.GetKeywords(connection.MetaInformation.Keywords);
           

            string[] table = filter.Split(' ');

            foreach (Keyword kw in keywords)
            {
                foreach(string token in table)
                {
                    if (kw.Value.Contains(token, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns a filtered selection into the flat set of connections it covers. The selection is
        /// first reduced to its top-most folders and loose connections, and each folder is replaced
        /// by its contents. The HashSet drops duplicates when a connection is reached twice.
        /// </summary>
        public static Connection[] GetAllConnectionsFromFilteredConnectionList(Connection[] filteredConnections)
        {
            HashSet<Connection> connections = [];

            var topMostFoldersAndIndividualConnections = GroupConnectionTypeManager.GetTopMostFoldersAndIndividualConnectionsFromSelection(filteredConnections);

            foreach (var item in topMostFoldersAndIndividualConnections)
            {
                if (item.ConnectionType == ConnectionType.Group)
                {
                    connections.UnionWith(GroupConnectionTypeManager.GetFolderConnections(item));
                }
                else
                {
                    connections.Add(item);
                }
            }

            return connections.ToArray();
        }

        /// <summary>
        /// Main filter test for one connection. Order matters: a matching sub-connection wins
        /// before any exclusion, then the type and favorite exclusions are applied, then a matching
        /// parent group, and only then the text filter. The flag is set when this is called from
        /// IncludeSubConnection, which stops the recursion from descending further. An explicit
        /// filter overrides the one shown on the form.
        /// </summary>
        public static bool Include(Connection connection, bool disableCheckSubConnection = false, string filter = null)
        {
            if (connection == null)
            {
                return false;
            }

            // Without a main form there is no filter context, so every non-null connection passes.
            if (UIManager.FrmMain == null)
            {
                return true;
            }

            if (!disableCheckSubConnection && IncludeSubConnection(connection))
            {
                return true;
            }

            // Sub-connections are hidden unless one of the two sub-connection options is on.
            if (!OptionManager.Options.IncludeSubConnectionsOnlyInFilter && !OptionManager.Options.IncludeSubConnectionsInFilter && connection.IsSubConnection)
            {
                return false;
            }

            if (OptionManager.Options.SearchBasedOnSelectionFilter && SelectedAtSearch?.Contains(connection) == false)
            {
                return false;
            }

            // The favorites-only option rejects anything not in the Favorites view, whatever the
            // text filter says.
            if (OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter && !FavoriteManager.IsFavorite(connection, FavoriteView.Favorites))
            {
                return false;
            }

            // Each of the following option/type pairs removes a whole category of connection from
            // filter results before any text is compared.
            if (!OptionManager.Options.IncludeSessionsInFilter && ConnectionDefinitionManager.IsSessionType(connection))
            {
                return false;
            }

            if (!OptionManager.Options.IncludeCredentialsInFilter && ConnectionDefinitionManager.IsCredentialType(connection))
            {
                return false;
            }

            if (!OptionManager.Options.IncludeVPNInFilter && ConnectionDefinitionManager.IsVPNType(connection))
            {
                return false;
            }

            if (!OptionManager.Options.IncludeDataEntryInFilter && ConnectionDefinitionManager.IsDataEntryType(connection))
            {
                return false;
            }

            if (!OptionManager.Options.IncludeSessionToolsInFilter && ConnectionDefinitionManager.IsSessionScriptToolType(connection))
            {
                return false;
            }

            if (!OptionManager.Options.IncludeDocumentsInFilter && ConnectionDefinitionManager.IsDocumentType(connection))
            {
                return false;
            }

            if (!OptionManager.Options.IncludeContactsInFilter && ConnectionDefinitionManager.IsContactType(connection))
            {
                return false;
            }

            if (!OptionManager.Options.IncludeSyncInFilter && ConnectionDefinitionManager.IsSyncType(connection))
            {
                return false;
            }

            // With IncludeGroupContentInFilter on, a connection passes when its main group passes,
            // so a match on a folder shows everything inside it.
            if (IncludeGroupContent(connection))
            {
                return true;
            }

            return BeginFilter(connection, filter);
        }

        /// <summary>
        /// Tests one filter term against the connection's fields. The term must already be
        /// normalized the way PrepareConnectionValue normalizes field values (case and diacritics),
        /// as BeginFilter does, or case-insensitive matches fail. Apart from the exclusions at the
        /// top, it returns true on the first field that contains the term.
        /// </summary>
        public static bool IncludeFilter(Connection connection, string filter)
        {
            // An empty term matches everything. BeginFilter can produce empty terms when operators
            // sit next to each other.
            if(string.IsNullOrEmpty(filter))
            {
                return true;
            }

            if (!OptionManager.Options.IncludeShortcutsInFilter && connection.IsShortcut && !connection.IsShortcutRoot)
            {
                return false;
            }

            // A connection whose Status equals this fixed identifier string is rejected when
            // ExcludeDisabled is on.
            if (OptionManager.Options.ExcludeDisabled && connection.Status == "{380B6ED9-94F9-4e1e-B4F6-72714B9D44CD}")
            {
                return false;
            }

            if (OptionManager.Options.ExcludeExpired && connection.IsExpired)
            {
                return false;
            }

            // Same test as above, with a different identifier and the ExcludeArchived option.
            if (OptionManager.Options.ExcludeArchived && connection.Status == "{333FB448-F180-448E-BE46-4773AD0F1679}")
            {
                return false;
            }

            if (OptionManager.Options.FilterIgnoreDiacriticalMarks)
            {
                filter = StringUtils.RemoveDiacritics(filter);
            }

            // Hosts stored in a password-list credential count as matches when the option is on;
            // null entries yield an empty value, which does not contain a non-empty term.
            if (OptionManager.Options.IncludeHostFromPasswordList && ConnectionDefinitionManager.IsPasswordListCredentialType(connection) && connection.Credentials.PasswordList != null)
            {
                foreach (var item in connection.Credentials.PasswordList)
                {
                    if (PrepareConnectionValue(item?.Host, connection).Contains(filter))
                    {
                        return true;
                    }
                }
            }

            // The formatted name is always searched, without an option; every field after it needs
            // its own Include option.
            if (PrepareConnectionValue(connection.GetNameFormatted(), connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeTypeInFilter && PrepareConnectionValue(connection.ConnectionTypeName, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeGroupInFilter && PrepareConnectionValue(connection.GroupMain, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludePortInFilter && PrepareConnectionValue(connection.HostPort.ToString(), connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeHostInFilter && (PrepareConnectionValue(connection.Host, connection).Contains(filter) || PrepareConnectionValue(connection.HostExtended, connection).Contains(filter)))
            {
                return true;
            }

            // The URL is the only field prepared with isUri set, which is passed on to variable
            // resolution.
            if (OptionManager.Options.IncludeUrlInFilter && PrepareConnectionValue(connection.HostUrl, connection, true).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeStatusMessageInFilter && PrepareConnectionValue(connection.StatusMessage, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeAlternateHostInFilter && PrepareConnectionValue(connection.AlternateHosts, connection).Contains(filter))
            {
                return true;
            }

            // Keywords are matched per word: the term is split on spaces and any keyword
            // containing any word matches. In the And and Or filter modes, BeginFilter has already
            // turned spaces into operators, so a term usually reaches here as one word.
            if (OptionManager.Options.IncludeKeywordInFilter)
            {
                Keyword[] keywords = KeywordsManager.GetKeywords(connection.MetaInformation.Keywords);

                string[] table = filter.Split(' ');

                foreach (Keyword kw in keywords)
                {
                    foreach (string token in table)
                    {
                        if (PrepareConnectionValue(kw.Value, connection).Contains(ToCaseInsensitiveFilter(token)))
                        {
                            return true;
                        }
                    }
                }
            }

            if (OptionManager.Options.IncludeInformationNotesInFilter && PrepareConnectionValue(connection.MetaInformation.Notes, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeContactReferenceInFilter && PrepareConnectionValue(connection.GetContactReference(), connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeContactNameInFilter && (PrepareConnectionValue(connection.MetaInformation.FirstName, connection).Contains(filter) || PrepareConnectionValue(connection.MetaInformation.LastName, connection).Contains(filter)))
            {
                return true;
            }

            if (OptionManager.Options.IncludeInformationDomainInFilter && (PrepareConnectionValue(connection.MetaInformation.Domain, connection).Contains(filter) || PrepareConnectionValue(connection.MetaInformation.Domain, connection).Contains(filter)))
            {
                return true;
            }

            if (OptionManager.Options.IncludeInformationIPInFilter && (PrepareConnectionValue(connection.MetaInformation.IP, connection).Contains(filter) || PrepareConnectionValue(connection.MetaInformation.IP, connection).Contains(filter)))
            {
                return true;
            }

            if (OptionManager.Options.IncludeInformationSiteInFilter && (PrepareConnectionValue(connection.MetaInformation.Site, connection).Contains(filter) || PrepareConnectionValue(connection.MetaInformation.Site, connection).Contains(filter)))
            {
                return true;
            }

            if (OptionManager.Options.IncludeInformationSoftwareInFilter && (PrepareConnectionValue(connection.MetaInformation.Softwares, connection).Contains(filter) || PrepareConnectionValue(connection.MetaInformation.Softwares, connection).Contains(filter)))
            {
                return true;
            }

            if (OptionManager.Options.IncludeInformationVersionInFilter && (PrepareConnectionValue(connection.MetaInformation.Version, connection).Contains(filter) || PrepareConnectionValue(connection.MetaInformation.Version, connection).Contains(filter)))
            {
                return true;
            }

            if (OptionManager.Options.IncludeManufacturerInFilter && (PrepareConnectionValue(connection.MetaInformation.Manufacturer, connection).Contains(filter) || PrepareConnectionValue(connection.MetaInformation.Manufacturer, connection).Contains(filter)))
            {
                return true;
            }

            if (OptionManager.Options.IncludeModelInformationInFilter && (PrepareConnectionValue(connection.MetaInformation.ModelInformation, connection).Contains(filter) || PrepareConnectionValue(connection.MetaInformation.ModelInformation, connection).Contains(filter)))
            {
                return true;
            }

            if (OptionManager.Options.IncludeCustomerNumberInFilter && (PrepareConnectionValue(connection.MetaInformation.CustomerNumber, connection).Contains(filter) || PrepareConnectionValue(connection.MetaInformation.CustomerNumber, connection).Contains(filter)))
            {
                return true;
            }

            if (OptionManager.Options.IncludeAddressInFilter && PrepareConnectionValue(connection.MetaInformation.Address, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeCityInFilter && PrepareConnectionValue(connection.MetaInformation.City, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeCompanyInFilter && PrepareConnectionValue(connection.MetaInformation.Company, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeCountryInFilter && PrepareConnectionValue(connection.MetaInformation.Country, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeEmailInFilter && PrepareConnectionValue(connection.MetaInformation.Email, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeTabGroupInFilter && PrepareConnectionValue(connection.GroupTab, connection).Contains(filter))
            {
                return true;
            }

            // For a multi-password connection backed by a password list, every non-null entry's
            // user is checked. Otherwise the user name comes from
            // ConnectionManager.ExtractUserName.
            if (OptionManager.Options.IncludeUserNameInFilter)
            {
                if (connection.ConnectionType == ConnectionType.MultiPassword && connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                {
                    if(connection.Credentials.PasswordList != null)
                    {
                        foreach (var item in connection.Credentials.PasswordList)
                        {
                            if(item != null && PrepareConnectionValue(item.User, connection).Contains(filter))
                            { 
                                return true; 
                            }
                        }
                    }
                }
                else
                {
                    if(PrepareConnectionValue(ConnectionManager.ExtractUserName(connection, false), connection).Contains(filter))
                    {
                        return true;
                    }
                }
            }

            // Same split as the user-name check: list entries' domains for password-list
            // connections, otherwise the extracted domain.
            if (OptionManager.Options.IncludeDomainInFilter)
            {
                if (connection.ConnectionType == ConnectionType.MultiPassword && connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                {
                    if(connection.Credentials.PasswordList != null)
                    {
                        foreach (var item in connection.Credentials.PasswordList)
                        {
                            if(item != null && PrepareConnectionValue(item.Domain, connection).Contains(filter))
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    if (PrepareConnectionValue(ConnectionManager.ExtractDomain(connection, false), connection).Contains(filter))
                    {
                        return true;
                    }
                }
            }

            if (OptionManager.Options.IncludeFaxInFilter && PrepareConnectionValue(connection.MetaInformation.Fax, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludePhoneInFilter && PrepareConnectionValue(connection.MetaInformation.Phone, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeWorkPhoneInFilter && PrepareConnectionValue(connection.MetaInformation.WorkPhone, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeCellInFilter && PrepareConnectionValue(connection.MetaInformation.Cell, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeStateInFilter && PrepareConnectionValue(connection.MetaInformation.State, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeZipCodeInFilter && PrepareConnectionValue(connection.MetaInformation.ZipCode, connection).Contains(filter))
            {
                return true;
            }

            if (OptionManager.Options.IncludeSerialInFilter && (PrepareConnectionValue(connection.MetaInformation.SerialNumber, connection).Contains(filter) || PrepareConnectionValue(connection.DataEntry.SoftwareSerials, connection).Contains(filter)))
            {
                return true;
            }

            // Punctuation is stripped from both the term and the stored MAC, so separators do not
            // matter. "AA-BB" and "AA:BB" both become "AABB" and match.
            string stringWithoutSymbol = new string(filter.Where(c => !char.IsPunctuation(c)).ToArray());
            string macWithoutSymbol = new string(connection.MetaInformation.MAC.Where(c => !char.IsPunctuation(c)).ToArray());
                
            if (OptionManager.Options.IncludeMACAddressInFilter && PrepareConnectionValue(macWithoutSymbol, connection).Contains(stringWithoutSymbol))
            {
                return true;
            }

            if (OptionManager.Options.IncludeServiceTagInFilter && PrepareConnectionValue(connection.MetaInformation.ServiceTag, connection).Contains(filter))
            {
                return true;
            }

            // For password-list connections, each entry's name and description is checked first.
            // The connection's own plain and RTF descriptions are then checked in either case.
            if (OptionManager.Options.IncludeDescriptionInFilter)
            {
                if (connection.ConnectionType == ConnectionType.MultiPassword && connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                {
                    if(connection.Credentials.PasswordList != null)
                    {
                        foreach (var item in connection.Credentials.PasswordList)
                        {
                            if (item != null)
                            {
                                if (!string.IsNullOrEmpty(item.Name) && PrepareConnectionValue(item.Name, connection).Contains(filter))
                                {
                                    return true;
                                }

                                if (!string.IsNullOrEmpty(item.Description) && PrepareConnectionValue(item.Description, connection).Contains(filter))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                if (PrepareConnectionValue(connection.Description, connection).Contains(filter) || PrepareConnectionValue(connection.DescriptionRtf, connection).Contains(filter))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lets listeners such as the filter drop-down reload the recent-filter list.
        /// </summary>
        public static void RefreshFilterItems()
        {
            FilterListChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the favorites-only restriction along with the filter text, persists the options,
        /// and redraws the view, so the full tree is shown again.
        /// </summary>
        public static void ResetFilter()
        {
            OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter = false;
            Filter = string.Empty;
            OptionManager.SaveOptions();
            UIManager.RefreshView();
        }

        /// <summary>
        /// Normalizes text for comparison, and both filter terms and field values go through it.
        /// Null or empty input gives an empty string. Diacritics are removed if the option is set.
        /// Unless CaseSensitiveFilter is on, the text is uppercased with the current culture. With
        /// both options on, "Café" becomes whatever RemoveDiacritics returns, uppercased.
        /// </summary>
        public static string ToCaseInsensitiveFilter(string filter)
        {
            if(string.IsNullOrEmpty(filter))
            {
                return string.Empty;
            }
            if (OptionManager.Options.FilterIgnoreDiacriticalMarks)
            {
                filter = StringUtils.RemoveDiacritics(filter);
            }

            return (OptionManager.Options.CaseSensitiveFilter) ? filter : filter.ToUpper();
        }

        public static void TriggerFilterAllVaultsChanged()
        {
            FilterAllVaultsChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Blocks while IsFiltering is true, sleeping 100 ms and pumping UI events on each pass.
        /// After maxWaitCount passes (about one second by default), it forces IsFiltering to false,
        /// which ends the loop even if filtering has not finished.
        /// </summary>
        public static void WaitOnFiltering(int maxWaitCount = 10)
        {
            int count = 0;

            while (FilterManager.IsFiltering)
            {
                count++;
                
                Thread.Sleep(100);
                ApplicationManager.DoEvents();
                if (count >= maxWaitCount)
                {
                    IsFiltering = false;
                }
            }
        }

        /// <summary>
        /// Evaluates the full filter expression. For example, in And mode, "web db" becomes
        /// "WEB&amp;&amp;DB", which is split into terms [WEB, DB] and operators [&amp;&amp;],
        /// giving IncludeFilter(WEB) &amp;&amp; IncludeFilter(DB). There is no precedence:
        /// "a||b&amp;&amp;c" is evaluated as (a || b) &amp;&amp; c.
        /// </summary>
        private static bool BeginFilter(Connection connection, string currentFilter)
        {
            // No explicit filter means the form's current filter is used; if that is also empty or
            // null, everything passes.
            if (string.IsNullOrEmpty(currentFilter))
            {
                currentFilter = Filter;
            }

            if (string.IsNullOrEmpty(currentFilter))
            {
                return true;
            }

            var filter = ToCaseInsensitiveFilter(currentFilter);

            // Trimming and collapsing whitespace before the mode switch means each gap between
            // words becomes exactly one operator.
            filter = StringUtils.ReduceWhitespace(filter.Trim());

            // Any mode other than And or Or leaves spaces in place, so the whole phrase is matched
            // as one term unless the user typed operators.
            switch (OptionManager.Options.FilterMode)
            {
                case NavigationFilterMode.And:
                    filter = filter.Replace(" ", "&&");
                    break;
                case NavigationFilterMode.Or:
                    filter = filter.Replace(" ", "||");
                    break;
            }

            // Without operators, the normalized text is tested as a single term and the cache is
            // not touched.
            if (!filter.Contains("&&") && !filter.Contains("||"))
            {
                return IncludeFilter(connection, filter);
            }

            // The parse is cached across calls because Include runs once per connection with the
            // same filter; it is redone only when the normalized text differs from the last one
            // parsed.
            if (lastRegexFilter != filter)
            {
                lastRegexFilter = filter;

                filters = regex.Split(lastRegexFilter).Select(t => t.Trim()).ToArray();
                operators = regex.Matches(lastRegexFilter).Cast<Match>().Select(t => t.Value.Trim()).ToArray();
            }

            if(filters.Length == 0)
            {
                return false;
            }

            // The first term seeds the result. Each later term is joined with the operator before
            // it, and the C# short-circuit operators skip IncludeFilter once the outcome is
            // decided.
            var result = IncludeFilter(connection, filters[0]);

            for (int i = 1; i < filters.Length; i++)
            {
                if (operators.Length < i)
                {
                    result = result && IncludeFilter(connection, filters[i]);
                }
                else if (operators[i - 1] == "&&")
                {
                    result = result && IncludeFilter(connection, filters[i]);
                }
                else if (operators[i - 1] == "||")
                {
                    result = result || IncludeFilter(connection, filters[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// True when the connection is not itself a group and its main group passes Include. That
        /// call uses the default flag, so the group's own sub-connections and parent group are
        /// considered as well.
        /// </summary>
        private static bool IncludeGroupContent(Connection connection)
        {
            if (connection == null || !OptionManager.Options.IncludeGroupContentInFilter)
            {
                return false;
            }

            if (connection.ConnectionType != ConnectionType.Group)
            {
                if (Include(EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(connection.GroupMain, true)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any child or any sub-connection found by the current UI engine passes Include.
        /// Those calls pass true so the children's own sub-connections are not searched in turn.
        /// Runs only when one of the two sub-connection options is on.
        /// </summary>
        private static bool IncludeSubConnection(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            if ((OptionManager.Options.IncludeSubConnectionsInFilter || OptionManager.Options.IncludeSubConnectionsOnlyInFilter))
            {
                foreach (var item in connection.Children)
                {
                    if (Include(item, true))
                    {
                        return true;
                    }
                }

                // Children are checked before the engine lookup, so a matching child returns
                // without querying the engine.
                foreach (var subConnection in EngineCurrencyManager.CurrentUIEngine.FindSubConnections(connection))
                {
                    if (Include(subConnection, true))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shorthand for values that are not URIs.
        /// </summary>
        private static string PrepareConnectionValue(string value, Connection connection)
        {
            return PrepareConnectionValue(value, connection, false);
        }

        /// <summary>
        /// Prepares a connection field for comparison. Variables are resolved first, if the option
        /// is on, so matches run against the resolved text. The result then gets the same
        /// normalization as the filter. The result is never null, because ToCaseInsensitiveFilter
        /// maps null to an empty string.
        /// </summary>
        private static string PrepareConnectionValue(string value, Connection connection, bool isUri)
        {
            if (OptionManager.Options.FilterResolveVariables)
            {
                value = VariableManager.FormatAddhoc(value, isUri, connection);
            }

            value = ToCaseInsensitiveFilter(value);

            return value;
        }
        #endregion
    }
}
