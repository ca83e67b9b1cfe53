/*
 * Defines the license error types: a base exception carrying a localizable message and an optional
 * inner error, and subclasses that record which product, platform, or entry assembly and bundle
 * identifier failed to match.
 */
using System;
using System.ComponentModel;

internal class LicenseException : Exception
{
    public LicenseException([Localizable(true)] string message) : base(message)
    {

    }

    public LicenseException([Localizable(true)] string message, Exception inner) : base(message, inner)
    {

    }
}

internal partial class ProductNotFoundException : LicenseException
{
    private readonly string _productName;

    public string Product => _productName;
}

internal partial class PlatformNotFoundException : LicenseException
{
    private readonly string _platformName;

    public string Platform => _platformName;
}

internal partial class AppNotFoundException : LicenseException
{
    private readonly string _entryAssemblyName;
    private readonly string _bundleIdentifier;

    public string EntryAssemblyName => _entryAssemblyName;

    public string BundleIdentifier => _bundleIdentifier;
}
