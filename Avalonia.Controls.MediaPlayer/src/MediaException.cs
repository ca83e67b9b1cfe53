using System;

/// <summary>
/// A media could not be created or parsed.
/// </summary>
internal class MediaException : Exception
{
    public MediaException(string message)
        : base(message)
    {
    }
}
