using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using HandlebarsDotNet;
using HandlebarsDotNet.IO;

namespace Daldevel.RemoteDesktopManager.Managers
{
    // Emphasis on the Handlebar expression cannot contain whitespace
    // in these static functions since Handlebar would treat it as a
    // JavaScript function invokation.
    //
    // As a rule of thumb, prepend '@' to indicate that it is an HTML
    // fragment variable e.g. @DashboardHtml.
    //
    // Single curly brace is for HTML encoding while triple braces is
    // to obtain values in raw (unencoded) form. It is the usual practice
    // to raw encoded HTML fragment such as <h1>This Is Header</h1>.
    // The idea is to pre-generate the HTML fragment or adjust the CSS
    // before appending it to the template so they render naturally
    // when referenced from within the template.
    
    public static class AdministrationDashboardOverviewManager
    {
        /// <summary>
        /// Gets or Sets the Dashboard Html
        /// </summary>
        public static string DashboardHtml { get; set; }

        /// <summary>
        /// Gets the End Date
        /// </summary>
        private static DateTime? EndDate => BusinessHelper.GetEndDate(DateFilter.Today);

        /// <summary>
        /// Gets the Start Date
        /// </summary>
        private static DateTime? StartDate => BusinessHelper.GetStartDate(DateFilter.OverTheLast, null);

        /// <summary>
        /// Generates the Dashboard Html Raw
        /// </summary>
        public static string GenerateDashboardHtml(ConnectionEngine engine)
        {
            // in this model, we will not HTML encode the URLs, and keep
            // the control in Handlebar template; otherwise, calls such
            // as ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Save) would be encoded
            // as "ProtocolHandlerManager%2EGenerateUriAction" where
            // the "." (full stop) would interfere with Handlebar.Compile().

            var model = new DashboardModel();
            model.DashboardTitle = UIResources.lblDashboard;
            model.RefreshDashboard = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Refresh, NavigationInternalManager.Administration);
            model.RefreshSVGData = ImageResources.GetSvgRaw(SvgNames.Refresh, ImagePaletteType.AdaptedOnDarkMode);
            model.SaveAs = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Save, NavigationInternalManager.Administration);
            model.SaveAsSVGData = ImageResources.GetSvgRaw(SvgNames.Save, ImagePaletteType.AdaptedOnDarkMode);

            // information cards

            model.InfoCards = GenerateInfoCards(engine).ToArray();

            // entries cards

            model.EntriesCards = GenerateEntriesCards().ToArray();

            // Both card sets must be empty to return an empty string. One non-empty set is enough
            // to render the page.
            if (ArrayUtils.IsNullOrEmpty(model.InfoCards) && ArrayUtils.IsNullOrEmpty( model.EntriesCards) )
            {
                // as a safeguard, if there are no cards associated to this dashboard
                return string.Empty;
            }

            // theme

            string cssText;

