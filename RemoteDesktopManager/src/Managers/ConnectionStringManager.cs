/*
 * Passes connection string lookups on to ConnectionStringService: the two properties give its
 * lists of password and user id parameter names, and the method hands it a connection string and a
 * set of parameter names for a value.
 */
using System.Collections.Generic;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{

    internal static class ConnectionStringManager
    {
        public static string[] PasswordParamNames => ConnectionStringService.PasswordParamNames;

        public static string[] UserIdParamNames => ConnectionStringService.UserIdParamNames;

        /// <summary>
        /// Either name list above can be passed as paramNames, since a string array is an
        /// IEnumerable of string.
        /// </summary>
        public static string GetParamValueFromConnectionString(string connectionString, IEnumerable<string> paramNames)
        {
            return ConnectionStringService.GetParamValueFromConnectionString(connectionString, paramNames);
        }    
        
    }
}
