/*
 * Exception types for protocol failures. FailException stores its CompletionCode in HResult and,
 * when no message is given, uses the StringFromError text. The other three carry no data.
 */
using System;

namespace Daldevel.Protocols;

public class FailException : Exception
{
    public FailException(CompletionCode code, string? message = null)
        : base(message ?? DaldevelProtocolsHelper.StringFromError(code))
    {
        HResult = (int) code;
    }
}

public class NeedPasswordException : Exception
{
    public NeedPasswordException() { }
}

public class InvalidPasswordException : Exception {
    public InvalidPasswordException() { }
}

public class DuplicateKeyException : Exception
{
    public DuplicateKeyException() { }
}
