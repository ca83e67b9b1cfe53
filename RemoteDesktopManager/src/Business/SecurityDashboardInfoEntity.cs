/*
 * Gathers scored entries and turns their totals into an average, a level and two dash-array
 * strings for a semicircle gauge of length 600. GetCategorySpecificEntity builds a fresh instance
 * holding only one category's entries, with a matching title. For example, totals of 45 out of 60
 * give an average of 0.75 (VerySecure), progress 435 and remaining 150.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityDashboardInfoEntity
    {
        public readonly int DashGap = 15;

        public readonly int SemicircleDashLength = 600;

        public List<(string Key, string Value)> MoreInfo { get; private set; } = new List<(string Key, string Value)>();

        public string Title { get; private set; } = UIResources.gbSecurityScore;

        /// <summary>
        /// The private init accessor lets GetCategorySpecificEntity assign a filtered list in its
        /// object initializer.
        /// </summary>
        public List<SecurityWeakness> Weakness { get; private init; } = new List<SecurityWeakness>();

        /// <summary>
        /// The result is 0 unless both totals are positive, and it is rounded to two decimals
        /// before the level is chosen.
        /// </summary>
        public double AverageScore
        {
            get
            {
                if (TotalScore > 0 && TotalScoreMax > 0)
                {
                    return Math.Round((double)TotalScore / TotalScoreMax, 2);
                }

                return 0;
            }
        }

        public string ProgressDashArray => ToDashValue(Progress);

        public string RemainingDashArray => ToDashValue(TotalRemaining);

        /// <summary>
        /// The bands are upper-inclusive: 0.2 or below (including 0) is Insecure, 0.4 is Risky, 0.6
        /// is ModeratelySecure, 0.8 is VerySecure, and anything above 0.8 is OptimallySecure.
        /// </summary>
        public SecurityDashboardLevelResult SecurityDashboardLevelResult
        {
            get
            {
                return AverageScore switch
                {
                    > 0.2 and <= .4 => SecurityDashboardLevelResult.Risky,
                    > 0.4 and <= .6 => SecurityDashboardLevelResult.ModeratelySecure,
                    > .6 and <= .8 => SecurityDashboardLevelResult.VerySecure,
                    > .8 => SecurityDashboardLevelResult.OptimallySecure,
                    _ => SecurityDashboardLevelResult.Insecure
                };
            }
        }

        public int TotalScore => Weakness.Sum(x => x.Score);

        public int TotalScoreMax => Weakness.Sum(x => x.ScoreMax);

        /// <summary>
        /// Scales the score ratio to the 600 length, then trims the gap. For example, 45/60 × 600 =
        /// 450, which becomes 435.
        /// </summary>
        private int Progress => TotalScoreMax > 0 ? AddDashGap((int)Math.Round((double)TotalScore / TotalScoreMax * SemicircleDashLength)) : 0;

        /// <summary>
        /// This is computed from the already trimmed Progress. For example, 600 - 435 = 165, which
        /// becomes 150.
        /// </summary>
        private int TotalRemaining => AddDashGap(SemicircleDashLength - Progress);

        public static string GetCategorySpecificTitle(SecurityReportCategory category)
        {
            return category switch
            {
                SecurityReportCategory.RepositoryConfiguration => UIResources.gbDatasourceSecurityScore,
                SecurityReportCategory.ApplicationConfiguration => UIResources.gbApplicationSecurityScore,
                _ => UIResources.gbSecurityScore
            };
        }

        /// <summary>
        /// The gap is subtracted only when the result stays at or above zero: 15 becomes 0, while
        /// 10 stays 10.
        /// </summary>
        public int AddDashGap(int value)
        {
            return value - DashGap >= 0 ? value - DashGap : value;
        }

        public void AddWeakness(SecurityWeakness weakness)
        {
            Weakness.Add(weakness);
        }

        /// <summary>
        /// The new list holds the same entry objects as this one, and MoreInfo starts empty.
        /// </summary>
        public SecurityDashboardInfoEntity GetCategorySpecificEntity(SecurityReportCategory category)
        {
            return new SecurityDashboardInfoEntity()
            {
                Title = GetCategorySpecificTitle(category),
                Weakness = Weakness.Where(x => x.Category == category).ToList()
            };
        }

        public string ToDashValue(int value)
        {
            return $"{value}, {this.SemicircleDashLength}";
        }
    }
}
