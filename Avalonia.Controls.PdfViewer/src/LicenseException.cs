#nullable enable

using System;

/// <summary>
/// A licence that is missing, invalid or does not cover the product. Thrown from the products'
/// static constructors, so the type that checks stays unusable.
/// </summary>
internal class LicenseException : Exception
{
    public LicenseException(string message) : base(message)
    {
    }

    public LicenseException(string message, Exception inner) : base(message, inner)
    {
    }
}
