/*
 * Builds the PowerShell command text that installs the RemoteDesktopManager module for the current
 * user when it is not available, imports it when it is not loaded, and then sets the current data
 * source by its ID. An optional custom script is placed in front of these commands. The class also
 * exposes two settable static flags that other code reads and writes. Building the text needs a
 * current data source, because its ID is embedded in the last command.
 */
using System;
using System.Management.Automation;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Microsoft.Win32;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Powershell manager class
    /// </summary>
    public static partial class PowerShellManager
    {
        #region variables

        private const string ModuleName = "ModuleName";
        /// <summary>
        /// A registry path template whose {0} placeholder is filled in with the last key segment
        /// under the PowerShellSnapIns key.
        /// </summary>
        private const string RemoteDesktopManagerSnapInPath = @"SOFTWARE\Wow6432Node\Microsoft\PowerShell\1\PowerShellSnapIns\{0}";

        #endregion

        #region properties

        /// <summary>
        /// Determines if its the first data source loaded
        /// </summary>
        public static bool IsFirstDataSourceLoaded
        { get; set; }

        /// <summary>
        /// Determines if the powershellwindow is open
        /// </summary>
        public static bool IsPowerShell { get; set; }

        #endregion

        /// <summary>
        /// Opens the PowerShell application
        /// </summary>
        public static void OpenCmdLet()
        {
            throw new PlatformNotSupportedException();
        }

        public static string GetLoadCommand(out bool runAsAdministrator, PowerShellMode powershellmode, PowerShellExecutionMode powerShellExecutionMode, string importModuleCustomScript)
        {
            // The out value is false on every path, so callers never get a request to elevate from
            // this method.
            runAsAdministrator = false;
            // A semicolon is appended so the custom script ends as its own statement, e.g.
            // "Import-Module X" becomes "Import-Module X;" before the install check is
            // concatenated.
            if (!String.IsNullOrEmpty(importModuleCustomScript) && !importModuleCustomScript.EndsWith(";"))
            {
                importModuleCustomScript += ";";
            }

            // The two branches build the same sequence and differ only in how the module name and
            // the data source ID are quoted; the doubled braces in the interpolated strings
            // produce the literal braces of PowerShell script blocks.
            if (powerShellExecutionMode == PowerShellExecutionMode.External)
            {
                //In external we always launch the wrapper to install the module and do the data source set
                return $"{importModuleCustomScript}if (-not (Get-Module -ListAvailable -Name \"RemoteDesktopManager\")){{ Write-Output(\"{MsgResources.InstallingPowerShellModule}\"); Install-Module \"RemoteDesktopManager\" -Scope CurrentUser }};if (-not (Get-Module -Name \"RemoteDesktopManager\")) {{ Import-Module \"'RemoteDesktopManager'\" }};Set-RDMCurrentDataSource -ID \"'{ConnectionManager.DataSource.ID}'\";";
            }
            else
            {
                return $"{importModuleCustomScript}if (-not (Get-Module -ListAvailable -Name \"RemoteDesktopManager\")){{ Write-Output(\"{MsgResources.InstallingPowerShellModule}\"); Install-Module \"RemoteDesktopManager\" -Scope CurrentUser }};if (-not (Get-Module -Name \"RemoteDesktopManager\")) {{ Import-Module \"RemoteDesktopManager\" }};Set-RDMCurrentDataSource -ID \"{ConnectionManager.DataSource.ID}\";";

            }
        }
    }
}
