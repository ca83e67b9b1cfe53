/*
 * Builds the warnings shown on a datasource's dashboard landing page for one connection engine. It
 * checks license state, server and hub version compatibility, plain HTTP use, SQLite on a network
 * drive, vault size, deprecated datasource types and offline-data expiration.
 * GenerateDashboardWarnings is the only public entry point: it turns the license warning kinds
 * yielded by the lazy GetLicenseWarnings iterator into DashboardWarning objects, using
 * LicenseWarningActionButtons or inline button arrays, then appends the datasource-specific
 * warnings. Most warnings carry a button that sends an AddHiddenWarning action with the warning's
 * own Id, and a final filter drops every Id that DashboardWarningManager reports as hidden, so an
 * Id must stay the same between calls for hiding to last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldevel.Cryptography;
using Daldevel.ModelGenerator;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Manages dashboard warnings and overview items for the datasource landing page.
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantUsingDirective")]
    public static class RootDashboardOverviewManager
    {
        #region Warnings

        /// <summary>
        /// Generates all dashboard warnings based on the current datasource type and state.
        /// </summary>
        /// <param name="engine">The connection engine for the current datasource.</param>
        /// <returns>Array of warnings to display on the dashboard.</returns>
        [SuppressMessage("ReSharper", "CognitiveComplexity")]
        public static DashboardWarning[] GenerateDashboardWarnings(ConnectionEngine engine)
        {
            // Warnings are appended in the order the checks run below, and the final Where filter
            // keeps that order.
            var warnings = new List<DashboardWarning>();

            // The user option and the policy must both leave license warnings enabled; either one
            // set skips only this license block, not the datasource checks that follow.
            if (!OptionManager.Options.DisableLicensesWarnings && !PolicyManager.Policy.DisableLicenseExpirationMessage)
            {
                // Distinct is needed because GetLicenseWarnings yields RegistrationExpired or
                // RegistrationExpiring once per license: three expired licenses give one warning,
                // not three.
                foreach (var warningType in GetLicenseWarnings(engine).Distinct())
                {
                    // Stays null when a case guard fails, such as a registration case on an
                    // offline engine, or when the kind has no case; the null check below then
                    // skips it.
                    DashboardWarning warning = null;

                    switch (warningType)
                    {
                        // Expired and ExpiringSoon share one case and therefore one Id, so hiding
                        // either one hides the other as well.
                        case LicenseWarningType.Expired:
                        case LicenseWarningType.ExpiringSoon:
                        {
                            // The Id includes Managed.HashPassword computed over the serial's
                            // UTF-8 bytes, so it depends on the current serial: after the serial
                            // changes, the Id differs and a warning hidden under the old serial is
                            // no longer matched.
                            var warningId = $"LicensesWarning-{Managed.HashPassword(System.Text.Encoding.UTF8.GetBytes(RegistrationManager.Serial), 10000)}";
                            warning = new DashboardWarning
                            {
                                Id = warningId,
                                Message = RegistrationManager.GetLicenseWarningMessage(warningType, engine),
                                ActionButtons = LicenseWarningActionButtons(engine.Context.IsAdministrator, warningId)
                            };
                            break;
                        }
                        // The guard keeps offline engines from showing registration warnings; when
                        // it fails no case matches and warning stays null.
                        case LicenseWarningType.RegistrationExpiring when !engine.IsOffline:
                        {
                            // The Id is a constant that is not tied to the datasource, so one
                            // hidden entry matches this warning for any engine checked against the
                            // same hidden list.
                            var warningId = $"LicensesExpiring-EEC64947-AF55-43EA-959B-7E7E132A5C5E";
                            warning = new DashboardWarning
                            {
                                Id = warningId,
                                Message = RegistrationManager.GetLicenseWarningMessage(warningType, engine),
                                ActionButtons = new[]
                                {
                                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Licensing), LinkMessage = UIResources.lblShowLicenses },
                                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, warningId), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                                }
                            };
                            break;
                        }
                        case LicenseWarningType.RegistrationExpired when !engine.IsOffline:
                        {
                            var warningId = $"LicensesExpired-69EB2FF2-F983-4543-9E5B-6CBD7B4513BC";
                            warning = new DashboardWarning
                            {
                                Id = warningId,
                                Message = RegistrationManager.GetLicenseWarningMessage(warningType, engine),
                                ActionButtons = new[]
                                {
                                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Licensing), LinkMessage = UIResources.lblShowLicenses },
                                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, warningId), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                                }
                            };
                            break;
                        }
                        // Unlike the two registration cases, this one has no offline guard.
                        case LicenseWarningType.UserLimitNearlyReached:
                        {
                            var warningId = $"LicenseUserLimitNearlyReached-4303900D-750B-417C-B16F-314BDD997CBE";
                            warning = new DashboardWarning
                            {
                                Id = warningId,
                                Message = RegistrationManager.GetLicenseWarningMessage(warningType, engine),
                                ActionButtons = new[]
                                {
                                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Licensing), LinkMessage = UIResources.lblShowLicenses },
                                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, warningId), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                                }
                            };
                            break;
                        }
                    }

                    if (warning != null)
                    {
                        warnings.Add(warning);
                    }
                }
            }

            // Only the server datasource type has checks in this switch; every other type leaves
            // it unchanged.
            switch (engine.DataSource.DataSourceType)
            {
                case DataSourceType.RemoteDesktopManagerServer:
                    // The type pattern both casts the datasource and skips the block when the
                    // object is not an RDMSConnectionDataSource, even if the type enum says
                    // server.
                    if (engine.DataSource is RDMSConnectionDataSource rdmsDataSource)
                    {
                        if (rdmsDataSource.Server is { } server && server.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                        {
                            warnings.Add(new DashboardWarning
                            {
                                Id = $"HttpWarning-{rdmsDataSource.ID}",
                                Message = MsgResources.HttpConnectionsAreInsecureConsiderConfiguringTls,
                                ActionButtons = new[]
                                {
                                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.OpenUrl, $"https://links.example/redirection/67e15cc2-0f73-4766-97e3-1447d1c28434;{TrackingManager.CampaignBRAROVAN}"), LinkMessage = UIResources.lblLearnMore },
                                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, $"HttpWarning-{rdmsDataSource.ID}"), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                                }
                            });
                        }

                        // The version check needs a known server version and runs only while the
                        // engine is read-only.
                        if (rdmsDataSource.ServerVersion != null && engine.IsReadOnly)
                        {
                            var serverVersion = new Version(rdmsDataSource.ServerVersion);
                            var appVersion = new Version(ApplicationManager.Version);

                            // Only major and minor are compared: server 12.3.4 with app 12.3.9
                            // gives no warning, while server 12.4 with app 12.3 does.
                            if (serverVersion.Major != appVersion.Major || serverVersion.Minor != appVersion.Minor)
                            {
                                var serverVersionS = serverVersion.Major + "." + serverVersion.Minor;
                                var appVersionS = appVersion.Major + "." + appVersion.Minor;

                                var message = string.Format(MsgResources.TheRDMSVersionXAndRDMVersionXAreMismatched, serverVersionS, appVersionS);

                                // True when the app is older than the server. For example, app
                                // 12.3 with server 12.4 has equal majors and a lower minor, so the
                                // update-the-app advice is added; app 13.0 with server 12.9 takes
                                // the else branch.
                                if (appVersion.Major < serverVersion.Major || appVersion.Major == serverVersion.Major && appVersion.Minor < serverVersion.Minor)
                                {
                                    message += " " + MsgResources.WeRecommendUpdatingRDM;
                                }
                                else
                                {
                                    message += " " + MsgResources.WeRecommendUpdatingBRAROVANOrDowngradingRDM;
                                }

                                warnings.Add(new DashboardWarning
                                {
                                    Id = $"VersionMismatch-{rdmsDataSource.ID}",
                                    Message = message,
                                    ActionButtons = new[] { new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, $"VersionMismatch-{rdmsDataSource.ID}"), LinkMessage = UIResources.lblDontShowThisMessageAgain } }
                                });
                            }
                        }

                        // Limited-mode warnings are built in steps because the button list depends
                        // on the user's role.
                        if (rdmsDataSource.IsLimitedMode)
                        {
                            var warning = new DashboardWarning
                            {
                                Id = $"LimitedMode-{rdmsDataSource.ID}",
                                Message = MsgResources.ThisDaldevelServerInstanceIsInLimitedMode
                            };

                            var actions = new List<ActionButton>();

                            // Only administrators get the button for entering a new license;
                            // everyone else gets only the hide button.
                            if (engine.Context.IsAdministrator)
                            {
                                var webUrl = rdmsDataSource.Security.GetWebUIUrl(SecurityManagementOpenMode.License);
                                // A null web UI URL is passed as an empty string instead of null.
                                actions.Add(new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.OpenUrl, webUrl ?? ""), LinkMessage = UIResources.lblEnterANewLicense });
                            }

                            actions.Add(new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, $"LimitedMode-{rdmsDataSource.ID}"), LinkMessage = UIResources.lblDontShowThisMessageAgain });

                            // Buttons are assigned after construction because the list is
                            // assembled conditionally above.
                            warning.ActionButtons = actions.ToArray();
                            warnings.Add(warning);
                        }
                    }

                    break;
            }

            // This check runs for any datasource type outside the switch. The stored path is
            // expanded, then made absolute, before the network-drive test.
            if (engine.DataSource is SQLiteConnectionDataSource sqliteDataSource && SQLiteHelper.IsNetworkDrive(FileUtils.GetFullPath(sqliteDataSource.DatabasePathExpanded)))
            {
                var networkDriveWarningId = $"NetworkDriveWarning-{sqliteDataSource.ID}";

                // Both branches use the same Id and message. Enterprise registrations get an
                // AddHiddenWarning button, while other registrations get a RestartPopup action
                // that carries the same Id.
                if (RegistrationManager.IsRegisteredEnterprise(engine))
                {
                    warnings.Add(new DashboardWarning
                    {
                        Id = networkDriveWarningId,
                        Message = MsgResources.UsingSQLiteOverANetworkDriveIsNotRecommended,
                        ActionButtons = new[] { new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, networkDriveWarningId), LinkMessage = UIResources.lblDontShowThisMessageAgain } }
                    });
                }
                else
                {
                    warnings.Add(new DashboardWarning
                    {
                        Id = networkDriveWarningId,
                        Message = MsgResources.UsingSQLiteOverANetworkDriveIsNotRecommended,
                        ActionButtons = new[] { new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.RestartPopup, networkDriveWarningId), LinkMessage = UIResources.lblDontShowThisMessageAgain } }
                    });
                }
            }

            // Binds a non-null datasource; when the datasource is null, every check inside is
            // skipped.
            if (engine.DataSource is { } dataSource)
            {
                // Hub version warnings cover the three hub types and, as with the server check,
                // only a read-only engine.
                if (dataSource.DataSourceType is DataSourceType.DaldevelHubPersonal or DataSourceType.DaldevelHubPersonalLegacy or DataSourceType.DaldevelHubBusiness
                    && engine.IsReadOnly)
                {
                    // The default arm only completes the switch expression, since the outer
                    // condition already limits the type to the three listed.
                    Version hubVersion = dataSource.DataSourceType switch
                    {
                        DataSourceType.DaldevelHubPersonal or DataSourceType.DaldevelHubBusiness => DaldevelHubDataSourceManager.GetVersion(dataSource.ID),
                        DataSourceType.DaldevelHubPersonalLegacy => DaldevelHubPersonalLegacyDataSourceManager.ServerVersion,
                        _ => new Version()
                    };

                    var appVersion = new Version(ApplicationManager.Version);

                    // The null check covers a version source that has no value yet; as above, only
                    // major and minor decide a mismatch.
                    if (hubVersion != null && (hubVersion.Major != appVersion.Major || hubVersion.Minor != appVersion.Minor))
                    {
                        string hubVersionS = hubVersion.Major + "." + hubVersion.Minor;
                        string appVersionS = appVersion.Major + "." + appVersion.Minor;

                        string message = string.Format(MsgResources.TheHubVersionXAndRDMVersionYAreMismatched, hubVersionS, appVersionS);

                        // && binds tighter than ||, so this reads the same as the server test:
                        // true when the app is older than the hub.
                        if (appVersion.Major < hubVersion.Major || (appVersion.Major == hubVersion.Major && appVersion.Minor < hubVersion.Minor))
                        {
                            message += " " + MsgResources.WeRecommendUpdatingRDM;
                        }
                        else
                        {
                            // When the app is newer than the hub, the message explains read-only
                            // mode instead of recommending an update.
                            message += " " + MsgResources.YourDatasourceIsInReadOnlyMode;
                        }

                        warnings.Add(new DashboardWarning
                        {
                            Id = $"ReadOnlyMode-{dataSource.ID}",
                            Message = message,
                            ActionButtons = new[] { new ActionButton() { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, $"ReadOnlyMode-{dataSource.ID}"), LinkMessage = UIResources.lblDontShowThisMessageAgain } }
                        });
                    }
                }

                // The Google Drive warning sets DisableHideWarning and offers no hide button, only
                // a learn-more link.
                if (engine.DataSource.DataSourceType == DataSourceType.GoogleDrive)
                {
                    warnings.Add(new DashboardWarning()
                    {
                        Id = $"DeprecatedDataSourceWarning-{dataSource.ID}",
                        Message = MsgResources.TheGoogleDriveDatasourceIsDeprecatedAndMayNotFunctionProperly,
                        DisableHideWarning = true,
                        ActionButtons = new[] { new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.OpenUrl, "https://links.example/access-entry-without-browser-integration"), LinkMessage = UIResources.lblLearnMore } }
                    });
                }

                // Only administrators or vault owners get the vault size warning.
                if (engine.IsAdminOrVaultOwner)
                {
                    var stats = engine.Stats;
                    // Entries and groups both count toward the total: 4,000 entries plus 1,500
                    // groups give 5,500, which warns against a recommended size of 5,000.
                    var total = stats.EntryCount + stats.GroupCount;
                    var recommendedSize = engine.DataSource.RecommendedVaultSize;
                    // A recommended size of zero or less turns the check off.
                    if (recommendedSize > 0 && total > recommendedSize)
                    {
                        // The Id includes both the repository and the datasource, so hiding
                        // applies to one vault at a time.
                        var id = $"EntryCountHigh-{engine.RepositoryID}-{dataSource.ID}";
                        var warning = new DashboardWarning()
                        {
                            Id = id,
                            Message = MsgResources.TheCurrentVaultHasLargeALargeNumberOfEntriesWhichMayImpactPerformance,
                            ActionButtons = new[]
                            {
                                new ActionButton
                                {
                                    Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, id),
                                    LinkMessage = UIResources.lblDontShowThisMessageAgain
                                }
                            }
                        };
                        warnings.Add(warning);
                    }
                }

                // Expired is tested first, so an offline datasource gets at most one of the two
                // offline warnings.
                if (dataSource.IsOffline)
                {
                    if (NotificationExpiredOfflineDescriptor.IsExpired(dataSource))
                    {
                        warnings.Add(new DashboardWarning { 
                            Id = $"OfflineDataSourceExpired-{dataSource.ID}",
                            Message = MsgResources.YourOfflineDataHasExpired,
                            DisableHideWarning = true
                        });
                    }
                    else if (NotificationExpiredOfflineDescriptor.IsExpiring(dataSource))
                    {
                        string message;
                        // The day count is nullable; a null value goes to the hours-and-minutes
                        // branch.
                        var value = NotificationExpiredOfflineDescriptor.GetExpirationDays(dataSource);
                        // More than one day left is shown in days, otherwise as hours and minutes.
                        if (value > 1 && value != null)
                        {
                            // Ceiling rounds partial days up: 2.2 days are shown as 3.
                            message = string.Format(MsgResources.YourOfflineDataWillExpireInXDays, (int) Math.Ceiling(NotificationExpiredOfflineDescriptor.GetExpirationDays(dataSource).GetValueOrDefault()));
                        }
                        else
                        {
                            // The time left is computed again from the offline engine's expiration
                            // timestamp.
                            var expiration = dataSource.OfflineEngine.GetExpiration();
                            // Starts as a zero span, so when there is no expiration the message
                            // shows 0 hours and 0 minutes.
                            TimeSpan? validity = new TimeSpan();
                            if (expiration.HasValue)
                            {
                                validity = expiration.Value - DateTime.Now;
                            }

                            // Hours and Minutes are the span's components, not totals: 5 hours 30
                            // minutes left is formatted as 5 and 30.
                            message = string.Format(MsgResources.YourOfflineDataWillExpireInXHoursAndXMinutes, validity.Value.Hours, validity.Value.Minutes);
                        }

                        warnings.Add(new DashboardWarning { 
                            Id = $"OfflineDataSourceExpiring-{dataSource.ID}",
                            Message = message,
                            DisableHideWarning = true
                        });
                    }
                }
            }
            
            // Hiding is applied once here, after every check has run, by looking up each warning's
            // Id.
            return warnings.Where(x => !DashboardWarningManager.WarningIsHidden(x.Id)).ToArray();
        }


        #endregion

        /// <summary>
        /// Lazily yields license warning kinds, first from the product serial, then from the
        /// engine's licenses when the role allows license management. A kind can be yielded more
        /// than once, so callers deduplicate it; because this is an iterator, nothing runs until
        /// the result is enumerated.
        /// </summary>
        [SuppressMessage("ReSharper", "CognitiveComplexity")]
        private static IEnumerable<LicenseWarningType> GetLicenseWarnings(ConnectionEngine engine)
        {
            var licenseKey = RegistrationManager.Serial;
            // When Create returns null, both serial-based checks are skipped.
            var licorice = LicoriceLicense.Create(licenseKey);

            if (licorice != null)
            {
                // The expired and expiring-soon tests are independent, so one serial can yield
                // both kinds.
                if (licorice.IsExpired())
                {
                    yield return LicenseWarningType.Expired;
                }

                if (licorice.IsExpiringSoon())
                {
                    yield return LicenseWarningType.ExpiringSoon;
                }
            }

            // License and usage warnings need the LicenseManage right; without it only the serial
            // warnings can be yielded.
            if (engine.Role.HasAccess(SecurityRoleDataSourceRight.LicenseManage))
            {
                // The license collection is read once and used both for the loop and for the usage
                // check.
                var licences = engine.Licenses;

                // Each license can yield RegistrationExpired, RegistrationExpiring, or both.
                foreach (var license in licences)
                {
                    if (license.IsExpired)
                    {
                        yield return LicenseWarningType.RegistrationExpired;
                    }

                    if (license.ExpiringSoon)
                    {
                        yield return LicenseWarningType.RegistrationExpiring;
                    }
                }

                // The usage check is passed a threshold of 90, together with the same licenses
                // enumerated above.
                if (LicenseManager.HasOneOrMoreLicensesAboveOrEqualXPercentOfUsage(engine, 90, licences))
                {
                    yield return LicenseWarningType.UserLimitNearlyReached;
                }
            }
        }

        /// <summary>
        /// Builds the buttons for serial-based license warnings. Administrators get a
        /// register-product button followed by the hide button; other users get only the hide
        /// button, which carries the given Id.
        /// </summary>
        private static ActionButton[] LicenseWarningActionButtons(bool isAdmin, string id)
        {
            if (isAdmin)
            {
                return new[] {
                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.RegisterProduct), LinkMessage = UIResources.lblRegisterProduct },
                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, id), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                };
            }
            else
            {
                return new[] {
                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AddHiddenWarning, id), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                };
            }
        }
    }
}
