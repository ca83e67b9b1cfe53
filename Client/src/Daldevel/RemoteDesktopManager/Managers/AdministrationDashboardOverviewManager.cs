/*
 * Builds the administration dashboard as an HTML string. It fills a DashboardModel with info cards
 * (users, user groups, administrators, vaults, licenses) and an entry card of administration log
 * entries, then renders the model through a Handlebars template with a theme-dependent stylesheet.
 * GenerateDashboardHtml drives the flow: it materializes both lazily yielded card sequences inside
 * its try block, so all data access happens there, then compiles and runs the template under the
 * invariant culture. The rendered result is also kept in the public static DashboardHtml field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Payments.Models.v1;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.Utils;
using HandlebarsDotNet;

namespace	Daldevel.RemoteDesktopManager.Managers
{
		public	static	class	AdministrationDashboardOverviewManager
		{
				/// <summary>
				/// Assigned only after a successful render, so after a cancelled call it still
				/// holds the previous HTML, or null if nothing was rendered yet.
				/// </summary>
				public	static	string	DashboardHtml;

				/// <summary>
				/// Both bounds are recomputed on every access rather than cached: the end comes
				/// from the Yesterday filter and the start from the LastWeek filter.
				/// </summary>
				private	static	DateTime?	EndDate	=>	BusinessManager.HelperService.GetEndDate(DateFilter.Yesterday,	null);
				private	static	DateTime?	StartDate	=>	BusinessManager.HelperService.GetStartDate(DateFilter.LastWeek,	null);

				public	static	string	GenerateDashboardHtml(bool	getPamCheckOuts	=	false,	bool	getAccessRequests	=	false,	bool	todos	=	false)
				{
						var	dashboard	=	new	DashboardModel()
						{
								DashboardTitle			=	UIResources.gbDashboard,
								RefreshDashboard		=	ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Refresh,	"Administration"),
								RefreshSVGData			=	ImageResources.GetSvgRaw(SvgNames.Refresh),
								SaveAs							=	ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.SaveAs,	"Administration"),
								SaveAsSVGData				=	ImageResources.GetSvgRaw(SvgNames.Save),
						};

						string	cssText;
						try
						{
								// ToArray forces both iterators to run here, so a
								// UserCancelConnectionException raised while querying is caught
								// below rather than escaping later during rendering.
								dashboard.InfoCards		=	GenerateInfoCards().ToArray();
								dashboard.EntriesCards	=	GenerateEntriesCards().ToArray();
						}
						catch	(UserCancelConnectionException	e)
						{
								LogManager.HandleException(e);
								// On cancellation the caller gets an empty string and
								// DashboardHtml is left untouched.
								return	string.Empty;
						}

						if	(ThemeManager.Theme	==	WindowsUITheme.Black)
						{
								cssText	=	HtmlAssetManager.GetAssetHtmlCss("Daldevel.RemoteDesktopManager.Resources.CSS.black.dashboard.min.css");
						}
						else
						{
								cssText	=	HtmlAssetManager.GetAssetHtmlCss("Daldevel.RemoteDesktopManager.Resources.CSS.dashboard.min.css");
						}


						// The template runs under the invariant culture so numbers and text it
						// formats do not vary with the user's locale; the previous culture is put
						// back once rendering finishes.
						var	prevCulture	=	Thread.CurrentThread.CurrentCulture;
						Thread.CurrentThread.CurrentCulture	=	CultureInfo.InvariantCulture;


						// A new Handlebars environment is built on each call, and the stylesheet
						// and helpers are registered on it before the template is compiled against
						// it.
						var	handebars	=	Handlebars.Create();
						HtmlAssetManager.RegisterExternalCss(handebars,	"cssText",	cssText);
						HandlebarsHelper.RegisterHelpers(handebars);
						var	templateResult	=	handebars.Compile(ReportManager.GetResourceContent("Daldevel.RemoteDesktopManager.Resources.Reports.Dashboard.hbs"));
						var	strReport	=	new	StringBuilder();
						strReport.Append(templateResult(dashboard));

						Thread.CurrentThread.CurrentCulture	=	prevCulture;

						DashboardHtml	=	strReport.ToString();

						return	DashboardHtml;
				}

				/// <summary>
				/// Lazy iterator that yields at most one card, covering log entries between the
				/// LastWeek start and the Yesterday end, with both bounds converted to UTC for the
				/// filter.
				/// </summary>
				private	static	IEnumerable<DashboardEntryCard>	GenerateEntriesCards()
				{
						var	filter	=	new	LogAdministrationFilter()
						{
								StartDateUTC	=	StartDate.ConvertLocalTimeToUtc(),
								EndDateUTC		=	EndDate.ConvertLocalTimeToUtc()
						};
						// When the data source is not ready, the log is treated as empty.
						var	logAdministration		=	ConnectionManager.DataSource.IsReady ? ConnectionManager.DataSource.Log.GetAdministrationLog(filter) : Array.Empty<ConnectionLogEntity>();

						// With no log entries no card is yielded, so EntriesCards becomes an empty
						// array.
						if	(logAdministration.Any())
						{
								var	administrationLogCover	=	new	DashboardEntryCard()
								{
										Title	=	UIResources.gbAdministrationLogs,
										Items	=	logAdministration.Select(log=>
												new DashboardEntryItem()
												{
														Title	=	log.Message,
														Details	=	log.LoggedUserName,
														Value		=	FormatManager.FormatDateTime(log.StartDateTime),
														Url			=	ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.NavigateAdministrationLogs),
												})
												.ToArray()
								};
								yield	return	administrationLogCover;
						}
				}

				/// <summary>
				/// Lazy iterator; each card is yielded only when its feature check passes, so the
				/// number of cards varies.
				/// </summary>
				private	static	IEnumerable<DashboardInfoCard>	GenerateInfoCards()
				{
						// Clamped to at least 1, so the vault card never shows zero even when no
						// repositories are listed.
						int	vaultCount	=	Math.Max(RepositoryManager.Repositories.Length, 1);

						// The color is converted to a hex string once and reused for every card's
						// icon and color.
						string	defaultColor	=	((Daldevel.Drawing.Color)System.Drawing.Color.FromArgb(31,	133,	235)).ToHexColor(false);

						if	(SecurityManager.IsUserSupported)
						{
								var	userCover	=	new	DashboardInfoCard()
								{
										Title			=	UIResources.gbUsers,
										SVGData		=	ImageResources.GetSvgRaw(SvgNames.User,	defaultColor),
										Color			=	defaultColor,
										Count			=	UserManager.GetAllUsers(true).Length,
										Hyperlink	=	ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.NavigateUsers),
								};
								yield	return	userCover;
						}

						if	(SecurityManager.IsRoleSupported)
						{
								var	groupeCover	=	new	DashboardInfoCard()
								{
										Title			=	UIResources.gbUserGroups,
										SVGData		=	ImageResources.GetSvgRaw(SvgNames.Roles,	defaultColor),
										Color			=	defaultColor,
										Count			=	RoleManager.GetAllRoles(false).Length,
										Hyperlink	=	ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.NavigateUsergroups),
								};
								yield	return	groupeCover;

								// Unlike the other cards, the administrator card has no hyperlink;
								// it counts users from a second fetch of the full user list.
								var	adminCover	=	new	DashboardInfoCard()
								{
										Title			=	UIResources.gbAdministrators,
										SVGData		=	ImageResources.GetSvgRaw(SvgNames.UserAdmin,	defaultColor),
										Color			=	defaultColor,
										Count			=	UserManager.GetAllUsers(true).Count(user=>user.UserSecurity.IsAdministrator),
								};
								yield	return	adminCover;
						}


						if	(RepositoryManager.IsSupported())
						{
								var	vaultCover	=	new	DashboardInfoCard()
								{
										Title			=	UIResources.lblVaults,
										SVGData		=	ImageResources.GetSvgRaw(SvgNames.Vault,	defaultColor),
										Color			=	defaultColor,
										Count			=	vaultCount,
										Hyperlink	=	ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.NavigateVaults),
								};
								yield	return	vaultCover;
						}


						if	(RegistrationManager.CanShowLicenses())
						{
								// Starts at 0 and stays non-null, so the comparison below is a
								// plain numeric check.
								int?	totalMaximumCount	=	0;
								var	serialList	=	new	List<string>();
								foreach	(DataSourceLicense	dataLicense	in	EngineCurrencyManager.DataSourceEngine.DataSourceSettings.Licenses)
								{
										if	(dataLicense.IsRemoteDesktopManager && !dataLicense.License.IsCountry && !dataLicense.License.IsGlobal)
										{
												if	(dataLicense.License.IsSite)
												{
														switch	(dataLicense.License.Count)
														{
																// Site licenses with a Count of 0 or 98 are skipped
																// outright: they add neither to the maximum nor to
																// the serial list.
																case	0:
																case	98:
																		continue;
														}
												}

												totalMaximumCount	+=	dataLicense.MaximumUsers;
												serialList.Add(dataLicense.Serial);
										}
								}

								// Sums member users across all collected serials; for example, two
								// serials with 3 and 2 member users give 5.
								int	usedCount	=	serialList.Select(UserManager.GetLicenseUsers).Sum(entities=>entities.Count(entity=>entity.IsMember));

								// With qualifying licenses of MaximumUsers 10 and 10 and 5
								// members, the card reads "5 / 20"; a total of zero, including
								// when no license qualifies, shows the unlimited label instead.
								var	licenseCover	=	new	DashboardInfoCard()
								{
										Title				=	UIResources.lblLicenses,
										SVGData			=	ImageResources.GetSvgRaw(SvgNames.RegisterVersion,	defaultColor),
										Color				=	defaultColor,
										SpecialCount	=	totalMaximumCount	>	0	?	$"{usedCount} / {totalMaximumCount}"	:	UIResources.lblUnlimited,
										Hyperlink		=	ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.NavigateAbout),
								};
								yield	return	licenseCover;
						}
				}

		}
}
