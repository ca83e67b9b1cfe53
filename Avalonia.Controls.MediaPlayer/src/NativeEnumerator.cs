/// <summary>
/// A libvlc module description list, copied into NativeEntry items and released as one chain.
/// </summary>
internal unsafe class NativeEnumerator : NativeList<NativeEntry, Cursor>
{
    public NativeEnumerator(Cursor* list)
        : base(list)
    {
    }

    protected override NativeEntry CreateItem(Cursor* node) => new NativeEntry(node);

    protected override Cursor* GetNext(Cursor* node) => node->Next;

    protected override void ReleaseNode(Cursor* node) => NativeLogBinder.ReleaseEntries(node);
}
