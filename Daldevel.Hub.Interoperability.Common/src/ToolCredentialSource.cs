/*
 * Tool credential sources numbered 0 to 11, some under several names.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum ToolCredentialSource
    {
        None = 0,
        CurrentSession = 1,
        Custom = 2,
        CredentialRepository = 3,
        MyDefault = 4,
        SameAsManagement = 5,
        Personal = 6,
        Inherited = 7,
        Prompt = 8,
        SpecifyAtExecution = 9,
        /// <summary>
        /// Aliases: CredentialConnection is 3, HostConnection 1, MyDefaultCredentials 4, and both
        /// personal names 6; ToString may return any name for a shared value.
        /// </summary>
        CredentialConnection = CredentialRepository,
        HostConnection = CurrentSession,
        MyDefaultCredentials = MyDefault,
        MyPersonalCredentials = Personal,
        PersonalCredential = Personal,
        MyPrivilegedAccount = 10,
        SelectedEntry = 11,
    }
}
