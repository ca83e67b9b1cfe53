/*
 * Result type for a staged data load. The nested subclasses Start, Next, Success and Error each
 * carry one payload, while Tag and LoadingGuid are shared by all of them. LoadingGuid can be set
 * only at initialization.
 */
using System;

namespace Client.ViewModels.Result;

public class DataFlow<TData, TResult>
{
    public string Tag { get; set; }
    public string LoadingGuid { get; init; }

    public sealed class Next : DataFlow<TData, TResult>
    {
        public Next(TData data)
        {
            Data = data;
        }

        public TData Data { get; }
    }

    /// <summary>
    /// Unlike Next, the Start, Success and Error subclasses are not sealed.
    /// </summary>
    public class Start : DataFlow<TData, TResult>
    {
        public Start(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class Success : DataFlow<TData, TResult>
    {
        public Success(TResult dataResult)
        {
            DataResult = dataResult;
        }

        public TResult DataResult { get; }
    }

    public class Error : DataFlow<TData, TResult>
    {
        public Error(Exception error)
        {
            Errors = error;
        }

        public Exception Errors { get; }
    }
}
