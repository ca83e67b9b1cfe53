/*
 * Builds the HTML for the root dashboard of whichever vault is current. GenerateHtml collects the
 * entries, their expired and expiring subsets, and, when the data source is online, PAM checkouts,
 * access requests and dated tasks. Private builders turn these into warning banners, count cards,
 * entry list cards and pie charts. The results are assembled into one DashboardModel, which a
 * freshly created Handlebars instance renders with the theme's CSS. The builders keep no state of
 * their own and read static managers each time they run, so every result reflects the vault and
 * data source that are current when GenerateHtml is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Licenses;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Server.Pam.Dto;
using Daldevel.Utils;
using HandlebarsDotNet;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class RootDashboardOverviewManager
{
    /// <summary>
    /// Read afresh on every access. GenerateInfoCards uses it to decide whether to emit the
    /// checked-out counter, and GenerateEntriesCards uses it to decide whether to build the
    /// checked-out list. Both are false whenever the private vault is current.
    /// </summary>
    private static bool IsCheckoutSupported => !PrivateConnectionManager.IsCurrent && ConnectionStateManager.IsCheckoutSupported;

    /// <summary>
    /// The root dashboard of the current vault (or of the private vault): its counters, entry cards,
    /// charts and warnings, rendered through the dashboard template as the administration dashboard
    /// is. Checkouts, access requests and tasks are asked of the data source only when it is ready
    /// and online (checkouts only when the caller asks for them); the private vault has none.
    /// </summary>
    public static string GenerateHtml(bool getPamCheckOuts = false)
    {
        var isPrivateVault = PrivateConnectionManager.IsCurrent;
        // A null connection list becomes an empty array, so every later Where and Length call
        // works on zero entries instead of failing on null.
        var connections = (isPrivateVault ? PrivateConnectionManager.Connections : ConnectionManager.Connections) ?? Array.Empty<Connection>();
        var dataSource = ConnectionManager.DataSource;
        // The property pattern fails for a null data source. Because of short-circuit evaluation,
        // online being true also guarantees that dataSource is non-null for the later member
        // accesses that are guarded by it.
        var online = !isPrivateVault && dataSource is { IsReady: true, IsOffline: false };

        // Entries excluded from notifications are left out of both lists.
        var expiredConnections = connections.Where(c => !c.ExcludeFromNotifications && ConnectionStatusManager.IsExpiredAny(c)).ToArray();
        var expiringConnections = connections.Where(c => !c.ExcludeFromNotifications && ConnectionStatusManager.IsExpiringAny(c)).ToArray();

        // The type pattern both tests and narrows. A data source of any other type yields no
        // checkouts even when online, and a null result from the call is replaced by an empty
        // array so that Length is always safe.
        var pamCheckouts = getPamCheckOuts && online && dataSource is RDMSConnectionDataSource rdms
            ? rdms.GetActivePendingPamCheckouts() ?? Array.Empty<PamCheckout>()
            : Array.Empty<PamCheckout>();
        // dataSource is dereferenced only after online is true, which rules out null. The same
        // null-to-empty substitution as for checkouts keeps the count passed to the info cards at
        // zero rather than failing.
        var accessRequests = online && dataSource.IsAccessRequestSupported
            ? TemporaryAccessManager.GetAccessRequests(true) ?? Array.Empty<Business.Entities.AccessRequestEntity>()
            : Array.Empty<Business.Entities.AccessRequestEntity>();

        // Active tasks with a due date: due today or later is upcoming, before today overdue.
        var todos = online ? TodoManager.GetTodos(new TodoFilter { Active = true }).Where(t => t.DueDate != null).ToArray() : Array.Empty<Business.Entities.TodoEntity>();
        // Only upcoming tasks are kept as a list, because they are the only tasks that get an
        // entry card.
        var upcomingTodos = todos.Where(t => TodoManager.GetExpirationDays(t) >= 0).ToArray();
        // Overdue tasks are needed only as a count, so the value is derived by subtraction. For
        // example, 7 dated active tasks with 5 upcoming gives 2 overdue.
        var overdueTodos = todos.Length - upcomingTodos.Length;

        // The private vault uses a fixed resource label. Otherwise the repository name is used,
        // and when it is null or empty the heading below falls back to the plain dashboard label
        // with no separator.
        var title = isPrivateVault ? UIResources.mnuPrivateVault : RepositoryManager.RepositoryName;

        // Every builder result is materialised with ToArray here, so their lazy iterators run now,
        // before the culture switch below. Any formatting inside the builders therefore uses the
        // user's culture; only the template rendering runs under the invariant culture.
        var dashboard = new DashboardModel()
        {
            DashboardTitle = string.IsNullOrEmpty(title) ? UIResources.gbDashboard : UIResources.gbDashboard + " - " + title,
            RefreshDashboard = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Refresh),
            RefreshSVGData = ImageResources.GetSvgRaw(SvgNames.Refresh),
            SaveAs = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.SaveAs),
            SaveAsSVGData = ImageResources.GetSvgRaw(SvgNames.Save),
            DashboardWarnings = GenerateDashboardWarnings(),
            InfoCards = GenerateInfoCards(expiringConnections, expiredConnections, pamCheckouts.Length, accessRequests.Length, upcomingTodos.Length, overdueTodos).ToArray(),
            EntriesCards = GenerateEntriesCards(connections, expiringConnections, expiredConnections, pamCheckouts, accessRequests, upcomingTodos).ToArray(),
            PieChartCards = GeneratePieCards(connections).ToArray(),
        };

        // Only the black theme has its own embedded stylesheet; every other theme value falls back
        // to the default stylesheet.
        var cssText = HtmlAssetManager.GetAssetHtmlCss(ThemeManager.Theme == WindowsUITheme.Black
            ? "Daldevel.RemoteDesktopManager.Resources.CSS.black.dashboard.min.css"
            : "Daldevel.RemoteDesktopManager.Resources.CSS.dashboard.min.css");

        // Rendered under the invariant culture, as the administration dashboard is.
        var previousCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // The previous culture is captured first so that it can be put back once the HTML string
        // exists.
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

        // A new Handlebars environment is created per call, so the CSS and helpers registered
        // below stay on this instance. Registration happens before Compile, so the compiled
        // template can resolve the CSS and helpers.
        var handlebars = Handlebars.Create();
        HtmlAssetManager.RegisterExternalCss(handlebars, "cssText", cssText);
        HandlebarsHelper.RegisterHelpers(handlebars);
        // The template text is read from an embedded resource and compiled on every call; nothing
        // is cached between dashboard refreshes.
        var template = handlebars.Compile(ReportManager.GetResourceContent("Daldevel.RemoteDesktopManager.Resources.Reports.Dashboard.hbs"));
        var html = template(dashboard);

        // The culture is restored after rendering, so the caller's thread continues with the
        // culture it had before.
        System.Threading.Thread.CurrentThread.CurrentCulture = previousCulture;

        return html;
    }

    /// <summary>
    /// Builds one item per pending access request. The item title is the localized requested action
    /// followed by the entry found by connection ID; if no entry is found, string concatenation
    /// with null leaves only the action text and the dash.
    /// </summary>
    private static DashboardEntryCard GenerateAccessRequestsCard(Business.Entities.AccessRequestEntity[] accessRequests)
    {
        var items = new List<DashboardEntryItem>();

        foreach (var access in accessRequests)
        {
            // The requester decides both the detail text and the buttons. Your own requests show a
            // waiting note and no buttons; requests from others show who asked and offer approve
            // and cancel actions.
            var isRequestedByUser = TemporaryAccessManager.IsRequestedByCurrentUser(access);
            var details = isRequestedByUser
                ? string.Format(UIResources.lblAccessDurationX, access.RequestedDurationDisplay) + " | " + UIResources.lblWaitingProcess
                : string.Format(UIResources.lblAccessDurationX, access.RequestedDurationDisplay) + " | " + string.Format(UIResources.lblRequestedByX, access.RequestedLoggedUserName);
            
            // Both action URIs carry the request ID, so the protocol handler can act on that
            // specific request.
            items.Add(new DashboardEntryItem()
            {
                Title = LocalizationManager.GetEnumText(access.RequestedAction) + " - " + EngineCurrencyManager.DataSourceEngine.FindConnection(access.ConnectionID),
                Details = details,
                SVGData = ImageResources.GetSvgRaw(SvgNames.TemporaryAccess, ImagePaletteType.FolderPerConnectionTypeNoAlpha),
                ActionButtons = isRequestedByUser ? Array.Empty<ActionButton>() : new ActionButton[]
                {
                    new ActionButton()
                    {
                        SVGData = ImageResources.GetSvgRaw(SvgNames.Accept, ImagePaletteType.SubConnection),
                        Url = ProtocolHandlerManager.GenerateAccessRequestUri(ProtocolHandlerAction.AccessRequestApprove, access.ID),
                    },
                    new ActionButton()
                    {
                        SVGData = ImageResources.GetSvgRaw(SvgNames.Delete, ImagePaletteType.External),
                        Url = ProtocolHandlerManager.GenerateAccessRequestUri(ProtocolHandlerAction.AccessRequestCancel, access.ID),

                    }
                }
            });
        }

        return new DashboardEntryCard()
        {
            Title = UIResources.gbPendingAccessRequests,
            Items = items.ToArray(),
        };
    }

    /// <summary>
    /// Collects the banners shown at the top of the dashboard in a fixed order: license warnings
    /// unless disabled in options, then the plain-HTTP server warning, the SQLite-on-network-drive
    /// warning, and finally the legacy security warning for administrators. Each Dismiss button is
    /// given the same ID as its banner, so an ID must stay stable across renders for a dismissal to
    /// keep matching it.
    /// </summary>
    private static DashboardWarning[] GenerateDashboardWarnings()
    {
        var list = new List<DashboardWarning>();

        if (!OptionManager.Options.DisableLicensesWarnings)
        {
            // GetLicenseWarnings can yield the same type once per license. Distinct collapses
            // these, so for example three expired data source licenses still produce a single
            // banner.
            foreach (var licenseWarning in GetLicenseWarnings().Distinct())
            {
                DashboardWarning? dashboardWarning = null;
                string warningId;
                switch (licenseWarning)
                {
                    case LicenseWarningType.LicenseExpired:
                    case LicenseWarningType.LicenseExpiringSoon:
                        // The ID suffix is computed by passing the UTF-8 bytes of the serial
                        // through HashPassword, so the serial text itself does not appear in the
                        // page. A different serial produces a different ID, so a dismissal
                        // recorded for the old serial does not match the new one.
                        warningId = $"{"LicensesWarning"}-{Managed.HashPassword(Encoding.UTF8.GetBytes(RegistrationManager.Serial), 10000)}";
                        dashboardWarning = new()
                        {
                            Id = warningId,
                            Message = RegistrationManager.GetLicenseWarningMessage(licenseWarning),
                            ActionButtons = new[]
                            {
                                new ActionButton() { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Registration), LinkMessage = UIResources.lblRegisterProduct },
                                new ActionButton() { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Dismiss, warningId), LinkMessage = UIResources.lblDontShowThisMessageAgain },
                            },
                        };
                        break;
                    case LicenseWarningType.DataSourceSecurityGuardLicenseExpiringSoon:
                        // Data source license banners are built only while the application is not
                        // offline. In this case the registration button opens the licenses view
                        // instead of product registration.
                        if (!OfflineManager.IsOffline)
                        {
                            // This is a fixed ID shared by every data source expiring-soon
                            // warning, so one dismissal hides the banner regardless of how many
                            // licenses are expiring.
                            warningId = "LicensesExpiring-EEC64947-AF55-43EA-959B-7E7E132A5C5E";
                            dashboardWarning = new()
                            {
                                Id = warningId,
                                Message = RegistrationManager.GetLicenseWarningMessage(licenseWarning),
                                ActionButtons = new[]
                                {
                                    new ActionButton() { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Licenses), LinkMessage = UIResources.lblShowLicenses },
                                    new ActionButton() { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Dismiss, warningId), LinkMessage = UIResources.lblDontShowThisMessageAgain },
                                },
                            };
                        }
                        break;
                    case LicenseWarningType.DataSourceSecurityGuardLicenseExpired:
                        if (!OfflineManager.IsOffline)
                        {
                            // This is a separate fixed ID for expired data source licenses, so
                            // dismissing the expiring banner does not hide this one, and vice
                            // versa.
                            warningId = "LicensesExpired-69EB2FF2-F983-4543-9E5B-6CBD7B4513BC";
                            dashboardWarning = new()
                            {
                                Id = warningId,
                                Message = RegistrationManager.GetLicenseWarningMessage(licenseWarning),
                                ActionButtons = new[]
                                {
                                    new ActionButton() { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Licenses), LinkMessage = UIResources.lblShowLicenses },
                                    new ActionButton() { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Dismiss, warningId), LinkMessage = UIResources.lblDontShowThisMessageAgain },
                                },
                            };
                        }

                        break;
                }

                list.Add(dashboardWarning!);
            }
        }

        // The type check happens before the cast; the as-cast below still yields null when the
        // object is of a different class, and the null-conditional operator guards both that case
        // and a null Server value.
        if (ConnectionManager.DataSource.DataSourceType == DataSourceType.RDM_HTTP_JSON)
        {
            var rdmsConnectionDataSource = ConnectionManager.DataSource as RDMSConnectionDataSource;
            // StartsWith with a plain string argument is case-sensitive, so only a server address
            // beginning with the lowercase prefix triggers the warning.
            if (rdmsConnectionDataSource?.Server != null && rdmsConnectionDataSource.Server.StartsWith("http://"))
            {
                list.Add(new()
                {
                    Id = $"{"HttpWarning"}-{rdmsConnectionDataSource.ID}",
                    Message = MsgResources.HttpConnectionsAreInsecureConsiderConfiguringTls,
                    ActionButtons = new[]
                    {
                        new ActionButton()
                        {
                            Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.WebLink, "https://api.daldevel.net/redirection/67e15cc2-0f73-4766-97e3-1447d1c28434;" + TrackingManager.CampaignRDMS),
                            LinkMessage = UIResources.lblLearnMore
                        },
                        new ActionButton()
                        {
                            Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Dismiss, $"{"HttpWarning"}-{rdmsConnectionDataSource.ID}"),
                            LinkMessage = UIResources.lblDontShowThisMessageAgain
                        }
                    }
                });
            }
        }

        if (ConnectionManager.DataSource.DataSourceType == DataSourceType.SQLite)
        {
            // Path.GetFullPath resolves a relative, expanded database path against the current
            // directory before the network-drive test. The warning is raised only when that test
            // reports a network location.
            if (ConnectionManager.DataSource is SQLiteConnectionDataSource sqLiteConnectionDataSource &&
                SQLiteHelper.IsNetworkDrive(Path.GetFullPath(sqLiteConnectionDataSource.DatabasePathExpanded)))
            {
                // This banner has no action buttons, so it offers no dismiss link and appears on
                // every render while the condition holds.
                list.Add(new()
                {
                    Id = $"{"NetworkDriveWarning"}-{sqLiteConnectionDataSource.ID}",
                    Message = MsgResources.UsingSQLiteOverANetworkDriveIsNotRecommended
                });
            }
        }

        var connectionDataSource = ConnectionManager.DataSource;

        // All three conditions must hold: the user is an administrator, the data source supports
        // both security and security groups, and the data source settings still select legacy
        // security.
        if (SecurityManager.IsAdministrator &&
            connectionDataSource.Security is { IsSupported: true, IsSecurityGroupSupported: true } && ConnectionManager.DataSourceSettings.UseLegacySecurity)
        {
            // The key includes the data source ID, and the Dismiss action below rebuilds the same
            // string, so the dismissal applies per data source.
            list.Add(new()
            {
                Id = $"{"LegacySecurity"}-{connectionDataSource.ID}",
                Message = MsgResources.LegacySecurityRemovedSoon,
                ActionButtons = new ActionButton[]
                {
                    new()
                    {
                        Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.OpenPreferencesRootSecurity),
                        LinkMessage = UIResources.butConfigure
                    },
                    new()
                    {
                        Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Dismiss, $"{"LegacySecurity"}-{connectionDataSource.ID}"),
                        LinkMessage = UIResources.lblDontShowThisMessageAgain
                    }
                }
            });
        }

        return list.ToArray();
    }

    /// <summary>
    /// The order of the yield statements fixes the order of the cards on the page: PAM checkouts,
    /// access requests, upcoming tasks, checked-out entries, expired entries, then expiring
    /// entries. Cards with nothing to show are skipped, and the last three also require
    /// RegistrationManager.IsReady.
    /// </summary>
    private static IEnumerable<DashboardEntryCard> GenerateEntriesCards(Connection[]? connections, Connection[]? expiringConnections, Connection[]? expiredConnections,
        PamCheckout[]? pamCheckouts, Business.Entities.AccessRequestEntity[]? accessRequests, Business.Entities.TodoEntity[]? upcomingTodos)
    {
        if (pamCheckouts is not null && pamCheckouts.Any())
        {
            yield return GeneratePamCheckOutCard(pamCheckouts);
        }

        if (accessRequests is not null && accessRequests.Any())
        {
            yield return GenerateAccessRequestsCard(accessRequests);
        }

        if (upcomingTodos is not null && upcomingTodos.Any())
        {
            yield return GenerateUpcomingTodoCard(upcomingTodos);
        }

        if (IsCheckoutSupported && RegistrationManager.IsReady())
        {
            // Reached only when checkout is supported. The card is emitted only when at least one
            // entry is reported as checked out.
            var checkedOutConnections = connections.Where(c => ConnectionStateManager.IsCheckedOut(c, true)).ToArray();

            if (checkedOutConnections.Length > 0)
            {
                yield return new DashboardEntryCard()
                {
                    Title = UIResources.lblCheckouts,
                    Items = checkedOutConnections.Select(x => new DashboardEntryItem()
                    {
                        Title = x.Name,
                        Details = x.GroupMain,
                        Url = ProtocolHandlerManager.GenerateUri(x, ProtocolHandlerAction.OpenConnection),
                        ImageData = HtmlExportManager.GetImageFromConnection(x),
                    }).ToArray()
                };
            }
        }

        if (expiredConnections is { Length: > 0 } && RegistrationManager.IsReady())
        {
            yield return new DashboardEntryCard()
            {
                Title = UIResources.gbExpiredEntries + GetXOfY(expiredConnections, 50),
                Items = expiredConnections.Take(50).Select(x => new DashboardEntryItem()
                {
                    Title = x.Name,
                    Details = x.GroupMain,
                    Url = ProtocolHandlerManager.GenerateUri(x, ProtocolHandlerAction.OpenConnection),
                    ImageData = HtmlExportManager.GetImageFromConnection(x),
                }).ToArray()
            };
        }

        if (expiringConnections is { Length: > 0 } && RegistrationManager.IsReady())
        {
            yield return new DashboardEntryCard()
            {
                Title = UIResources.gbExpiringEntries + " - " + BusinessManager.OptionService.NotificationExpiringDays + " " + UIResources.lblDaysLowercase + GetXOfY(expiringConnections, 50),
                Items = expiringConnections.Take(50).Select(x => new DashboardEntryItem()
                {
                    Title = x.Name,
                    Value = ConnectionStatusManager.GetExpirationDays(x) + " " + UIResources.lblDaysLowercase,
                    Details = x.GroupMain,
                    Url = ProtocolHandlerManager.GenerateUri(x, ProtocolHandlerAction.OpenConnection),
                    ImageData = HtmlExportManager.GetImageFromConnection(x),
                }).ToArray()
            };
        }
    }

    /// <summary>
    /// Produces the entry-type sectors as percentages of the entry count plus the group count. For
    /// example, 80 entries, 20 groups and 30 sessions give a denominator of 100, so sessions are
    /// drawn at 30 percent. With no stats or a zero denominator, no sectors are yielded.
    /// </summary>
    private static IEnumerable<DashboardPieChartCard.PieSector> GenerateEntryTypePieChartValues()
    {
        ConnectionEngineStats? stats = EngineCurrencyManager.CurrentUIEngine.Stats;
        if (stats is null)
            yield break;

        var entryCount = stats.EntryCount + stats.GroupCount;

        // The VPN and synchronizer counts are subtracted here because each of them gets a sector
        // of its own further down.
        var sessionCount = stats.SessionCount - stats.VPNCount - stats.SynchronizerCount;
        var dataEntryCount = stats.DataEntryCount;
        var documentCount = stats.DocumentCount;
        var credentialCount = stats.CredentialCount;
        var groupCount = stats.GroupCount;
        var sessionScriptToolCount = stats.SessionScriptToolCount;
        var contactCount = stats.ContactCount;
        var synchronizerCount = stats.SynchronizerCount;
        var vpnCount = stats.VPNCount;
        var subConnectionCount = stats.SubConnectionCount;

        // Checked before any division; with a zero denominator, float division would produce NaN
        // or infinity percentages.
        if (entryCount == 0)
            yield break;

        // Each type appears only when its count is positive. Percent is left as an unrounded
        // float, while the label shows the raw count in parentheses.
        if (sessionCount > 0)
            yield return new()
            {
                Text = $"{BusinessResources.ConnectionType_Session} ({sessionCount})",
                Percent = sessionCount / (float)entryCount * 100,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Session),
            };

        if (dataEntryCount > 0)
            yield return new()
            {
                Text = $"{BusinessResources.ConnectionType_DataEntry} ({dataEntryCount})",
                Percent = dataEntryCount / (float)entryCount * 100,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.DataEntry),
            };

        if (documentCount > 0)
            yield return new()
            {
                Text = $"{BusinessResources.ConnectionType_Document} ({documentCount})",
                Percent = documentCount / (float)entryCount * 100,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Document),
            };

        if (groupCount > 0)
            yield return new()
            {
                Text = $"{BusinessResources.ConnectionType_Group} ({groupCount})",
                Percent = groupCount / (float)entryCount * 100,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Group),
            };

        if (credentialCount > 0)
            yield return new()
            {
                Text = $"{BusinessResources.ConnectionType_Credential} ({credentialCount})",
                Percent = credentialCount / (float)entryCount * 100,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Credential),
            };

        if (sessionScriptToolCount > 0)
            yield return new()
            {
                Text = $"{BusinessResources.ConnectionType_SessionTool} ({sessionScriptToolCount})",
                Percent = sessionScriptToolCount / (float)entryCount * 100,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Script),
            };

        if (contactCount > 0)
            yield return new()
            {
                Text = $"{BusinessResources.ConnectionType_Contact} ({contactCount})",
                Percent = contactCount / (float)entryCount * 100,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Contact),
            };

        if (synchronizerCount > 0)
            yield return new()
            {
                Text = $"{BusinessResources.ConnectionType_Sync} ({synchronizerCount})",
                Percent = synchronizerCount / (float)entryCount * 100,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Sync),
            };

        if (vpnCount > 0)
            yield return new()
            {
                Text = $"{BusinessResources.ConnectionType_VPN} ({vpnCount})",
                Percent = vpnCount / (float)entryCount * 100,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.VPN),
            };

        if (subConnectionCount > 0)
            yield return new()
            {
                Text = $"{UIResources.gbSubConnection} ({subConnectionCount})",
                Percent = subConnectionCount / (float)entryCount * 100,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.SubConnection),
            };
    }

    /// <summary>
    /// Yields the counter cards in display order. The vault card appears only outside the private
    /// vault and only when repositories are supported; the entries card always appears; the
    /// certificates card appears outside the private vault. The PAM, access request and task cards
    /// appear only for nonzero counts, the checked-out card appears when checkout is supported, and
    /// the expired and expiring cards always appear.
    /// </summary>
    private static IEnumerable<DashboardInfoCard> GenerateInfoCards(Connection[]? expiringConnections, Connection[]? expiredConnections, int pamCheckOutsCount, 
        int accessRequestsCount, int upcomingTasksCount, int overdueTasksCount)
    {
        var isPrivateVault = PrivateConnectionManager.IsCurrent;
        // Reported as at least 1, even when the repository list is empty.
        var vaultCount = Math.Max(RepositoryManager.Repositories.Length, 1);
        var expiringConnectionsCount = expiringConnections.Length;
        var expiredConnectionsCount = expiredConnections.Length;
        // This is the neutral color for cards with nothing to flag; cards with something to flag
        // switch to green, orange or red below.
        var defaultColor = ImagePaletteManager.ToHexColor(Color.FromArgb(31, 133, 235));

        if (!isPrivateVault && RepositoryManager.IsSupported())
        {
            yield return new()
            {
                Title = UIResources.lblVaults,
                SVGData = ImageResources.GetSvgRaw(SvgNames.Vault, defaultColor),
                Color = defaultColor,
                Count = vaultCount,
                Hyperlink = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.ActiveVaults)
            };
        }

        yield return new()
        {
            Title = UIResources.lblEntries,
            SVGData = ImageResources.GetSvgRaw(SvgNames.Root, defaultColor),
            Color = defaultColor,
            Count = isPrivateVault ? PrivateConnectionManager.Engine.Stats.EntryCount : EngineCurrencyManager.CurrentUIEngine.Stats.EntryCount
        };

        if (!isPrivateVault)
        {
            yield return new()
            {
                Title = UIResources.gbCertificates,
                SVGData = ImageResources.GetSvgRaw(SvgNames.Certificates, defaultColor),
                Color = defaultColor,
                Count = EngineCurrencyManager.CurrentUIEngine.Stats.CertificateCount
            };
        }

        // The count comes from GenerateHtml, where it stays at zero unless checkouts were
        // requested and the data source is an online RDMS data source.
        if (pamCheckOutsCount > 0)
        {
            yield return new()
            {
                Title = UIResources.gbPamCheckouts,
                SVGData = ImageResources.GetSvgRaw(SvgNames.PrivilegedAccount, defaultColor),
                Color = defaultColor,
                Count = pamCheckOutsCount
            };
        }

        if (accessRequestsCount > 0)
        {
            yield return new()
            {
                Title = UIResources.gbPendingAccessRequests,
                SVGData = ImageResources.GetSvgRaw(SvgNames.TemporaryAccess, defaultColor),
                Color = ImagePaletteManager.ToHexColor(ThemeManager.ColorGreen),
                Count = accessRequestsCount,
                Hyperlink = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AccessRequests),
            };
        }
        
        if (upcomingTasksCount > 0)
        {
            yield return new()
            {
                Title = UIResources.gbUpcomingTasks,
                SVGData = ImageResources.GetSvgRaw(SvgNames.Todo, ImagePaletteManager.ToHexColor(ThemeManager.ColorOrange)),
                Color = ImagePaletteManager.ToHexColor(ThemeManager.ColorOrange),
                Count = upcomingTasksCount,
                Hyperlink = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.WindowTasksComingUp),
            };
        }

        if (overdueTasksCount > 0)
        {
            yield return new()
            {
                Title = UIResources.gbOverdueTasks,
                SVGData = ImageResources.GetSvgRaw(SvgNames.Todo, ImagePaletteManager.ToHexColor(ThemeManager.ColorRed)),
                Color = ImagePaletteManager.ToHexColor(ThemeManager.ColorRed),
                Count = overdueTasksCount,
                Hyperlink = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.WindowTaskOverdue),
            };
        }

        if (IsCheckoutSupported)
        {
            var checkoutCount = ConnectionStateManager.CheckoutCount;
            // The card turns green as soon as at least one entry is checked out, and stays the
            // default color at zero.
            var color = checkoutCount > 0 ? ImagePaletteManager.ToHexColor(ThemeManager.ColorGreen) : defaultColor;

            yield return new()
            {
                Title = UIResources.lblCheckedOut,
                SVGData = ImageResources.GetSvgRaw(SvgNames.CheckOut, color),
                Color = color,
                Count = checkoutCount
            };
        }

        // The expired and expiring cards are always shown, even at zero. They switch to red and
        // orange respectively only when their count is positive, and the icon color follows the
        // card color.
        yield return new()
        {
            Title = UIResources.gbExpiredEntries,
            SVGData = ImageResources.GetSvgRaw(SvgNames.Expired, expiredConnectionsCount > 0
                ? ImagePaletteManager.ToHexColor(ThemeManager.ColorRed)
                : defaultColor),
            Color = expiredConnectionsCount > 0
                ? ImagePaletteManager.ToHexColor(ThemeManager.ColorRed)
                : defaultColor,
            Count = expiredConnectionsCount
        };

        yield return new()
        {
            Title = UIResources.gbExpiringEntries,
            SVGData = ImageResources.GetSvgRaw(SvgNames.Expiring, expiringConnectionsCount > 0
                ? ImagePaletteManager.ToHexColor(ThemeManager.ColorOrange)
                : defaultColor),
            Color = expiringConnectionsCount > 0
                ? ImagePaletteManager.ToHexColor(ThemeManager.ColorOrange)
                : defaultColor,
            Count = expiringConnectionsCount
        };
    }

    /// <summary>
    /// Builds the PAM card from checkouts that the current user can act on. Pending requests the
    /// user may approve get an approve link, and active checkouts the user may force back in get a
    /// check-in link. Every other checkout, and any checkout without resolved permissions, is
    /// dropped, so the card can have no items even though it is only built for a non-empty array.
    /// </summary>
    private static DashboardEntryCard GeneratePamCheckOutCard(PamCheckout[] pamCheckouts)
    {
        var items = new List<DashboardEntryItem>();

        foreach (PamCheckout checkout in pamCheckouts)
        {
            // Both branches below read permission flags, so checkouts without resolved permissions
            // are skipped first.
            if (checkout.ResolvedPermissions == null)
                continue;
            if (checkout.Status == PamCheckoutStatus.PendingApproval && checkout.ResolvedPermissions.CanApproveCheckoutRequest)
            {
                items.Add(new()
                {
                    Title = String.Format(UIResources.lblPrivilegedAccountX, checkout.CredentialName),
                    SVGData = ImageResources.GetSvgRaw(SvgNames.CheckOut, ImagePaletteType.SubConnection),
                    Details = String.Format(UIResources.lblRequestedByX, checkout.UserName),
                    Url = ProtocolHandlerManager.GeneratePamCheckoutUri(checkout, ProtocolHandlerAction.ApprovePamCheckout)
                });
            }
            else if (checkout.Status == PamCheckoutStatus.CheckedOut && checkout.ResolvedPermissions.CanForceCheckin) 
            {
                items.Add(new()
                {
                    Title = String.Format(UIResources.lblPrivilegedAccountX, checkout.CredentialName),
                    SVGData = ImageResources.GetSvgRaw(SvgNames.CheckIn, ImagePaletteType.External),
                    Details = String.Format(UIResources.lblRequestedByX, checkout.UserName),
                    Url = ProtocolHandlerManager.GeneratePamCheckoutUri(checkout, ProtocolHandlerAction.CheckInPamCheckout)
                });
            }
        }

        return new DashboardEntryCard()
        {
            Title = UIResources.gbPamCheckouts,
            Items = items.ToArray()
        };
    }

    /// <summary>
    /// Buckets password ages, measured in whole days since the ModifiedDateTime of the first
    /// password history record. Entries with no history, or whose first record has a blank date
    /// string, are left out of both the buckets and the total.
    /// </summary>
    private static IEnumerable<DashboardPieChartCard.PieSector> GeneratePasswordAgePieChartValues(Connection[] connections)
    {
        var ages = connections.Where(c => c.MetaInformation?.PasswordHistory?.Length > 0)
                              .Where(c => !String.IsNullOrWhiteSpace(c.MetaInformation?.PasswordHistory[0].ModifiedDateTimeString))
                              .Select(c => (int)(DateTime.Now - c.MetaInformation.PasswordHistory[0].ModifiedDateTime).TotalDays).ToArray();

        var totalCount = ages.Length;
        if (totalCount == 0)
            yield break;

        // The integer arithmetic truncates. For example, 1 age in this range out of 3 gives 100 /
        // 3 = 33.
        var lessThanThreeMonthsCount = ages.Count(i => i > 30 && i <= 90) * 100 / totalCount;
        var lessThanSixMonthsCount = ages.Count(i => i > 90 && i <= 180) * 100 / totalCount;
        var lessThanOneYearCount = ages.Count(i => i > 180 && i <= 365) * 100 / totalCount;
        var overOneYearCount = ages.Count(i => i > 365) * 100 / totalCount;
        // The under-30-days bucket is the remainder, so it absorbs every truncation loss and the
        // shown percentages always sum to 100. For example, ages 10, 50 and 400 give 33, 0, 0 and
        // 33, leaving 34 here. Ages of 30 days or less, including negative ages, also land in this
        // bucket.
        var lessThan30DaysCount = 100 - lessThanThreeMonthsCount - lessThanSixMonthsCount - lessThanOneYearCount - overOneYearCount;

        if (lessThan30DaysCount > 0)
            yield return new()
            {
                Text = $"{UIResources.lblLessThan30Days} ({lessThan30DaysCount}%)",
                Percent = lessThan30DaysCount,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.BiasModerate),
            };

        if (lessThanThreeMonthsCount > 0)
            yield return new()
            {
                Text = string.Format(UIResources.lblLessThanXMonths + " ({1}%)", 3, lessThanThreeMonthsCount),
                Percent = lessThanThreeMonthsCount,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.SubConnection),
            };

        if (lessThanSixMonthsCount > 0)
            yield return new()
            {
                Text = string.Format(UIResources.lblLessThanXMonths + " ({1}%)", 6, lessThanSixMonthsCount),
                Percent = lessThanSixMonthsCount,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.FolderPerConnectionTypeNoAlpha),
            };

        if (lessThanOneYearCount > 0)
            yield return new()
            {
                Text = $"{UIResources.lblLessThanOneYear} ({lessThanOneYearCount}%)",
                Percent = lessThanOneYearCount,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Record),
            };

        if (overOneYearCount > 0)
            yield return new()
            {
                Text = $"{UIResources.lblOverAYear} ({overOneYearCount}%)",
                Percent = overOneYearCount,
                Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.External),
            };
    }

    /// <summary>
    /// The types chart is always emitted, even when it has no sectors. The password-age chart is
    /// added only when the current UI engine supports the entry security analyzer, and its
    /// hyperlink passes a fixed identifier to the repository window action.
    /// </summary>
    private static IEnumerable<DashboardPieChartCard> GeneratePieCards(Connection[] connections)
    {

        yield return new DashboardPieChartCard()
        {
            Title = UIResources.gbTypes,
            PieSectors = GenerateEntryTypePieChartValues().ToArray(),
        };

        if (ActionManager.SupportEntrySecurityAnalyzer(EngineCurrencyManager.CurrentUIEngine))
        {
            yield return new()
            {
                Title = UIResources.gbPasswordAges,
                Hyperlink = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.RepositoryWindow, "E3CF99F5-1027-47A5-9760-3EDDF4D196A6"),
                PieSectors = GeneratePasswordAgePieChartValues(connections).ToArray(),
            };
        }
    }

    /// <summary>
    /// Tasks whose connection cannot be found in the data source engine are skipped. Value shows
    /// only the date part of the due date, formatted with the current date format.
    /// </summary>
    private static DashboardEntryCard GenerateUpcomingTodoCard(Business.Entities.TodoEntity[] upcomingTodos)
    {
        var items = new List<DashboardEntryItem>();

        foreach (var todo in upcomingTodos)
        {
            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(todo.ConnectionID);
            
            if (connection is null)
            {
                continue;
            }

            items.Add(new()
            {
                Title = todo.Name,
                Value = todo.DueDate?.Date.ToString(LocalizationManager.CurrentDateFormat),
                Details = connection.NameFull,
                Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.OpenTask, todo.ID.ToString()),
                ImageData = HtmlExportManager.GetImageFromConnection(connection),
            });
        }
        
        return new DashboardEntryCard()
        {
            Title = UIResources.gbUpcomingTasks,
            Items = items.ToArray()
        };
    }

    /// <summary>
    /// License warning types are yielded lazily and may repeat. The serial's license can yield both
    /// expired and expiring-soon, and each data source license visible to a user with the
    /// license-view right yields its own flags. The caller removes duplicates.
    /// </summary>
    private static IEnumerable<LicenseWarningType> GetLicenseWarnings()
    {
        // A null result means the serial could not be turned into a license, and the serial-based
        // checks are then skipped entirely.
        var licorice = LicoriceLicense.Create(RegistrationManager.Serial);
        if (licorice is not null)
        {
            if (licorice.IsExpired())
                yield return LicenseWarningType.LicenseExpired;
            if (licorice.IsExpiringSoon())
                yield return LicenseWarningType.LicenseExpiringSoon;
        }

        if (SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.LicenseView))
        {
            var licenses = SecurityManager.DefaultManager.GetLicenses();
            foreach (var license in licenses)
            {
                if (license.IsExpired)
                    yield return LicenseWarningType.DataSourceSecurityGuardLicenseExpired;
                if (license.ExpiringSoon)
                    yield return LicenseWarningType.DataSourceSecurityGuardLicenseExpiringSoon;
            }
        }
    }

    /// <summary>
    /// Returns a " x of y" suffix only when items outnumbers x. For example, x = 50 with 60 items
    /// formats 50 and 60, while a null, empty or short array yields an empty string.
    /// </summary>
    private static string GetXOfY(Connection[] items, int x)
    {
        if (ArrayUtils.IsNullOrEmpty(items))
        {
            return String.Empty;
        }

        var totalCount = items.Length;
        return totalCount > x ? " " + string.Format(MsgResources.XofY, x, totalCount) : String.Empty;
    }
}
