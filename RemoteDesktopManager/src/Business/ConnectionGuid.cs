namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The built-in credential IDs an entry's CredentialConnectionID holds instead of a credential
    /// entry's ID (the same values the first commit's resolvers and views compare as literals), in
    /// upper case, as callers upper-case the ID before matching.
    /// </summary>
    public static class ConnectionGuid
    {
        public const string CredDefault = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
        public const string CredLinkedInherit = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
        public const string CredLinkedParent = "E2CC9029-CA3A-4308-BA54-16D5029BC8ED";
        public const string CredLinkedPersonalCredentials = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
        public const string CredMyPersonalCredential = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
        public const string CredMyPrivilegedAccount = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
        public const string CredNone = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
        public const string CredPAM = "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
        public const string CredPersonalCredentials = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
    }
}
