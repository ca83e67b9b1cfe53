using System;

namespace PririLix.Avocent;

/// <summary>
/// raised when the consumer's renderer throws from a frame callback, so the failure still faults
/// the session (classified as <see cref="PririLix.Core.SessionErrorKind.RenderingFailed"/>)
/// instead of disappearing into an unobserved task exception.
/// </summary>
internal sealed class AvocentRendererException : Exception
{
    /// <summary>
    /// The renderer's exception is kept as InnerException so the consumer sees the original
    /// failure, while AvocentErrorMapper classifies this wrapper by its type alone.
    /// </summary>
    internal AvocentRendererException(Exception innerException)
        : base("the renderer threw during a frame callback", innerException)
    {
    }
}
