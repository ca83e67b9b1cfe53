// Stand-in for the Jira REST client (package Atlassian.SDK, not served by NuGet): the client, its filter
// and issue services and the few objects the core reads. No Jira server can be had here: every call
// fails as not reachable.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Atlassian.Jira.Remote;

namespace Atlassian.Jira
{
    /// <summary>A client of one Jira server.</summary>
    public class Jira
    {
        private Jira(string url)
        {
            Url = url;
            Filters = new JiraFilterService(this);
            Issues = new IssueService(this);
        }

        public string Url { get; }

        public IJiraFilterService Filters { get; }

        public IIssueService Issues { get; }

        public static Jira CreateRestClient(string url, string username = null, string password = null, JiraRestClientSettings settings = null)
        {
            return new Jira(url);
        }

        internal Task<T> NotReachable<T>()
        {
            return Task.FromException<T>(new HttpRequestException("The Jira server " + Url + " is not reachable: this build has no Jira client."));
        }
    }

    public class JiraRestClientSettings
    {
        public IDictionary<string, ICustomFieldValueSerializer> CustomFieldSerializers { get; } = new Dictionary<string, ICustomFieldValueSerializer>();
    }

    public interface IJiraFilterService
    {
        Task<JiraFilter> GetFilterAsync(string filterId, CancellationToken token = default);

        Task<IEnumerable<JiraFilter>> GetFavouritesAsync(CancellationToken token = default);

        Task<IPagedQueryResult<Issue>> GetIssuesFromFilterAsync(string filterId, int? maxIssues = null, int startAt = 0, CancellationToken token = default);
    }

    public interface IIssueService
    {
        Task<IPagedQueryResult<Issue>> GetIssuesFromJqlAsync(IssueSearchOptions options, CancellationToken token = default);
    }

    internal class JiraFilterService(Jira jira) : IJiraFilterService
    {
        public Task<JiraFilter> GetFilterAsync(string filterId, CancellationToken token = default) => jira.NotReachable<JiraFilter>();

        public Task<IEnumerable<JiraFilter>> GetFavouritesAsync(CancellationToken token = default) => jira.NotReachable<IEnumerable<JiraFilter>>();

        public Task<IPagedQueryResult<Issue>> GetIssuesFromFilterAsync(string filterId, int? maxIssues = null, int startAt = 0, CancellationToken token = default) => jira.NotReachable<IPagedQueryResult<Issue>>();
    }

    internal class IssueService(Jira jira) : IIssueService
    {
        public Task<IPagedQueryResult<Issue>> GetIssuesFromJqlAsync(IssueSearchOptions options, CancellationToken token = default) => jira.NotReachable<IPagedQueryResult<Issue>>();
    }

    public class JiraFilter
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class Issue
    {
        public ComparableString Key { get; set; }

        public string Project { get; set; }

        public string Summary { get; set; }

        public string Description { get; set; }
    }

    public class ComparableString
    {
        public ComparableString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }

    public interface IPagedQueryResult<T> : IEnumerable<T>
    {
        int ItemsPerPage { get; }

        int StartAt { get; }

        int TotalItems { get; }
    }

    public class IssueSearchOptions
    {
        public IssueSearchOptions(string jql)
        {
            Jql = jql;
        }

        public string Jql { get; }

        public int? MaxIssuesPerRequest { get; set; }

        public int StartAt { get; set; }

        public bool ValidateQuery { get; set; } = true;

        public bool FetchBasicFields { get; set; } = true;

        public IList<string> AdditionalFields { get; set; }
    }
}

namespace Atlassian.Jira.Remote
{
    /// <summary>Turns a custom field's value into the text shown.</summary>
    public interface ICustomFieldValueSerializer
    {
    }

    /// <summary>Reads a custom field holding one object through the named property.</summary>
    public class SingleObjectCustomFieldValueSerializer(string propertyName) : ICustomFieldValueSerializer
    {
        public string PropertyName { get; } = propertyName;
    }

    /// <summary>Reads a custom field holding a list of objects through the named property.</summary>
    public class MultiObjectCustomFieldValueSerializer(string propertyName) : ICustomFieldValueSerializer
    {
        public string PropertyName { get; } = propertyName;
    }
}
