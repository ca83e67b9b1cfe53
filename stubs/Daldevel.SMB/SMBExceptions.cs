// Stand-in for the maker's SMB library (not in the first commit): the exceptions its SMB requests raise, which the
// core's SMBHelper turns into messages.
using System;
using SMBLibrary;

namespace Daldevel.SMB
{
    /// <summary>An SMB request the server refused, with the NT status it answered.</summary>
    public class SMBException : Exception
    {
        public SMBException(NTStatus status) : base(status.ToString()) => Status = status;

        public NTStatus Status { get; }
    }

    /// <summary>An SMB request the user cancelled (a credential prompt or a transfer).</summary>
    public class SMBUserCancelledException : Exception
    {
    }
}
