/*
 * Builds a pie chart of password ages across the data source's entries, taking each entry's age
 * from the first element of its password history. GenerateGraph returns null when the security
 * layer lacks the entry security analyzer, registration is not ready, the dashboard is disabled,
 * no entry has history, or CanShowWidget rejects the count. Ages fall into four bands by integer
 * percentage, and the 30-or-under band takes what is left of 100. The card also links to a
 * protocol-handler action that counts entries.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPasswordAgesGraphDescriptor : DashboardWidgetGraphDescriptor
    {
        public DashboardWidgetPasswordAgesGraphDescriptor()
        {
            Definition = new DashboardWidgetPasswordAgesGraphDefinition();
        }

        public override DashboardPieChartCard GenerateGraph(DashboardWidgetData data)
        {
            // Engine is dereferenced before any other check, so callers must supply one.
            if (!data.Engine.Security.SupportEntrySecurityAnalyzer() ||
                !RegistrationManager.IsReady(data.Engine) || !UsageProfileManager.CurrentUsageProfile(data.Engine.DataSource).DashboardEnabled)
            {
                return null;
            }

            // Entries without meta information or with an empty history are skipped, so count is
            // the number of entries with at least one recorded password, not the number of all
            // entries.
            var passwordAges = data.Engine.Connections.ToArray()
                            .Where(c => c.MetaInformation?.PasswordHistory?.Length > 0)
                            .Select(c => c.MetaInformation.PasswordHistory[0].PasswordAge).ToArray();
            var count = passwordAges.Length;

            // performance improvement in caseof 0, avoid to calculate when u know on division
            if (count == 0)
            {
                return null;
            }

            if (!CanShowWidget(count))
            {
                return null;
            }

            var sectors = new List<DashboardPieChartCard.PieSector>();

            // The bands are (30, 90], (90, 180], (180, 365] and over 365, in whatever unit
            // PasswordAge uses, and each is a truncated integer percentage of count.
            var integer30 = ((passwordAges.Count(i => i > 30 && i <= 90)) * 100) / count;
            var integer90 = ((passwordAges.Count(i => i > 90 && i <= 180)) * 100) / count;
            var integer180 = ((passwordAges.Count(i => i > 180 && i <= 365)) * 100) / count;
            var integer365 = ((passwordAges.Count(i => i > 365)) * 100) / count;
            // The lowest band is the remainder, so it covers ages of 30 or less plus the
            // truncation losses of the other bands. With ages 10, 45 and 400, the (30, 90] and
            // over-365 bands each get 100 / 3 = 33, and this band gets 34.
            var integer0 = 100 - integer30 - integer90 - integer180 - integer365;

            if (integer0 > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{string.Format(UIResources.lblLessThanXY, "30", UIResources.lblDaysLowercase)} ({integer0}%)",
                    Percent = integer0,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.PasswordAge1)
                });
            }

            if (integer30 > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = string.Format(UIResources.lblLessThanXY + " ({2}%)", "3", UIResources.lblMonthsLowercase, integer30),
                    Percent = integer30,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.SubConnection)
                });
            }

            if (integer90 > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = string.Format(UIResources.lblLessThanXY + " ({2}%)", "6", UIResources.lblMonthsLowercase, integer90),
                    Percent = integer90,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.PasswordAge2)
                });
            }

            if (integer180 > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{string.Format(UIResources.lblLessThanXY, "1", UIResources.lblYearLowercase)} ({integer180}%)",
                    Percent = integer180,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.PasswordAge3)
                });
            }

            if (integer365 > 0)
            {
                sectors.Add(new DashboardPieChartCard.PieSector()
                {
                    Text = $"{UIResources.lblOverAYear} ({integer365}%)",
                    Percent = integer365,
                    Color = ImagePaletteManager.GetPaletteColor(ImagePaletteType.PasswordAge4)
                });
            }

            return new DashboardPieChartCard()
            {
                DashboardWidgetID = ID,
                Title = Definition.Title,
                Hyperlink = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.CountEntryInPasswordStrengthRange, "E3CF99F5-1027-47A5-9760-3EDDF4D196A6"),
                PieSectors = sectors.ToArray()
            };
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            var engineManager = engine as ConnectionEngine;
            // A personal hub data source is excluded as well, in addition to requiring a
            // dashboard-enabled usage profile.
            return engineManager != null && UsageProfileManager.CurrentUsageProfile(engineManager.DataSource).DashboardEnabled && !engineManager.DataSource.IsHubPersonal;
        }
    }
}
