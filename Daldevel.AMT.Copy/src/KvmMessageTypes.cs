namespace Daldevel.AMT
{
    /// <summary>
    /// One-byte codes of the redirection session messages; each reply code is its request code plus
    /// one.
    /// </summary>
    enum MessageType : byte
    {
        StartRedirectionSession = 16,
        StartRedirectionSessionReply = 17,
        EndRedirectionSession = 18,
        AuthenticateSession = 19,
        AuthenticateSessionReply = 20,
        StartKVMRedirection = 64,
        StartKVMRedirectionReply = 65
    }

    public enum OptInService : uint
    {
        // The IDER or KVM session may start without user opt-in using the KVM viewer.
        NotRequired = 0,
        RequiredKVM = 1,
        /// <summary>
        /// All bits set, so it fills the whole uint value.
        /// </summary>
        RequiredAlways = 0xffffffff
    }

    public enum State : ushort
    {
        // Feature is supported. Request was accepted.
        Enabled = 2,
        // Feature is not supported. Request was rejected.
        Disabled = 3
    }

    /// <summary>
    /// Selects which port pair GetPort picks between.
    /// </summary>
    enum PortType
    {
        KVM,
        WEB
    }
}
