/*
 * String values accepted for the authData dataStore mode setting, one constant per mode.
 */
namespace Daldevel.AuthBroker.Sdk;

/// <summary>Values for authData.dataStore.mode.</summary>
public static class AuthBrokerDataStoreModes
{
    public const string Connection = "connection";
    public const string Global = "global";
    public const string Private = "private";
}
