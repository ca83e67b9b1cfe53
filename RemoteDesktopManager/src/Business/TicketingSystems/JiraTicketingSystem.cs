/*
 * Connects ITicketingSystem to a Jira server through the Atlassian.Jira REST client, reading a
 * single filter, the user's favourite filters, and pages of issues turned into
 * TicketingServiceTicket objects. The client is built once in the constructor and shared by all
 * methods. If building it fails, it stays null and each method returns null or an empty array
 * without contacting the server. Each async call runs through Task.Run and is awaited with
 * .Result, so callers stay synchronous. The public GetTickets shows a cancellable wait dialog. The
 * private overload then fetches 100 issues per request and calls itself for each further page.
 */
using Atlassian.Jira;
using Atlassian.Jira.Remote;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.Business.Shared.Ticketing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.TicketingSystems
{
    public class JiraTicketingSystem : ITicketingSystem
    {
        private readonly Jira client;

        public JiraTicketingSystem(string serverUri, string userName, string password)
        {
            try
            {
                var restSettings = new JiraRestClientSettings();
                // Single and multi user picker custom field values are read through their
                // displayName property.
                restSettings.CustomFieldSerializers["com.atlassian.jira.plugin.system.customfieldtypes:userpicker"] = new SingleObjectCustomFieldValueSerializer("displayName");
                restSettings.CustomFieldSerializers["com.atlassian.jira.plugin.system.customfieldtypes:multiuserpicker"] = new MultiObjectCustomFieldValueSerializer("displayName");

                client = Jira.CreateRestClient(serverUri, userName, password, restSettings);
            }
            catch (Exception e)
            {
                // The error is only logged and not rethrown, which leaves client null.
                LogManager.LogSilentErrorWithoutErrorHandling(e);
            }
        }

        public TicketingServiceFilter GetFilter(string filterID)
        {
            if (client == null || string.IsNullOrEmpty(filterID))
            {
                return null;
            }

            try
            {
                // The request runs on a thread-pool thread and the caller blocks on .Result. A
                // failure arrives wrapped in an AggregateException, which the general catch logs
                // before null is returned.
                var filter = Task.Run(async () =>
                {
                    return await client.Filters.GetFilterAsync(filterID).ConfigureAwait(true);
                }).Result;

                if (filter == null)
                {
                    return null;
                }

                return new TicketingServiceFilter(filter.Id, filter.Name, filter.Description);
            }
            catch (Exception e)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(e);
            }

            return null;

        }

        public TicketingServiceFilter[] GetFilters()
        {
            if (client == null)
            {
                return Array.Empty<TicketingServiceFilter>();
            }

            try
            {
                var filters = Task.Run(async () =>
                {
                    return await client.Filters.GetFavouritesAsync().ConfigureAwait(true);
                }).Result;

                // A null favourites list becomes an empty array, so this method never returns
                // null.
                return filters?.Select(filter => new TicketingServiceFilter(filter.Id, filter.Name, filter.Description)).ToArray() ?? Array.Empty<TicketingServiceFilter>();
            }
            catch (Exception e)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(e);
            }

            return Array.Empty<TicketingServiceFilter>();
        }

        public TicketingServiceTicket[] GetTickets(string filterID, int maxResult = -1)
        {
            CancellationTokenSource cancellationTokenSource;
            TicketingServiceTicket[] tickets = Array.Empty<TicketingServiceTicket>();

            try
            {
                cancellationTokenSource = new CancellationTokenSource();

                // The first callback fetches while the dialog shows. The second cancels the token
                // that the private overload passes to Task.Run and to every Jira request.
                UIManager.ShowCancellableWaitProgress(MsgResources.FetchingTickets, () =>
                {
                    tickets = GetTickets(filterID, cancellationTokenSource, null, 0, maxResult);
                }, () =>
                {
                    cancellationTokenSource.Cancel();
                });
            }
            catch (TaskCanceledException)
            {
                //ignore
                return tickets;
            }
            catch (Exception e)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(e);
            }

            return tickets;
        }

        private TicketingServiceTicket[] GetTickets(string filterID, CancellationTokenSource cancellationTokenSource,
                                                    List<TicketingServiceTicket> tickets = null, int index = 0, int maxResult = -1)
        {
            if (client == null || string.IsNullOrEmpty(filterID))
            {
                return Array.Empty<TicketingServiceTicket>();
            }

            try
            {
                Task<IPagedQueryResult<Issue>> tasks = null;
                List<TicketingServiceTicket> result = null;

                // "no_filter" is a sentinel ID: instead of a saved filter, every issue is searched
                // by JQL, newest created first.
                if (filterID == "no_filter")
                {
                    // Search all issues and ordered it by Date desc
                    if (tickets == null)
                    {
                        tickets = new List<TicketingServiceTicket>();
                    }

                    tasks = Task.Run(async () =>
                    {
                        // Each page requests 100 issues starting at index, skips JQL validation,
                        // and loads only key, project, summary and description.
                        var arguments = new IssueSearchOptions("order by created DESC")
                        {
                            MaxIssuesPerRequest = 100,
                            StartAt = index,
                            ValidateQuery = false,
                            FetchBasicFields = false,
                            AdditionalFields = new List<string>()
                            {
                                "key",
                                "project",
                                "summary",
                                "description"
                            }
                        };

                        return await client.Issues.GetIssuesFromJqlAsync(arguments, cancellationTokenSource.Token).ConfigureAwait(true);
                    }, cancellationTokenSource.Token);

                    result = tasks.Result?.Select(issue => new TicketingServiceTicket(issue.Key.Value, issue.Project, issue.Summary, issue.Description)).ToList();
                }
                else
                {
                    if (tickets == null)
                    {
                        tickets = new List<TicketingServiceTicket>();
                    }

                    tasks = Task.Run(async () =>
                    {
                        return await client.Filters.GetIssuesFromFilterAsync(filterID, 100, index, cancellationTokenSource.Token).ConfigureAwait(true);
                    }, cancellationTokenSource.Token);

                    result = tasks.Result?.Select(issue => new TicketingServiceTicket(issue.Key.Value, issue.Project, issue.Summary, issue.Description)).ToList();
                }

                // A null page stops paging and returns what earlier pages collected.
                if (result == null)
                {
                    return tickets.ToArray();
                }

                // With a limit, only the remaining room is taken. For example, with maxResult 150
                // and 100 tickets already held, at most 50 come from this page.
                tickets.AddRange(maxResult == -1 ? result : result.Take(maxResult - tickets.Count));

                // Dont wait for the maxResult if -1;
                int totalResults = tasks.Result.ItemsPerPage + tasks.Result.StartAt;
                // The next offset is StartAt plus ItemsPerPage. Without a limit, paging continues
                // while TotalItems exceeds that offset: 250 items give pages at 0, 100 and 200,
                // then stop at 300. With a limit, paging continues while the offset is below
                // maxResult: 150 gives offsets 0 and 100, then stops at 200.
                if ((tasks.Result.TotalItems > totalResults && maxResult == -1)
                    || (totalResults < maxResult && maxResult != -1))
                {
                    // The same list is passed down, so the deeper call returns every earlier
                    // ticket plus its own pages.
                    tickets = GetTickets(filterID, cancellationTokenSource, tickets, totalResults, maxResult).ToList();
                }

                return tickets.ToArray();
            }
            catch (TaskCanceledException)
            {
                // A cancelled or failed request still returns the tickets this call had collected,
                // after the error is shown to the user.
                UIManager.ShowErrorMessage(MsgResources.ErrorWhileFetchingTickets);
                return tickets?.ToArray() ?? Array.Empty<TicketingServiceTicket>();
            }
            catch (Exception e)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(e);
                UIManager.ShowErrorMessage(MsgResources.ErrorWhileFetchingTickets);
                return tickets?.ToArray() ?? Array.Empty<TicketingServiceTicket>();
            }
        }
    }
}