            // Only the Dark theme gets the dark stylesheet. Every other theme value falls back to
            // the light one.
            if (ThemeManager.Theme == WindowsUITheme.Dark)
            {
                cssText = HtmlAssetManager.GetAssetHtmlCss("DashboardBlack.css", false,
                    ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.CSS.black.dashboard.min.css"));

            }
            else
            {
                cssText = HtmlAssetManager.GetAssetHtmlCss("Dashboard.css", false,
                    ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.CSS.dashboard.min.css"));
            }

            // Apply handlebar to the final template.
            //
            // Enforce invariant {en-US} culture so that {de-DE} output such as
            // "Mi, 17. Feb. 2021 23:00:35" will not cause JavaScript error with
            // the invocation with string breaking in template e.g.
            // "(new Date('Mi, 17. Feb. 2021 23:00:35').toLocaleString());".
            // For {en-US} culture, the same "Wed, 17 Feb 2021 23:00:35" comes out
            // correctly.

            var prevCulture = Thread.CurrentThread.CurrentCulture;
            // The culture switch must come before template(model) runs, because dates are
            // formatted into the template output during that call. It is put back only after
            // rendering.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // Reference [Handlebars]: "https://github.com/rexm/Handlebars.Net"
            var imports = HandlebarsDotNet.Handlebars.Create();

            // Helpers and partials are registered on this isolated Handlebars instance before
            // Compile, so the template can reference cssText, fontText and the language strings.
            HtmlAssetManager.RegisterExternalCss(imports, "cssText", cssText);

            HtmlAssetManager.RegisterLanguage(imports);

            HtmlAssetManager.RegisterExternalFont(imports, "fontText",
                            HtmlAssetManager.GetOpenSansCssFont(false));

            HandlebarsHelper.RegisterHelpers(imports);

            var template = imports.Compile(ReportManager.GetResourceContent(ReportManager.DashboardTemplate)) ;

            var sb = new StringBuilder();
            sb.Append(template(model));

            // Puts back the caller's culture. DashboardHtml is assigned only on a successful
            // render.
            Thread.CurrentThread.CurrentCulture = prevCulture;
            DashboardHtml = sb.ToString();
            return DashboardHtml;
        }

        /// <summary>
        /// Generates the Dashboard Entries Cards
        /// </summary>
        private static IEnumerable<DashboardEntryCard> GenerateEntriesCards()
        {
            // The log window runs from the "over the last" start date to the end of today, both
            // converted from local time to UTC for the query.
            var getLogParameters = new LogAdministrationFilter
            {
                StartDateUTC = StartDate.ConvertLocalTimeToUtc(),
                EndDateUTC = EndDate.ConvertLocalTimeToUtc()
            };
            // When the data source is not ready, no log query is made and no log card is produced.
            var logs = ConnectionManager.DataSource.IsReady
                ? ConnectionManager.DataSource.Log.GetAdministrationLog(getLogParameters)
                : Array.Empty<ConnectionLogEntity>();

            // The administration logs card is yielded only when there is at least one log entry.
            // Otherwise the sequence is empty.
            if (!ArrayUtils.IsNullOrEmpty(logs))
            {
                // administration logs

                yield return new DashboardEntryCard
                {
                    Title = UIResources.gbAdministrationLogs,
                    Items = logs.Select(log => new DashboardEntryItem
                    {
                        Title = log.Message,
                        Status = new DashboardEntryItemStatus
                        {
                            Date = HtmlExportManager.GetRowValueDate(log.StartDateTime, true),
                            DateAgo = HtmlExportManager.GetRowValueDateAgo(log.StartDateTime, false, true),
                            ByLabel = UIResources.lblBy,
                            ByUser = log.LoggedUserName
                        },
                        Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.None)
                    }).ToArray()
                };
            }
        }

        /// <summary>
        /// Generates the Dashboard Information Cards
        /// </summary>
        private static IEnumerable<DashboardInfoCard> GenerateInfoCards(ConnectionEngine engine)
        {
            // Reports at least 1 vault, so an empty repository list still shows "1" on the vaults
            // card.
            int vaultCount = Math.Max(RepositoryManager.Repositories.Length, 1);

            var defaultColor = ImagePaletteManager.ToHexColor(Drawing.Color.FromArgb(31, 133, 235));

            // users

            if (engine.DataSource.Security.IsUserSupported)
            {
                yield return new DashboardInfoCard
                {
                    Title = UIResources.lblUsers,
                    SVGData = ImageResources.GetSvgRaw(SvgNames.User, defaultColor),
                    Color = defaultColor,
                    Count = engine.Context.User.GetAllUsers(true).Length,
                    Hyperlink = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.User)
                };
            }

            // groups = roles and administrators

