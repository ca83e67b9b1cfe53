using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Values 0 to 3 match the enforcement list so that the two stay aligned.
    /// </summary>
    [AngularModelGenerator]
    public enum PasswordTemplateSelectionEnum
    {
        Default = 0,
        None = 1,
        Inherited = 2,
        DataSource = 3,
        Custom = 4,

        // The client's name for a template chosen by its ID.
        UseSpecificDefinedTemplate = Custom
    }
}
