/*
 * A closed set of states for a data request. The private constructor lets only the nested Start,
 * Success and Error types derive from it, so a consumer can branch on the concrete type. Tag can
 * be changed later, while LoadingGuid is fixed at creation.
 */
using System;

namespace Client.ViewModels.Models
{
    public class DataRequestState<T>
    {
        private DataRequestState() { }
        public string? Tag { get; set; }
        public string? LoadingGuid { get; init; }
        /// <summary>
        /// Opt types an extra value that the start state can carry. When it is omitted, it is
        /// default(Opt).
        /// </summary>
        public sealed class Start<Opt> : DataRequestState<T>
        {
            public Start(string message, Opt optionalParam = default)
            {
                Message = message;
                OptionalParam = optionalParam;
            }

            public string Message { get; }
            public Opt OptionalParam { get; }
        }
        public sealed class Success : DataRequestState<T>
        {
            public Success(T dataResult)
            {
                DataResult = dataResult;
            }

            public T DataResult { get; }
        }
        /// <summary>
        /// The failure is held as a single Exception.
        /// </summary>
        public sealed class Error : DataRequestState<T>
        {
            public Error(Exception error)
            {
                Errors = error;
            }

            public Exception Errors { get; }
        }
    }
}
