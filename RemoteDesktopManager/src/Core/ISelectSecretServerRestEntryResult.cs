/*
 * Result of picking a Secret Server entry over REST: nullable ID, name, template name and a cancel
 * flag.
 */
namespace Core
{
    public interface ISelectSecretServerRestEntryResult
    {
        bool Canceled { get; }
        int? ID { get;}
        string Name { get; }
        string SecretTemplateName { get; }
    }
}
