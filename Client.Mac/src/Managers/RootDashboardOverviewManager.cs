/*
 * Builds the HTML for the root dashboard from the current vault's entries, engine statistics,
 * license state and data source settings. GenerateHtml chooses either the private vault or the
 * repository's connections, optionally fetches PAM checkouts and pending access requests, and then
 * assembles two rows. The first row holds count panels from GeneratePanelsPlanA. The second holds
 * list and pie chart panels from GeneratePanelsPlanB, and warnings come from GetWarnings. All
 * inputs are read through static managers at call time, so the result reflects whatever state
 * those managers hold when it runs. The two fetch helpers also store their raw results in the
 * public AccessRequests and PamCheckouts fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Licenses;
using Daldevel.RemoteDesktopManager.Local;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Palette = Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Every member is static, and the two public arrays below are the only state kept between
    /// calls.
    /// </summary>
    public static class RootDashboardOverviewManager
    {
        /// <summary>
        /// Holds the requests last fetched by GetPendingAccessRequests. It starts empty, is
        /// replaced on each fetch, and stays null if the fetch returned null.
        /// </summary>
        public static AccessRequestEntity[] AccessRequests = new AccessRequestEntity[0];
        /// <summary>
        /// Holds the checkouts last fetched by GetPamCheckouts, with the same rules as
        /// AccessRequests: it starts empty, is replaced on each fetch, and can become null.
        /// </summary>
        public static PamCheckout[] PamCheckouts = new PamCheckout[0];

        /// <summary>
        /// Both panel builders read this, so the checkout count panel and the checkout list appear
        /// or disappear together.
        /// </summary>
        private static bool ShowCheckouts => !PrivateConnectionManager.IsCurrent && ConnectionStateManager.IsCheckoutSupported;

        /// <summary>
        /// The caller can only request PAM checkouts; this method may still turn the request off.
        /// Whether access requests are fetched is decided here alone, from the current vault and
        /// data source.
        /// </summary>
        public static string GenerateHtml(bool getPamCheckOuts = false)
        {
            var generator = new global::Core.HtmlDashboardGenerator();

            Connection[] connections;
            string title;
            bool getAccessRequests = false;

            if (PrivateConnectionManager.IsCurrent)
            {
                connections = PrivateConnectionManager.Connections;
                title = UIResources.mnuPrivateVault;
                // The private vault never fetches PAM checkouts or access requests, whatever the
                // caller passed.
                getPamCheckOuts = false;
            }
            else
            {
                connections = ConnectionManager.Connections;
                title = RepositoryManager.RepositoryName;
                // An opt-in from the caller survives only when the data source is ready and not
                // offline.
                getPamCheckOuts = getPamCheckOuts && ConnectionManager.DataSource.IsReady && !ConnectionManager.DataSource.IsOffline;
                getAccessRequests = TemporaryAccessManager.IsSupported() && ConnectionManager.DataSource.IsReady;
            }

            // Entries flagged ExcludeFromNotifications are left out of both arrays, and so out of
            // the expired and expiring counts, lists and panel colors.
            var expiredDatasources = connections.Where(c => !c.ExcludeFromNotifications && ConnectionStatusManager.IsExpiredAny(c)).ToArray();
            var expiringDatasources = connections.Where(c => !c.ExcludeFromNotifications && ConnectionStatusManager.IsExpiringAny(c)).ToArray();

            // These empty defaults keep Length at 0 when a fetch is skipped, so the panel builders
            // need no null checks for the skipped case.
            var pamCheckouts = new HtmlDashboardListValue[0];
            var pendingAccessRequests = new HtmlDashboardListValue[0];

            //DATASOURCE
            if (getPamCheckOuts)
            {
                pamCheckouts = GetPamCheckouts();
            }

            if (getAccessRequests)
            {
                pendingAccessRequests = GetPendingAccessRequests();
            }

            // With a repository name of Sales, the title becomes the dashboard label followed by "
            // - Sales". With an empty name, only the label is used.
            string htmlTitle = string.IsNullOrEmpty(title) ? UIResources.gbDashboard : UIResources.gbDashboard + " - " + title;

            // Row order is fixed: count panels first, then lists and charts. The warnings are
            // computed once per call.
            var htmlDash = new HtmlDashboardDefinition()
            {
                Rows = new List<HtmlDashboardRow>()
                {
                    //First row
                    new HtmlDashboardRow(GeneratePanelsPlanA(expiringDatasources, expiredDatasources, pamCheckouts.Length, pendingAccessRequests.Length).ToArray()),

                    //Second row
                    new HtmlDashboardRow(GeneratePanelsPlanB(connections, expiredDatasources, expiringDatasources, pamCheckouts, pendingAccessRequests)
                        .ToArray())
                },
                Title = htmlTitle,
                Warnings = GetWarnings()
            };

            return generator.Generate(htmlDash);
        }

        #region Panel
        /// <summary>
        /// Yields count panels in a fixed order: vaults, entries, certificates, PAM checkouts,
        /// pending requests, checkouts, expired and expiring. Some panels are conditional: vaults
        /// and certificates appear only outside the private vault, PAM only when its count is above
        /// zero, and the rest depend on feature checks.
        /// </summary>
        private static IEnumerable<HtmlDashboardPanel> GeneratePanelsPlanA(Connection[] expiringDatasources, Connection[] expiredDatasources, int pamCheckoutCount, int pendingAccessRequestCount)
        {
            // Clamped to at least 1, so the vault panel never reads zero even when no repositories
            // are listed.
            int repositoryCount = Math.Max(RepositoryManager.Repositories.Length, 1);
            int expiringEntriesCount = expiringDatasources.Length;
            int expiredEntriesCount = expiredDatasources.Length;

            if (!PrivateConnectionManager.IsCurrent)
            {
                yield return new HtmlDashboardSimplePanel(UIResources.lblVaults, SvgNames.Vault, repositoryCount, null, ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.NavigateRDMS));
            }

            // The entry count comes from the private vault's engine when it is current, and from
            // the current UI engine otherwise.
            int entryCount = PrivateConnectionManager.IsCurrent
                ? PrivateConnectionManager.Engine.Stats.EntryCount
                : EngineCurrencyManager.CurrentUIEngine.Stats.EntryCount;

            yield return new HtmlDashboardSimplePanel(UIResources.lblEntries, SvgNames.Root, entryCount);

            if (!PrivateConnectionManager.IsCurrent)
            {
                yield return new HtmlDashboardSimplePanel(UIResources.gbCertificates, SvgNames.Certificates, EngineCurrencyManager.CurrentUIEngine.Stats.CertificateCount);
            }

            // A zero count hides this panel entirely. The expired and expiring panels, by
            // contrast, are always shown.
            if (pamCheckoutCount > 0)
            {
                yield return new HtmlDashboardSimplePanel(UIResources.gbPamCheckouts, SvgNames.PrivilegedAccount, pamCheckoutCount);
            }

            if (TemporaryAccessManager.IsSupported())
            {
                // This panel depends only on feature support, so in the private vault it can
                // appear with a count of 0 because no requests were fetched there.
                yield return new HtmlDashboardSimplePanel(UIResources.gbPendingAccessRequests, SvgNames.TemporaryAccess, pendingAccessRequestCount, pendingAccessRequestCount > 0 ? AppKit.NSColor.Green : Drawing.Color.FromArgb(31, 133, 235), ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AccessRequests));
            }

            if (ShowCheckouts)
            {
                var checkoutCount = ConnectionStateManager.CheckoutCount;
                // The count comes from ConnectionStateManager.CheckoutCount, while the matching
                // list in GeneratePanelsPlanB is recomputed from the connections.
                yield return new HtmlDashboardSimplePanel(UIResources.lblCheckedOut, SvgNames.CheckOut, checkoutCount, checkoutCount > 0 ? AppKit.NSColor.Green : Drawing.Color.FromArgb(31, 133, 235));
            }

            // A nonzero count switches the panel to a warning color (red for expired, orange for
            // expiring). Zero uses a fixed default color shared with the other conditional panels.
            yield return new HtmlDashboardSimplePanel(UIResources.gbExpiredEntries, SvgNames.Expired, expiredEntriesCount, expiredEntriesCount > 0 ? AppKit.NSColor.Red : Drawing.Color.FromArgb(31, 133, 235));
            yield return new HtmlDashboardSimplePanel(UIResources.gbExpiringEntries, SvgNames.Expiring, expiringEntriesCount, expiringEntriesCount > 0 ? AppKit.NSColor.Orange : Drawing.Color.FromArgb(31, 133, 235));
        }

        /// <summary>
        /// Each list panel is yielded only when it has rows. The types chart is always yielded,
        /// even when it has no slices. The password ages chart requires password analyzer support.
        /// </summary>
        private static IEnumerable<HtmlDashboardPanel> GeneratePanelsPlanB(Connection[] connections, Connection[] expiredDatasources, Connection[] expiringDatasources, HtmlDashboardListValue[] pamCheckouts, HtmlDashboardListValue[] pendingAccessRequests)
        {
            if (pamCheckouts is {Length: > 0})
            {
                yield return new HtmlDashboardListPanel(UIResources.gbPamCheckouts, false, pamCheckouts);
            }

            if (pendingAccessRequests is {Length: > 0})
                yield return new HtmlDashboardListPanel(UIResources.gbPendingAccessRequests, SecurityManager.IsAdministrator, pendingAccessRequests);

            if (ShowCheckouts)
            {
                // The second argument to IsCheckedOut is true for every connection; the list keeps
                // the connections' order.
                var checkouts = connections.Where(cad => ConnectionStateManager.IsCheckedOut(cad, true)).ToArray();
                if (checkouts.Length > 0)
                {
                    yield return new HtmlDashboardListPanel(UIResources.lblCheckouts, false, checkouts
                        .Select(cad => new HtmlDashboardListValue(cad.Name, string.Empty, cad.GroupMain, ProtocolHandlerManager.GenerateUri(cad), HtmlExportManager.GetImageFromConnection(cad))).ToArray());
                }
            }

            if (expiredDatasources is {Length: > 0})
            {
                // Shows at most the first 50 entries. For example, with 120 expired entries the
                // title gets the suffix from GetLimitString and only 50 rows are built.
                yield return new HtmlDashboardListPanel(UIResources.gbExpiredEntries + GetLimitString(expiredDatasources, 50), false, expiredDatasources.Take(50).Select(GetExpiredEntry).ToArray());
            }

            if (expiringDatasources is {Length: > 0})
            {
                // With NotificationExpiringDays at 30 and 70 expiring entries, the title reads as
                // the expiring label, then "(30" and the lowercase days label, then the limit
                // suffix; the list shows the first 50 entries.
                yield return new HtmlDashboardListPanel(string.Format("{0} ({1} {2}){3}", UIResources.gbExpiringEntries, BusinessManager.OptionService.NotificationExpiringDays, UIResources.lblDaysLowercase, GetLimitString(expiringDatasources, 50)), false, expiringDatasources.Take(50).Select(GetExpiringEntry).ToArray());
            }

            yield return new HtmlDashboardPieChartPanel(UIResources.gbTypes, null, GetTypesValue().ToArray());
            
            if (ActionManager.SupportPasswordAnalyzer)
                yield return new HtmlDashboardPieChartPanel(UIResources.gbPasswordAges, ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.PasswordAnalyzer, "passwordAges"),
                    GetPasswordAges(connections).ToArray());
        }

        /// <summary>
        /// Builds an expired-entry row from the name, an empty detail, the main group, the entry's
        /// URI and its icon.
        /// </summary>
        internal static HtmlDashboardListValue GetExpiredEntry(Connection connection)
        {
            return new HtmlDashboardListValue(connection.Name, string.Empty, connection.GroupMain, ProtocolHandlerManager.GenerateUri(connection), HtmlExportManager.GetImageFromConnection(connection));
        }

        internal static HtmlDashboardListValue GetExpiringEntry(Connection connection)
        {
            // Same row shape as GetExpiredEntry, but the second field holds the days left,
            // formatted as the count followed by the lowercase days label.
            return new HtmlDashboardListValue(connection.Name, string.Format("{0} {1}", ConnectionStatusManager.GetExpirationDays(connection), UIResources.lblDaysLowercase), connection.GroupMain, ProtocolHandlerManager.GenerateUri(connection), HtmlExportManager.GetImageFromConnection(connection));
        }
        #endregion

        #region Charts
        /// <summary>
        /// Yields one slice per entry type whose count is above zero. Each slice's fraction is its
        /// count divided by EntryCount plus GroupCount.
        /// </summary>
        private static IEnumerable<HtmlDashboardPieChartValue> GetTypesValue()
        {
            var stats = EngineCurrencyManager.CurrentUIEngine.Stats;

            // With no stats, or a total of zero, no slices are yielded, but GeneratePanelsPlanB
            // still adds the chart panel with an empty value array.
            if (stats == null)
                yield break;

            int total = stats.EntryCount + stats.GroupCount;
            // VPN and synchronizer entries are subtracted here because each gets its own slice
            // below; otherwise they would be counted twice.
            int sessionCount = stats.SessionCount - stats.VPNCount - stats.SynchronizerCount;
            int dataEntryCount = stats.DataEntryCount;
            int documentCount = stats.DocumentCount;
            int credentialCount = stats.CredentialCount;
            int groupCount = stats.GroupCount;
            int sessionToolCount = stats.SessionScriptToolCount;
            int contactCount = stats.ContactCount;
            int synchronizerCount = stats.SynchronizerCount;
            int vpnCount = stats.VPNCount;
            int subConnectionCount = stats.SubConnectionCount;

            // This guard also keeps TypeValue from dividing by zero.
            if (total == 0)
                yield break;

            // A local function that captures total. For example, with total 200 and 50 sessions,
            // the slice is labeled with the session name and "(50)" and has fraction 0.25.
            HtmlDashboardPieChartValue TypeValue(string name, int count, Palette.ImagePaletteType palette)
            {
                return new HtmlDashboardPieChartValue(string.Format("{0} ({1})", name, count), (float)count / total, ImagePaletteManager.GetColor(palette));
            }

            if (sessionCount > 0)
                yield return TypeValue(BusinessResources.ConnectionType_Session, sessionCount, Palette.ImagePaletteType.Cyan);

            if (dataEntryCount > 0)
                yield return TypeValue(BusinessResources.ConnectionType_DataEntry, dataEntryCount, Palette.ImagePaletteType.Purple);

            if (documentCount > 0)
                yield return TypeValue(BusinessResources.ConnectionType_Document, documentCount, Palette.ImagePaletteType.Indigo);

            if (groupCount > 0)
                yield return TypeValue(BusinessResources.ConnectionType_Group, groupCount, Palette.ImagePaletteType.Yellow);

            if (credentialCount > 0)
                yield return TypeValue(BusinessResources.ConnectionType_Credential, credentialCount, Palette.ImagePaletteType.Gold);

            if (sessionToolCount > 0)
                yield return TypeValue(BusinessResources.ConnectionType_SessionTool, sessionToolCount, Palette.ImagePaletteType.Teal);

            if (contactCount > 0)
                yield return TypeValue(BusinessResources.ConnectionType_Contact, contactCount, Palette.ImagePaletteType.Pink);

            if (synchronizerCount > 0)
                yield return TypeValue(BusinessResources.ConnectionType_Sync, synchronizerCount, Palette.ImagePaletteType.Gray);

            if (vpnCount > 0)
                yield return TypeValue(BusinessResources.ConnectionType_VPN, vpnCount, Palette.ImagePaletteType.Violet);

            if (subConnectionCount > 0)
                yield return TypeValue(UIResources.gbSubConnection, subConnectionCount, Palette.ImagePaletteType.Blue);
        }

        /// <summary>
        /// Buckets connections by how many days ago the first item in their password history was
        /// modified. Connections with no history, or with a blank date string on that item, are
        /// skipped.
        /// </summary>
        private static IEnumerable<HtmlDashboardPieChartValue> GetPasswordAges(Connection[] connections)
        {
            int[] ages = connections
                .Where(cad => cad.MetaInformation?.PasswordHistory?.Length > 0)
                .Where(cad => !string.IsNullOrWhiteSpace(cad.MetaInformation?.PasswordHistory[0].ModifiedDateTimeString))
                .Select(cad => (int)(DateTime.Now - cad.MetaInformation.PasswordHistory[0].ModifiedDateTime).TotalDays)
                .ToArray();

            int total = ages.Length;

            if (total == 0)
                yield break;

            // Each bucket's percentage uses integer division, so fractions are truncated.
            int lessThan3Months = ages.Count(days => days > 30 && days <= 90) * 100 / total;
            int lessThan6Months = ages.Count(days => days > 90 && days <= 180) * 100 / total;
            int lessThanOneYear = ages.Count(days => days > 180 && days <= 365) * 100 / total;
            int overAYear = ages.Count(days => days > 365) * 100 / total;
            // The under-30-days slice is whatever percentage remains, so it absorbs all the
            // truncation. For ages 10, 60 and 400, the 3-month and over-a-year buckets get 33
            // each, leaving 34. Ages of 30 days or less, including negative ones, land in this
            // slice too.
            int lessThan30Days = 100 - lessThan3Months - lessThan6Months - lessThanOneYear - overAYear;

            if (lessThan30Days > 0)
                yield return new HtmlDashboardPieChartValue(string.Format("{0} ({1}%)", UIResources.lblLessThan30Days, lessThan30Days), lessThan30Days / 100f, ImagePaletteManager.GetColor(Palette.ImagePaletteType.Green));

            // The label comes from a resource, and " ({1}%)" is appended to it. Any {0} in the
            // label receives the month count 3, and {1} receives the percentage.
            if (lessThan3Months > 0)
                yield return new HtmlDashboardPieChartValue(string.Format(UIResources.lblLessThanXMonths + " ({1}%)", 3, lessThan3Months), lessThan3Months / 100f, ImagePaletteManager.GetColor(Palette.ImagePaletteType.Blue));

            if (lessThan6Months > 0)
                yield return new HtmlDashboardPieChartValue(string.Format(UIResources.lblLessThanXMonths + " ({1}%)", 6, lessThan6Months), lessThan6Months / 100f, ImagePaletteManager.GetColor(Palette.ImagePaletteType.Inverted));

            if (lessThanOneYear > 0)
                yield return new HtmlDashboardPieChartValue(string.Format("{0} ({1}%)", UIResources.lblLessThanOneYear, lessThanOneYear), lessThanOneYear / 100f, ImagePaletteManager.GetColor(Palette.ImagePaletteType.Orange));

            if (overAYear > 0)
                yield return new HtmlDashboardPieChartValue(string.Format("{0} ({1}%)", UIResources.lblOverAYear, overAYear), overAYear / 100f, ImagePaletteManager.GetColor(Palette.ImagePaletteType.RedPink));
        }
        #endregion

        #region Warnings
        /// <summary>
        /// License warnings are collected first unless they are disabled in the options. Then data
        /// source warnings are added: one for an RDMS server reached over plain HTTP, and one for a
        /// SQLite file on a network drive.
        /// </summary>
        private static DashboardWarning[] GetWarnings()
        {
            var warnings = new List<DashboardWarning>();

            if (!OptionManager.Options.DisableLicensesWarnings)
            {
                // Distinct matters because several data source licenses can report the same type,
                // and without it one warning per license would be added.
                foreach (var type in GetAllLicenseTypes().Distinct())
                {
                    DashboardWarning warning = null;

                    switch (type)
                    {
                        case LicenseWarningType.LicenseExpired:
                        case LicenseWarningType.LicenseExpiring:
                            // Expired and expiring product licenses share one Id form, derived
                            // from a hash of the serial, so the Id changes whenever the serial
                            // changes.
                            warning = new DashboardWarning()
                            {
                                Id = $"license{Cryptography.Managed.HashPassword(Encoding.UTF8.GetBytes(RegistrationManager.Serial), 10000u)}",
                                Message = RegistrationManager.GetLicenseWarningMessage(type),
                                Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Register),
                                LinkMessage = UIResources.lblRegisterProduct
                            };
                            break;
                        case LicenseWarningType.DataSourceLicenseExpired:
                            // Data source license warnings are built only while online. The
                            // expiring case below follows the same rule.
                            if (!OfflineManager.IsOffline)
                            {
                                warning = new DashboardWarning()
                                {
                                    Id = "licenseSource",
                                    Message = RegistrationManager.GetLicenseWarningMessage(type),
                                    Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Licenses),
                                    LinkMessage = UIResources.lblShowLicenses
                                };
                            }

                            break;
                        case LicenseWarningType.DataSourceLicenseExpiring:
                            if (!OfflineManager.IsOffline)
                            {
                                warning = new DashboardWarning()
                                {
                                    Id = "licenseSourceSoon",
                                    Message = RegistrationManager.GetLicenseWarningMessage(type),
                                    Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Licenses),
                                    LinkMessage = UIResources.lblShowLicenses
                                };
                            }

                            break;
                    }

                    warnings.Add(warning);
                }
            }

            if (ConnectionManager.DataSource.DataSourceType == DataSourceType.RDMS)
            {
                // The type check is followed by a pattern match so that the RDMS-specific Server
                // property can be read.
                if (ConnectionManager.DataSource is RDMSConnectionDataSource rdms)
                {
                    if (rdms.Server.StartsWith("http://"))
                    {
                        warnings.Add(new DashboardWarning()
                        {
                            Id = $"insecureHttp{rdms.ID}",
                            Message = MsgResources.HttpConnectionsAreInsecureConsiderConfiguringTls,
                            LinkMessage = UIResources.lblLearnMore,
                            Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.WebDoc, "https://help.example/kb/securing-server?" + TrackingManager.CampaignRDMS)
                        });
                    }
                }
            }

            if (ConnectionManager.DataSource.DataSourceType == DataSourceType.SQLite)
            {
                if (ConnectionManager.DataSource is SQLiteConnectionDataSource sqlite)
                {
                    // The check uses the expanded database path.
                    if (Business.SQLiteHelper.IsNetworkDrive(sqlite.DatabasePathExpanded))
                    {
                        warnings.Add(new DashboardWarning()
                        {
                            Id = $"{nameof(MsgResources.UsingSQLiteOverANetworkDriveIsNotRecommended)}{sqlite.ID}",
                            Message = MsgResources.UsingSQLiteOverANetworkDriveIsNotRecommended
                        });
                    }
                }
            }

            return warnings.ToArray();
        }

        /// <summary>
        /// Yields product license states first, but only when the serial yields a license. After
        /// that, for users with the data source license right, it yields the states of each data
        /// source license, which can include duplicates.
        /// </summary>
        private static IEnumerable<LicenseWarningType> GetAllLicenseTypes()
        {
            //product
            var license = LicoriceLicense.Create(RegistrationManager.Serial);

            if (license != null)
            {
                if (license.IsExpired())
                    yield return LicenseWarningType.LicenseExpired;

                if (license.IsExpiringSoon())
                    yield return LicenseWarningType.LicenseExpiring;
            }

            // Users without this right never get data source license warnings, and the licenses
            // are not queried for them.
            if (SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ActionDataSourceLicense))
            {
                var licenses = SecurityManager.DefaultManager.GetLicenses();

                foreach (var datasourceLicense in licenses)
                {
                    if (datasourceLicense.IsExpired)
                        yield return LicenseWarningType.DataSourceLicenseExpired;

                    if (datasourceLicense.ExpiringSoon)
                        yield return LicenseWarningType.DataSourceLicenseExpiring;
                }
            }

        }
        #endregion

        #region List
        /// <summary>
        /// Builds one row per pending request, newest first. Each row carries approve and deny
        /// icons and URIs that embed the request ID. It returns an empty array when the data source
        /// does not support access requests.
        /// </summary>
        private static HtmlDashboardListValue[] GetPendingAccessRequests()
        {
            var checkOuts = new List<HtmlDashboardListValue>();

            if (ConnectionManager.DataSource.IsAccessRequestSupported)
            {
                // This refreshes the shared field on every dashboard build that fetches requests.
                AccessRequests = TemporaryAccessManager.GetAccessRequests(true);

                if (AccessRequests == null)
                {
                    return new HtmlDashboardListValue[0];
                }

                foreach (var accessRequest in AccessRequests.Where(c => c.Status == AccessRequestStatus.Pending).OrderByDescending(c => c.RequestedDate))
                {
                    string detail;
                    // The detail always starts with the requested duration. It then ends with a
                    // waiting message for the current user's own requests, or with the requester's
                    // name for anyone else's.
                    if (TemporaryAccessManager.IsRequestedByCurrentUser(accessRequest))
                    {
                        detail = string.Format(UIResources.lblAccessDurationX, accessRequest.RequestedDurationDisplay) + " - " + UIResources.lblWaitingProcess;
                    }
                    else
                    {
                        detail = string.Format(UIResources.lblAccessDurationX, accessRequest.RequestedDurationDisplay) + " - " + string.Format(UIResources.lblRequestedByX, accessRequest.RequestedLoggedUserName);
                    }

                    // The title joins the localized action text with the result of looking up the
                    // connection by ID.
                    checkOuts.Add(new HtmlDashboardListValue(
                        LocalizationManager.GetEnumText(accessRequest.RequestedAction)  + " - " + EngineCurrencyManager.DataSourceEngine.FindConnection(accessRequest.ConnectionID),
                        string.Empty, 
                        detail, 
                        null,
                        ImageResources.GetSvgRaw(SvgNames.TemporaryAccess, Palette.ImagePaletteType.Inverted), 
                        approveImage: ImageResources.GetSvgRaw(SvgNames.Accept, Palette.ImagePaletteType.Blue), 
                        denyImage: ImageResources.GetSvgRaw(SvgNames.Delete, Palette.ImagePaletteType.RedPink),
                        approveUrl: ProtocolHandlerManager.GenerateAccessRequestUri(ProtocolHandlerAction.AccessRequestApprove, accessRequest.ID), 
                        denyUrl: ProtocolHandlerManager.GenerateAccessRequestUri(ProtocolHandlerAction.AccessRequestReject, accessRequest.ID)));
                }
            }

            return checkOuts.ToArray();
        }

        /// <summary>
        /// Builds rows only for an RDMS data source; any other source yields an empty array. Active
        /// checkouts link with the PamCheckout action and a blue check-out icon. Pending ones link
        /// with the PamCheckin action and a check-in icon. Checkouts with any other status are
        /// dropped.
        /// </summary>
        private static HtmlDashboardListValue[] GetPamCheckouts()
        {
            var checkOuts = new List<HtmlDashboardListValue>();

            if (ConnectionManager.DataSource is RDMSConnectionDataSource rdms)
            {
                // This refreshes the shared PamCheckouts field on every fetch.
                PamCheckouts = rdms.GetActivePendingPamCheckouts();

                if (PamCheckouts == null)
                {
                    return new HtmlDashboardListValue[0];
                }

                foreach (PamCheckout pamCheckOut in PamCheckouts)
                {
                    HtmlDashboardListValue checkin = null;

                    switch (pamCheckOut.Status)
                    {
                        case PamCheckoutStatus.Active:
                            checkin = new HtmlDashboardListValue(string.Format(UIResources.lblPrivilegedAccountX, pamCheckOut.CredentialName), string.Empty, string.Format(UIResources.lblRequestedByX, pamCheckOut.UserName), ProtocolHandlerManager.GeneratePamCheckoutUri(pamCheckOut, ProtocolHandlerAction.PamCheckout), ImageResources.GetSvgRaw(SvgNames.CheckOut, Palette.ImagePaletteType.Blue));
                            break;
                        case PamCheckoutStatus.Pending:
                            checkin = new HtmlDashboardListValue(string.Format(UIResources.lblPrivilegedAccountX, pamCheckOut.CredentialName), string.Empty, string.Format(UIResources.lblRequestedByX, pamCheckOut.UserName), ProtocolHandlerManager.GeneratePamCheckoutUri(pamCheckOut, ProtocolHandlerAction.PamCheckin), ImageResources.GetSvgRaw(SvgNames.CheckIn, Palette.ImagePaletteType.RedPink));
                            break;
                    }

                    if (checkin != null)
                    {
                        checkOuts.Add(checkin);
                    }
                }
            }

            return checkOuts.ToArray();
        }
        #endregion

        /// <summary>
        /// Returns a suffix only when the array exceeds maxCount. For example, 120 entries with a
        /// limit of 50 give " - " followed by XofY formatted with 50 and 120. Fifty or fewer
        /// entries, or a null or empty array, give an empty string.
        /// </summary>
        private static string GetLimitString(Connection[] arr, int maxCount)
        {
            if (ArrayUtils.IsNullOrEmpty(arr))
                return string.Empty;

            int count = arr.Length;

            if (count > maxCount)
            {
                return " - " + string.Format(MsgResources.XofY, maxCount, count);
            }

            return string.Empty;
        }
    }
}
