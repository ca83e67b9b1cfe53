namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes safety deposit entries; the front end's safety deposit settings editors register for it. The tree
    /// has no display name or art for it, so both are the type's name.
    /// </summary>
    public class DataEntrySafeDepositConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntrySafeDepositConnectionTypeDescriptor() : base(nameof(DataEntryConnectionType.SafetyDeposit), DataEntryConnectionType.SafetyDeposit, nameof(DataEntryConnectionType.SafetyDeposit))
        {
        }
    }
}
