/*
 * Builds ticketing clients from data source settings and loads ServiceNow tickets into a bound
 * list. DoServiceNow reads the server address and API client credentials from the data source
 * settings and the login from the user settings. It then gets a generic ticketing object from
 * GetTicketingSystemAny, fills its parameters with the field list, table, assignment flag and row
 * limit, invokes it, and replaces the list contents. The two GetTicketingServiceSystem overloads
 * build only a Jira client and return null for any other type.
 */
using RemoteDesktopManager.Business.Shared.Ticketing;

using System;
using System.Management.Automation;

using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.TicketingSystems;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class TicketingServiceManager
{
    /// <summary>
    /// Returns false without touching the list when the data source is not configured for
    /// ServiceNow or the user has no ServiceNow username or password. True means the list was
    /// cleared and refilled with the results. A null engine falls back to the data source engine.
    /// </summary>
    public static bool DoServiceNow(ConnectionEngine engine, SortableBindingList<TicketingServiceTicket> bindingList, TicketingServiceFilterModes ticketFilterMode)
    {
        if (engine == null)
        {
            engine = EngineCurrencyManager.DataSourceEngine;
        }
        var settings = engine.Context.DataSourceSettings;

        if (settings.TicketingServiceType != TicketingServiceType.ServiceNow)
        {
            return false;
        }

        var serviceUri = new Uri(settings.TicketingServiceNowServerUri);
        var serviceClientId = settings.TicketingServiceNowClientId;

        var clientSecret = StringUtils.ToSecureString(settings.TicketingServiceNowClientSecret);

        var userSettings = engine.Context.UserSettings;
        if (string.IsNullOrEmpty(userSettings.ServiceNowUsername) || string.IsNullOrEmpty(userSettings.ServiceNowPassword))
        {
            return false;
        }

        var username = userSettings.ServiceNowUsername;
        var password = StringUtils.ToSecureString(userSettings.ServiceNowPassword);

        var ticketingServiceAny = GetTicketingSystemAny(TicketingServiceType.ServiceNow);

        // Joins the field names with commas, so fields A, B and C give "A,B,C".
        var fieldsString = String.Empty;
        foreach (var field in ticketingServiceAny.TicketingSystemFields)
        {
            if (fieldsString.Length > 0)
            {
                fieldsString += ",";
            }
            fieldsString += field.Name;
        }

        var ticketingSystemParams = new TicketingSystemInvocationInfo
        {
            ParameterPairs = ticketingServiceAny.GetDefaultParameters(),
            BaseUri = serviceUri,
            ScriptCreds = new PSCredential(username, password),
            ApiCreds = new PSCredential(serviceClientId, clientSecret)
        };

        // Asks for results ordered by creation time; what the true flag means is decided by
        // AddSortClause.
        ticketingServiceAny.SortClauses.AddSortClause("CreationDateTime", true);

        var tables = string.Empty;
        // Incident, Problem or Change picks its table directly. All defers to the mode stored in
        // the data source settings, and if that is also All, the table stays an empty string.
        switch (ticketFilterMode)
        {
            case TicketingServiceFilterModes.All:
            {
                switch (settings.TicketingServiceFilterMode)
                {
                    case TicketingServiceFilterModes.Incident:
                        tables = "incident";
                        break;
                    case TicketingServiceFilterModes.Problem:
                        tables = "problem";
                        break;
                    case TicketingServiceFilterModes.Change:
                        tables = "change_request";
                        break;
                }
            }
                break;
            case TicketingServiceFilterModes.Incident:
                tables = "incident";
                break;
            case TicketingServiceFilterModes.Problem:
                tables = "problem";
                break;
            case TicketingServiceFilterModes.Change:
                tables = "change_request";
                break;
        }

        ticketingSystemParams.ParameterPairs["table"] = tables;
        ticketingSystemParams.ParameterPairs["assignedToMe"] = userSettings.ServiceNowAssignedToMe;
        ticketingSystemParams.ParameterPairs["fields"] = fieldsString;
        // Caps one query at 1000 tickets.
        ticketingSystemParams.ParameterPairs["limit"] = 1000;

        var results = ticketingServiceAny.InvokeTicketingSystem(ticketingSystemParams);
        // The list is cleared only after the query returns, so an exception from
        // InvokeTicketingSystem leaves the previous tickets in place.
        bindingList.Clear();
        bindingList.AddRange(results.Tickets);
        return true;
    }

    /// <summary>
    /// Only a null settings object returns null here; unlike the other overload, the URI and
    /// credentials are not checked for emptiness.
    /// </summary>
    public static ITicketingSystem GetTicketingServiceSystem(DataSourceSettings dataSourceSettings)
    {
        if (dataSourceSettings == null)
            return null;

        var serverURI = dataSourceSettings.TicketingServiceServerUri;
        var username = dataSourceSettings.TicketingServiceUsername;
        var password = dataSourceSettings.TicketingServicePassword;

        return dataSourceSettings.TicketingServiceType == TicketingServiceType.Jira
            ? new JiraTicketingSystem(serverURI, username, password)
            : null;
    }

    /// <summary>
    /// Returns null when any of the address, username or password is null or empty, or when the
    /// type is not Jira.
    /// </summary>
    public static ITicketingSystem GetTicketingServiceSystem(string serverURI, string username, string password, TicketingServiceType ticketingServiceType)
    {
        if (string.IsNullOrEmpty(serverURI) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            return null;

        return ticketingServiceType == TicketingServiceType.Jira
            ? new JiraTicketingSystem(serverURI, username, password)
            : null;
    }

    /// <summary>
    /// Each call creates a new ServiceNow instance; every other type gets null.
    /// </summary>
    public static TicketingSystemAny GetTicketingSystemAny(TicketingServiceType ticketingServiceType)
    {
        return ticketingServiceType == TicketingServiceType.ServiceNow
            ? new TicketingSystemServiceNow()
            : null;
    }
}
