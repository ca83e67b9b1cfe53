/*
 * Builds the HTML for the local security dashboard, which only administrators can see. GetData
 * fetches a SecurityDashboardInfoEntity from SecurityDashboardManager. Generate then creates a
 * fresh Handlebars environment, registers CSS for the current theme, a font, an icon and helpers,
 * compiles the main template and renders a model built from that entity. The model holds
 * semicircle score charts and recommendation rows sorted by the saved sort option. While the main
 * template renders, InsertChart and InsertRecommendation write partial templates that
 * PrepareHandlebarHelpers compiled, so that method must run before the template is invoked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using HandlebarsDotNet;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class DataSourceSecurityReportDescriptor : ReportDescriptor
	{
		private const string KbBrarovanUrl       = "https://api.vendor.example/redirection/eb7be76d-2bd2-4317-9d80-d306e7404a1f";
		private const string KbRdmUrl        = "https://api.vendor.example/redirection/b25fe026-019e-4d73-88ac-401d1d3c3b9f";

		/// <summary>
		/// PrepareHandlebarHelpers replaces this dictionary on every Generate call, and the two
		/// insert helpers read it; both sides take registeredTemplatesLock.
		/// </summary>
		private Dictionary<string, HandlebarsTemplate<object, object>> registeredTemplates;
		private readonly object                                        registeredTemplatesLock = new object();

		public DataSourceSecurityReportDescriptor()
		{
			this.ReportID   = new Guid("{E9ACDA90-85D9-4EBD-BE97-F6A48F2B70C5}");
			this.ReportType = ReportType.SecurityDashboard;
			this.Name       = UIResources.lblLocalSecurityDashboard;
			this.SvgName    = Managers.SvgNames.SecuritySettings;
			this.Category   = ReportCategory.Security;
		}

		public override bool IsVisible()
		{
			return CurrentEngine.Context.IsAdministrator;
		}

		public string Generate()
		{
			// Null parameters are passed. The returned Content is null when the fetched data is
			// not a SecurityDashboardInfoEntity.
			var data = this.GetData(null);
			return this.Generate(data, null).Content;
		}

		protected override ReportResult Generate(object data, ReportParameterInfo parameter)
		{
			// Any other data, including null, gives a result with null content instead of
			// throwing.
			if (data is not SecurityDashboardInfoEntity infoEntity)
			{
				return new ReportResult(this, null, parameter);
			}

			// The dark theme picks the black variants of both stylesheets, and every other theme
			// picks the default ones.
			string dashboardCSS      = ThemeManager.Theme == WindowsUITheme.Dark ? "Daldevel.RemoteDesktopManager.Resources.CSS.black.dashboard.min.css"           : "Daldevel.RemoteDesktopManager.Resources.CSS.dashboard.min.css"          ;
			string securityHubCss    = ThemeManager.Theme == WindowsUITheme.Dark ? "Daldevel.RemoteDesktopManager.Resources.CSS.black.security-dashboard.min.css" : "Daldevel.RemoteDesktopManager.Resources.CSS.security-dashboard.min.css";

			var result = new StringBuilder();

			// A new environment on each call keeps the helpers and templates registered below
			// separate from other report renders.
			var handlebars = Handlebars.Create();

			HtmlAssetManager.RegisterExternalCss (handlebars, "cssText"               , ReportDescriptor.GetCssAssetText());
			HtmlAssetManager.RegisterExternalCss (handlebars, "cssTextDashboard"      , HtmlAssetManager.GetAssetHtmlCss(dashboardCSS  , false));
			HtmlAssetManager.RegisterExternalCss (handlebars, "cssSecurityDashboard"  , HtmlAssetManager.GetAssetHtmlCss(securityHubCss, false));
			HtmlAssetManager.RegisterExternalFont(handlebars, "fontText", HtmlAssetManager.GetOpenSansCssFont(false));
			handlebars.RegisterTemplate("image", this.GetSvgIcon());

			// Compares the first argument as an int with the saved sort order, so the template can
			// mark the selected option. With no arguments it returns false.
			handlebars.RegisterHelper("isSortOrderSelected", (context, arguments) => arguments.Length > 0 ? (int)OptionManager.OptionExtension.SecurityDashboardSortOrder == (int)arguments[0] : false);

			// Registers the insert helpers and compiles the partials they write, both of which the
			// main template needs when it runs.
			PrepareHandlebarHelpers(handlebars);

			string content = Managers.ReportManager.GetResourceContent(ReportManager.DataSourceSecurityReportTemplate);
			var template = handlebars.Compile(content);

			var templateModel = GenerateTemplateModel(infoEntity);

			var reportContent = template(templateModel, null);
			result.Append(reportContent);

			return new ReportResult(this, result.ToString(), parameter);
		}

		protected override object GetData(ReportParameterInfo parameter)
		{
			return SecurityDashboardManager.GetSecurityData(CurrentEngine);
		}

		private void PrepareHandlebarHelpers(IHandlebars hbContext)
		{
			hbContext.RegisterHelper("InsertChart", this.InsertChart);

			hbContext.RegisterHelper("InsertRecommendation", this.InsertRecommendation);

			HandlebarsHelper.RegisterHelpers(hbContext);

			lock (registeredTemplatesLock)
			{
				// The partials are compiled in the same environment, so they see the helpers
				// registered above. The whole dictionary is swapped under the lock.
				this.registeredTemplates = new Dictionary<string, HandlebarsTemplate<object, object>>
				{
					{ "SemicircleChart", hbContext.Compile(ReportManager.GetHandlebarPartialTemplateByName("SecurityReportSemicircleChart"))},
					{ "Recommendation", hbContext.Compile(ReportManager.GetHandlebarPartialTemplateByName("SecurityReportRecommendation"))}
				};
			}
		}

		private SecurityReportModel GenerateTemplateModel(SecurityDashboardInfoEntity infoEntity)
		{
			return new SecurityReportModel
			{
				Title = this.Name,
				SemicircleCharts = this.GenerateSemicircleCharts(infoEntity),
				Recommentations = this.GenerateRecommendations(infoEntity),
				KbUrl = KbRdmUrl,
				Resources = new SecurityReportModel.TemplateResources
				{
					Report = UIResources.gbReport,
					ActionItems = UIResources.lblActionItems,
					CompletedItems = UIResources.lblCompletedItems
				}
			};
		}

		private SecurityReportModel.SecurityReportSemicircleChart[] GenerateSemicircleCharts(SecurityDashboardInfoEntity infoEntity)
		{
			// The overall entity comes first, then the DataSource and Client category entities.
			// Null category entities are dropped, so one to three charts result, and Progress and
			// Total both take TotalScore while Remaining takes TotalScoreMax.
			return new[]
				{
					infoEntity,
					infoEntity.GetCategorySpecificEntity(SecurityReportCategory.DataSource),
					infoEntity.GetCategorySpecificEntity(SecurityReportCategory.Client)
				}.Where(entity => entity != null)
				 .Select(entity => new SecurityReportModel.SecurityReportSemicircleChart
				 {
					 Title = entity.Title,
					 ScoreLabel = UIResources.lblScore,
					 ScoreCompletedLabel = UIResources.lblScoreCompleted,
					 ScoreRemainingLabel = UIResources.lblScoreRemaining,
					 Total = entity.TotalScore,
					 Progress = entity.TotalScore,
					 Remaining = entity.TotalScoreMax,
					 ProgressDashArray = entity.ProgressDashArray,
					 RemainingDashArray = entity.RemainingDashArray,
				 })
				 .ToArray();
		}

		private SecurityReportModel.SecurityReportRecommendation[] GenerateRecommendations(SecurityDashboardInfoEntity infoEntity)
		{
			SecurityWeakness[] weaknesses;
			// Name, Score, Severity and Category sort ascending. ScoreDescending and
			// SeverityDescending sort descending, and any unlisted value falls back to severity,
			// highest first. The score sorts break ties on ScoreMax in the same direction.
			switch (OptionManager.OptionExtension.SecurityDashboardSortOrder)
			{
				case SecurityDashboardSortOrder.Name:
					weaknesses = infoEntity.Weakness.OrderBy(x => x.Name).ToArray();
					break;
				case SecurityDashboardSortOrder.Score:
					weaknesses = infoEntity.Weakness.OrderBy(x => x.Score).ThenBy(x => x.ScoreMax).ToArray();
					break;
				case SecurityDashboardSortOrder.ScoreDescending:
					weaknesses = infoEntity.Weakness.OrderByDescending(x => x.Score).ThenByDescending(x => x.ScoreMax).ToArray();
					break;
				case SecurityDashboardSortOrder.Severity:
					weaknesses = infoEntity.Weakness.OrderBy(x => x.Severity).ToArray();
					break;
				case SecurityDashboardSortOrder.Category:
					weaknesses = infoEntity.Weakness.OrderBy(x => x.Category).ToArray();
					break;
				case SecurityDashboardSortOrder.SeverityDescending:
				default:
					weaknesses = infoEntity.Weakness.OrderByDescending(x => x.Severity).ToArray();
					break;
			}

			// The lambda captures this counter and ToArray advances it as it enumerates, so IDs
			// follow the sorted order: "0", "1", "2" and so on.
			int index = 0;
			// A score of 3 out of 5 gives the text "3/5" and Result true. A score of 0 gives
			// Result false whatever ScoreMax is. Severity is also stored lowercased as text.
			return weaknesses.Select(weakness => new SecurityReportModel.SecurityReportRecommendation
						{
							ID = (index++).ToString(),
							WeaknessName = weakness.Name,
							WeaknessScore = $"{weakness.Score}/{weakness.ScoreMax}",
							WeaknessScoreTooltip = UIResources.lblScoreResult,
							SeverityLevel = LocalizationManager.GetEnumText(weakness.Severity),
							SeverityLevelTooltip = UIResources.lblSeverityLevel,
							Passed = weakness.Passed,
							Severity = weakness.Severity.ToString().ToLower(),
							SeverityEnum = weakness.Severity,
							Category = LocalizationManager.GetEnumText(weakness.Category),
							RecommendationMessage = weakness.RecommendationMessage,
							Compliance = new SecurityReportModel.TemplateCompliance { Description = weakness.Compliance, Label = UIResources.gbRelatedTo },
							Result = weakness.Score != 0
						})
						.ToArray();
		}

		private void InsertChart(EncodedTextWriter writer, Context context, Arguments parameters)
		{
			// Only the first argument is used, and anything that is not a chart writes nothing.
			var chart = parameters.First() as SecurityReportModel.SecurityReportSemicircleChart;

			if (chart == null)
			{
				return;
			}

			lock (this.registeredTemplatesLock)
			{
				// Encoding is turned off so the partial's HTML goes out as markup, not escaped
				// text. It is then turned back on for the rest of the main template.
				writer.SuppressEncoding = true;
				writer.Write(this.registeredTemplates["SemicircleChart"](chart, null));
				writer.SuppressEncoding = false;
			}
		}

		private void InsertRecommendation(EncodedTextWriter writer, Context context, Arguments parameters)
		{
			var recommendation = parameters.First() as SecurityReportModel.SecurityReportRecommendation;

			if (recommendation == null)
			{
				return;
			}

			// Works like InsertChart, but renders the Recommendation partial for one
			// recommendation row.
			lock (this.registeredTemplatesLock)
			{
				writer.SuppressEncoding = true;
				writer.Write(this.registeredTemplates["Recommendation"](recommendation, null));
				writer.SuppressEncoding = false;
			}
		}
	}
}
