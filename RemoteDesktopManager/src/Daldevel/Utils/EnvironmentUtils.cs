using System;

namespace Daldevel.Utils
{
    /// <summary>
    /// The machine's and user's names and the line separator.
    /// </summary>
    public static class EnvironmentUtils
    {
        public static string MachineName => Environment.MachineName;

        public static string UserName => Environment.UserName;

        public static string NewLine => Environment.NewLine;
    }
}
