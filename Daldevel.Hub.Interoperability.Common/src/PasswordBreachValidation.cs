/*
 * Responses to a breached password, numbered from 1, so an unset field's 0 matches no member.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum PasswordBreachValidation
    {
        Accept = 1,
        ShowPasswordBreachWarning = 2,
        ShowPasswordBreachError = 3,
    }
}
