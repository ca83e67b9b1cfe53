/*
 * Moves a legacy online-drive data source over to a hub personal data source. MigrateToHubPersonal
 * can ask the user first, and it records a "don't ask again" answer against the data source ID in
 * the saved option extension before it opens the migration dialog.
 * FindOrCreateHubPersonalDataSource returns an existing hub personal data source with the given
 * user name, or builds, registers and saves a new one. The SupportMigrationToNewHubPersonal flag
 * decides which data source class is searched for and created.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DODMigrationManager
    {
        public static void MigrateToHubPersonal(BaseConnectionDataSource dataSource, bool prompt = false)
        {
            if (prompt)
            {
                var result = UIService.ShowDontAskAgainYesNoQuestion(UIResources.mnuMigrateToHubPersonal, ImageResources.GetSvgLargeImage(SvgNames.MigrateDatabase), MsgResources.WeRecommendPasswordHubPersonalWouldYouLikeToMigrateYourDataSourceNow);

                if (result.Cancel)
                {
                    // The ID is recorded only when cancel is combined with the don't-ask-again
                    // box, and it is saved at once. A plain cancel leaves the prompt active for
                    // next time.
                    if (result.DontAskAgain)
                    {
                        OptionManager.OptionExtension.DisabledDODMigrationPromptsList.Add(dataSource.IDString);
                        OptionManager.SaveOptionExtension();
                    }

                    return;
                }
            }

            // The cast throws InvalidCastException unless Clone() returns a
            // DaldevelOnlineDriveConnectionDataSource. With prompt false, the dialog opens without
            // asking.
            UIService.ShowMigrateDODtoHubPersonnal((DaldevelOnlineDriveConnectionDataSource)dataSource.Clone());
        }
        
        public static BaseConnectionDataSource FindOrCreateHubPersonalDataSource(string name, string username, bool setToDefault)
        {
            BaseConnectionDataSource ds = null;
            if (DaldevelHubPersonalLegacyManager.SupportMigrationToNewHubPersonal)
            {
                if(!DataSourceManager.DataSources.IsNullOrEmpty())
                {
                    // The loop does not stop at the first match. With duplicates, the last
                    // matching data source is returned, and with setToDefault each match is made
                    // default in turn.
                    foreach (var dataSource in DataSourceManager.DataSources)
                    {
                        if (dataSource is HubConnectionDataSource hubDS && hubDS.IsHubPersonal)
                        {
                            if(string.Equals(hubDS.UserName, username, StringComparison.CurrentCultureIgnoreCase))
                            {
                                ds = hubDS;
                                if (setToDefault)
                                {
                                    OptionManager.SetDataSourceToDefault(ds.ID);
                                }
                            }
                        }
                    }
                }
                // An existing match is returned without calling AddOrUpdateDataSource or
                // SaveOptionsSensitive.
                if(ds != null)
                {
                    return ds;
                }
                ds = new HubConnectionDataSource(true)
                {
                    ID = Guid.NewGuid(),
                    Name = string.Equals(name, StaticResources.DaldevelOnlineDrive) ? StaticResources.HubPersonal : name, //Renaming the DataSource to Hub Personal if the legacy DataSource has not been renamed.
                    UserName = username,
                };
            }
            else
            {
                if (!DataSourceManager.DataSources.IsNullOrEmpty())
                {
                    foreach (var dataSource in DataSourceManager.DataSources)
                    {
                        if (dataSource is HubPersonalConnectionDataSource hubPersonalDs)
                        {
                            if (string.Equals(hubPersonalDs.UserName, username, StringComparison.CurrentCultureIgnoreCase))
                            {
                                ds = hubPersonalDs;
                                if (setToDefault)
                                {
                                    OptionManager.SetDataSourceToDefault(ds.ID);
                                }
                            }
                        }
                    }
                }
                if (ds != null)
                {
                    return ds;
                }
                ds = new HubPersonalConnectionDataSource()
                {
                    ID = Guid.NewGuid(),
                    Name = string.Equals(name, StaticResources.DaldevelOnlineDrive) ? StaticResources.HubPersonal : name, //Renaming the DataSource to Hub Personal if the legacy DataSource has not been renamed.
                    UserName = username,
                };
            }
            // Only newly built data sources reach this point.
            OptionManager.OptionSensitive.AddOrUpdateDataSource(ds);
            if (setToDefault)
            {
                OptionManager.SetDataSourceToDefault(ds.ID);
            }
            OptionManager.SaveOptionsSensitive();
            return ds;
        }
    }
}
