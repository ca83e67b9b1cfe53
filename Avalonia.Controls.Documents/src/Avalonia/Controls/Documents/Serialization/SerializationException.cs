using System;

namespace Avalonia.Controls.Documents.Serialization;

/// <summary>
/// Mostly this is for wrapping exceptions from somewhere, e.g. IO exceptions
/// </summary>
public class SerializationException : Exception
{
    /// <summary>
    /// The inner-exception overload keeps the underlying cause, for example an IOException.
    /// </summary>
    public SerializationException()
    {
    }

    public SerializationException(string message) : base(message)
    {
    }

    public SerializationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
