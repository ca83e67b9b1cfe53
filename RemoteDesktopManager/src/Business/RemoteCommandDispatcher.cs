using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteManagement;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Process-wide registry of commands keyed by name; the dictionary is not locked, so
    /// registration and lookup on different threads are not synchronized.
    /// </summary>
    public static class RemoteCommandDispatcher
    {
        /// <summary>
        /// Keeps the declared generic types next to the command so callers without compile-time
        /// types can ask for them.
        /// </summary>
        private class RemoteCommandData
        {
            public object Command { get; set; }
            public Type ParameterType { get; set; }
            public Type ReturnType { get; set; }
        }

        /// <summary>
        /// Collection containing commands
        /// The value cannot be null
        /// </summary>
        private static readonly Dictionary<string, RemoteCommandData> commandList = new Dictionary<string, RemoteCommandData>();

        /// <summary>
        /// Returns default(T) when the name is unknown or the registered command does not implement
        /// IRemoteCommand&lt;T, U&gt; with exactly these types; no exception is raised in those
        /// cases.
        /// </summary>
        public static T ExecuteCommand<T, U>(string commandName, ConnectionContext context, U parameters, bool addEntryToProfiler = true)
        {
            if (!IsCommandRegistered(commandName))
                return default(T);

            if (!(commandList[commandName].Command is IRemoteCommand<T, U>))
                return default(T);

            // Start time is taken before the call so the logged duration covers only Execute.
            var start = DateTime.UtcNow;
            var command = (IRemoteCommand<T, U>)commandList[commandName].Command;

            T result;
            // Starts as Error so that, if Execute throws, the finally block logs Error and the
            // exception still propagates.
            var resultStatus = RemoteCommandStatus.Error;
            try
            {
                // A null context is replaced by a new empty ConnectionContext, so commands never
                // receive null.
                result = command.Execute(context ?? new ConnectionContext(), parameters);
                resultStatus = RemoteCommandStatus.Success;
            }
            finally
            {
                // The log line is written in finally, so failed runs are timed and logged too.
                if (addEntryToProfiler)
                {
                    var end = DateTime.UtcNow;
                    var timeSpend = DateUtils.FormatMilliseconds(end.Subtract(start));
                    // Invariant culture keeps the log text the same on every locale; a null name
                    // is logged as empty.
                    RemoteManagementManager.LogProfiler(string.Format(CultureInfo.InvariantCulture, "Local command executed - {0} - {1} - {2}", commandName ?? string.Empty, resultStatus, timeSpend));
                }    
            }
            // Only reached on success, because an exception from Execute leaves result unassigned
            // and skips this line.
            return result;
        }

        
        /// <summary>
        /// Execute a command whose parameter and result types are only known at runtime
        /// </summary>
        /// <param name="commandName">Name of the command</param>
        /// <param name="context">Context if the remote connection</param>
        /// <param name="parameter">Command parameter</param>
        /// <param name="paramType">Type of the parameter</param>
        /// <param name="returnType">Type of the result</param>
        /// <returns>Query result</returns>
        public static object ExecuteCommandUntyped(string commandName, ConnectionContext context, object parameter, Type paramType, Type returnType)
        {
            //  Get the generic method
            //
            var method = typeof(RemoteCommandDispatcher).GetMethod(nameof(RemoteCommandDispatcher.ExecuteCommand));

            // Missing types give null instead of an exception; null is also what an unregistered
            // or type-mismatched command returns here for a reference result.
            if (method == null || paramType == null || returnType == null)
                return null;

            //  MakeGenericMethod is more "unlocked" way to call generic methods from code without generic types (the types are not known at compiletimetype)
            //
            var resolvedMethod = method.MakeGenericMethod(returnType, paramType);

            // Order must match ExecuteCommand's signature: name, context, parameter,
            // addEntryToProfiler; false turns off the profiler entry for untyped calls.
            var methodParameters = new object[] { commandName, context, parameter, false };
            try
            {
                //  Invoke the typed command execution
                //
                return resolvedMethod.Invoke(null, methodParameters);
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps exceptions from the command in TargetInvocationException;
                // rethrowing the inner one lets callers catch the same exception type as with the
                // typed call.
                if (ex.InnerException != null)
                {
                    // Throwing the inner exception again resets its stack trace to this point.
                    throw ex.InnerException;
                }
                // Rethrows the wrapper unchanged when it has no inner exception.
                throw;
            }
        }   
  
        /// <summary>
        /// Get the type of the parameter for one registered command
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns>
        /// The type of the parameter for one command. 
        /// If the command name is not registered, the value "null" will be return.
        /// </returns>
        public static Type GetParameterType(string commandName) 
        {
            // Null, empty and unknown names all return null.
            if (!IsCommandRegistered(commandName))
                return null;

            return commandList[commandName].ParameterType;
        }

        /// <summary>
        /// Get all the names of all commands registered with the dispatcher
        /// </summary>
        /// <returns>Command names. Never returns null or empty string</returns>
        public static List<string> GetRegisteredCommands()
        {
            // Returns a copy, so the caller can change the list without affecting the registry.
            return commandList.Keys.ToList();
        }

        /// <summary>
        /// Get the type of the return value for one registered command
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns>
        /// The type of the return value for one command. 
        /// If the command name is not registered, the value "null" will be return.
        /// </returns>
        public static Type GetReturnType(string commandName)
        {
            if (!IsCommandRegistered(commandName))
                return null;

            return commandList[commandName].ReturnType;
        }

        /// <summary>
        /// Test is the command has been registered with the command name as a key
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns>
        /// True if the command name is registered.
        /// </returns>
        public static bool IsCommandRegistered(string commandName)
        {
            // Also guards the dictionary lookup, which would throw on a null key.
            if (string.IsNullOrEmpty(commandName))
                return false;

            return commandList.ContainsKey(commandName);
        }

        /// <summary>
        /// Register a command with the command name as a key
        /// </summary>
        /// <typeparam name="T">Result command type</typeparam>
        /// <typeparam name="U">Command parameter type</typeparam>
        /// <param name="command">
        /// Command instance.
        /// This must not be null.
        /// </param>
        public static void Register<T, U>(IRemoteCommand<T, U> command)
        {
            // Invalid commands are ignored quietly rather than raising an error.
            if (command == null)
                return;

            //  Command name cannot be null or empty
            //
            if (string.IsNullOrEmpty(command.Name))
                return;

            //  Only one instance of command is supported
            //
            if (commandList.ContainsKey(command.Name))
                return;

            //  Put the Command instance in the dictionary
            //
            var remoteCommandData = new RemoteCommandData()
            {
                Command = command,
                ParameterType = typeof(U),
                ReturnType = typeof(T),
            };
            // Name is read again here; a command whose Name can change between reads could be
            // stored under a different key.
            commandList.Add(command.Name, remoteCommandData);
        }
    }
}