            if (engine.DataSource.Security.IsCustomRoleSupported || engine.DataSource.Security.IsActiveDirectoryRoleSupported)
            {
                // The groups card appears when either custom roles or Active Directory roles are
                // supported.
                yield return new DashboardInfoCard
                {
                    Title = UIResources.lblUserGroups,
                    SVGData = ImageResources.GetSvgRaw(SvgNames.Roles, defaultColor),
                    Color = defaultColor,
                    Count = engine.Context.Role.GetAllRoles(false, false).Length,
                    Hyperlink = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Group)
                };

                // The administrators card has no Hyperlink and is shown under the same condition
                // as the groups card. It counts users whose security flags them as administrators.
                yield return new DashboardInfoCard
                {
                    Title = UIResources.lblAdministrators,
                    SVGData = ImageResources.GetSvgRaw(SvgNames.UserAdmin, defaultColor),
                    Color = defaultColor,
                    Count = engine.Context.User.GetAllUsers(true).Count(user => user.UserSecurity.IsAdministrator)
                };
            }

            // vaults

            if (RepositoryManager.IsSupported(engine.DataSource))
            {
                yield return new DashboardInfoCard
                {
                    Title = UIResources.lblVaults,
                    SVGData = ImageResources.GetSvgRaw(SvgNames.Vault, defaultColor),
                    Color = defaultColor,
                    Count = vaultCount,
                    Hyperlink = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Vaults)
                };
            }

            // licences: use engine.DataSource.Security.GetDataSourceLicenses() instead of
            // the previously cached value because the administrator license is not included
            // in engine.Licenses but it is included in the license dialog.

            if (RegistrationManager.CanShowLicenses(engine))
            {
                // When the data source supports administration license counts, licenses are
                // fetched fresh from the server. Otherwise the licenses already held by the engine
                // are used.
                var licenses = engine.DataSource.SupportAdministrationLicenseCount
                    ? engine.DataSource.Security.GetDataSourceLicenses()
                    : engine.Licenses;
                int? maximumUsersTotal = 0;
                int activeUsersCountTotal = 0;

                foreach (var license in licenses)
                {
                    // Only Remote Desktop Manager licenses count. Country and global licenses are
                    // skipped entirely.
                    if (!license.IsRemoteDesktopManager || license.License.IsCountry || license.License.IsGlobal)
                    {
                        continue;
                    }

                    // Site licenses whose Count is 0 or 98 are left out of both totals. No other
                    // Count value is filtered here.
                    if (license.License.IsSite && license.License.Count is 0 or 98)
                    {
                        continue;
                    }


                    // MaximumUsers is added to an int? total. One null MaximumUsers makes the
                    // total null for the rest of the loop, so "maximumUsersTotal > 0" is false and
                    // the card shows the unlimited label. Example: 5 + null + 10 gives null, not
                    // 15.
                    maximumUsersTotal += license.MaximumUsers;

                    // used to count the licenses that the server does not report directly.
                    // Count the unique users
                    if (!engine.DataSource.SupportAdministrationLicenseCount
                        && !engine.DataSource.IsHub
                        && (!license.ActiveUsersCount.HasValue || license.ActiveUsersCountCacheID != engine.ConnectionCacheID))
                    {
                        license.ActiveUsersCount = license.GetActiveUserCount();
                        // Storing the cache ID with the count means later dashboard builds on the
                        // same connection cache skip GetActiveUserCount.
                        license.ActiveUsersCountCacheID = engine.ConnectionCacheID;
                    }

                    // A license with no active-user count adds 0 rather than making the total
                    // null.
                    activeUsersCountTotal += license.ActiveUsersCount ?? 0;
                }

                yield return new DashboardInfoCard
                {
                    Title = UIResources.lblLicenses,
                    SVGData = ImageResources.GetSvgRaw(SvgNames.RegisterVersion, defaultColor),
                    Color = defaultColor,
                    SpecialCount = maximumUsersTotal > 0
                                   ? activeUsersCountTotal + " / " + maximumUsersTotal
                                   : UIResources.lblUnlimited,
                    Hyperlink = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.LicenseCount)
                };
            }
        }
    }
}
