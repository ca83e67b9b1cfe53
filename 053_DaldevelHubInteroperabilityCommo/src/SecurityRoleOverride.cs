using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// The generated web model holds these integers, so each value must stay fixed.
    /// </summary>
    [AngularModelGenerator]
    public enum SecurityRoleOverride
    {
        Default = 0,
        Custom = 1,
        Inherited = 2,
        Everyone = 3,
        Never = 4,

        // Names the client uses for the same choices.
        InheritFromParent = Inherited,
        Override = Custom
    }

}
