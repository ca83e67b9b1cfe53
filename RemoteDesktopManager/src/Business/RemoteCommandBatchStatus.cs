using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Contains the result of a batch query
    /// </summary>
	public class RemoteCommandBatchStatus
    {
        /// <summary>
        /// Private so that Create is the only way to build an instance; it keeps ParameterType and
        /// ReturnType matched to the generic arguments used.
        /// </summary>
        private RemoteCommandBatchStatus()
        {
        }

        /// <summary>
        /// Name of the command queried by a batch query
        /// </summary>
        public string CommandName { get; protected set; }

        /// <summary>
        /// True if the batch query has completed.
        /// False if the batch query has not completed yet.
        /// </summary>
        public bool Completed { get; protected set; }

        /// <summary>
        /// Connection the batch query runs against, as passed to Create; it may be null.
        /// </summary>
        public ConnectionContext ConnectionContext { get; protected set; }

        /// <summary>
        /// If the batch query has failed, this contain the 
        /// exception that caused the failure
        /// </summary>
        public Exception Exception { get; protected set; }

        /// <summary>
        /// Parameters of the batch query
        /// </summary>
        public object Parameter { get; protected set; }
        
        /// <summary>
        /// Type of the Parameter property
        /// </summary>
        public Type ParameterType { get; protected set; }

        /// <summary>
        /// Result of the batch query
        /// </summary>
        public object Result { get; protected set; }

        /// <summary>
        /// Type of the Result property
        /// </summary>
        public Type ReturnType { get; protected set; }

        /// <summary>
        /// Create an instance of the <see cref="RemoteCommandBatchStatus"/>
        /// </summary>
        /// <typeparam name="T">Type of the result</typeparam>
        /// <typeparam name="U">Type of the parameters</typeparam>
        /// <param name="commandName">Name of the command</param>
        /// <param name="context">Context if the remote connection</param>
        /// <param name="parameter">Parameters of the batch query</param>
        /// <returns>An instance of <see cref="RemoteCommandBatchStatus"/></returns>
        public static RemoteCommandBatchStatus Create<T, U>(string commandName, ConnectionContext context, U parameter)
        {
            // Completed starts false and Result and Exception stay null until SetCompleted is
            // called.
            RemoteCommandBatchStatus status = new RemoteCommandBatchStatus();
            // Types come from the generic arguments, not from the runtime value, so a null
            // parameter still records its declared type.
            status.ParameterType = typeof(U);
            status.ReturnType = typeof(T);
            status.CommandName = commandName;
            status.ConnectionContext = context;
            status.Parameter = parameter;

            return status;
        }

        /// <summary>
        /// Get the result with the right return type
        /// </summary>
        /// <typeparam name="T">
        /// Type of the result
        /// This must be of type <see cref="RemoteCommandBatchStatus.ReturnType"/>
        /// </typeparam>
        public T GetResult<T>()
        {
            // A null result, including one from a failed or unfinished query, gives default(T)
            // rather than a cast error; for a value type that is 0 or false.
            if (Result == null)
            {
                return default(T);
            }

            // Throws InvalidCastException if T does not match the stored result type.
            return (T)Result;
        }

        /// <summary>
        /// Set the result of the batch query
        /// </summary>
        /// <param name="result">Result of the batch query</param>
        /// <param name="ex">Exception that caused the command execution to fail</param>
        internal void SetCompleted(object result, Exception ex)
        {
            // Both result and exception are stored, and Completed is set last, so a reader that
            // sees Completed already sees both values.
            Exception = ex;
            Result = result;
            Completed = true;
        }
    }
}
