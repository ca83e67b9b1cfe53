/*
 * Builds a pie chart of how a data source's items split by entry type, reading every count from
 * the engine's precomputed Stats. GenerateGraph returns null when registration is not ready, the
 * dashboard is disabled in the current usage profile, Stats is missing, CanShowWidget rejects the
 * total, or the total is zero. Each non-session type gets an integer percentage of entries plus
 * groups. Sessions receive whatever remains of 100. Only types with a positive count get a sector,
 * each labelled with its raw count and coloured from the image palette.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using System.Linq;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetEntryTypesGraphDescriptor : DashboardWidgetGraphDescriptor
    {
        public DashboardWidgetEntryTypesGraphDescriptor()
        {
            Definition = new DashboardWidgetEntryTypesGraphDefinition();
        }

        public override DashboardPieChartCard GenerateGraph(DashboardWidgetData data)
        {
            // The usage-profile check repeats the condition from IsSupported, so a disabled
            // dashboard yields no card even when this method is reached directly.
            if (!RegistrationManager.IsReady(data.Engine) || !UsageProfileManager.CurrentUsageProfile(data.Engine.DataSource).DashboardEnabled)
            {
                return null;
            }

            var stats = data.Engine.Stats;

            if (stats == null)
            {
                return null;
            }

            // Groups are added to the entry count, so the percentages below are shares of entries
            // and groups together; for example, 190 entries and 10 groups give a total of 200.
            var count = stats.EntryCount + stats.GroupCount;

            if (!CanShowWidget(count))
            {
                return null;
            }

            // The session figure is SessionCount minus the VPN and synchronizer counts, and those
            // two types get their own sectors below.
            var sessions = stats.SessionCount - stats.VPNCount - stats.SynchronizerCount;
            var dataEntries = stats.DataEntryCount;
            var documents = stats.DocumentCount;
            var credentials = stats.CredentialCount;
            var groups = stats.GroupCount;
            var sessionScripts = stats.SessionScriptToolCount;
            var contacts = stats.ContactCount;
            var synchronizers = stats.SynchronizerCount;
            var VPNs = stats.VPNCount;
            var PAM = stats.PamCount;
            var subConnections = stats.SubConnectionCount;

            // Guards the divisions below against a zero total in case CanShowWidget accepts zero.
            if (count == 0)
            {
                return null;
            }

            // Integer division truncates, so a type with few items would drop to 0%, and the next
            // line raises any positive count to at least 1%. With a total of 200, a single data
            // entry gives 100 / 200 = 0, which becomes 1.
            var dataPercent = ((dataEntries * 100) / count);
            dataPercent = dataPercent == 0 && dataEntries > 0 ? 1 : dataPercent;

            // Every other type follows the same truncate-then-raise-to-1 rule.
            var documentPercent = ((documents * 100) / count);
            documentPercent = documentPercent == 0 && documents > 0 ? 1 : documentPercent;

            var credentialsPercent = ((credentials * 100) / count);
            credentialsPercent = credentialsPercent == 0 && credentials > 0 ? 1 : credentialsPercent;

            var groupsPercent = ((groups * 100) / count);
            groupsPercent = groupsPercent == 0 && groups > 0 ? 1 : groupsPercent;

            var sessionScriptsPercent = ((sessionScripts * 100) / count);
            sessionScriptsPercent = sessionScriptsPercent == 0 && sessionScripts > 0 ? 1 : sessionScriptsPercent;

            var contactsPercent = ((contacts * 100) / count);
            contactsPercent = contactsPercent == 0 && contacts > 0 ? 1 : contactsPercent;

            var synchronizersPercent = ((synchronizers * 100) / count);
            synchronizersPercent = synchronizersPercent == 0 && synchronizers > 0 ? 1 : synchronizersPercent;

            var VPNsPercent = ((VPNs * 100) / count);
            VPNsPercent = VPNsPercent == 0 && VPNs > 0 ? 1 : VPNsPercent;

            var PAMPercent = ((PAM * 100) / count);
            PAMPercent = PAMPercent == 0 && PAM > 0 ? 1 : PAMPercent;

            var subConnectionsPercent = ((subConnections * 100) / count);
            subConnectionsPercent = subConnectionsPercent == 0 && subConnections > 0 ? 1 : subConnectionsPercent;

            // Sessions take the remainder of 100 rather than their own truncated share, which
            // absorbs the rounding losses of the other types. For example, with a total of 300
            // made of 270 sessions, 10 data entries and 20 groups, data gets 1000 / 300 = 3 and
            // groups get 2000 / 300 = 6. That leaves sessions 91 instead of 90.
            var sessionsPercent = 0;

            // With no sessions the remainder is left at 0; the session sector itself is added
            // below only for a positive count.
            if (sessions != 0)
            {
                sessionsPercent = 100 - dataPercent - documentPercent - credentialsPercent - groupsPercent - sessionScriptsPercent - contactsPercent - synchronizersPercent - VPNsPercent - PAMPercent - subConnectionsPercent;
            }
            
            // Sectors are appended in a fixed order with sessions first, and types with a zero
            // count are skipped, so the chart shows no empty slices.
            var sectors = new List<DashboardPieChartCard.PieSector>();

            if (sessions > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{BusinessResources.ConnectionType_Session} ({sessions})",
                    Percent = sessionsPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Session)
                });
            }

            if (dataEntries > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{BusinessResources.ConnectionType_DataEntry} ({dataEntries})",
                    Percent = dataPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.DataEntry)
                });
            }

            if(documents > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{BusinessResources.ConnectionType_Document} ({documents})",
                    Percent = documentPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Document)
                });
            }

            if(groups > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{BusinessResources.ConnectionType_Group} ({groups})",
                    Percent = groupsPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Group)
                });
            }

            if(credentials > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{BusinessResources.ConnectionType_Credential} ({credentials})",
                    Percent = credentialsPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Credential)
                });
            }

            if(sessionScripts > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{BusinessResources.ConnectionType_SessionTool} ({sessionScripts})",
                    Percent = sessionScriptsPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.SessionTool)
                });
            }

            if(contacts > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{BusinessResources.ConnectionType_Contact} ({contacts})",
                    Percent = contactsPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Contact)
                });
            }

            if(synchronizers > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{BusinessResources.ConnectionType_Sync} ({synchronizers})",
                    Percent = synchronizersPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Sync)
                });
            }

            if(VPNs > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{BusinessResources.ConnectionType_VPN} ({VPNs})",
                    Percent = VPNsPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.VPN)
                });
            }

            if (PAM > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{BusinessResources.ConnectionType_PAM} ({PAM})",
                    Percent = PAMPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.Session)
                });
            }

            if(subConnections > 0)
            {
                // Sub-connections take their label from UIResources, while the other sectors use
                // the connection-type names in BusinessResources.
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{UIResources.lblSubConnection} ({subConnections})",
                    Percent = subConnectionsPercent,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.SubConnection)
                });
            }

            // The card carries this descriptor's ID and definition title, the same way the list
            // widgets do.
            return new DashboardPieChartCard()
            {
                DashboardWidgetID = ID,
                Title = Definition.Title,
                PieSectors = sectors.ToArray()
            };
        }

        /// <summary>
        /// Supported only for a ConnectionEngine whose current usage profile has the dashboard
        /// enabled.
        /// </summary>
        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine engineManager &&
                   UsageProfileManager.CurrentUsageProfile(engineManager.DataSource).DashboardEnabled;
        }
    }
}
