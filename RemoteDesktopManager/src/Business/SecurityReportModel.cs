/*
 * Holds a security report for rendering: title, knowledge base link, text resources, semicircle
 * charts and a list of recommendations. The completed and to-do views split that list on Passed
 * and are recomputed on every read, so they follow later changes to Recommentations.
 * Recommentations must be set before either view is read, because Where rejects a null source.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityReportModel
    {
        public string KbUrl;
        public SecurityReportRecommendation[] Recommentations;

        public TemplateResources Resources;
        public SecurityReportSemicircleChart[] SemicircleCharts;
        public string Title;

        /// <summary>
        /// Keeps items whose Passed is true, in their original order; Result plays no part in the
        /// split.
        /// </summary>
        public SecurityReportRecommendation[] RecommentationsCompleted =>
            Recommentations
                .Where(item =>
                {
                    return item.Passed;
                })
                .ToArray();

        /// <summary>
        /// The complement of RecommentationsCompleted: together the two views hold every item
        /// exactly once.
        /// </summary>
        public SecurityReportRecommendation[] RecommentationsToDo =>
            Recommentations
                .Where(item =>
                {
                    return !item.Passed;
                })
                .ToArray();

        public class SecurityReportRecommendation
        {
            public string Category;
            public TemplateCompliance Compliance;
            public string ID;
            public TemplateLink KbUrl;
            public bool Passed;
            public string RecommendationMessage;
            public bool Result;
            public string Severity;
            public string SeverityColor;

            public SeverityLevel SeverityEnum;
            public string SeverityLevel;
            public string SeverityLevelTooltip;
            public TemplateLink Url;
            public string WeaknessName;
            public string WeaknessScore;
            public string WeaknessScoreTooltip;
        }

        public class SecurityReportSemicircleChart
        {
            public string CenterText;
            public int Progress;
            public string ProgressDashArray;
            public int Remaining;
            public string RemainingDashArray;
            public string ScoreCompletedLabel;
            public string ScoreLabel;
            public string ScoreRemainingLabel;
            public string Title;
            public double Total;
        }

        public class TemplateCompliance
        {
            public string Description;
            public string Label;
        }

        /// <summary>
        /// Pairs display text with a Uri; the recommendation fields KbUrl and Url both use this
        /// type.
        /// </summary>
        public class TemplateLink
        {
            public string Label;
            public Uri Url;
        }

        public class TemplateResources
        {
            public string ActionItems;
            public string CompletedItems;
            public string Report;
        }
    }
}
