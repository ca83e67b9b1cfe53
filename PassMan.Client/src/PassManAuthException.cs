/*
 * Exception for authentication failures, with the usual three constructors passing message and
 * inner exception to Exception.
 */
using System;

namespace PassMan.Client;

public class PassManAuthException : Exception
{
    public PassManAuthException()
    {
    }

    public PassManAuthException(string message)
        : base(message)
    {
    }

    public PassManAuthException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
