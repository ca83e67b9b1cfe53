/*
 * Opens a PowerShell runspace for a chosen run mode and runs scripts in it, packaging output and
 * failures into a result object instead of letting errors propagate. CreateRunspace must be called
 * first, and its opened runspace is then passed to ExecuteScript, which does not dispose it.
 * Verbose output goes to the debug log, while errors from the script's error stream or from thrown
 * exceptions are recorded in the execution info.
 */
using Daldevel.RemoteDesktopManager.Business.PowerShellRun;
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class PowerShellRunspaceManager
    {
        public static Runspace CreateRunspace(PowerShellRunspaceExecutionContext context)
        {
            ArgumentNullException.ThrowIfNull(context, nameof(context));

            Runspace runspace;
            // Only the Windows PowerShell mode yields a runspace; the in-process PowerShell Core
            // mode and any other value throw NotImplementedException.
            switch (context.RunMode)
            {
                case PowerShellRunspaceMode.PowerShell:
                    runspace = RunspaceFactory.CreateRunspace();
                    break;
                case PowerShellRunspaceMode.PowerShellCoreInProcess:
                    throw new NotImplementedException("The specified run mode is not implemented.");
                default:
                    throw new NotImplementedException($"The specified run mode {context.RunMode} is not implemented.");
            }

            // Opened here so callers receive a runspace ready to execute commands.
            runspace.Open();

            return runspace;
        }

        public static PowerShellScriptExecutionResult ExecuteScript(Runspace runspace, string script, System.Collections.IDictionary Arguments)
        {
            RunspaceExecutionResult info = new RunspaceExecutionResult();
            PowerShellScriptExecutionResult result = new PowerShellScriptExecutionResult();

            using (PowerShell powerShell = PowerShell.Create())
            {
                powerShell.Runspace = runspace;

                try
                {
                    powerShell.AddScript(script);
                    powerShell.AddParameters(Arguments);
                    // Under an attached debugger the Verbose switch is added, so the script's
                    // verbose messages reach the stream logged below.
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        powerShell.AddParameter("Verbose");
                    }

                    var result2 = powerShell.Invoke();

                    foreach (VerboseRecord item in powerShell.Streams.Verbose)
                    {
                        LogManager.LogDebug(item.Message);
                    }

                    // Any error record marks the run as failed even if the script produced output,
                    // and PSOutput is then left unset.
                    if (powerShell.Streams.Error.Count > 0)
                    {
                        foreach (ErrorRecord erMsg in powerShell.Streams.Error)
                        {
                            info.PowerShellErrorMessages.Add(erMsg.ToString());
                        }

                        info.Success = false;
                        info.ExecutionMessage = Properties.MsgResources.ScriptExecutionResultedInErrors;
                    }
                    else
                    {
                        result.PSOutput = result2;
                        info.Success = true;
                    }
                }
                catch (RuntimeException rtEx)
                {
                    // Exceptions thrown while adding or invoking the script become failed results
                    // carrying the message and stack trace, so callers only need to inspect
                    // ExecutionInfo.
                    info.Success = false;
                    info.ExecutionMessage = string.Format(Properties.MsgResources.RuntimeErrorOccurredX, rtEx.Message);
                    info.StackTrace = rtEx.StackTrace;
                }
                catch (Exception ex)
                {
                    info.Success = false;
                    info.ExecutionMessage = string.Format(Properties.MsgResources.UnexpectedErrorOccurredX, ex.Message);
                    info.StackTrace = ex.StackTrace;
                }

                result.ExecutionInfo = info;
                return result;
            }
        }
    }
}
