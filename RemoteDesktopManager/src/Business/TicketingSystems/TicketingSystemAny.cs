using Daldevel.RemoteDesktopManager.Business.PowerShellRun;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.Business.Shared.Ticketing;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Daldevel.RemoteDesktopManager.Business.TicketingSystems
{
    /// <summary>
    /// Represents a ticketing system that can perform various operations.
    /// </summary>
    public abstract class TicketingSystemAny
    {
        /// <summary>
        /// Parameter names passed to the PowerShell script; they must match the script's parameter
        /// names.
        /// </summary>
        internal static class Arguments
        {
            // Arguments related to credentials
            public const string ApiCreds = "apicreds";
            public const string Creds = "creds";
            // Argument for assigned to me existing filter
            public const string AssignedToMe = "assignedToMe";
            // Arguments related to base URI and query
            public const string BaseUri = "baseUri";
            public const string CustomQuery = "customQuery";
        }

        public TicketingSortClauses SortClauses { get; set; } = new TicketingSortClauses();

        /// <summary>
        /// Gets or sets a value indicating whether the ticket is assigned to the current user.
        /// </summary>
        public bool IsAssignedToMe { get; set; }

        /// <summary>
        /// Gets or sets the text that the long description of a ticket must contain.
        /// </summary>
        public string LongDescriptionContains { get; set; }

        /// <summary>
        /// Gets a list of TicketingSystemField objects that represent the fields in the ticketing system.
        /// </summary>
        public abstract List<TicketingSystemField> TicketingSystemFields { get; }

        /// <summary>
        /// Gets or sets the text that the short description of a ticket must contain.
        /// </summary>
        public string ShortDescriptionContains { get; set; }

        /// <summary>
        /// Builds the query based on the provided parameters.
        /// </summary>
        /// <param name="parameters">A dictionary containing the parameters for building the query.</param>
        /// <returns>A dictionary containing the built query.</returns>
        public abstract IDictionary<string, object> BuildQuery(IDictionary<string, object> parameters);

        /// <summary>
        /// Retrieves the default parameters for the ticketing system.
        /// </summary>
        /// <returns>A dictionary containing the default parameters.</returns>
        public abstract IDictionary<string, object> GetDefaultParameters();

        /// <summary>
        /// Get the script.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetScript();

        /// <summary>
        /// Constructor for initializing a new instance of the <see cref="TicketingSystemAny"/> class.
        /// </summary>
        protected TicketingSystemAny()
        {
        }

        /// <summary>
        /// Invokes the ticketing system with the specified invocation information.
        /// </summary>
        /// <param name="invocationInfo">The invocation information.</param>
        /// <returns>The execution results of the ticketing system.</returns>
        internal TicketingSystemExecutionResults InvokeTicketingSystem(TicketingSystemInvocationInfo invocationInfo)
        {
            // An empty script in the invocation falls back to the subclass's own script.
            if (string.IsNullOrEmpty(invocationInfo.Script))
            {
                // no script provided in invocationInfo. Default to that of the class
                invocationInfo.Script = GetScript();
            }

            // Default parameters are used only when there is neither a custom query nor any
            // parameters.
            if (string.IsNullOrEmpty(invocationInfo.CustomQuery)
                && (invocationInfo.ParameterPairs == null || invocationInfo.ParameterPairs.Count == 0))
            {
                invocationInfo.ParameterPairs = GetDefaultParameters();
            }

            // Copies the caller's parameters and then overwrites baseUri, creds and apicreds, so
            // those three always come from the invocation info.
            var updatedParameterPairs = new Dictionary<string, object>(invocationInfo.ParameterPairs ?? new Dictionary<string, object>())
            {
                [Arguments.BaseUri] = invocationInfo.BaseUri,
                [Arguments.Creds] = invocationInfo.ScriptCreds,
                [Arguments.ApiCreds] = invocationInfo.ApiCreds,
            };

            // Read parameterPairs to update properties allowing for a dynamic clause setup 
            if (updatedParameterPairs.TryGetValue(Arguments.AssignedToMe, out var assignedToMeObj))
            {
                // Any value that is not a boolean, including the string "true", turns the filter
                // off.
                if (assignedToMeObj is bool assignedToMe)
                {
                    this.IsAssignedToMe = assignedToMe;
                }
                else
                {
                    this.IsAssignedToMe = false;
                }
                // Remove AssignedToMe parameter so that it doesn't go to the script
                updatedParameterPairs.Remove(Arguments.AssignedToMe);
            }

            // A custom query is passed through as is and skips BuildQuery; otherwise BuildQuery
            // decides the final parameter set.
            if (!string.IsNullOrEmpty(invocationInfo.CustomQuery))
            {
                updatedParameterPairs[Arguments.CustomQuery] = invocationInfo.CustomQuery;
            }
            else
            {
                updatedParameterPairs = new Dictionary<string, object>(BuildQuery(updatedParameterPairs));
            }

            // Always uses a default context, so runs go to a runspace with https and the default
            // port.
            var executionResults =
                PowerShellRunspaceManager.ExecuteScript(
                    PowerShellRunspaceManager.CreateRunspace(new PowerShellRunspaceExecutionContext()),
                    invocationInfo.Script, updatedParameterPairs);

            var executionResultsTS = new TicketingSystemExecutionResults(executionResults.ExecutionInfo);

            if (!executionResults.Success)
            {
                LogManager.LogError(executionResults.ExecutionInfo.ExecutionMessage);
                return executionResultsTS;
            }

            if (executionResults.PSOutput == null)
            {
                return executionResultsTS;
            }

            // Each string output is read as JSON; a later object overwrites the tickets and status
            // of an earlier one.
            foreach (var pso in executionResults.PSOutput)
            {
                if (pso.BaseObject is string jsonString)
                {
                    try
                    {
                        var output = JsonSerializer.Deserialize<TicketingSystemPSOutput>(jsonString)
                            ?? throw new JsonException("JSON output is null.");

                        executionResultsTS.Tickets = new List<TicketingServiceTicket>(output.Tickets ?? Enumerable.Empty<TicketingServiceTicket>());

                        executionResultsTS.ExecutionInfo.HttpStatusCode = output.HttpStatusCode;
                        executionResultsTS.ExecutionInfo.HttpStatusMessage = output.HttpStatusMessage;
                        executionResultsTS.ExecutionInfo.Success = output.Success;
                        executionResultsTS.TotalResults = output.TotalResults;
                        executionResultsTS.NextPageUri = output.NextPageUri;
                        executionResultsTS.ExecutionInfo.ExecutionMessage = output.ExecutionMessage;
                    }
                    catch (JsonException ex)
                    {
                        executionResultsTS.ExecutionInfo.ExceptionMessage = $"Error deserializing JSON: {ex.Message}";
                    }
                }
                else
                {
                    // Non-string output only records an error message; tickets and Success from
                    // other objects are left as they are.
                    executionResultsTS.ExecutionInfo.ExceptionMessage =
                        $"Unexpected BaseObject type: {pso.BaseObject.GetType()}";
                }
            }

            return executionResultsTS;
        }
    }
}
