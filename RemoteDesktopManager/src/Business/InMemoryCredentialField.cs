/*
 * Holds one named credential entry: a name, an optional secret value and a sensitivity flag.
 */
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Business;

public class InMemoryCredentialField(string name, SecretString? value = null, bool isSensitive = false)
{
    public bool IsSensitive { get; set; } = isSensitive;
    public string Name { get; set; } = name;
    public SecretString? Value { get; set; } = value;
}
