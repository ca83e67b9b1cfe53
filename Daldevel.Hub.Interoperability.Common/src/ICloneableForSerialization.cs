/*
 * Implementers return an object for serialization and are told whether to ignore immutable
 * properties.
 */
namespace Daldevel.Hub.Interoperability.Common
{
    public interface ICloneableForSerialization
    {
        object CloneForSerialization(bool ignoreImmutableProperties);
    }
}
