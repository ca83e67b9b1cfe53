/*
 * Run-as credential sources with fixed numbers 0 to 10; None is 0, the value an unset field holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum RunAsCredentialSource
    {
        None = 0,
        CurrentSession = 1,
        Custom = 2,
        CredentialRepository = 3,
        MyDefault = 4,
        SameAsManagement = 5,
        YourPersonalCredentials = 6,
        SharedCredentials = 7,
        /// <summary>
        /// PrivilegedAccountCheckIn, 8, and PrivilegedAccountCheckOut, 9, are separate values.
        /// </summary>
        PrivilegedAccountCheckIn = 8,
        PrivilegedAccountCheckOut = 9,
        CurrentCredentialAccount = 10,
    }
}
