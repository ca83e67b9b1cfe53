namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Describes which fields must be filled in for a credential that is kept only in memory.
/// Subclasses override the defaults: no fields, nothing required, all required, empty title.
/// </summary>
public abstract class BaseInMemoryCredentials
{
    /// <summary>
    /// Guid, Name, Value, IsSensitive
    /// </summary>
    public Dictionary<Guid, (string name, string value, bool isSensitive)>? ExtraFields { get; set; }

    /// <summary>
    /// To be overridden
    /// Guid, Name, IsSensitive
    /// </summary>
    public virtual Dictionary<Guid, (string name, bool isSensitive)>? Fields => null;

    /// <summary>
    /// To be overridden
    /// </summary>
    public virtual Guid[] RequiredFields => [];

    /// <summary>
    /// To be overridden
    /// </summary>
    public virtual RequiredMode RequiredFieldsMode => RequiredMode.All;

    /// <summary>
    /// To be overridden
    /// </summary>
    public virtual string Title => string.Empty;

    public enum RequiredMode
    {
        All,
        /// <summary>
        /// Satisfied when any single id in RequiredFields has a value.
        /// </summary>
        AtLeastOne,
        Any,

        /// <summary>The GTK window's names for All and AtLeastOne.</summary>
        AllFieldsMustBeSpecified = All,
        SomeFieldsMustBeSpecified = AtLeastOne,
    }
}
