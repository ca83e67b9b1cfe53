/*
 * Declares an IService that expands and replaces variables in strings. It exposes variable and
 * environment variable definitions plus host variable names. Replacement can be global,
 * Connection-based, parent-based, URI-specific, ad hoc or import-based. Several methods carry
 * isUri and isAddhoc flags that choose among these replacement modes.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IVariableService : IService
    {
        EnvironmentVariableDefinition[] EnvironmentVariables { get; }
        string HostParentVariable { get; }
        string HostVariable { get; }
        string HostWithoutDomainVariable { get; }
        VariableDefinition[] Variables { get; }
        /// <summary>
        /// Returns a Connection after variables are applied, with the same isUri and isAddhoc flags
        /// as ReplaceVariables.
        /// </summary>
        Connection ApplyVariables(bool isUri, bool isAddhoc, Connection connection);
        string ExpandEnvironmentVariables(string value);
        string ExpandVariables(string value);
        /// <summary>
        /// Retrieve a string without it domain name
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        string GetHostWithoutDomain(string host);
        string FormatAddhoc(string str, bool isUri, Connection connection);
        string FormatGlobal(string value);
        string FormatUri(string str, Connection connection);
        Dictionary<string, string> GetDefaultVariables();
        Dictionary<string, string> GetParentVariables();
        bool HasImportVariables(string value);
        /// <summary>
        /// Works together with HasImportVariables, which reports whether a value contains import
        /// variables before computer is substituted in.
        /// </summary>
        string ReplaceImportVariables(string value, string computer);
        string ReplaceParentVariables(string value, Connection connection, bool isAddhoc);
        string ReplaceVariables(string value, Connection connection);
        /// <summary>
        /// This overload adds the isUri and isAddhoc flags to the two-argument form on the line
        /// above.
        /// </summary>
        string ReplaceVariables(string value, bool isUri, bool isAddhoc, Connection connection);
    }
}
